/*
 * Searches a device's recording map ("diskmap") and marks the playback calendar's days that have
 * recordings, then turns clicks on those days into playback or an event search, and keeps the
 * calendar's selected date range in step. The search methods run off the UI thread: they call
 * SDKShell to open a search, take the list of DISKMAP_T_P2 entries, and always close it before
 * handing the list to UpdateDayButtonInMonthMethod, which moves the work onto the calendar's
 * dispatcher. UpdateDayButtonInMonth resets the visible 42-day grid, tags and colours the days
 * with recordings, and rebuilds _AllEventDays, which the event-range helpers later read. Shared
 * flags such as _IsCancelSearchDiskmap, _IsSearchDiskmap and the click-detection fields tie the
 * handlers to these searches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Drawing;
using Ui.SDK;
using Microsoft.Windows.Controls;
using UiToolkit.Controls;
using Ui.Windows;

namespace Ui
{
	public partial class MainWindow
	{
		#region Playback search diskmap
		/// <summary>
		/// Finds the latest month with recordings, loads its day-scale diskmap, and can set
		/// device.PlayBackTime to the start of the latest recorded day; the calendar update is
		/// posted to the UI thread. The same device object is always returned.
		/// </summary>
		private Device SearchDeviceRecentDiskmap(Device device, bool resetDevicePlayTime)
		{
			// If do not have this if, when change source and easy change...
			// Device will exception because controlled more than one thread.
			while (_IsDeviceLoadingAllPlayerWindows)
			{
				// Polls every 100 ms and blocks the calling thread until loading ends, with no
				// timeout, so it must not run on the UI thread.
				Thread.Sleep(100);
			}

			WriteToLog("SearchDeviceRecentDiskmap() DeviceType: " + device.Type + " " + device.Key);
			// Default month when nothing with recordings is found, so the calendar then shows the
			// current month.
			DateTime recentDay = DateTime.Now.Date;
			List<DISKMAP_T_P2> dayScaleMonthDiskmaplist = null;
			const int recentMonth = 2;

			if (device.Type == DeviceType.DEVICE_DVR)
			{
				uint nStartTime = 0;
				uint nEndTime = 0;
				SDKShell.GetDiskTime(device, ref nStartTime, ref nEndTime);
				WriteToLog("GetDisktime end");
				DateTime endTime = Share.ConvertToDateTime(nEndTime);
				// A DVR skips the month scan: the month holding the disk's end time is used
				// directly. If the end time falls on the 17th, recentDay is the 1st of that month
				// and searchEndTime is 23:59:59 on its last day.
				recentDay = new DateTime(endTime.Year, endTime.Month, 1);
				DateTime searchEndTime = recentDay.AddMonths(1).AddSeconds(-1);
				dayScaleMonthDiskmaplist = SDKShell.OpenDeviceSearchDiskmap(device, recentDay, searchEndTime,
					DiskmapScale.DAY, null, recentMonth, 1);// Playback need 1 month
			}
			else
			{
				// Month-scale search over eleven calendar years, from 1 January five years back to
				// 31 December five years ahead of today.
				List<DISKMAP_T_P2> widthScaleYearDiskmaplist = SDKShell.OpenDeviceSearchDiskmap(device,
					new DateTime(recentDay.Year - 5, 1, 1), new DateTime(recentDay.Year + 5, 12, 31), DiskmapScale.MONTH,
					recentMonth, 0);
				int countYear = widthScaleYearDiskmaplist.Count;

				if (countYear > 0)
				{
					// Walks from the last entry back, so the highest-index month with a nonzero
					// record status is chosen; only that one month is searched at day scale.
					for (int i = countYear - 1; i >= 0; i--)
					{
						// Cancel is checked before each entry; breaking here leaves
						// dayScaleMonthDiskmaplist null.
						if (_IsCancelSearchDiskmap)
						{
							CloseStatusMessageMethod();
							break;
						}
						DISKMAP_T_P2 diskmaptP2 = widthScaleYearDiskmaplist[i];
						if (diskmaptP2.uiRecordStatus != 0u)
						{
							DateTime searchYearTime = Share.ConvertToDateTime(diskmaptP2.nStartTime);
							recentDay = new DateTime(searchYearTime.Year, searchYearTime.Month, 1);
							DateTime searchEndTime = recentDay.AddMonths(1).AddSeconds(-1);
							SDKShell.AsyncDiskmapCallback asyncCallback = null;
							// Only DEVICE_MULTI_FILE devices pass the calendar updater to the SDK
							// as a callback; other types pass null.
							if (device.Type == DeviceType.DEVICE_MULTI_FILE)
							{
								asyncCallback = UpdateDayButtonInMonthMethod;
							}
							dayScaleMonthDiskmaplist = SDKShell.OpenDeviceSearchDiskmap(device, recentDay, searchEndTime, 
								DiskmapScale.DAY, asyncCallback, recentMonth, recentMonth - 1);
							break;
						}
					}
				}
			}

			// Close runs on every path, including after a cancel or when no month had recordings.
			SDKShell.CloseDeviceSearchDiskmap(device);
			// After a cancel, neither PlayBackTime nor the calendar is touched.
			if (_IsCancelSearchDiskmap)
			{
				CloseStatusMessageMethod();
				return device;
			}

			if (resetDevicePlayTime)
			{
				int size = 0;
				if (dayScaleMonthDiskmaplist != null)
				{
					size = dayScaleMonthDiskmaplist.Count;
				}
				// Stays INVALID_PLAY_TIME when the list is null, empty, or has no day with
				// recordings.
				device.PlayBackTime = INVALID_PLAY_TIME;
				// Scanned backwards so the highest-index recorded day gives the play time.
				for (int i = size - 1; i >= 0; i--)
				{
					DISKMAP_T_P2 diskmaptP2 = dayScaleMonthDiskmaplist[i];
					if (diskmaptP2.uiRecordStatus != 0u)
					{
						device.PlayBackTime = diskmaptP2.nStartTime;
						break;
					}
				}
			}

			//20140205 Add ListBoxItem check existed
			LbPlaySource.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
				(GeneralVoidDelegate)(() =>
				{
					// Runs on the list box's dispatcher and refreshes the calendar only while the
					// device is still listed in LbPlaySource, matched by Key; recentDay and the
					// list are captured from the search above.
					bool isExisted = false;
					foreach (ListBoxItem item in LbPlaySource.Items)
					{
						Device tag = item.Tag as Device;
						if (tag != null && tag.Key == device.Key)
						{
							isExisted = true;
							break;
						}
					}
					if (isExisted)
					{
						// clearSelected is false, so the stored selected range is reapplied rather
						// than cleared.
						UpdateDayButtonInMonthMethod(recentDay, false, dayScaleMonthDiskmaplist);
					}
				}));

			return device;
		}

		/// <summary>
		/// Blocking search for the month that holds startTime. The calendar handlers run it through
		/// a delegate BeginInvoke, so it runs on a pool thread and PlaybackSearchDiskmapFinished is
		/// called when it ends.
		/// </summary>
		private void SearchDeviceSpecialMonthDiskmap(Device device, DateTime startTime)
		{
			DateTime startDay = GetMonthFirstDay(startTime);
			// Covers the whole month: from the 1st at 00:00:00 to the last day at 23:59:59,
			// whatever day startTime falls on.
			DateTime endDay = startDay.AddMonths(1).AddSeconds(-1);
			SDKShell.AsyncDiskmapCallback asyncCallback = null;
			if (device.Type == DeviceType.DEVICE_MULTI_FILE)
			{
				asyncCallback = UpdateDayButtonInMonthMethod;
			}
			List<DISKMAP_T_P2> dayScaleMonthDiskmaplist = SDKShell.OpenDeviceSearchDiskmap(device,
				startDay, endDay, DiskmapScale.DAY, asyncCallback, 1, 0);
			SDKShell.CloseDeviceSearchDiskmap(device);
			// The update runs after the search is closed; a null list just leaves every day
			// disabled.
			UpdateDayButtonInMonthMethod(startDay, false, dayScaleMonthDiskmaplist);
		}

		private void CancelDeviceSearchDiskmap(Device device)
		{
			// Queued on the dispatcher by CalendarPlay_SearchCancelled.
			SDKShell.StopDeviceSearchDiskmap(device);
		}
		#endregion

		/// <summary>
		/// Only the play view has a calendar here; any other view gives null, which makes the
		/// updaters do nothing.
		/// </summary>
		private Microsoft.Windows.Controls.Calendar GetCalendarByViewType()
		{
			ViewType viewType = GetViewTypeMethod();
			if (viewType == ViewType.PLAY_VIEW)
			{
				return calendarPlay;
			}
			return null;
		}

		#region Diskmap Disable day button
		private void UpdateDayButtonInMonthMethod(DateTime displayMonthDay, bool clearSelected,
			List<DISKMAP_T_P2> dayScaleMonthDiskmaplist)
		{
			Microsoft.Windows.Controls.Calendar calendar = GetCalendarByViewType();
			UpdateDayButtonInMonthMethod(calendar, displayMonthDay, clearSelected, dayScaleMonthDiskmaplist);
		}

		/// <summary>
		/// Runs the update directly on the calendar's own thread; otherwise queues it with
		/// BeginInvoke, so the caller does not wait for the redraw.
		/// </summary>
		private void UpdateDayButtonInMonthMethod(Microsoft.Windows.Controls.Calendar calendar,
			DateTime displayMonthDay, bool clearSelected, List<DISKMAP_T_P2> dayScaleMonthDiskmaplist)
		{
			if (calendar == null)
			{
				return;
			}

			if (Thread.CurrentThread == calendar.Dispatcher.Thread)
			{
				UpdateDayButtonInMonth(calendar, displayMonthDay, clearSelected, dayScaleMonthDiskmaplist);
			}
			else
			{
				AsyncUpdateDayButtonInMonth asyncCallback = new AsyncUpdateDayButtonInMonth(UpdateDayButtonInMonth);
				calendar.Dispatcher.BeginInvoke(asyncCallback, calendar, displayMonthDay, clearSelected, dayScaleMonthDiskmaplist);
			}
		}

		private DateTime GetMonthFirstDay(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		private DateTime GetMonthLastDay(DateTime date)
		{
			// In a 30-day month any input date gives the 30th.
			return new DateTime(date.Year, date.Month, 1).AddMonths(1).AddDays(-1);
		}

		// Calendar中該月需要先呈現幾天的上個月的日子來湊滿一星期
		private int GetNumberOfDisplayedDaysFromPreviousMonth(Microsoft.Windows.Controls.Calendar calendar, DateTime firstOfMonth)
		{
			System.Globalization.Calendar cal = new System.Globalization.GregorianCalendar();
			DayOfWeek dayOfWeek = cal.GetDayOfWeek(firstOfMonth);
			// The result is 1 to 7, never 0. With FirstDayOfWeek Sunday and the 1st on a
			// Wednesday, (3 - 0 + 7) % 7 = 3; if the 1st is a Sunday the 0 becomes 7, so a full
			// week of the previous month is shown.
			int num_of_days = ((int)dayOfWeek - (int)calendar.FirstDayOfWeek + 7) % 7;
			if (num_of_days == 0)
			{
				num_of_days = 7;
			}
			return num_of_days;
		}

		/// <summary>
		/// Must run on the calendar's thread. Every button in the 42-day grid is first cleared and
		/// disabled, then only days with a nonzero record status are tagged, coloured and given
		/// click handlers.
		/// </summary>
		private void UpdateDayButtonInMonth(Microsoft.Windows.Controls.Calendar calendar,
			DateTime displayMonthDay, bool clearSelected, List<DISKMAP_T_P2> dayScaleMonthDiskmaplist)
		{
			// This check is only for remove device, because it will trigger the play first device behavior.
			if (_IsRemovedDevice && !clearSelected && dayScaleMonthDiskmaplist != null)
			{
				// The flag is consumed, so only this one update is skipped.
				_IsRemovedDevice = false;
				return;
			}

			// Rebuilt on every call, so the range helpers see only recorded days shown in the
			// current grid, in the diskmap list's order.
			_AllEventDays.Clear();
			ViewType viewType = GetViewTypeMethod();
			DateTime firstOfMonth = GetMonthFirstDay(displayMonthDay);
			// Set before the grid is walked so FindDayButtonFromDay returns the buttons for this
			// month.
			calendar.DisplayDate = firstOfMonth;
			int num_of_days = GetNumberOfDisplayedDaysFromPreviousMonth(calendar, firstOfMonth);
			// Covers 42 days starting num_of_days before the 1st; with num_of_days 3, i runs from
			// -3 to 38.
			for (int i = -num_of_days; i < 42 - num_of_days; i++)
			{
				DateTime day = firstOfMonth.AddDays(i);
				Microsoft.Windows.Controls.Primitives.CalendarDayButton dayButton = calendar.FindDayButtonFromDay(day);
				if (dayButton != null)
				{
					dayButton.Tag = null;
					// Removing before the later AddHandler stops handlers from stacking up across
					// updates; a new delegate for the same method and target removes the earlier
					// one.
					dayButton.RemoveHandler(MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(DayButton_MouseLeftButtonUp));

					//20140204 Add playback calendar event trigger playback
					if (viewType == ViewType.PLAY_VIEW)
					{
						dayButton.RemoveHandler(KeyUpEvent, new KeyEventHandler(DayButton_KeyUp));
					}

					dayButton.Background = null;
					dayButton.NewDayBackground = null;
					dayButton.IsEnabled = false;
				}
			}

			if (dayScaleMonthDiskmaplist == null)
			{
				// A null list means "no recordings", which is how the calendar handlers clear the
				// month while a search is pending.
				dayScaleMonthDiskmaplist = new List<DISKMAP_T_P2>();
			}

			foreach (DISKMAP_T_P2 diskmaptP2 in dayScaleMonthDiskmaplist)
			{
				if (diskmaptP2.uiRecordStatus != 0u)
				{
					DateTime realDay = Share.ConvertToDateTime(diskmaptP2.nStartTime);
					Microsoft.Windows.Controls.Primitives.CalendarDayButton dayButton = calendar.FindDayButtonFromDay(realDay.Date);
					if (dayButton != null)
					{
						// Days of the neighbouring months shown in the grid get a tag and colour
						// but stay disabled.
						if (firstOfMonth.Month == realDay.Month)
						{
							dayButton.IsEnabled = true;
						}
						dayButton.Tag = diskmaptP2;
						dayButton.NewDayBackground = Share.GetRecordStatusBrush(diskmaptP2.uiRecordStatus);
						// handledEventsToo is true, so the handler still fires when the button has
						// already marked the mouse-up as handled.
						dayButton.AddHandler(MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(DayButton_MouseLeftButtonUp), true);

						//20140204 Add playback calendar event trigger playback
						if (viewType == ViewType.PLAY_VIEW)
						{
							dayButton.AddHandler(KeyUpEvent, new KeyEventHandler(DayButton_KeyUp), true);
						}

						// The button's DataContext date is stored, not the diskmap time, so
						// entries are plain calendar days.
						_AllEventDays.Add((DateTime)dayButton.DataContext);
					}
				}
			}

			if (clearSelected)
			{
				// Clearing also drops the remembered range for calendarPlay; otherwise the
				// remembered range is reselected.
				calendar.ClearValue(Microsoft.Windows.Controls.Calendar.SelectedDateProperty);
				//20140811 Add for playback multiple selectd dates.
				if (calendar.Name == calendarPlay.Name)
				{
					_PlaybackSelectedDates = null;
				}
			}
			else
			{
				//20140811 Modified for playback multiple selectd dates.
				if (calendar.Name == calendarPlay.Name)
				{
					SetPlaybackCalendarSelectedDates(false);
				}
			}
		}
		#endregion Diskmap Disable day button

		#region Search event relative
		/// <summary>
		/// Grows eventDay into the run of consecutive recorded days around it, matching by day of
		/// month only. With _AllEventDays holding the 3rd, 4th, 5th and 8th and eventDay the 4th,
		/// the result is the 3rd at 00:00 to the 5th at 23:59:59. If no day matches, startDay and
		/// endDay keep the caller's values.
		/// </summary>
		private void GetEventDaysRange(DateTime eventDay, ref DateTime startDay, ref DateTime endDay)
		{
			int selectedIndex = int.MinValue;
			int ita = 0;
			foreach (DateTime item in _AllEventDays)
			{
				if (item.Day == eventDay.Day)
				{
					selectedIndex = ita;
					startDay = item;
					endDay = item.AddDays(1).AddSeconds(-1);
					break;
				}
				ita++;
			}

			if (selectedIndex == int.MinValue)
			{
				return;
			}

			// Walks back while each earlier entry is exactly one day before the next; the first
			// gap ends the run.
			for (int i = selectedIndex - 1; i >= 0; i--)
			{
				DateTime sortDay = _AllEventDays[i + 1];
				if (sortDay.AddDays(-1).Day - _AllEventDays[i].Day != 0)
				{
					startDay = sortDay;
					break;
				}
				startDay = _AllEventDays[i];
			}

			// Walks forward the same way; endDay is always 23:59:59 on the last day of the run.
			for (int i = selectedIndex + 1; i < _AllEventDays.Count; i++)
			{
				DateTime sortDay = _AllEventDays[i - 1];
				if (_AllEventDays[i].Day - sortDay.AddDays(1).Day != 0)
				{
					endDay = sortDay.AddDays(1).AddSeconds(-1);
					break;
				}
				endDay = _AllEventDays[i].AddDays(1).AddSeconds(-1);
			}
		}

		/// <summary>
		/// Takes the first and last selected dates when more than one is selected, else the single
		/// eventDay, then widens by an adjacent recorded day. With eventDay the 10th and recorded
		/// days 9, 10 and 11, the range becomes the 9th at 00:00 to the 11th at 23:59:59.
		/// </summary>
		private void GetEventDaysRangeEx(DateTime eventDay, ref DateTime startDay, ref DateTime endDay)
		{
			System.Windows.Controls.SelectedDatesCollection selectedCollection = calendarPlay.SelectedDates;
			if (selectedCollection.Count > 1)
			{
				startDay = selectedCollection[0];
				endDay = selectedCollection[selectedCollection.Count - 1].AddDays(1).AddSeconds(-1);
			}
			else
			{
				startDay = eventDay;
				endDay = eventDay.AddDays(1).AddSeconds(-1);
			}

			foreach (DateTime item in _AllEventDays)
			{
				if (startDay.Day - 1 == item.Day)
				{
					startDay = item;
				}
				if (endDay.Day + 1 == item.Day)
				{
					endDay = item.AddDays(1).AddSeconds(-1);
					// The loop stops at the first recorded day right after the end, so entries
					// after it cannot move startDay.
					break;
				}
			}
		}
		#endregion Search event relative

		private void EnabledCalendarMethod(Microsoft.Windows.Controls.Calendar calendar, bool isEnabled)
		{
			if (calendar == null)
			{
				return;
			}

			if (Thread.CurrentThread == calendar.Dispatcher.Thread)
			{
				EnabledCalendar(calendar, isEnabled);
			}
			else
			{
				AsyncEnabledCalendar asyncCalendar = new AsyncEnabledCalendar(EnabledCalendar);
				// Queued at Normal priority when called from another thread, like the day-button
				// updater.
				calendar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, asyncCalendar, calendar, isEnabled);
			}
		}

		private void EnabledCalendar(Microsoft.Windows.Controls.Calendar calendar, bool isEnabled)
		{
			// Toggles calendarPlay whatever calendar is passed; only the day buttons are read from
			// the parameter.
			calendarPlay.IsEnabled = isEnabled;
			if (isEnabled)
			{
				ViewType viewType = GetViewTypeMethod();
				if (viewType == ViewType.PLAY_VIEW)
				{
					DateTime firstOfMonth = GetMonthFirstDay(calendar.DisplayDate);
					int num_of_days = GetNumberOfDisplayedDaysFromPreviousMonth(calendar, firstOfMonth);
					for (int i = -num_of_days; i < 42 - num_of_days; i++)
					{
						DateTime day = firstOfMonth.AddDays(i);
						Microsoft.Windows.Controls.Primitives.CalendarDayButton dayButton = calendar.FindDayButtonFromDay(day);
						// Any tagged button in the 42-day grid is re-enabled, including tagged
						// days from neighbouring months.
						if (dayButton != null && dayButton.Tag != null)
						{
							dayButton.IsEnabled = true;
						}
					}
				}
			}
		}

		private void CalendarPlay_SearchCancelled(object sender, RoutedEventArgs e)
		{
			// The flag is read by the month loop in SearchDeviceRecentDiskmap; disabling the
			// cancel button allows only one stop request per search.
			_IsCancelSearchDiskmap = true;
			Device searchDiskmapDevice = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			lcCalendarPlay.SetCancelEnabled(false);
			AsyncCancelDeviceSearchDiskmap asyncCancelDevice = new AsyncCancelDeviceSearchDiskmap(CancelDeviceSearchDiskmap);
			Dispatcher.BeginInvoke(asyncCancelDevice, DispatcherPriority.Normal, searchDiskmapDevice);
			CloseStatusMessageMethod();
		}

		#region Update calendar date event
		private void CalendarPlay_PreviousNextButtonClicked(object sender, EventArgs e)
		{
			// Month changes are ignored while a diskmap search is running.
			if (_IsSearchDiskmap)
			{
				return;
			}

			// Clears the month at once with a null list, then fills it when the pool-thread search
			// for the selected device finishes.
			UpdateDayButtonInMonthMethod(calendarPlay, calendarPlay.DisplayDate, false, null);
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (device == null)
			{
				return;
			}

			PlaybackSearchDiskmapStarted(false, device);
			AsyncSearchDeviceSpecialMonthDiskmap asyncPlayback = new AsyncSearchDeviceSpecialMonthDiskmap(SearchDeviceSpecialMonthDiskmap);
			asyncPlayback.BeginInvoke(device, calendarPlay.DisplayDate, PlaybackSearchDiskmapFinished, null);
		}

		private void CalendarPlay_HeaderButtonClicked(object sender, EventArgs e)
		{
			System.Windows.Point dpi = Share.GetSystemDpiSetting();
			SymWindow symWindow = new SymWindow();
			symWindow.MonthSelected += PlaybackSymWindow_MonthSelected;
			symWindow.Device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			symWindow.Owner = this;

			// Placed beside the player border and level with the calendar, with screen coordinates
			// multiplied by the system DPI factor.
			symWindow.Left = PlayerWindowBorder.PointToScreen(new System.Windows.Point(3, 0)).X * dpi.X;
			symWindow.Top = calendarPlay.PointToScreen(new System.Windows.Point()).Y * dpi.Y;
			symWindow.ShowDialog();
		}

		private void PlaybackSymWindow_MonthSelected(object sender, MonthSelectedEventArgs e)
		{
			if (_IsSearchDiskmap)
			{
				return;
			}
			// Same sequence as the previous/next handler, but the chosen month is shown first.
			calendarPlay.DisplayDate = e.Date;
			UpdateDayButtonInMonthMethod(calendarPlay, calendarPlay.DisplayDate, false, null);
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (device == null)
			{
				return;
			}

			PlaybackSearchDiskmapStarted(false, device);
			AsyncSearchDeviceSpecialMonthDiskmap asyncPlayback = new AsyncSearchDeviceSpecialMonthDiskmap(SearchDeviceSpecialMonthDiskmap);
			asyncPlayback.BeginInvoke(device, calendarPlay.DisplayDate, PlaybackSearchDiskmapFinished, null);
		}
		#endregion Update calendar date event

		#region DayButton action
		// Solve Space key and MouseLeftButtonUp problem
		private void DayButton_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Space)
			{
				return;
			}
			// Space is replayed as a left mouse-up, so the keyboard goes through the same
			// single/double-click detection.
			DayButton_MouseLeftButtonUp(sender, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
		}

		/// <summary>
		/// Tells single from double clicks. The first click records a rectangle of the system
		/// double-click size centred on the pointer and starts the timer; a second click inside it
		/// before _Milliseconds reaches DOUBLE_CLICLK_TIME marks a double click. Clicks with Ctrl
		/// or Shift held, and all clicks during an event search, are ignored.
		/// </summary>
		private void DayButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_IsSearchEvent || (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
			{
				return;
			}

			System.Windows.Point point = e.GetPosition(this);
			if (_IsFirstClick)
			{
				_IsFirstClick = false;
				// With a 4×4 double-click size and the pointer at (100, 50), the rectangle starts
				// at (98, 48) and is 4×4.
				_DoubleClickRectangle = new Rectangle((int)point.X - System.Windows.Forms.SystemInformation.DoubleClickSize.Width / 2, 
					(int)point.Y - System.Windows.Forms.SystemInformation.DoubleClickSize.Height / 2, System.Windows.Forms.SystemInformation.DoubleClickSize.Width,
					System.Windows.Forms.SystemInformation.DoubleClickSize.Height);
				if (_CheckTimer == null)
				{
					// Created once and reused for later clicks.
					_CheckTimer = new DispatcherTimer();
					_CheckTimer.Tick += CheckClickType_Tick;
					_CheckTimer.Interval = new TimeSpan(0, 0, 0, 0, 5);
				}
				_CheckTimer.Start();
			}
			else
			{
				if (_DoubleClickRectangle.Contains((int)point.X, (int)point.Y) && _Milliseconds < DOUBLE_CLICLK_TIME
					&& !_IsDoubleClick)
				{
					_IsDoubleClick = true;
				}
			}
		}

		private void CheckClickType_Tick(object sender, EventArgs e)
		{
			// Time is counted as 5 ms per tick rather than measured, so the real wait is at least
			// as long as _Milliseconds shows.
			_Milliseconds += 5;
			// Keeps waiting until a double click is seen or the limit is reached.
			if (!_IsDoubleClick && _Milliseconds < DOUBLE_CLICLK_TIME)
			{
				return;
			}

			_CheckTimer.Stop();
			Device device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			if (_IsDoubleClick)
			{
				// A double click stops the current playback before starting playback for the
				// selected date.
				_IsFirstPlay = true;
				SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
				StopDevicePlayback(device, ViewType.PLAY_VIEW);
				//20140227 Modified for shorttime click Minimize 2 then cannot start playback.
				MemoryMaxWorkingSet();
				PlaybackByCalendarSelectedDateMethod(device);
			}
			else
			{
				// A single click searches events only when the selected day differs from the first
				// event already listed.
				if (!CheckSameDay())
				{
					ResetSearchFilterButtonStatus(false);
					SearchEventByCalendarSelectedDate(device, false);
				}
			}
			// Reset on both paths so the next click starts a new pair.
			_IsFirstClick = true;
			_IsDoubleClick = false;
			_Milliseconds = 0;
		}

		/// <summary>
		/// True in live view. Otherwise compares the selected date with the start date of the first
		/// tvEvent item; an empty tree or an unknown tag type compares against DateTime.MinValue.
		/// </summary>
		private bool CheckSameDay()
		{
			ViewType viewType = GetViewTypeMethod();
			if (viewType == ViewType.LIVE_VIEW)
			{
				return true;
			}

			DateTime firstDateTime = DateTime.MinValue;
			if (!tvEvent.Items.IsEmpty)
			{
				TreeViewItem firstTreeViewItem = (TreeViewItem)tvEvent.Items.GetItemAt(0);
				if (firstTreeViewItem.Tag is EVENT_T_P2)
				{
					firstDateTime = Share.ConvertToDateTime(((EVENT_T_P2)firstTreeViewItem.Tag).nStartTime);
				}
				else if (firstTreeViewItem.Tag is NORMAL_SEGMENT)
				{
					firstDateTime = ((NORMAL_SEGMENT)firstTreeViewItem.Tag).StartTime;
				}
				else if (firstTreeViewItem.Tag is ALARM_SEGMENT)
				{
					firstDateTime = ((ALARM_SEGMENT)firstTreeViewItem.Tag).StartTime;
				}
			}

			return calendarPlay.SelectedDate != null && calendarPlay.SelectedDate.Value.Date == firstDateTime.Date;
		}

		private void EventTree_SearchCancelled(object sender, RoutedEventArgs e)
		{
			// Mirrors the calendar cancel for event searches: the flag is set first, then the stop
			// is queued on the dispatcher.
			_IsCancelSearchEvent = true;
			Device searchEventDevice = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
			lcEventTree.SetCancelEnabled(false);
			AsyncCancelDeviceSearchEvent asyncCancelDevice = new AsyncCancelDeviceSearchEvent(CancelDeviceSearchEvent);
			Dispatcher.BeginInvoke(asyncCancelDevice, DispatcherPriority.Normal, searchEventDevice);
			CloseStatusMessageMethod();
		}
		#endregion DayButton action

		#region Playback calendar selected date
		// The parameter startDay and endDay both be set new values.
		private void RegetPlaybackCalendarSelectedDates(bool nowSelected,
			out DateTime startDay, out DateTime endDay)
		{
			// With nowSelected false the remembered range is used; otherwise the calendar's live
			// selection is read according to its SelectionMode. Both values stay DateTime.MinValue
			// when nothing is selected.
			startDay = DateTime.MinValue;
			endDay = DateTime.MinValue;
			if (!nowSelected)
			{
				GetCollectionMinMaxDates(_PlaybackSelectedDates, out startDay, out endDay);
			}
			else if (calendarPlay.SelectionMode == System.Windows.Controls.CalendarSelectionMode.SingleDate)
			{
				if (calendarPlay.SelectedDate == null)
				{
					return;
				}
				startDay = calendarPlay.SelectedDate.Value;
				endDay = startDay;
			}
			else if (calendarPlay.SelectionMode == System.Windows.Controls.CalendarSelectionMode.SingleRange ||
				calendarPlay.SelectionMode == System.Windows.Controls.CalendarSelectionMode.MultipleRange)
			{
				GetCollectionMinMaxDates(calendarPlay.SelectedDates, out startDay, out endDay);
			}
		}

		private void GetCollectionMinMaxDates(ObservableCollection<DateTime> collection,
			out DateTime startDay, out DateTime endDay)
		{
			// Returns the earliest and latest date parts; {12th, 5th, 9th} gives the 5th and 12th.
			// Null or empty gives DateTime.MinValue for both.
			startDay = DateTime.MinValue;
			endDay = DateTime.MinValue;
			if (collection == null || collection.Count == 0)
			{
				return;
			}
			startDay = collection[0].Date;
			endDay = collection[0].Date;
			foreach (var item in collection)
			{
				if (item.Date < startDay)
				{
					startDay = item.Date;
				}
				if (item.Date > endDay)
				{
					endDay = item.Date;
				}
			}
		}

		private void SetPlaybackCalendarSelectedDates(bool nowSelected)
		{
			DateTime startDay;
			DateTime endDay;
			RegetPlaybackCalendarSelectedDates(nowSelected, out startDay, out endDay);
			ResetPlaybackCalendarSelectedDatesMethod(startDay, endDay);
		}

		private void ResetPlaybackCalendarSelectedDatesMethod(DateTime startDay, DateTime endDay)
		{
			// Same thread check as the other updaters: direct call on the calendar's thread, else
			// queued.
			if (Thread.CurrentThread == calendarPlay.Dispatcher.Thread)
			{
				ResetPlaybackCalendarSelectedDates(startDay, endDay);
			}
			else
			{
				AsyncResetPlaybackCalendarSelectedDates asyncReset = new AsyncResetPlaybackCalendarSelectedDates(ResetPlaybackCalendarSelectedDates);
				calendarPlay.Dispatcher.BeginInvoke(asyncReset, startDay, endDay);
			}
		}

		private void ResetPlaybackCalendarSelectedDates(DateTime startDay, DateTime endDay)
		{
			// Clears the selection first. For an empty or reversed range it stops there and leaves
			// _PlaybackSelectedDates unchanged.
			startDay = startDay.Date;
			endDay = endDay.Date;
			calendarPlay.ClearValue(Microsoft.Windows.Controls.Calendar.SelectedDateProperty);
			if (startDay == DateTime.MinValue || endDay == DateTime.MinValue || startDay > endDay)
			{
				return;
			}

			//region Record _PlaybackSelectedDates
			if (_PlaybackSelectedDates == null)
			{
				_PlaybackSelectedDates = new ObservableCollection<DateTime>();
			}
			else
			{
				_PlaybackSelectedDates.Clear();
			}
			// Only the two endpoints are stored, which is enough because GetCollectionMinMaxDates
			// later reads just the minimum and maximum.
			_PlaybackSelectedDates.Add(startDay);
			_PlaybackSelectedDates.Add(endDay);

			DateTime displayMonth = calendarPlay.DisplayDate.Date;
			DateTime firstDayOfMonth = GetMonthFirstDay(displayMonth);
			DateTime lastDayOfMonth = GetMonthLastDay(displayMonth);
			// The stored range is kept even when none of it falls in the shown month, so it can
			// reappear after a later update.
			if (startDay > lastDayOfMonth || endDay < firstDayOfMonth)
			{
				return;
			}
			if (startDay < firstDayOfMonth)
			{
				startDay = firstDayOfMonth;
			}
			if (endDay > lastDayOfMonth)
			{
				endDay = lastDayOfMonth;
			}
			// Only the part inside the shown month is selected. A stored range from the 28th of
			// the previous month to the 3rd selects the 1st to the 3rd.
			calendarPlay.SelectedDates.AddRange(startDay, endDay);
			//endregion Record _PlaybackSelectedDates
		}
		#endregion Playback calendar selected date
	}
}
