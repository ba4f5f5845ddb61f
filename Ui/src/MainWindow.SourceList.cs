/*
 * Manages the playback and live-view source lists and starts playback of an item picked in the
 * event tree. A one-shot DispatcherTimer tick in PlaybackEventItem reads the item's tag to get a
 * start time and fragment id and works out an in/out range. PlaybackBySegment then stops any
 * running channels, restarts playback through SDKShell, and creates player windows on a background
 * thread when they are missing. The search start and finish methods disable and re-enable the same
 * set of controls and bind loader status text. The source-list methods keep _DicViewDeviceSource
 * (device keys per view and device type), the ListBox items, the type label and the IP tool
 * listening list in step. Several helpers marshal work to the dispatcher thread and either queue
 * it or poll until it completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.SDK;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ui.Systems;
using Ui.Windows;
using UiToolkit.Controls;

namespace Ui
{
    public partial class MainWindow
    {
        /// <summary>
        /// Tick handler: sender must be a DispatcherTimer whose Tag holds the clicked TreeViewItem,
        /// and the item's Tag holds an EVENT_T_P2, NORMAL_SEGMENT or ALARM_SEGMENT.
        /// </summary>
        private void PlaybackEventItem(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // Stopping the timer first makes it fire once; without this the handler would run
            // again on every interval.
            timer.Stop();

            TreeViewItem tvi = timer.Tag as TreeViewItem;
            // Nothing is played while all player windows for the device are still being loaded, or
            // when the item carries no data.
            if (tvi == null || tvi.Tag == null || this._IsDeviceLoadingAllPlayerWindows)
            {
                return;
            }

            uint uiFragID;
            Device device = this.GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
            
            DateTime searchDatetime;
            // Each branch sets searchDatetime, device.PlayBackTime and uiFragID from the tag; any
            // other tag type leaves without starting playback.
            if (tvi.Tag is EVENT_T_P2)
            {
                uiFragID = 0;
                EVENT_T_P2 eventType = (EVENT_T_P2)tvi.Tag;
                searchDatetime = Share.ConvertToDateTime(eventType.nStartTime);
                device.PlayBackTime = eventType.nStartTime;
                uiFragID = eventType.uiFragID;
                // An event two levels under an alarm segment starts earlier by its pre-alarm span:
                // nStartTime 1000 with nPreAlarm 10 gives PlayBackTime 990, in the same units as
                // nStartTime.
                if (tvi.Parent is TreeViewItem && (tvi.Parent as TreeViewItem).Parent is TreeViewItem)
                {
                    TreeViewItem parentItem = (tvi.Parent as TreeViewItem).Parent as TreeViewItem;
                    if (parentItem.Tag is ALARM_SEGMENT)
                    {
                        device.PlayBackTime = eventType.nStartTime - eventType.nPreAlarm;
                    }
                }
            }
            else if (tvi.Tag is NORMAL_SEGMENT)
            {
                NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)tvi.Tag;
                searchDatetime = normalSegment.StartTime;
                // Segments hold a DateTime, so it is converted to the timestamp form that
                // PlayBackTime uses.
                device.PlayBackTime = Share.ConvertToTimeStamp(searchDatetime);
                uiFragID = normalSegment.uiFragID;
            }
            else if (tvi.Tag is ALARM_SEGMENT)
            {
                uiFragID = 0;
                ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)tvi.Tag;
                searchDatetime = alarmSegment.StartTime;
                device.PlayBackTime = Share.ConvertToTimeStamp(searchDatetime);
                uiFragID = alarmSegment.uiFragID;
            }
            else
            {
                return;
            }

            // Only DVR sources reset the slider's buffer time, using the playback time chosen
            // above.
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                this.ResetPlayerSliderBufferTime(Share.ConvertToDateTime(device.PlayBackTime));
            }

            DateTime inTime, outTime;
            // An in/out range already on the slider is reused as is; otherwise one is built from
            // the calendar selection.
            if (this.PlayerSlider.InTime != null && this.PlayerSlider.OutTime != null)
            {
                inTime = (DateTime)this.PlayerSlider.InTime;
                outTime = (DateTime)this.PlayerSlider.OutTime;
            }
            else
            {
                // Regets calendar selected dates.
                this.RegetPlaybackCalendarSelectedDates(true, out inTime, out outTime);
                // Start of range is the earlier of the calendar start date and the item's date, at
                // midnight; MinValue means no date and is ignored. Calendar 5th to 7th with an
                // item on the 3rd at 14:00 gives inTime 3rd 00:00.
                inTime = (searchDatetime != DateTime.MinValue && searchDatetime.Date < inTime.Date) ? searchDatetime.Date : inTime.Date;

                // End of range is the later of the two dates; adding one day and subtracting one
                // second makes it the last second of that day, so 7th becomes 7th 23:59:59.
                DateTime tempDatetime = (searchDatetime.Date > outTime.Date) ? searchDatetime.Date : outTime.Date;
                outTime = tempDatetime.AddDays(1).AddSeconds(-1);
            }

            // On a DVR's first play the STATUS_VIDEO_TIME callback is paused with true before
            // PlaybackBySegment and resumed with false after it.
            if (device.Type == DeviceType.DEVICE_DVR && this._IsFirstPlay)
            {
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
                this.PlaybackBySegment(device, inTime, outTime, uiFragID);
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
            }
            else
            {
                this.PlaybackBySegment(device, inTime, outTime, uiFragID);
            }

            // The GPS control is given the current event list and the item's time so it follows
            // the chosen item.
            if (this._GpsControl != null)
            {
                this._GpsControl.CurrentSearchAllEventList = this.treeAllEventListToGPS;
                this._GpsControl.CurrentGpsDateTime = searchDatetime;
            }
        }

        /// <summary>
        /// Restarts playback of a device at device.PlayBackTime within inTime..outTime and fragment
        /// uiFragID; a null device does nothing.
        /// </summary>
        private void PlaybackBySegment(Device device, DateTime inTime, DateTime outTime, uint uiFragID)
        {
            if (device == null)
            {
                return;
            }

            ThreadStart ts = null;

            // Both window flags are read once at entry, so every later branch reflects the state
            // before this call stops or creates anything.
            bool isDeviceAnyCHCreated = SDKShell.IsDeviceAnyCHCreateWindow(device, ViewType.PLAY_VIEW);
            bool isDeviceAllCHCreated = SDKShell.IsDeviceAllCHCreateWindow(device, ViewType.PLAY_VIEW);

            //// Stops SDK and Slider.
            if (isDeviceAnyCHCreated)
            {
                // When any channel window exists, the three Playback* calls with false come before
                // the SDK STOP so the stop happens with them switched off.
                this.PlaybackDecoded(false);
                this.PlaybackWhenVideoTimeChanged(false);
                this.PlaybackUpdateMultiFile(false);

                SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.STOP, Speed.SPEED_0X);
            }

            // Multi-file sources take their current day from the date of PlayBackTime; the device
            // is passed by ref, so the call may replace it.
            if (device.Type == DeviceType.DEVICE_MULTI_FILE)
            {
                this._PlaybackMultiFileCurrentDay = Share.ConvertToDateTime(device.PlayBackTime).Date;
                this.PlaybackUpdateMultiFileCurrentDaySource(ref device, !isDeviceAnyCHCreated, isDeviceAnyCHCreated);
            }

            // The last argument is true only when no channel window existed at entry.
            this.PlaybackVideoStarted(device, inTime, outTime, false, !isDeviceAnyCHCreated);

            //// Stops one device creates window only.
            //// Plays back by event/normal/alarm.
            if (isDeviceAnyCHCreated)
            {
                this.ResetPlayerSliderChangeRangeEnabledMethod(true, false);

                // _FragId keeps the fragment chosen for this playback.
                this._FragId = uiFragID;
                // Non-DVR sources restart here only when every channel window already exists;
                // otherwise the background thread below issues the same forward-play and seek once
                // windows appear.
                if (device.Type != DeviceType.DEVICE_DVR)
                {
                    if (isDeviceAllCHCreated)
                    {
                        SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                        SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, device.PlayBackTime, uiFragID, this._IsAudioMute);
                    }
                }
                else
                {
                    // For a DVR, forward play and seek run through Delegate.BeginInvoke, so the
                    // calling thread does not wait for the SDK calls.
                    AsyncSetControlDelegate asyncForwardPlay = new AsyncSetControlDelegate(() =>
                        {
                            SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                            SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, device.PlayBackTime, uiFragID, this._IsAudioMute);
                        });
                    asyncForwardPlay.BeginInvoke(null, null);
                }
            }

            //// Creates player windows and starts update the player slider.
            Dictionary<bool, object> dicNormalAlarmSegmentList;
            // The segment list for the slider comes from the filter tree during an active search
            // and from the main tree otherwise; it is null when the Tag is not a Dictionary<bool,
            // object>.
            if (this._IsActiveSearch)
            {
                dicNormalAlarmSegmentList = this.tvEventFilter.Tag as Dictionary<bool, object>;
            }
            else
            {
                dicNormalAlarmSegmentList = this.tvEvent.Tag as Dictionary<bool, object>;
            }

            // Missing windows are created here, and the new thread waits for them before starting
            // the slider.
            if (!isDeviceAllCHCreated)
            {
                this.CreateDevicePlayerWindow(device, ViewType.PLAY_VIEW);
                if (ts == null)
                {
                    ts = new ThreadStart(() =>
                        {
                            // Polls every 50 ms until all channel windows for the device exist;
                            // the loop has no other exit.
                            while (!SDKShell.IsDeviceAllCHCreateWindow(device, ViewType.PLAY_VIEW))
                            {
                                Thread.Sleep(50);
                            }

                            if (isDeviceAnyCHCreated)
                            {
                                // The play thumb is shown only when windows existed before this
                                // call.
                                this.DelayMakePlayerSliderPlayThumbVisible(true);
                            }

                            this.StartUpdatePlayerSlider(dicNormalAlarmSegmentList);
                            this.PlaybackVideoFinished(null);

                            // After a 300 ms pause the audio/video map is reset to 0x00; non-DVR
                            // sources then start forward play and seek at PlayBackTime.
                            Thread.Sleep(300);
                            SDKShell.AudioVideoMap = 0x00;
                            if (device.Type != DeviceType.DEVICE_DVR)
                            {
                                SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                                SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, device.PlayBackTime, uiFragID, this._IsAudioMute);
                            }
                        });
                }

                Thread playbackThread = new Thread(ts);
                playbackThread.Start();
            }
            else
            {
                // All windows already exist: the slider update runs asynchronously, and
                // PlaybackVideoFinished is its completion callback.
                if (isDeviceAnyCHCreated)
                {
                    this.DelayMakePlayerSliderPlayThumbVisible(true);
                }

                AsyncStartUpdatePlayerSlider asyncStartUpdatePlayerSlider = new AsyncStartUpdatePlayerSlider(this.StartUpdatePlayerSlider);
                asyncStartUpdatePlayerSlider.BeginInvoke(dicNormalAlarmSegmentList, new AsyncCallback(this.PlaybackVideoFinished), null);
            }
        }

        /// <summary>
        /// Prepares the UI for an event search: binds the event loader's status text, registers the
        /// SDK start callback, disables the live tab, source controls, filter, calendar and event
        /// tree, clears both trees and shows the event loader with cancel off.
        /// </summary>
        private void PlaybackSearchEventStarted()
        {
            this.PlaybackCreateStatusTextBindingMethod();

            // Cancel on the loader is switched on later by SDKShellStartInvokeCallback, when the
            // SDK reports that the STATUS_EVENT work has started.
            SDKShell.StartInvokeCallback = new StartInvokeCallbackMethod(this.SDKShellStartInvokeCallback);

            this._IsSearchEvent = true;
            this.EnabledTabItemMethod(this.tabLiveView, false);
            this.EnabledButtonMethod(this.btnPlaySource, false);
            this.EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, false);
            this.EnabledButtonMethod(this.btnSearchFilter, false);
            this.EnabledCalendarMethod(this.calendarPlay, false);
            this.EnabledEventTreeMethod(this.tvEvent, false);

            this.ClearEventTreeMethod(this.tvEvent);
            this.ClearEventTreeMethod(this.tvEventFilter);

            this.lcEventTree.SetCancelEnabled(false);
            this.lcEventTree.SetVisible(true);
        }

        /// <summary>
        /// Same control changes as the parameterless form, plus a status message; isActiveSearch
        /// picks which loader shows status.
        /// </summary>
        private void PlaybackSearchEventStarted(bool isActiveSearch)
        {
            if (isActiveSearch)
            {
                this.PlaybackCreateStatusTextBindingMethod(this.lcFilterEventTree);
            }
            else
            {
                this.PlaybackCreateStatusTextBindingMethod(this.lcEventTree);
            }
            
            SDKShell.StartInvokeCallback = new StartInvokeCallbackMethod(this.SDKShellStartInvokeCallback);

            this._IsSearchEvent = true;
            this.EnabledTabItemMethod(this.tabLiveView, false);
            this.EnabledButtonMethod(this.btnPlaySource, false);
            this.EnabledSourceListBoxItemsMethod(Ui.SDK.ViewType.PLAY_VIEW, false);
            this.EnabledButtonMethod(this.btnSearchFilter, false);
            this.EnabledCalendarMethod(this.calendarPlay, false);
            this.EnabledEventTreeMethod(this.tvEvent, false);

            this.OpenStatusMessageMethod("Reading event list...");

            // An active search clears only the filter tree, expands the results expander and
            // enables cancel at once; otherwise both trees are cleared and cancel stays off until
            // the SDK callback.
            if (isActiveSearch)
            {
                this.ClearEventTreeMethod(this.tvEventFilter);
                this.ExpandExpanderMethod(this.expSearchResult, true);
                this.lcFilterEventTree.SetCancelEnabled(true);
                this.lcFilterEventTree.SetVisible(true);
            }
            else
            {
                this.ClearEventTreeMethod(this.tvEvent);
                this.ClearEventTreeMethod(this.tvEventFilter);

                this.lcEventTree.SetCancelEnabled(false);
                this.lcEventTree.SetVisible(true);
            }
        }

        /// <summary>
        /// Creates display binding after event tree visible.
        /// </summary>
        private void PlaybackCreateStatusTextBindingMethod()
        {
            // On the UI thread the binding is made at once; from another thread it is queued on
            // tvEvent's dispatcher, so it may exist only after this method returns.
            if (Thread.CurrentThread == this.lcEventTree.Dispatcher.Thread)
            {
                SDKBinding.CreateStatusTextBinding(this.lcEventTree, CallbackType.STATUS_EVENT);
            }
            else
            {
                AsyncCreateStatusTextBinding asyncCreateStatusTextBinding = new AsyncCreateStatusTextBinding(SDKBinding.CreateStatusTextBinding);
                this.tvEvent.Dispatcher.BeginInvoke(
                    asyncCreateStatusTextBinding,
                    new object[] { this.lcEventTree, CallbackType.STATUS_EVENT });
            }
        }

        /// <summary>
        /// Creates display binding after event tree visible.
        /// </summary>
        private void PlaybackCreateStatusTextBindingMethod(LoadingControl loadingCtl)
        {
            // The thread check uses loadingCtl's dispatcher, while the queued call goes to
            // tvEvent's dispatcher.
            if (Thread.CurrentThread == loadingCtl.Dispatcher.Thread)
            {
                SDKBinding.CreateStatusTextBinding(loadingCtl, CallbackType.STATUS_EVENT);
            }
            else
            {
                AsyncCreateStatusTextBinding asyncCreateStatusTextBinding = new AsyncCreateStatusTextBinding(SDKBinding.CreateStatusTextBinding);
                this.tvEvent.Dispatcher.BeginInvoke(
                    asyncCreateStatusTextBinding,
                    new object[] { loadingCtl, CallbackType.STATUS_EVENT });
            }
        }

        /// <summary>
        /// Turns on cancel for the calendar loader for disk-map work and for the event tree loader
        /// for event work; other callback types are ignored.
        /// </summary>
        private void SDKShellStartInvokeCallback(CallbackType callbackType)
        {
            if (callbackType == CallbackType.STATUS_DISKMAP)
            {
                this.lcCalendarPlay.SetCancelEnabled(true);
            }
            else if (callbackType == CallbackType.STATUS_EVENT)
            {
                this.lcEventTree.SetCancelEnabled(true);
            }
        }

        /// <summary>
        /// Completion callback of the event search: clears the search flags and re-enables the
        /// controls disabled in PlaybackSearchEventStarted.
        /// </summary>
        private void PlaybackSearchEventFinished(IAsyncResult ir)
        {
            this._IsSearchEvent = false;
            this._IsCancelSearchEvent = false;

            this.EnabledTabItemMethod(this.tabLiveView, true);
            this.EnabledButtonMethod(this.btnPlaySource, true);
            this.EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, true);
            this.EnabledButtonMethod(this.btnSearchFilter, true);
            this.EnabledCalendarMethod(this.calendarPlay, true);
            this.EnabledEventTreeMethod(this.tvEvent, true);
            // The results expander is left open only for an active search.
            this.ExpandExpanderMethod(this.expSearchResult, this._IsActiveSearch);

            this.lcEventTree.SetVisible(false);
            this.CloseStatusMessageMethod();

            // AsyncState must be null or a bool; only true also hides the filter tree loader.
            if (ir.AsyncState != null && (bool)ir.AsyncState)
            {
                this.lcFilterEventTree.SetVisible(false);
            }

            this.MemoryMaxWorkingSet();

            // The GPS update is queued on the source list's dispatcher because this callback can
            // run off the UI thread.
            if (this._GpsControl != null)
            {
                this.LbPlaySource.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    (MainWindow.GeneralVoidDelegate)delegate()
                    {
                        this._GpsControl.CurrentSearchAllEventList = this.treeAllEventListToGPS;

                        // _isDrawMarker flips on every finished search, so SearchEventFinishToGPS
                        // alternates between true and false and changes on each one.
                        _isDrawMarker = !_isDrawMarker;
                        _GpsControl.SearchEventFinishToGPS = _isDrawMarker;
                    });
            }
        }

        /// <summary>
        /// Gets ViewType.
        /// </summary>
        /// <returns>ViewType</returns>
        private ViewType GetViewTypeMethod()
        {
            // Off the UI thread, the read is queued on tabControl's dispatcher and the caller
            // blocks, checking every 10 ms, until the operation reports Completed, then casts its
            // Result.
            if (Thread.CurrentThread == this.tabControl.Dispatcher.Thread)
            {
                return this.GetViewType();
            }
            else
            {
                AsyncGetViewType asyncGetViewType = new AsyncGetViewType(this.GetViewType);
                DispatcherOperation dpOperation = 
                    this.tabControl.Dispatcher.BeginInvoke(
                    asyncGetViewType);
                while (dpOperation.Status != DispatcherOperationStatus.Completed)
                {
                    Thread.Sleep(10);
                }

                return (ViewType)dpOperation.Result;
            }
        }

        /// <summary>
        /// Gets ViewType from current selected tabItem.
        /// </summary>
        /// <returns>ViewType</returns>
        private ViewType GetViewType()
        {
            // NONE is returned when neither the playback nor the live tab is selected.
            ViewType viewType = ViewType.NONE;
            if (this.tabPlayBack.IsSelected)
            {
                viewType = ViewType.PLAY_VIEW;
            }
            else if (this.tabLiveView.IsSelected)
            {
                viewType = ViewType.LIVE_VIEW;
            }

            return viewType;
        }

        /// <summary>
        /// Same marshal-and-poll pattern as GetViewTypeMethod, for the updating check.
        /// </summary>
        private bool IsSourceListBoxUpdatingDataMethod()
        {
            if (Thread.CurrentThread == this.tabControl.Dispatcher.Thread)
            {
                return this.IsSourceListBoxUpdatingData();
            }
            else
            {
                AsyncIsSourceListBoxUpdatingData asyncIsSourceListBoxUpdatingData = new AsyncIsSourceListBoxUpdatingData(this.IsSourceListBoxUpdatingData);
                DispatcherOperation dpOperation =
                    this.tabControl.Dispatcher.BeginInvoke(
                    asyncIsSourceListBoxUpdatingData);

                while (dpOperation.Status != DispatcherOperationStatus.Completed)
                {
                    Thread.Sleep(10);
                }

                return (bool)dpOperation.Result;
            }
        }

        /// <summary>
        /// Work in one tab is detected by the other tab being disabled; PlaybackSearchEventStarted
        /// disables tabLiveView, so during an event search on the playback tab this returns true.
        /// With neither tab selected it returns false.
        /// </summary>
        private bool IsSourceListBoxUpdatingData()
        {
            if (this.tabPlayBack.IsSelected)
            {
                return !this.tabLiveView.IsEnabled;
            }
            else if (this.tabLiveView.IsSelected)
            {
                return !this.tabPlayBack.IsEnabled;
            }

            return false;
        }

        /// <summary>
        /// 取得觀看來源(裝置)名稱
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="viewType">ViewType</param>
        /// <returns>觀看來源名稱</returns>
        private string GetDeviceSourceName(Device device, ViewType viewType)
        {
            // A null device or an unlisted type gives an empty name; a DVR named Cam1 gives
            // "Remote DVR (Cam1)".
            string sourceName = string.Empty;
            if (device == null)
            {
                return sourceName;
            }

            switch (device.Type)
            {
                case DeviceType.DEVICE_HDD:
                    sourceName = string.Format("{0} ({1})", "Hard Drive", device.Name);
                    break;
                case DeviceType.DEVICE_DVR:
                    sourceName = string.Format("{0} ({1})", "Remote DVR", device.Name);
                    break;
                case DeviceType.DEVICE_FILE:
                    sourceName = string.Format("{0} ({1})", "SAVED VIDEO (FILE)", device.Name);
                    break;
                case DeviceType.DEVICE_MULTI_FILE:
                    sourceName = string.Format("{0} ({1})", "SAVED VIDEO (VEHICLE)", device.Name);
                    break;
            }

            return sourceName;
        }

        /// <summary>
        /// Reset device source list shown TextBlock.
        /// </summary>
        private void ResetDeviceSourceListShownType(DeviceType deviceType, ViewType viewType)
        {
            // Sets the source-type label of the play or live list; other view types and unlisted
            // device types leave the label unchanged.
            if (viewType != ViewType.PLAY_VIEW && viewType != ViewType.LIVE_VIEW)
            {
                return;
            }

            // IsNoAnyDvrDevice compares against the "Remote DVR" text written here, so the two
            // strings must stay identical.
            TextBlock textBlock = this.txtPlaySourceType;
            if (viewType == ViewType.LIVE_VIEW)
            {
                textBlock = this.txtLiveSourceType;
            }

            switch (deviceType)
            {
                case DeviceType.DEVICE_HDD:
                    textBlock.Text = "Hard Drive";
                    break;
                case DeviceType.DEVICE_DVR:
                    textBlock.Text = "Remote DVR";
                    break;
                case DeviceType.DEVICE_FILE:
                    textBlock.Text = "SAVED VIDEO (FILE)";
                    break;
                case DeviceType.DEVICE_MULTI_FILE:
                    textBlock.Text = "SAVED VIDEO (VEHICLE)";
                    break;
            }
        }

        /// <summary>
        /// The label is blanked only when the view's list has no items left.
        /// </summary>
        private void ClearDeviceSourceListShownType(ViewType viewType)
        {
            if (viewType != ViewType.PLAY_VIEW && viewType != ViewType.LIVE_VIEW)
            {
                return;
            }

            ListBox lb = this.LbPlaySource;
            TextBlock textBlock = this.txtPlaySourceType;
            if (viewType == ViewType.LIVE_VIEW)
            {
                lb = this.LbLiveSource;
                textBlock = this.txtLiveSourceType;
            }

            if (lb.Items.Count <= 0)
            {
                textBlock.Text = string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the device key is already registered for this view and device type,
        /// showing a message if asked; otherwise registers the key and returns false, so a false
        /// result also records the device.
        /// </summary>
        private bool ValidateDeviceInSourceList(Device device, ViewType viewType, bool shownMsg)
        {
            Dictionary<DeviceType, List<string>> dicDevicesSource = null;

            // Entries for the view and device type are created on first use, so the lookups below
            // never miss.
            if (this._DicViewDeviceSource.ContainsKey(viewType))
            {
                dicDevicesSource = this._DicViewDeviceSource[viewType];
            }
            else
            {
                dicDevicesSource = new Dictionary<DeviceType, List<string>>();
                this._DicViewDeviceSource.Add(viewType, dicDevicesSource);
            }

            List<string> deviceTypeSource = null;
            if (dicDevicesSource.ContainsKey(device.Type))
            {
                deviceTypeSource = dicDevicesSource[device.Type];
            }
            else
            {
                deviceTypeSource = new List<string>();
                dicDevicesSource.Add(device.Type, deviceTypeSource);
            }

            // Keys are compared as strings; because a found key returns before Add, each key
            // appears at most once per list.
            if (deviceTypeSource.Contains(device.Key))
            {
                if (shownMsg)
                {
                    string msg = this.GetDeviceSourceName(device, viewType);
                    MessageBoxEx.Show(this, string.Format("The {0} has been already in the source list.", msg));
                }
                
                return true;
            }

            deviceTypeSource.Add(device.Key);
            return false;
        }

        /// <summary>
        /// 觀看來源視窗選擇 Video Source 時，若作業中發現預計要增加觀看來源，但該觀看來源已存在，刪除先前資訊。
        /// </summary>
        /// <param name="device">Device</param>
        private void RemoveDeviceFromSourceList(Device device, ViewType viewType)
        {
            // Undoes the registration made by ValidateDeviceInSourceList; a missing view, type or
            // key leaves everything unchanged.
            if (!this._DicViewDeviceSource.ContainsKey(viewType))
            {
                return;
            }

            if (!this._DicViewDeviceSource[viewType].ContainsKey(device.Type))
            {
                return;
            }


            if (!this._DicViewDeviceSource[viewType][device.Type].Contains(device.Key))
            {
                return;
            }

            this._DicViewDeviceSource[viewType][device.Type].Remove(device.Key);
        }

        /// <summary>
        /// 觀看來源視窗選擇 Video Source 可移動的裝置時，若作業中發現與該時間區段點有交集的裝置，刪除先前已移動的裝置。
        /// 但會略過該時間區段中末與目前連線裝置交集的裝置(因會等timeout時間才刪除，但已取得Video Source的裝置會立即刪除)。
        /// </summary>
        /// <param name="device">Device</param>
        private void RemoveDeviceFromRemovableDeviceList(Device device, ViewType viewType)
        {
            // Only the play view keeps removable devices; entries whose Key matches the device are
            // removed from every time range.
            if (viewType != ViewType.PLAY_VIEW)
            {
                return;
            }

            if (device != null)
            {
                // An emptied range is noted in key and removed after the loop, because the
                // dictionary cannot be changed while its Keys are being enumerated.
                string key = string.Empty;
                foreach (string rangeTime in this._DicRemovableDeviceList.Keys)
                {
                    for (int index = 0; index < this._DicRemovableDeviceList[rangeTime].Count; index++)
                    {
                        if (this._DicRemovableDeviceList[rangeTime][index].Key == device.Key)
                        {
                            this._DicRemovableDeviceList[rangeTime].RemoveAt(index);
                        }
                    }

                    if (this._DicRemovableDeviceList[rangeTime].Count == 0)
                    {
                        key = rangeTime;
                    }
                }

                if (this._DicRemovableDeviceList.ContainsKey(key))
                {
                    this._DicRemovableDeviceList.Remove(key);
                }
            }

            // An empty play list clears all ranges; a null device does only this step.
            if (this.LbPlaySource.Items.Count == 0)
            {
                this._DicRemovableDeviceList.Clear();
            }
        }

        /// <summary>
        /// 編輯觀看來源，目前只有Remote DVR可編輯，包含開啟IP Tool Diagnostics Tool (On/Off)功能。
        /// </summary>
        /// <param name="oriDevice">Device</param>
        private void EditDeviceFromSourceListBox(Device oriDevice, ViewType viewType)
        {
            // Finds the list item with the same type and key and opens EdWindow modally for its
            // DVR, passing ModifySourceListBoxItem as the callback and whether any player window
            // of the device exists.
            if (oriDevice == null)
            {
                return;
            }

            if (viewType != ViewType.PLAY_VIEW && viewType != ViewType.LIVE_VIEW)
            {
                return;
            }

            ListBox listBox = this.LbPlaySource;
            if (viewType == ViewType.LIVE_VIEW)
            {
                listBox = this.LbLiveSource;
            }

            int listBoxItemCount = listBox.Items.Count;
            // Items are scanned from the end; a null device or a view other than play or live does
            // nothing.
            for (int index = listBoxItemCount - 1; index >= 0; index--)
            {
                ListBoxItem lbtem = listBox.Items[index] as ListBoxItem;
                Device lbItemDevice = lbtem == null ? null : lbtem.Tag as Device;

                if (lbItemDevice != null && oriDevice.Type == lbItemDevice.Type && oriDevice.Key == lbItemDevice.Key)
                {
                    if (viewType == ViewType.LIVE_VIEW || viewType == ViewType.PLAY_VIEW)
                    {
                        Point dpi = Share.GetSystemDpiSetting();
                        AsyncDeviceHasCreatedListItem asyncModifyItem = new AsyncDeviceHasCreatedListItem(this.ModifySourceListBoxItem);
                        bool isDeviceCHCreated = this.IsContainedSpecifiedDevicePlayerWindow(oriDevice);
                        DataLayer.Entities.Dvr remoteDVR = oriDevice.Dvr;
                        EdWindow edWindow = new EdWindow(remoteDVR, isDeviceCHCreated, asyncModifyItem);
                        edWindow.Owner = this;
                        Point borderPosition = this.PlayerWindowBorder.PointToScreen(new Point(3, 0));
                        // The dialog is placed at the screen position of point (3,0) in the player
                        // border for Left and of the navigation panel's origin for Top, each
                        // multiplied by the factor from GetSystemDpiSetting.
                        edWindow.Left = borderPosition.X * dpi.X;
                        edWindow.Top = this.dpPlayerNavgation.PointToScreen(new Point()).Y * dpi.Y;
                        edWindow.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// 刪除觀看來源中，指定的觀看來源。
        /// </summary>
        /// <param name="device">Device</param>
        private void RemoveDeviceFromSourceListBox(Device oriDevice, ViewType viewType)
        {
            // Removes the matching item from the play or live list and undoes its registrations,
            // under _LockRemoveDevice so concurrent removals do not interleave.
            if (oriDevice == null)
            {
                return;
            }

            if (viewType != ViewType.PLAY_VIEW && viewType != ViewType.LIVE_VIEW)
            {
                return;
            }

            lock (_LockRemoveDevice)
            {
                ListBox listBox = this.LbPlaySource;
                if (viewType == ViewType.LIVE_VIEW)
                {
                    listBox = this.LbLiveSource;
                }

                int listBoxItemCount = listBox.Items.Count;
                // Scanning from the end keeps indices of unvisited items valid after RemoveAt.
                for (int index = listBoxItemCount - 1; index >= 0; index--)
                {
                    ListBoxItem lbtem = listBox.Items[index] as ListBoxItem;
                    Device lbItemDevice = lbtem == null ? null : lbtem.Tag as Device;

                    if (lbItemDevice != null && oriDevice.Type == lbItemDevice.Type && oriDevice.Key == lbItemDevice.Key)
                    {
                        // In the play view the playback UI is reset only when the removed item is
                        // the selected one; in the live view its windows are always stopped and
                        // cleared.
                        if (viewType == ViewType.PLAY_VIEW && lbtem.IsSelected || viewType == ViewType.LIVE_VIEW)
                        {
                            this.StopDevicePlayback(lbItemDevice, viewType);
                            if (viewType == ViewType.PLAY_VIEW)
                            {
                                bool containsCurrentDevice = this.IsCurrentDevicePlaying(oriDevice);

                                // Player windows are cleared only when the container is not in its
                                // default window layout.
                                if (!this._IsDefaultWindow)
                                {
                                    this.PlaybackContainerChildrenUpdated(null, false);

                                    this.ClearContainerAllPlayerWindows(ViewType.PLAY_VIEW);
                                }
                                this.InitialCalendarStatus(viewType);
                                this.ResetSearchFilterButtonStatus(false);
                                this.ClearEventTreeMethod(this.tvEvent);
                                this.ClearEventTreeMethod(this.tvEventFilter);
                                this.ClearPlaySliderValue(true);
                                this.SetPlayerControlsMethod(false, true, false, false, false);

                                // Once true, _IsRemovedDevice stays true; otherwise it records
                                // whether the removed device was the one playing.
                                this._IsRemovedDevice = (!this._IsRemovedDevice) ? containsCurrentDevice : this._IsRemovedDevice;
                            }
                            else
                            {
                                ClearContainerPlayerWindows(lbItemDevice, ViewType.LIVE_VIEW);
                            }
                        }

                        // Order matters: the item is removed and the label cleared before the DVR
                        // check, so an emptied list has a blank label when IsNoAnyDvrDevice reads
                        // it.
                        listBox.Items.RemoveAt(index);
                        this.RemoveDeviceFromSourceList(lbItemDevice, viewType);
                        this.RemoveDeviceFromRemovableDeviceList(lbItemDevice, viewType);

                        // Resets sourceListBox shown status.
                        this.ClearDeviceSourceListShownType(viewType);

                        // 假如裝置為Remote DVR且IP Tool (on)，則刪除相關的項目。
                        _CurrentPlayingDevice = null;
                        // Listening is turned off entirely only when the list is empty and neither
                        // label shows a DVR; otherwise only this DVR's IP stops being listened to.
                        if (lbItemDevice.Type == DeviceType.DEVICE_DVR)
                        {
                            if (listBox.Items.Count == 0 && this.IsNoAnyDvrDevice())
                            {
                                this.DisableIPToolListen();
                            }
                            else
                            {
                                _IPTOOL.RemoveListenDevice(lbItemDevice.Dvr.IP);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides from the two source-type labels alone, so it depends on
        /// ResetDeviceSourceListShownType and ClearDeviceSourceListShownType keeping them current.
        /// </summary>
        private bool IsNoAnyDvrDevice()
        {
            return (this.txtLiveSourceType.Text != "Remote DVR")
                 && (this.txtPlaySourceType.Text != "Remote DVR");
        }

        /// <summary>
        /// 停止在PlayerContainer內的裝置。
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="viewType">ViewType</param>
        private void StopDevicePlayback(Device device, ViewType viewType)
        {
            // STOP is sent only when the player container holds at least one window.
            if (this.PlayerContainer.Children.Count != 0)
            {
                SDKShell.ViewInfoControl(device, viewType, ViewInfoType.STOP, Speed.SPEED_0X);
            }
        }

        /// <summary>
        /// 刪除觀看來源中，非指定DeviceType的觀看來源。
        /// </summary>
        /// <param name="device">Device</param>
        private void RemoveDeviceFromSourceListBox(DeviceType oriDeviceType, ViewType viewType)
        {
            // Keeps one device type in the play list: the selected item has its playback UI reset,
            // and every item of another type is removed and unregistered.
            if (viewType != ViewType.PLAY_VIEW)
            {
                return;
            }
            
            int listBoxItemCount = this.LbPlaySource.Items.Count;
            for (int index = listBoxItemCount - 1; index >= 0; index--)
            {
                ListBoxItem lbtem = this.LbPlaySource.Items[index] as ListBoxItem;
                Device lbItemDevice = lbtem == null ? null : lbtem.Tag as Device;

                if (lbItemDevice != null)
                {
                    if (lbtem.IsSelected)
                    {
                        if (this.IsCurrentDevicePlaying(lbItemDevice))
                        {
                            this.StopDevicePlayback(lbItemDevice, viewType);
                        }

                        if (!this._IsDefaultWindow)
                        {
                            this.PlaybackContainerChildrenUpdated(null, false);

                            this.ClearContainerAllPlayerWindows(ViewType.PLAY_VIEW);
                            this.ClearContainerAllReliantWindows();
                        }
                        this.InitialCalendarStatus(viewType);
                        this.ResetSearchFilterButtonStatus(false);
                        this.ClearEventTreeMethod(this.tvEvent);
                        this.ClearEventTreeMethod(this.tvEventFilter);
                        this.ClearPlaySliderValue(true);
                        this.SetPlayerControlsMethod(false, true, false, false, false);
                    }

                    if (oriDeviceType != lbItemDevice.Type)
                    {
                        this.LbPlaySource.Items.RemoveAt(index);
                        this.RemoveDeviceFromSourceList(lbItemDevice, viewType);
                        // Passing null skips the per-device search and only clears the removable
                        // list once the play list is empty.
                        this.RemoveDeviceFromRemovableDeviceList(null, viewType);
                    }
                }
            }
        }

        /// <summary>
        /// Create device source ListBoxItem with specific device.
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="viewType">ViewType</param>
        /// <returns>ListBoxItem</returns>
        private ListBoxItem CreateDeviceSourceItem(Device device, ViewType viewType)
        {
            // Returns null for a null device; the item shows the device name and carries the
            // device in Tag, which the removal and edit methods read back.
            if (device == null)
            {
                return null;
            }

            ListBoxItem lbItem = new ListBoxItem();
            lbItem.Content = device.Name;
            lbItem.Tag = device;
            lbItem.HorizontalContentAlignment = HorizontalAlignment.Center;
            lbItem.Foreground = Share.GetDeviceBrush(device);

            // Play items react to a left-button release, live items to a double click; both get a
            // right-button preview handler.
            if (viewType == ViewType.PLAY_VIEW)
            {
                lbItem.MouseLeftButtonUp += this.PlaybackListBoxItem_MouseLeftButtonUp;
                lbItem.PreviewMouseRightButtonDown += this.PlaybackListBoxItem_PreviewMouseRightButtonDown;
            }
            else if (viewType == ViewType.LIVE_VIEW)
            {
                lbItem.MouseDoubleClick += this.LiveViewListBoxItem_MouseDoubleClick;
                lbItem.PreviewMouseRightButtonDown += this.LiveViewListBoxItem_PreviewMouseRightButtonDown;
            }

            return lbItem;
        }

        /// <summary>
        /// Handles a device chosen as a video source: rejects duplicates, inserts a new item at the
        /// top of the current view's list and updates IP tool listening.
        /// </summary>
        private void Window_SelectedDeviceSource(object sender, RelatedDeviceEventArgs e)
        {
            if (e == null || e.Device == null)
            {
                return;
            }

            Device currentDevice = e.Device;
            object tag = e.Tag;
            ViewType viewType = this.GetViewTypeMethod();
            // A duplicate marks the event handled and stops; a message is shown for every type
            // except hard drives. A new device is registered by this call before its item is
            // created.
            if (this.ValidateDeviceInSourceList(currentDevice, viewType, e.Device.Type != DeviceType.DEVICE_HDD))
            {
                e.Handled = true;
                return;
            }

            ListBoxItem lbItem = this.CreateDeviceSourceItem(currentDevice, viewType);

            if (viewType == ViewType.PLAY_VIEW)
            {
                // Other device types are removed before insertion, so the play list then holds
                // only the new device's type.
                this.RemoveDeviceFromSourceListBox(currentDevice.Type, viewType);
                this.ResetDeviceSourceListShownType(currentDevice.Type, viewType);
                
                this.EnabledSourceListBoxItem(lbItem, viewType, true, false);
                this.LbPlaySource.Items.Insert(0, lbItem);

                // A Tag of true selects the new item and starts playback of the device at once.
                if (e.Tag is bool && (bool)e.Tag)
                {
                    lbItem.IsSelected = true;
                    this.PlaybackSelectedSourceItem(e.Device);
                }
            }
            else if (viewType == ViewType.LIVE_VIEW)
            {
                this.ResetDeviceSourceListShownType(currentDevice.Type, viewType);

                this.EnabledSourceListBoxItem(lbItem, viewType, true, false);
                this.LbLiveSource.Items.Insert(0, lbItem);
            }

            // A DVR turns listening on and adds its IP; any other type turns listening off only
            // when neither label still shows a DVR.
            if (currentDevice.Type == DeviceType.DEVICE_DVR)
            {
                this.EnableIPToolListen();
                _IPTOOL.AddListenDevice(currentDevice.Dvr.IP);
            }
            else if (this.IsNoAnyDvrDevice())
            {
                this.DisableIPToolListen();
            }

            this.MemoryMaxWorkingSet();
        }
    }
}
