/*
 * Builds and manages the per-channel player windows of the main window. Opening a device can first
 * refresh the device's info (in playback), then works out which channels still lack a window and
 * creates one MdiChild hosting a PlayerLayout for each: at once for playback, or one per short
 * DispatcherTimer tick for live view. When a layout loads and every channel of its device has a
 * window, a thread-pool step waits for any event search to finish and then posts stream setup back
 * to the UI thread. The rest supplies the blur context menu, reads the highlighted window or
 * selected source item, and enables or restyles controls, with each "Method" wrapper running its
 * worker directly on the owning dispatcher thread or posting it there. _CurrentPlayingDevice and
 * _IsDeviceLoadingAllPlayerWindows are shared state: they are set here and read by later steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UiToolkit.Windows;
using Microsoft.Win32;
using Ui.Controls;
using Ui.SDK;
using UiToolkit.Controls;
using System.Text;
using Ui.Data;
using System.Windows.Markup;
using Ui.Systems;
using Ui.Windows;
using DataLayer.Business;
using Ui.Properties;
using System.Windows.Forms.Integration;
using DataLayer.Data;

namespace Ui
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : GlassWindow, IComponentConnector
    {
        /// <summary>
        /// Removes the device from both the playback and the live source lists; a null argument or
        /// a null Device does nothing.
        /// </summary>
        private void Window_DeleteDeviceSource(object sender, RelatedDeviceEventArgs e)
        {
            if (e == null || e.Device == null)
            {
                return;
            }

            RemoveDeviceFromSourceListBox(e.Device, SDK.ViewType.PLAY_VIEW);
            RemoveDeviceFromSourceListBox(e.Device, SDK.ViewType.LIVE_VIEW);
        }

        /// <summary>
        /// Returns false if the playback info refresh fails or the live-view window limit would be
        /// exceeded, and nothing is created in either case. Otherwise it returns true after
        /// scheduling a window for each channel that has none yet, which may be no channels at all.
        /// </summary>
        private bool CreateDevicePlayerWindow(SDK.Device device, SDK.ViewType viewType)
        {
            // Filled only for live view; playback leaves it empty and never looks at it.
            List<int> chList = new List<int>(); // device was enabled CHs list

            // get device info
            if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                // The clone is taken before GetDeviceInfo rewrites device through ref, so its
                // PlayBackTime can be carried over and its name fields compared below.
                SDK.Device previousDevice = device.Clone(); // backup previous device information that maybe is different of new device.
                // On the UI thread the SDK call runs on a thread-pool thread through the
                // delegate's BeginInvoke, and this thread waits in 50 ms steps until it completes;
                // off the UI thread the call is made directly.
                if (Thread.CurrentThread == this.Dispatcher.Thread)
                {
                    AsyncGetDeviceInfo d = SDK.SDKShell.GetDeviceInfo; 
                    IAsyncResult asyncResult = d.BeginInvoke(ref device, null, null);
                    while (!asyncResult.IsCompleted) // Waiting for functions execution completed
                    {
                        Thread.CurrentThread.Join(50);
                    }
                    // EndInvoke writes the ref result back into device, so from here on device is
                    // the refreshed object.
                    bool isGetAsyncInfoSuccess = d.EndInvoke(ref device, asyncResult);

                    if (isGetAsyncInfoSuccess == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if (SDK.SDKShell.GetDeviceInfo(ref device) == false)
                    {
                        return false;
                    }
                }

                // DVR may has many CHs, so change its PlayBackTime in source when remove channel window separately.
                if (device.Type == DeviceType.DEVICE_DVR)
                {
                    // Only the first source item with the same Key is patched, in place on its
                    // tagged device, taking the refreshed channel and audio counts.
                    foreach (ListBoxItem lbi in LbPlaySource.Items)
                    {
                        SDK.Device deviceInSource = lbi.Tag as SDK.Device;
                        if (deviceInSource != null && deviceInSource.Key == device.Key)
                        {
                            (lbi.Tag as SDK.Device).ChannelNum = device.ChannelNum;
                            (lbi.Tag as SDK.Device).AudioNum = device.AudioNum;
                            break;
                        }
                    }
                }

                // The refreshed device takes over the playback position the device had before the
                // refresh.
                device.PlayBackTime = previousDevice.PlayBackTime;
                // For a DVR this may prompt the user and replace the source list entry when its
                // company name or vehicle ID changed.
                ResetDeviceShownInfo(previousDevice, device, viewType);
            }
            else if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                // The returned channel numbers are compared against the zero-based CurrentChannel
                // below, so they use the same numbering.
                chList = SDK.SDKShell.GetDvrEnabledCHList(device);
            }

            RemoveDefaultWindow();

            // Replaced only when the key differs, so reopening the same device keeps the existing
            // object and whatever state it holds.
            if (_CurrentPlayingDevice == null || _CurrentPlayingDevice.Key != device.Key)
            {
                _CurrentPlayingDevice = device;
            }

            // search which channel window not exists, and add them in channel list
            List<SDK.Device> channelList = new List<SDK.Device>();
            // ch runs from 1 to ChannelNum and maps to zero-based channels: a ChannelNum of 4
            // yields channels 0, 1, 2 and 3, and a ChannelNum of 0 yields none.
            for (byte ch = 1; ch <= device.ChannelNum; ch++)
            {
                SDK.Device channel = device.Clone();
                channel.CurrentChannel = (byte)(ch - 1); // CH number start from 0

                // Check live view channel list which channel is not set in Device Manager->Video Setting
                // (I download CH list from DVR only)
                if (viewType == SDK.ViewType.LIVE_VIEW && !chList.Contains(channel.CurrentChannel))
                {
                    continue;
                }

                // Channels that already have a window for this view type are skipped, so reopening
                // a device only adds the missing ones.
                if (!SDK.SDKShell.IsDeviceCurrentCHCreateWindow(channel, viewType))
                {
                    // If it is first device window in last resource device window,
                    // Encoder mask will be ResetAVMask by this device, others not anymore.
                    channel.ResetAVMask = (channelList.Count == 0) ? true : false;
                    // The list keeps channel order, so the entry flagged with ResetAVMask is the
                    // lowest channel that had no window.
                    channelList.Add(channel);
                }
            }

            // Limit total count as 16 only if Client is Live View
            if (viewType == SDK.ViewType.LIVE_VIEW && IsLiveViewLimit(channelList.Count))
            {
                // The check counts only the new windows and runs before any is created, so a
                // request over the limit adds no windows at all.
                MessageBoxExShow(string.Format("You have reached the live view limit of {0} windows. To add more, \nplease remove some of the existing windows.", LIVE_VIEW_LIMIT_COUNT),
                    "WARNING", MessageBoxButtonEx.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // Reset container layout to show
            ResetContainerLayoutType(channelList.Count);

            // Create new device
            foreach (SDK.Device newDevice in channelList)
            {
                // Set for each new window and cleared in PlayerLayout_Loaded once every channel of
                // the device has a window.
                _IsDeviceLoadingAllPlayerWindows = true;

                // In live view each window is built in its own 10 ms timer callback instead of
                // inside this loop, so every window becomes a separate dispatcher operation.
                // Playback windows are built here, one after another.
                if (viewType == SDK.ViewType.LIVE_VIEW)
                {
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Tag = newDevice;
                    timer.Tick += PlayerWindow_Tick;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                    timer.Start();
                }
                else
                {
                    PlayerLayoutCreate(newDevice);
                }
            }
            // Also reached when channelList was empty, so true does not mean that a window was
            // created.
            return true;
        }

        /// <summary>
        /// Acts only when both devices are given, the previous one is a DVR and the
        /// IsChangeVehicleName setting is on. Names are compared ignoring case, so "abc" and "ABC"
        /// count as the same and raise no prompt.
        /// </summary>
        private void ResetDeviceShownInfo(SDK.Device previousDevice, SDK.Device nowDevice, SDK.ViewType viewType)
        {
            if (previousDevice == null || nowDevice == null || previousDevice.Type != DeviceType.DEVICE_DVR)
            {
                return;
            }

            if (Ui.Properties.Settings.Default.IsChangeVehicleName)
            {
                // Compare nowDevice with previousDevice, if not the same server, ask if to change.
                if (!string.Equals(previousDevice.CompanyName, nowDevice.CompanyName, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(previousDevice.VehicleID, nowDevice.VehicleID, StringComparison.OrdinalIgnoreCase))
                {
                    // The prompt names the source as it was known before the refresh.
                    string deviceSourceName = this.GetDeviceSourceName(previousDevice, viewType);
                    if (MessageBoxEx.Show(this, string.Format("The {0} has different information, do you want to update to the source list and database?", deviceSourceName), "Information"
                        , MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.Yes)
                    {
                        DvrBusiness dvrBusiness = new DvrBusiness(); 

                        /* 當 Unique ID 新舊 IP 不一致，代表會新增一台設備，
                         * 但選中之 DVR 檔案，裡邊連線的 IP 和所屬於其他台設備一致，雖然按下 "Yes" 確認要變更，
                         * 實質上是不能允許的行為，因為會造成同個 IP 設備 shared resource 同步問題。
                         * 故以下語法判斷，若點選確認變更時，DVR IP 是否已存在，
                         * 若已存在在設備列表，則一律跳出訊息顯示不允許變更，並使用原始 DVR 檔案之 Unique ID。
                         */
                        if (dvrBusiness.IsExistUniqueID(nowDevice.Dvr))
                        {
                            // When the new unique ID is already recorded, the change is refused
                            // and neither the store nor the source list is touched.
                            MessageBoxEx.Show(this, string.Format("Remote DVR ({0}) Already Exists - Keeping Current ID.", nowDevice.Dvr.UniqueID));
                            return;
                        }

                        // The wording and separator depend on the view: company "A" and vehicle
                        // "7" give "Connecting to A__7" in live view and "Connected to A_7" in
                        // playback.
                        string connecting = (viewType == SDK.ViewType.LIVE_VIEW) ? "Connecting to {0}__{1}" : "Connected to {0}_{1}";
                        OpenStatusMessageMethod(string.Format(connecting, nowDevice.CompanyName, nowDevice.VehicleID));

                        // The store is updated before the source list, so the list only changes
                        // after PersistByPreviousIp returns.
                        dvrBusiness.PersistByPreviousIp(nowDevice.Dvr, nowDevice.Dvr.IP);
                        // Items are found by the previous key, because the new device's key may
                        // differ.
                        this.ModifySourceListBoxItem(previousDevice.Type, previousDevice.Key, nowDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one player window: an MdiChild tagged with the device, hosting a PlayerLayout and
        /// wired to the handlers of the current view type. A null device does nothing.
        /// PlayerWindow_Tick repeats these steps, so a change here usually has to be made there
        /// too.
        /// </summary>
        private void PlayerLayoutCreate(SDK.Device device)
        {
            if (device == null)
            {
                return;
            }

            // The view type is read from the main window when the window is built, not passed in,
            // and both the layout and the handler set follow it.
            SDK.ViewType viewType = GetViewTypeMethod();

            // adding single MdiChild window
            MdiChild mdiChild = new MdiChild();
            mdiChild.Tag = device;
            mdiChild.SnapButtonVisibility = Visibility.Visible;
            mdiChild.BlurButtonVisibility = Visibility.Visible;
            mdiChild.CloseButtonEnabled = false; // can't close window by manual, because problem of driver resources
            mdiChild.Highlightable = true;
            // The child goes into the container before its title brush and content are set.
            PlayerContainer.Children.Add(mdiChild);
            mdiChild.TitleForeground = Share.GetDeviceBrush(device);

            // create PlayerLayout
            PlayerLayout playerLayout = new PlayerLayout(device, viewType);
            mdiChild.Content = playerLayout;
            // Loaded drives the title bindings and, after the device's last channel, the final
            // stream setup.
            playerLayout.Loaded += new RoutedEventHandler(this.PlayerLayout_Loaded);
            // Subscribed through a lambda, so it cannot later be removed with -= using the method
            // name.
            playerLayout.BlurActionEvent += (sender, e) => { this.PlayerLayout_BlurActionEvent(sender, e); };
            mdiChild.BlurButtonClicked += (MdiChild_BlurButtonClicked);

            if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                mdiChild.Snaped += new RoutedEventHandler(PlaybackMdiChild_Snaped);
                mdiChild.Closed += new RoutedEventHandler(this.PlaybackMdiChild_Closed);
                mdiChild.PreviewGotHighlighted += new RoutedEventHandler(PlaybackMdiChild_PreviewGotHighlighted);
            }
            else if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                // Only live windows show a record button and get a Recorded handler.
                mdiChild.RecordButtonVisibility = Visibility.Visible;
                mdiChild.Snaped += new RoutedEventHandler(LiveviewMdiChild_Snaped);
                mdiChild.Recorded += new RoutedEventHandler(LiveviewMdiChild_Recorded);
                mdiChild.PreviewGotHighlighted += new RoutedEventHandler(LiveviewMdiChild_PreviewGotHighlighted);
                mdiChild.Closed += new RoutedEventHandler(LiveviewMdiChild_Closed);
            }

            // Attaches the view-specific GotHighlighted handler, first removing any earlier one.
            PlayerGotHighlighted(viewType, mdiChild, true);
        }

        /// <summary>
        /// Timer callback that builds one live window for the device carried in Tag. A sender that
        /// is not a timer, or a Tag that is not a device, is ignored.
        /// </summary>
        private void PlayerWindow_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer == null || !(timer.Tag is SDK.Device))
            {
                return;
            }

            // Stopping first makes the 10 ms timer fire once; left running, each tick would add
            // another window for the same channel.
            timer.Stop(); // stop

            SDK.ViewType viewType = GetViewTypeMethod();
            SDK.Device device = timer.Tag as SDK.Device;

            // adding single MdiChild window
            MdiChild mdiChild = new MdiChild();
            mdiChild.Tag = device;
            mdiChild.SnapButtonVisibility = Visibility.Visible;
            mdiChild.BlurButtonVisibility = Visibility.Visible;
            mdiChild.CloseButtonEnabled = false; // can't close window by manual, because problem of driver resources
            mdiChild.Highlightable = true;
            PlayerContainer.Children.Add(mdiChild);
            mdiChild.TitleForeground = Share.GetDeviceBrush(device);

            // create PlayerLayout
            PlayerLayout playerLayout = new PlayerLayout(device, viewType);
            mdiChild.Content = playerLayout;
            playerLayout.Loaded += new RoutedEventHandler(this.PlayerLayout_Loaded);
            playerLayout.BlurActionEvent += (sender1, e1) => { this.PlayerLayout_BlurActionEvent(sender1, e1); };
            mdiChild.BlurButtonClicked += (MdiChild_BlurButtonClicked);

            if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                mdiChild.Snaped += new RoutedEventHandler(PlaybackMdiChild_Snaped);
                mdiChild.Closed += new RoutedEventHandler(this.PlaybackMdiChild_Closed);
                mdiChild.PreviewGotHighlighted += new RoutedEventHandler(PlaybackMdiChild_PreviewGotHighlighted);
            }
            else if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                mdiChild.RecordButtonVisibility = Visibility.Visible;
                mdiChild.Snaped += new RoutedEventHandler(LiveviewMdiChild_Snaped);
                mdiChild.Recorded += new RoutedEventHandler(LiveviewMdiChild_Recorded);
                mdiChild.PreviewGotHighlighted += new RoutedEventHandler(LiveviewMdiChild_PreviewGotHighlighted);
                mdiChild.Closed += new RoutedEventHandler(LiveviewMdiChild_Closed);
            }

            PlayerGotHighlighted(viewType, mdiChild, true);
        }

        /// <summary>
        /// Unless audio is muted globally, sets the SDK audio mute on and then off again, with a 10
        /// ms pause on the calling thread, when a playback window is about to be highlighted.
        /// </summary>
        private void PlaybackMdiChild_PreviewGotHighlighted(object sender, RoutedEventArgs e)
        {
            if (_IsAudioMute)
            {
                return;
            }

            // MuteAudioControl.dll，因為可以輸入裝置 index，所以不需要 MuteCurrentAudioOutputDevice
            SDK.SDKShell.MuteAudioControl(true);
            Thread.Sleep(10);
            SDK.SDKShell.MuteAudioControl(false);
        }

        /// <summary>
        /// Passes a blur rectangle action on to the SDK for _CurrentPlayingDevice, using the
        /// channel, rectangle number and rectangle from the event, the action as an int, and the
        /// current pause state.
        /// </summary>
        private void PlayerLayout_BlurActionEvent(object sender, BlurEventArgs e)
        {
            bool isPausePlay = IsPausePlay();
            SDK.SDKShell.BlurAction(GetViewTypeMethod(), _CurrentPlayingDevice, e.CH, e.RectNo, e.BlurRect, (int)e.Action, isPausePlay);
        }

        private bool IsPausePlay()
        {
            // Pause is detected only when the speed indicator text is exactly "PAU", compared with
            // case.
            return PlayerSpeedIndicator.SpeedText == "PAU";
        }

        /// <summary>
        /// A new menu is built on every click, so it shows the current inverse state and blur
        /// level. The sender is taken to be an MdiChild.
        /// </summary>
        private void MdiChild_BlurButtonClicked(object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;
            Button blurButton = mdiChild.BlurButton;
            blurButton.ContextMenu = CreateBlurContextMenu(mdiChild); /* 為了不影響 Microsoft.Windows.Controls.RibbonButton 的 MouseRightButtonDown 事件*/

            blurButton.ContextMenu.IsOpen = true; /* 左鍵點擊時開啟 Context Menu */
            blurButton.ContextMenu.StaysOpen = true; /* 讓 Context Menu 持續顯示*/
            // After the menu is opened the button gets no menu of its own again, so a right-click
            // on it shows nothing.
            blurButton.ContextMenu = null;
        }

        /// <summary>
        /// The menu holds one ListBox with four entries: add rectangle, toggle inverse, blur level
        /// slider and clear all. Each handler acts on the given window and reads its channel from
        /// the hosted PlayerLayout.
        /// </summary>
        private ContextMenu CreateBlurContextMenu(MdiChild mdiChild)
        {
            ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();
            contextMenu.Width = 140;
            contextMenu.BorderThickness = new System.Windows.Thickness(1);

            ListBox lbiRect = new ListBox();
            lbiRect.Margin = new System.Windows.Thickness(-22, -2, -18, -2);
            lbiRect.BorderThickness = new System.Windows.Thickness(1);
            contextMenu.Items.Add(lbiRect);

            ListBoxItem subLbi = new System.Windows.Controls.ListBoxItem();
            subLbi.Content = "ADD BLUR RECTANGLE";
            subLbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            lbiRect.Items.Add(subLbi);
            subLbi.Selected += (object sender, RoutedEventArgs e) =>
            {
                // Only sets the window's drawing mode, INVERSE while inverse is on and RECTANGLE
                // otherwise; no SDK call is made here.
                mdiChild.BlurMode = mdiChild.IsBlurInverse ? MdiChild.BlurType.INVERSE : MdiChild.BlurType.RECTANGLE;
            };

            subLbi = new System.Windows.Controls.ListBoxItem();
            subLbi.Content = "INVERSE BLUR";
            subLbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            // Red bold text shows that inverse is on at the time the menu is built.
            if (mdiChild.IsBlurInverse)
            {
                subLbi.Foreground = Brushes.Red;
                subLbi.FontWeight = FontWeights.Bold;
            }
            lbiRect.Items.Add(subLbi);
            subLbi.Selected += (object sender, RoutedEventArgs e) =>
            {
                // Flips the flag and sends the new mode for the layout's channel: turning it on
                // sends INVERSE, turning it off sends RECTANGLE.
                mdiChild.IsBlurInverse = !mdiChild.IsBlurInverse;
                MdiChild.BlurType type = mdiChild.IsBlurInverse ? MdiChild.BlurType.INVERSE : MdiChild.BlurType.RECTANGLE;

                PlayerLayout pl = mdiChild.Content as PlayerLayout;
                int currentCh = pl.Device.CurrentChannel;
                bool isPause = IsPausePlay();

                SDK.SDKShell.SetBlurMode(GetViewTypeMethod(), _CurrentPlayingDevice, currentCh, (int)type, isPause);
            };

            Slider slider = new Slider();
            slider.Width = 100;
            slider.Height = 15;
            // Levels range from 1 to 5; slider values are doubles and are rounded, so 2.6 becomes
            // level 3.
            slider.Maximum = 5;
            slider.Minimum = 1;
            slider.ToolTip = "BLUR EFFECT " + mdiChild.BlurLevel;
            slider.Value = (double)mdiChild.BlurLevel;
            slider.AutoToolTipPlacement = AutoToolTipPlacement.BottomRight;
            slider.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) =>
            {
                // The window's level is written only when the rounded value changes, but the
                // tooltip and the SDK call are refreshed on every ValueChanged, even for a move
                // from 2.1 to 2.3, which stays at 2.
                if ((int)Math.Round(slider.Value) != mdiChild.BlurLevel)
                {
                    mdiChild.BlurLevel = (int)Math.Round(slider.Value);
                }
                slider.ToolTip = "BLUR EFFECT " + mdiChild.BlurLevel;

                PlayerLayout pl = mdiChild.Content as PlayerLayout;
                int currentCh = pl.Device.CurrentChannel;
                bool isPause = IsPausePlay();

                SDK.SDKShell.SetBlurLevel(GetViewTypeMethod(), _CurrentPlayingDevice, currentCh, mdiChild.BlurLevel, isPause);
            };

            slider.Margin = new System.Windows.Thickness(13, 0, 5, 0);
            lbiRect.Items.Add(slider);

            subLbi = new System.Windows.Controls.ListBoxItem();
            subLbi.Content = "CLEAR ALL";
            subLbi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            lbiRect.Items.Add(subLbi);
            subLbi.Selected += (object sender, RoutedEventArgs e) =>
            {
                // Clears the layout's own rectangle list, sends BlurAction with rectangle 0, an
                // empty Rect and action code 5, then sets the window back to no blur mode with
                // inverse off.
                PlayerLayout pl = mdiChild.Content as PlayerLayout;
                int currentCh = pl.Device.CurrentChannel;
                bool isPause = IsPausePlay();

                pl.ClearBlurList();
                SDK.SDKShell.BlurAction(GetViewTypeMethod(), _CurrentPlayingDevice, currentCh, 0, new Rect(), 5, isPause);
                mdiChild.BlurMode = MdiChild.BlurType.NONE;
                mdiChild.IsBlurInverse = false;
            };

            return contextMenu;
        }

        /// <summary>
        /// Always removes the view's GotHighlighted handler and adds it back only when handle is
        /// true, so repeated calls never stack duplicates and false just detaches it. A new
        /// delegate to the same method and target compares equal, which is why removal works. Other
        /// view types are left alone.
        /// </summary>
        private void PlayerGotHighlighted(SDK.ViewType viewType, MdiChild mdiChild, bool handle)
        {
            if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                mdiChild.GotHighlighted -= new RoutedEventHandler(PlaybackMdiChild_GotHighlighted);
                if (handle)
                {
                    mdiChild.GotHighlighted += new RoutedEventHandler(PlaybackMdiChild_GotHighlighted);
                }
            }
            else if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                mdiChild.GotHighlighted -= new RoutedEventHandler(LiveviewMdiChild_GotHighlighted);
                if (handle)
                {
                    mdiChild.GotHighlighted += new RoutedEventHandler(LiveviewMdiChild_GotHighlighted);
                }
            }
        }

        /// <summary>
        /// Binds the second and third title lines to the SDK metadata for this window. The
        /// remaining steps run only when this load completes the set of windows for the device, so
        /// earlier windows of that device only get their bindings.
        /// </summary>
        private void PlayerLayout_Loaded(object sender, RoutedEventArgs e)
        {
            PlayerLayout playerLayout = sender as PlayerLayout;
            if (playerLayout == null || playerLayout.MdiChild == null)
            {
                return;
            }

            MdiChild mdiChild = playerLayout.MdiChild;

            // Adding binding of title2
            MetadataParse metadata = SDK.SDKShell.GetMetadataParseForPlayerWindow(playerLayout.Device, playerLayout.ViewType);
            MetadataBinding.CreateSecondTitleBinding(mdiChild, metadata);
            MetadataBinding.CreateThirdTitleBinding(mdiChild, metadata);

            if (SDK.SDKShell.IsDeviceAllCHCreateWindow(playerLayout.Device, playerLayout.ViewType))
            {
                // 視窗量多的話有機會 render 黑掉
                SDK.SDKShell.UpdateRender(0, 1);

                _IsDeviceLoadingAllPlayerWindows = false;

                // The delegate's BeginInvoke runs PlayerLayoutWork on a thread-pool thread, so
                // waiting for the event search never blocks the UI thread; only the layout that
                // completed the set is passed in.
                AsyncPlayerLayoutWork apw = PlayerLayoutWork;
                apw.BeginInvoke(playerLayout, null, null);

                // Called after the background work is started, not after it ends.
                SetResourceSaveMode(); // 只有 Layout 後才是最終聚焦 window 結果
            }
        }

        /// <summary>
        /// Runs off the UI thread: checks _IsSearchEvent every 100 ms until it is false, then
        /// queues the rest on the dispatcher at Normal priority and returns without waiting for it.
        /// </summary>
        private void PlayerLayoutWork(PlayerLayout playerLayout)
        {
            // wait search event to be completed
            while (_IsSearchEvent)
            {
                Thread.Sleep(100);
            }

            // 因為 SearchVideo 有 GUI 存取，遇到情況是離線時，會導致上 SDK timeout 機制，造成當機，所以改移下去做
            base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new PlayerLayoutWorkDelegate(() =>
            {
                // In live view the map set below has a single bit for the channel; for example
                // channel 3 gives 1U << 3, which is 8.
                MdiChild mdiChild = playerLayout.MdiChild;

                // Assign base (大家最小公約數的 VideoType) AVMask before start streaming, 才會以 base 來取得 EncodeVideoType
                // EncoderVideoType 只會有兩種狀況，1. Base Video Type 2. Maximum Video Type
                if (playerLayout.ViewType == SDK.ViewType.LIVE_VIEW)
                {
                    // 只有 LiveView 需要亂搞 AVMask，其他固定 Base
                    SDK.SDKShell.AudioVideoMap = 1U << playerLayout.Device.CurrentChannel;
                }

                // The view info request is sent with speed 0X, after the live map has been set.
                SDK.SDKShell.ViewInfoControl(playerLayout.Device, playerLayout.ViewType, ViewInfoType.VIEW_INFO, SDK.Speed.SPEED_0X);

                // 1. 如果是 CMS、FMS，且 startup windows 選項是 Remain，則不需考慮直接 Resources Control 是否允許的問題
                // 2. 重新登入，需判斷還有多少 Resources
                // 3. 不相關設備只關閉 LiveView DiffLogin，但保持 Playback SameLogin，因為如果連 Playback 也關掉，會出現在 Container window 有框框士白色 lablel
                ResetContainerPlayerWindowClosedButton(playerLayout.Device, true);

                // Only a highlighted window makes its device the container's highlighted device.
                if (mdiChild.Highlighted)
                {
                    ResetContainedHighlightedPlayerWindowDevice(playerLayout.Device);
                }

                // Runs last, after the closed-button state has been reset.
                PlaybackContainerChildrenUpdated(playerLayout.Device, true);
            }));
        }

        /// <summary>
        /// Returns the device of the first highlighted window, or null. From another thread the
        /// lookup is posted to the container's dispatcher and checked every 10 ms until Completed,
        /// so the caller blocks until the UI thread runs it.
        /// </summary>
        private SDK.Device GetDeviceByHighlightedWindowMethod()
        {
            SDK.Device device;

            if (Thread.CurrentThread == this.PlayerContainer.Dispatcher.Thread)
            {
                device = GetDeviceByHighlightedWindow();
            }
            else
            {
                AsyncGetDeviceByHighlightedWindow d = GetDeviceByHighlightedWindow;
                DispatcherOperation operation = this.PlayerContainer.Dispatcher.BeginInvoke(d, null);

                while (operation.Status != DispatcherOperationStatus.Completed)
                {
                    Thread.Sleep(10);
                }

                device = operation.Result as SDK.Device;
            }
            return device;
        }

        private SDK.Device GetDeviceByHighlightedWindow()
        {
            SDK.Device device = null;

            // Each child is cast to MdiChild; the first highlighted child whose layout has a
            // device wins.
            foreach (MdiChild mdiChild in this.PlayerContainer.Children)
            {
                if (mdiChild.Highlighted)
                {
                    PlayerLayout layout = mdiChild.Content as PlayerLayout;
                    if (layout != null && layout.Device != null)
                    {
                        device = layout.Device;
                        break;
                    }
                }
            }

            return device;
        }

        /// <summary>
        /// Uses the same pattern per source list; a view type other than live or playback returns
        /// null without touching the UI.
        /// </summary>
        private SDK.Device GetDeviceBySelectedListBoxItemMethod(SDK.ViewType viewType)
        {
            SDK.Device device = null;

            if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                if (Thread.CurrentThread == this.LbLiveSource.Dispatcher.Thread)
                {
                    device = GetDeviceBySelectedListBoxItem(viewType);
                }
                else
                {
                    AsyncGetDeviceBySelectedListBoxItem d = GetDeviceBySelectedListBoxItem;
                    DispatcherOperation operation = this.LbLiveSource.Dispatcher.BeginInvoke(d, new object[] { viewType });

                    while (operation.Status != DispatcherOperationStatus.Completed)
                    {
                        Thread.Sleep(10);
                    }

                    device = operation.Result as SDK.Device;
                }
            }
            else if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                if (Thread.CurrentThread == this.LbPlaySource.Dispatcher.Thread)
                {
                    device = GetDeviceBySelectedListBoxItem(viewType);
                }
                else
                {
                    AsyncGetDeviceBySelectedListBoxItem d = GetDeviceBySelectedListBoxItem;
                    DispatcherOperation operation = this.LbPlaySource.Dispatcher.BeginInvoke(d, new object[] { viewType });

                    while (operation.Status != DispatcherOperationStatus.Completed)
                    {
                        Thread.Sleep(10);
                    }

                    device = operation.Result as SDK.Device;
                }
            }

            return device;
        }

        /// <summary>
        /// Null when nothing is selected, when the selection is not a ListBoxItem, or when its Tag
        /// is not a device.
        /// </summary>
        private SDK.Device GetDeviceBySelectedListBoxItem(SDK.ViewType viewType)
        {
            ListBoxItem lbi = null;

            if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                lbi = this.LbLiveSource.SelectedItem as ListBoxItem;
            }
            else if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                lbi = this.LbPlaySource.SelectedItem as ListBoxItem;
            }

            if (lbi == null)
            {
                return null;
            }

            return lbi.Tag as SDK.Device;
        }

        /// <summary>
        /// A null tab is ignored. Off the owning thread the change is posted and this returns
        /// before it is applied, unlike the getters above, which wait.
        /// </summary>
        private void EnabledTabItemMethod(TabItem tabItem, bool isEnabled)
        {
            if (tabItem == null)
            {
                return;
            }

            if (Thread.CurrentThread == tabItem.Dispatcher.Thread)
            {
                EnabledTabItem(tabItem, isEnabled);
            }
            else
            {
                AsyncEnabledTabItem d = EnabledTabItem;

                tabItem.Dispatcher.BeginInvoke(d, new object[] { tabItem, isEnabled });
            }
        }

        private void EnabledTabItem(TabItem tabItem, bool isEnabled)
        {
            tabItem.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Same pattern as EnabledTabItemMethod: direct on the owning thread, posted without
        /// waiting otherwise, and a null button is ignored.
        /// </summary>
        private void EnabledButtonMethod(Button button, bool isEnabled)
        {
            if (button == null)
            {
                return;
            }

            if (Thread.CurrentThread == button.Dispatcher.Thread)
            {
                EnabledButton(button, isEnabled);
            }
            else
            {
                AsyncEnabledButton d = EnabledButton;

                button.Dispatcher.BeginInvoke(d, new object[] { button, isEnabled });
            }
        }

        private void EnabledButton(Button button, bool isEnabled)
        {
            button.IsEnabled = isEnabled;
        }

        /// <summary>
        /// With isThread false, the updating check in EnabledSourceListBoxItem is never consulted.
        /// </summary>
        private void EnabledSourceListBoxItemsMethod(SDK.ViewType viewType, bool isEnabled)
        {
            EnabledSourceListBoxItemsMethod(viewType, isEnabled, false);
        }

        /// <summary>
        /// Only the playback and live lists are handled, and each item is dispatched on its own, so
        /// off-thread calls queue one operation per item.
        /// </summary>
        private void EnabledSourceListBoxItemsMethod(SDK.ViewType viewType, bool isEnabled, bool isThread)
        {
            ListBox listBox;
            if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                listBox = LbPlaySource;
            }
            else if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                listBox = LbLiveSource;
            }
            else
            {
                return;
            }

            foreach (ListBoxItem lbi in listBox.Items)
            {
                if (Thread.CurrentThread == lbi.Dispatcher.Thread)
                {
                    EnabledSourceListBoxItem(lbi, viewType, isEnabled, isThread);
                }
                else
                {
                    AsyncEnabledSourceListBoxItem d = EnabledSourceListBoxItem;
                    lbi.Dispatcher.BeginInvoke(d, new object[] { lbi, viewType, isEnabled, isThread });
                }
            }
        }

        /// <summary>
        /// A DVR item that has a Dvr keeps its style and only gets IsEnabled. Every other item is
        /// reset to the original style and the device brush, and its enabled state is left alone
        /// when isThread is set and the list is updating. The live and playback branches set the
        /// same value, so any other view type leaves IsEnabled unchanged.
        /// </summary>
        private void EnabledSourceListBoxItem(ListBoxItem item, SDK.ViewType viewType, bool isEnabled, bool isThread)
        {
            SDK.Device device = item.Tag as SDK.Device;
            if (device != null && device.Type == SDK.DeviceType.DEVICE_DVR && device.Dvr != null)
            {
                item.IsEnabled = isEnabled;
                return;
            }

            item.Style = ORIGION_LBI_STYLE; // 先清掉原本風格，再檢查是否符合 black 風格

            item.Foreground = Share.GetDeviceBrush(device);

            if (isThread && IsSourceListBoxUpdatingDataMethod())
            {
                return;
            }

            if (viewType == SDK.ViewType.LIVE_VIEW)
            {
                item.IsEnabled = isEnabled;
            }
            else if (viewType == SDK.ViewType.PLAY_VIEW)
            {
                item.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// An offline DVR item gets the latched style and black text and keeps its enabled state.
        /// Any other item is restyled and enabled unless the list is updating, so this overload
        /// never disables an item.
        /// </summary>
        private void EnabledSourceListBoxItem(ListBoxItem item, SDK.ViewType viewType, bool isDeviceOnline)
        {
            SDK.Device device = item.Tag as SDK.Device;
            if (device != null && device.Type == SDK.DeviceType.DEVICE_DVR && device.Dvr != null && isDeviceOnline == false)
            {
                item.Style = LATCHED_LBI_STYLE;
                item.Foreground = Brushes.Black;
                return;
            }

            item.Style = ORIGION_LBI_STYLE; // 先清掉原本風格，再檢查是否符合 black 風格
            item.Foreground = Share.GetDeviceBrush(device);

            if (IsSourceListBoxUpdatingDataMethod())
            {
                return;
            }

            item.IsEnabled = true;
        }

        /// <summary>
        /// In each source list, replaces the first item that matches the type and previous key with
        /// newDevice. When the key changed, the key is also swapped in each view's list in
        /// _DicViewDeviceSource, removed and then appended at the end.
        /// </summary>
        private void ModifySourceListBoxItem(SDK.DeviceType deviceType, string previousKey, SDK.Device newDevice)
        {
            List<ListBox> listBoxList = new List<ListBox>();
            listBoxList.Add(LbPlaySource);
            listBoxList.Add(LbLiveSource);

            foreach (ListBox listbox in listBoxList)
            {
                foreach (ListBoxItem lbi in listbox.Items)
                {
                    SDK.Device device = lbi.Tag as SDK.Device;
                    if (device == null || device.Type != deviceType || device.Key != previousKey)
                    {
                        continue;
                    }

                    if (device.Key != newDevice.Key)
                    {
                        if (_DicViewDeviceSource.ContainsKey(SDK.ViewType.LIVE_VIEW))
                        {
                            List<string> dvrList = _DicViewDeviceSource[SDK.ViewType.LIVE_VIEW][deviceType];
                            dvrList.Remove(device.Key);
                            dvrList.Add(newDevice.Key);
                        }

                        if (_DicViewDeviceSource.ContainsKey(SDK.ViewType.PLAY_VIEW))
                        {
                            List<string> dvrList = _DicViewDeviceSource[SDK.ViewType.PLAY_VIEW][deviceType];
                            dvrList.Remove(device.Key);
                            dvrList.Add(newDevice.Key);
                        }
                    }

                    // The item shows newDevice.Name, and its colour comes from the new device.
                    lbi.Tag = newDevice;
                    lbi.Foreground = Share.GetDeviceBrush(newDevice);
                    lbi.Content = newDevice.Name;

                    // Called once per list that had a match, so up to twice per call.
                    UpdateOnlineDeviceList();
                    break;
                }
            }
        }

        /// <summary>
        /// 在各個功能做完 player slider 的 udpate 動作後，可以跟著做
        /// </summary>
        private void ResetPlayerSliderChangeRangeByDirection()
        {
            if (PlayerSpeedIndicator.Direction == SpeedDirection.Forward)
            {
                ResetPlayerSliderChangeRangeEnabledMethod(true, false);
            }
            else if (PlayerSpeedIndicator.Direction == SpeedDirection.Reverse)
            {
                ResetPlayerSliderChangeRangeEnabledMethod(false, true);
            }
            else
            {
                ResetPlayerSliderChangeRangeEnabledMethod(false, false);
            }
        }

        /// <summary>
        /// Main Form 要有個可控的方式去改變 player slider 的展現方式
        /// </summary>
        private void ResetPlayerSliderChangeRangeEnabledMethod(bool jumpToNext, bool backToPreview)
        {
            // Off the slider's thread the change is posted without waiting.
            if (Thread.CurrentThread == PlayerSlider.Dispatcher.Thread)
            {
                ResetPlayerSliderChangeRangeEnabled(jumpToNext, backToPreview);
            }
            else
            {
                AsyncResetPlayerSliderChangeRangeEnabled d = ResetPlayerSliderChangeRangeEnabled;
                PlayerSlider.Dispatcher.BeginInvoke(d, new object[] { jumpToNext, backToPreview });
            }
        }

        private void ResetPlayerSliderChangeRangeEnabled(bool jumpToNext, bool backToPreview)
        {
            PlayerSlider.JumpToNextRangeEnabled = jumpToNext;
            PlayerSlider.BackToPreviewRangeEnabled = backToPreview;
        }

        /// <summary>
        /// 因為 Playback 檔案開始播放的頭部和停止播放的尾部會有一點點 Layout 時間，可隱去影像改變所引發 PlayerSliderThumbVisibility 改變的事件，
        /// 在 Layout 穩定後才做顯示 PlayerSlider thumb 的動作。
        /// </summary>
        /// <param name="pauseVideoTime">根據以上可以判斷是對應到什結束播放時插的 function，還是開始播放時插的 function</param>
        private void DelayMakePlayerSliderPlayThumbVisible(bool pauseVideoTime)
        {
            // Each call starts its own timer, and the bool travels in Tag; the thumb is made
            // visible 500 ms later, on the UI thread.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tag = pauseVideoTime;
            timer.Tick += new EventHandler(DelayMakePlayerSliderPlayThumbVisible_Tick);
            timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            timer.Start();
        }

        private void DelayMakePlayerSliderPlayThumbVisible_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // A sender that is not a timer, or a Tag that is not a bool, is ignored.
            if (timer == null || !(timer.Tag is bool))
            {
                return;
            }

            // Disabled and stopped so this runs once; the bool from Tag is passed on together with
            // true.
            timer.IsEnabled = false;
            timer.Stop(); // stop
            MakePlayerSliderPlayThumbVisibleMethod((bool)timer.Tag, true);
        }
    }
}
