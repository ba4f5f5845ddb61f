/*
 * Handles the playback side of the main window: choosing play and live sources through modal
 * dialogs, tracking removable drives, reacting to player-window events, and starting a background
 * diskmap search for a selected source. Devices picked from removable disks are grouped by disk
 * key in _DicRemovableDeviceList. A three-second DispatcherTimer removes every device whose disk
 * has vanished, and FileSystemWatchers drop list items whose .bwv file was deleted or renamed.
 * Selecting a play source clears the view, disables the controls and runs
 * SearchDeviceRecentDiskmap on a pool thread; PlaybackSearchDiskmapFinished later re-enables the
 * controls and starts playback. Methods ending in "Method" may be called from any thread and run
 * their UI work on the control's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Ui.Controls;
using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using Ui.Windows;
using MapControl;
using UiToolkit.Windows;


namespace Ui
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow: GlassWindow
    {
        /// <summary>
        /// set mdiChild thumb visibility
        /// </summary>
        /// <param name="pauseVideoTime">true if pause video time</param>
        /// <param name="alwaysVisible">true if thumb always visible</param>
        private void MakePlayerSliderPlayThumbVisibleMethod(bool pauseVideoTime, bool alwaysVisible)
        {
            // When already on the slider's UI thread, the change runs at once. From any other
            // thread it is queued with BeginInvoke and this returns before the change is made, so
            // an off-thread caller cannot assume the thumb state is applied on return. Every
            // "...Method" wrapper in this class follows this pattern.
            if (System.Threading.Thread.CurrentThread == this.PlayerSlider.Dispatcher.Thread)
            {
                this.MakePlayerSliderPlayThumbVisible(pauseVideoTime, alwaysVisible);
            }
            else
            {
                AsyncMakePlayerSliderPlayThumbVisible asyncMethod = this.MakePlayerSliderPlayThumbVisible;
                this.PlayerSlider.Dispatcher.BeginInvoke(asyncMethod, new object[] { pauseVideoTime, alwaysVisible });
            }
        }

        /// <summary>
        /// set mdiChild thumb visibility
        /// </summary>
        /// <param name="pauseVideoTime">true if pause video time</param>
        /// <param name="alwaysVisible">true if thumb always visible</param>
        private void MakePlayerSliderPlayThumbVisible(bool pauseVideoTime, bool alwaysVisible)
        {
            if (pauseVideoTime)
            {
                // The video-time status callback is paused around the property change and resumed
                // right after, so it is held off while PlayThumbAlwaysVisible changes. When
                // pauseVideoTime is false, the property is set with the callback left running.
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
                this.PlayerSlider.PlayThumbAlwaysVisible = alwaysVisible;
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
            }
            else
            {
                this.PlayerSlider.PlayThumbAlwaysVisible = alwaysVisible;
            }
        }

        /// <summary>
        /// Make playerSlider to specified date, when userControl catch status not just user real trigger
        /// </summary>
        /// <param name="inTime">playerSlider inTime</param>
        /// <param name="outTime">playerSlider outTime</param>
        /// <param name="specifiedDate">user specific datetime</param>
        private void MakePlayerSliderSpecifiedDateAsStartMethod(DateTime inTime, DateTime outTime, DateTime? specifiedDate)
        {
            if (System.Threading.Thread.CurrentThread == this.PlayerSlider.Dispatcher.Thread)
            {
                this.MakePlayerSliderSpecifiedDateAsStart(inTime, outTime, specifiedDate);
            }
            else
            {
                AsyncMakePlayerSliderSpecifiedDateAsStart asyncMethod = this.MakePlayerSliderSpecifiedDateAsStart;
                // The arguments are boxed into an object array in the delegate's parameter order;
                // a null specifiedDate is carried through unchanged.
                this.PlayerSlider.Dispatcher.BeginInvoke(asyncMethod, new object[] { inTime, outTime, specifiedDate });
            }
        }

        /// <summary>
        /// Make playerSlider to specified date, when userControl catch status not just user real trigger
        /// </summary>
        /// <param name="inTime">playerSlider inTime</param>
        /// <param name="outTime">playerSlider outTime</param>
        /// <param name="specifiedDate">user specific datetime</param>
        private void MakePlayerSliderSpecifiedDateAsStart(DateTime inTime, DateTime outTime, DateTime? specifiedDate)
        {
            // The in/out range is reset before the start-date flag and value are set.
            // specifiedDate may be null and is stored as given.
            ResetPlaySliderInOutTimeMethod(inTime, outTime);
            this.PlayerSlider.IsSpecifiedDateAsStart = true;
            this.PlayerSlider.SpecifiedDateAsStart = specifiedDate;
        }

        /// <summary>
        /// Opens the play-source dialog aligned to the player area and routes its select and delete
        /// events to the shared handlers. After the dialog closes, the removable devices it reports
        /// are merged into the tracked list.
        /// </summary>
        private void btnPlaySource_Click(object sender, RoutedEventArgs e)
        {
            // No dialog opens when the component check fails.
            if (!IsCheckComponentOk())
            {
                return;
            }

            Point dpiSetting = Share.GetSystemDpiSetting();

            // Custom source window
            AsyncDeviceHasCreatedWindow asyncMethod = this.IsContainedSpecifiedDevicePlayerWindow;
            AsyncDeviceHasCreatedListItem asyncListItemMethod = this.ModifySourceListBoxItem;
            SvsWindow win = new SvsWindow(asyncMethod, asyncListItemMethod);

            win.Owner = this;
            win.SelectedDeviceSource += new RelatedDeviceEventHandler(this.Window_SelectedDeviceSource);
            win.DeleteDeviceSource += new RelatedDeviceEventHandler(this.Window_DeleteDeviceSource);
            // The screen position from PointToScreen is multiplied by the system DPI factor from
            // Share before it becomes the dialog's Left and Top.
            win.Left = this.PlayerWindowBorder.PointToScreen(new Point(1, 0)).X * dpiSetting.X;
            win.Top = this.btnPlaySource.PointToScreen(new Point()).Y * dpiSetting.Y;

            // ShowDialog blocks until the dialog closes, so the removable list read next holds
            // everything the user picked in it.
            win.ShowDialog();

            // set this device list essential information
            this.UpdateRemovableDeviceList(win.RemovableDeviceList);
        }

        /// <summary>
        /// 更新移動裝置列表
        /// </summary>
        /// <param name="dicDeviceList"></param>
        private void UpdateRemovableDeviceList(Dictionary<string, Device> dicDeviceList)
        {
            // Null or empty input leaves the tracked list untouched and does not start the
            // detection timer.
            if (dicDeviceList == null || dicDeviceList.Count == 0)
            {
                return;
            }

            List<Device> devicesAtTheSameDisk;

            foreach (string key in dicDeviceList.Keys)
            {
                devicesAtTheSameDisk = new List<Device>();

                // A watcher is attached only for a key not yet tracked, and only when the new
                // device is a file source. The key itself is used as the watched path.
                if (!_DicRemovableDeviceList.ContainsKey(key))
                {
                    // New device added, attach file system watcher to listen.
                    if (dicDeviceList[key].Type == DeviceType.DEVICE_FILE)
                    {
                        this.RemovableDeviceWatcher(key);
                    }
                }

                // There are some situations which the new source device and the old source    
                // device are at the same disk, collect all devices and store into dictionary.
                if (_DicRemovableDeviceList.ContainsKey(key))
                {
                    // store all devices at same disk
                    if (_DicRemovableDeviceList[key][0].Type == dicDeviceList[key].Type)
                    {
                        // The existing list is kept only when its first device has the same type
                        // as the new one. For example, key "E:\" holding [file A] plus a new file
                        // B gives [A, B], while a new HDD device C on that key replaces it with
                        // [C].
                        devicesAtTheSameDisk = _DicRemovableDeviceList[key];
                    }

                    // Only store new version of source device.
                    _DicRemovableDeviceList.Remove(key);
                }

                // The old entry was removed above, so adding here leaves exactly one entry per
                // key, holding either the merged list or a fresh one-item list.
                devicesAtTheSameDisk.Add(dicDeviceList[key]);
                _DicRemovableDeviceList.Add(key, devicesAtTheSameDisk);
            }

            // Start detect removable device list timer
            this.StartDetectRemovableDeviceStatus();
        } 
        
        /// <summary>
        /// 開始偵測 移動式裝置列表狀態
        /// </summary>
        private void StartDetectRemovableDeviceStatus()
        {
            // A running timer is reused, so repeated updates never attach a second Tick handler.
            if (this._DetectRemovableDeviceListTimer != null)
            {
                return;
            }

            this._DetectRemovableDeviceListTimer = new DispatcherTimer();
            // DispatcherTimer ticks run on the dispatcher that created the timer, so the drive
            // check every three seconds runs on the UI thread.
            this._DetectRemovableDeviceListTimer.Interval = new TimeSpan(0, 0, 3);
            this._DetectRemovableDeviceListTimer.Tick += new EventHandler(this.DetectRemovableDeviceStatusTimer_Tick);
            this._DetectRemovableDeviceListTimer.Start();
        }

        /// <summary>
        /// 停止偵測 移動式裝置列表狀態
        /// </summary>
        private void StopDetectRemovableDeviceStatus()
        {
            this._DetectRemovableDeviceListTimer.Stop();
            // Clearing the field lets StartDetectRemovableDeviceStatus create a new timer the next
            // time devices are added.
            this._DetectRemovableDeviceListTimer = null;
        }

        /// <summary>
        /// 偵測設備移動狀態 Timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetectRemovableDeviceStatusTimer_Tick(object sender, EventArgs e)
        {
            // Retrieved all removable volumes
            Dictionary<String, List<Device>> disconnectedDevices = new Dictionary<string,List<Device>>(this._DicRemovableDeviceList);
            // The dictionary is copied first so present drives can be struck off the copy while
            // the tracked list stays intact. Any key left afterwards is a disk that no longer
            // appears among removable drives. Keys must match DriveInfo root names such as "E:\"
            // to be recognised.
            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo driveInfo in drives)
            {
                if (driveInfo.DriveType != DriveType.Removable)
                {
                    continue;
                }

                // The A: root is skipped even when it reports as removable, so a device tracked
                // under that key is treated as disconnected on every tick.
                if (driveInfo.RootDirectory.Name == "A:\\" )
                {
                    continue;
                }

                if (disconnectedDevices.ContainsKey(driveInfo.RootDirectory.Name))
                {
                    // Current device not lost.
                    disconnectedDevices.Remove(driveInfo.RootDirectory.Name);
                }
            }
            
            // left over removable device present the device are removed.
            foreach (string diskName in disconnectedDevices.Keys )
            {
                // The count is taken before the loop and index 0 is passed on every pass. This
                // hands each device on the disk to RemoveDeviceFromSourceListBox in turn, provided
                // each call takes the front entry off this list.
                int sameDeviceCount = this._DicRemovableDeviceList[diskName].Count;

                for (int index = 0; index < sameDeviceCount; index++)
                {
                    this.RemoveDeviceFromSourceListBox(this._DicRemovableDeviceList[diskName][0], ViewType.PLAY_VIEW);
                }

                // One error box is shown per missing disk, not one per device on it.
                MessageBoxEx.Show(this, "Device / Drive Not Found", "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Error);
            }

            // Stop timer if all removable devices are removed.
            if (this._DicRemovableDeviceList.Count == 0)
            {
                // Once nothing is tracked the timer stops; a later UpdateRemovableDeviceList with
                // new devices starts it again.
                this.StopDetectRemovableDeviceStatus();
            }
        }

        /// <summary>
        /// 監聽移動式裝置(D:\)資料夾名稱
        /// </summary>
        private void RemovableDeviceWatcher(string path)
        {
            // Reports deletions and renames of .bwv files anywhere under the device path,
            // including subfolders.
            FileSystemWatcher fsWatcher = new FileSystemWatcher();

            fsWatcher.Path = path;
            fsWatcher.Filter = "*.bwv";
            fsWatcher.IncludeSubdirectories = true;
            fsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            fsWatcher.Deleted += new FileSystemEventHandler(this.FsWatcher_Deleted);
            fsWatcher.Renamed += new RenamedEventHandler(this.FsWatcher_Renamed);
            fsWatcher.Error += new ErrorEventHandler(this.FsWatcher_Error);
            fsWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// FileSystemWatcher raises its events on a thread-pool thread, so the handler hands the
        /// deleted file's full path to the list box's dispatcher instead of touching the UI
        /// directly.
        /// </summary>
        private void FsWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            AsyncSyncRemovableDeviceWithLbPlaySource asyncMethod = this.SyncRemovableDeviceWithLbPlaySource;
            this.LbPlaySource.Dispatcher.BeginInvoke(asyncMethod, new object[] { e.FullPath });
        }

        private void FsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            AsyncSyncRemovableDeviceWithLbPlaySource asyncMethod = this.SyncRemovableDeviceWithLbPlaySource;
            // For a rename the old path is passed, because that is the key the device was listed
            // under.
            this.LbPlaySource.Dispatcher.BeginInvoke(asyncMethod, new object[] { e.OldFullPath });
        }

        /// <summary>
        /// Watcher errors are ignored; nothing is shown or logged.
        /// </summary>
        private void FsWatcher_Error(object sender, ErrorEventArgs e)
        {
        }

        /// <summary>
        /// Finds the play-source item whose device key equals the given path, reports it as not
        /// found and removes it. With no match, nothing happens.
        /// </summary>
        private void SyncRemovableDeviceWithLbPlaySource(string filePath)
        {
            Device device = null;

            // Every item is scanned without stopping early, so if several devices share the key,
            // the last one wins.
            foreach (ListBoxItem lbItem in this.LbPlaySource.Items)
            {
                if (lbItem.Tag != null && (lbItem.Tag as Device).Key == filePath)
                {
                    device = lbItem.Tag as Device;
                }
            }

            if (device != null)
            {
                MessageBoxEx.Show(this, string.Format("{0} Is Not Found", device.Key), "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Error);
                this.RemoveDeviceFromSourceListBox(device, ViewType.PLAY_VIEW);
            }
        }

        /// <summary>
        /// Gets the snapshot path.
        /// </summary>
        /// <returns></returns>
        private string GetSnapshotPath()
        {
            // The temp path is used as a raw prefix, so it needs a trailing separator for the
            // viewer folder name to join correctly.
            const string format = "{0}VALRADOR Image Viewer\\TempBMP{1}.bmp";
            string dateString = Share.GetTempPath();
            // The index cycles through five file names, so old snapshots are overwritten in turn.
            // For example, snapshotIndex 7 gives 7 % 5 = 2, which selects TempBMP2.bmp and leaves
            // the index at 8.
            return string.Format(format, dateString, snapshotIndex++ % 5);
        }

        /// <summary>
        /// Playbacks the window snaped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs">RoutedEventArgs</see> instance containing the event data.</param>
        private void PlaybackMdiChild_Snaped(object sender, RoutedEventArgs e)
        {
            // Only a player window hosting a PlayerLayout with a device can take a snapshot;
            // anything else is ignored.
            MdiChild chlid = sender as MdiChild;
            if (chlid == null || !(chlid.Content is PlayerLayout))
            {
                return;
            }

            // Get source info
            Device device = (chlid.Content as PlayerLayout).Device;
            if (device == null)
            {
                return;
            }

            MetadataParse meta = SDKShell.GetMetadataParseForPlayerWindow(device, ViewType.PLAY_VIEW);
            // frame_time:
            //     Specifies the camera-captured time of camera index 0, in 32-bit POSIX
            //     (UNIX) time stamp format.
            SNAPSHOT_INFO metadata = new SNAPSHOT_INFO();
            // NowTime is converted to a POSIX timestamp and cast to a 32-bit unsigned value.
            metadata.frame_time = (uint)Share.ConvertToTimeStamp(meta.NowTime);
            // Vehicle ID and company are copied only when non-null; otherwise those fields keep
            // the defaults of the new struct.
            if(meta.VehicleID != null)
            {
                metadata.vehicle_id = meta.VehicleID;
            }
            if(meta.Company != null)
            {
                metadata.company_name = meta.Company;
            }

            // Take snapshot and to stored image, display the image and close it
            string picturePath = GetSnapshotPath();
            // The SDK writes the snapshot with its metadata to the rotating path, and the viewer
            // is then launched on that same file.
            SDKShell.DeviceSnapshoted(device, ViewType.PLAY_VIEW, picturePath, metadata);

            OpenImageViewer(picturePath);
        }

        /// <summary>
        /// Opens the image viewer.
        /// </summary>
        private void OpenImageViewer(string path)
        {
            try
            {
                // A missing file is logged instead of opened. Any exception from starting the
                // viewer is caught and dropped, so a failed launch never reaches the snapshot
                // handler.
                if (File.Exists(path))
                {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.CreateNoWindow = false;
                    // The viewer program is named by a relative path, so it resolves against the
                    // process's current directory. The image path is quoted so a path with spaces
                    // arrives as one argument.
                    startInfo.FileName = @"VALRADOR Image Viewer\VALRADOR Image Viewer";
                    startInfo.Arguments = "\"" + path + "\"";
                    System.Diagnostics.Process.Start(startInfo);
                }
                else
                {
                    WriteToLog(string.Format("OpenImageViewer() path:{0} is invalid.", path));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> 當 Player Window Highlighted 時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaybackMdiChild_GotHighlighted(object sender, RoutedEventArgs e)
        {
            MdiChild window = sender as MdiChild;
            // Only a player window with a PlayerLayout and a device updates the current device.
            if (window == null || !(window.Content as PlayerLayout is PlayerLayout))
            {
                return;
            }

            // Get source info
            Device device = (window.Content as PlayerLayout).Device;
            if (device == null)
            {
                return;
            }

            // 紀錄$PlayerWindow正在開啟的$Device
            if (_CurrentPlayingDevice == null || _CurrentPlayingDevice.Key != device.Key)
            {
                // The field is replaced only when the key differs, so re-highlighting the same
                // device keeps the existing object. Highlights for all other devices are then
                // reset.
                _CurrentPlayingDevice = device;
            }

            // 將非正在開啟的device, 除去event item highlight
            this.ResetContainedHighlightedPlayerWindowDevice(device);
        }

        /// <summary> 當 Player Window closed 時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaybackMdiChild_Closed(object sender, RoutedEventArgs e)
        {
            MdiChild window = sender as MdiChild;
            if (window == null || !(window.Content as PlayerLayout is PlayerLayout))
            {
                return;
            }

            PlayerLayout layout = window.Content as PlayerLayout;

            // Clear data binding
            MetadataBinding.ClearSecondTitleBinding(window);
            // The window's own title bindings are cleared on every close; the shared bindings
            // below are released only when this was the last player window.
            MetadataBinding.ClearThirdTitleBinding(window);

            // detect player window
            if (this.IsContainedAnyDevicePlayerWindow())
            {
                // If is containing another player window
                return;
            }

            // Clear binding
            SDKBinding.ClearNowTimeBinding(this.PlayerSlider);
            // Reached only when no player window remains. The slider time binding and the company
            // and vehicle ID text bindings are released so they stop following the closed source.
            MetadataBinding.ClearCompanyBinding(this.TxtCompany);
            MetadataBinding.ClearVehicleIDBinding(this.TxtVehcileID);

            // Clear contained child
            this.ClearContainerAllReliantWindows();

            // Enabled source listbox
            this.EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, true);
            this.ClearPlaySliderChildMethod();
            // Passes on whether the window was closed through its own button.
            this.ClearPlaySliderValue(window.IsClosedByClickButton);

            // Disabled mainWindow.playerControls
            this.SetPlayerControlsMethod(false, true, false, false, false);
        }

        /// <summary>
        /// 當 Source ListBoxItem 被左鍵點擊時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaybackListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lbItem = sender as ListBoxItem;
            if (lbItem == null)
            {
                return;
            }

            // 如果設備不是正在$PlaybackPlayerWindow中開啟
            if (!this.IsCurrentDevicePlaying(lbItem.Tag as Device))
            {
                // Clicking the device that is already playing does nothing. Otherwise the current
                // playback stops before the new source starts, and MemoryMaxWorkingSet runs
                // afterwards.
                this.StopDevicePlayback(_CurrentPlayingDevice, ViewType.PLAY_VIEW);
                this.PlaybackSelectedSourceItem(lbItem.Tag as Device);
                MemoryMaxWorkingSet();
            }
        }

        /// <summary>
        /// device is online 
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>true, if online</returns>
        private bool IsOnlineDevice(Device device)
        {
            // Only a DVR device with an IP can be online; any other device returns false without
            // looking at the list.
            if (device == null
                || device.Type != DeviceType.DEVICE_DVR
                || device.Dvr == null
                || device.Dvr.IP == null)
            {
                return false;
            }

            bool isOnline = false;

            // A device counts as online if any connection handle's IP is its IP.
            lock (this._OnlineDeviceList)
            foreach (uint handle in this._OnlineDeviceList.Keys)
            {
                // _OnlineDeviceList maps connection handles to IP strings and is locked while
                // scanned. The first handle whose IP equals the device's IP makes the result true.
                if (this._OnlineDeviceList[handle] == device.Dvr.IP)
                {
                    isOnline = true;
                    break;
                }
            }

            return isOnline;
        }

        /// <summary>
        /// 偵測目標主機是否在線上
        /// </summary>
        /// <param name="device">The dvr device.</param>
        /// <returns></returns>
        private bool IsDvrOnline(Device device)
        {
            // Non-DVR sources are not pinged and always count as reachable.
            if (device.Type != DeviceType.DEVICE_DVR)
            {
                return true;
            }

            bool isOnline = false;
            string ip = device.Dvr.IP;

            Ping ping = new Ping();
            // The ping waits up to 2000 ms and blocks the calling thread for that time. On failure
            // a message box names the device before false is returned.
            PingReply reply = ping.Send(ip, 2000);
            if (reply != null && reply.Status == IPStatus.Success)
            {
                isOnline = true;
            }

            if (!isOnline)
            {
                MessageBoxEx.Show(this, string.Format("Connect to DVR <{0}> failed !", device.Name), "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Error);
            }

            return isOnline;
        }

        /// <summary>
        /// 偵測目標主機是否在線上
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <returns></returns>
        private bool IsDvrOnline(string ip)
        {
            bool isOnline = false;

            Ping ping = new Ping();
            // Same two-second ping as the overload above, but a failure returns false without any
            // message.
            PingReply reply = ping.Send(ip, 2000);
            if (reply != null && reply.Status == IPStatus.Success)
            {
                isOnline = true;
            }

            return isOnline;
        }

        /// <summary>
        /// 取得正在播放的裝置
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        private bool IsCurrentDevicePlaying(Device device)
        {
            // Returns false when the container has no children, even if _CurrentPlayingDevice
            // still holds a device. Otherwise only the keys are compared.
            if (this.PlayerContainer.Children.Count == 0
                || _CurrentPlayingDevice == null)
            {
                return false;
            }

            return _CurrentPlayingDevice.Key == device.Key;
        }
        
        /// <summary>
        /// 檢查device是否已經在Container中開啟
        /// </summary>
        /// <param name="deviceKey">device unique key.</param>
        /// <returns>True, Device is opened.</returns>
        private bool IsOpenedWindowDevice(string deviceKey)
        {
            bool isOpenedDevice = false;

            // Stops at the first player window whose device key matches; windows without a
            // PlayerLayout or a device are passed over.
            foreach (MdiChild window in this.PlayerContainer.Children)
            {
                if (window.Content as PlayerLayout is PlayerLayout)
                {
                    PlayerLayout layout = window.Content as PlayerLayout;
                    if (layout.Device != null && layout.Device.Key == deviceKey)
                    {
                        isOpenedDevice = true;
                        break;
                    }
                }
            }

            return isOpenedDevice;
        }

        /// <summary>
        /// 取得正在顯示的device
        /// </summary>
        /// <returns></returns>
        private Device GetCurrentPlayingDevice()
        {
            // Unlike _CurrentPlayingDevice, this returns the device of the first PlayerLayout in
            // the container's child order. It returns null when there is none or that layout has
            // no device.
            if (this.PlayerContainer.Children.Count == 0)
            {
                return null;
            }

            PlayerLayout firstOpenedLayout = null;
            foreach (MdiChild window in this.PlayerContainer.Children)
            {
                if (window.Content as PlayerLayout is PlayerLayout)
                {
                    firstOpenedLayout = window.Content as PlayerLayout;
                    break;
                }
            }

            if (firstOpenedLayout == null || firstOpenedLayout.Device == null)
            {
                return null;
            }

            return firstOpenedLayout.Device;
        }

        /// <summary>
        /// 當 Source ListBoxItem 被右鍵滑鼠左鍵下壓時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaybackListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lbItem = sender as ListBoxItem;
            if (lbItem != null)
            {
                // Create a contextmenu
                Device device = lbItem.Tag as Device;

                // Marking the event handled stops the right-button press from routing further, and
                // a new menu is built on every press.
                e.Handled = true;
                lbItem.ContextMenu = this.CreateRemoveContextMenu(device, ViewType.PLAY_VIEW);
            }
        }

        /// <summary>
        /// 刪除按鈕選單, 刪除指定的device清單
        /// </summary>
        /// <param name="device"></param>
        /// <param name="viewType"></param>
        private ContextMenu CreateRemoveContextMenu(Device device, ViewType viewType)
        {
            // Create contextmenu
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Width = 120;
            contextMenu.BorderThickness = new Thickness(1);

            // Create container
            ListBox container = new ListBox();
            // The menu entries are ListBoxItems inside a ListBox placed in the ContextMenu, and
            // each acts on its Selected event rather than a click.
            container.Margin = new Thickness(-22, -2, -18, -2);
            container.BorderThickness = new Thickness(1);
            contextMenu.Items.Add(container);

            // Create Edit item
            object[] editItemRelatedParams = { device, viewType };
            object[] removeItemRelatedParams = { device, viewType };
            object[] removeAllItemRelatedParams = { device, viewType };

            // Every entry's Tag holds the same {device, viewType} pair, which the handlers read
            // back as index 0 and 1. EDIT is added only for DVR devices, so other types get just
            // REMOVE and REMOVE ALL.
            ListBoxItem container_item = new ListBoxItem();
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                container_item.Tag = removeItemRelatedParams;
                container_item.Content = "EDIT";
                container_item.HorizontalContentAlignment = HorizontalAlignment.Center;
                container.Items.Add(container_item);
                container_item.Selected += new RoutedEventHandler(this.MenuItemEdit_Click);
            }

            // Create Remove item
            container_item = new ListBoxItem();
            container_item.Tag = removeItemRelatedParams;
            container_item.Content = "REMOVE";
            container_item.HorizontalContentAlignment = HorizontalAlignment.Center;
            container.Items.Add(container_item);
            container_item.Selected += new RoutedEventHandler(this.MenuItemRemove_Click);

            // Create Remove all item
            container_item = new ListBoxItem();
            container_item.Tag = removeAllItemRelatedParams;
            container_item.Content = "REMOVE ALL";
            container_item.HorizontalContentAlignment = HorizontalAlignment.Center;
            container.Items.Add(container_item);
            container_item.Selected += new RoutedEventHandler(this.MenuItemRemoveAll_Click);

            // Focus moves to the main window before the menu is returned.
            this.Focus();
            return contextMenu;
        }

        /// <summary>
        /// 當contextmenu點選編輯按鈕被點選時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemEdit_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem menuItem = sender as ListBoxItem;
            // The Tag must be the two-element array set in CreateRemoveContextMenu; the second
            // element is unboxed as ViewType.
            object[] relatedParams = menuItem.Tag as object[];
            Device device = relatedParams[0] as Device;
            ViewType viewType = (ViewType)relatedParams[1];

            this.EditDeviceFromSourceListBox(device, viewType);
        }

        /// <summary>
        /// 當contextmenu點選刪除按鈕被點選時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemRemove_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem menuItem = sender as ListBoxItem;
            object[] relatedParams = menuItem.Tag as object[];
            Device device = relatedParams[0] as Device;
            ViewType viewType = (ViewType)relatedParams[1];

            // _RemovingDevice holds the device only while the removal call runs and is null again
            // afterwards.
            this._RemovingDevice = device;
            this.RemoveDeviceFromSourceListBox(device, viewType);
            this._RemovingDevice = null;
        }

        /// <summary>
        /// 當contextmenu點選Remove all按鈕被點選時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem menuItem = sender as ListBoxItem;
            object[] relatedParams = menuItem.Tag as object[];
            // REMOVE ALL uses only the view type from the Tag; the device stored with it is
            // ignored.
            ViewType viewType = (ViewType)relatedParams[1];

            if (viewType == ViewType.PLAY_VIEW)
            {
                int count = this.LbPlaySource.Items.Count;
                // Walks from the last index down to 0, so the indices still to visit stay valid if
                // each removal drops its item from the list. With three items the order is 2, 1,
                // 0.
                for (int index = count - 1; index >= 0; index--)
                {
                    ListBoxItem item = this.LbPlaySource.Items[index] as ListBoxItem;
                    this._RemovingDevice = item.Tag as Device;
                    this.RemoveDeviceFromSourceListBox(item.Tag as Device, ViewType.PLAY_VIEW);
                }
            }
            else if (viewType == ViewType.LIVE_VIEW)
            {
                int count = this.LbLiveSource.Items.Count;
                for (int index = count - 1; index >= 0; index--)
                {
                    ListBoxItem item = this.LbLiveSource.Items[index] as ListBoxItem;
                    this._RemovingDevice = item.Tag as Device;
                    this.RemoveDeviceFromSourceListBox(item.Tag as Device, ViewType.LIVE_VIEW);
                }
            }

            // _RemovingDevice is updated for each item and cleared once, after whichever list was
            // processed.
            this._RemovingDevice = null;
        }

        /// <summary>
        /// 回復主畫面播放參數
        /// </summary>
        private void ResetMainParam()
        {
            // Puts the playback flags back to their start state: no removal pending, the next play
            // counted as first, audio unmuted and the slider cleared.
            _IsRemovedDevice = false;
            _IsFirstPlay = true;
            _RemovingDevice = null;
            _IsAudioMute = false;
            ClearPlaySliderValue(true);
        }

        /// <summary>
        /// 當 Source ListBoxItem Selectd 時 呼叫
        /// </summary>
        /// <param name="device">The device info to play</param>
        private void PlaybackSelectedSourceItem(Device device)
        {
            // A new selection is ignored while a diskmap search runs; the flag is cleared only in
            // PlaybackSearchDiskmapFinished.
            if (this._IsSearchDiskmap)
            {
                return;
            }

            // Reset necessary varient
            this.ResetMainParam();

            // Reset sdk shell param
            SDKShell.ResetSDKShellParam();
            
            // Enabled event filter button status
            this.PlaybackContainerChildrenUpdated(null, false);
            // All of this clearing runs before the null check, so passing null empties the play
            // view without starting a search.
            this.ClearContainerAllPlayerWindows(ViewType.PLAY_VIEW);
            this.ClearEventTreeMethod(this.tvEvent);
            this.ClearEventTreeMethod(this.tvEventFilter);
            this.ClearPlaySliderValue(true);
            this.ResetAudioStatusMethod(false);
            this.SetPlayerControlsMethod(false, true, false, false, false);
            this.UpdateDayButtonInMonthMethod(this.calendarPlay, this.calendarPlay.DisplayDate, true, null);

            if (device == null)
            {
                return;
            }

            this.PlaybackSearchDiskmapStarted(true, device);
            AsyncSearchDeviceRecentDiskmap asyncMethod = this.SearchDeviceRecentDiskmap;
            // Delegate BeginInvoke runs SearchDeviceRecentDiskmap on a thread-pool thread. The
            // device is passed both as the argument and as the async state that
            // PlaybackSearchDiskmapFinished reads. That callback also runs off the UI thread,
            // which is why it uses the dispatcher-aware helpers.
            asyncMethod.BeginInvoke(device, true, this.PlaybackSearchDiskmapFinished, device);
        }

        /// <summary>
        /// search diskmap started
        /// </summary>
        /// <param name="resetFilterTree">true if reset filter tree</param>
        /// <param name="device">The device.</param>
        private void PlaybackSearchDiskmapStarted(bool resetFilterTree, Device device)
        {
            // Binding loading status
            SDKBinding.CreateStatusTextBinding(this.lcCalendarPlay, CallbackType.STATUS_DISKMAP);
            // The SDK's start-invoke callback is pointed at this window before the search begins.
            SDKShell.StartInvokeCallback = new StartInvokeCallbackMethod(this.SDKShellStartInvokeCallback);

            // Threads and Controls modify
            this._IsSearchDiskmap = true;

            // Set Control
            this.EnabledTabItemMethod(this.tabLiveView, false);
            // The live-view tab, source button, list items, filter button, calendar and event tree
            // are disabled while the search runs. The calendar's loading indicator is shown with
            // its cancel button off.
            this.EnabledButtonMethod(this.btnPlaySource, false);
            this.EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, false);
            this.EnabledButtonMethod(this.btnSearchFilter, false);
            this.EnabledCalendarMethod(this.calendarPlay, false);
            this.EnabledEventTreeMethod(this.tvEvent, false);

            this.lcCalendarPlay.SetVisible(true);
            this.lcCalendarPlay.SetCancelEnabled(false);

            // Display status message
            string msg = GetStatusMessage(device.Type);            
            // The message depends on the device type; an unlisted type shows an empty message.
            this.OpenStatusMessageMethod(msg);

            // Search Filter Tree
            if (resetFilterTree)
            {
                // With resetFilterTree false, both trees and the filter button keep their current
                // state.
                this.ResetSearchFilterButtonStatus(false);

                this.ClearEventTreeMethod(this.tvEvent);
                this.ClearEventTreeMethod(this.tvEventFilter);
            }
        }

        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private string GetStatusMessage(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.DEVICE_DVR:
                    return "Searching for device...";
                case DeviceType.DEVICE_FILE:
                    return "Reading file...";
                case DeviceType.DEVICE_HDD:
                    return "Reading disk...";
                case DeviceType.DEVICE_MULTI_FILE:
                    return "Reading files...";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// search device recent diskmap finished
        /// </summary>
        /// <param name="ir">The ir.</param>
        private void PlaybackSearchDiskmapFinished(IAsyncResult ir)
        {
            // Search device diskmap is not running
            this._IsSearchDiskmap = false;

            // The cancel flag is read and cleared together, so a cancel affects only the search
            // that just finished.
            bool isCanceled = this._IsCancelSearchDiskmap;
            this._IsCancelSearchDiskmap = false;

            // device is passing
            Device argDevice = ir.AsyncState as Device;

            // Controls modify
            if (argDevice == null || argDevice.Type != DeviceType.DEVICE_MULTI_FILE)
            {
                // For multi-file sources the controls stay disabled and the status message stays
                // open after the search. Every other type, and a missing state, gets them back.
                this.EnabledTabItemMethod(this.tabLiveView, true);
                this.EnabledButtonMethod(this.btnPlaySource, true);
                this.EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, true);
                this.EnabledCalendarMethod(this.calendarPlay, true);
                this.EnabledEventTreeMethod(this.tvEvent, true);

                this.CloseStatusMessageMethod();
            }

            this.lcCalendarPlay.SetVisible(false);
            // The IAsyncResult is cast to the remoting AsyncResult to reach the delegate that
            // started the search. If that fails or the search was canceled, the method returns
            // before EndInvoke.
            System.Runtime.Remoting.Messaging.AsyncResult ar = ir as System.Runtime.Remoting.Messaging.AsyncResult;
            AsyncSearchDeviceRecentDiskmap asyncMethod = ar == null ? null : ar.AsyncDelegate as AsyncSearchDeviceRecentDiskmap;
            // If canceled specific search diskmap
            if (asyncMethod == null || isCanceled)
            {
                return;
            }

            // If occur error, show error message box and return
            if (!SDKShell.IsDeviceSourceValid())
            {
                // When the SDK reports the source as invalid, the status message is closed and no
                // playback starts.
                this.CloseStatusMessageMethod();
                return;
            }

            // EndInvoke returns the device produced by the search, which is then played from the
            // date chosen in the calendar.
            Device device = asyncMethod.EndInvoke(ir);
            this.PlaybackByCalendarSelectedDateMethod(device);
        }

        /// <summary>
        /// enabled treeview
        /// </summary>
        /// <param name="treeView">treeView control object</param>
        /// <param name="isEnabled">true if enabled all items</param>
        private void EnabledEventTreeMethod(TreeView treeView, bool isEnabled)
        {
            if (System.Threading.Thread.CurrentThread == treeView.Dispatcher.Thread)
            {
                this.EnabledEventTree(treeView, isEnabled);
            }
            else
            {
                AsyncEnabledEventTree asyncMethod = this.EnabledEventTree;
                treeView.Dispatcher.BeginInvoke(asyncMethod, new object[] { treeView, isEnabled });
            }
        }

        /// <summary>
        /// enabled treeview
        /// </summary>
        /// <param name="treeView">treeView control object</param>
        /// <param name="isEnabled">true if enabled all items</param>
        private void EnabledEventTree(TreeView treeView, bool isEnabled)
        {
            // The tree is locked with Monitor while its root items are toggled; WPF carries a
            // false IsEnabled down to their children.
            System.Threading.Monitor.Enter(treeView);
            foreach (TreeViewItem node in treeView.Items)
            {
                node.IsEnabled = isEnabled;
            }
            System.Threading.Monitor.Exit(treeView);
        }

        /// <summary>
        /// clear treeview items
        /// </summary>
        /// <param name="treeView">treeView control object</param>
        private void ClearEventTreeMethod(TreeView treeView)
        {
            if (System.Threading.Thread.CurrentThread == treeView.Dispatcher.Thread)
            {
                this.ClearEventTree(treeView);
            }
            else
            {
                AsyncClearEventTree asyncMethod = this.ClearEventTree;
                treeView.Dispatcher.BeginInvoke(asyncMethod, new object[] { treeView });
            }
        }

        /// <summary>
        /// clear treeview items
        /// </summary>
        /// <param name="treeView">treeView control object</param>
        private void ClearEventTree(TreeView treeView)
        {
            // Removes every item, leaving the tree empty.
            treeView.Items.Clear();
        }

        /// <summary>
        /// expand expander
        /// </summary>
        /// <param name="exp">object</param>
        /// <param name="isExpand">true if expanded</param>
        private void ExpandExpanderMethod(Expander exp, bool isExpand)
        {
            if (System.Threading.Thread.CurrentThread == exp.Dispatcher.Thread)
            {
                this.ExpandExpander(exp, isExpand);
            }
            else
            {
                AsyncExpandExpander asyncMethod = this.ExpandExpander;
                exp.Dispatcher.BeginInvoke(asyncMethod, new object[] { exp, isExpand });
            }
        }

        /// <summary>
        /// expand expander
        /// </summary>
        /// <param name="exp">object</param>
        /// <param name="isExpand">true if expanded</param>
        private void ExpandExpander(Expander exp, bool isExpand)
        {
            exp.IsExpanded = isExpand;
        }

        /// <summary>
        /// 當 LiveSourceBtn 被點擊時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLiveSource_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the play-source dialog, no removable-device list is merged after this dialog
            // closes.
            if (!IsCheckComponentOk())
            {
                return;
            }

            Point dpiSetting = Share.GetSystemDpiSetting();

            // 創建$SourcceSelectedWindow
            AsyncDeviceHasCreatedWindow asyncMethod = this.IsContainedSpecifiedDevicePlayerWindow;
            AsyncDeviceHasCreatedListItem asyncListItemMethod = this.ModifySourceListBoxItem;
            // The live-source dialog is built for LIVE_VIEW and shares the select and delete
            // handlers with the play-source dialog.
            RdWindow rdWindow = new RdWindow(ViewType.LIVE_VIEW, asyncMethod, asyncListItemMethod);

            rdWindow.Owner = this;
            rdWindow.SelectedDvrSource += new RelatedDeviceEventHandler(this.Window_SelectedDeviceSource);
            rdWindow.DeleteDvrSource += new RelatedDeviceEventHandler(this.Window_DeleteDeviceSource);
            rdWindow.Left = this.PlayerWindowBorder.PointToScreen(new Point(3, 0)).X * dpiSetting.X;
            rdWindow.Top = this.btnLiveSource.PointToScreen(new Point()).Y * dpiSetting.Y;

            rdWindow.ShowDialog();
        }

        /// <summary>
        /// 檢查 live view Play view data type count 是否大於最大限制
        /// </summary>
        /// <returns>true, invalid</returns>
        private bool IsLiveViewLimit(int addCount)
        {
            // Counts only windows hosting a PlayerLayout. The result is true when adding addCount
            // more would go past LIVE_VIEW_LIMIT_COUNT; for example, 3 open windows plus addCount
            // 2 give 5, which is over any limit below 5.
            int windowColumn = 0;
            foreach (MdiChild window in this.PlayerContainer.Children)
            {
                if(window.Content as PlayerLayout is PlayerLayout)
                {
                    windowColumn++;
                }
            }

            return windowColumn + addCount > LIVE_VIEW_LIMIT_COUNT;
        }

        /// <summary>
        /// 當 Source ListBoxItem 被滑鼠左鍵雙點擊時 呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveViewListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless the item carries a Device and no device is loading all player
            // windows.
            ListBoxItem lbItem = sender as ListBoxItem;
            // check is valid device
            if(lbItem == null || !(lbItem.Tag is Device) || this._IsDeviceLoadingAllPlayerWindows)
            {
                return;
            }

            Device device = lbItem.Tag as Device;
            // A clone of the device is taken before the asynchronous call.
            Device arg_device = device.Clone();

            // Controls modify
            this.EnabledTabItemMethod(this.tabPlayBack, false);
            this.EnabledButtonMethod(this.btnLiveSource, false);
            this.EnabledSourceListBoxItemsMethod(ViewType.LIVE_VIEW, false);
            this.OpenStatusMessageMethod(string.Format("Connecting to {0}__{1}", device.CompanyName, device.VehicleID));
            // The playback tab, live source button and list are disabled and a connecting message
            // shown before the lookup starts.
            SDKShell.ResetSDKShellParam();

            AsyncGetDeviceInfo asyncMethod = SDKShell.GetDeviceInfo;
            // bind result arg device
            Object itemArray = new object[] { asyncMethod, arg_device, device };
            // GetDeviceInfo runs on a thread-pool thread with device passed by ref. The state
            // array carries the delegate for EndInvoke plus the clone and the original device, for
            // LiveViewGetDeviceInfoFinished to unpack.
            asyncMethod.BeginInvoke(ref device, this.LiveViewGetDeviceInfoFinished, itemArray);
        }
        
    }
}
