/*
 * Searches a device's recorded events for days picked on the playback calendar or in the search
 * filter, and starts playback of one chosen day. The starter methods run SDK searches through
 * delegate BeginInvoke and return at once. Completion callbacks and dispatcher calls bring the
 * results back to the window's controls. PlaybackStartedByDoubleClickDayButton sets _IsSearchEvent
 * and PlaybackFinishedByDoubleClickDayButton clears it, and the multi-day tree search waits until
 * the flag is clear. For multi-file sources, the per-day file map is rebuilt with each file's
 * recorded span before playback starts, and helpers at the end sort event lists and merge
 * back-to-back disk map spans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Runtime.Remoting;

using System.Threading;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Primitives;

using UiToolkit.Controls;

using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using UiToolkit.Windows;

using UiToolkit;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using DataLayer.Entities;

namespace Ui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : GlassWindow
    {
        #region Search Events

        /// <summary>
        /// Starts an event search for the calendar's selected range and widens the player slider to
        /// cover it. The search itself uses the recorded span of the last selected day. When the
        /// selection spans several days, a second background search afterwards covers the whole
        /// range for the event tree. A null device is ignored.
        /// </summary>
        private void SearchEventByCalendarSelectedDate(Device device, bool isActiveSearch)
        {
            if (device == null)
            {
                return;
            }
            // inTime/outTime bound the event search and treeStartTime/treeEndTime the tree range.
            // All four stay 0 when no valid dates or day buttons with disk maps are found.
            int inTime = 0;
            int outTime = 0;
            int treeStartTime = 0;
            int treeEndTime = 0;
            DateTime inDateTime, outDateTime;
            RegetPlaybackCalendarSelectedDates(true, out inDateTime, out outDateTime);
            // Only the day-of-month numbers are compared, and this runs before the MinValue check
            // below, so two MinValue dates count as the same day.
            bool isDiffDay = ((inDateTime.Day == outDateTime.Day) ? false : true);
            if (inDateTime != DateTime.MinValue && outDateTime != DateTime.MinValue)
            {
                ResetPlaybackCalendarSelectedDatesMethod(inDateTime, outDateTime);
                CalendarDayButton inDayButton;
                CalendarDayButton outDayButton;
                // For a multi-day selection both buttons come from the last day, so inTime and
                // outTime become that day's recorded start and end.
                if (isDiffDay)
                {
                    inDayButton = calendarPlay.FindDayButtonFromDay(outDateTime);
                    outDayButton = calendarPlay.FindDayButtonFromDay(outDateTime);
                }
                else
                {
                    inDayButton = calendarPlay.FindDayButtonFromDay(inDateTime);
                    outDayButton = calendarPlay.FindDayButtonFromDay(outDateTime);
                }
                // Each button's Tag holds the day's disk map entry. Without one on either button
                // no times are taken here, and the search below runs with zeros.
                if (inDayButton != null && inDayButton.Tag != null && outDayButton != null && outDayButton.Tag != null)
                {
                    inTime = ((DISKMAP_T_P2)inDayButton.Tag).nStartTime;
                    outTime = ((DISKMAP_T_P2)outDayButton.Tag).nEndTime;
                    if (isDiffDay)
                    {
                        // A start day that has no recording, or no button in the shown month,
                        // starts at its own midnight.
                        treeStartTime = calendarPlay.FindDayButtonFromDay(inDateTime)?.Tag is DISKMAP_T_P2 inDayDiskmap ? inDayDiskmap.nStartTime : Share.ConvertToTimeStamp(inDateTime);
                        // This cast relies on the check above, since outDayButton was found for
                        // the same day and its Tag was non-null.
                        treeEndTime = ((DISKMAP_T_P2)calendarPlay.FindDayButtonFromDay(outDateTime).Tag).nEndTime;
                    }
                    else
                    {
                        treeStartTime = inTime;
                        treeEndTime = outTime;
                    }
                }
            }
            // When the slider already has a range, it is widened to run from the earlier start
            // date through 23:59:59 of the later end date. Example: slider 3rd 10:00 to 4th 12:00
            // and calendar 2nd to 4th give 2nd 00:00 to 4th 23:59:59. The start date differs from
            // the slider's, so treeStartTime is kept; the end date matches, so treeEndTime becomes
            // 4th 23:59:59.
            if (PlayerSlider.InTime != null && PlayerSlider.OutTime != null)
            {
                DateTime sliderInTime = PlayerSlider.InTime.Value;
                DateTime sliderOutTime = PlayerSlider.OutTime.Value;
                // An unset (MinValue) calendar start falls back to the slider's start date.
                DateTime tempInTime = inDateTime != DateTime.MinValue && inDateTime < sliderInTime.Date ? inDateTime : sliderInTime.Date;
                DateTime tempOutTime = outDateTime > sliderOutTime.Date ? outDateTime : sliderOutTime.Date;
                tempOutTime = tempOutTime.AddDays(1).AddSeconds(-1);
                if (tempInTime.Date == sliderInTime.Date)
                {
                    treeStartTime = Share.ConvertToTimeStamp(tempInTime);
                }
                if (tempOutTime.Date == sliderOutTime.Date)
                {
                    treeEndTime = Share.ConvertToTimeStamp(tempOutTime);
                }
                MakePlayerSliderSpecifiedDateAsStartMethod(tempInTime, tempOutTime, calendarPlay.SelectedDate);
            }

            // The search runs off the calling thread. PlaybackSearchEventFinished gets
            // isActiveSearch back as its AsyncState.
            PlaybackSearchEventStarted(isActiveSearch);
            AsyncSearchDeviceEvent search = new AsyncSearchDeviceEvent(SearchDeviceEvent);
            search.BeginInvoke(device, null, SDKShell.SEARCH_SEGMENT, inTime, outTime, true, treeStartTime, treeEndTime, new AsyncCallback(PlaybackSearchEventFinished), isActiveSearch);
            // For several days, the tree gets a second search from the first day's recorded start
            // (or midnight) to the last day's recorded end (or 23:59:59).
            if (isDiffDay)
            {
                ResetPlaybackCalendarSelectedDatesMethod(inDateTime, outDateTime);
                // A day with no recording or no shown button spans its whole day.
                inTime = calendarPlay.FindDayButtonFromDay(inDateTime)?.Tag is DISKMAP_T_P2 firstDayDiskmap ? firstDayDiskmap.nStartTime : Share.ConvertToTimeStamp(inDateTime);
                outTime = calendarPlay.FindDayButtonFromDay(outDateTime)?.Tag is DISKMAP_T_P2 lastDayDiskmap ? lastDayDiskmap.nEndTime : Share.ConvertToTimeStamp(outDateTime.AddDays(1).AddSeconds(-1));
                AsnycAddEventListOfPreviousDays addList = new AsnycAddEventListOfPreviousDays(AddEventListOfPreviousDays);
                addList.BeginInvoke(device, SDKShell.SEARCH_SEGMENT, inTime, outTime, null, null);
            }
        }

        /// <summary>
        /// Runs on a background thread. It waits until _IsSearchEvent is clear, searches the given
        /// range, and splits the result into normal and alarm segment lists. If the device is still
        /// listed as a playback source, it sends those lists to UpdateTreeViewMethod.
        /// </summary>
        private void AddEventListOfPreviousDays(Device device, uint eventMask, int nTreeStartTime, int nTreeEndTime)
        {
            // Polls every 100 ms, so this search does not start while the flagged search is still
            // running.
            while (_IsSearchEvent)
            {
                Thread.Sleep(100);
            }
            List<EVENT_T_P2> eventList = SDKShell.OpenDeviceSearchEvent(device, nTreeStartTime, nTreeEndTime, eventMask, 0, 0);
            List<EVENT_T_P2> eventDisplayList = new List<EVENT_T_P2>();
            List<NORMAL_SEGMENT> treeNormalSegmentList = new List<NORMAL_SEGMENT>();
            List<ALARM_SEGMENT> treeAlarmSegmentList = new List<ALARM_SEGMENT>();
            // The first argument is whether the mask is at or above that threshold. The result
            // maps true to normal segments and false to alarm segments, and either key may be
            // missing.
            Dictionary<bool, object> dicTreeNormalAlarmSegmentList = ResetSearchEventList(eventMask >= 536870912u, eventList, eventDisplayList, nTreeStartTime, nTreeEndTime, false);
            List<NORMAL_SEGMENT> normalSegmentList = dicTreeNormalAlarmSegmentList.ContainsKey(true) ? dicTreeNormalAlarmSegmentList[true] as List<NORMAL_SEGMENT> : null;
            List<ALARM_SEGMENT> alarmSegmentList = dicTreeNormalAlarmSegmentList.ContainsKey(false) ? dicTreeNormalAlarmSegmentList[false] as List<ALARM_SEGMENT> : null;
            if (normalSegmentList != null)
            {
                treeNormalSegmentList.AddRange(normalSegmentList);
            }
            if (alarmSegmentList != null)
            {
                treeAlarmSegmentList.AddRange(alarmSegmentList);
            }
            // Fresh lists are used so the dictionary passed on always has both keys, with an empty
            // list where the search returned none.
            Dictionary<bool, object> dicTreeNormalAlarmSegmentList2 = new Dictionary<bool, object>();
            dicTreeNormalAlarmSegmentList2.Add(true, treeNormalSegmentList);
            dicTreeNormalAlarmSegmentList2.Add(false, treeAlarmSegmentList);

            _IsSearchMultipleDays = true;
            // Runs on the list's dispatcher. The device may have been removed from LbPlaySource
            // while the search ran, and in that case the result is dropped.
            LbPlaySource.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
            new GeneralVoidDelegate(delegate()
            {
                bool isContained = false;
                foreach (ListBoxItem item in LbPlaySource.Items)
                {
                    Device itemDevice = item.Tag as Device;
                    if (itemDevice != null && itemDevice.Key == device.Key)
                    {
                        isContained = true;
                        break;
                    }
                }
                if (isContained)
                {
                    AsyncUpdateTreeView upadteTree = new AsyncUpdateTreeView(UpdateTreeViewMethod);
                    upadteTree.BeginInvoke(dicTreeNormalAlarmSegmentList2, false, null, null);
                }
            }));
        }

        #endregion Search Events
        #region Create Events

        /// <summary>
        /// Searches events from startTime to endTime for the search filter and returns at once when
        /// startTime is after endTime. In both modes the slider is widened as in
        /// SearchEventByCalendarSelectedDate. A latched search passes the filter configuration with
        /// a zero mask and keeps the tree range equal to the search range. An unlatched search
        /// drops the configuration and searches segments over the possibly widened tree range.
        /// </summary>
        private void SearchEventBySearchFilterConfigure(Device device, DateTime startTime, DateTime endTime, SearchFilterConfigure configure, bool isLatched)
        {
            if (startTime > endTime)
            {
                return;
            }
            int inTime = Share.ConvertToTimeStamp(startTime);
            int outTime = Share.ConvertToTimeStamp(endTime);
            int treeStartTime = inTime;
            int treeEndTime = outTime;
            if (PlayerSlider.InTime != null && PlayerSlider.OutTime != null)
            {
                DateTime sliderInTime = PlayerSlider.InTime.Value;
                DateTime sliderOutTime = PlayerSlider.OutTime.Value;
                // Both ends are taken as whole dates here, so the times of day in startTime and
                // endTime do not change the widened range.
                DateTime tempInTime = startTime.Date < sliderInTime.Date ? startTime.Date : sliderInTime.Date;
                DateTime tempOutTime = endTime.Date > sliderOutTime.Date ? endTime.Date : sliderOutTime.Date;
                tempOutTime = tempOutTime.AddDays(1).AddSeconds(-1);
                if (tempInTime.Date == sliderInTime.Date)
                {
                    treeStartTime = Share.ConvertToTimeStamp(tempInTime);
                }
                if (tempOutTime.Date == sliderOutTime.Date)
                {
                    treeEndTime = Share.ConvertToTimeStamp(tempOutTime);
                }
                MakePlayerSliderSpecifiedDateAsStartMethod(tempInTime, tempOutTime, startTime);
            }
            uint eventMask = 0;
            // A latched search undoes any widening of the tree range above, though the slider
            // keeps its widened range.
            if (isLatched)
            {
                treeStartTime = inTime;
                treeEndTime = outTime;
            }
            else
            {
                configure = null;
                eventMask = SDKShell.SEARCH_SEGMENT;
            }
            // isLatched serves both as the started flag and as the callback's AsyncState.
            PlaybackSearchEventStarted(isLatched);
            AsyncSearchDeviceEvent search = new AsyncSearchDeviceEvent(SearchDeviceEvent);
            search.BeginInvoke(device, configure, eventMask, inTime, outTime, true, treeStartTime, treeEndTime, new AsyncCallback(PlaybackSearchEventFinished), isLatched);
        }

        #endregion Create Events
        #region PlaybackBy Event

        /// <summary>
        /// Runs PlaybackByCalendarSelectedDate on the calendar's dispatcher thread. It calls
        /// directly when already on that thread and otherwise queues the call without waiting. Null
        /// devices are ignored.
        /// </summary>
        private void PlaybackByCalendarSelectedDateMethod(Device device)
        {
            if (device == null)
            {
                return;
            }
            if (Thread.CurrentThread == calendarPlay.Dispatcher.Thread)
            {
                PlaybackByCalendarSelectedDate(device);
            }
            else
            {
                AsyncPlaybackByCalendarSelectedDate playback = new AsyncPlaybackByCalendarSelectedDate(PlaybackByCalendarSelectedDate);
                calendarPlay.Dispatcher.BeginInvoke(playback, device);
            }
        }

        /// <summary>
        /// Starts playback of one day for a device listed in LbPlaySource. The day is the
        /// calendar's selected date, or else the device's saved playback time; with neither, it
        /// returns. It stops open play windows, creates missing ones, seeks non-DVR devices to the
        /// saved time and searches events over the day's recorded span. Multi-file devices are
        /// handed to PlaybackMutiFiles instead.
        /// </summary>
        private void PlaybackByCalendarSelectedDate(Device device)
        {
            bool isDevice = false;
            foreach (ListBoxItem item in LbPlaySource.Items)
            {
                Device itemDevice = item.Tag as Device;
                if (itemDevice != null && itemDevice.Key == device.Key)
                {
                    isDevice = true;
                    break;
                }
            }
            if (!isDevice)
            {
                return;
            }
            DateTime inTime;
            DateTime outTime;
            // With no selected date, the saved playback time is used unchanged. A selected date
            // also overwrites PlayBackTime with that date's stamp and resets the GPS route.
            if (calendarPlay.SelectedDate == null)
            {
                if (device.PlayBackTime == MainWindow.INVALID_PLAY_TIME)
                {
                    return;
                }
                inTime = Share.ConvertToDateTime(device.PlayBackTime);
                ResetPlaybackCalendarSelectedDatesMethod(inTime, inTime);
            }
            else
            {
                inTime = calendarPlay.SelectedDate.Value;
                ResetPlaybackCalendarSelectedDatesMethod(inTime, inTime);
                device.PlayBackTime = Share.ConvertToTimeStamp(inTime);
                ResetRouteOfGPS(inTime);
            }
            DateTime dateTime1 = inTime;
            // Last second of the same day; for example, 5th 00:00 gives 5th 23:59:59.
            outTime = inTime.AddDays(1).AddSeconds(-1);
            CalendarDayButton dayButton = calendarPlay.FindDayButtonFromDay(inTime);
            // Polls every 50 ms until the calendar has produced a button for the day. This runs on
            // the calendar's dispatcher, so the queued calendar work is let run between polls.
            while (dayButton == null)
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new GeneralVoidDelegate(delegate() { }));
                Thread.Sleep(50);
                dayButton = calendarPlay.FindDayButtonFromDay(inTime);
            }
            // When the button has no disk map, the error is reported and the default value stays.
            // fragId then comes from that default, and no event search is started at the end.
            DISKMAP_T_P2 diskmapT = default(DISKMAP_T_P2);
            if (dayButton.Tag != null)
            {
                diskmapT = (DISKMAP_T_P2)dayButton.Tag;
            }
            else
            {
                ErrorHandlingMsg(string.Format("<#:2222> PlaybackByCalendarSelectedDate() {0} {1}", dayButton.Content, dayButton.Content), new EventArgs());
            }
            uint fragId = diskmapT.uiFragID;
            SDKShell.SetFragId(fragId);
            // These two checks decide below whether existing windows are stopped and reused, and
            // whether new windows must be created.
            bool isDeviceAnyCHCreateWindow = SDKShell.IsDeviceAnyCHCreateWindow(device, ViewType.PLAY_VIEW);
            bool isDeviceAllCHCreateWindow = SDKShell.IsDeviceAllCHCreateWindow(device, ViewType.PLAY_VIEW);
            // Existing play windows are stopped, and their decode, time-change and multi-file
            // updates are turned off, before the new day is loaded.
            if (isDeviceAnyCHCreateWindow)
            {
                PlaybackDecoded(false);
                PlaybackWhenVideoTimeChanged(false);
                PlaybackUpdateMultiFile(false);
                SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.STOP, Speed.SPEED_0X);
            }
            // Multi-file devices are read on a background thread by PlaybackMutiFiles, which does
            // the rest of the setup. The day is stored in _PlaybackMultiFileCurrentDay for it.
            if (isDeviceAllCHCreateWindow || device.Type != DeviceType.DEVICE_DVR)
            {
                if (device.Type == DeviceType.DEVICE_MULTI_FILE)
                {
                    _PlaybackMultiFileCurrentDay = inTime.Date;
                    AsyncPlaybackMutiFiles playback = new AsyncPlaybackMutiFiles(PlaybackMutiFiles);
                    playback.BeginInvoke(ref device, isDeviceAnyCHCreateWindow, dayButton, null, null);
                    return;
                }
            }
            // A range reset is asked for only when no window existed yet.
            PlaybackStartedByDoubleClickDayButton(device, dateTime1, outTime, true, !isDeviceAnyCHCreateWindow);
            // With windows already open, the slider's range change is re-enabled, and non-DVR
            // devices seek to PlayBackTime and stop there.
            if (isDeviceAnyCHCreateWindow)
            {
                ResetPlayerSliderChangeRangeEnabledMethod(true, false);
                if (device.Type != DeviceType.DEVICE_DVR)
                {
                    SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, device.PlayBackTime, fragId, this._IsAudioMute);
                    SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.STOP, Speed.SPEED_0X);
                }
                DelayMakePlayerSliderPlayThumbVisible(true);
            }
            // A thread polls every 50 ms until every channel has a window. It then clears the
            // audio-video map and, for non-DVR devices, starts forward play, seeks to PlayBackTime
            // and stops there.
            if (!isDeviceAllCHCreateWindow)
            {
                CreateDevicePlayerWindow(device, ViewType.PLAY_VIEW);
                Thread readFileThread = new Thread(delegate()
                {
                    while (!SDKShell.IsDeviceAllCHCreateWindow(device, ViewType.PLAY_VIEW))
                    {
                        Thread.Sleep(50);
                    }
                    SDKShell.AudioVideoMap = 0;
                    if (device.Type != DeviceType.DEVICE_DVR)
                    {
                        SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_0X);
                        SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, device.PlayBackTime, fragId, _IsAudioMute);
                        SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.STOP, Speed.SPEED_0X);
                    }
                });
                readFileThread.Start();
            }
            // The event search covers only the day's recorded span, with no tree range.
            // PlaybackFinishedByDoubleClickDayButton receives the device as AsyncState.
            if (dayButton.Tag is DISKMAP_T_P2)
            {
                AsyncSearchDeviceEvent search = new AsyncSearchDeviceEvent(SearchDeviceEvent);
                search.BeginInvoke(device, null, SDKShell.SEARCH_SEGMENT, diskmapT.nStartTime, diskmapT.nEndTime, true, 0, 0, new AsyncCallback(PlaybackFinishedByDoubleClickDayButton), device);
            }
        }

        /// <summary>
        /// Runs on a background thread for multi-file devices. It first rebuilds the file map for
        /// the day in _PlaybackMultiFileCurrentDay with the calendar and event tree disabled. Then,
        /// on the window's dispatcher, it starts playback of that day, creates the play windows and
        /// searches the day's events. When windows already existed, playback seeks to PlayBackTime.
        /// </summary>
        private void PlaybackMutiFiles(ref Device device, bool isDeviceAnyCHCreated, CalendarDayButton dayButton)
        {
            DateTime selectedDateTime = _PlaybackMultiFileCurrentDay;
            DateTime inTime = selectedDateTime;
            DateTime outTime = selectedDateTime.AddDays(1).AddSeconds(-1);
            OpenStatusMessageMethod("Reading files...");
            EnabledCalendarMethod(calendarPlay, false);
            EnabledEventTreeMethod(tvEvent, false);
            PlaybackUpdateMultiFileCurrentDaySource(ref device, !isDeviceAnyCHCreated,isDeviceAnyCHCreated);
            // A ref parameter can't be used inside an anonymous method, so the delegate below
            // works on this copy.
            Device deviceSource = device;
            base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new GeneralVoidDelegate(delegate()
            {
                PlaybackStartedByDoubleClickDayButton(deviceSource, inTime, outTime, true, !isDeviceAnyCHCreated);
                CreateDevicePlayerWindow(deviceSource, ViewType.PLAY_VIEW);
                if (isDeviceAnyCHCreated)
                {
                    ResetPlayerSliderChangeRangeEnabledMethod(true, false);
                    DateTime currentTime = Share.ConvertToDateTime(deviceSource.PlayBackTime);
                    SDKShell.PlayTimeControl(deviceSource, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, deviceSource.PlayBackTime, GetFragId(currentTime), _IsAudioMute);
                    DelayMakePlayerSliderPlayThumbVisible(true);
                }
                if (dayButton != null && dayButton.Tag is DISKMAP_T_P2)
                {
                    DISKMAP_T_P2 oDiskmap = (DISKMAP_T_P2)dayButton.Tag;
                    AsyncSearchDeviceEvent search = new AsyncSearchDeviceEvent(SearchDeviceEvent);
                    search.BeginInvoke(deviceSource, null, SDKShell.SEARCH_SEGMENT, oDiskmap.nStartTime, oDiskmap.nEndTime, true, 0, 0, new AsyncCallback(PlaybackFinishedByDoubleClickDayButton), deviceSource);
                }
            }));
        }

        /// <summary>
        /// Rebuilds device.MultiFile.DicMultiFileChildList for one day. Each of that day's files
        /// gets a child holding the earliest start and latest end of its recorded segments within
        /// the day. When resetAllDay is true, other days keep their entries; otherwise their files
        /// stay listed with null children. Returns at once unless the device is a multi-file device
        /// with a map.
        /// </summary>
        private void PlaybackUpdateMultiFileCurrentDaySource(ref Device device, bool resetAllDay,bool resetSdk)
        {
            if (device == null || device.Type != DeviceType.DEVICE_MULTI_FILE || device.MultiFile == null || device.MultiFile.DicMultiFileChildList == null)
            {
                return;
            }
            // The search filter button is disabled here, and nothing in this method enables it
            // again.
            EnabledButtonMethod(btnSearchFilter, false);
            // Falls back to the day of PlayBackTime when no current day is set.
            DateTime current_day = this._PlaybackMultiFileCurrentDay.Date;
            if (current_day == DateTime.MinValue)
            {
                current_day = Share.ConvertToDateTime(device.PlayBackTime).Date;
            }
            DateTime outTime = current_day.AddDays(1).AddSeconds(-1);
            int inTime = Share.ConvertToTimeStamp(current_day);
            int treeEndTime = Share.ConvertToTimeStamp(outTime);
            SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicMultiFile_All = device.MultiFile.DicMultiFileChildList;
            SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicMultiFile_New = new SortedDictionary<DateTime, Dictionary<string, MultiFileChild>>();
            // Status-event callbacks are paused while the map is rebuilt and resumed once the new
            // map is stored.
            SDKShell.PauseCallback(CallbackType.STATUS_EVENT, true);
            foreach (DateTime curDate in dicMultiFile_All.Keys)
            {
                Dictionary<string, MultiFileChild> multiList = dicMultiFile_All[curDate];
                Dictionary<string, MultiFileChild> multiList_new = new Dictionary<string, MultiFileChild>();
                // Dates outside current_day up to its 23:59:59 are copied over without any search.
                if ((curDate > outTime || curDate < current_day))
                {
                    // Keeps the file names but drops their spans, so those days are searched again
                    // when they become the current day. A null list is copied as null.
                    if (!resetAllDay && multiList != null)
                    {
                        foreach (string file in multiList.Keys)
                        {
                            multiList_new.Add(file, null);
                        }
                        dicMultiFile_New.Add(curDate, multiList_new);
                    }
                    else
                    {
                        dicMultiFile_New.Add(curDate, multiList);
                    }
                    continue;
                }
                dicMultiFile_New.Add(curDate, multiList_new);
                //当前显示的日期
                foreach (string file in multiList.Keys)
                {
                    string drivePath = System.IO.Path.GetPathRoot(file);
                    // When removable drives are tracked, the first file whose root isn't among
                    // them ends the loop. That file and the rest of the day's files are left out
                    // of the new map.
                    if (_DicRemovableDeviceList.Count > 0)
                    {
                        if (!_DicRemovableDeviceList.ContainsKey(drivePath))
                        {
                            break;
                        }
                    }
                    MultiFileChild multiFile = multiList[file];
                    // A cached child with both times set is reused unless resetAllDay asks for a
                    // fresh read.
                    if (!resetAllDay && multiFile != null && multiFile.StartTime != DateTime.MinValue && multiFile.EndTime != DateTime.MinValue)
                    {
                        multiList_new.Add(file, multiFile);
                        continue;
                    }
                    int startTime = 0;
                    int endTime = 0;
                    Device localDevice = Share.CreateLocalFileDevice(file);
                    // Each file is opened as its own local device and searched over the day.
                    List<EVENT_T_P2> eventList = SDKShell.OpenDeviceSearchEvent(localDevice, inTime, treeEndTime, 536870912u, 1, 0);
                    foreach (EVENT_T_P2 evt in eventList)
                    {
                        if (evt.uiEventType != (uint)EventType.SEGMENT)
                        {
                            continue;
                        }
                        // Each segment is clipped to the day, and the span grows to the earliest
                        // start and latest end, with 0 meaning not set yet. Example: a day of
                        // 1000..5000 with segments 900..1500 and 4000..6000 clips them to
                        // 1000..1500 and 4000..5000, giving 1000..5000. With no segment, both stay
                        // 0.
                        int tempStart = Math.Max(evt.nStartTime, inTime);
                        int tempEnd = Math.Min(evt.nEndTime, treeEndTime);
                        if (startTime == 0 || tempStart < startTime)
                        {
                            startTime = tempStart;
                        }
                        if (endTime == 0 || tempEnd > endTime)
                        {
                            endTime = tempEnd;
                        }
                    }
                    MultiFileChild multiFileChild = new MultiFileChild();
                    multiFileChild.StartTime = Share.ConvertToDateTime(startTime);
                    multiFileChild.EndTime = Share.ConvertToDateTime(endTime);
                    multiList_new.Add(file, multiFileChild);
                }
            }
            // The new map replaces the old one whole, so files and dates not added above are gone
            // from it.
            device.MultiFile.DicMultiFileChildList = dicMultiFile_New;
            SDKShell.PauseCallback(CallbackType.STATUS_EVENT, false);
            // The SDK is told to switch its source to the day only when windows already exist.
            if (resetSdk)
            {
                SDKShell.UpdateMultiFileCurrentDaySource(device, ViewType.PLAY_VIEW, current_day);
            }
        }

        /// <summary>
        /// Prepares the UI for a day's playback and its event search. It sets _IsSearchEvent, which
        /// stays set until PlaybackFinishedByDoubleClickDayButton clears it and which
        /// AddEventListOfPreviousDays waits on.
        /// </summary>
        private void PlaybackStartedByDoubleClickDayButton(Device device, DateTime inTime, DateTime outTime, bool resetMode, bool resetModeRange)
        {
            PlaybackVideoStarted(device, inTime, outTime, resetMode, resetModeRange);
            SDKBinding.CreateStatusTextBinding(lcEventTree, CallbackType.STATUS_EVENT);
            SDKShell.StartInvokeCallback = SDKShellStartInvokeCallback;
            ResetDrawGraph();
            ResetSearchFilterButtonStatus(false);
            ClearEventTreeMethod(tvEvent);
            ClearEventTreeMethod(tvEventFilter);
            lcEventTree.SetCancelEnabled(false);
            lcEventTree.SetVisible(true);
            _IsSearchEvent = true;
            OpenStatusMessageMethod("Reading event list...");
        }

        /// <summary>
        /// Tells the SDK to reset its graph drawing, passing whether a chart control is open in the
        /// player container.
        /// </summary>
        private void ResetDrawGraph()
        {
            bool isContainInMdiContent = IsControlExistInContainer<Ui.Controls.ChartControl>();
            SDKShell.ResetDrawingGraph(isContainInMdiContent);
        }

        /// <summary>
        /// Returns true at the first container child whose content is a T. Every child of
        /// PlayerContainer must be an MdiChild, since foreach casts each one.
        /// </summary>
        private bool IsControlExistInContainer<T>()
        {
            bool isMaxChild = false;
            foreach (MdiChild child in PlayerContainer.Children)
            {
                if (child.Content is T)
                {
                    isMaxChild = true;
                    break;
                }
            }
            return isMaxChild;
        }

        /// <summary>
        /// Completion callback of a day's event search, run on the thread that finished it. Video
        /// playback finishes here for non-DVR devices or a state that isn't a device; for DVR
        /// devices, FinishedEventSearch does it. Then the status and progress UI close, the search
        /// flags clear, and after a 300 ms pause the first event time is fetched for the slider.
        /// </summary>
        private void PlaybackFinishedByDoubleClickDayButton(IAsyncResult ir)
        {
            Device device = ir.AsyncState as Device;
            if (device == null || device.Type != DeviceType.DEVICE_DVR)
            {
                PlaybackVideoFinished(ir);
            }
            CloseStatusMessageMethod();
            lcEventTree.SetVisible(false);
            _IsCancelSearchEvent = false;
            _IsSearchEvent = false;
            Thread.Sleep(300);
            FinishedEventSearch(ir);
        }

        /// <summary>
        /// Waits for the first event time and hands it to PlayerSlider.ReadyToPlay on the window's
        /// dispatcher. GetEventTime reads the event tree, so it runs from ticks of the shared
        /// _GetEventTimeTimer every 10 ms while this thread sleeps in 20 ms steps. The caller stays
        /// blocked until a time is found, and the wait continues for as long as the tree stays
        /// empty.
        /// </summary>
        private void FinishedEventSearch(IAsyncResult ir)
        {
            DateTime? eventTime = null;
            Device device = ir.AsyncState as Device;
            if (device != null && device.Type == DeviceType.DEVICE_DVR)
            {
                PlaybackVideoFinished(ir);
            }
            // MinValue is the not-found marker shared by the timer handler and the wait loop
            // below.
            eventTime = DateTime.MinValue;
            _GetEventTimeTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            EventHandler getEventTime = null;
            getEventTime = delegate(object sender, EventArgs e)
            {
                // DateTime.MinValue means no time has been found yet. Any other value, or null,
                // ends the polling, and the handler leaves the shared timer.
                if (eventTime == null || eventTime != DateTime.MinValue)
                {
                    _GetEventTimeTimer.Stop();
                    _GetEventTimeTimer.Tick -= getEventTime;
                    return;
                }
                eventTime = GetEventTime();
            };
            _GetEventTimeTimer.Tick += getEventTime;
            _GetEventTimeTimer.Start();
            while (eventTime != null && eventTime == DateTime.MinValue)
            {
                Thread.Sleep(20);
            }
            // Invoke waits for ReadyToPlay to finish before this method returns.
            base.Dispatcher.Invoke(new Action(delegate()
            {
                PlayerSlider.ReadyToPlay(eventTime);
            }));
        }

        /// <summary>
        /// Returns the start time of the first item in tvEvent, read according to its tag type. An
        /// empty tree or the live view gives MinValue, which FinishedEventSearch treats as not
        /// found yet. An item with any other tag gives the current time, and the method never
        /// returns null.
        /// </summary>
        private DateTime? GetEventTime()
        {
            if (GetViewTypeMethod() == ViewType.LIVE_VIEW)
            {
                return DateTime.MinValue;
            }
            DateTime eventTime = DateTime.MinValue;
            if (!tvEvent.Items.IsEmpty)
            {
                TreeViewItem item = (TreeViewItem)tvEvent.Items.GetItemAt(0);
                if (item.Tag is EVENT_T_P2)
                {
                    eventTime = Share.ConvertToDateTime(((EVENT_T_P2)item.Tag).nStartTime);
                }
                else if (item.Tag is NORMAL_SEGMENT)
                {
                    eventTime = ((NORMAL_SEGMENT)item.Tag).StartTime;
                }
                else if (item.Tag is ALARM_SEGMENT)
                {
                    eventTime = ((ALARM_SEGMENT)item.Tag).StartTime;
                }
                else
                {
                    eventTime = DateTime.Now;
                }
            }
            return eventTime;
        }

        #endregion PlaybackBy Event
        #region EVENT TREE

        /// <summary>
        /// Sorts the list in place by ascending start time and returns the same list. List.Sort is
        /// unstable, so events with equal start times may change order.
        /// </summary>
        List<EVENT_T_P2> SortEventListByTime(List<EVENT_T_P2> list)
        {
            list.Sort((evt1, evt2) => Comparer<int>.Default.Compare(evt1.nStartTime, evt2.nStartTime));
            return list;
        }

        /// <summary>
        /// Merges disk map spans that follow each other with no gap. Example: 100..199, 200..299
        /// and 400..500 become 100..299 and 400..500. Null or empty input gives a new empty list.
        /// </summary>
        private List<DISKMAP_T_P2> UnionDiskmapList(List<DISKMAP_T_P2> diskmapList)
        {
            if (diskmapList == null || diskmapList.Count <= 0)
            {
                return new List<DISKMAP_T_P2>();
            }
            // Duplicates by start time are dropped, keeping the first, and the sorted keys put the
            // spans in start order, which the merge below needs.
            SortedDictionary<int, DISKMAP_T_P2> dicDiskmaps = new SortedDictionary<int, DISKMAP_T_P2>();
            foreach (DISKMAP_T_P2 diskmap in diskmapList)
            {
                if (dicDiskmaps.ContainsKey(diskmap.nStartTime))
                {
                    continue;
                }
                dicDiskmaps.Add(diskmap.nStartTime, diskmap);
            }
            diskmapList = new List<DISKMAP_T_P2>(dicDiskmaps.Values);
            // Keyed by end time, a span starting one after a stored end extends that entry, which
            // is then re-keyed under the new end. Overlapping spans are not joined, and a span
            // whose end equals a stored key is dropped.
            Dictionary<int, DISKMAP_T_P2> dicDiskmaps2 = new Dictionary<int, DISKMAP_T_P2>();
            foreach (DISKMAP_T_P2 diskmap in diskmapList)
            {
                int tempStartTime = diskmap.nStartTime - 1;
                if (dicDiskmaps2.ContainsKey(tempStartTime))
                {
                    DISKMAP_T_P2 prevDiskmap = dicDiskmaps2[tempStartTime];
                    dicDiskmaps2.Remove(tempStartTime);
                    prevDiskmap.nEndTime = diskmap.nEndTime;
                    dicDiskmaps2.Add(diskmap.nEndTime, prevDiskmap);
                    continue;
                }
                if (!dicDiskmaps2.ContainsKey(diskmap.nEndTime))
                {
                    dicDiskmaps2.Add(diskmap.nEndTime, diskmap);
                    continue;
                }
            }
            // The result comes from a Dictionary, whose enumeration order isn't guaranteed, and it
            // is not re-sorted here.
            return new List<DISKMAP_T_P2>(dicDiskmaps2.Values);
        }

        #endregion EVENT TREE
    }
}
