/*
 * Wraps Newtonsoft.Json to turn any object into a JSON string and back into a requested type.
 */
using Newtonsoft.Json;

namespace AGInterfaces.Models
{
    public class Serializer
    {
        public string Serialize<T>(T @object)
        {
            return JsonConvert.SerializeObject(@object);
        }
        public T Deserialize<T>(string @object)
        {
            return JsonConvert.DeserializeObject<T>(@object);
        }

    }
}
