/*
 * Handles the player toolbar of the main window: playback speed and direction buttons, audio
 * muting, the info, graph and GPS child windows, the view-layout popup with full-screen mode,
 * setup, help and the download manager. The speed buttons keep the current speed as text in
 * PlayerSpeedIndicator and turn that text into the next Speed through GetNextSpeedByPreviousText
 * and GetSpeedText. They then send a command through SDKShell for the device selected in the play
 * view. Each speed button clears the IsSpecial flag on the others and sets its own, so a repeated
 * click on the same button steps the speed, while a click on another button restarts from that
 * button's default. Speed clicks then run btnMute_Click, which enables the mute button only at
 * forward 1X playback and mutes and disables it at other speeds. Child windows disable their
 * toolbar button while open, bind metadata when they load and release it when they close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Windows.Controls;

using UiToolkit.Windows;
using UiToolkit.Controls;

using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using Ui.Controls;
using Ui.Windows;

using Ui.Properties;

namespace Ui
{
    public partial class MainWindow : GlassWindow
    {
        #region ToolBar

        #region Playback Control

        /// <summary>
        /// In frame mode this steps one frame back. In fast-reverse mode it plays backward,
        /// starting at 2X and doubling on each repeated click (2X, then 4X, then 8X) up to 32X.
        /// </summary>
        private void btnDecreSpeed_Click(object sender, RoutedEventArgs e)
        {
            if (btnDecreSpeed.Type == PlayerButtonType.FrameBackward)
            {
                Device d = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                if (d == null) return;

                ResetPlayerSliderChangeRangeEnabledMethod(true, false);
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.PREVIOUS_FRAME, Speed.SPEED_0X);
            }
            else if (btnDecreSpeed.Type == PlayerButtonType.FastReverse)
            {
                // Both play buttons go back to their play look, since fast reverse replaces normal
                // play or pause.
                btnReversePlay.Type = PlayerButtonType.PlayBackward;
                btnForwardPlay.Type = PlayerButtonType.PlayForward;
                btnReversePlay.ToolTip = "REVERSE PLAY";
                btnForwardPlay.ToolTip = "FORWARD PLAY";

                Speed sp = Speed.SPEED_2X;
                // The speed only steps up when reverse was already running and this button made
                // the last change; otherwise it starts again at 2X. Switching over from forward
                // also flips the indicator to reverse.
                if (PlayerSpeedIndicator.Direction == SpeedDirection.Reverse)
                {
                    if (btnDecreSpeed.IsSpecial)
                        sp = GetNextSpeedByPreviousText(PlayerSpeedIndicator.SpeedText);
                }
                else
                {
                    PlayerSpeedIndicator.Direction = SpeedDirection.Reverse;
                }
                // The indicator is updated before the device lookup, so it changes even when no
                // device is selected.
                PlayerSpeedIndicator.SpeedText = GetSpeedText(sp);

                Device d = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                // Returning here skips the button-flag reset and the audio handling at the end of
                // the method.
                if (d == null) return;

                ResetPlayerSliderChangeRangeByDirection();
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.REVERSE_PLAY, sp);
            }
            // Clears the flag on the other speed buttons and marks this one, so the next click on
            // it continues from the shown speed.
            SpecialPlayerButtons(false, false, false);
            btnDecreSpeed.IsSpecial = true;
            // Passes this speed button as sender, so btnMute_Click takes its speed-driven path
            // rather than the manual toggle.
            btnMute_Click(sender, e);
        }

        /// <summary>
        /// Forward counterpart of btnDecreSpeed_Click. In frame mode it steps one frame ahead;
        /// otherwise it plays fast forward from 2X, doubling on each repeated click up to 32X.
        /// </summary>
        private void btnIncreSpeed_Click(object sender, RoutedEventArgs e)
        {
            if (btnIncreSpeed.Type == PlayerButtonType.FrameForward)
            {
                Device d = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                if (d == null) return;

                ResetPlayerSliderChangeRangeByDirection();
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.NEXT_FRAME, Speed.SPEED_0X);
            }
            else if (btnIncreSpeed.Type == PlayerButtonType.FastForward)
            {
                bool isFirstPlayback = false;

                btnReversePlay.Type = PlayerButtonType.PlayBackward;
                btnForwardPlay.Type = PlayerButtonType.PlayForward;
                btnReversePlay.ToolTip = "REVERSE PLAY";
                btnForwardPlay.ToolTip = "FORWARD PLAY";

                Speed sp = Speed.SPEED_2X;
                if (PlayerSpeedIndicator.Direction == SpeedDirection.Forward)
                {
                    if (btnIncreSpeed.IsSpecial)
                        sp = GetNextSpeedByPreviousText(PlayerSpeedIndicator.SpeedText);
                }
                else
                {
                    // The direction was reverse or none, so this click switches into forward
                    // playback.
                    isFirstPlayback = true;
                    PlayerSpeedIndicator.Direction = SpeedDirection.Forward;
                }
                PlayerSpeedIndicator.SpeedText = GetSpeedText(sp);

                Device d = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                if (d == null) return;

                ResetPlayerSliderChangeRangeByDirection();
                // On a switch into forward, a 1X forward command goes out before the command at
                // the chosen speed.
                if (isFirstPlayback)
                    SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, sp);
            }
            SpecialPlayerButtons(false, false, false);
            btnIncreSpeed.IsSpecial = true;
            btnMute_Click(sender, e);
        }

        /// <summary>
        /// Clicks cycle through slow speeds. The first click plays at 3/4X, and each repeated click
        /// moves down: 3/4X, 1/2X, 1/4X, 1/8X, then 1X, then back to 3/4X. A sender that is not a
        /// Button is a boxed Speed from speed-key control and is used as given.
        /// </summary>
        private void btnSlowPlay_Click(object sender, RoutedEventArgs e)
        {
            Speed sp;

            if (sender is Button)
            {
                // From the text "1/8X" this yields SPEED_1_16X, which is replaced by 1X. From "1X"
                // it yields 2X, which fails the test, so the cycle restarts at 3/4X.
                Speed preSp = GetNextSpeedByPreviousText(PlayerSpeedIndicator.SpeedText);
                if (btnSlowPlay.IsSpecial && preSp != Speed.SPEED_2X)
                    sp = (preSp == Speed.SPEED_1_16X) ? Speed.SPEED_1X : preSp;
                else
                    sp = Speed.SPEED_3_4X;
            }
            else
            {
                // Mode 0 ignores speed keys entirely.
                if (_RS_SlowPlayMode == 0)                                       // speed key control
                    return;
                sp = (Speed)sender;
            }
            SpecialPlayerButtons(false, false, false);
            btnSlowPlay.IsSpecial = true;
            // Speeds that come from keys update the indicator text only while resource saving is
            // not off.
            if (sender is Button || _RS_ResourceSaveMode != ResourceSaveType.RESOURCE_SAVE_OFF)
                PlayerSpeedIndicator.SpeedText = GetSpeedText(sp);

            Device d = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
            if (d == null) return;

            // None counts as forward, so slow play from a stopped state plays forward.
            if (PlayerSpeedIndicator.Direction == SpeedDirection.Forward
                || PlayerSpeedIndicator.Direction == SpeedDirection.None)
            {
                // In forward play the play button shows Pause, and both speed buttons switch to
                // their fast modes.
                PlayerSpeedIndicator.Direction = SpeedDirection.Forward;
                btnDecreSpeed.Type = PlayerButtonType.FastReverse;
                btnReversePlay.Type = PlayerButtonType.PlayBackward;
                btnForwardPlay.Type = PlayerButtonType.Pause;
                btnIncreSpeed.Type = PlayerButtonType.FastForward;

                btnForwardPlay.ToolTip = "PAUSE";
                btnReversePlay.ToolTip = "REVERSE PLAY";
                btnIncreSpeed.ToolTip = "INCREASE FORWARD SPEED";
                btnDecreSpeed.ToolTip = "INCREASE BACKWARD SPEED";

                ResetPlayerSliderChangeRangeByDirection();
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, sp);
            }
            else
            {
                // Reverse keeps the current button layout and only sends the slower reverse speed.
                ResetPlayerSliderChangeRangeByDirection();
                SDKShell.ViewInfoControl(d, ViewType.PLAY_VIEW, ViewInfoType.REVERSE_PLAY, sp);
            }

            // Only clicks run the audio rule; speed changes from keys leave the audio as it is.
            if (sender is Button) btnMute_Click(sender, e);
        }

        /// <summary>
        /// Serves both direct clicks on the mute button, whose Type is Volume or Mute, and calls
        /// from the speed buttons. The sender's Type, read as a PlayerButton, picks the path.
        /// </summary>
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // The enabling path covers a click on the mute button itself and forward playback at
            // exactly 1X, which shows as a Pause play button with "1X" text.
            if ((sender as PlayerButton).Type == PlayerButtonType.Volume
                || (sender as PlayerButton).Type == PlayerButtonType.Mute
                || (btnForwardPlay.Type == PlayerButtonType.Pause
                && PlayerSpeedIndicator.SpeedText == GetSpeedText(Speed.SPEED_1X)))
            {
                btnMute.IsEnabled = true;
                // A mute the user set by hand stays as it is when a speed button lands on 1X; in
                // that case only the mute button itself toggles it.
                if (btnMute.IsSpecial
                    && (sender as PlayerButton).Type != PlayerButtonType.Volume
                    && (sender as PlayerButton).Type != PlayerButtonType.Mute)
                    return;
                // A speed warning forces the toggle below to unmute: the flag is set to true, the
                // control call then sends false, and the flag flips to false.
                if (PlayerSpeedIndicator.IsWarning) _IsAudioMute = true;
                SDKShell.MuteAudioControl(!_IsAudioMute);
                _IsAudioMute = !_IsAudioMute;
                btnMute.IsSpecial = true;
            }
            else
            {
                // At any other speed, audio is muted if it was on, the manual flag is cleared and
                // the button is disabled. An already disabled button means this was done before.
                if (!btnMute.IsEnabled) return;
                if (!_IsAudioMute)
                {
                    SDKShell.MuteAudioControl(true);
                    _IsAudioMute = true;
                    btnMute.IsSpecial = false;
                }
                btnMute.IsEnabled = false;
            }

            MuteButtonStyleChanged(_IsAudioMute);
            // The warning is cleared only on unmute; a muted result calls MemoryMaxWorkingSet
            // instead.
            if (!_IsAudioMute) PlayerSpeedIndicator.IsWarning = false;
            else MemoryMaxWorkingSet();
        }

        private void MuteButtonStyleChanged(bool isMute)
        {
            if (isMute)
            {
                btnMute.Type = PlayerButtonType.Mute;
            }
            else
            {
                btnMute.Type = PlayerButtonType.Volume;
            }
        }

        /// <summary>
        /// Queues SetAudioStatus on the mute button's dispatcher so that it runs on the UI thread;
        /// BeginInvoke returns before it runs.
        /// </summary>
        private void SetAudioStatusMethod()
        {
            AsyncSetAudioStatus d = SetAudioStatus;
            btnMute.Dispatcher.BeginInvoke(d);
        }
        private void SetAudioStatus()
        {
            // Restores sound only after the speed-driven mute, which shows as a muted state with a
            // disabled button, and never overrides a manual mute.
            if (btnMute.IsSpecial) return;
            if (_IsAudioMute && !btnMute.IsEnabled)
            {
                _IsAudioMute = false;
                SDKShell.MuteAudioControl(false);
                MuteButtonStyleChanged(false);
            }
        }

        /// <summary>
        /// Uses the same queuing as SetAudioStatusMethod, passing isMute through to
        /// ResetAudioStatus.
        /// </summary>
        private void ResetAudioStatusMethod(bool isMute)
        {
            AsyncResetAudioStatus d = ResetAudioStatus;
            btnMute.Dispatcher.BeginInvoke(d, isMute);
        }
        private void ResetAudioStatus(bool isMute)
        {
            // Unlike the toolbar path, this sets the device and the button to the given state
            // without checking the manual flag.
            if (!isMute) PlayerSpeedIndicator.IsWarning = false;
            SDKShell.MuteAudioControl(isMute);
            MuteButtonStyleChanged(isMute);
        }
        #endregion 
        #region Other

        /// <summary>
        /// Maps the shown speed text to the next speed in the same step direction. Fractions go one
        /// step slower ("1/2X" gives 1/4X, "1/8X" gives 1/16X), "3/4X" gives 1/2X, "1X" gives 2X,
        /// whole speeds double ("2X" gives 4X), and 32X stays at 32X. Unknown text, including null,
        /// gives 1X.
        /// </summary>
        private static Speed GetNextSpeedByPreviousText(string preSpeedText)
        {
            switch (preSpeedText)
            {
                case "1/8X":
                    return Speed.SPEED_1_16X;
                case "1/4X":
                    return Speed.SPEED_1_8X;
                case "1/2X":
                    return Speed.SPEED_1_4X;
                case "3/4X":
                    return Speed.SPEED_1_2X;
                case "1X":
                    return Speed.SPEED_2X;
                case "2X":
                    return Speed.SPEED_4X;
                case "4X":
                    return Speed.SPEED_8X;
                case "8X":
                    return Speed.SPEED_16X;
                case "16X":
                    return Speed.SPEED_32X;
                case "32X":
                    return Speed.SPEED_32X;
                default:
                    return Speed.SPEED_1X;
            }
        }
        /// <summary>
        /// Turns a Speed into the indicator text that GetNextSpeedByPreviousText reads back. Speeds
        /// without a case, among them SPEED_1_16X and SPEED_0X, show as "1X".
        /// </summary>
        private static string GetSpeedText(Speed speed)
        {
            switch (speed)
            {
                case Speed.SPEED_1_8X:
                    return "1/8X";
                case Speed.SPEED_1_4X:
                    return "1/4X";
                case Speed.SPEED_1_2X:
                    return "1/2X";
                case Speed.SPEED_3_4X:
                    return "3/4X";
                case Speed.SPEED_1X:
                    return "1X";
                case Speed.SPEED_2X:
                    return "2X";
                case Speed.SPEED_4X:
                    return "4X";
                case Speed.SPEED_8X:
                    return "8X";
                case Speed.SPEED_16X:
                    return "16X";
                case Speed.SPEED_32X:
                    return "32X";
                default:
                    return "1X";
            }
        }
        #endregion
        #region Player Function

        /// <summary>
        /// Opens one info child window, in layout type 1, for the device in the highlighted window.
        /// The Info button stays disabled until that child closes.
        /// </summary>
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            ResetVloWindow();
            RemoveDefaultWindow();

            GetViewTypeMethod();
            Device d = GetDeviceByHighlightedWindowMethod();
            if (d == null) return;

            MdiChild w = new MdiChild();
            w.Tag = d;

            ResetContainerLayoutType(1);
            
            PlayerContainer.Children.Add(w);
            w.MainTitle = "INFO";
            // The Loaded handler builds the metadata bindings; the Closed handler re-enables the
            // button and clears those bindings.
            w.Loaded += MdiChildInfo_Loaded;
            w.Closed += MdiChildInfo_Closed;

            InfoControl infoControl = new InfoControl();
            infoControl.DeviceKey = d.Key;
            w.Content = infoControl;

            btnInfo.IsEnabled = false;
        }

        private void MdiChildInfo_Loaded(object sender, RoutedEventArgs e)
        {
            MdiChild w = sender as MdiChild;
            // Only children whose content is an InfoControl get bindings.
            if (w == null || !(w.Content is InfoControl)) return;

            InfoControl c = w.Content as InfoControl;
            MetadataParse p = SDKShell.GetMetadataParseForOtherWindow();

            MetadataBinding.CreateMainTitleBinding(w, p, "INFO");
            MetadataBinding.CreateInfoControlBinding(c, p);
        }
        private void MdiChildInfo_Closed(object sender, RoutedEventArgs e)
        {
            // The button is re-enabled before the content check, so it comes back even when the
            // content is not an InfoControl.
            btnInfo.IsEnabled = true;

            MdiChild w = sender as MdiChild;
            if (w == null || !(w.Content is InfoControl)) return;

            MetadataBinding.ClearMainTitleBinding(w);
            MetadataBinding.ClearInfoControlBinding((w.Content as InfoControl));
        }

        /// <summary>
        /// Shows the graph settings dialog modally. Only when the user applies it is the drawing
        /// reset and the chart windows rebuilt for the highlighted device and view type.
        /// </summary>
        private void btnGraph_Click(object sender, RoutedEventArgs e)
        {
            ResetVloWindow();

            ViewType vt = GetViewTypeMethod();
            Device d = GetDeviceByHighlightedWindowMethod();
            if (d == null) return;

            GraphConfigWindow win = new GraphConfigWindow();
            win.Owner = this;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialog();
            if (win.IsApply)
            {
                SDKShell.ResetDrawingGraph(true);
                ResetContainerChartWindows(d, vt);
            }
        }
        /// <summary>
        /// Opens the GPS child window for the selected device at the date of the slider's current
        /// time. With no slider time it uses the calendar's selected date, or else the event time,
        /// and also writes that date back as the calendar selection.
        /// </summary>
        private void btnGPS_Click(object sender, RoutedEventArgs e)
        {
            ResetVloWindow();
            RemoveDefaultWindow();

            ViewType vt = GetViewTypeMethod();
            Device d = GetDeviceBySelectedListBoxItemMethod(vt);
            if (d == null) return;

            if (PlayerSlider.NowTime != null) 
                d.PlayBackTime = Share.ConvertToTimeStamp(PlayerSlider.NowTime.Value.Date);  
            else
            {
                DateTime dt = calendarPlay.SelectedDate == null ? GetEventTime().Value : calendarPlay.SelectedDate.Value;
                ResetPlaybackCalendarSelectedDatesMethod(dt, dt);
                d.PlayBackTime = Share.ConvertToTimeStamp(dt);
            }

            MdiChild w = new MdiChild();
            w.Tag = d;
            ResetContainerLayoutType(1);
            PlayerContainer.Children.Add(w);
            w.MainTitle = "GPS";
            w.Loaded += MdiChildGps_Loaded;
            w.Closed += MdiChildGPS_Closed;

            // The fragment id comes from the slider time and, together with the device and view
            // type, seeds the GPS control.
            uint fragId = GetFragIdMethod(PlayerSlider.NowTime);
            var control = new GpsControl(vt, d, fragId);
            // Marker clicks and path clicks both restart playback at the time the control reports.
            control.EventMarkerClickedEvent += new EventHandler(EventMarkerClicked);
            control.PathClickedEvent += new EventHandler(EventPathClicked);
            control.DeviceKey = d.Key;
            w.Content = control;
            // Keeping the control in _GpsControl lets ResetRouteOfGPS change its route later; the
            // Closed handler sets it back to null.
            _GpsControl = control;

            _GpsControl.CurrentSearchAllEventList = treeAllEventListToGPS;

            btnGPS.IsEnabled = false;
        }

        /// <summary>
        /// Switches the open GPS control to another day only when the day differs from its current
        /// one and the calendar has a day button carrying disk map data for it.
        /// </summary>
        private void ResetRouteOfGPS(DateTime dt)
        {
            if (_GpsControl == null) return;

            if (_GpsControl.CurrentGpsDateTime.Date != dt)
            {
                Microsoft.Windows.Controls.Primitives.CalendarDayButton button = calendarPlay.FindDayButtonFromDay(dt);
                if (button != null && button.Tag != null)
                {
                    // The button's Tag holds the DISKMAP_T_P2 whose uiFragID names the fragment
                    // for that day.
                    DISKMAP_T_P2 p2 = (DISKMAP_T_P2)button.Tag;

                    // The shared event list is emptied and handed back to the control before the
                    // fragment and date change.
                    treeAllEventListToGPS.Clear();
                    _GpsControl.CurrentSearchAllEventList = treeAllEventListToGPS;

                    _GpsControl.CurrentFragId = p2.uiFragID;
                    _GpsControl.CurrentGpsDateTime = dt;
                }
            }
        }
        
        /// <summary>
        /// Stops playback of the selected play-view device, then seeks to the GPS control's
        /// PlaybackTime within the slider's in and out range and plays from there.
        /// </summary>
        private void EventMarkerClicked(object sender, EventArgs e)
        {
            GpsControl gpsControl = sender as GpsControl;
            Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
            StopDevicePlayback(device, ViewType.PLAY_VIEW);
            PlaybackResetByChangePlayThumb(gpsControl.PlaybackTime, PlayerSlider.InTime, PlayerSlider.OutTime, PlayTimeMode.SEEK_AND_PLAY, true, true);
        }

        /// <summary>
        /// Does the same as EventMarkerClicked, for a click on the route path.
        /// </summary>
        private void EventPathClicked(object sender, EventArgs e)
        {
            GpsControl gpsControl = sender as GpsControl;
            Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
            StopDevicePlayback(device, ViewType.PLAY_VIEW);
            PlaybackResetByChangePlayThumb(gpsControl.PlaybackTime, PlayerSlider.InTime, PlayerSlider.OutTime, PlayTimeMode.SEEK_AND_PLAY, true, true);
        }

        private void MdiChildGps_Loaded(object sender, RoutedEventArgs e)
        {
            MdiChild w = sender as MdiChild;
            if (w == null || !(w.Content is GpsControl)) return;

            GpsControl c = w.Content as GpsControl;
            MetadataParse p = SDKShell.GetMetadataParseForOtherWindow();

            MetadataBinding.CreateMainTitleBinding(w, p, "GPS");
            MetadataBinding.CreateGpsControlBinding(c, p);
        }
        /// <summary>
        /// Clears _GpsControl and re-enables the GPS button before the content check, so both
        /// happen for every closed GPS child.
        /// </summary>
        private void MdiChildGPS_Closed(object sender, RoutedEventArgs e)
        {
            _GpsControl = null;
            btnGPS.IsEnabled = true;
            MdiChild w = sender as MdiChild;
            if (w == null || !(w.Content is GpsControl)) return;

            MetadataBinding.ClearMainTitleBinding(w);
            MetadataBinding.ClearGpsControlBinding((w.Content as GpsControl));
        }

        /// <summary>
        /// Toggles the view-layout window: a second click closes it.
        /// </summary>
        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            if (_VloWindow == null)
            {
                ViewLayoutWindow w = new ViewLayoutWindow();

                // Docked Window
                Binding b;
                // This binding is two-way, so a layout checked in the window changes the
                // container's layout type. The page numbers below flow only from the container to
                // the window.
                b = new Binding();
                b.Mode = BindingMode.TwoWay;
                b.Source = PlayerContainer;
                b.Path = new PropertyPath(MdiContainer.LayoutTypeProperty);
                w.SetBinding(ViewLayoutWindow.CheckedLayoutTypeProperty, b);

                b = new Binding();
                b.Mode = BindingMode.OneWay;
                b.Source = PlayerContainer;
                b.Path = new PropertyPath(MdiContainer.CurrentPageProperty);
                w.SetBinding(ViewLayoutWindow.CurrentPageProperty, b);

                b = new Binding();
                b.Mode = BindingMode.OneWay;
                b.Source = PlayerContainer;
                b.Path = new PropertyPath(MdiContainer.TotalPageProperty);
                w.SetBinding(ViewLayoutWindow.TotalPageProperty, b);

                // Custom Event
                w.LayoutTypeChanged += ViewLayout_LayoutTypeChanged;
                w.PrevPageClick += ViewLayout_PrevPageClick;
                w.NextPageClick += ViewLayout_NextPageClick;
                w.FullScreenClick += ViewLayout_FullScreenClick;

                w.Owner = this;
                // Places the window so that its lower-right corner meets the lower-right corner of
                // the player area. The position is then scaled by the DPI factors from
                // Share.GetSystemDpiSetting.
                Point p = PlayerWindowBorder.PointToScreen(new Point(PlayerWindowBorder.ActualWidth, PlayerContainer.ActualHeight));
                p.Offset(-w.Width, -w.Height);
                Point dpi = Share.GetSystemDpiSetting();
                w.Left = p.X * dpi.X;
                w.Top = p.Y * dpi.Y;
                w.Show();
                // _VloWindow holds the single open instance, and every handler that closes the
                // window also sets it back to null.
                _VloWindow = w;
            }
            else
            {
                _VloWindow.Close();
                _VloWindow = null;
            }
        }

        /// <summary>
        /// Choosing a layout asks the renderer to update, then closes the window.
        /// </summary>
        private void ViewLayout_LayoutTypeChanged(object sender, RoutedEventArgs e)
        {
            if (_VloWindow == null) return;
            SDKShell.UpdateRender(0);
            _VloWindow.Close();
            _VloWindow = null;
        }
        private void ViewLayout_PrevPageClick(object sender, RoutedEventArgs e)
        {
            PlayerContainer.MoveToPreviousPage();
            SDKShell.UpdateRender(10);
        }
        private void ViewLayout_NextPageClick(object sender, RoutedEventArgs e)
        {
            PlayerContainer.MoveToNextPage();
            SDKShell.UpdateRender(10);
        }
        private void ViewLayout_FullScreenClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when already in full screen or when the container has no children.
            if (IsFullScreen || PlayerContainer.Children.Count <= 0) return;

            // Removing the handler first keeps only one attached. Passing true makes it run even
            // for key presses a child already marked handled, so Escape always reaches it.
            RemoveHandler(KeyDownEvent, new KeyEventHandler(Window_KeyDown));
            AddHandler(KeyDownEvent, new KeyEventHandler(Window_KeyDown), true);
            ResetControlWhenFullScreen(true);

            _VloWindow.Close();
            _VloWindow = null;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape || !IsFullScreen) return;

            ResetControlWhenFullScreen(false);
        }

        private void ResetControlWhenFullScreen(bool isFullScreen)
        {
            if (isFullScreen)
            {
                // The navigation column's width is saved before it is set to 0, so leaving full
                // screen restores the width the user had.
                _GcNavgationWidth = gcNavgation.Width;

                BODY_OuterBorder.BorderThickness = NONE_THICKNESS;
                BODY_OuterBorder.Margin = NONE_THICKNESS;
                BODY_InnerBorder.BorderThickness = NONE_THICKNESS;
                BODY_InnerBorder.Margin = NONE_THICKNESS;

                spBottom.Visibility = Visibility.Collapsed;

                // MinWidth drops to 0 first; otherwise it would keep the column from shrinking to
                // 0.
                gcNavgation.MinWidth = 0;
                gcNavgation.Width = new GridLength(0);
                dpPlayerNavgation.Visibility = Visibility.Collapsed;
                gridSplitter.Visibility = Visibility.Collapsed;

                IsFullScreen = true;
                SDKShell.UpdateRender(10);
            }
            else
            {
                // Borders and margins are restored from the window's BodyOuter and BodyInner
                // properties.
                BODY_OuterBorder.BorderThickness = this.BodyOuterThickness;
                BODY_OuterBorder.Margin = this.BodyOuterMargin;
                BODY_InnerBorder.BorderThickness = this.BodyInnerThickness;
                BODY_InnerBorder.Margin = this.BodyInnerMargin;

                spBottom.Visibility = Visibility.Visible;

                gcNavgation.MinWidth = GRID_NAVGATION_MIN_WIDTH;
                gcNavgation.Width = _GcNavgationWidth;
                dpPlayerNavgation.Visibility = Visibility.Visible;
                gridSplitter.Visibility = Visibility.Visible;

                IsFullScreen = false;
            }
        }

        /// <summary>
        /// Closes the layout popup if it is open; the toolbar actions call this first so the popup
        /// does not stay over a new child or dialog.
        /// </summary>
        private void ResetVloWindow()
        {
            if (_VloWindow != null)
            {
                _VloWindow.Close();
                _VloWindow = null;
            }
        }

        #endregion
        #region Other Function

        /// <summary>
        /// After the setup dialog is saved, the resource-save settings are reread from XML, the
        /// parameters are reset and the mode is applied, in that order. A color change is applied
        /// at once.
        /// </summary>
        private void btnSetup_Click(object sender, RoutedEventArgs e)
        {
            ResetVloWindow();

            SwWindow win = new SwWindow();
            win.Owner = this;
            win.ShowDialog();
            if (win.IsSave)
            {
                XmlOperator.ReadResourceSaveConfigureFromXml();

                ResetResourceSaveParams();
                SetResourceSaveMode();
            }
            if (win.IsColorChanged)
            {
                UpdateColorImmediately();
            }
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Win32Exception from starting the program leads to a message box instead of an
                // unhandled error.
                System.Diagnostics.Process.Start("VALRADOR About.exe");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBoxEx.Show(string.Format("Can't find help program."));
            }
        }
        #endregion
        #region DownloadManager

        /// <summary>
        /// Only brings back a download manager window that already exists: it is made visible,
        /// restored if minimized and activated. With no window, the click does nothing.
        /// </summary>
        private void btnDownloadManager_Click(object sender, RoutedEventArgs e)
        {
            if (_DownloadManagerWindow != null)
            {
                _DownloadManagerWindow.Visibility = Visibility.Visible;
                if (_DownloadManagerWindow.WindowState == WindowState.Minimized)
                    _DownloadManagerWindow.WindowState = WindowState.Normal;
                _DownloadManagerWindow.Activate();
            }
        }
        private void btnDownloadManager_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Passes the button's new visibility value, with the loader resource, to the loader
            // animation.
            bool isDmWindowOpen = (bool)e.NewValue;
            gifLoader.AnimatedImageControl(Ui.Properties.Resources.loader, isDmWindowOpen);
        }
        #endregion
        #endregion
    }
}
