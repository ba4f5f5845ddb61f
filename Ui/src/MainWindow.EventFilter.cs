/*
 * Runs an event search for one playback device and turns the results into segment lists for the
 * device tree and the play slider. SearchDeviceEvent chooses the search and slider windows, calls
 * SDKShell.OpenDeviceSearchEvent once per device or per file (with extra panic, meta and
 * meta-motion passes when a filter configuration is given), removes near-duplicates through
 * EventListMerger, caps the result count, and converts events to segments through
 * ResetSearchEventList. The segments are handed to UpdateTreeViewMethod and
 * UpdatePlayerSliderMethod through asynchronous delegate calls, while the message boxes and the
 * device-list check are posted through dispatchers. It writes the shared fields
 * treeAllEventListToGPS, _AllAlarmSegmentList and configureforTimeBar, and checks
 * _IsCancelSearchEvent between stages so a cancelled search stops before the views are updated.
 * SearchTextFilter removes text meta events that miss the configured tag or message from the
 * tree's normal segments.
 */
using DataLayer;
using Microsoft.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using UiToolkit.Windows;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MessageBoxImage = System.Windows.MessageBoxImage;
using System.Windows.Forms;
using System.ServiceModel; 

namespace Ui
{
	/// <summary>
	/// MainWindow.xaml 的互動邏輯
	/// </summary>
	public partial class MainWindow : GlassWindow
	{
        /// <summary>
        /// The tree range (nTreeStartTime..nTreeEndTime) is the search window when configure is
        /// null; the bar range is the slider window and is only used when updateTimeBar is true. A
        /// non-null configure replaces the tree range, the passed eventMask and the bar-window
        /// calculation with its own settings.
        /// </summary>
        private void SearchDeviceEvent(Device device, SearchFilterConfigure configure, uint eventMask, int nTreeStartTime, int nTreeEndTime, bool updateTimeBar, int nBarStartTime, int nBarEndTime)
        {

            #region 多重防呆
            // Cleared before the guard, so a rejected call still leaves the GPS list empty instead
            // of holding the previous search's events.
            treeAllEventListToGPS.Clear();
            // Rejects a missing device, non-positive timestamps and a reversed tree range; an
            // equal start and end is allowed.
            if (device == null || nTreeStartTime <= 0 || nTreeEndTime <= 0 || nTreeEndTime < nTreeStartTime)
                return;

            // For every device type but DVR, this blocks the calling thread, polling every 100 ms,
            // until _IsDeviceLoadingAllPlayerWindows turns false.
            if (device.Type != DeviceType.DEVICE_DVR)
                while (_IsDeviceLoadingAllPlayerWindows)
                    Thread.Sleep(100);
            #endregion

            #region 排程時間
            // True means the slider can reuse the tree results; it stays true whenever
            // updateTimeBar is false, so no separate bar search is made then.
            bool scheduledTime = true;
            if (updateTimeBar)
            {
                // An invalid or reversed bar range falls back to the tree range, which then makes
                // scheduledTime true for the exact-match test below.
                if (nBarStartTime <= 0 || nBarEndTime <= 0 || nBarEndTime < nBarStartTime)
                {
                    nBarStartTime = nTreeStartTime;
                    nBarEndTime = nTreeEndTime;
                }

                // Only an unconfigured search recomputes the slider window; with a configure the
                // caller's (or fallback) bar range is kept.
                if (configure == null)
                {
                    DateTime timeFrameStartTime = DateTime.MinValue;
                    DateTime timeFrameEndTime = DateTime.MinValue;
                    DateTime t2 = Share.ConvertToDateTime(nTreeStartTime);
                    // DVR with exactly one selected calendar date: the window is the whole day of
                    // the tree start, e.g. a start at 09:30 gives 00:00:00 to 23:59:59 of that
                    // day.
                    if (device.Type == DeviceType.DEVICE_DVR && calendarPlay.SelectedDates.Count == 1)
                    {
                        #region DVR
                        timeFrameStartTime = t2.Date;
                        var u = t2.Date;
                        u = u.AddDays(1);
                        timeFrameEndTime = u.AddSeconds(-1);
                        #endregion
                    }
                    else if (((device.Type == DeviceType.DEVICE_HDD && _RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_ON && _RS_HddLoadCurrentDay == 1)
                        || device.Type == DeviceType.DEVICE_MULTI_FILE))
                    {
                        #region HDD and PC
                        // Here the window is 24 hours starting at the tree start itself rather
                        // than at midnight, e.g. 09:30 gives 09:30:00 to 09:29:59 of the next day.
                        timeFrameStartTime = t2;
                        var u = t2.AddDays(1);
                        timeFrameEndTime = u.AddSeconds(-1);
                        #endregion
                    }
                    else
                    {
                        // All other cases take their day range from GetEventDaysRangeEx, which
                        // fills both bounds by reference.
                        GetEventDaysRangeEx(t2, ref timeFrameStartTime, ref timeFrameEndTime);
                    }
                    // The slider is reset to the computed window and the bar range is then
                    // converted back to timestamps for the bar search.
                    ResetPlaySliderInOutTimeMethod(timeFrameStartTime, timeFrameEndTime);
                    nBarStartTime = Share.ConvertToTimeStamp(timeFrameStartTime);
                    nBarEndTime = Share.ConvertToTimeStamp(timeFrameEndTime);
                }

                // DVR and multi-file devices always count as scheduled; other devices only when
                // the bar range equals the tree range exactly, otherwise a second search over the
                // bar range is made.
                if (device.Type == DeviceType.DEVICE_DVR || device.Type == DeviceType.DEVICE_MULTI_FILE)
                    scheduledTime = true;
                else
                    scheduledTime = (nBarStartTime == nTreeStartTime && nBarEndTime == nTreeEndTime);
            }

            #endregion

            #region 計算搜尋結果列表
            // These lists can stay null depending on the branch taken; later code re-creates them
            // before use.
            List<EVENT_T_P2> normalEventList = null;
            List<EVENT_T_P2> alarmEventList = null;
            List<EVENT_T_P2> barEventList = null;
            bool isPanicVideoIgnore = false;
            // Total number of searches planned; it is passed to every OpenDeviceSearchEvent call
            // together with that call's zero-based position.
            int OpenDeviceCount = 0;

            // Set when the first trimming pass shows the too-many-results message, so the second
            // pass does not show it again.
            bool isSearchEventOverMaxCount = false;

            // searchPunicEventMergerList is only filled in the configured branch, so both trimming
            // passes can only run for a configured search.
            List<EVENT_T_P2> searchEventMergerList = new List<EVENT_T_P2>();
            List<EVENT_T_P2> searchPunicEventMergerList = new List<EVENT_T_P2>();
            List<EVENT_T_P2> searchAllEventList = new List<EVENT_T_P2>();
            int Max_SearchResult;
            // The result cap depends on the resource save mode and is read from the shared
            // SearchEventCountConfigure instance.
            if (_RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_ON)
            {
                Max_SearchResult = SearchEventCountConfigure.ShowSearchEventCountConfigure.SaveModeOnSearchEventCount;
            }
            else
            {
                Max_SearchResult = SearchEventCountConfigure.ShowSearchEventCountConfigure.SaveModeOffSearchEventCount;
            }
            int searchStartTime;
            int searchEndTime;
            if (configure == null)
            {
                // An unconfigured search uses the tree range as given, along with the caller's
                // eventMask.
                searchStartTime = nTreeStartTime;
                searchEndTime = nTreeEndTime;
                //搜索设备多个文件开始
                if (device.Type == DeviceType.DEVICE_MULTI_FILE)
                {
                    normalEventList = new List<EVENT_T_P2>();
                    barEventList = new List<EVENT_T_P2>();
                    DateTime startDateTime = Share.ConvertToDateTime(searchStartTime);
                    DateTime endDateTime = Share.ConvertToDateTime(searchEndTime);
                    int XX = 0;

                    // Each file in the window is opened as its own local file device and searched
                    // separately; the results are appended in file order.
                    List<string> pathList = Share.GetMultiFileDeviceValidFileList(device, startDateTime, endDateTime);
                    int totalOpendevice = pathList.Count;
                    // The bar pass runs before the main pass so XX counts positions across both
                    // loops without gaps.
                    if (!scheduledTime)
                    {
                        DateTime startdatetime1 = Share.ConvertToDateTime(nBarStartTime);
                        DateTime enddatetime1 = Share.ConvertToDateTime(nBarEndTime);
                        List<string> pathList1 = Share.GetMultiFileDeviceValidFileList(device, startdatetime1, enddatetime1);
                        totalOpendevice += barEventList.Count;

                        foreach (string wFilePath in pathList1)
                        {
                            XX++;
                            Device opendevice1 = Share.CreateLocalFileDevice(wFilePath);
                            List<EVENT_T_P2> searhList1 = SDKShell.OpenDeviceSearchEvent(opendevice1, nBarStartTime, nBarEndTime, eventMask, totalOpendevice, XX - 1);
                            barEventList.AddRange(searhList1);
                        }
                    }

                    // Every file is searched with the same tree range; position XX - 1 keeps
                    // increasing from the bar pass.
                    foreach (string wFilePath in pathList)
                    {
                        string RootPath = System.IO.Path.GetPathRoot(wFilePath);
                        // When removable devices are registered, the loop stops entirely (break,
                        // not skip) at the first file whose drive root is not among them; with
                        // none registered every file is searched.
                        if (_DicRemovableDeviceList.Count > 0)
                        {
                            if (!_DicRemovableDeviceList.ContainsKey(RootPath))
                            {
                                break;
                            }
                        }
                        XX++;
                        Device opendevice = Share.CreateLocalFileDevice(wFilePath);
                        List<EVENT_T_P2> SearhList = SDKShell.OpenDeviceSearchEvent(opendevice, searchStartTime, searchEndTime, eventMask, totalOpendevice, XX - 1);
                        normalEventList.AddRange(SearhList);
                    }

                    // Called once after all per-file searches of the multi-file device have
                    // finished.
                    SDKShell.ResumeMultiFileOtherSearch();
                }
                //搜索设备多个文件结束
                else
                {
                    // u is the position of the next search: with a bar pass the bar search takes 0
                    // and the main search 1 out of 2, otherwise the main search is 0 of 1.
                    int u = 0;
                    OpenDeviceCount = 1;

                    if (!scheduledTime)
                    {
                        OpenDeviceCount++;
                        barEventList = SDKShell.OpenDeviceSearchEvent(device, nBarStartTime, nBarEndTime, eventMask,
                            OpenDeviceCount, u);
                        u++;
                    }
                    normalEventList = SDKShell.OpenDeviceSearchEvent(device, searchStartTime, searchEndTime, eventMask,
                        OpenDeviceCount, u);
                }
            }
            else
            {
                // The configuration is kept in a field so later slider updates can read the same
                // filter.
                configureforTimeBar = configure;

                List<EVENT_T_P2> panicEventList = new List<EVENT_T_P2>();

                // A non-zero meta mask adds a meta pass; its result is merged into the alarm list.
                uint MetaEventMask = configure.GetMetaSearchMask();
                searchStartTime = Share.ConvertToTimeStamp(configure.StartTime);
                searchEndTime = Share.ConvertToTimeStamp(configure.EndTime);
                // The passed eventMask is replaced: adding 536870912u keeps the mask at or above
                // that value, so the later eventMask >= 536870912u test passed to
                // ResetSearchEventList is true for every configured search; meta motion adds 128u
                // more.
                eventMask = (configure.IsSearchMetaMotion ? (configure.FilterAlarmMask + 536870912u + 128u) : (configure.FilterAlarmMask + 536870912u));

                if (device.Type == DeviceType.DEVICE_MULTI_FILE)
                {
                    normalEventList = new List<EVENT_T_P2>();
                    int XX = 0;

                    List<string> pathList = Share.GetMultiFileDeviceValidFileList(device, configure.StartTime, configure.EndTime);

                    int Opendevice_resrouce = pathList.Count;
                    // Each pass is counted once per file, e.g. 3 files with a meta mask and an
                    // unfiltered panic mask give 3 + 3 + 3 = 9 planned searches.
                    OpenDeviceCount = Opendevice_resrouce + (MetaEventMask > 0 ? Opendevice_resrouce : 0) +
                        (configure.SearchPanicMask > 0 && !configure.IsFilterPanic ? Opendevice_resrouce : 0);

                    // XX runs on across the normal, panic and meta loops so each per-file search
                    // gets a distinct position.
                    foreach (string wFilePath in pathList)
                    {
                        XX++;
                        Device opendevice = Share.CreateLocalFileDevice(wFilePath);
                        List<EVENT_T_P2> SearhList = SDKShell.OpenDeviceSearchEvent(opendevice, searchStartTime, searchEndTime, eventMask, OpenDeviceCount, XX - 1);
                        normalEventList.AddRange(SearhList);
                    }

                    #region 過濾panic警報
                    if (configure.SearchPanicMask > 0)
                    {
                        // When panic is filtered no panic search is made; the flag is later passed
                        // to ResetSearchEventList instead.
                        if (configure.IsFilterPanic)
                        {
                            isPanicVideoIgnore = true;
                        }
                        else
                        {
                            foreach (string wFilePath in pathList)
                            {
                                XX++;
                                Device opendevice = Share.CreateLocalFileDevice(wFilePath);
                                // The panic pass searches each file again with the fixed mask 16u.
                                List<EVENT_T_P2> SearhList = SDKShell.OpenDeviceSearchEvent(opendevice, searchStartTime, searchEndTime, 16u, OpenDeviceCount, XX - 1);
                                panicEventList.AddRange(SearhList);
                            }
                        }
                    }
                    #endregion

                    #region Meta
                    // Results of the meta pass go into panicEventList, which is appended to
                    // alarmEventList below, so the alarm list ends up with both.
                    if (MetaEventMask > 0)
                    {
                        META_SEARCH_T MetaStruct = configure.GetMetaSearchStruct();
                        alarmEventList = new List<EVENT_T_P2>();

                        foreach (string wFilePath in pathList)
                        {
                            XX++;
                            Device opendevice = Share.CreateLocalFileDevice(wFilePath);
                            List<EVENT_T_P2> SearhList = SDKShell.OpenDeviceSearchEvent(opendevice, searchStartTime, searchEndTime, MetaEventMask, MetaStruct, OpenDeviceCount, XX - 1);
                            panicEventList.AddRange(SearhList);
                        }
                    }
                    #endregion
                }
                else
                {
                    int openDevice_resrouce = 1;
                    // One slot for the main search, one each for meta and unfiltered panic, plus
                    // one kept for the meta-motion search made after segmenting, e.g. meta and
                    // panic both active give 4 with positions 0, 1, 2 and 3.
                    OpenDeviceCount = openDevice_resrouce + Convert.ToByte(MetaEventMask != 0) +
                        Convert.ToByte(configure.SearchPanicMask > 0 && !configure.IsFilterPanic) + 1;

                    // The main search always takes position 0.
                    normalEventList = SDKShell.OpenDeviceSearchEvent(device, searchStartTime, searchEndTime, eventMask, OpenDeviceCount, 0);

                    #region PANIC審錄鈕 
                    if (configure.SearchPanicMask > 0)
                    {

                        if (configure.IsFilterPanic)
                        {
                            isPanicVideoIgnore = true;
                        }
                        else
                        {
                            // The panic search takes position 1 with the fixed mask 16u.
                            panicEventList = SDKShell.OpenDeviceSearchEvent(device, searchStartTime, searchEndTime, 16u, OpenDeviceCount, 1);
                        }
                    }
                    #endregion

                    #region Meta
                    if (MetaEventMask > 0)
                    {
                        META_SEARCH_T MetaStruct = configure.GetMetaSearchStruct();
                        // The position works out to OpenDeviceCount - 2: 2 when a panic search is
                        // also made, 1 when it is not, so it follows the panic slot and precedes
                        // the reserved last slot.
                        alarmEventList = SDKShell.OpenDeviceSearchEvent(device, searchStartTime, searchEndTime, MetaEventMask, MetaStruct, OpenDeviceCount, OpenDeviceCount - openDevice_resrouce - 1);
                    }
                    #endregion
                }
                // Panic and meta results are treated as alarm events from here on.
                if (panicEventList != null && panicEventList.Count > 0)
                {
                    if (alarmEventList == null)
                        alarmEventList = new List<EVENT_T_P2>();
                    alarmEventList.AddRange(panicEventList);
                }

                // Panic events are noted from the raw normal list before merging, so they can be
                // kept through the result cap below.
                foreach (EVENT_T_P2 wevent in normalEventList)
                {
                    if (wevent.uiEventType == (uint)AlarmEventType.PANIC)
                    {
                        searchPunicEventMergerList.Add(wevent);
                    }
                }

                // Both lists are made non-null so EventListMerger gets a list to enumerate.
                if (normalEventList == null)
                    normalEventList = new List<EVENT_T_P2>();
                if (alarmEventList == null)
                    alarmEventList = new List<EVENT_T_P2>();

                // Merging drops near-duplicate events; see EventListMerger for the rule.
                List<EVENT_T_P2> NormalmergerList = EventListMerger(normalEventList);
                List<EVENT_T_P2> AlarmMergerList = EventListMerger(alarmEventList);

                // Both lists end up as fresh lists holding only the merged results.
                normalEventList = null;
                alarmEventList = null;

                if (normalEventList == null)
                {
                    normalEventList = new List<EVENT_T_P2>();
                    normalEventList.AddRange(NormalmergerList);
                }

                if (alarmEventList == null)
                {
                    alarmEventList = new List<EVENT_T_P2>();
                    alarmEventList.AddRange(AlarmMergerList);
                }

                // Trims only when panic events were found and the non-panic total exceeds the cap,
                // e.g. cap 500, 400 normal of which 10 panic, 200 alarm: 400 + 200 - 10 = 590 >
                // 500, so 90 entries are removed.
                if (searchPunicEventMergerList.Count > 0 && normalEventList.Count + alarmEventList.Count - searchPunicEventMergerList.Count > Max_SearchResult)
                {
                    List<EVENT_T_P2> normalEventListTmp = new List<EVENT_T_P2>();

                    normalEventListTmp.AddRange(normalEventList);

                    // The original list is enumerated while panic events are removed from the
                    // copy, since removing from a list during its own enumeration would throw.
                    foreach (EVENT_T_P2 wevent in normalEventList)
                    {
                        if (wevent.uiEventType == (uint)AlarmEventType.PANIC)
                        {
                            normalEventListTmp.Remove(wevent);
                        }
                    }

                    normalEventList.Clear();
                    normalEventList.AddRange(normalEventListTmp);

                    searchEventMergerList.AddRange(normalEventList);
                    searchEventMergerList.AddRange(alarmEventList);

                    // The combined non-panic events are sorted by time and entries are removed
                    // from the front until Max_SearchResult remain.
                    searchAllEventList = SortEventListByTime(searchEventMergerList);
                    searchAllEventList.RemoveRange(0, (searchAllEventList.Count - Max_SearchResult));
                    // The saved panic events are appended after trimming, so they are never
                    // dropped by the cap and the total may exceed it by the panic count.
                    searchAllEventList.AddRange(searchPunicEventMergerList);

                    alarmEventList.Clear();
                    normalEventList.Clear();

                    // The trimmed list is split back by event type; a type that is in neither set
                    // is dropped from both lists.
                    foreach (EVENT_T_P2 wsearchEvent in searchAllEventList)
                    {
                        if ((wsearchEvent.uiEventType == (uint)AlarmEventType.ALARM_IN) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.VLOSS) ||
                            (wsearchEvent.uiEventType == 2) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.BLIND) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.HIGH_SPEED) ||
                            (wsearchEvent.uiEventType == 4) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.G_SENSOR) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.PANIC))
                        {
                            normalEventList.Add(wsearchEvent);
                        }
                        else if ((wsearchEvent.uiEventType == (uint)AlarmEventType.META_GPS) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_G_SENSOR) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_SPEED) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_TEXTA) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_TEXTB) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_INPUT) ||
                            (wsearchEvent.uiEventType == (uint)AlarmEventType.META_IGN) ||
                            (wsearchEvent.uiEventType == 16) ||
                            (wsearchEvent.uiEventType == 15))
                        {
                            alarmEventList.Add(wsearchEvent);
                        }
                    }



                    // Marks that the message has been queued, so the second pass does not show it
                    // again.
                    isSearchEventOverMaxCount = true;

                    // The message box is queued on the window's dispatcher rather than shown
                    // inline, and this method continues without waiting for it.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                    {
                        MessageBoxEx.Show(this, "Too many search results were returned.Only the first " + Max_SearchResult + " results are being displayed." + Environment.NewLine + "If you wish to display all results, please adjust your search parameters and try again.", "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                    });

                }
            }
            // The device search is closed before segmenting, and also before the cancel check so a
            // cancelled search does not skip it.
            SDKShell.CloseDeviceSearchEvent(device);

            // A cancelled search closes the status message and returns before any segment or view
            // update.
            if (_IsCancelSearchEvent)
            {
                CloseStatusMessageMethod();
                return;
            }

            List<NORMAL_SEGMENT> treeNormalSegmentList = new List<NORMAL_SEGMENT>();
            List<ALARM_SEGMENT> treeAlarmSegmentList = new List<ALARM_SEGMENT>();
            // ResetSearchEventList returns normal segments under key true and alarm segments under
            // key false; the first argument is the mask >= 536870912u test.
            Dictionary<bool, object> dicTreeNormalAlarmSegmentList = ResetSearchEventList(eventMask >= 536870912u, normalEventList, alarmEventList, searchStartTime, searchEndTime, isPanicVideoIgnore);

            // A missing key yields null, which is handled when the segments are copied below.
            List<NORMAL_SEGMENT> normalSegmentList = dicTreeNormalAlarmSegmentList.ContainsKey(true) ? dicTreeNormalAlarmSegmentList[true] as List<NORMAL_SEGMENT> : null;
            List<ALARM_SEGMENT> alarmSegmentList = dicTreeNormalAlarmSegmentList.ContainsKey(false) ? dicTreeNormalAlarmSegmentList[false] as List<ALARM_SEGMENT> : null;

            // Both lists are reused for the second trimming pass, so their earlier contents are
            // discarded first.
            searchEventMergerList.Clear();
            searchAllEventList.Clear();
            if (normalEventList == null)
            {
                normalEventList = new List<EVENT_T_P2>();
            }
            if (alarmEventList == null)
            {
                alarmEventList = new List<EVENT_T_P2>();
            }
            // Same trimming rule as above, applied to the lists as they stand after segmenting; it
            // affects the GPS list below, not the segments already built.
            if (searchPunicEventMergerList.Count > 0 && normalEventList.Count + alarmEventList.Count - searchPunicEventMergerList.Count > Max_SearchResult)
            {
                List<EVENT_T_P2> normalEventListTmp = new List<EVENT_T_P2>();

                normalEventListTmp.AddRange(normalEventList);

                foreach (EVENT_T_P2 wevent in normalEventList)
                {
                    if (wevent.uiEventType == (uint)AlarmEventType.PANIC)
                    {
                        normalEventListTmp.Remove(wevent);
                    }
                }

                normalEventList.Clear();
                normalEventList.AddRange(normalEventListTmp);

                searchEventMergerList.AddRange(normalEventList);
                searchEventMergerList.AddRange(alarmEventList);

                searchAllEventList = SortEventListByTime(searchEventMergerList);
                searchAllEventList.RemoveRange(0, (searchAllEventList.Count - Max_SearchResult));
                searchAllEventList.AddRange(searchPunicEventMergerList);

                alarmEventList.Clear();
                normalEventList.Clear();

                foreach (EVENT_T_P2 wsearchEvent in searchAllEventList)
                {
                    if ((wsearchEvent.uiEventType == (uint)AlarmEventType.ALARM_IN) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.VLOSS) ||
                        (wsearchEvent.uiEventType == 2) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.BLIND) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.HIGH_SPEED) ||
                        (wsearchEvent.uiEventType == 4) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.G_SENSOR) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.PANIC))
                    {
                        normalEventList.Add(wsearchEvent);
                    }
                    else if ((wsearchEvent.uiEventType == (uint)AlarmEventType.META_GPS) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_G_SENSOR) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_SPEED) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_TEXTA) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_TEXTB) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_INPUT) ||
                        (wsearchEvent.uiEventType == (uint)AlarmEventType.META_IGN) ||
                        (wsearchEvent.uiEventType == 16) ||
                        (wsearchEvent.uiEventType == 15))
                    {
                        alarmEventList.Add(wsearchEvent);
                    }
                }

                // The message is only queued if the first pass did not already queue it.
                if (!isSearchEventOverMaxCount)
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                    {
                        MessageBoxEx.Show(this, "Too many search results were returned.Only the first " + Max_SearchResult + " results are being displayed." + Environment.NewLine + "If you wish to display all results, please adjust your search parameters and try again.", "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                    });
                }

            }

            // The GPS list receives every remaining normal and alarm event of this search.
            if (normalEventList != null)
            {
                treeAllEventListToGPS.AddRange(normalEventList);
            }
            if (alarmEventList != null)
            {
                treeAllEventListToGPS.AddRange(alarmEventList);
            }
            #endregion

            #region 依照條件過濾Meta Motion
            // A configured search makes one more search for the slider's meta-motion alarms.
            if (configure != null)
            {
                // The mask is above 536870912u, so the flag passed to ResetSearchEventList is
                // true.
                uint wEventType = 536871039u;
                // Position OpenDeviceCount - 1 is the slot kept for this search when
                // OpenDeviceCount was computed; its result replaces barEventList, so the slider
                // pass below uses it.
                barEventList = SDKShell.OpenDeviceSearchEvent(device, searchStartTime, searchEndTime, wEventType, OpenDeviceCount, OpenDeviceCount - 1);
                Dictionary<bool, object> dicAlarmEventList = ResetSearchEventList(wEventType >= 536870912u, barEventList, alarmEventList, searchStartTime, searchEndTime, false);
                // The previous alarm segment list is emptied before the field is replaced, so any
                // other holder of that list also sees it empty.
                _AllAlarmSegmentList?.Clear();
                // Only the alarm segments are kept; a missing false key leaves the field null.
                _AllAlarmSegmentList = dicAlarmEventList.ContainsKey(false) ? dicAlarmEventList[false] as List<ALARM_SEGMENT> : null;
            }
            #endregion

            #region 搜尋結果分類

            if (normalSegmentList != null)
            {
                treeNormalSegmentList.AddRange(normalSegmentList);
            }
            if (alarmSegmentList != null)
            {
                treeAlarmSegmentList.AddRange(alarmSegmentList);
            }

            // Unlike the result of ResetSearchEventList, this dictionary always has both keys,
            // each with a non-null list.
            Dictionary<bool, object> dicTreeNormalAlarmSegmentList_1 = new Dictionary<bool, object>();
            dicTreeNormalAlarmSegmentList_1.Add(true, treeNormalSegmentList);
            dicTreeNormalAlarmSegmentList_1.Add(false, treeAlarmSegmentList);
            #endregion

            // Second cancel check, before the tree is updated.
            if (_IsCancelSearchEvent)
            {
                CloseStatusMessageMethod();
                return;
            }

            #region 更新裝置樹列表
            // The tree is told whether the segments come from a configured (filtered) search.
            bool isActiveSearch = (configure != null);
            //如果有搜尋且有TEXT設定條件則依照設定過濾normalsegment
            if (isActiveSearch && configure.IsSearchText)
            {
                // Only a configured search with text enabled filters the text meta events inside
                // the normal segments.
                SearchTextFilter(configure.SearchTextTagValue, configure.SearchTextMessageValue, ref treeNormalSegmentList);
            }

            // The check against the play source list runs on that list's dispatcher; the tree
            // update itself is started from there as an asynchronous delegate call.
            LbPlaySource.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (GeneralVoidDelegate)delegate
                    {
                        // The device may have been removed from the play source list during the
                        // search; the tree is only updated if an item with the same Key is still
                        // there.
                        bool isVail = false;
                        foreach (ListBoxItem item in LbPlaySource.Items)
                        {
                            Device ndevice = item.Tag as Device;
                            if (ndevice != null)
                            {
                                if (ndevice.Key == device.Key)
                                {
                                    isVail = true;
                                    break;
                                }
                            }
                        }
                        if (isVail)
                        {
                            // UpdateTreeViewMethod runs through an asynchronous delegate call, so
                            // this lambda returns without waiting for it.
                            AsyncUpdateTreeView a2 = new AsyncUpdateTreeView(UpdateTreeViewMethod);
                            a2.BeginInvoke(dicTreeNormalAlarmSegmentList_1, isActiveSearch, null, null);
                        }
                    }
            );
            #endregion

            // Third cancel check, before the slider is updated.
            if (_IsCancelSearchEvent)
            {
                CloseStatusMessageMethod();
                return;
            }

            #region 更新播放滑桿片段
            // With updateTimeBar false the slider is left untouched.
            if (updateTimeBar)
            {
                // 如果時間一致則直接用裝置樹所搜尋到的列表
                if (scheduledTime)
                {
                    // When the windows match, the tree's segment dictionary is passed unchanged to
                    // the slider and the method ends.
                    AsyncUpdatePlayerSlider a4 = new AsyncUpdatePlayerSlider(UpdatePlayerSliderMethod);
                    a4.BeginInvoke(dicTreeNormalAlarmSegmentList_1, null, null);
                    return;
                }

                // 如果時間不一致則重新搜尋
                List<NORMAL_SEGMENT> timeBarNormalSegmentList = new List<NORMAL_SEGMENT>();
                List<ALARM_SEGMENT> timeBarAlarmSegmentList = new List<ALARM_SEGMENT>();
                // Otherwise barEventList is segmented over the bar range; for an unconfigured
                // search it is the bar search above, for a configured one the meta-motion search.
                Dictionary<bool, object> dicTimeBarNormalAlarmSegmentList = ResetSearchEventList((eventMask >= 536870912u), barEventList, alarmEventList, nBarStartTime, nBarEndTime, isPanicVideoIgnore);
                List<NORMAL_SEGMENT> barNormalSegmentList = dicTimeBarNormalAlarmSegmentList.ContainsKey(true) ? dicTimeBarNormalAlarmSegmentList[true] as List<NORMAL_SEGMENT> : null;
                List<ALARM_SEGMENT> barAlarmSegmentList = dicTimeBarNormalAlarmSegmentList.ContainsKey(false) ? dicTimeBarNormalAlarmSegmentList[false] as List<ALARM_SEGMENT> : null;

                if (barNormalSegmentList != null)
                    timeBarNormalSegmentList.AddRange(barNormalSegmentList);
                if (barAlarmSegmentList != null)
                    timeBarAlarmSegmentList.AddRange(barAlarmSegmentList);

                Dictionary<bool, object> dicTimeBarNormalAlarmSegmentList_1 = new Dictionary<bool, object>();
                dicTimeBarNormalAlarmSegmentList_1.Add(true, timeBarNormalSegmentList);
                dicTimeBarNormalAlarmSegmentList_1.Add(false, timeBarAlarmSegmentList);

                // Both lists are always present, so the slider update gets two non-null entries
                // even when no segments were found.
                AsyncUpdatePlayerSlider a3 = new AsyncUpdatePlayerSlider(UpdatePlayerSliderMethod);
                a3.BeginInvoke(dicTimeBarNormalAlarmSegmentList_1, null, null);
            }
            #endregion


        }


        /// <summary>
        /// Removes repeated events of the same fragment, event type and uiExt, keeping the input
        /// order of the events it keeps. The first event of each key is always kept; panic events
        /// and type 16 are always kept; any other event is kept only if it starts more than 2 after
        /// the end of the last kept event with the same key. Dropped events do not update that end
        /// time. Example for one key: 10-20 kept, 21-30 dropped (21 - 20 = 1), 25-40 kept (25 - 20
        /// = 5), and the stored end becomes 40.
        /// </summary>
        private List<EVENT_T_P2> EventListMerger(List<EVENT_T_P2> list)
        {
            List<EVENT_T_P2> output = new List<EVENT_T_P2>();
            Dictionary<uint, Dictionary<AlarmEventType, Dictionary<uint, int>>> tmpMp
             = new Dictionary<uint, Dictionary<AlarmEventType, Dictionary<uint, int>>>();

            foreach (EVENT_T_P2 item in list)
            {
                uint fragid = item.uiFragID;
                uint uiext = item.uiExt;

                Type type = typeof(AlarmEventType);
                // Enum.Parse of a numeric string returns that value even if it is not a named
                // member, so unknown event types do not throw here.
                AlarmEventType EventType = (AlarmEventType)Enum.Parse(type, item.uiEventType.ToString());

                if (tmpMp.ContainsKey(fragid))
                {
                    if (tmpMp[fragid].ContainsKey(EventType))
                    {
                        if (tmpMp[fragid][EventType].ContainsKey(uiext))
                        {
                            // Panic and type-16 events bypass the time-gap test but still update
                            // the stored end time.
                            if (item.uiEventType == (uint)AlarmEventType.PANIC ||
                                item.uiEventType == 16)
                            {
                                tmpMp[fragid][EventType][uiext] = item.nEndTime;
                                output.Add(item);
                            }
                            else if (item.nStartTime - tmpMp[fragid][EventType][uiext] > 2)
                            {
                                // Strictly more than 2: an event starting exactly 2 after the
                                // stored end is dropped.
                                tmpMp[fragid][EventType][uiext] = item.nEndTime;
                                output.Add(item);
                            }

                        }
                        else
                        {
                            // First event of a new uiExt under a known fragment and type starts a
                            // new key and is kept.
                            tmpMp[fragid][EventType].Add(uiext, item.nEndTime);
                            output.Add(item);
                        }
                    }
                    else
                    {
                        // First event of a new type under a known fragment.
                        tmpMp[fragid].Add(EventType, new Dictionary<uint, int>());
                        tmpMp[fragid][EventType].Add(uiext, item.nEndTime);
                        output.Add(item);
                    }
                }
                else
                {
                    // First event of a new fragment creates all three levels of the map.
                    tmpMp.Add(item.uiFragID, new Dictionary<AlarmEventType, Dictionary<uint, int>>());
                    tmpMp[item.uiFragID].Add(EventType, new Dictionary<uint, int>());
                    tmpMp[item.uiFragID][EventType].Add(uiext, item.nEndTime);
                    output.Add(item);
                }

            }
            tmpMp.Clear();

            return output;
        }

        /// <summary>
        /// Filters the text meta events (type 11) inside each normal segment's ConMetaList; events
        /// of other types are never removed. A "*" value matches anything; with both values set, an
        /// event is kept if either its tag contains the tag value or its message contains the
        /// message value. Matching uses string.Contains, which is case-sensitive. The segments'
        /// lists are changed in place.
        /// </summary>
        private void SearchTextFilter(string tag, string msg, ref List<NORMAL_SEGMENT> normalSegmentList)
        {
            // Both values set to "*" keep every event, so nothing is scanned.
            if (tag == "*" && msg == "*")
                return;

            foreach (NORMAL_SEGMENT wsegment in normalSegmentList)
            {
                if (wsegment.ConMetaList != null)
                {
                    // Matches are collected first and removed after the scan, because removing
                    // from ConMetaList while enumerating it would throw.
                    List<EVENT_T_P2> del = new List<EVENT_T_P2>();

                    foreach (EVENT_T_P2 wevent in wsegment.ConMetaList)
                    {
                        // The tag is read from szEventMsg with the 8u argument, the message from
                        // the whole array.
                        string wtag = Share.GetStringFromBytes(wevent.szEventMsg, 8u);
                        string wmessage = Share.GetStringFromBytes(wevent.szEventMsg);

                        // Only type-11 events are tested; the continue statements below keep an
                        // event by skipping the deletion.
                        if (wevent.uiEventType == 11)
                        {
                            // Tag wildcard: only the message must contain msg.
                            if (tag == "*" && msg != "*")
                            {
                                if (wmessage.Contains(msg))
                                {
                                    continue;
                                }
                            }
                            else if (tag != "*" && msg == "*")
                            {
                                if (wtag.Contains(tag))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Neither value is a wildcard: a match on either the message or
                                // the tag is enough to keep the event.
                                if (wmessage.Contains(msg) || wtag.Contains(tag))
                                {
                                    continue;
                                }
                            }

                            // Reached only when the event fails the applicable test.
                            del.Add(wevent);
                        }
                    }

                    // Removal uses the events' equality, so an equal event elsewhere in the list
                    // may be the one removed.
                    foreach (EVENT_T_P2 delevent in del)
                    {
                        wsegment.ConMetaList.Remove(delevent);
                    }
                }
            }
        }
    }
}
