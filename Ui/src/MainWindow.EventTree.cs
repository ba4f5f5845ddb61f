/*
 * Handles the playback side of the main window. When the decoder reports load, it flags the speed
 * indicator and can drop the slow-play speed. It tracks which channels the player windows show and
 * seeks again when a channel is added. It also rebuilds the time slider and the two event trees
 * from a dictionary whose true key holds the normal segment list and whose false key holds the
 * alarm segment list. Work raised on another thread is sent to the owning control's Dispatcher
 * with BeginInvoke before any control is touched. Tree items keep their source record in Tag. A
 * right click reads that record to build a save-video menu, and a double click arms
 * _ChangeEventTimer so that PlaybackEventItem runs 300 ms later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using UiToolkit;
using UiToolkit.Windows;
using UiToolkit.Controls;

using Ui.Systems;
using Ui.SDK;
using Ui.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Ui
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : GlassWindow, IComponentConnector
    {
        #region 재생쪽 상태

        /// <summary>
        /// Does nothing when resource-save mode is off or the slow-play mode equals SPEED_1X.
        /// Otherwise it hands the event's Direction, used as the busy flag, and its SlowSpeed to
        /// PlaybackDecodedStatusChanged on the speed indicator's thread.
        /// </summary>
        private void DecodedStatusChanged(object sender, StatusEventArgs e)
        {
            if (_RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_OFF || _RS_SlowPlayMode == (int)Speed.SPEED_1X)
                return;

            // BeginInvoke only queues the call, so off the UI thread this handler returns before
            // the indicator changes; on the UI thread the update runs at once.
            if (Thread.CurrentThread != PlayerSpeedIndicator.Dispatcher.Thread)
            {
                AsyncPlaybackDecodedStatusChanged asyncAddSdkLoginFailedLogList = new AsyncPlaybackDecodedStatusChanged(PlaybackDecodedStatusChanged);
                PlayerSpeedIndicator.Dispatcher.BeginInvoke(asyncAddSdkLoginFailedLogList, new object[] { e.Direction, e.SlowSpeed });
            }
            else
                PlaybackDecodedStatusChanged(e.Direction, e.SlowSpeed);
        }

        /// <summary>
        /// The warning state always follows the busy flag, so a later call with busy false clears
        /// it. Only the busy case resets the audio status and may change the slow-play speed.
        /// </summary>
        private void PlaybackDecodedStatusChanged(bool busy, Speed slowSpeed)
        {
            PlayerSpeedIndicator.IsWarning = busy;
            if (busy)
            {
                ResetAudioStatusMethod(true);

                // The chosen speed is passed as the sender of btnSlowPlay_Click, so that handler
                // gets the speed through its sender argument rather than from a clicked button.
                if (slowSpeed != Speed.SPEED_1X)
                    btnSlowPlay_Click(slowSpeed, new System.Windows.RoutedEventArgs());
            }
        }

        #endregion


        #region 플레이어 컨테이너 윈도우다수 추가(?),윈도우다수 삭제(?) Update

        /// <summary>
        /// Arms or disarms the container watcher for one device. The previous channel map is always
        /// cleared and the handler always removed first, and removing a handler that is not
        /// attached does nothing in C#. Calling this twice with handle true therefore never
        /// attaches PlayerContainer_ChildrenUpdated twice.
        /// </summary>
        private void PlaybackContainerChildrenUpdated(Device device, bool handle)
        {
            _PlaybackPreviousCHMap = 0;

            PlayerContainer.ChildrenUpdated -= new EventHandler(PlayerContainer_ChildrenUpdated);
            if (handle)
            {
                // A device map of 0 is raised to 1, so the baseline always has at least bit 0 set.
                _PlaybackPreviousCHMap = Math.Max(1, GetSpecifiedDevicePlayerWindowCHMap(device));
                PlayerContainer.ChildrenUpdated += new EventHandler(PlayerContainer_ChildrenUpdated);
            }
        }

        //playbackcontainer에서의 childrenupdate 이벤트 핸들링
        private void PlayerContainer_ChildrenUpdated(object sender, EventArgs e)
        {
            // Runs whenever the player container's children change. It compares the device's
            // current channel map with _PlaybackPreviousCHMap, pushes the new map to SDKShell, and
            // in play view asks for a seek-and-play when a channel was added.
            ViewType viewType = GetViewTypeMethod();

            int playerWindowNum = PlayerContainer.Children.Count;
            if (playerWindowNum > 0)
            {
                Device device = GetDeviceBySelectedListBoxItemMethod(viewType);
                if (device == null) return;
                //그룹콜 4,5,6채널중에 선택해서 보고 있는 상황에서 채널1에 대한 playwindow를 닫으면
                //filemap이 0dl 될뿐 GetSpecifiedDevice..도 접근자가 아니므로 코드 수정(20110629)
                uint filemap = Math.Max(1, GetSpecifiedDevicePlayerWindowCHMap(device));
                bool existMap = false;

                // An unchanged map ends the handler here, so none of the SDK calls below repeat
                // for a change that did not alter the channels.
                if (_PlaybackPreviousCHMap == filemap) return;

                #region FileMap유효성 검사
                // existMap is true only when filemap is exactly one power of two below
                // 2^ChannelNum. With ChannelNum 4, a filemap of 4 matches at i = 2, while a
                // filemap of 6 (bits 1 and 2) never matches and stays false.
                for (int i = 0; i < device.ChannelNum; i++)
                {
                    if (filemap == (uint)Math.Pow(2, i))
                    {
                        existMap = true;
                        break;
                    }
                }
                #endregion

                SDKShell.AudioVideoMap = filemap;
                // The maps are known to differ at this point, so the force-reset flag ends up set
                // exactly when filemap is not a single-channel map.
                SDKShell.IsForceResetAllVideoMap = !existMap && (_PlaybackPreviousCHMap != filemap);

                // The view map is not reset for a device whose Key matches _RemovingDevice, so a
                // device that is being removed is left alone.
                if (_RemovingDevice == null || _RemovingDevice.Key != device.Key)
                    SDKShell.ResetViewInfoMap(device, viewType, filemap);

                //윈도우가 변경되었고, 플레이 상태인 경우, 조건에 맞는 선택된 채널이 있으면 변경된 채널에 대해서 재생 재요청
                if (viewType == ViewType.PLAY_VIEW)
                {
                    bool playForChanged = false;
                    // Looks for any bit set in the new map that was clear in the old one. Going
                    // from 1 to 3 sets bit 1 and triggers a replay. Going from 3 to 1 only removes
                    // a channel, so nothing is replayed.
                    for (int i = 0; i < device.ChannelNum; i++)
                    {
                        int channel = (int)Math.Pow(2, i);

                        if (Convert.ToBoolean(filemap & channel) && !Convert.ToBoolean(_PlaybackPreviousCHMap & channel))
                        {
                            playForChanged = true;
                            break;
                        }
                    }

                    if (playForChanged)
                    {
                        // The seek position comes from the slider's current time when it has one
                        // and falls back to device.PlayBackTime. The timestamp is turned back into
                        // a DateTime only to look up its fragment id.
                        int playtime = PlayerSlider.NowTime == null ? device.PlayBackTime : Share.ConvertToTimeStamp(PlayerSlider.NowTime.Value);
                        DateTime playDateTime = Share.ConvertToDateTime(playtime);

                        // The current mute state is passed along so the replay keeps the user's
                        // audio setting.
                        SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, playtime, this.GetFragId(playDateTime), this._IsAudioMute);
                    }
                }

                // Stored only after a real change, so the next container update is compared with
                // the map just applied.
                _PlaybackPreviousCHMap = filemap;
            }
        }
        #endregion
        #region PlayerSlider
        /// <summary>
        /// Blocks the calling thread in 100 ms sleeps, with no timeout, for as long as
        /// _IsDeviceLoadingAllPlayerWindows is true, and then forwards the segment dictionary.
        /// </summary>
        private void StartUpdatePlayerSlider(Dictionary<bool, object> dicNormalAlarmSegmentList)
        {
            while (_IsDeviceLoadingAllPlayerWindows)
                Thread.Sleep(100);

            UpdatePlayerSliderMethod(dicNormalAlarmSegmentList);
        }

        private void UpdatePlayerSliderMethod(Dictionary<bool, object> dicNormalAlarmSegmentList)
        {
            // Marshals to the slider's dispatcher at Normal priority; the dictionary instance is
            // passed on, not copied by this code.
            if (Thread.CurrentThread != PlayerSlider.Dispatcher.Thread)
            {
                AsyncUpdatePlayerSlider asyncUpdatePlayerSlider = new AsyncUpdatePlayerSlider(UpdatePlayerSlider);
                PlayerSlider.Dispatcher.BeginInvoke(asyncUpdatePlayerSlider, DispatcherPriority.Normal, new object[] { dicNormalAlarmSegmentList });
            }
            else
                UpdatePlayerSlider(dicNormalAlarmSegmentList);
        }

        /// <summary>
        /// The slider's Tag always takes the latest dictionary, even null. With a null dictionary
        /// the method returns before ChildBars and ChildButtons are replaced, so the slider keeps
        /// whatever it drew last.
        /// </summary>
        private void UpdatePlayerSlider(Dictionary<bool, object> dicNormalAlarmSegmentList)
        {
            PlayerSlider.Tag = dicNormalAlarmSegmentList;
            if (dicNormalAlarmSegmentList == null)
                return;

            // The true key is read as the normal list and the false key as the alarm list. The as
            // cast gives null when a key holds some other type, and that list is then skipped.
            List<NORMAL_SEGMENT> NormalSegmentList = dicNormalAlarmSegmentList.ContainsKey(true) ? dicNormalAlarmSegmentList[true] as List<NORMAL_SEGMENT> : null;
            List<ALARM_SEGMENT> alarmSegmentList = dicNormalAlarmSegmentList.ContainsKey(false) ? dicNormalAlarmSegmentList[false] as List<ALARM_SEGMENT> : null;


            // Built as fresh collections and only assigned at the end, so the slider never sees a
            // half-filled list.
            ObservableCollection<ChildBar> childBars = new ObservableCollection<ChildBar>();
            ObservableCollection<ChildButton> childButtons = new ObservableCollection<ChildButton>();
            if (NormalSegmentList != null)
            {
                foreach (NORMAL_SEGMENT normalSegment in NormalSegmentList)
                {
                    // Normal segments use recording-status brush 1 and alarm segments use brush 3.
                    // Bars are drawn whatever the search mode.
                    childBars.Add(new ChildBar(normalSegment.StartTime, normalSegment.EndTime, Share.GetRecordStatusBrush(1)));

                    // Event markers are only added while an active search is running. Without one,
                    // the slider shows bars only.
                    if (_IsActiveSearch && normalSegment.ConMetaList != null)
                    {
                        foreach (EVENT_T_P2 ep in normalSegment.ConMetaList)
                        {
                            // Events of type 4 pass false as GetEventBrush's first argument while
                            // configureforTimeBar.IsFilterPanic is false. Every other event, and
                            // type 4 with the filter on, passes true.
                            if (ep.uiEventType == 4 && configureforTimeBar.IsFilterPanic == false)
                                childButtons.Add(new ChildButton(Share.ConvertToDateTime(ep.nStartTime), Share.GetEventBrush(false, ep.uiEventType, ep.uiExt)));
                            else
                                childButtons.Add(new ChildButton(Share.ConvertToDateTime(ep.nStartTime), Share.GetEventBrush(true, ep.uiEventType, ep.uiExt)));
                        }
                    }
                }
            }
            if (alarmSegmentList != null)
            {
                foreach (ALARM_SEGMENT alarmSegment in alarmSegmentList)
                {
                    // An alarm segment with a null ConAlarmList gets no bar and no markers at all.
                    if (alarmSegment.ConAlarmList != null)
                    {
                        childBars.Add(new ChildBar(alarmSegment.StartTime, alarmSegment.EndTime, Share.GetRecordStatusBrush(3)));

                        if (_IsActiveSearch)
                        {
                            foreach (EVENT_T_P2 ea in alarmSegment.ConAlarmList)
                            {
                                DateTime et = Share.ConvertToDateTime(ea.nStartTime);
                                childButtons.Add(new ChildButton(et, Share.GetEventBrush(true, ea.uiEventType, ea.uiExt)));
                            }

                            if (alarmSegment.ConMetaList != null)
                            {
                                foreach (EVENT_T_P2 eam in alarmSegment.ConMetaList)
                                {
                                    DateTime et = Share.ConvertToDateTime(eam.nStartTime);
                                    childButtons.Add(new ChildButton(et, Share.GetEventBrush(true, eam.uiEventType, eam.uiExt)));
                                }
                            }
                        }
                    }
                }

                // In active search, bars are also added for every segment in _AllAlarmSegmentList,
                // but only when this update's alarm list was not null. A segment present in both
                // lists gets two bars.
                if (_IsActiveSearch && _AllAlarmSegmentList != null)
                {
                    foreach (ALARM_SEGMENT alarmSegment in _AllAlarmSegmentList)
                        childBars.Add(new ChildBar(alarmSegment.StartTime, alarmSegment.EndTime, Share.GetRecordStatusBrush(3)));
                }
            }
            // Both collections are swapped in whole and then an explicit redraw is requested.
            PlayerSlider.ChildBars = childBars;
            PlayerSlider.ChildButtons = childButtons;
            PlayerSlider.RedrawChildBarsButtons();
        }
        #endregion

        #region TreeViewt 재생시간 변경 시 액티브 검색 알람 세그먼트 리스트 갱신
        /// <summary>
        /// Always marshals to tvEvent's dispatcher, even when isActiveSearch means tvEventFilter is
        /// the tree being filled.
        /// </summary>
        private void UpdateTreeViewMethod(Dictionary<bool, object> dicNormalAlarmSegmentList, bool isActiveSearch)
        {
            if (Thread.CurrentThread != tvEvent.Dispatcher.Thread)
            {
                AsyncUpdateTreeView asyncUpdatePlayerSlider = new AsyncUpdateTreeView(UpdateTreeView);
                tvEvent.Dispatcher.BeginInvoke(asyncUpdatePlayerSlider, DispatcherPriority.Normal, new object[] { dicNormalAlarmSegmentList, isActiveSearch });
            }
            else
                UpdateTreeView(dicNormalAlarmSegmentList, isActiveSearch);
        }

        /// <summary>
        /// Fills one of two trees. With isActiveSearch, events are grouped by alarm type under
        /// labels in tvEventFilter. Otherwise, normal and alarm segments are ordered by fragment
        /// and start time in tvEvent.
        /// </summary>
        private void UpdateTreeView(Dictionary<bool, object> dicNormalAlarmSegmentList, bool isActiveSearch)
        {
            if (dicNormalAlarmSegmentList == null) return;

            // A pending device removal drops exactly one update: the first call after
            // _IsRemovedDevice is set clears the flag and draws nothing.
            if (_IsRemovedDevice)
            {
                _IsRemovedDevice = false;
                return;
            }

            if (isActiveSearch)
                tvEventFilter.Tag = dicNormalAlarmSegmentList;
            else
                tvEvent.Tag = dicNormalAlarmSegmentList;

            List<NORMAL_SEGMENT> NormalSegmentList = dicNormalAlarmSegmentList.ContainsKey(true) ? dicNormalAlarmSegmentList[true] as List<NORMAL_SEGMENT> : null;
            List<ALARM_SEGMENT> alarmSegmentList = dicNormalAlarmSegmentList.ContainsKey(false) ? dicNormalAlarmSegmentList[false] as List<ALARM_SEGMENT> : null;

            // Maps fragment id, then start time, to the items for that slot. Both levels are
            // sorted, so tvEvent lists segments by ascending fragment and then by start time
            // within it.
            SortedDictionary<uint, SortedDictionary<DateTime, List<TreeViewItem>>> fragmentInfoDic = new SortedDictionary<uint, SortedDictionary<DateTime, List<TreeViewItem>>>();
            if (isActiveSearch)
            {
                // Groups event items by their resolved alarm type. This is a plain Dictionary, so
                // the group order in the tree is not sorted by type.
                Dictionary<AlarmEventType, List<TreeViewItemEx>> eventInfoDic = new Dictionary<AlarmEventType, List<TreeViewItemEx>>();

                if (NormalSegmentList != null)
                {
                    foreach (NORMAL_SEGMENT normalSegment in NormalSegmentList)
                    {
                        if (normalSegment.ConMetaList != null)
                        {
                            foreach (EVENT_T_P2 ep in normalSegment.ConMetaList)
                            {
                                DateTime startTime = Share.ConvertToDateTime(ep.nStartTime);
                                DateTime endTime = Share.ConvertToDateTime(ep.nEndTime);

                                // Each event item keeps its EVENT_T_P2 in Tag. The right-click and
                                // double-click handlers below read that Tag to get times and the
                                // fragment id.
                                TreeViewItemEx eventItem = new TreeViewItemEx();
                                eventItem.ReduceIndentNoChild = true;
                                eventItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                                eventItem.Tag = ep;
                                eventItem.Foreground = Share.GetEventBrush(false, ep.uiEventType, ep.uiExt);
                                eventItem.Header = Share.GetSegmentItemTextEx(startTime, endTime, ep.uiEventType, ep.uiExt, ep.szEventMsg);
                                eventItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseRightButtonDown);
                                eventItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);

                                // Enum.Parse on a numeric string gives that value even when it is
                                // not a named member, so unknown event types still form their own
                                // group.
                                AlarmEventType eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), ep.uiEventType.ToString());
                                if (eventType == AlarmEventType.ALARM_IN || eventType == AlarmEventType.META_INPUT)
                                {
                                    // An ALARM_IN or META_INPUT type is regrouped by its
                                    // extension value shifted by 20, so an extension of 3 groups
                                    // under type 23. A shifted value of 28 is skipped and never
                                    // reaches the tree. Enum.Parse throws on text that is not a
                                    // number or a member name.
                                    uint type = ep.uiExt + 20;
                                    if (type == 28) continue;
                                    eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), type.ToString());
                                }

                                if (eventInfoDic.ContainsKey(eventType))
                                    eventInfoDic[eventType].Add(eventItem);
                                else
                                {
                                    List<TreeViewItemEx> eventItemList = new List<TreeViewItemEx>();
                                    eventItemList.Add(eventItem);
                                    eventInfoDic.Add(eventType, eventItemList);
                                }
                            }
                        }
                    }
                }

                if (alarmSegmentList != null)
                {
                    foreach (ALARM_SEGMENT alarmSegment in alarmSegmentList)
                    {
                        if (alarmSegment.ConAlarmList != null)
                        {
                            foreach (EVENT_T_P2 ea in alarmSegment.ConAlarmList)
                            {
                                DateTime startTime = Share.ConvertToDateTime(ea.nStartTime);
                                DateTime endTime = Share.ConvertToDateTime(ea.nEndTime);

                                TreeViewItemEx eventItem = new TreeViewItemEx();
                                eventItem.ReduceIndentNoChild = true;
                                eventItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                                eventItem.Tag = ea;
                                eventItem.Foreground = Share.GetEventBrush(true, ea.uiEventType,ea.uiExt);
                                eventItem.Header = Share.GetSegmentItemTextEx(startTime, endTime, ea.uiEventType, ea.uiExt, ea.szEventMsg);
                                eventItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseRightButtonDown);
                                eventItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);

                                // Alarm events take the same regrouping as the normal-segment
                                // events above: ALARM_IN and META_INPUT move to the extension plus
                                // 20, and a shifted value of 28 is skipped.
                                AlarmEventType eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), ea.uiEventType.ToString());
                                if (eventType == AlarmEventType.ALARM_IN || eventType == AlarmEventType.META_INPUT)
                                {
                                    uint type = ea.uiExt + 20; //타입값 회피
                                    if (type == 28) continue;
                                    eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), type.ToString());
                                }
                                if (eventInfoDic.ContainsKey(eventType))
                                    eventInfoDic[eventType].Add(eventItem);
                                else
                                {
                                    List<TreeViewItemEx> eventItemList = new List<TreeViewItemEx>();
                                    eventItemList.Add(eventItem);
                                    eventInfoDic.Add(eventType, eventItemList);
                                }
                            }

                            if (alarmSegment.ConMetaList != null)
                            {
                                foreach (EVENT_T_P2 eam in alarmSegment.ConMetaList)
                                {
                                    DateTime startTime = Share.ConvertToDateTime(eam.nStartTime);
                                    DateTime endTime = Share.ConvertToDateTime(eam.nEndTime);

                                    TreeViewItemEx eventItem = new TreeViewItemEx();
                                    eventItem.ReduceIndentNoChild = true;
                                    eventItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                                    eventItem.Tag = eam;
                                    // Metadata events inside an alarm segment pass false to
                                    // GetEventBrush, whereas the segment's alarm events above pass
                                    // true.
                                    eventItem.Foreground = Share.GetEventBrush(false, eam.uiEventType, eam.uiExt);
                                    eventItem.Header = Share.GetSegmentItemTextEx(startTime, endTime, eam.uiEventType, eam.uiExt, eam.szEventMsg);
                                    eventItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseRightButtonDown);
                                    eventItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);

                                    AlarmEventType eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), eam.uiEventType.ToString());
                                    if (eventType == AlarmEventType.ALARM_IN || eventType == AlarmEventType.META_INPUT)
                                    {
                                        uint type = eam.uiExt + 20; //타입값 회피
                                        if (type == 28) continue;
                                        eventType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), type.ToString());
                                    }

                                    if (eventInfoDic.ContainsKey(eventType))
                                        eventInfoDic[eventType].Add(eventItem);
                                    else
                                    {
                                        List<TreeViewItemEx> eventItemList = new List<TreeViewItemEx>();
                                        eventItemList.Add(eventItem);
                                        eventInfoDic.Add(eventType, eventItemList);
                                    }
                                }
                            }
                        }
                    }
                }

                // Nothing is cleared from tvEventFilter in this branch. An empty result adds a red
                // "No Results" line to what is already there and stops.
                if (eventInfoDic.Count == 0)
                {
                    TextBlock eventNullText = new TextBlock();
                    eventNullText.Text = "No Results";
                    eventNullText.Foreground = Brushes.Red;
                    tvEventFilter.Items.Add(eventNullText);
                    return;
                }

                //조회결과에 대한 정보 출력
                foreach (List<TreeViewItemEx> eventInfoList in eventInfoDic.Values)
                {
                    // Each group label takes its text and colour from the group's first item. The
                    // cast holds because every item placed in eventInfoDic has an EVENT_T_P2 Tag.
                    EVENT_T_P2 et = (EVENT_T_P2)eventInfoList[0].Tag;
                    TreeViewItemEx eventLabel = new TreeViewItemEx();
                    eventLabel.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    eventLabel.Header = Share.GetAlarmEventItemText(et.uiEventType, et.uiExt);
                    eventLabel.Foreground = eventInfoList[0].Foreground;
                    // Labels get only the left-click handler, which toggles their expansion. A
                    // right click or double click on a label does nothing here.
                    eventLabel.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseLeftButtonDown);

                    foreach (TreeViewItemEx eventInfo in eventInfoList)
                        eventLabel.Items.Add(eventInfo);

                    tvEventFilter.Items.Add(eventLabel);
                }
            }
            else
            {
                //TreeViewItem 정상수행부분
                if (NormalSegmentList != null)
                {
                    foreach (NORMAL_SEGMENT normalSegment in NormalSegmentList)
                    {
                        // Normal segments become top-level tvEvent items carrying the
                        // NORMAL_SEGMENT in Tag, with handlers for expand, context menu and
                        // replay.
                        Brush foreColor = Share.GetRecordStatusBrush(1);
                        TreeViewItem normalItem = new TreeViewItem();
                        normalItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        normalItem.Tag = normalSegment;
                        normalItem.Foreground = foreColor;
                        normalItem.Header = Share.GetSegmentItemText(normalSegment.StartTime, normalSegment.EndTime);
                        normalItem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseLeftButtonDown);
                        normalItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseRightButtonDown);
                        normalItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);

                        List<TreeViewItem> normalItemList = new List<TreeViewItem>();
                        normalItemList.Add(normalItem);

                        // A second normal segment with the same fragment id and start time is
                        // dropped, so the first one listed wins.
                        if (fragmentInfoDic.ContainsKey(normalSegment.uiFragID))
                        {
                            if (!fragmentInfoDic[normalSegment.uiFragID].ContainsKey(normalSegment.StartTime))
                                fragmentInfoDic[normalSegment.uiFragID].Add(normalSegment.StartTime, normalItemList);
                        }
                        else
                        {
                            SortedDictionary<DateTime, List<TreeViewItem>> timeList = new SortedDictionary<DateTime, List<TreeViewItem>>();
                            fragmentInfoDic.Add(normalSegment.uiFragID, timeList);
                            timeList.Add(normalSegment.StartTime, normalItemList);
                        }
                    }
                }

                //TreeViewItem Alarm아이템 부분
                if (alarmSegmentList != null)
                {
                    foreach (ALARM_SEGMENT alarmSegment in alarmSegmentList)
                    {
                        // Alarm segments use brush 3 and keep the ALARM_SEGMENT in Tag, so the
                        // right-click handler can tell them from normal segments.
                        Brush foreColor = Share.GetRecordStatusBrush(3);
                        TreeViewItem alarmItem = new TreeViewItem();
                        alarmItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        alarmItem.Tag = alarmSegment;
                        alarmItem.Foreground = foreColor;
                        alarmItem.Header = Share.GetSegmentItemText(alarmSegment.StartTime, alarmSegment.EndTime);
                        alarmItem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseLeftButtonDown);
                        alarmItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(EventTreeViewItem_PreviewMouseRightButtonDown);
                        alarmItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);

                        List<TreeViewItem> alarmItemList = new List<TreeViewItem>();
                        alarmItemList.Add(alarmItem);

                        if (fragmentInfoDic.ContainsKey(alarmSegment.uiFragID))
                        {
                            // Inserting at index 0 puts the alarm item ahead of a normal item with
                            // the same fragment and start time. For two segments both starting at
                            // 10:00 in fragment 2, the alarm row shows first.
                            if (fragmentInfoDic[alarmSegment.uiFragID].ContainsKey(alarmSegment.StartTime))//Normal Segment가 나중에 인덱스에 추가된것을 방어
                                fragmentInfoDic[alarmSegment.uiFragID][alarmSegment.StartTime].Insert(0, alarmItem);
                            else
                                fragmentInfoDic[alarmSegment.uiFragID].Add(alarmSegment.StartTime, alarmItemList);
                        }
                        else
                        {
                            SortedDictionary<DateTime, List<TreeViewItem>> timeList = new SortedDictionary<DateTime, List<TreeViewItem>>();
                            fragmentInfoDic.Add(alarmSegment.uiFragID, timeList);

                            timeList.Add(alarmSegment.StartTime, alarmItemList);
                        }

                        // Alarm events become child rows of their alarm segment. They get only the
                        // double-click handler, so a right click on them gives no save menu.
                        if (alarmSegment.ConAlarmList != null)
                        {
                            foreach (EVENT_T_P2 ea in alarmSegment.ConAlarmList)
                            {
                                DateTime startTime = Share.ConvertToDateTime(ea.nStartTime);

                                TreeViewItemEx eventItem = new TreeViewItemEx();
                                eventItem.ReduceIndentNoChild = true;
                                eventItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                                eventItem.Tag = ea;
                                eventItem.Foreground = Share.GetEventBrush(true, ea.uiEventType, ea.uiExt);
                                eventItem.Header = Share.GetEventItemText(ea.uiEventType, ea.uiExt, startTime);

                                alarmItem.Items.Add(eventItem);
                                eventItem.PreviewMouseDoubleClick += new MouseButtonEventHandler(EventTreeViewItem_PrewiousMouseDoubleClick);
                            }
                        }
                    }
                }

                // The multiple-days search flag is cleared once its result has been turned into
                // tree items.
                if (_IsSearchMultipleDays)
                    _IsSearchMultipleDays = false;

                // tvEvent is cleared here, right before refilling, so the old rows stay visible
                // while the new ones are being built.
                tvEvent.Items.Clear();
                foreach (uint uiFragID in fragmentInfoDic.Keys)
                {
                    foreach (List<TreeViewItem> timeItem in fragmentInfoDic[uiFragID].Values)
                    {
                        foreach (TreeViewItem segmentItem in timeItem)
                            tvEvent.Items.Add(segmentItem);
                    }
                }
            }
        }
        #endregion

        #region TreeViewEx
        /// <summary>
        /// Marking the event handled stops the tree's own click handling. A preview event tunnels
        /// through ancestors, so the check of sender against Source makes only the clicked item
        /// toggle. The click-count check keeps the first click of a double click from toggling.
        /// </summary>
        private void EventTreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            TreeViewItem item = e.Source as TreeViewItem;
            if (item == null)
                return;

            if (sender == e.Source && item.Items.Count > 0 && e.ClickCount <= 1)
                item.IsExpanded = !item.IsExpanded;

            // Items with fewer than 1000 children return here. Larger ones trigger
            // MemoryMaxWorkingSet, but only when they sit in tvEventFilter.
            if (item.Items.Count < 1000)
                return;

            TreeView tv = GetParentTreeView(item);
            if (tv.Name == tvEventFilter.Name)
                MemoryMaxWorkingSet();
        }

        /// <summary>
        /// Briefly selects the clicked item so it can be read back through the tree's SelectedItem,
        /// then deselects it. A context menu is then built from the item's Tag.
        /// </summary>
        private void EventTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TreeViewItem item = e.Source as TreeViewItem;
            TreeView tv = GetParentTreeView(item);

            item.IsSelected = true;
            TreeViewItem parentItem = tv.SelectedItem as TreeViewItem;
            if (parentItem == null)
                return;

            item.IsSelected = false;
            uint uiFragID = 0;

            if (parentItem.Tag is EVENT_T_P2)
            {
                EVENT_T_P2 eventSegment = (EVENT_T_P2)parentItem.Tag;
                // For a single event, the save range is 300 seconds either side of its start. An
                // event starting at 12:00:00 saves 11:55:00 to 12:05:00.
                _SaveVideoST = Share.ConvertToDateTime(eventSegment.nStartTime).AddSeconds(-300);
                _SaveVideoET = Share.ConvertToDateTime(eventSegment.nStartTime).AddSeconds(300);
                uiFragID = eventSegment.uiFragID;
            }
            else if (parentItem.Tag is NORMAL_SEGMENT)
            {
                NORMAL_SEGMENT normalSegment = (NORMAL_SEGMENT)parentItem.Tag;
                _SaveVideoST = normalSegment.StartTime;
                _SaveVideoET = normalSegment.EndTime;
                uiFragID = normalSegment.uiFragID;
            }
            else if (parentItem.Tag is ALARM_SEGMENT)
            {
                ALARM_SEGMENT alarmSegment = (ALARM_SEGMENT)parentItem.Tag;
                _SaveVideoST = alarmSegment.StartTime;
                _SaveVideoET = alarmSegment.EndTime;
                uiFragID = alarmSegment.uiFragID;
            }

            // A Tag of any other type leaves _SaveVideoST and _SaveVideoET at their earlier
            // values, and the menu carries fragment id 0.
            parentItem.ContextMenu = CreateSaveVideoContextMenu(uiFragID);
        }

        /// <summary>
        /// Climbs the Parent chain through nested TreeViewItems until it reaches the TreeView that
        /// holds the item.
        /// </summary>
        private TreeView GetParentTreeView(TreeViewItem item)
        {
            bool isFindParentTreeView = false;
            TreeView tv = null;
            while (!isFindParentTreeView)
            {
                if (item.Parent is TreeView)
                {
                    tv = item.Parent as TreeView;
                    isFindParentTreeView = true;
                }
                else if (item.Parent is TreeViewItem)
                {
                    item = item.Parent as TreeViewItem;
                }
            }
            return tv;
        }

        /// <summary>
        /// The menu holds a ListBox with two entries. Selecting SAVE VIDEO raises
        /// btnSaveVideo_Click and carries the fragment id in its Tag. CANCEL has no handler
        /// attached.
        /// </summary>
        private ContextMenu CreateSaveVideoContextMenu(uint uiFragID)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Width = 120;
            contextMenu.BorderThickness = new Thickness(1);

            ListBox contextMenuList = new ListBox();
            contextMenuList.Margin = new Thickness(-22, -2, -18, -2);
            contextMenuList.BorderThickness = new Thickness(1);
            contextMenu.Items.Add(contextMenuList);

            ListBoxItem contextMenuItem = new ListBoxItem();
            contextMenuItem.Content = "SAVE VIDEO";
            contextMenuItem.HorizontalContentAlignment = HorizontalAlignment.Center;
            contextMenuItem.Tag = uiFragID;
            contextMenuList.Items.Add(contextMenuItem);
            contextMenuItem.Selected += new RoutedEventHandler(btnSaveVideo_Click);

            contextMenuItem = new ListBoxItem();
            contextMenuItem.Content = "CANCEL";
            contextMenuItem.HorizontalContentAlignment = HorizontalAlignment.Center;
            contextMenuList.Items.Add(contextMenuItem);

            return contextMenu;
        }

        /// <summary>
        /// Starts replay of the double-clicked item after a short delay. It is ignored when the
        /// item has no Tag or while player windows are still loading.
        /// </summary>
        private void EventTreeViewItem_PrewiousMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TreeViewItem selectedItem = sender as TreeViewItem;

            if (selectedItem == null || selectedItem.Tag == null || _IsDeviceLoadingAllPlayerWindows)
                return;

            Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
            if (device == null) return;

            // Only tvEvent items pause the video-time status callback and stay selected, which
            // keeps a running playback time from moving the selection.
            if (GetParentTreeView(selectedItem).Equals(tvEvent))
            {
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
                selectedItem.IsSelected = true;
            }

            // Stopping and restarting the timer means a double click within 300 ms of another
            // replaces it, so only the last one starts playback.
            if (_ChangeEventTimer.IsEnabled)
                _ChangeEventTimer.Stop();

            _ChangeEventTimer.Tag = sender;
            _ChangeEventTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            // The handler is removed before it is added so repeated double clicks never stack
            // several PlaybackEventItem calls on one tick. The clicked item goes in the timer's
            // Tag for that handler to read.
            _ChangeEventTimer.Tick -= new System.EventHandler(PlaybackEventItem);
            _ChangeEventTimer.Tick += new System.EventHandler(PlaybackEventItem);
            _ChangeEventTimer.Start();
        }
        #endregion
    }
}
