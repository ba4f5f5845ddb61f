/*
 * Keeps the main window's device views in step with devices found on the network, and manages the
 * windows in the player container and the playback controls. Device discovery events fill a shared
 * UId-to-IP map under a lock and raise a flag. A two-second dispatcher timer turns that flag into
 * one refresh of the source list that matches the current view. That refresh enables or disables
 * list items and closes windows of devices that went offline. The container helpers walk
 * PlayerContainer.Children to find, close, rekey or flag windows by device key, and the wrapper
 * methods marshal UI updates onto the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Globalization;
using System.Windows.Interop;
using System.Windows.Threading;
using System.ServiceModel;
using System.Security.AccessControl;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using UiToolkit.Windows;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using ComboBox = System.Windows.Controls.ComboBox;
using Button = System.Windows.Controls.Button;
using ListViewItem = System.Windows.Controls.ListViewItem;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using ListBox = System.Windows.Controls.ListBox;

namespace Ui
{
	/// <summary>
	/// MainWindow.xaml 的互動邏輯
	/// </summary>
    public partial class MainWindow : GlassWindow
    {
		#region IPTool Methods

		/// <summary>
		/// Does nothing while a tool instance exists, so repeated calls never attach the handlers
		/// twice or start a second timer. Call DisableIPToolListen before enabling again if a fresh
		/// instance is wanted.
		/// </summary>
		void EnableIPToolListen()
		{
			if (_IPTOOL == null)
			{
				_IPTOOL = new Ui.SDK.IPTool();
				_IPTOOL.AddDeviceEvent += new Ui.SDK.IPToolEventHandler(_IPTOOL_AddDeviceEvent);
				_IPTOOL.RemoveDeviceEvent += new Ui.SDK.IPToolEventHandler(_IPTOOL_RemoveDeviceEvent);
				_IPTOOL.Initial(true, false, false, 3, 3, 5);
				_IPTOOL.Enable();

				// The event handlers only record changes and set _isNeedUpdate. This timer ticks
				// on the dispatcher, so a burst of add or remove events costs at most one list
				// rebuild every two seconds, on the thread that owns the list boxes.
				_updateTimer = new DispatcherTimer();
				_updateTimer.Interval = new TimeSpan(0, 0, 2); //every 2 sec. Timer raises event  
				_updateTimer.Tick += new EventHandler(delegate(Object sender, EventArgs e)
				{
					if (_isNeedUpdate)
					{
						// The flag is cleared before the rebuild, so an event that arrives during
						// UpdateOnlineDeviceList sets it again and gets picked up on the next
						// tick.
						_isNeedUpdate = false;
						UpdateOnlineDeviceList();
					}
				});
				_updateTimer.Start();
			}
		}

		/// <summary>
		/// The timer is stopped before the tool is disabled, so no tick can start a refresh while
		/// the device map is being emptied. Clearing the map means a later EnableIPToolListen
		/// starts from an empty online list and relies on fresh add events.
		/// </summary>
		void DisableIPToolListen()
		{
			try
			{
				if (_updateTimer != null)
				{
					_updateTimer.Stop();
					_updateTimer = null;
				}
                if (_IPTOOL != null)
                {
                    _IPTOOL.Disable();
                    _IPTOOL = null;
                    _OnlineDeviceList.Clear();
                }
			}
			catch (Exception ex) { }
		}

		#endregion

		#region - OnlineDeviceList Variables -

		/// <summary>
		/// Only devices whose reported name equals the literal "LUKE" are tracked. A UId already in
		/// the map is ignored, so a repeated announcement keeps the first IP stored for it and does
		/// not trigger a refresh.
		/// </summary>
		private void _IPTOOL_AddDeviceEvent(object sender, Ui.SDK.IPToolEventArgs e)
		{
			// The map is shared with the refresh loops in UpdateOnlineDeviceList, and both sides
			// lock on the dictionary itself.
			lock (_OnlineDeviceList)
			{
				if (e.DeviceName == "LUKE" && !_OnlineDeviceList.ContainsKey(e.UId))
				{
					_isNeedUpdate = true;
					_OnlineDeviceList.Add(e.UId, e.IP);
				}
			}
		}

		private void _IPTOOL_RemoveDeviceEvent(object sender, Ui.SDK.IPToolEventArgs e)
		{
			lock (_OnlineDeviceList)
			{
				// Removing an unknown UId does nothing, and no refresh is requested for it.
				if (_OnlineDeviceList.ContainsKey(e.UId))
				{
					_isNeedUpdate = true;
					String name = _OnlineDeviceList[e.UId];
					_OnlineDeviceList.Remove(e.UId);
				}
			}
		}

		/// <summary>
		/// Closes every window tied to the given device key, which is the device IP used by
		/// UpdateOnlineDeviceList. Which windows are closed depends on the current view type.
		/// </summary>
		void RemoveOfflineDeviceWindow(String deviceKey)
		{
			Ui.SDK.ViewType viewType = GetViewTypeMethod();
			if (viewType == SDK.ViewType.LIVE_VIEW)
			{
				int count = PlayerContainer.Children.Count;
				bool isRemoved = false;
				// Walks from the last child to the first because closing a window can remove it
				// from Children. The index check skips positions that no longer exist after an
				// earlier close shrank the collection.
				for (int i = count - 1; i >= 0; i--)
				{
					if (i >= PlayerContainer.Children.Count) continue;
					Systems.MdiChild mdiChild = PlayerContainer.Children[i];
					Controls.PlayerLayout playerLayout = mdiChild.Content as Controls.PlayerLayout;
					if (playerLayout != null && playerLayout.Device != null)
					{
						if (playerLayout.Device.Key == deviceKey)
						{
							// Player windows go through the same path as the user's close button.
							// Only these set isRemoved, so info, chart and GPS windows close
							// without showing the disconnect message.
							mdiChild.OnCloseButtonClick();
							isRemoved = true;
						}
					}
					else
					{
						Controls.InfoControl infoControl = mdiChild.Content as Controls.InfoControl;
						if (infoControl != null)
						{
							if (infoControl.DeviceKey == deviceKey)
							{
                                mdiChild.Close();
							}
						}
						else
						{
							Controls.ChartControl chartControl = mdiChild.Content as Controls.ChartControl;
							if (chartControl != null)
							{
								if (chartControl.DeviceKey == deviceKey)
								{
                                    mdiChild.Close();
								}
							}
							else
							{
								Controls.GpsControl gpsControl = mdiChild.Content as Controls.GpsControl;
								if (gpsControl != null)
								{
									if (gpsControl.DeviceKey == deviceKey)
									{
                                        mdiChild.Close();
									}
								}
							}
						}
					}
				}
				if (isRemoved)
				{
					String str = String.Format("DVR ({0}) LIVE VIEW DISCONNECT", deviceKey);
					Systems.MessageBoxEx.Show(this, str, "ERROR", Systems.MessageBoxButtonEx.OK, MessageBoxImage.Error);
				}
			}
			else if (viewType == SDK.ViewType.PLAY_VIEW)
			{
				// In playback only one device plays at a time. A match resets the whole playback
				// view instead of closing individual windows.
				Ui.SDK.Device device = _CurrentPlayingDevice;
				if (device != null)
				{
					if (_CurrentPlayingDevice.Key == deviceKey)
					{
						ResetControlMethod(SDK.ViewType.PLAY_VIEW);
						String str = String.Format("DVR ({0}) PLAYBACK DISCONNECT", deviceKey);
						Systems.MessageBoxEx.Show(this, str, "ERROR", Systems.MessageBoxButtonEx.OK, MessageBoxImage.Error);
					}
				}
			}
		}

		/// <summary>
		/// Marks each source item online or offline for the current view. Offline devices that are
		/// playing, or that have an open window in live view, have their windows removed.
		/// </summary>
		private void UpdateOnlineDeviceList()
		{
			Ui.SDK.ViewType viewType = GetViewTypeMethod();
			if (viewType == SDK.ViewType.PLAY_VIEW)
			{
				foreach (ListBoxItem lbItem in this.LbPlaySource.Items)
				{
					bool isOnline = false;
					Ui.SDK.Device device = lbItem.Tag as Ui.SDK.Device;
					// The check runs item by item, so the whole refresh stops at the first item
					// whose device is not a DVR, and later items keep their old state.
					if (device != null && device.Type != Ui.SDK.DeviceType.DEVICE_DVR)
					{
						return;
					}
					// The loop reads the map that the discovery events write, so it holds the same
					// lock.
					lock (_OnlineDeviceList)
					foreach (UInt32 uID in _OnlineDeviceList.Keys)
					{
						// Online status is matched by the discovered IP string itself.
						if (device != null && _OnlineDeviceList[uID] == device.Dvr.IP)
						{
							isOnline = true;
							break;
						}
					}

					EnabledSourceListBoxItem(lbItem, viewType, isOnline);

					if (!isOnline)
					{
						String key = device.Dvr.IP;
						if (_CurrentPlayingDevice != null)
						{
							if (_CurrentPlayingDevice.Key == key)
							{
								RemoveOfflineDeviceWindow(key);
							}
						}
					}
				}
			}
			else if (viewType == SDK.ViewType.LIVE_VIEW)
			{
				foreach (ListBoxItem lbItem in this.LbLiveSource.Items)
				{
					bool isOnline = false;
					Ui.SDK.Device device = lbItem.Tag as Ui.SDK.Device;
					if (device != null && device.Type != Ui.SDK.DeviceType.DEVICE_DVR)
					{
						return;
					}
					lock (_OnlineDeviceList)
					foreach (UInt32 uID in _OnlineDeviceList.Keys)
					{
						if (device != null && _OnlineDeviceList[uID] == device.Dvr.IP)
						{
							isOnline = true;
							break;
						}
					}

					EnabledSourceListBoxItem(lbItem, viewType, isOnline);

					if (!isOnline)
					{
						String key = device.Dvr.IP;
						// Because && binds tighter than ||, the windows are removed when the
						// offline device is the one currently playing, or when any window for it
						// is still open.
						if (_CurrentPlayingDevice != null && _CurrentPlayingDevice.Key == key || IsOpenedWindowDevice(key))
						{
							RemoveOfflineDeviceWindow(key);
						}
					}
				}
			}
		}
		#endregion

		#region - PlayerControl Methods -

		/// <summary>
		/// Callers may be on any thread. Off the dispatcher thread the update is queued with
		/// BeginInvoke and runs later, so the controls are not yet changed when this returns.
		/// </summary>
		private void SetPlayerControlsMethod(bool isEnabled, bool setPlayerValue, bool isReverseSpecial, bool isForwardSpecial, bool isAutoPlay)
		{
			if (Thread.CurrentThread == this.PlayerSlider.Dispatcher.Thread)
			{
				SetPlayerControls(isEnabled, setPlayerValue, isReverseSpecial, isForwardSpecial, isAutoPlay);
			}
			else
			{
				AsyncSetPlayerControls d = new AsyncSetPlayerControls(SetPlayerControls);
				this.PlayerSlider.Dispatcher.BeginInvoke(d, isEnabled, setPlayerValue, isReverseSpecial, isForwardSpecial, isAutoPlay);
			}
		}

		private void SetPlayerControls(bool isEnabled, bool setPlayerValue, bool isReverseSpecial, bool isForwardSpecial, bool isAutoPlay)
		{
			bool isEnabledInfo = isEnabled;
			bool isEnabledGps = isEnabled;
			// When the controls are enabled, an open InfoControl or GpsControl window disables its
			// own button. This keeps at most one window of each kind open from those buttons.
			if (isEnabled)
			{
				int count = PlayerContainer.Children.Count;
				for (int i = count - 1; i >= 0; i--)
				{
					Systems.MdiChild mdiChild = PlayerContainer.Children[i];
					if (mdiChild != null)
					{
						if (mdiChild.Content is Controls.InfoControl)
						{
							isEnabledInfo = false;
						}
						else if (mdiChild.Content is Ui.Controls.GpsControl)
						{
							isEnabledGps = false;
						}
					}
				}
			}

			this.PlayerSlider.IsEnabled = isEnabled;
			this.btnSaveVideo.IsEnabled = isEnabled;
			this.btnDecreSpeed.IsEnabled = isEnabled;
			this.btnReversePlay.IsEnabled = isEnabled;
			this.btnForwardPlay.IsEnabled = isEnabled;
			this.btnIncreSpeed.IsEnabled = isEnabled;
			this.btnSlowPlay.IsEnabled = isEnabled;
			this.btnMute.IsEnabled = isEnabled;
			this.btnInfo.IsEnabled = isEnabledInfo;
			this.btnGraph.IsEnabled = isEnabled;
			this.btnGPS.IsEnabled = isEnabledGps;

			// With setPlayerValue false only the enabled states change, and button types, speed
			// text and tooltips keep their current values.
			if (setPlayerValue == false)
			{
				return;
			}

			SpecialPlayerButtons(false, isReverseSpecial, isForwardSpecial);

			// With auto play the forward button shows Pause and the indicator shows forward at 1x,
			// since playback is already running. Otherwise the indicator is blank and forward
			// shows play. The mute button follows _IsAudioMute in both cases.
			if (isAutoPlay)
			{
				PlayerSpeedIndicator.Direction = UiToolkit.Controls.SpeedDirection.Forward;
				PlayerSpeedIndicator.SpeedText = GetSpeedText(Ui.SDK.Speed.SPEED_1X);
				btnDecreSpeed.Type = UiToolkit.Controls.PlayerButtonType.FastReverse;
				btnReversePlay.Type = UiToolkit.Controls.PlayerButtonType.PlayBackward;
				btnForwardPlay.Type = UiToolkit.Controls.PlayerButtonType.Pause;
				btnIncreSpeed.Type = UiToolkit.Controls.PlayerButtonType.FastForward;
				btnMute.Type = (_IsAudioMute == false) ? UiToolkit.Controls.PlayerButtonType.Volume : UiToolkit.Controls.PlayerButtonType.Mute;
				btnReversePlay.ToolTip = "REVERSE PLAY";
				btnForwardPlay.ToolTip = "PAUSE";
			}
			else
			{
				PlayerSpeedIndicator.Direction = UiToolkit.Controls.SpeedDirection.None;
				PlayerSpeedIndicator.SpeedText = String.Empty;
				btnDecreSpeed.Type = UiToolkit.Controls.PlayerButtonType.FastReverse;
				btnReversePlay.Type = UiToolkit.Controls.PlayerButtonType.PlayBackward;
				btnForwardPlay.Type = UiToolkit.Controls.PlayerButtonType.PlayForward;
				btnIncreSpeed.Type = UiToolkit.Controls.PlayerButtonType.FastForward;
				btnMute.Type = (_IsAudioMute == false) ? UiToolkit.Controls.PlayerButtonType.Volume : UiToolkit.Controls.PlayerButtonType.Mute;
				btnReversePlay.ToolTip = "REVERSE PLAY";
				btnForwardPlay.ToolTip = "FORWARD PLAY";
			}
		}

		/// <summary>
		/// The speed and slow buttons share one flag. Reverse and forward take their own flags so
		/// either can be highlighted on its own.
		/// </summary>
		private void SpecialPlayerButtons(bool isSpecial, bool isReverseSpecial, bool isForwardSpecial)
		{
			btnDecreSpeed.IsSpecial = isSpecial;
			btnReversePlay.IsSpecial = isReverseSpecial;
			btnForwardPlay.IsSpecial = isForwardSpecial;
			btnIncreSpeed.IsSpecial = isSpecial;
			btnSlowPlay.IsSpecial = isSpecial;
		}

		private void ClearPlaySliderValue(bool resetMode)
		{
			ResetPlaySliderValue(resetMode, null, null);
		}

		/// <summary>
		/// Setting resetMode also returns the slider scale to Day. The in and out times may be
		/// applied later through the dispatcher, while the save, buffer and now times and both text
		/// fields are cleared at once.
		/// </summary>
		private void ResetPlaySliderValue(bool resetMode, DateTime? inTime, DateTime? outTime)
		{
			if (resetMode)
			{
				PlayerSlider.Mode = UiToolkit.Controls.TimeScale.Day;
			}
			ResetPlaySliderInOutTimeMethod(inTime, outTime);
			PlayerSlider.SaveStartTime = null;
			PlayerSlider.SaveEndTime = null;
			PlayerSlider.BufferStartTime = null;
			PlayerSlider.BufferEndTime = null;
			TxtCompany.Text = null;
			TxtVehcileID.Text = null;
			PlayerSlider.NowTime = null;
		}

		private void ClearPlaySliderChildMethod()
		{
			if (Thread.CurrentThread == this.PlayerSlider.Dispatcher.Thread)
			{
				ClearPlaySliderChild();
			}
			else
			{
				AsyncClearPlaySliderChild d = new AsyncClearPlaySliderChild(ClearPlaySliderChild);
				this.PlayerSlider.Dispatcher.BeginInvoke(d);
			}
		}

		private void ClearPlaySliderChild()
		{
			PlayerSlider.ChildBars.Clear();
			PlayerSlider.ChildButtons.Clear();
		}

		private void ResetPlaySliderInOutTimeMethod(DateTime? inTime, DateTime? outTime)
		{
			if (Thread.CurrentThread == this.PlayerSlider.Dispatcher.Thread)
			{
				ResetPlaySliderInOutTime(inTime, outTime);
			}
			else
			{
				AsyncResetPlaySliderInOutTime d = new AsyncResetPlaySliderInOutTime(ResetPlaySliderInOutTime);
				this.PlayerSlider.Dispatcher.BeginInvoke(d, inTime, outTime);
			}
		}

		private void ResetPlaySliderInOutTime(DateTime? inTime, DateTime? outTime)
		{
			PlayerSlider.InTime = inTime;
			PlayerSlider.OutTime = outTime;
		}

		#endregion

		#region - LiveView / Playback Selection -

		/// <summary>
		/// Handles SelectionChanged, which also bubbles up from any nested selector. Comparing the
		/// derived tab index (1 for live view, 0 otherwise) with the stored one ignores events that
		/// don't change the view.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SDK.ViewType viewType = GetViewTypeMethod();
			int tabIndex = 0;
			if (viewType == SDK.ViewType.LIVE_VIEW)
			{
				tabIndex = 1;
			}
			if (_TabSelectedIndex == tabIndex)
			{
				return;
			}
			_TabSelectedIndex = tabIndex;
			// The playback windows and their info, chart and GPS windows are torn down on every
			// view switch, except while the default window layout is still in place.
			if (!_IsDefaultWindow)
			{
				PlaybackContainerChildrenUpdated(null, false);
				ClearContainerAllPlayerWindows(SDK.ViewType.PLAY_VIEW);
				ClearContainerAllReliantWindows();
			}

			VisiblePlayerControls(viewType == SDK.ViewType.PLAY_VIEW);

			#region Reset Source View by View Type
			if (viewType == Ui.SDK.ViewType.LIVE_VIEW)
			{
				//Reset Calendar
				InitialCalendarStatus(Ui.SDK.ViewType.PLAY_VIEW);
				//Reset Search/Filter Button
				ResetSearchFilterButtonStatus(false);
				//Reset Event TreeView
				ClearEventTreeMethod(tvEvent);
				ClearEventTreeMethod(tvEventFilter);
				//Reset Slider Value
				ClearPlaySliderValue(true);
				//Reset Player Control
				SetPlayerControlsMethod(false, true, false, false, false);
				//Reset Live List
				ResetLiveSource();
			}
			else
			{
				//Reset Playback List
				ResetPlaybackSource();
			}
			#endregion

			#region Reset Device Source Based on First Item Device Type
			// The device type of the first playback item decides whether the sources are shared
			// between views. Only DVR lists, or an empty playback list, are copied across.
			bool isDVR = false;
			int iPC = LbPlaySource.Items.Count;
			int iLC = LbLiveSource.Items.Count;
			if (iPC > 0)
			{
				ListBoxItem item = LbPlaySource.Items[0] as ListBoxItem;
				if (item != null)
				{
					if (item.Tag is Ui.SDK.Device)
					{
						isDVR = ((item.Tag as Ui.SDK.Device).Type == Ui.SDK.DeviceType.DEVICE_DVR);
					}
				}
			}

			if (viewType == SDK.ViewType.LIVE_VIEW && isDVR == true)
			{
				//Reset Item Shown by Device Type
				ResetDeviceSourceListShownType(SDK.DeviceType.DEVICE_DVR, SDK.ViewType.LIVE_VIEW);

				//Adding Device Source
				foreach (ListBoxItem item in this.LbPlaySource.Items)
				{
					Ui.SDK.Device device = item.Tag as Ui.SDK.Device;
					if (device != null)
					{
						// ValidateDeviceInSourceList is checked first so that switching views back
						// and forth does not add a device a second time.
						if (!ValidateDeviceInSourceList(device, SDK.ViewType.LIVE_VIEW, false))
						{
							ListBoxItem lbItem = CreateDeviceSourceItem(device, viewType);
							LbLiveSource.Items.Add(lbItem);
						}
					}
				}

				//Reset Lite Source Status
				UpdateOnlineDeviceList();

				//Auto Play
				ListBoxItem selectedItem = LbPlaySource.SelectedItem as ListBoxItem;
				if (selectedItem == null)
				{
					return;
				}

				Ui.SDK.Device selectedDevice = selectedItem.Tag as Ui.SDK.Device;
				if (selectedDevice == null)
				{
					return;
				}

				foreach (ListBoxItem lbiL in this.LbLiveSource.Items)
				{
					// Every live item is assumed to carry a Device in its Tag, because the result
					// of the cast is dereferenced without a null check.
					if ((lbiL.Tag as Ui.SDK.Device).Key == selectedDevice.Key)
					{
						lbiL.IsSelected = true;
						LiveViewListBoxItem_MouseDoubleClick(lbiL, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
						break;
					}
				}
			}
			else if (viewType == SDK.ViewType.PLAY_VIEW && iLC > 0)
			{
				// Live devices are copied into playback when the playback list is empty or already
				// holds DVRs. The shown device type is reset only when the list was empty, so an
				// existing DVR list keeps its setting.
				if (iPC <= 0 || isDVR == true)
				{
					if (iPC <= 0)
					{
						//Reset Item Shown by Device Type
						ResetDeviceSourceListShownType(SDK.DeviceType.DEVICE_DVR, SDK.ViewType.PLAY_VIEW);
					}

					//Adding Device Source
					foreach (ListBoxItem item in this.LbLiveSource.Items)
					{
						Ui.SDK.Device device = item.Tag as Ui.SDK.Device;
						if (device != null)
						{
							if (!ValidateDeviceInSourceList(device, viewType, false))
							{
								ListBoxItem lbItem = CreateDeviceSourceItem(device, viewType);
								LbPlaySource.Items.Add(lbItem);
							}
						}
					}
				}
			}
			#endregion

			// Runs again after the lists are rebuilt so the newly added items get their online
			// state at once, without waiting for the next timer tick.
			UpdateOnlineDeviceList();
		}

		#endregion

		/// <summary>
		/// Besides the slider, only elements registered in _DicResizeFeDesiredWidth that have a Tag
		/// are toggled. Hidden, unlike Collapsed, keeps their layout space, so the surrounding
		/// layout does not shift.
		/// </summary>
		private void VisiblePlayerControls(bool isVisible)
		{
			PlayerSlider.Visibility = (isVisible == true ? Visibility.Visible : Visibility.Hidden);
			foreach (FrameworkElement key in _DicResizeFeDesiredWidth.Keys)
			{
                if (key.Tag != null)
                {
                    key.Visibility = (isVisible == true ? Visibility.Visible : Visibility.Hidden);
                }
			}
		}

		private void PlayerContainer_Drop(object sender, DragEventArgs e)
		{
			if (IsContainedAnyDevicePlayerWindow())
			{
				Ui.SDK.SDKShell.UpdateRender(10);
			}
		}

		#region FormLayout Map Method

		/// <summary>
		/// Reverse walk with a count re-check, the same pattern used by the clear methods. Every
		/// player window showing this device gets the enabled state, not just the first one.
		/// </summary>
		private void ResetContainerPlayerWindowClosedButton(Ui.SDK.Device device, bool isEnabled)
		{
			if (device == null)
			{
				return;
			}
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				int tempCount = PlayerContainer.Children.Count;
				if (i < tempCount)
				{
					Systems.MdiChild mdiChild = PlayerContainer.Children[i];
					if (mdiChild != null)
					{
						if ((mdiChild.Content is Ui.Controls.PlayerLayout) && (mdiChild.Content as Ui.Controls.PlayerLayout).Device != null)
						{
							if ((mdiChild.Content as Ui.Controls.PlayerLayout).Device.Key == device.Key)
							{
								mdiChild.CloseButtonEnabled = isEnabled;
							}
						}
					}
				}
			}
		}

		private void ClearContainerAllPlayerWindows()
		{
			SDK.ViewType viewType = GetViewTypeMethod();
			ClearContainerAllPlayerWindows(viewType);
		}

		private void ClearContainerAllPlayerWindows(SDK.ViewType viewType)
		{
			ClearContainerPlayerWindows(null, viewType);
		}

		/// <summary>
		/// A null device clears all player windows. Otherwise only windows whose device key matches
		/// are closed. Also clears _IsDefaultWindow.
		/// </summary>
		private void ClearContainerPlayerWindows(Ui.SDK.Device device, SDK.ViewType viewType)
		{
			_IsDefaultWindow = false;
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				int tempCount = PlayerContainer.Children.Count;
				if (i < tempCount)
				{
					Systems.MdiChild mdiChild = PlayerContainer.Children[i];
					if (mdiChild != null)
					{
						// GPS windows are collapsed while player windows close, and only the first
						// one found is shown again afterwards.
						if (mdiChild.Content is Ui.Controls.GpsControl)
						{
							(mdiChild.Content as Ui.Controls.GpsControl).Visibility = Visibility.Collapsed;
						}

						Ui.Controls.PlayerLayout playerLayout = mdiChild.Content as Ui.Controls.PlayerLayout;
						// The highlight is removed before the window closes, so highlight handling
						// sees the window leave its highlighted state first.
						if (device == null || (playerLayout != null && playerLayout.Device != null && playerLayout.Device.Key == device.Key))
						{
							PlayerGotHighlighted(viewType, mdiChild, false);
						}

						if (playerLayout != null)
						{
							if (device == null || (playerLayout.Device != null && playerLayout.Device.Key == device.Key))
							{
								mdiChild.OnCloseButtonClick();
							}
						}
					}
				}
			}

			foreach (Systems.MdiChild mdiChild in PlayerContainer.Children)
			{
				if (mdiChild.Content is Ui.Controls.GpsControl)
				{
					(mdiChild.Content as Ui.Controls.GpsControl).Visibility = Visibility.Visible;
					break;
				}
			}
		}

		private void ClearContainerAllReliantWindows()
		{
			ClearContainerReliantWindows(null);
		}

		/// <summary>
		/// Closes info, GPS and chart windows for the given device, or all of them when device is
		/// null. Each continue stops further checks on a child whose window was just closed.
		/// </summary>
		private void ClearContainerReliantWindows(Ui.SDK.Device device)
		{
			_IsDefaultWindow = false;
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				int tempCount = PlayerContainer.Children.Count;
				if (i < tempCount)
				{
					Systems.MdiChild mdiChild = PlayerContainer.Children[i];
					if (mdiChild != null)
					{
						if (mdiChild.Content is Ui.Controls.InfoControl)
						{
							if (device == null || (mdiChild.Content as Ui.Controls.InfoControl).DeviceKey == device.Key)
							{
								mdiChild.OnCloseButtonClick();
								continue;
							}
						}

						if (mdiChild.Content is Ui.Controls.GpsControl)
						{
							if (device == null || (mdiChild.Content as Ui.Controls.GpsControl).DeviceKey == device.Key)
							{
								mdiChild.OnCloseButtonClick();
								continue;
							}
						}

						if (mdiChild.Content is Ui.Controls.ChartControl)
						{
							if (device == null || (mdiChild.Content as Ui.Controls.ChartControl).DeviceKey == device.Key)
							{
								mdiChild.OnCloseButtonClick();
								continue;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebinds every info, GPS and chart window to this device's key, whatever device they
		/// showed before. Player windows are left untouched.
		/// </summary>
		private void ChangeContainerReliantDeviceSourceWindowsKey(Ui.SDK.Device device)
		{
			if (device == null)
			{
				return;
			}
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Content is Ui.Controls.InfoControl)
					{
						(mdiChild.Content as Ui.Controls.InfoControl).DeviceKey = device.Key;
					}
					else if (mdiChild.Content is Ui.Controls.GpsControl)
					{
						(mdiChild.Content as Ui.Controls.GpsControl).DeviceKey = device.Key;
					}
					else if (mdiChild.Content is Ui.Controls.ChartControl)
					{
						(mdiChild.Content as Ui.Controls.ChartControl).DeviceKey = device.Key;
					}
				}
			}
		}

		private bool IsContainedAnyDevicePlayerWindow()
		{
			foreach (Systems.MdiChild mdiChild in PlayerContainer.Children)
			{
				if (mdiChild.Content is Ui.Controls.PlayerLayout)
				{
					if ((mdiChild.Content as Ui.Controls.PlayerLayout).Device != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool IsContainedSpecifiedDevicePlayerWindow(Ui.SDK.Device device)
		{
			if (device == null)
			{
				return false;
			}
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Content is Ui.Controls.PlayerLayout)
					{
						Ui.SDK.Device temp = (mdiChild.Content as Ui.Controls.PlayerLayout).Device;
						if (temp != null && device.Key == temp.Key)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when any player window shows a device whose key differs from the given one.
		/// This is the opposite test of IsContainedSpecifiedDevicePlayerWindow.
		/// </summary>
		private bool IsContainedUnspecifiedDevicePlayerWindow(Ui.SDK.Device device)
		{
			if (device == null)
			{
				return false;
			}
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Content is Ui.Controls.PlayerLayout)
					{
						Ui.SDK.Device temp = (mdiChild.Content as Ui.Controls.PlayerLayout).Device;
						if (temp != null && device.Key != temp.Key)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grows the layout only when the windows after adding would exceed the current capacity.
		/// For example, 3 open plus 2 adding is 5, and with a capacity of 4 the layout is reset to
		/// hold 5.
		/// </summary>
		private void ResetContainerLayoutType(int addingNumber)
		{
			if (addingNumber <= 0)
			{
				return;
			}
			int tempNumber = PlayerContainer.Children.Count + addingNumber;
			if (tempNumber > PlayerContainer.GetAccommodateMaxCount())
			{
				PlayerContainer.ResetLayoutToAccommodate(tempNumber);
			}
		}

		private void EnabledPlayerContainerMethod(bool isEnabled)
		{
			if (Thread.CurrentThread == this.PlayerContainer.Dispatcher.Thread)
			{
				EnabledPlayerContainer(isEnabled);
			}
			else
			{
				AsyncEnabledPlayerContainer d = new AsyncEnabledPlayerContainer(EnabledPlayerContainer);
				this.PlayerContainer.Dispatcher.BeginInvoke(d, isEnabled);
			}
		}

		private void EnabledPlayerContainer(bool isEnabled)
		{
			PlayerContainer.IsEnabled = isEnabled;
		}

		private void SetSpecifiedDevicePlayerWindowRecording(Ui.SDK.Device device, bool isRecording)
		{
			if (device == null)
			{
				return;
			}
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Content is Ui.Controls.PlayerLayout)
					{
						Ui.SDK.Device temp = (mdiChild.Content as Ui.Controls.PlayerLayout).Device;
						if (temp != null && device.Key == temp.Key)
						{
							mdiChild.IsRecording = isRecording;
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds a bitmask of the channels shown in visible player windows of this device.
		/// Channels 0 and 3 give 1 + 8 = 9. Duplicate channels are skipped so each bit is added
		/// only once. A null device gives 0.
		/// </summary>
		private uint GetSpecifiedDevicePlayerWindowCHMap(Ui.SDK.Device device)
		{
			if (device == null)
			{
				return 0;
			}
			List<int> chList = new List<int>();
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Visibility == Visibility.Visible)
					{
						if (mdiChild.Content is Ui.Controls.PlayerLayout)
						{
							Ui.SDK.Device temp = (mdiChild.Content as Ui.Controls.PlayerLayout).Device;
							if (temp != null && device.Key == temp.Key && !chList.Contains(temp.CurrentChannel))
							{
								chList.Add(temp.CurrentChannel);
							}
						}
					}
				}
			}

			uint chMap = 0;
			foreach (int ch in chList)
			{
				chMap += (uint)Math.Pow(2, ch);
			}

			return chMap;
		}

		/// <summary>
		/// Devices come back in reverse child order, last child first. That order decides which
		/// device is devices[0] in ResetContainedHighlightedPlayerWindowDevice.
		/// </summary>
		private List<Ui.SDK.Device> GetContainedHighlightedPlayerWindowDevice()
		{
			List<Ui.SDK.Device> devices = new List<Ui.SDK.Device>();
			int count = PlayerContainer.Children.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Systems.MdiChild mdiChild = PlayerContainer.Children[i];
				if (mdiChild != null)
				{
					if (mdiChild.Highlighted)
					{
						if (mdiChild.Content is Ui.Controls.PlayerLayout)
						{
							Ui.SDK.Device device = (mdiChild.Content as Ui.Controls.PlayerLayout).Device;
							if (device != null)
							{
								devices.Add(device);
							}
						}
					}
				}
			}
			return devices;
		}

		/// <summary>
		/// Audio is rerouted only when one or two player windows are highlighted, and never while
		/// all windows are loading.
		/// </summary>
		private void ResetContainedHighlightedPlayerWindowDevice(Ui.SDK.Device highlightedDevice)
		{
			if (_IsDeviceLoadingAllPlayerWindows)
			{
				return;
			}
			List<Ui.SDK.Device> devices = GetContainedHighlightedPlayerWindowDevice();
			if (highlightedDevice == null || devices == null)
			{
				return;
			}
			int number = devices.Count;
			if (number <= 0 || number > 2)
			{
				return;
			}

			int ch = highlightedDevice.CurrentChannel;
			int audioCh = highlightedDevice.CurrentChannel;
			Ui.SDK.ViewType viewType = GetViewTypeMethod();
			// With two highlighted windows, video goes to the other window's channel and audio
			// stays on the highlighted one. With the highlighted device on channel 2 and the other
			// on 5, ch is 5 and audioCh is 2 in either list order.
			if (number > 1)
			{
				if (devices[0].CurrentChannel == highlightedDevice.CurrentChannel)
				{
					ch = devices[1].CurrentChannel;
					audioCh = devices[0].CurrentChannel;
				}
				else
				{
					ch = devices[0].CurrentChannel;
					audioCh = devices[1].CurrentChannel;
				}
			}

			// A device that is being removed gets no new audio routing. In live view the map then
			// holds only the highlighted channel's bit, so channel 3 gives 1 << 3 = 8.
			if (_RemovingDevice == null || highlightedDevice.Key != _RemovingDevice.Key)
			{
				Ui.SDK.SDKShell.PlayAudioControl(highlightedDevice, viewType, ch, audioCh);

				if (viewType == Ui.SDK.ViewType.LIVE_VIEW)
				{
					Ui.SDK.SDKShell.AudioVideoMap = (uint)(1 << highlightedDevice.CurrentChannel);
					Ui.SDK.SDKShell.ViewInfoControl(highlightedDevice, viewType, Ui.SDK.ViewInfoType.VIEW_INFO, Ui.SDK.Speed.SPEED_0X);
				}
			}
		}
	}
}
