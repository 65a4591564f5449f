// Stand-in for the maker's area licence server client (AGAreaManager). There is no server here:
// it loads no area and registers none.
using System.Collections.Generic;

namespace AGAreaManager
{
    public class AREAS
    {
        public AREAS(string key, string unit)
        {
        }

        public void GetAreasFromServer()
        {
        }

        public static bool AddNewArea_CRM(List<List<Tecgraf.FieldData.Point>> areas, List<string> names, int epsg, bool sync)
        {
            return false;
        }
    }
}
