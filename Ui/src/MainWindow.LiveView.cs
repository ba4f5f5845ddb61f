/*
 * Drives the live-view side of the main window and the playback toolbar. It finishes an
 * asynchronous device-info request, opens player windows for a device's channels, reacts to events
 * raised by those windows, and handles the search-filter, time-scale, save-video and play/pause
 * buttons. A device-info result arrives on a callback thread and is queued on the Dispatcher into
 * StartLiveView. StartLiveView creates the windows, then waits on a background thread for
 * _IsDeviceLoadingAllPlayerWindows to clear before LiveviewVideoFinished re-enables the tab,
 * source button and source list. Player-window handlers share _LiveviewHighlightedDevice and
 * _CurrentPlayingDevice, compared by device Key. The search filter's latched state lives in
 * btnSearchFilter.Tag, the cancel button's visibility and _IsActiveSearch, which
 * ResetSearchFilterButtonStatus always sets together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Windows.Controls;
using UiToolkit.Controls;
using UiToolkit.Windows;
using Ui.Controls;
using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using Ui.Windows;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using DataFormats = System.Windows.DataFormats;
using DataFormat = System.Windows.DataFormat;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using FlowDirection = System.Windows.FlowDirection;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using ListView = System.Windows.Controls.ListView;
using ListViewItem = System.Windows.Controls.ListViewItem;
using MdiChild = Ui.Systems.MdiChild;
using MdiChildCollection = System.Collections.ObjectModel.ObservableCollection<Ui.Systems.MdiChild>;
using MdiControl = Ui.Systems.MdiContainer;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using RichTextBox = System.Windows.Controls.RichTextBox;
using SearchOption = System.IO.SearchOption;
using Size = System.Windows.Size;

namespace Ui
{
    public partial class MainWindow
	{
        /// <summary>
        /// Completion callback for an AsyncGetDeviceInfo call whose AsyncState is an object array
        /// holding the delegate, the previously shown device and the requested device, in that
        /// order. A state that is not an object array is ignored.
        /// </summary>
        private void LiveViewGetDeviceInfoFinished(IAsyncResult ir)
        {
            object[] objs = ir.AsyncState as object[];
            if (objs != null)
            {
                MainWindow.AsyncGetDeviceInfo d = objs[0] as MainWindow.AsyncGetDeviceInfo;
                Device previousDevice = objs[1] as Device;
                Device device = objs[2] as Device;

                // EndInvoke hands back the filled-in device through the ref argument. A false
                // result means the request failed, so the playback tab, live-source button and
                // live-source list are re-enabled and the status message is closed, without any
                // window being created.
                if (!d.EndInvoke(ref device, ir))
                {
                    CloseStatusMessageMethod();
                    EnabledTabItemMethod(tabPlayBack, true);
                    EnabledButtonMethod(btnLiveSource, true);
                    EnabledSourceListBoxItemsMethod(ViewType.LIVE_VIEW, true);

                    return;
                }

				// A delegate's completion callback can run off the UI thread, so StartLiveView,
				// which touches controls, is queued on the window's Dispatcher instead of being
				// called here.
				Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new MainWindow.GeneralVoidDelegate(delegate()
                    {
                        StartLiveView(device, previousDevice);
                    }));
            }
        }

        /// <summary>
        /// Starts live view only if at least one DVR-enabled channel of the device still has no
        /// live-view window. Otherwise it just restores the controls and closes the status message.
        /// ResetDeviceShownInfo runs first in both cases.
        /// </summary>
        private void StartLiveView(Device device, Device previousDevice)
        {
            List<int> dvrEnabledCHList = SDKShell.GetDvrEnabledCHList(device);

            ResetDeviceShownInfo(previousDevice, device, ViewType.LIVE_VIEW);

            Nullable<bool> isAllCHCreatedWindows = true;
            // Channels are numbered from 1 here but stored zero-based. For example, with
            // ChannelNum 4, enabled list {0, 2} and a window only for index 0: index 1 has no
            // window but is not enabled, and index 2 has no window and is enabled, so the flag
            // turns false and the loop stops.
            for (byte ch = 1; ch <= device.ChannelNum; ch++)
            {
                // A clone carries the channel index into the window check, so the device passed in
                // is not the object whose CurrentChannel is set.
                Device cd = device.Clone();
                cd.CurrentChannel = (byte)(ch - 1);
                if (SDKShell.IsDeviceCurrentCHCreateWindow(cd, ViewType.LIVE_VIEW))
                {
                    continue;
                }

                if (dvrEnabledCHList.Contains(cd.CurrentChannel))
                {
                    isAllCHCreatedWindows = false;
                    break;
                }
            }

            // At least one enabled channel lacks a window, so the slider and metadata bindings are
            // made before the windows are created.
            if (!isAllCHCreatedWindows.HasValue || !isAllCHCreatedWindows.Value)
            {
                LiveviewVideoStarted();

                if (CreateDevicePlayerWindow(device, ViewType.LIVE_VIEW))
                {
					// Delegate BeginInvoke runs the polling wait on a thread-pool thread, so the
					// UI thread is not blocked. When the wait ends, the
					// LiveviewVideoFinished(IAsyncResult) overload re-enables the controls. If
					// window creation fails, the controls are re-enabled at once instead.
					MainWindow.AsyncLiveviewDeviceLoadedAllPlayerWindows d = new MainWindow.AsyncLiveviewDeviceLoadedAllPlayerWindows(LiveviewDeviceLoadedAllPlayerWindows);
                    d.BeginInvoke(new AsyncCallback(LiveviewVideoFinished), null);
                }
                else
                {
                    LiveviewVideoFinished(true);
                }
            }
            else
            {
                CloseStatusMessageMethod();
                EnabledTabItemMethod(tabPlayBack, true);
                EnabledButtonMethod(btnLiveSource, true);
                EnabledSourceListBoxItemsMethod(ViewType.LIVE_VIEW, true);
            }
        }

        /// <summary>
        /// Marks the right-click handled and gives the item a context menu built for the device in
        /// its Tag. A Tag that is not a Device yields a null device for the menu builder.
        /// </summary>
        private void LiveViewListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lb = sender as ListBoxItem;
            if (lb == null) return;

            Device d = lb.Tag as Device;

            e.Handled = true;
            lb.ContextMenu = CreateRemoveContextMenu(d, ViewType.LIVE_VIEW);
        }

        /// <summary>
        /// Polls _IsDeviceLoadingAllPlayerWindows every 100 ms and blocks its calling thread until
        /// the flag is false. It returns at once if the flag is already false. It is meant to run
        /// on a background thread, as StartLiveView does.
        /// </summary>
        private void LiveviewDeviceLoadedAllPlayerWindows()
        {
            while (this._IsDeviceLoadingAllPlayerWindows)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Binds the slider's current-time display to the SDK and binds the company and vehicle-ID
        /// text boxes to the MetadataParse of a new IFRAME_META_DATA callback, so they follow
        /// incoming metadata.
        /// </summary>
        private void LiveviewVideoStarted()
        {
            SDKBinding.CreateNowTimeBinding(PlayerSlider);

            MetadataParse metadataParse = SDKShell.CreateCallback(CallbackType.IFRAME_META_DATA).MetadataParse;
            MetadataBinding.CreateCompanyBinding(TxtCompany, metadataParse);
            MetadataBinding.CreateVehicleIDBinding(TxtVehcileID, metadataParse);
        }

        /// <summary>
        /// Adapter with the AsyncCallback signature, so the background wait can end in the same
        /// re-enable step as the synchronous path.
        /// </summary>
        private void LiveviewVideoFinished(IAsyncResult ir)
        {
            LiveviewVideoFinished(true);
        }

        /// <summary>
        /// Re-enables the playback tab, live-source button and live-source list, sets the player
        /// controls with fixed flags, and closes the status message last.
        /// </summary>
        private void LiveviewVideoFinished(bool ctlEnabled)
        {
            EnabledTabItemMethod(tabPlayBack, true);
            EnabledButtonMethod(btnLiveSource, true);
            EnabledSourceListBoxItemsMethod(ViewType.LIVE_VIEW, true);

            SetPlayerControlsMethod(true, true, false, false, true);
            CloseStatusMessageMethod();
        }

        /// <summary>
        /// Handles a player window closing. Its own title bindings are always cleared. The shared
        /// slider and metadata bindings, reliant windows, slider value, control state, live-source
        /// selection and highlighted device are cleared only when no device player window remains.
        /// </summary>
        private void LiveviewMdiChild_Closed(object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;
            if (mdiChild == null || !(mdiChild.Content is Ui.Controls.PlayerLayout)) return;

            MetadataBinding.ClearSecondTitleBinding(mdiChild);
            MetadataBinding.ClearThirdTitleBinding(mdiChild);

            if (IsContainedAnyDevicePlayerWindow()) return;

            SDKBinding.ClearNowTimeBinding(PlayerSlider);
            MetadataBinding.ClearCompanyBinding(TxtCompany);
            MetadataBinding.ClearVehicleIDBinding(TxtVehcileID);
            ClearContainerAllReliantWindows();

            ClearPlaySliderValue(false);

            SetPlayerControlsMethod(false, true, false, false, false);
            ResetLiveSource();

            _LiveviewHighlightedDevice = null;
        }

        private void ResetLiveSource()
        {
            // Setting SelectedIndex to -1 clears the selection. The null check covers calls made
            // before the list exists.
            if (LbLiveSource != null)
            {
                LbLiveSource.SelectedIndex = -1;
            }
        }

        private void ResetPlaybackSource()
        {
            if (LbPlaySource != null)
            {
                LbPlaySource.SelectedIndex = -1;
            }
        }

        private void ResetSelectedSource()
        {
            ResetLiveSource();
            ResetPlaybackSource();
        }

        /// <summary>
        /// Takes a snapshot for the device shown in the player window and stamps it with the
        /// metadata currently parsed for that window.
        /// </summary>
        private void LiveviewMdiChild_Snaped(object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;
            if (mdiChild == null || !(mdiChild.Content is Ui.Controls.PlayerLayout)) return;

            Device d = (mdiChild.Content as PlayerLayout).Device;
            if (d == null) return;

            MetadataParse parse = SDKShell.GetMetadataParseForPlayerWindow(d, ViewType.LIVE_VIEW);

            SNAPSHOT_INFO si = new SNAPSHOT_INFO();
            // NowTime is turned into a timestamp and narrowed to uint for the frame_time field.
            si.frame_time = (uint)Share.ConvertToTimeStamp(parse.NowTime);
            // Vehicle ID and company are copied only when present, so absent values keep the
            // structure's defaults.
            if (parse.VehicleID != null)
            {
                si.vehicle_id = parse.VehicleID;
            }

            if (parse.Company != null)
            {
                si.company_name = parse.Company;
            }

            string filePath = GetSnapshotPath();
            // The SDK writes the image to the generated path, and the image viewer then opens that
            // same path.
            SDKShell.DeviceSnapshoted(d, ViewType.LIVE_VIEW, filePath, si);

            OpenImageViewer(filePath);
        }

        /// <summary>
        /// Toggles recording for a DVR player window; other device types and windows without a
        /// device are ignored. isRecording is the new state, the opposite of the window's current
        /// one. Stopping needs no dialog. Starting asks for a file first, and backing out leaves
        /// the state unchanged.
        /// </summary>
        private void LiveviewMdiChild_Recorded(object sender, RoutedEventArgs e)
        {
            try
            {
                MdiChild mdiChild = sender as MdiChild;
                if (mdiChild == null || !(mdiChild.Content is Ui.Controls.PlayerLayout))
                {
                    return;
                }

                Device device = (mdiChild.Content as PlayerLayout).Device;
                if (device == null || device.Type != DeviceType.DEVICE_DVR || device.Dvr == null)
                {
                    return;
                }

                bool isRecording = !mdiChild.IsRecording;
                if (isRecording)
                {
                    string fileName;
                    string recordPath;
                    // Default names use company and vehicle ID when either is set, with
                    // time-stamped file names and date-stamped folders. For company "A" and
                    // vehicle "7", the file is "A_7_<MM-dd-yy_HHmmss>.bwv" in a folder "A_7" under
                    // the fixed root, then a MM-dd-yyyy subfolder. With both empty, a fixed prefix
                    // is used instead.
                    if (string.IsNullOrEmpty(device.CompanyName) && string.IsNullOrEmpty(device.VehicleID))
                    {
                        fileName = string.Format("VALRADOR__{0}.bwv", System.DateTime.Now.ToString("MM-dd-yy_HHmmss"));
                        recordPath = string.Format("C:\\BUS-WATCH VIDEO\\VALRADOR_\\{0}\\", System.DateTime.Now.ToString("MM-dd-yyyy"));
                    }
                    else
                    {
                        fileName = string.Format("{0}_{1}_{2}.bwv", device.CompanyName, device.VehicleID, System.DateTime.Now.ToString("MM-dd-yy_HHmmss"));
                        recordPath = string.Format("C:\\BUS-WATCH VIDEO\\{0}_{1}\\{2}\\", device.CompanyName, device.VehicleID, System.DateTime.Now.ToString("MM-dd-yyyy"));
                    }

                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "VALRADOR WATCH BUS VIDEO (*.bwv)|*.bwv|All Files (*.*)|*.*";
                    dlg.CheckFileExists = false;
                    dlg.CheckPathExists = true;
                    dlg.RestoreDirectory = true;
                    // A failure to create the default folder is only reported. The dialog still
                    // opens with that folder as its initial directory.
                    try
                    {
                        if (!System.IO.Directory.Exists(recordPath))
                        {
                            System.IO.Directory.CreateDirectory(recordPath);
                        }
                    }
                    catch (Exception excep)
                    {
                        MessageBoxEx.Show(this, excep.Message, "Information", MessageBoxButtonEx.OK, MessageBoxImage.Hand);
                    }

                    dlg.InitialDirectory = recordPath;
                    dlg.FileName = fileName;

                    // ShowDialog returns a nullable bool. An explicit false or an empty file name
                    // ends the handler before any recording call or window update.
                    Nullable<bool> isTrue = dlg.ShowDialog(this);
                    if ((isTrue.HasValue && !isTrue.Value) || string.IsNullOrEmpty(dlg.FileName))
                    {
                        return;
                    }

                    if (System.IO.File.Exists(dlg.FileName) && MessageBoxEx.Show(this, string.Format("The file " + "{0}" + " has existed, do you want to override it?", dlg.FileName), "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.No)
                    {
                        return;
                    }

                    // Recording starts on the file the user confirmed, which may differ from the
                    // suggested name and folder.
                    SDKShell.OpenDeviceRecord(device, dlg.FileName);
                }
                else
                {
                    SDKShell.StopDeviceRecord(device);
                }

                // All windows of this device take the new recording state, and only after the SDK
                // call returned. Any exception in the steps above skips this update and is shown
                // in a message box.
                SetSpecifiedDevicePlayerWindowRecording(device, isRecording);
            }
            catch (Exception excep)
            {
                MessageBoxEx.Show(this, excep.Message);
            }
        }

        /// <summary>
        /// Runs before a player window becomes highlighted. It first selects the matching
        /// live-source list item, matched by device Key. Then, when Shift or Ctrl is held and a
        /// different device is already highlighted, it marks the event handled so later handlers in
        /// its route skip it. The list selection is changed even in that case.
        /// </summary>
        private void LiveviewMdiChild_PreviewGotHighlighted(object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;
            if (mdiChild == null || !(mdiChild.Content is Ui.Controls.PlayerLayout)) return;

            Device device = (mdiChild.Content as PlayerLayout).Device;
            if (device == null) return;

            foreach (ListBoxItem lb in LbLiveSource.Items)
            {
                if (lb.Tag is Device && (lb.Tag as Device).Key == device.Key)
                {
                    lb.IsSelected = true;
                    break;
                }
            }

            // Either flag counts: the window's own Shift/Ctrl state or Shift or Ctrl currently
            // held on the keyboard.
            bool isKeyboardShiftCtrl = mdiChild.IsKeyboardShiftCtrl || ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0);
            if (isKeyboardShiftCtrl && _LiveviewHighlightedDevice != null && (device.Key != _LiveviewHighlightedDevice.Key))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Makes the highlighted window's device current. The SDK callback and reliant-window work
        /// runs only when the highlighted device Key actually changes, so re-highlighting the same
        /// device does not rebind the STATUS_VIDEO_TIME and IFRAME_META_DATA callbacks.
        /// </summary>
        private void LiveviewMdiChild_GotHighlighted(object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;
            if (mdiChild == null || !(mdiChild.Content is Ui.Controls.PlayerLayout)) return;

            Device device = (mdiChild.Content as PlayerLayout).Device;
            if (device == null) return;

            if (_CurrentPlayingDevice == null || _CurrentPlayingDevice.Key != device.Key)
            {
                _CurrentPlayingDevice = device;
            }

            ResetContainedHighlightedPlayerWindowDevice(device);

            if (_LiveviewHighlightedDevice == null || _LiveviewHighlightedDevice.Key != device.Key)
            {
                _LiveviewHighlightedDevice = device;
                SDKShell.ChangeCallbackDeviceHandle(device, ViewType.LIVE_VIEW, CallbackType.STATUS_VIDEO_TIME);
                SDKShell.ChangeCallbackDeviceHandle(device, ViewType.LIVE_VIEW, CallbackType.IFRAME_META_DATA);

                ChangeContainerReliantDeviceSourceWindowsKey(device);

                foreach (ListBoxItem lb in LbLiveSource.Items)
                {
                    if (lb.Tag is Device && (lb.Tag as Device).Key == device.Key)
                    {
                        lb.IsSelected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the button Tag, the cancel button's visibility and _IsActiveSearch in step.
        /// Callers should change the latch only through this method.
        /// </summary>
        private void ResetSearchFilterButtonStatus(bool latched)
        {
            btnSearchFilter.Tag = latched;
            IsEnableCancelSearch(latched);
			_IsActiveSearch = latched;
        }

        /// <summary>
        /// Reads the latch from any thread. On the slider's dispatcher thread it reads directly,
        /// because queuing there and polling would block the very thread that must run the queued
        /// read. Elsewhere it queues the read and polls every 10 ms until the operation is
        /// Completed, then unboxes Result.
        /// </summary>
        private bool GetSearchFilterButtonStatusMethod()
        {
            if (Thread.CurrentThread == PlayerSlider.Dispatcher.Thread)
            {
                return GetSearchFilterButtonStatus();
            }
            else
            {
                MainWindow.AsyncGetSearchFilterButtonStatus d = new MainWindow.AsyncGetSearchFilterButtonStatus(GetSearchFilterButtonStatus);
                DispatcherOperation operation = PlayerSlider.Dispatcher.BeginInvoke(d);
                while (operation.Status != DispatcherOperationStatus.Completed)
                {
                    Thread.Sleep(10);
                }
                return (bool)operation.Result;
            }
        }

        /// <summary>
        /// A Tag that is not a bool, such as null before the first search, reads as not latched.
        /// </summary>
        private bool GetSearchFilterButtonStatus()
        {
            bool isClickable = false;
            if (btnSearchFilter.Tag is bool)
            {
                isClickable = (bool)btnSearchFilter.Tag;
            }

            return isClickable;
        }

        /// <summary>
        /// Starts the slider refresh asynchronously through delegate BeginInvoke with the slider's
        /// Tag dictionary, then rebuilds both event trees on this thread. The filter tree is
        /// emptied before its rebuild.
        /// </summary>
        private void UpdateColorImmediately()
        {
            MainWindow.AsyncStartUpdatePlayerSlider d = new MainWindow.AsyncStartUpdatePlayerSlider(StartUpdatePlayerSlider);
            d.BeginInvoke(PlayerSlider.Tag as Dictionary<bool, object>, null, null);

            UpdateTreeViewMethod(tvEvent.Tag as Dictionary<bool, object>, false);
            tvEventFilter.Items.Clear();
            UpdateTreeViewMethod(tvEventFilter.Tag as Dictionary<bool, object>, true);
        }

        /// <summary>
		/// Search Event
		/// </summary>
		private void btnSearchFilter_Click(object sender, RoutedEventArgs e)
		{
			// The search works on the device selected in the playback source list. Without one,
			// nothing changes.
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (device == null)
			{
				return;
			}

			// The button is latched before the dialog opens, and later steps unlatch it when the
			// search ends up with nothing to show.
			this.ResetSearchFilterButtonStatus(true);

			DateTime startDay;
			DateTime endDay;
			this.RegetPlaybackCalendarSelectedDates(true, out startDay, out endDay);
			// With no usable calendar selection, the whole displayed month is used. For a 31-day
			// month, the start is day 1 at 00:00; adding one month and taking off one second gives
			// day 31 at 23:59:59, and .Date makes the end day 31 at 00:00.
			if (startDay == DateTime.MinValue || endDay == DateTime.MinValue)
			{
				DateTime dt = calendarPlay.DisplayDate;
				startDay = new DateTime(dt.Year, dt.Month, 1);
				endDay = startDay.AddMonths(1).AddSeconds(-1).Date;
			}

			SsWindow ssWindow = new SsWindow();
			ssWindow.Owner = this;
			ssWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ssWindow.IsFirstSearch = this._IsFirstSearch;
			ssWindow.Device = device;
			ssWindow.StartDay = startDay;
			ssWindow.EndDay = endDay;
			ssWindow.CurrentPlayTime = PlayerSlider.NowTime;
			ssWindow.IsResourceMode = (this._RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_ON);
			ssWindow.ShowDialog();
			// A color change made in the dialog is applied even when the dialog is then cancelled.
			if (ssWindow.IsColorChanged)
			{
				UpdateColorImmediately();
			}

			// On cancel, the latch is kept only if filtered results are already shown.
			if (!ssWindow.IsApply)
			{
				if (tvEventFilter.Items.Count == 0)
				{
					ResetSearchFilterButtonStatus(false);
				}
				return;
			}

			// The applied configuration is stored per device type, then per device Key, replacing
			// any earlier entry, and the whole set is written to XML before the search runs.
			Dictionary<DeviceType, Dictionary<string, SearchFilterConfigure>> sfcDic = SearchFilterConfigure.AllSearchFilterConfigure;
			Dictionary<string, SearchFilterConfigure> sfcList;
			if (sfcDic.ContainsKey(device.Type))
			{
				sfcList = sfcDic[device.Type];
			}
			else
			{
				sfcList = new Dictionary<string, SearchFilterConfigure>();
				sfcDic.Add(device.Type, sfcList);
			}

			if (sfcList.ContainsKey(device.Key))
			{
				sfcList[device.Key] = ssWindow.Configure;
			}
			else
			{
				sfcList.Add(device.Key, ssWindow.Configure);
			}

			XmlOperator.WriteSearchFilterToXml();

			if (!ssWindow.IsSelectedAnyItem)
			{
				ResetSearchFilterButtonStatus(false);
			}

            // _IsFirstSearch is cleared only after an applied search, so cancelled dialogs keep
            // telling SsWindow it is the first search.
            this._IsFirstSearch = false;
            SearchEventBySearchFilterConfigure(device, ssWindow.StartTime.Value, ssWindow.EndTime.Value, ssWindow.Configure, ssWindow.IsSelectedAnyItem);
		}

		/// <summary>
		/// Cancel Search
		/// </summary>
		private void CancelSearchButton_Click(object sender, RoutedEventArgs e)
		{
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (device == null)
			{
				return;
			}

            // The latch is read before the next line sets it, so isClickable reflects the state
            // before this click.
            bool isClickable = GetSearchFilterButtonStatusMethod();

		    ResetSearchFilterButtonStatus(true);
			// Only a search that was latched is undone: the filtered tree is cleared, the latch
			// released, and events are searched again by the calendar's selected date.
			if (isClickable)
			{
				tvEventFilter.Items.Clear();

				ResetSearchFilterButtonStatus(false);

				SearchEventByCalendarSelectedDate(device, true);
			}
		}

		private void IsEnableCancelSearch(bool isEnable)
		{
            btnCancelSearch.Visibility = (isEnable ? Visibility.Visible : Visibility.Collapsed);
		}

		/// <summary>
		/// Zoom In/Out
		/// </summary>
		private void btnTimeScale_Click(object sender, RoutedEventArgs e)
		{
			// Each click moves Minute to Hour, Hour to Day and Day back to Minute. Any other mode
			// is left unchanged.
			switch (PlayerSlider.Mode)
			{
				case UiToolkit.Controls.TimeScale.Minute: PlayerSlider.Mode = UiToolkit.Controls.TimeScale.Hour; break;
				case UiToolkit.Controls.TimeScale.Hour: PlayerSlider.Mode = UiToolkit.Controls.TimeScale.Day; break;
				case UiToolkit.Controls.TimeScale.Day: PlayerSlider.Mode = UiToolkit.Controls.TimeScale.Minute; break;
			}
		}

		/// <summary>
		/// Save Video
		/// </summary>
		private void btnSaveVideo_Click(object sender, RoutedEventArgs e)
		{
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (device == null)
			{
				return;
			}

			// Playback is paused first by invoking the handler of whichever play button currently
			// shows Pause.
			if (btnForwardPlay.Type == PlayerButtonType.Pause)
			{
				btnForwardPlay_Click(btnForwardPlay, e);
			}
			else if (btnReversePlay.Type == PlayerButtonType.Pause)
			{
				btnReversePlay_Click(btnReversePlay, e);
			}

			// A toolbar Button uses the slider's save marks. Any other sender uses the stored
			// _SaveVideoST and _SaveVideoET.
			DateTime? startTime = (sender is Button) ? PlayerSlider.SaveStartTime : this._SaveVideoST;
			DateTime? endTime = (sender is Button) ? PlayerSlider.SaveEndTime : this._SaveVideoET;

			DateTime? nowTime = calendarPlay.SelectedDate ?? GetEventTime();
			DateTime? time = PlayerSlider.NowTime;
			if (time != null)
			{
				nowTime = time;
			}

			// Missing bounds default to 300 seconds either side of the current time, kept within
			// the event day. With the day starting at 00:00 and now at 00:03, start is 00:00 and
			// end is 00:08. At 23:58, start is 23:53 and end is 23:59:59.
			DateTime evtDate = calendarPlay.SelectedDate ?? GetEventTime().Value;
			if (startTime == null)
			{
				if (nowTime.Value <= evtDate.AddSeconds(300))
				{
					startTime = evtDate;
				}
				else
				{
					startTime = nowTime.Value.AddSeconds(-300);
				}
			}

			if (endTime == null)
			{
				if (nowTime.Value >= evtDate.AddDays(1).AddSeconds(-300))
				{
                    endTime = evtDate.AddDays(1).AddSeconds(-1);
				}
				else
				{
					endTime = nowTime.Value.AddSeconds(300);
				}
			}

			UInt32 fragID = 0;
			// A list item sender carries its fragment ID in Tag, which must be a boxed UInt32 for
			// the unboxing cast to succeed. Every other sender uses 0.
			if (sender is ListBoxItem)
			{
				ListBoxItem lb = sender as ListBoxItem;
				fragID = (UInt32)lb.Tag;
			}

			SvWindow svWindow = new SvWindow();
			svWindow.Owner = this;
			svWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			svWindow.Device = device;
			svWindow.StartTime = startTime;
			svWindow.EndTime = endTime;
			svWindow.FragID = fragID;
			svWindow.DmWindow = this._DownloadManagerWindow;

		    // Any exception from the export dialog is swallowed, so the download manager window is
		    // still carried over below.
		    try
		    {
		        svWindow.ShowDialog();
		    }
		    catch (System.Exception)
		    {
		    }
			// The export may have opened the download manager: keep it for its button and close.
			this._DownloadManagerWindow = svWindow.DmWindow;
            
			// The slider's save marks are cleared only after an applied export. A cancelled dialog
			// leaves them in place for another try.
			if (!svWindow.IsApply) return;

			PlayerSlider.SaveStartTime = null;
			PlayerSlider.SaveEndTime = null;
		}

		/// <summary>
		/// Reverse Play
		/// </summary>
		private void btnReversePlay_Click(object sender, RoutedEventArgs e)
		{
			// The button's current Type decides the action: PlayBackward starts reverse play at
			// 1x, and Pause pauses. Button types, tooltips and the speed indicator are updated
			// before the device lookup, so they change even when no device is selected.
			SpecialPlayerButtons(false, false, false);
			if (btnReversePlay.Type == PlayerButtonType.PlayBackward)
			{
				PlayerSpeedIndicator.Direction = SpeedDirection.Reverse;
				PlayerSpeedIndicator.SpeedText = GetSpeedText(Speed.SPEED_1X);

				btnDecreSpeed.Type = PlayerButtonType.FastReverse;
				btnReversePlay.Type = PlayerButtonType.Pause;
				btnForwardPlay.Type = PlayerButtonType.PlayForward;
				btnIncreSpeed.Type = PlayerButtonType.FastForward;

				btnForwardPlay.ToolTip = "FORWARD PLAY";
				btnReversePlay.ToolTip = "PAUSE";
				btnIncreSpeed.ToolTip = "INCREASE FORWARD SPEED";
				btnDecreSpeed.ToolTip = "INCREASE BACKWARD SPEED";

				Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
				if (device == null)
				{
					return;
				}

				// The slider's change range is reset before the SDK command so that it matches the
				// new play direction.
				ResetPlayerSliderChangeRangeByDirection();
				SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.REVERSE_PLAY, Speed.SPEED_1X);
			}
			else if (btnReversePlay.Type == PlayerButtonType.Pause)
			{
				PlayerSpeedIndicator.Direction = SpeedDirection.None;
				PlayerSpeedIndicator.SpeedText = "PAU";

				btnDecreSpeed.Type = PlayerButtonType.FrameBackward;
				btnReversePlay.Type = PlayerButtonType.PlayBackward;

				btnForwardPlay.Type = PlayerButtonType.PlayForward;
				btnIncreSpeed.Type = PlayerButtonType.FrameForward;

				btnForwardPlay.ToolTip = "FORWARD PLAY";
				btnReversePlay.ToolTip = "REVERSE PLAY";
				btnIncreSpeed.ToolTip = "NEXT FRAME";
				btnDecreSpeed.ToolTip = "PREVIOUS FRAME";

				Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
				if (device == null)
				{
					return;
				}

                ResetPlayerSliderChangeRangeByDirection();
				SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.PAUSE, Speed.SPEED_0X);

		        // After pausing, the renderer is asked to update so the paused frame is drawn.
		        SDKShell.UpdateRender(10);
			}

			// The mute handler is reached only when the branch did not return early for a missing
			// device.
			btnMute_Click(sender, e);
		}

		/// <summary>
		/// Forward Play
		/// </summary>
		private void btnForwardPlay_Click(object sender, RoutedEventArgs e)
		{
			// Same toggle as reverse play, in the forward direction. Resuming after _IsPausePlay
			// seeks to the slider's time with SEEK_AND_PLAY and un-pauses the STATUS_VIDEO_TIME
			// callback before the device lookup.
			SpecialPlayerButtons(false, false, false);
			if (btnForwardPlay.Type == PlayerButtonType.PlayForward)
			{
				if (this._IsPausePlay)
				{
                    ResetPlayerSliderChangeRangeByDirection();
					PlaybackResetByChangePlayThumb(PlayerSlider.NowTime,
						PlayerSlider.InTime, PlayerSlider.OutTime, PlayTimeMode.SEEK_AND_PLAY, false, false);

					SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
					this._IsPausePlay = false;
				}

				PlayerSpeedIndicator.Direction = SpeedDirection.Forward;
				PlayerSpeedIndicator.SpeedText = GetSpeedText(Speed.SPEED_1X);

				btnDecreSpeed.Type = PlayerButtonType.FastReverse;
				btnReversePlay.Type = PlayerButtonType.PlayBackward;

				btnForwardPlay.Type = PlayerButtonType.Pause;
				btnIncreSpeed.Type = PlayerButtonType.FastForward;

				btnForwardPlay.ToolTip = "PAUSE";
				btnReversePlay.ToolTip = "REVERSE PLAY";
				btnIncreSpeed.ToolTip = "INCREASE FORWARD SPEED";
				btnDecreSpeed.ToolTip = "INCREASE BACKWARD SPEED";

				Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
				if (device == null)
				{
					return;
				}

				// On a DVR's first play, the time callback is paused and playback seeks to the
				// slider time, or to the device's PlayBackTime when the slider has none, instead
				// of sending a plain forward command.
				if (device.Type == DeviceType.DEVICE_DVR && this._IsFirstPlay)
				{
					SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);

					DateTime? nowTime = PlayerSlider.NowTime ?? Share.ConvertToDateTime(device.PlayBackTime);
					PlaybackResetByChangePlayThumb(nowTime, PlayerSlider.InTime, PlayerSlider.OutTime, PlayTimeMode.SEEK_AND_PLAY, true, true);

				}
				else
				{
                    ResetPlayerSliderChangeRangeByDirection();
					SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
				}
			}
			else if (btnForwardPlay.Type == PlayerButtonType.Pause)
			{
				// Tag records how the pause came about. It is null for a routed UI click and
				// Pause for a call that passes no event source.
				if (e.Source != null)
				{
					btnForwardPlay.Tag = null;
				}
				else
				{
					btnForwardPlay.Tag = PlayerButtonType.Pause;
				}

				PlayerSpeedIndicator.Direction = SpeedDirection.None;
				PlayerSpeedIndicator.SpeedText = "PAU";

				btnDecreSpeed.Type = PlayerButtonType.FrameBackward;
				btnReversePlay.Type = PlayerButtonType.PlayBackward;

				btnForwardPlay.Type = PlayerButtonType.PlayForward;
				btnIncreSpeed.Type = PlayerButtonType.FrameForward;

				btnForwardPlay.ToolTip = "FORWARD PLAY";
				btnReversePlay.ToolTip = "REVERSE PLAY";
				btnIncreSpeed.ToolTip = "NEXT FRAME";
				btnDecreSpeed.ToolTip = "PREVIOUS FRAME";

				Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
				if (device == null)
				{
					return;
				}

                // The pause path mirrors reverse pause: range reset, PAUSE at 0x, then a render
                // update.
                ResetPlayerSliderChangeRangeByDirection();
				SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.PAUSE, Speed.SPEED_0X);

		        SDKShell.UpdateRender(10);
			}

			// As with reverse play, the mute handler is skipped when no playback device was found.
			btnMute_Click(sender, e);
		}
	}
}
