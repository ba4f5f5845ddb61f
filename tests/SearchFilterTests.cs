/*
 * Checks how SearchFilterConfigure turns its search settings into the two values a recorder search
 * needs: the metadata kind mask from GetMetaSearchMask and the META_SEARCH_T from
 * GetMetaSearchStruct. Each test builds a filter with an object initializer only, so the expected
 * numbers follow from the properties set and from the defaults of all the others.
 */
using System.Collections.Generic;
using DataLayer.Entities;
using Ui.Data;
using Ui.SDK;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The event search rules: which metadata kinds a search asks the recorder for (the mask) and
    /// the META_SEARCH_T filter handed to SdkShellSearchEventList.
    /// </summary>
    public class SearchFilterTests
    {
        [Fact]
        public void SearchMaskAndStructForAFilterWithSpeedAndGps()
        {
            // Entry alone with one rectangle: LT becomes the first point and RB the second, each
            // coordinate stored as a magnitude with its sign in a separate byte.
            var filter = new SearchFilterConfigure
            {
                SearchInputsMask = 0x05,
                IsSearchSpeedOver = true,
                SearchSpeedOverValue = 55.9m,
                IsSearchGpsEntry = true,
                SearchGpsDetailList = new List<GpsRect>
                {
                    new GpsRect { LT_Lat = 25.5, LT_Lon = -121.25, RB_Lat = -0.75, RB_Lon = 121.0 },
                },
            };

            // Three settings are active here (inputs, speed over, GPS entry), and the mask holds
            // exactly these three bits.
            Assert.Equal(0x2000u | 0x400u | 0x100u, filter.GetMetaSearchMask());

            META_SEARCH_T search = filter.GetMetaSearchStruct();
            Assert.Equal(0x05, search.input);
            Assert.Equal(1, search.speed);
            // 55.9 is truncated, not rounded, to 55.
            Assert.Equal(55, search.speed_over);
            Assert.Equal(0, search.speed_under);
            // GPS entry alone gives 2; entry together with exit gives 3 in the last test.
            Assert.Equal(2, search.gps_inout);
            // Degrees times 1000000 plus the minutes times 10000: 25.5 is 25 degrees 30 minutes.
            Assert.Equal(25300000u, search.gps_lat1);
            // -121.25 is 121 degrees 15 minutes: 121000000 + 150000, with the minus sign going to
            // gps_lon1_ew.
            Assert.Equal(121150000u, search.gps_lon1);
            // -0.75 is 0 degrees 45 minutes, so only the minutes part, 450000, remains.
            Assert.Equal(450000u, search.gps_lat2);
            Assert.Equal(121000000u, search.gps_lon2);
            // A sign byte is 1 for a negative coordinate (lon1 and lat2 here) and 0 otherwise.
            Assert.Equal(new byte[] { 0, 1, 1, 0 }, new[] { search.gps_lat1_sn, search.gps_lon1_ew, search.gps_lat2_sn, search.gps_lon2_ew });
        }

        /// <summary>
        /// With no kind set the mask is empty; all seven together give 0x15F80.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, false, false, false, false, 0x0u)]
        [InlineData(true, true, true, true, true, true, true, 0x15F80u)]
        public void EachSearchKindAddsItsBitOnce(bool ign, bool speedUnder, bool gSensorZ, bool text, bool log, bool gpsExit, bool metaMotion, uint mask)
        {
            var filter = new SearchFilterConfigure
            {
                SearchIgnMask = (byte)(ign ? 1 : 0),
                IsSearchSpeedUnder = speedUnder,
                IsSearchGSensorZ = gSensorZ,
                IsSearchText = text,
                IsSearchLog = log,
                IsSearchGpsExit = gpsExit,
                IsSearchMetaMotion = metaMotion,
            };

            Assert.Equal(mask, filter.GetMetaSearchMask());
        }

        [Theory]
        [InlineData(true, true, 3)]
        public void SpeedDirectionsArePackedOverLowUnderHigh(bool over, bool under, int speed)
        {
            // Speed over sets the low bit and under the high bit, so both together give 3.
            var filter = new SearchFilterConfigure
            {
                IsSearchSpeedOver = over,
                SearchSpeedOverValue = 70,
                IsSearchSpeedUnder = under,
                SearchSpeedUnderValue = 10.5m,
            };

            META_SEARCH_T search = filter.GetMetaSearchStruct();

            Assert.Equal(speed, search.speed);
            Assert.Equal(over ? 70 : 0, search.speed_over);
            // 10.5 is truncated to 10.
            Assert.Equal(under ? 10 : 0, search.speed_under);
        }

        [Fact]
        public void GSensorAxesAreSplitIntoSignWholeAndSixteenthsOfTwoFiftySix()
        {
            var filter = new SearchFilterConfigure
            {
                IsSearchGSensorX = true,
                SearchGSensorXValue = -1.5m,
                IsSearchGSensorY = false,
                SearchGSensorYValue = 2.25m,
                IsSearchGSensorZ = true,
                SearchGSensorZValue = 0.25m,
            };

            META_SEARCH_T search = filter.GetMetaSearchStruct();

            // Z, Y, X from the high bit down: X and Z give binary 101.
            Assert.Equal(5, search.g_sensor);
            // -1.5 splits into direction 1, whole part 1 and fraction 0.5 times 256 = 128.
            Assert.Equal(new byte[] { 1, 1, 128 }, new[] { search.g_x_dir, search.g_x_val, search.g_x_fract });
            // Y is disabled, so its bytes stay zero although SearchGSensorYValue is 2.25.
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { search.g_y_dir, search.g_y_val, search.g_y_fract });
            // 0.25 gives direction 0, whole part 0 and fraction 0.25 times 256 = 64.
            Assert.Equal(new byte[] { 0, 0, 64 }, new[] { search.g_z_dir, search.g_z_val, search.g_z_fract });
        }

        [Fact]
        public void GpsSearchWithoutAreaSendsDirectionOnly()
        {
            var filter = new SearchFilterConfigure { IsSearchGpsEntry = true, IsSearchGpsExit = true };

            META_SEARCH_T search = filter.GetMetaSearchStruct();

            Assert.Equal(3, search.gps_inout);
            // With no rectangle in SearchGpsDetailList the four coordinates stay zero and only the
            // direction is sent.
            Assert.Equal(0u, search.gps_lat1 | search.gps_lon1 | search.gps_lat2 | search.gps_lon2);
        }
    }
}
