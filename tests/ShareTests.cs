/*
 * Checks Share's public time, resolution, export and file-list helpers directly, and reaches its
 * internal label builders by reflection through Text. The input and alarm label tests replace the
 * static SDKShell._InputNameList, which every test in the process shares, and put the old list
 * back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using DataLayer.Entities;
using Ui;
using Ui.Data;
using Ui.SDK;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The text and time conversions of Share that touch no Brush.
    /// </summary>
    public class ShareTests
    {
        /// <summary>
        /// Calls one of Share's internal text helpers. Ui can't name the tests as its friends:
        /// Mono can't read Ui's assembly attributes that need PresentationFramework.
        /// </summary>
        private static string Text(string name, params object[] args)
        {
            // Overloads are found by the runtime types of the arguments, so 3u selects a uint
            // parameter and 2u a uint extension. A null argument carries no type, so it is taken
            // as byte[] to reach the byte-array overload of GetStringFromBytes.
            Type[] types = Array.ConvertAll(args, a => a == null ? typeof(byte[]) : a.GetType());
            try
            {
                return (string)typeof(Share).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic, null, types, null).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the helper's own exception with its original stack, so a failing test
                // reports that exception instead of TargetInvocationException.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // The language doesn't know that Throw never returns, so this throw ends the path.
                throw;
            }
        }

        [Fact]
        public void TimeStampsCountSecondsSince1970()
        {
            DateTime date = new DateTime(2020, 3, 5);
            // 2020-03-05 00:00 is 18326 days of 86400 seconds after 1970-01-01, which is
            // 1583366400. Both directions must match, so the test expects the conversion to apply
            // no local time-zone shift.
            int stamp = 1583366400;

            Assert.Equal(stamp, Share.ConvertToTimeStamp(date));
            Assert.Equal(date, Share.ConvertToDateTime(stamp));
            // Half a second in the stamp must come back as 500 milliseconds, so fractional stamps
            // are kept, not truncated.
            Assert.Equal(date.AddMilliseconds(500), Share.ConvertToDateTime(stamp + 0.5));
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("BUS12\0\0\0", "BUS12")]
        public void RecorderStringsEndAtTheFirstNul(string text, string expected)
        {
            // Encoding.Default turns each "\0" into a zero byte, as a recorder's fixed-size field
            // would hold it.
            byte[] bytes = text == null ? null : Encoding.Default.GetBytes(text);

            // A null array reads as the empty string, and the trailing zero bytes are cut off.
            Assert.Equal(expected, Text("GetStringFromBytes", bytes));
        }

        [Fact]
        public void CountedRecorderStringsKeepTheirNuls()
        {
            // With a count of 3 only the first three bytes are read, the zero byte included, and
            // "WLT" is dropped.
            Assert.Equal("R\0Y", Text("GetStringFromBytes", Encoding.Default.GetBytes("R\0YWLT"), 3u));
        }

        [Theory]
        [InlineData(EvtKind.EVT_ALARM_IN, 2u, "INPUT 3")]
        [InlineData(EvtKind.EVT_META_INPUT, 8u, "INPUT")]
        [InlineData(EvtKind.EVT_VLOSS, 15u, "CH16 VLOSS")]
        [InlineData(EvtKind.EVT_VLOSS, 16u, "VLOSS")]
        [InlineData(EvtKind.EVT_META_MOTION, 0u, "CH1 META MOTION")]
        [InlineData(EvtKind.EVT_BLIND, 3u, "CH4 BLIND")]
        [InlineData(EvtKind.EVT_META_GSENSOR, 0u, "ACCEL")]
        [InlineData(EvtKind.EVT_GPS, 0u, "EXIT")]
        [InlineData(EvtKind.EVT_GPS, 1u, "ENTRY")]
        [InlineData(EvtKind.EVT_SPEED_OVER_UNDER, 0u, " SPEED OVER")]
        [InlineData(EvtKind.EVT_SPEED_OVER_UNDER, 1u, " SPEED UNDER")]
        [InlineData(EvtKind.EVT_IGN, 1u, "IGN OFF")]
        [InlineData(EvtKind.EVT_LPR, 0u, "")]
        public void EventLabelsDependOnKindAndExtension(EvtKind kind, uint ext, string expected)
        {
            // The same label comes back prefixed with the time as HH:mm:ss and " - " when a
            // DateTime is passed. For 14:05:09 the second form is "14:05:09 - INPUT 3".
            Assert.Equal(expected, Text("GetEventItemText", (uint)kind, ext));
            Assert.Equal("14:05:09 - " + expected, Text("GetEventItemText", (uint)kind, ext, new DateTime(2024, 5, 6, 14, 5, 9)));
        }

        [Theory]
        [InlineData(0u, "REAR LIGHT")]
        [InlineData(1u, "INPUT 2")]
        [InlineData(3u, "INPUT 4")]
        public void InputLabelsUseTheRecordersInputNamesWhereGiven(uint ext, string expected)
        {
            List<string> previous = SDKShell._InputNameList;
            // Ext 0 takes the first name. Ext 1 finds an empty name and falls back to "INPUT 2".
            // Ext 3 lies past the three names and gets "INPUT 4".
            SDKShell._InputNameList = new List<string> { "REAR LIGHT", string.Empty, "HORN" };
            try
            {
                Assert.Equal(expected, Text("GetEventItemText", (uint)EvtKind.EVT_ALARM_IN, ext));
            }
            finally
            {
                // Restored even when the assertion fails, so later tests see the list they expect.
                SDKShell._InputNameList = previous;
            }
        }

        [Theory]
        [InlineData(AlarmEventType.ALARM_IN, 0u, "REAR LIGHT")]
        [InlineData(AlarmEventType.ALARM_IN, 3u, "RIGHT TURN")]
        [InlineData(AlarmEventType.META_INPUT, 8u, "")]
        [InlineData(AlarmEventType.ALARM_IN, uint.MaxValue, "")]
        [InlineData(AlarmEventType.META_SPEED, 0u, "SPEED")]
        [InlineData((AlarmEventType)99, 0u, "")]
        public void AlarmLabelsNameTheBusInputs(AlarmEventType type, uint ext, string expected)
        {
            // Three names in a list whose capacity is four: input 3 has no name and takes the bus label.
            List<string> previous = SDKShell._InputNameList;
            SDKShell._InputNameList = new List<string> { "REAR LIGHT", string.Empty, "HORN" };
            try
            {
                // The same list drives alarm labels. An ext of uint.MaxValue, and an alarm type
                // outside the enum such as 99, both give the empty string.
                Assert.Equal(expected, Text("GetAlarmEventItemText", (uint)type, ext));
            }
            finally
            {
                SDKShell._InputNameList = previous;
            }
        }

        [Theory]
        [InlineData(EvtKind.EVT_MOTION, 0u, "", " CH1")]
        [InlineData(EvtKind.EVT_SPEED_OVER_UNDER, 2u, "", " UNDER")]
        [InlineData(EvtKind.EVT_GPS, 0x80000000u, "", " EXIT")]
        [InlineData(EvtKind.EVT_TXT0, 0u, "LATE\0\0", " LATE")]
        [InlineData(EvtKind.EVT_LPR, 0u, "ABC123\rX", " ABC123")]
        [InlineData(EvtKind.EVT_PANIC, 0u, "", "")]
        public void SegmentLabelsAddTheEventDetailToTheStartTime(EvtKind kind, uint ext, string message, string detail)
        {
            DateTime start = new DateTime(2024, 5, 6, 14, 5, 9);
            // The message bytes end at the first nul or carriage return: "LATE\0\0" gives LATE and
            // "ABC123\rX" gives ABC123. For EVT_GPS the ext 0x80000000 still reads EXIT.
            string text = Text("GetSegmentItemTextEx", start, start.AddMinutes(1), (uint)kind, ext, Encoding.Default.GetBytes(message));

            // EndsWith is used because text may come before the start time. Only the start time
            // and the event detail are fixed.
            Assert.EndsWith("14:05:09" + detail, text);
        }

        [Fact]
        public void SegmentTimesRepeatTheDateOnlyAcrossMidnight()
        {
            DateTime start = new DateTime(2024, 5, 6, 23, 30, 0);

            // Fifteen minutes later is still the same day, so the end is written as bare hours and
            // minutes.
            Assert.EndsWith("23:30 - 23:45", Text("GetSegmentItemText", start, start.AddMinutes(15)));
            // One hour after 23:30 is 00:30 on the next day, so the end gains the date in the
            // current culture's short date pattern. This keeps the test valid under any culture.
            Assert.EndsWith("23:30 - " + start.AddHours(1).ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern) + " 00:30", Text("GetSegmentItemText", start, start.AddHours(1)));
        }

        [Theory]
        [InlineData(ResolutionType.SYNC_RES_4CIF_N, "D1")]
        [InlineData(ResolutionType.SYNC_RES_4CIF_P, "D1")]
        [InlineData((ResolutionType)0x99, "")]
        public void ResolutionNamesJoinPalAndNtsc(ResolutionType resolution, string expected)
        {
            // The PAL and NTSC forms of 4CIF are both named D1. The unknown code 0x99 gives the
            // empty string.
            Assert.Equal(expected, Share.GetResolutionText((uint)resolution));
        }

        [Theory]
        [InlineData(".mp4", ConvertType.MP4, ".mp4", MediaType.MEDIA_MP4)]
        [InlineData(".MP4", ConvertType.AVI, ".avi", MediaType.MEDIA_AVI)]
        public void ExportExtensionsPickTheConversion(string extension, ConvertType convertType, string written, MediaType media)
        {
            // Only lowercase ".mp4" maps to MP4. ".MP4" falls back to AVI, and its file is then
            // written with ".avi".
            Assert.Equal(convertType, Share.GetConvertType(extension));
            Assert.Equal(written, Share.GetConvertExtension(convertType));
            Assert.Equal(media, Share.GetMediaType(convertType));
        }

        [Fact]
        public void GraphLabelsNameTheGraphAndItsSeries()
        {
            Assert.Equal("Y", Share.GetChartLegendText((int)GraphType.Accel, (int)AccelType.Y));
            Assert.Equal("RW", Share.GetChartLegendText((int)GraphType.Inputs, (int)InputsType.RW));
            Assert.Equal("ACCELEROMETER(Gs)", Share.GetChartTitle(GraphType.Accel));
        }

        [Fact]
        public void VehicleFilesAreChosenByTheDaysFromStartToEnd()
        {
            // SortedDictionary orders the days by date whatever the order of the initializer, and
            // the April day lies outside both queried ranges.
            var files = new SortedDictionary<DateTime, Dictionary<string, MultiFileChild>>
            {
                { new DateTime(2024, 5, 6), new Dictionary<string, MultiFileChild> { { "a.bwv", new MultiFileChild() } } },
                { new DateTime(2024, 5, 7), new Dictionary<string, MultiFileChild> { { "b.bwv", new MultiFileChild() }, { "c.bwv", new MultiFileChild() } } },
                { new DateTime(2024, 4, 7), new Dictionary<string, MultiFileChild> { { "d.bwv", new MultiFileChild() } } },
                { new DateTime(2024, 5, 8), new Dictionary<string, MultiFileChild> { { "e.bwv", new MultiFileChild() } } },
            };
            Device vehicle = new Device(new MultiFile { Name = "BUS12", DicMultiFileChildList = files });

            // Only the calendar days from start to end count, not the hours. 08:00 to 09:00 on 7
            // May returns both files of that day.
            Assert.Equal(new[] { "b.bwv", "c.bwv" }, Share.GetMultiFileDeviceValidFileList(vehicle, new DateTime(2024, 5, 7, 8, 0, 0), new DateTime(2024, 5, 7, 9, 0, 0)));
            // 6 to 8 May returns those days' files in date order, leaving out the April one.
            Assert.Equal(new[] { "a.bwv", "b.bwv", "c.bwv", "e.bwv" }, Share.GetMultiFileDeviceValidFileList(vehicle, new DateTime(2024, 5, 6, 8, 0, 0), new DateTime(2024, 5, 8, 9, 0, 0)));
            // A device made from a single local file has no per-day list, and it gives an empty
            // result, as null does.
            Assert.Empty(Share.GetMultiFileDeviceValidFileList(Share.CreateLocalFileDevice("/video/a.bwv"), DateTime.Today, DateTime.Today));
            Assert.Empty(Share.GetMultiFileDeviceValidFileList(null, DateTime.Today, DateTime.Today));
        }

        [Fact]
        public void LocalFileDevicesAreNamedAfterTheFile()
        {
            Device device = Share.CreateLocalFileDevice("/video/clip_0506.bwv");

            // FileName drops both the directory and the extension.
            Assert.Equal("clip_0506", device.LocalFile.FileName);
            Assert.Equal("/video/clip_0506.bwv", device.LocalFile.Path);
            // A path holding a nul character yields null instead of a device.
            Assert.Null(Share.CreateLocalFileDevice("bad\0name.bwv"));
        }
    }
}
