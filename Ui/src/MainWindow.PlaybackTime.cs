/*
 * Keeps the playback slider, the event tree and the SDK callbacks of the main window in step while
 * recorded video plays. When the play thumb moves, the chosen time is mapped onto a recorded
 * segment and its fragment id. On a worker thread the code then sends seek and forward-play
 * commands to the device. If the time lies outside the slider's in/out range, that range is
 * widened to whole days and a new event search starts. SDK callbacks for video time, buffering,
 * disk read errors, playback errors, multi-file day changes and decoding are wired through the
 * binding source of the slider's NowTime, and their handlers move UI work onto the dispatcher.
 * Flags such as _IsBuffering, _IsFirstPlay, _IsSearchEvent and _SetPlayTimeThreadId coordinate the
 * UI thread with the worker threads.
 */
using System;
using System.Runtime.Remoting;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using Ui.SDK;
using System.Windows.Data;

namespace Ui
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set by BUFFER_START and BUFFER_PAUSE and cleared by BUFFER_RESTART; it decides whether a
        /// restart re-enables the speed buttons and whether progress messages are shown.
        /// </summary>
        private bool _IsBuffering = false;
                        
        #region 

        /// <summary>
        /// When dt falls outside the slider's in/out range and the calendar has a tagged day button
        /// for that day, the range grows by exactly one day on the side dt left, and events are
        /// searched again off the UI thread. Example: in Mon 00:00, out Mon 23:59:59, dt Sun 22:00
        /// gives InTime Sun 00:00 and a search over Sun to Mon. A null dt compares false both ways,
        /// so nothing happens.
        /// </summary>
        private void UpdateSliderTimeBar(DateTime? dt)
        {
            // These locals are captured by the search lambda below, so they are updated after
            // widening to make the search use the new bounds.
            DateTime? inTime = PlayerSlider.InTime;
            DateTime? outTime = PlayerSlider.OutTime;

            //not match inTime ~ outTime range 
            if (dt < inTime || dt > outTime)
            {
                Microsoft.Windows.Controls.Calendar calendar = GetCalendarByViewType();
                if (calendar == null)
                {
                    return;
                }

                Microsoft.Windows.Controls.Primitives.CalendarDayButton dayButton = calendar.FindDayButtonFromDay(dt.Value);
                // A missing day button, or one with no Tag, is treated as a day without data, and
                // the range is left unchanged.
                if (dayButton == null || dayButton.Tag == null)
                {
                    Console.WriteLine("NO DATA!");
                    return;
                }
               
                if (dt < PlayerSlider.InTime)//backward
                {
                    PlayerSlider.InTime = PlayerSlider.InTime.Value.AddDays(-1);
                    inTime = PlayerSlider.InTime;
                }
                else if (dt > PlayerSlider.OutTime)//forward
                {
                    PlayerSlider.OutTime = PlayerSlider.OutTime.Value.AddDays(1);
                    outTime = PlayerSlider.OutTime;
                }

                //reset event
                AsyncUpdateSilderTimeBar asyncReSearchEvent = () =>
                {
                    int startTime = Share.ConvertToTimeStamp(inTime.Value);
                    int endTime = Share.ConvertToTimeStamp(outTime.Value);

                    // _CurrentPlayingDevice is read when the delegate runs on the pool thread, not
                    // when it is queued.
                    List<EVENT_T_P2> events = SDKShell.OpenDeviceSearchEvent(_CurrentPlayingDevice, startTime, endTime, 0x2000007F, 1, 1);//search all event  

                    Dictionary<bool, object> methodParamDict = ResetSearchEventList(true, events, null, startTime, endTime, false);

                    UpdatePlayerSliderMethod(methodParamDict);
                };
                // BeginInvoke runs the search on a thread-pool thread, so the device query does
                // not block the UI thread.
                asyncReSearchEvent.BeginInvoke(null, null);
            }
        }

        #endregion

        #region reset player slider buffer time

        /// <summary>
        /// Applies only to DVR devices. When the play time leaves the slider's buffered window from
        /// BufferStartTime to BufferEndTime, the SDK is asked to reset its buffer time. A null time
        /// or no current device does nothing.
        /// </summary>
        private void ResetPlayerSliderBufferTime(DateTime? playTime)
        {
            if (playTime == null || _CurrentPlayingDevice == null || _CurrentPlayingDevice.Type != DeviceType.DEVICE_DVR)//reset buffer time when DVR
            {
                return;
            }
            if (playTime < PlayerSlider.BufferStartTime || playTime > PlayerSlider.BufferEndTime)//not in range
            {
                SDKShell.ResetBufferTime();
            }
        }

        #endregion               

        #region search segment time when play thumb move

        /// <summary>
        /// For a DVR play-view device, the moved-to time is snapped onto recorded data; any other
        /// device gets the time back unchanged. The tree is read on its own dispatcher, and Invoke
        /// blocks the caller until the result is ready.
        /// </summary>
        private DateTime? SearchSegmentPlayTimeMethod(DateTime? mouseMoveTime)
        {
            Device pvDevice = GetDeviceBySelectedListBoxItemMethod(Ui.SDK.ViewType.PLAY_VIEW);

            if (pvDevice == null || pvDevice.Type != DeviceType.DEVICE_DVR)//search segment only when DVR
            {
                return mouseMoveTime;
            }

            return tvEvent.CheckAccess() ? SearchSegmentTime(mouseMoveTime) : (DateTime?)tvEvent.Dispatcher.Invoke(new AsyncSearchSegmentTimeDelegate(SearchSegmentTime), DispatcherPriority.Normal, mouseMoveTime);
        }

        /// <summary>
        /// Walks tvEvent items in tree order and returns the time itself if a segment contains it,
        /// or else the start of the first segment that begins after it. Example: segments
        /// 10:00–10:30 and 11:00–11:20 give 10:15 for 10:15, 11:00 for 10:45, and null for 11:30.
        /// The result is also null with no segment items or a null time.
        /// </summary>
        private DateTime? SearchSegmentTime(DateTime? mouseMoveTime)
        {
            DateTime? playTime = null;

            foreach (TreeViewItem treeViewItem in tvEvent.Items)
            {
                if (treeViewItem.Tag is NORMAL_SEGMENT)
                {
                    NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)treeViewItem.Tag;                                            

                    if (normalSegment.StartTime <= mouseMoveTime && normalSegment.EndTime >= mouseMoveTime)
                    {
                        playTime = mouseMoveTime;
                        break;
                    }
                    else if (normalSegment.StartTime > mouseMoveTime)
                    {
                        playTime = normalSegment.StartTime;
                        break;
                    }
                }
                else if (treeViewItem.Tag is ALARM_SEGMENT)
                {
                    ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)treeViewItem.Tag;                    

                    if (alarmSegment.StartTime <= mouseMoveTime && alarmSegment.EndTime >= mouseMoveTime)
                    {
                        playTime = mouseMoveTime;
                        break;
                    }
                    else if (alarmSegment.StartTime > mouseMoveTime)
                    {
                        playTime = alarmSegment.StartTime;
                        break;
                    }
                }
            }

            return playTime;
        }

        #endregion

        #region reset playback inOut range by change Play Thumb

        /// <summary>
        /// Does nothing without a play-view device or a time. Otherwise it clears _IsFirstPlay,
        /// resolves the fragment id on the calling thread, stores it in _FragId, and hands the seek
        /// to a thread-pool thread.
        /// </summary>
        private void PlaybackResetByChangePlayThumb(DateTime? nowTime, DateTime? inTime, DateTime? outTime, PlayTimeMode playTimeMode, bool pauseVideoTime, bool isSetPlayTime)
        {
            Device pvDevice = GetDeviceBySelectedListBoxItemMethod(Ui.SDK.ViewType.PLAY_VIEW);
            if (pvDevice == null || nowTime == null)
            {
                return;
            }

            //reset first play         
            _IsFirstPlay = false; 

            //set frag id
            uint fragId = GetFragIdMethod(nowTime);

            _FragId = fragId;

            AsyncPlaybackResetPlayTimeByChangePlayThumb asyncResetPlayTime = PlaybackResetPlayTimeByChangePlayThumb;

            asyncResetPlayTime.BeginInvoke(pvDevice, nowTime, inTime, outTime, playTimeMode, pauseVideoTime, isSetPlayTime, fragId, null, null);            
        }

        private void PlaybackResetPlayTimeByChangePlayThumb(Device device, DateTime? nowTime, DateTime? inTime, DateTime? outTime, PlayTimeMode playTimeMode, bool pauseVideoTime, bool isSetPlayTime, uint fragId)
        {           
            // Each call records its thread id before taking the lock. A queued call whose id was
            // overwritten by a later call returns inside the lock without touching the device, so
            // only the latest seek is applied.
            _SetPlayTimeThreadId = Thread.CurrentThread.ManagedThreadId;

            lock (_SetPlayTimeLock) //must consider multi-thread lock!!!
            {
                if (_SetPlayTimeThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    return;
                }                               

                // Not null here, because the caller returns early on a null time.
                DateTime playTime = nowTime.Value;                               

                SetAudioStatusMethod();                              

                SetPlayerControlsMethod(true, true, false, false, true);

                // In SEEK_AND_PLAY mode with both bounds given, the range check and any new search
                // run on yet another pool thread, so the seek is not held up by them.
                if (playTimeMode == PlayTimeMode.SEEK_AND_PLAY)//bug fixed: seek time when player slider left or right button is down ( set inTime and outTime to avoid change automation! Just phase out low speed!!!)
                {
                    if (inTime != null && outTime != null)
                    {
                        AsyncPlaybackResetInOutRangeByChangePlayThumb asyncResetInOutRange = PlaybackResetInOutRangeByChangePlayThumb;
                        asyncResetInOutRange.BeginInvoke(device, playTime, inTime.Value, outTime.Value, null, null);
                    }                    

                    ResetPlayerSliderChangeRangeEnabledMethod(true, false);
                }              

                // The seek time and fragment id are sent only when isSetPlayTime is set; the 1x
                // forward-play command below is sent in every case.
                if (isSetPlayTime)
                {
                    SDKShell.PlayTimeControl(device, Ui.SDK.ViewType.PLAY_VIEW, playTimeMode, Share.ConvertToTimeStamp(playTime), fragId, _IsAudioMute);    //set play time
                }
                              
                SDKShell.ViewInfoControl(device, Ui.SDK.ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X); //set forward status
                
                //call it, or you are not able to handle VideoTimeCHanged event!!!
                FixNowTimeNullBindingIssueMethod(nowTime);
                                
                //use NowTime to show pvPlayerSlider position not ThumbPosition (if SEEK_AND_PLAY)
                if (playTimeMode == PlayTimeMode.SEEK_AND_PLAY)
                {
                    MakePlayerSliderPlayThumbVisibleMethod(pauseVideoTime, false);
                }
            }
        }

        #endregion

        #region get fragId method
       
        /// <summary>
        /// Returns 0 at once for an empty event tree; otherwise GetFragId runs on the tree's
        /// dispatcher thread.
        /// </summary>
        private uint GetFragIdMethod(DateTime? segementTime)
        {
            if (tvEvent.Items.Count == 0)
            {
                return 0;
            }

            return tvEvent.CheckAccess() ? GetFragId(segementTime) : (uint)tvEvent.Dispatcher.Invoke(new AsyncGetFragIdDelegate(GetFragId), DispatcherPriority.Normal, segementTime);
        }

        /// <summary>
        /// Finds the fragment id in three passes: the selected item if its segment contains the
        /// time, then the first item that contains it, then the first segment starting after it. If
        /// none starts after, the last segment item's id is used, and 0 if there are none. Example:
        /// A 10:00–10:30 (id 5) and B 11:00–11:20 (id 6) give 6 for 10:45 and 6 for 12:00.
        /// </summary>
        private uint GetFragId(DateTime? segementTime)
        {
            uint fragId = 0;

            // Checking the selection first lets the segment the user picked win when segments
            // overlap.
            TreeViewItem selectedTreeViewItem = tvEvent.SelectedItem as TreeViewItem;
            if (selectedTreeViewItem != null)
            {
                if (selectedTreeViewItem.Tag is NORMAL_SEGMENT)
                {
                    NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)selectedTreeViewItem.Tag;

                    if (normalSegment.StartTime <= segementTime && normalSegment.EndTime >= segementTime)
                    {
                        fragId = normalSegment.uiFragID;                        
                        return fragId;
                    }
                }
                else if (selectedTreeViewItem.Tag is ALARM_SEGMENT)
                {
                    ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)selectedTreeViewItem.Tag;

                    if (alarmSegment.StartTime <= segementTime && alarmSegment.EndTime >= segementTime)
                    {
                        fragId = alarmSegment.uiFragID;                        
                        return fragId;
                    }
                }
            }

            foreach (TreeViewItem item in tvEvent.Items)
            {
                if (item.Tag is NORMAL_SEGMENT)
                {
                    NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)item.Tag;

                    if (normalSegment.StartTime <= segementTime && normalSegment.EndTime >= segementTime)
                    {
                        fragId = normalSegment.uiFragID;
                        return fragId;
                    }
                }
                else if (item.Tag is ALARM_SEGMENT)
                {
                    ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)item.Tag;

                    if (alarmSegment.StartTime <= segementTime && alarmSegment.EndTime >= segementTime)
                    {
                        fragId = alarmSegment.uiFragID;
                        return fragId;
                    }
                }
            }

            uint lastFragId = 0;

            foreach (TreeViewItem item in tvEvent.Items)
            {
                if (item.Tag is NORMAL_SEGMENT)
                {
                    NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)item.Tag;

                    lastFragId = normalSegment.uiFragID;

                    if (normalSegment.StartTime > segementTime)
                    {
                        fragId = normalSegment.uiFragID;
                        return fragId;
                    }
                }
                else if (item.Tag is ALARM_SEGMENT)
                {
                    ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)item.Tag;

                    lastFragId = alarmSegment.uiFragID;

                    if (alarmSegment.StartTime > segementTime)
                    {
                        fragId = alarmSegment.uiFragID;
                        return fragId;
                    }
                }
            }

            fragId = lastFragId;

            return fragId;
        }

        #endregion

        #region reset playback inOut range by drag current time

        /// <summary>
        /// Returns without action when either bound is DateTime.MinValue, the bounds are inverted,
        /// or nowTime already lies inside them. Otherwise the range becomes whole days covering
        /// both the old range and nowTime. Example: in Mon 08:00, out Mon 20:00, now Wed 03:00
        /// gives Mon 00:00 to Wed 23:59:59.
        /// </summary>
        private void PlaybackResetInOutRangeByChangePlayThumb(Device device, DateTime nowTime, DateTime inTime, DateTime outTime)
        {
            //different device need check
            if ((inTime == DateTime.MinValue || outTime == DateTime.MinValue || inTime > outTime) || (nowTime >= inTime && nowTime <= outTime)) //no need reset for these conditions!
            {
                return;
            }

            //wait for search event finish
            while (_IsSearchEvent)
            {
                // Polls every 100 ms on this worker thread until a running event search clears
                // _IsSearchEvent.
                Thread.Sleep(100);
            }
           
            bool isSearchButtonEnabled = GetSearchFilterButtonStatusMethod();

            DateTime needInTime = nowTime.Date < inTime.Date ? nowTime.Date : inTime.Date;//new in date
            DateTime needOutTime = nowTime.Date > outTime.Date ? nowTime.Date : outTime.Date;//new out date
            // Adding a day and removing one second makes the end the last second of the end day.
            needOutTime = needOutTime.AddDays(1).AddSeconds(-1);

            // When GetSearchFilterButtonStatusMethod returns true, the slider children, calendar
            // selection and event list are kept, and only the in/out times change.
            if (!isSearchButtonEnabled)//search with filter then not clear remind time!!!
            {
                ClearPlaySliderChildMethod();
            }

            ResetPlaySliderInOutTimeMethod(needInTime, needOutTime);

            if (!isSearchButtonEnabled)//reset remindtime and search calendar range if search with filter please not do it!!!
            {
                ResetPlaybackCalendarSelectedDatesMethod(needInTime.Date, needOutTime.Date);

                int startTime = Share.ConvertToTimeStamp(needInTime);
                int endTime = Share.ConvertToTimeStamp(needOutTime);

                PlaybackSearchEventStarted();
                var searchEvent = new AsyncSearchDeviceEvent(SearchDeviceEvent);
                // Runs the search asynchronously with PlaybackSearchEventFinished as the
                // completion callback, paired with the PlaybackSearchEventStarted call above.
                searchEvent.BeginInvoke(device, null, 0x2000007F, startTime, endTime, true, 0, 0, PlaybackSearchEventFinished, null);             
            }           
        }

        #endregion

        #region playback when video time changed

        /// <summary>
        /// Handlers hang off the SDK callback object that is the Source of the slider's NowTime
        /// binding. Removing them first means repeated calls with true leave one subscription each,
        /// and false only unsubscribes. A NowTime binding must already exist when this is called.
        /// </summary>
        private void PlaybackWhenVideoTimeChanged(bool handle)
        {
            //get binding source
            Binding bindingSource = BindingOperations.GetBinding(PlayerSlider, UiToolkit.Controls.PlayerSlider.NowTimeProperty);
            SDKShell.CallbackClass sdkClass = bindingSource.Source as SDKShell.CallbackClass;

            if (sdkClass != null)
            {
                //make sure event only one
                sdkClass.VideoTimeJumped -= VideoTimeJumped;
                sdkClass.VideoTimePropertyChanged -= VideoTimePropertyChanged;
                sdkClass.HddReadSectorError -= HddReadSectorError;
                sdkClass.BufferStatusEvent -= BufferStatusChangedEvent;
                sdkClass.PlayBackError -= PlayBackErrorHandle;

                if (handle)
                {
                    sdkClass.VideoTimeJumped += VideoTimeJumped;
                    sdkClass.VideoTimePropertyChanged += VideoTimePropertyChanged;
                    sdkClass.HddReadSectorError += HddReadSectorError;
                    sdkClass.BufferStatusEvent += BufferStatusChangedEvent;
                    sdkClass.PlayBackError += PlayBackErrorHandle;
                }
            }
        }

        /// <summary>
        /// sender carries the status callback type, not the raising object. A session-id playback
        /// error closes the status message before reporting the connection limit; other playback
        /// errors and other callback types show generic messages.
        /// </summary>
        private void PlayBackErrorHandle(object sender, PlaybackErrorArgs e)
        {
            StatusCallbackType statusCallbackType = (StatusCallbackType)sender;
            switch (statusCallbackType)
            {
                case StatusCallbackType.STATUS_PLAYBACK_ERROR:
                    switch (e.ErrorType)
                    {
                        case PlaybackErrorType.SESSION_ID_ERROR:
                            CloseStatusMessageMethod(); // make sure close status message                           
                            MessageBoxExShow("Playback Connection Limit!", "ERROR", Ui.Systems.MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                            break;
                        default:
                            MessageBoxExShow("Buffering error, please try again !", "ERROR", Ui.Systems.MessageBoxButtonEx.OK, MessageBoxImage.Hand);                           
                            break;
                    }
                    break;
                default:
                    MessageBoxExShow("Playback call back error !", "ERROR", Ui.Systems.MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                    break;
            }
        }

        #endregion        

        #region buffer callback when play 

        /// <summary>
        /// Runs ResetControl directly on the UI thread, or queues it there asynchronously from any
        /// other thread.
        /// </summary>
        private void ResetControlMethod(ViewType viewType)
        {
            if (CheckAccess())
            {
                ResetControl(viewType);
            }
            else
            {
                var asyncResetControl = new AsyncResetPlaybackControl(ResetControl);
                Dispatcher.BeginInvoke(asyncResetControl, viewType);
            }
        }
        
        /// <summary>
        /// Live view only resets its source. Play view re-enables the live tab, source button,
        /// source list, calendar and event tree, disables the search filter and hides both tree
        /// containers. In both cases the status message is closed.
        /// </summary>
        private void ResetControl(ViewType viewType)
        {
            if (viewType == Ui.SDK.ViewType.LIVE_VIEW)
            {
                ResetLiveSource();
            }
            else if (viewType == Ui.SDK.ViewType.PLAY_VIEW)
            {
                EnabledTabItemMethod(tabLiveView, true);
                                              
                EnabledButtonMethod(btnPlaySource, true);
                EnabledSourceListBoxItemsMethod(Ui.SDK.ViewType.PLAY_VIEW, true);
                
                EnabledButtonMethod(btnSearchFilter, false);
                EnabledCalendarMethod(calendarPlay, true);
                EnabledEventTreeMethod(tvEvent, true);

                lcEventTree.SetVisible(false);
                lcFilterEventTree.SetVisible(false);

                SetPlayerControlsMethod(true, false, false, false, false);
            }

            CloseStatusMessageMethod();
        }

        /// <summary>
        /// The buffer type is copied before queuing, so the dispatcher work uses this event's type
        /// even if the SDK raises another one first.
        /// </summary>
        private void BufferStatusChangedEvent(object sender, BufferEventArgs e)
        {
            int bufferProgress = 0; 
            BufferStatusType bufferType = e.BufferType;

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new BufferStatusChangedDelegate(delegate
            {                               
                switch (bufferType)
                {
                    case BufferStatusType.BUFFER_START:
                        btnDecreSpeed.IsEnabled = false;
                        btnReversePlay.IsEnabled = false;
                        btnForwardPlay.IsEnabled = false;
                        btnIncreSpeed.IsEnabled = false;
                        btnSlowPlay.IsEnabled = false;

                        _IsFirstPlay = false;                       
                        _IsBuffering = true;

                        // Setting the button to Pause before the click handler runs makes that
                        // click act as a pause.
                        btnForwardPlay.Type = UiToolkit.Controls.PlayerButtonType.Pause;
                        btnForwardPlay_Click(btnForwardPlay, new RoutedEventArgs());

                        OpenStatusMessageMethod("Starting download...");                        
                        break;
                    case BufferStatusType.BUFFER_PAUSE:
                        // Forward, fast-forward or fast-reverse playback is forced to pause
                        // through the forward button; reverse playback clicks the reverse button
                        // instead.
                        _IsBuffering = true;

                        if (btnForwardPlay.Type == UiToolkit.Controls.PlayerButtonType.Pause || btnIncreSpeed.Type == UiToolkit.Controls.PlayerButtonType.FastForward || btnDecreSpeed.Type == UiToolkit.Controls.PlayerButtonType.FastReverse)
                        {
                            btnForwardPlay.Type = UiToolkit.Controls.PlayerButtonType.Pause;
                            btnForwardPlay_Click(btnForwardPlay, new RoutedEventArgs());
                        }
                        else if (btnReversePlay.Type == UiToolkit.Controls.PlayerButtonType.Pause)
                        {
                            btnReversePlay_Click(btnReversePlay, new RoutedEventArgs());
                        }

                        OpenStatusMessageMethod("Starting download...");                        
                        break;
                    case BufferStatusType.BUFFER_RESTART:                        
                        // Buttons are re-enabled only if a start or pause was seen first. Playback
                        // then resumes only when paused, no search is running, and btnForwardPlay
                        // has a Tag.
                        if (_IsBuffering)
                        {
                            CloseStatusMessageMethod();

                            btnDecreSpeed.IsEnabled = true;
                            btnReversePlay.IsEnabled = true;
                            btnForwardPlay.IsEnabled = true;
                            btnIncreSpeed.IsEnabled = true;
                            btnSlowPlay.IsEnabled = true;
                        }
                        
                        _IsBuffering = false;

                        if (IsPausePlay() && !_IsSearchEvent)
                        {
                            if (btnForwardPlay.Tag == null)
                            {
                                break;
                            }

                            btnForwardPlay.Type = UiToolkit.Controls.PlayerButtonType.PlayForward;
                            btnForwardPlay_Click(btnForwardPlay, new RoutedEventArgs());
                        }                        
                        break;
                    case BufferStatusType.BUFFER_PROGRESS:
                        if (_IsBuffering)
                        {
                            bufferProgress = e.Progress;
                            OpenStatusMessageMethod(String.Format("Buffering... {0} %", bufferProgress));                            
                        }
                        break;
                    default:
                        break;
                }
            }));
        }

        #endregion

        #region video time changed

        /// <summary>
        /// Range handling touches the slider, so it runs on the slider's dispatcher.
        /// </summary>
        private void VideoTimePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PlayerSlider.CheckAccess())
            {
                PlaybackResetInOutRangeWhenVideoTimeChanged();
            }
            else
            {
                var asyncRestPlySld = new AsyncPlaybackResetInOutRangeWhenVideoTimeChanged(PlaybackResetInOutRangeWhenVideoTimeChanged);
                PlayerSlider.Dispatcher.BeginInvoke(asyncRestPlySld);
            }
        }

        private void VideoTimeJumped(object sender, EventArgs e)
        {
            MakePlayerSliderPlayThumbVisibleMethod(false, true);
        }

        #endregion

        #region hdd read error

        private void HddReadSectorError(object sender, EventArgs e)
        {
            if (LbPlaySource.CheckAccess())
            {
                //remove browsing 
                RemoveHddDeviceFromLbPlaySource();               
            }
            else
            {
                var asyncReadSectorErrorHandle = new AsyncRemoveHddDeviceFromLbPlaySource(RemoveHddDeviceFromLbPlaySource);
                LbPlaySource.Dispatcher.BeginInvoke(asyncReadSectorErrorHandle);
            }
        }

        /// <summary>
        /// Removes the device of the selected play-source item without showing a message; a
        /// selected item must exist.
        /// </summary>
        private void RemoveHddDeviceFromLbPlaySource()
        {
            ListBoxItem selectedPVLbI = LbPlaySource.SelectedItem as ListBoxItem;
            RemoveDeviceFromSourceListBox(selectedPVLbI.Tag as Ui.SDK.Device, Ui.SDK.ViewType.PLAY_VIEW);           
        }

        private void RemoveHddDeviceFromLbPlaySource(Ui.SDK.Device device)
        {
            RemoveDeviceFromSourceListBox(device, Ui.SDK.ViewType.PLAY_VIEW);
            Ui.Systems.MessageBoxEx.Show(this, "Device / Drive Not Found", "ERROR", Ui.Systems.MessageBoxButtonEx.OK, MessageBoxImage.Hand);
        }

        #endregion

        #region playback reset inOut by PlayerSlider NowTime when VideoTimeChanged

        /// <summary>
        /// Once NowTime runs past the in/out range during playback, the current values go to
        /// PlaybackResetInOutRangeByChangePlayThumb on a pool thread, which widens the range and
        /// searches again. Null times or no device stop here.
        /// </summary>
        private void PlaybackResetInOutRangeWhenVideoTimeChanged()
        {
            //nowTime handle
            if (PlayerSlider.NowTime == null || PlayerSlider.InTime == null || PlayerSlider.OutTime == null)
            {
                return;
            }

            DateTime nowTime = PlayerSlider.NowTime.Value;
            DateTime inTime = PlayerSlider.InTime.Value;
            DateTime outTime = PlayerSlider.OutTime.Value;

            //make sure NowTime drag waste time do not consider
            if (nowTime >= inTime && nowTime <= outTime)
            {
                return;
            }

            Ui.SDK.Device pvDevice = GetDeviceBySelectedListBoxItemMethod(Ui.SDK.ViewType.PLAY_VIEW);
            if (pvDevice == null)
            {
                return;
            }

            var asyncRestInOut = new AsyncPlaybackResetInOutRangeByChangePlayThumb(PlaybackResetInOutRangeByChangePlayThumb);
            asyncRestInOut.BeginInvoke(pvDevice, nowTime, inTime, outTime, null, null);
        }
       
        #endregion        

        #region nowtime null issue

        private void FixNowTimeNullBindingIssueMethod(DateTime? dateTime)
        {
            if (PlayerSlider.CheckAccess())
            {
                FixNowTimeNullBindingIssue(dateTime);
            }
            else
            {
                var asyncHandle = new AsyncFixNowTimeNullBindingIssue(FixNowTimeNullBindingIssue);
                PlayerSlider.Dispatcher.BeginInvoke(asyncHandle, dateTime);
            }
        }

        /// <summary>
        /// Only when the NowTime binding is missing: it is recreated, the time restored, and
        /// callbacks re-subscribed, because the handlers live on that binding's source.
        /// </summary>
        private void FixNowTimeNullBindingIssue(DateTime? dateTime)
        {
            Binding nowBinging = BindingOperations.GetBinding(PlayerSlider, UiToolkit.Controls.PlayerSlider.NowTimeProperty);
            if (nowBinging == null)
            {
                Ui.SDK.SDKBinding.CreateNowTimeBinding(PlayerSlider);
                PlayerSlider.NowTime = dateTime;

                PlaybackWhenVideoTimeChanged(true);
            }
        }

        #endregion
                
        #region playback handle of multi-file 

        /// <summary>
        /// Same remove-then-add pattern as PlaybackWhenVideoTimeChanged, here for multi-file source
        /// updates.
        /// </summary>
        private void PlaybackUpdateMultiFile(bool handle)
        {
            //get binding source
            Binding bindingSource = BindingOperations.GetBinding(PlayerSlider, UiToolkit.Controls.PlayerSlider.NowTimeProperty);
            SDKShell.CallbackClass sdkClass = bindingSource.Source as SDKShell.CallbackClass;

            if (sdkClass != null)
            {                
                sdkClass.MultiFileSourceUpdated -= MultiFileSourceUpdated;

                if (handle)
                {                    
                    sdkClass.MultiFileSourceUpdated += MultiFileSourceUpdated;
                }
            }
        }

        /// <summary>
        /// For a multi-file device, moves to the first day key after the current day (Direction
        /// true) or the last key before it (false), then reloads that day. Example: keys Mon, Tue,
        /// Thu with current Tue give Thu forward and Mon backward. Both loops assume keys arrive in
        /// ascending order; with no neighbouring day nothing changes.
        /// </summary>
        private void MultiFileSourceUpdated(object sender, StatusEventArgs e)
        {
            Device pvDevice = GetDeviceBySelectedListBoxItemMethod(Ui.SDK.ViewType.PLAY_VIEW);
            if (pvDevice == null || pvDevice.Type != DeviceType.DEVICE_MULTI_FILE || pvDevice.MultiFile == null || pvDevice.MultiFile.DicMultiFileChildList == null)
            {
                return;
            }

            // A MinValue current day means none is set yet, so the day of the device's playback
            // timestamp is used.
            DateTime currDateTime = _PlaybackMultiFileCurrentDay.Date;
            if (currDateTime == DateTime.MinValue)
            {
                currDateTime = Share.ConvertToDateTime(pvDevice.PlayBackTime).Date;
            }

            DateTime needToChangeDay = DateTime.MinValue;

            var dicMultiFileChildList = pvDevice.MultiFile.DicMultiFileChildList;
            foreach (var dateTimeKey in dicMultiFileChildList.Keys)
            {
                if (e.Direction)
                {
                    if (dateTimeKey <= currDateTime)
                    {
                        continue;
                    }
                    needToChangeDay = dateTimeKey;
                    break;
                }
                else
                {
                    if (dateTimeKey >= currDateTime)
                    {
                        break;
                    }
                    needToChangeDay = dateTimeKey;
                }
            }

            if (needToChangeDay != DateTime.MinValue)
            {
                _PlaybackMultiFileCurrentDay = needToChangeDay;
                PlaybackUpdateMultiFileCurrentDaySource(ref pvDevice, false, true);
            }
        }

        #endregion
        
        #region playback decoded status changed

        /// <summary>
        /// Same remove-then-add pattern, here for DecodedStatusChanged.
        /// </summary>
        private void PlaybackDecoded(bool handle)
        {
            //get binding source
            Binding bindingSource = BindingOperations.GetBinding(PlayerSlider, UiToolkit.Controls.PlayerSlider.NowTimeProperty);
            SDKShell.CallbackClass sdkClass = bindingSource.Source as SDKShell.CallbackClass;

            if (sdkClass != null)
            {    
                sdkClass.DecodedStatusChanged -= DecodedStatusChanged;               

                if (handle)
                {                    
                    sdkClass.DecodedStatusChanged += DecodedStatusChanged;
                }
            }
        }

        #endregion
    }
}
