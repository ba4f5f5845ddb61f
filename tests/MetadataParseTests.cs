/*
 * Exercises MetadataParse with xUnit by setting its play time (NowTime) and range centre
 * (RangeTime), calling its refresh and check methods, then asserting on its flags, scroll start
 * and series dictionaries. Each test builds its own instance around the fixed moment Ten, so data
 * rows are offsets from it. Range series are filled only after InitialMetadataRange, and live
 * series only after a first CheckLiveMetadata. One test changes the static
 * GraphConfigure.ScaleType and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The metadata ranges behind the info panel and the graphs: when a range is reloaded, how the
    /// stored and shown series are trimmed, and how live series time out.
    /// </summary>
    public class MetadataParseTests
    {
        /// <summary>
        /// Fixed reference moment; every case is written as a minute or second offset from it.
        /// </summary>
        private static readonly DateTime Ten = new DateTime(2024, 5, 6, 10, 0, 0);

        /// <summary>
        /// Rows bracket the edge: at 30 minutes either side the range still holds, at 31 it is
        /// reloaded.
        /// </summary>
        [Theory]
        [InlineData(-31, true)]
        [InlineData(-30, false)]
        [InlineData(30, false)]
        [InlineData(31, true)]
        public void RangeIsReloadedOnceThePlayTimeLeavesThirtyMinutesAroundIt(int nowMinutes, bool isInitial)
        {
            var parse = new MetadataParse { NowTime = Ten.AddMinutes(nowMinutes), RangeTime = Ten };
            // The scroll start is refreshed before the flag is read, in the same order the next
            // test steps through.
            parse.RefreshPlayScrollStartTime();

            Assert.Equal(isInitial, parse.IsInitialRange());
        }

        [Fact]
        public void RangeIsReloadedWhileNoRangeOrScrollStartIsSet()
        {
            var parse = new MetadataParse { NowTime = Ten };
            Assert.True(parse.IsInitialRange());

            parse.RefreshPlayScrollStartTime();
            Assert.True(parse.IsInitialRange());

            // The flag turns false only once a scroll start and a range are both set.
            parse.RangeTime = Ten;
            Assert.False(parse.IsInitialRange());
        }

        /// <summary>
        /// The first minute of the range (-30, -29) triggers previous and the last minute (29, 30)
        /// triggers next; -28 lies inside and 31 outside, so neither flag is set for them.
        /// </summary>
        [Theory]
        [InlineData(-30, true, false)]
        [InlineData(-29, true, false)]
        [InlineData(-28, false, false)]
        [InlineData(29, false, true)]
        [InlineData(30, false, true)]
        [InlineData(31, false, false)]
        public void PreviousAndNextRangeAreTheFirstAndLastMinuteOfTheRange(int nowMinutes, bool isPrevious, bool isNext)
        {
            var parse = new MetadataParse { NowTime = Ten.AddMinutes(nowMinutes), RangeTime = Ten };

            Assert.Equal(isPrevious, parse.IsResetPreviousRange());
            Assert.Equal(isNext, parse.IsResetNextRange());
        }

        [Fact]
        public void PreviousAndNextRangeNeedBothThePlayTimeAndTheRange()
        {
            // Either flag is false when NowTime or RangeTime is left unset.
            Assert.False(new MetadataParse { RangeTime = Ten }.IsResetPreviousRange());
            Assert.False(new MetadataParse { NowTime = Ten }.IsResetNextRange());
        }

        [Fact]
        public void PlayCentresTheScaleOnNowAndLiveEndsItAtNow()
        {
            GraphScaleType previous = GraphConfigure.ScaleType;
            // With MIN_6 the assertions show a six-minute span: play puts the start 3 minutes
            // before Ten, and live puts it 6 minutes before Ten.
            GraphConfigure.ScaleType = GraphScaleType.MIN_6;
            try
            {
                var parse = new MetadataParse { NowTime = Ten };

                Assert.Equal(Ten, parse.RefreshPlayScrollStartTime());
                Assert.Equal(Ten.AddMinutes(-3), parse.ScrollStartTime);
                Assert.Equal(Ten, parse.RefreshLiveScrollStartTime());
                Assert.Equal(Ten.AddMinutes(-6), parse.ScrollStartTime);

                // Without NowTime the live refresh returns and stores DateTime.MinValue.
                var empty = new MetadataParse();
                Assert.Equal(DateTime.MinValue, empty.RefreshLiveScrollStartTime());
                Assert.Equal(DateTime.MinValue, empty.ScrollStartTime);
            }
            finally
            {
                GraphConfigure.ScaleType = previous;
            }
        }

        [Fact]
        public void StoredRangeKeepsThirtyOneMinutesAroundNowAndTheViewThirty()
        {
            var parse = new MetadataParse();
            parse.InitialMetadataRange();
            // Points at 40 minutes either side leave the stored range; points at 31 stay stored
            // but drop out of the 30-minute view.
            foreach (int minutes in new[] { -40, -31, -30, 0, 30, 31, 40 })
            {
                parse.DicSpeedRange.Add(Ten.AddMinutes(minutes), minutes);
                parse.DicGSensorRange[AccelType.Y].Add(Ten.AddMinutes(minutes), minutes);
                parse.DicTemperatureRange[TemperatureType.HDD].Add(Ten.AddMinutes(minutes), minutes);
            }

            parse.NowTime = Ten;
            parse.RangeTime = Ten;
            parse.CheckMetadataRange();

            Assert.Equal(new double[] { -31, -30, 0, 30, 31 }, parse.DicSpeedRange.Values.ToArray());
            Assert.Equal(new double[] { -31, -30, 0, 30, 31 }, parse.DicGSensorRange[AccelType.Y].Values.ToArray());
            Assert.Equal(new double[] { -31, -30, 0, 30, 31 }, parse.DicTemperatureRange[TemperatureType.HDD].Values.ToArray());

            // The shown values are sorted before comparison because their order is not asserted.
            parse.CheckPlayMetadata();

            Assert.Equal(new double[] { -30, 0, 30 }, parse.DicSpeed.Values.OrderBy(v => v).ToArray());
            Assert.Equal(new double[] { -30, 0, 30 }, parse.DicGSensor[AccelType.Y].Values.OrderBy(v => v).ToArray());
            // The view is a copy: the stored range keeps its points.
            Assert.Equal(5, parse.DicSpeedRange.Count);
        }

        [Fact]
        public void RangeIsNotTrimmedBeforeARangeIsSet()
        {
            var parse = new MetadataParse();
            parse.InitialMetadataRange();
            // RangeTime stays unset, so the point survives the trim request.
            parse.DicSpeedRange.Add(Ten, 1);
            parse.NowTime = Ten;
            parse.CheckMetadataRange();
            Assert.Single(parse.DicSpeedRange);
        }

        /// <summary>
        /// A 2-second step keeps both points; a 3-second gap or a 1-second step back clears the
        /// series.
        /// </summary>
        [Theory]
        [InlineData(2, 2)]
        [InlineData(3, 0)]
        [InlineData(-1, 0)]
        public void LiveSeriesAreClearedAfterAGapOfThreeSecondsOrATimeJumpBack(int nextSeconds, int kept)
        {
            var parse = new MetadataParse { NowTime = Ten };
            // This first call sets the baseline time before points are added.
            parse.CheckLiveMetadata();
            parse.DicSpeed.Add(Ten.AddSeconds(-1), 1);
            parse.DicSpeed.Add(Ten, 2);

            parse.NowTime = Ten.AddSeconds(nextSeconds);
            parse.CheckLiveMetadata();

            Assert.Equal(kept, parse.DicSpeed.Count);
        }

        [Fact]
        public void LiveSeriesKeepTheLastSixtyMinutes()
        {
            var parse = new MetadataParse { NowTime = Ten };
            parse.CheckLiveMetadata();
            // The point at -61 minutes falls outside the sixty-minute window and is dropped, while
            // -59 stays; the alarm series is trimmed the same way.
            parse.DicSystemVolt.Add(Ten.AddMinutes(-61), 12.0);
            parse.DicSystemVolt.Add(Ten.AddMinutes(-59), 12.5);
            parse.DicAlarmInputValue.Add(Ten.AddMinutes(-61), new Dictionary<InputsType, bool>());
            parse.DicAlarmInputValue.Add(Ten, new Dictionary<InputsType, bool>());

            parse.NowTime = Ten.AddSeconds(1);
            parse.CheckLiveMetadata();

            Assert.Equal(new[] { Ten.AddMinutes(-59) }, parse.DicSystemVolt.Keys.ToArray());
            Assert.Equal(new[] { Ten }, parse.DicAlarmInputValue.Keys.ToArray());
        }
    }
}
