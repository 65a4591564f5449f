/*
 * Checks that IMPORT.CS_CHECK(latitude, longitude, target EPSG) returns whether the coordinate is
 * accepted and which EPSG to use, and that it sets the static _CS_CHECKED and _CS_ALLOWED flags.
 */
using Xunit;

namespace AGInterfaces.Tests
{
    public class CsCheckTests
    {
        [Fact]
        public void LatLongInAnotherZone_MovesTheUtmTargetThere_InItsOwnDatum()
        {
            // Longitude -47.06 lies in UTM zone 23 ((-47.06+180)/6 = 22.2, so zone 23), and
            // zone-22 targets move there. For latitude 10, longitude -52, the northern zone 22 is
            // expected. 4326 is returned unchanged.
            Assert.Equal((true, 32723), IMPORT.CS_CHECK(-22.9, -47.06, 32722));
            Assert.Equal((true, 31983), IMPORT.CS_CHECK(-22.9, -47.06, 31982));
            Assert.Equal((true, 32622), IMPORT.CS_CHECK(10.0, -52.0, 32723));
            Assert.Equal((true, 4326), IMPORT.CS_CHECK(-22.9, -47.06, 4326));
            Assert.True(IMPORT._CS_ALLOWED && IMPORT._CS_CHECKED);
        }

        [Fact]
        public void ProjectedCoordinate_IsRefused_AndMarksTheCheckRefused()
        {
            // The flag is cleared first, so the assertion below proves that this call set it.
            IMPORT._CS_CHECKED = false;

            // 7400000 cannot be a latitude, so the point is refused and the target EPSG comes back
            // unchanged.
            Assert.Equal((false, 32723), IMPORT.CS_CHECK(7400000, 500000, 32723));
            Assert.True(IMPORT._CS_CHECKED);
            Assert.False(IMPORT._CS_ALLOWED);
        }
    }
}
