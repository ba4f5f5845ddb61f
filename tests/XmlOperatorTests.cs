/*
 * Round-trips XmlOperator's settings files through the static holders
 * SearchFilterConfigure.AllSearchFilterConfigure, SetupConfigure.AllSetupConfigure,
 * ResourceSaveConfigure.AllResourceSaveConfigure and
 * SearchEventCountConfigure.ShowSearchEventCountConfigure. Each test sets a holder, calls a writer
 * or reader, and checks the holder afterwards, often nulling it between write and read so the
 * values can only come from the file. xUnit builds a new instance for each test, so the
 * constructor and Dispose wrap every test: the files start absent, and the holders are cleared at
 * the end so the shared static state doesn't carry into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ui;
using Ui.Data;
using Ui.SDK;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The settings XmlOperator writes and reads back. XmlOperator keeps its files in the "xml"
    /// folder of Share.GetTempPath(), which under Mono is the system temp folder; files already
    /// there are put aside for the test and restored afterwards.
    /// </summary>
    public class XmlOperatorTests : IDisposable
    {
        /// <summary>
        /// Only these four files are moved aside and cleaned up; anything else in the folder is
        /// left alone.
        /// </summary>
        private static readonly string[] FileNames = { "SearchFilter.Xml", "SetupConfigure.Xml", "ResourceSaveConfig.Xml", "SearchEventCountConfigure.Xml" };
        private readonly string _Folder = Path.Combine(Share.GetTempPath(), "xml");
        /// <summary>
        /// A fresh GUID-named folder starts empty, so moving files into it can't collide with an
        /// existing target.
        /// </summary>
        private readonly string _Backup = Path.Combine(Path.GetTempPath(), "XmlOperatorTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Moving the files out means every test begins as if no settings had been saved, which the
        /// missing-file cases rely on.
        /// </summary>
        public XmlOperatorTests()
        {
            Directory.CreateDirectory(_Folder);
            Directory.CreateDirectory(_Backup);
            foreach (string name in FileNames)
            {
                if (File.Exists(Path.Combine(_Folder, name)))
                {
                    File.Move(Path.Combine(_Folder, name), Path.Combine(_Backup, name));
                }
            }
        }

        /// <summary>
        /// File.Delete does nothing for a missing file, so tests that never wrote a given file
        /// still clean up. The saved copy then goes back in its place, and the backup folder is
        /// removed along with anything it still holds.
        /// </summary>
        public void Dispose()
        {
            foreach (string name in FileNames)
            {
                File.Delete(Path.Combine(_Folder, name));
                if (File.Exists(Path.Combine(_Backup, name)))
                {
                    File.Move(Path.Combine(_Backup, name), Path.Combine(_Folder, name));
                }
            }

            Directory.Delete(_Backup, true);
            // The holders are static, so without nulling them the next test would start with this
            // test's settings.
            SearchFilterConfigure.AllSearchFilterConfigure = null;
            SetupConfigure.AllSetupConfigure = null;
            ResourceSaveConfigure.AllResourceSaveConfigure = null;
            SearchEventCountConfigure.ShowSearchEventCountConfigure = null;
        }

        private string XmlPath(string name)
        {
            return Path.Combine(_Folder, name);
        }

        [Fact]
        public void SearchFilterIsWrittenAndReadBackPerDeviceTypeAndKey()
        {
            // FilterAlarmMask is 0x13 and IsFilterPanic is never set directly, yet the read copy
            // reports IsFilterPanic from the mask alone.
            var filter = new SearchFilterConfigure
            {
                Type = DeviceType.DEVICE_DVR,
                Key = "dvr-1",
                FilterAlarmMask = 0x13,
                SearchInputsMask = 6,
                IsSearchSpeedOver = true,
                SearchSpeedOverValue = 55,
                IsSearchGSensorX = true,
                SearchGSensorXValue = -2,
                IsSearchText = true,
                SearchTextTagValue = "TAG",
                SearchTextMessageValue = "late",
                IsSearchGpsExit = true,
                SearchGpsList = new List<string> { "Depot", "School" },
            };
            // A second device type with its own key checks that entries under more than one type
            // are written and read back.
            var file = new SearchFilterConfigure { Type = DeviceType.DEVICE_FILE, Key = "clip.bwv", SearchTextTagValue = string.Empty, SearchTextMessageValue = string.Empty };
            SearchFilterConfigure.AllSearchFilterConfigure = new Dictionary<DeviceType, Dictionary<string, SearchFilterConfigure>>
            {
                { DeviceType.DEVICE_DVR, new Dictionary<string, SearchFilterConfigure> { { filter.Key, filter } } },
                { DeviceType.DEVICE_FILE, new Dictionary<string, SearchFilterConfigure> { { file.Key, file } } },
            };

            XmlOperator.WriteSearchFilterToXml();
            // Clearing the dictionary before the read means the assertions can only pass on values
            // that came from the file.
            SearchFilterConfigure.AllSearchFilterConfigure = null;
            XmlOperator.ReadSearchFilterFromXml();

            SearchFilterConfigure read = SearchFilterConfigure.AllSearchFilterConfigure[DeviceType.DEVICE_DVR]["dvr-1"];
            Assert.Equal(0x13u, read.FilterAlarmMask);
            Assert.True(read.IsFilterPanic);
            Assert.Equal(6, read.SearchInputsMask);
            Assert.True(read.IsSearchSpeedOver);
            Assert.Equal(55m, read.SearchSpeedOverValue);
            Assert.Equal(-2m, read.SearchGSensorXValue);
            Assert.Equal("late", read.SearchTextMessageValue);
            Assert.True(read.IsSearchGpsExit);
            Assert.Equal(new[] { "Depot", "School" }, read.SearchGpsList);
            // Equal masks show that every setting feeding GetMetaSearchMask survived the round
            // trip.
            Assert.Equal(filter.GetMetaSearchMask(), read.GetMetaSearchMask());
            Assert.True(SearchFilterConfigure.AllSearchFilterConfigure[DeviceType.DEVICE_FILE].ContainsKey("clip.bwv"));
        }

        [Fact]
        public void SearchFilterReadSkipsEntriesWithoutKeyRepeatsAndBadValues()
        {
            // There are three DEVICE_HDD entries: key 2 with an unparseable boolean, key 2 again,
            // and an empty key.
            File.WriteAllText(XmlPath("SearchFilter.Xml"),
                "<CONDITION>" +
                "<DEVICE><Type>DEVICE_HDD</Type><Key>2</Key><FilterAlarmMask>16</FilterAlarmMask><SEARCH><SearchIgnMask>1</SearchIgnMask><IsSearchLog>maybe</IsSearchLog></SEARCH></DEVICE>" +
                "<DEVICE><Type>DEVICE_HDD</Type><Key>2</Key><FilterAlarmMask>1</FilterAlarmMask></DEVICE>" +
                "<DEVICE><Type>DEVICE_HDD</Type><Key></Key><FilterAlarmMask>2</FilterAlarmMask></DEVICE>" +
                "</CONDITION>");

            XmlOperator.ReadSearchFilterFromXml();

            Dictionary<string, SearchFilterConfigure> hdd = SearchFilterConfigure.AllSearchFilterConfigure[DeviceType.DEVICE_HDD];
            // Only the first key 2 entry is kept. The repeat with mask 1 and the empty-key entry
            // are both dropped.
            Assert.Single(hdd);
            Assert.Equal(16u, hdd["2"].FilterAlarmMask);
            Assert.Equal(1, hdd["2"].SearchIgnMask);
            // The unparseable "maybe" becomes false without losing SearchIgnMask from the same
            // entry.
            Assert.False(hdd["2"].IsSearchLog);
        }

        /// <summary>
        /// With null the file stays absent, since the constructor moved it away. The other two
        /// cases are malformed XML and a root element the reader doesn't expect.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("not xml <")]
        [InlineData("<OTHER/>")]
        public void ReadersKeepTheCurrentSettingsWhenTheFileIsMissingBrokenOrForeign(string content)
        {
            var current = new Dictionary<DeviceType, Dictionary<string, SearchFilterConfigure>>();
            SearchFilterConfigure.AllSearchFilterConfigure = current;
            SetupConfigure setup = new SetupConfigure { DefaultFolder = "kept" };
            SetupConfigure.AllSetupConfigure = setup;
            if (content != null)
            {
                File.WriteAllText(XmlPath("SearchFilter.Xml"), content);
                File.WriteAllText(XmlPath("SetupConfigure.Xml"), content);
            }

            XmlOperator.ReadSearchFilterFromXml();
            XmlOperator.ReadSetupConfigureFromXml();

            // Assert.Same requires the very same instances, so on any of these inputs the readers
            // must leave the holders untouched rather than replace them.
            Assert.Same(current, SearchFilterConfigure.AllSearchFilterConfigure);
            Assert.Same(setup, SetupConfigure.AllSetupConfigure);
        }

        [Fact]
        public void SetupIsWrittenAndReadBack()
        {
            SetupConfigure.AllSetupConfigure = new SetupConfigure { IsVideoSmooth = 1, DefaultFolder = "D:\\Video", ResourceSaveIndex = 2 };

            XmlOperator.WriteSetupConfigureToXml();
            SetupConfigure.AllSetupConfigure = null;
            XmlOperator.ReadSetupConfigureFromXml();

            Assert.Equal(1, SetupConfigure.AllSetupConfigure.IsVideoSmooth);
            Assert.Equal("D:\\Video", SetupConfigure.AllSetupConfigure.DefaultFolder);
            Assert.Equal(2, SetupConfigure.AllSetupConfigure.ResourceSaveIndex);
        }

        [Fact]
        public void ResourceSaveFileIsCreatedFromTheCurrentValuesAndReadBack()
        {
            ResourceSaveConfigure.AllResourceSaveConfigure = new ResourceSaveConfigure { DefaultSearchHours = 6, DetectTimeMS = 2000, UIDelayTime = 1500, CpuOverloadValue = 75 };

            // With no file present, reading writes one from the current in-memory values instead
            // of loading anything.
            XmlOperator.ReadResourceSaveConfigureFromXml();
            Assert.True(File.Exists(XmlPath("ResourceSaveConfig.Xml")));

            ResourceSaveConfigure.AllResourceSaveConfigure = null;
            // The second read finds that file, so with the holder nulled the four values must come
            // back from it.
            XmlOperator.ReadResourceSaveConfigureFromXml();

            ResourceSaveConfigure read = ResourceSaveConfigure.AllResourceSaveConfigure;
            Assert.Equal(6, read.DefaultSearchHours);
            // DetectTimeMS is a ushort, hence the cast.
            Assert.Equal((ushort)2000, read.DetectTimeMS);
            Assert.Equal(1500, read.UIDelayTime);
            Assert.Equal(75, read.CpuOverloadValue);
        }

        [Fact]
        public void ResourceSaveWriterLeavesAnExistingFile()
        {
            // The file on disk holds 12 while memory holds 48.
            File.WriteAllText(XmlPath("ResourceSaveConfig.Xml"), "<CONFIGURE><DefaultSearchHours>12</DefaultSearchHours></CONFIGURE>");
            ResourceSaveConfigure.AllResourceSaveConfigure = new ResourceSaveConfigure { DefaultSearchHours = 48 };

            // The writer leaves an existing file as it is, so the following read still loads 12.
            XmlOperator.WriteResourceSaveConfigureToXml();
            XmlOperator.ReadResourceSaveConfigureFromXml();

            Assert.Equal(12, ResourceSaveConfigure.AllResourceSaveConfigure.DefaultSearchHours);
        }

        [Fact]
        public void EventCountFileIsCreatedWithDefaultCounts()
        {
            SearchEventCountConfigure.ShowSearchEventCountConfigure = new SearchEventCountConfigure { SaveModeOffSearchEventCount = 10, SaveModeOnSearchEventCount = 20 };

            // With no file present, reading replaces the in-memory 10 and 20 with 3000 and 500
            // rather than keeping the current values.
            XmlOperator.ReadSearchEventCountConfigureFromXml();

            Assert.Equal(3000, SearchEventCountConfigure.ShowSearchEventCountConfigure.SaveModeOffSearchEventCount);
            Assert.Equal(500, SearchEventCountConfigure.ShowSearchEventCountConfigure.SaveModeOnSearchEventCount);
        }
    }
}
