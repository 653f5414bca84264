/*
 * Checks the coordinate commands through the typed command line and the static conversion methods
 * directly, using one geographic point and its expected projected pairs. Each command reads
 * latitude and longitude, or X and Y, as two typed lines and prints the result.
 */
using Video;
using Xunit;
using static Tests.AcadTest;

namespace Tests
{
    [Collection("acad")]
    public class CoordinateTests
    {
        [Fact]
        public void LatLong2UtmPrintsTheProjectedPair()
        {
            Assert.Contains("X=7453625.860    Y=4963600.007", Type("LATLONG2UTM", "44.8243", "20.4134"));
        }

        [Fact]
        public void Utm2LatLongPrintsTheLatitudeAndLongitude()
        {
            Assert.Contains("Latitude=44.824299994    Longitude=20.413399996", Type("UTM2LATLONG", "7453625.860", "4963600.007"));
        }

        [Fact]
        public void LatLong2GkPrintsTheGaussKruegerPair()
        {
            Assert.Contains("X=7454043.610    Y=4964582.015", Type("LATLONG2GK", "44.8243", "20.4134"));
        }

        [Fact]
        public void Gk2LatLongPrintsTheLatitudeAndLongitude()
        {
            Assert.Contains("Lat=44.824300    Long=20.413400", Type("GK2LATLONG", "7454043.610", "4964582.015"));
        }

        [Fact]
        public void FixOffsetsCancelInARoundTrip()
        {
            // fixX and fixY are static, so they are reset in finally; the expected X is lowered by
            // fixX, and converting back still gives the start point.
            CommandClass.fixX = 120.5;
            CommandClass.fixY = -33.25;
            try
            {
                double[] xy = CommandClass.LatLongToUTM(44.8243, 20.4134);
                Assert.Equal(7453625.860 - 120.5, xy[0], 3);
                double[] ll = CommandClass.UTMToLatLong(xy[0], xy[1]);
                Assert.Equal(44.8243, ll[0], 6);
                Assert.Equal(20.4134, ll[1], 6);
            }
            finally { CommandClass.fixX = CommandClass.fixY = 0; }
        }

        [Fact]
        public void SouthernLatitudeGetsTheTenThousandKilometreOffset()
        {
            double[] north = CommandClass.LatLongToUTM(10, 20.4134);
            double[] south = CommandClass.LatLongToUTM(-10, 20.4134);
            Assert.Equal(north[0], south[0], 3);
            // X is unchanged, and the southern Y equals 10,000,000 minus the northern Y.
            Assert.Equal(10000000 - north[1], south[1], 3);
        }

        [Fact]
        public void AgrosInvertReturnsWhatKonvertTook()
        {
            // The third value, 250, comes back as a height to within 0.1.
            double[] ll = AGROS.Invert(AGROS.Konvert(new double[] { 43.3209, 21.8958, 250 }));
            Assert.Equal(43.3209, ll[0], 6);
            Assert.Equal(21.8958, ll[1], 6);
            Assert.Equal(250, ll[2], 1);
        }
    }
}
