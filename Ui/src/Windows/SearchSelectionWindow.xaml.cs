/*
 * Dialog that lets the user pick a time range and event filters for searching one device, then
 * hands them back as a SearchFilterConfigure. The caller sets Device, StartDay, EndDay and the
 * mode flags before the window loads. On load it fills the GPS rectangle list and restores the
 * checkboxes from the saved configuration for that device. It then either defaults the pickers to
 * today or runs a background segment search whose results narrow the start and end pickers; that
 * worker hands its range back to the UI thread through SetDateTimeMethod. On Search the controls
 * are packed into masks and values, and the caller reads Configure, IsApply, IsSelectedAnyItem and
 * IsColorChanged after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Controls.Primitives;

using Ui.SDK;
using Ui.Data;

namespace Ui.Windows
{
    /// <summary>
    /// SearchSelectionWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SsWindow : UiToolkit.Windows.ChildWindow
    {
        #region Property
        /// <summary>
        /// Backing store for the chosen search start; the default is DateTime.MinValue rather than
        /// null, so an unset value still has a date.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register(
            "StartTime", typeof(DateTime?), typeof(SsWindow), new PropertyMetadata(DateTime.MinValue));


        public DateTime? StartTime
        {
            get { return (DateTime?)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// Backing store for the chosen search end, with the same DateTime.MinValue default as
        /// StartTime.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register(
            "EndTime", typeof(DateTime?), typeof(SsWindow), new PropertyMetadata(DateTime.MinValue));


        public DateTime? EndTime
        {
            get { return (DateTime?)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }
        #endregion

        #region Field
        /// <summary>
        /// Device being searched; when it stays null, OnLoaded skips both the saved-filter restore
        /// and the segment search, and btnSearch_Click does nothing.
        /// </summary>
        private Device _Device;
        /// <summary>
        /// A new DateTime equals DateTime.MinValue, which OnLoaded treats as "no day given" and
        /// answers by falling back to today.
        /// </summary>
        private DateTime _StartDay = new DateTime();
        private DateTime _EndDay = new DateTime();

        private bool _IsApply;
        private bool _IsSelectedAnyItem;
        private bool _IsFirstSearch;
        private bool _IsResourceMode;
        /// <summary>
        /// Playback position used only in resource mode to anchor the search window; null means the
        /// segment results decide the range.
        /// </summary>
        private Nullable<DateTime> _CurrentPlayTime = null;

        private SearchFilterConfigure _Configure;
        private bool _IsColorChanged;

        /// <summary>
        /// Maps a bit position in FilterAlarmMask to the checkbox that shows it; the keys are the
        /// bit indexes read in OnLoaded, and the value order sets bit order in btnSearch_Click.
        /// </summary>
        private Dictionary<int, CheckBox> _DicFilterAlarmTypeCheckBox;
        /// <summary>
        /// Maps each bit of SearchInputsMask to its input checkbox; the eight entries fill one
        /// byte, bit 0 through bit 7.
        /// </summary>
        private Dictionary<int, CheckBox> _DicSearchInputsCheckBox;
        /// <summary>
        /// Bit 0 of SearchIgnMask is ignition on and bit 1 is ignition off.
        /// </summary>
        private Dictionary<int, CheckBox> _DicSearchIgnCheckBox;
        /// <summary>
        /// GPS rectangles by description, filled by LoadGpsRectList and used in OnLoaded to turn
        /// saved names back into rectangle objects.
        /// </summary>
        Dictionary<String, DataLayer.Entities.GpsRect> _DicGps;

        /// <summary>
        /// Set when no day range was supplied, so the pickers were filled with today by default;
        /// this forces IsSelectedAnyItem to true on Search.
        /// </summary>
        private bool _IsSelectedDayNull;
        /// <summary>
        /// Written by the cancel button on the UI thread and read by the search worker; it is
        /// cleared again in SearchSegmentFinished.
        /// </summary>
        private bool _IsCancelSearchSegment;
        #endregion

        #region Method
        public SsWindow()
        {
            InitializeComponent();
            OnInitControls();
        }

        /// <summary>
        /// Input properties below are write-only and must be set before the window loads, because
        /// OnLoaded reads them once.
        /// </summary>
        internal Device Device
        {
            set { _Device = value; }
        }

        internal DateTime StartDay
        {
            set { _StartDay = value; }
        }

        internal DateTime EndDay
        {
            set { _EndDay = value; }
        }

        /// <summary>
        /// True only after btnSearch_Click accepted a valid range; closing through Cancel leaves it
        /// false.
        /// </summary>
        internal bool IsApply
        {
            get { return _IsApply; }
        }

        internal bool IsSelectedAnyItem
        {
            get { return _IsSelectedAnyItem; }
        }

        internal bool IsFirstSearch
        {
            set { _IsFirstSearch = value; }
        }

        internal bool IsResourceMode
        {
            set { _IsResourceMode = value; }
        }

        internal Nullable<DateTime> CurrentPlayTime
        {
            set { _CurrentPlayTime = value; }
        }

        /// <summary>
        /// Filter built by the last accepted Search; null if Search was never accepted.
        /// </summary>
        internal SearchFilterConfigure Configure
        {
            get { return _Configure; }
        }

        /// <summary>
        /// Taken from the colour dialog's Tag when it closes.
        /// </summary>
        internal bool IsColorChanged
        {
            get { return _IsColorChanged; }
        }

        /// <summary>
        /// OnInitControls
        /// </summary>
        private void OnInitControls()
        {

            // Keys are bit positions in FilterAlarmMask; the same checkbox under two keys makes
            // both bits follow one box.
            _DicFilterAlarmTypeCheckBox = new Dictionary<int, CheckBox>();
            _DicFilterAlarmTypeCheckBox.Add(0, cbInputs);
            _DicFilterAlarmTypeCheckBox.Add(1, cbAlerts);
            _DicFilterAlarmTypeCheckBox.Add(2, cbMotion);
            _DicFilterAlarmTypeCheckBox.Add(3, cbAlerts);
            _DicFilterAlarmTypeCheckBox.Add(4, cbPanic);
            _DicFilterAlarmTypeCheckBox.Add(5, cbSpeed);
            _DicFilterAlarmTypeCheckBox.Add(6, cbAccel);

            _DicSearchInputsCheckBox = new Dictionary<int, CheckBox>();
            _DicSearchInputsCheckBox.Add(0, cbRW);
            _DicSearchInputsCheckBox.Add(1, cbYW);
            _DicSearchInputsCheckBox.Add(2, cbLT);
            _DicSearchInputsCheckBox.Add(3, cbRT);
            _DicSearchInputsCheckBox.Add(4, cbSA);
            _DicSearchInputsCheckBox.Add(5, cbBK);
            _DicSearchInputsCheckBox.Add(6, cbFD);
            _DicSearchInputsCheckBox.Add(7, cbRD);

            // Relabels input checkboxes placed directly in SEARCH_Grid. Each one's Tag must be a
            // string holding a zero-based index; for example, Tag "2" with name "Door" becomes "3
            // - Door". Boxes whose index is past the end of the name list, or whose name is empty,
            // keep their XAML label.
            foreach (UIElement child in this.SEARCH_Grid.Children)
            {
                CheckBox checkBox = child as CheckBox;
                // With no name list at all the loop stops on its first pass and every label stays
                // as it is.
                if (SDKShell._InputNameList is null) break;

                if (checkBox != null && checkBox.Tag != null)
                {
                    int index = int.Parse(checkBox.Tag as string);
                    if ((SDKShell._InputNameList.Count > index) && (SDKShell._InputNameList[index] != string.Empty))
                    {
                        checkBox.Content = ($"{index + 1} - " + SDKShell._InputNameList[index]);
                    }
                }
            }

            _DicSearchIgnCheckBox = new Dictionary<int, CheckBox>();
            _DicSearchIgnCheckBox.Add(0, cbIgnOn);
            _DicSearchIgnCheckBox.Add(1, cbIgnOff);
        }

        /// <summary>
        /// Rebuilds the selectable GPS rectangle list from storage and rebuilds the lookup by
        /// description. If the query returns null, the lookup is left empty and the old list items
        /// stay on screen.
        /// </summary>
        private void LoadGpsRectList()
        {
            _DicGps = new Dictionary<string, DataLayer.Entities.GpsRect>();
            DataLayer.Business.GpsRectBusiness bs = new DataLayer.Business.GpsRectBusiness();
            System.Collections.ObjectModel.ObservableCollection<DataLayer.Entities.GpsRect> coll = bs.QueryObjects();

            if (coll is null) return;

            lbGpsRectList.Items.Clear();

            ListBoxItem lbi = null;

            foreach (DataLayer.Entities.GpsRect gr in coll)
            {
                lbi = new ListBoxItem();
                lbi.Tag = gr;
                lbi.Content = (String)gr.RectDescription;
                lbi.HorizontalContentAlignment = HorizontalAlignment.Center;

                lbGpsRectList.Items.Add(lbi);
                // Each item gets its own Selected handler, so choosing one adds or refreshes it in
                // the search list.
                lbi.Selected += ListBoxItemGpsRect_Selected;

                // When descriptions repeat, the first rectangle is kept in the lookup, although
                // every one is listed.
                if (!_DicGps.ContainsKey(gr.RectDescription))
                {
                    _DicGps.Add(gr.RectDescription, gr);
                }
            }
        }

        /// <summary>
        /// After the rectangles are edited, re-points the Tag of every already chosen search item
        /// at the freshly queried object with the same description. If several share a description,
        /// the last one found wins.
        /// </summary>
        private void LoadSearchGpsRectList()
        {
            if (this.lbSearchGpsRect.Items.Count == 0) return;

            DataLayer.Business.GpsRectBusiness bs = new DataLayer.Business.GpsRectBusiness();
            System.Collections.ObjectModel.ObservableCollection<DataLayer.Entities.GpsRect> coll = bs.QueryObjects();

            string content = null;

            foreach (ListBoxItem li in this.lbSearchGpsRect.Items)
            {
                content = li.Content as string;

                foreach (DataLayer.Entities.GpsRect gr in coll)
                {
                    if(content == gr.RectDescription)
                    {
                        li.Tag = gr;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting a rectangle either refreshes an existing search entry with the same
        /// description or appends a new one, so the search list holds each description at most
        /// once.
        /// </summary>
        void ListBoxItemGpsRect_Selected(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbi_gpsRectList = sender as ListBoxItem;
            // Guard for senders that are not list items; without it the Tag read below would
            // throw.
            if (lbi_gpsRectList is null) return;

            //Modify
            if(ModifyGpsRectListBoxItem(lbi_gpsRectList.Tag as DataLayer.Entities.GpsRect)) return;

            //Add
            ListBoxItem lbi_searchGpsRect_New = new ListBoxItem();
            lbi_searchGpsRect_New.Content = lbi_gpsRectList.Content;
            lbi_searchGpsRect_New.Tag = lbi_gpsRectList.Tag;

            this.lbSearchGpsRect.Items.Add(lbi_searchGpsRect_New);
        }

        /// <summary>
        /// OnLoaded
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            
            // Set 'GpsRect' Selection list in Search Filter
            LoadGpsRectList();

            // Without a device there is no saved filter to restore and no segment search to run,
            // so the pickers keep their unset values.
            if (_Device == null) return;

            // Set 'Selection' item
            Dictionary<DeviceType, Dictionary<String, SearchFilterConfigure>> dic = SearchFilterConfigure.AllSearchFilterConfigure;
            if (dic.ContainsKey(_Device.Type))
            {
                Dictionary<String, SearchFilterConfigure> dicKey = dic[_Device.Type];
                if (dicKey.ContainsKey(_Device.Key))
                {
                    SearchFilterConfigure sfc = dicKey[_Device.Key];

                    // On a first search every alarm type box is ticked, ignoring the saved mask;
                    // otherwise bit N of FilterAlarmMask sets box N, so a mask of 5 (binary 101)
                    // ticks boxes 0 and 2.
                    if (_IsFirstSearch)
                    {
                        foreach (int index in _DicFilterAlarmTypeCheckBox.Keys)
                        {
                            CheckBox ckb = _DicFilterAlarmTypeCheckBox[index];
                            ckb.IsChecked = true;
                        }
                    }
                    else {
                        foreach (int index in _DicFilterAlarmTypeCheckBox.Keys)
                        {
                            CheckBox ckb = _DicFilterAlarmTypeCheckBox[index];
                            ckb.IsChecked = Convert.ToBoolean((sfc.FilterAlarmMask >> index) & 1);
                        }
                    }

                    foreach (int index in _DicSearchInputsCheckBox.Keys)
                    {
                        CheckBox ckb = _DicSearchInputsCheckBox[index];

                        ckb.IsChecked = Convert.ToBoolean((sfc.SearchInputsMask >> index) & 1);
                    }

                    foreach (int index in _DicSearchIgnCheckBox.Keys)
                    {
                        CheckBox ckb = _DicSearchIgnCheckBox[index];
                        ckb.IsChecked = Convert.ToBoolean((sfc.SearchIgnMask >> index) & 1);
                    }

                    // Any nonzero panic mask ticks the panic box.
                    cbInputPanic.IsChecked = Convert.ToBoolean(sfc.SearchPanicMask);
                    cbMetaMotion.IsChecked = sfc.IsSearchMetaMotion;
                    cbOver.IsChecked = sfc.IsSearchSpeedOver;
                    nudOver.Value = sfc.SearchSpeedOverValue;
                    cbUnder.IsChecked = sfc.IsSearchSpeedUnder;
                    nudUnder.Value = sfc.SearchSpeedUnderValue;
                    cbX.IsChecked = sfc.IsSearchGSensorX;
                    nudX.Value = sfc.SearchGSensorXValue;
                    cbY.IsChecked = sfc.IsSearchGSensorY;
                    nudY.Value = sfc.SearchGSensorYValue;
                    cbZ.IsChecked = sfc.IsSearchGSensorZ;
                    nudZ.Value = sfc.SearchGSensorZValue;
                    cbEnable.IsChecked = sfc.IsSearchText;
                    txtTag.Text = sfc.SearchTextTagValue;
                    txtMessage.Text = sfc.SearchTextMessageValue;
                    cbLog.IsChecked = sfc.IsSearchLog;
                    cbEntry.IsChecked = sfc.IsSearchGpsEntry;
                    cbExit.IsChecked = sfc.IsSearchGpsExit;

                    // Saved rectangle names are matched against the freshly loaded lookup; names
                    // no longer in storage are dropped from both the list box and the rebuilt
                    // detail list.
                    if (sfc.SearchGpsList != null)
                    {
                        sfc.SearchGpsDetailList = new List<DataLayer.Entities.GpsRect>();

                        foreach (String item in sfc.SearchGpsList)
                        {
                            if (_DicGps != null && _DicGps.ContainsKey(item))
                            {
                                DataLayer.Entities.GpsRect gr = _DicGps[item];

                                ListBoxItem lbi = new ListBoxItem();
                                lbi.Content = item;
                                lbi.Tag = gr;
                                lbSearchGpsRect.Items.Add(lbi);
                                sfc.SearchGpsDetailList.Add(gr);
                            }
                        }
                    }
                }
            }

            // A missing day range shows today from 00:00:00 to 23:59:59 and skips the device
            // search entirely.
            if (_StartDay == DateTime.MinValue || _EndDay == DateTime.MinValue)
            {
                _IsSelectedDayNull = true;
                SetDateTimeMethod(null, null);
                return;
            }

            // The loading overlay is shown first, then the search runs on a pool thread so the
            // window stays responsive; SearchSegmentFinished runs when it ends.
            SearchSegmentStarted();

            AsyncSearchDeviceSegment asds = new AsyncSearchDeviceSegment(SearchDeviceSegment);
            asds.BeginInvoke(SearchSegmentFinished, null);
        }

        private delegate void AsyncSetDateTime(Nullable<DateTime> startTime, Nullable<DateTime> endTime);

        /// <summary>
        /// May be called from the search worker, so the picker update is posted to the window's
        /// dispatcher whenever the caller is not on the UI thread.
        /// </summary>
        private void SetDateTimeMethod(Nullable<DateTime> startTime, Nullable<DateTime> endTime)
        {
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                SetDateTime(startTime, endTime);
                return;
            }
            else
            {
                AsyncSetDateTime asdt = new AsyncSetDateTime(SetDateTime);
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    asdt, startTime, endTime);
            }
        }

        /// <summary>
        /// Null start means today at midnight and null end means today at 23:59:59. StartTime and
        /// EndTime are never null after this, which the .Value reads below rely on.
        /// </summary>
        private void SetDateTime(Nullable<DateTime> startTime, Nullable<DateTime> endTime)
        {
            StartTime = startTime ?? DateTime.Now.Date;
            EndTime = endTime ?? DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            dpStart.SelectedDate = StartTime;
            dpEnd.SelectedDate = EndTime;
            tpStart.SelectedTime = StartTime.Value.TimeOfDay;
            tpEnd.SelectedTime = EndTime.Value.TimeOfDay;
        }

        /// <summary>
        /// Binds the loading text to the disk-map status callback and keeps Cancel disabled until
        /// the SDK reports that event searching has begun.
        /// </summary>
        private void SearchSegmentStarted()
        {
            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_DISKMAP);
            binding.Path = new PropertyPath(SDKShell.StatusTextName);
            lcWindow.SetBinding(UiToolkit.Controls.LoadingControl.TextProperty, binding);
            SDKShell.StartInvokeCallback = new StartInvokeCallbackMethod(SDKShellStartInvokeCallback);
            lcWindow.SetVisible(true);
            lcWindow.SetCancelEnabled(false);
        }

        /// <summary>
        /// Invoked through SDKShell.StartInvokeCallback; only the STATUS_EVENT stage turns the
        /// cancel button on.
        /// </summary>
        private void SDKShellStartInvokeCallback(CallbackType callbackType)
        {
            if (callbackType == CallbackType.STATUS_EVENT)
                lcWindow.SetCancelEnabled(true);
        }

        /// <summary>
        /// Clears the cancel flag so a later search starts fresh, then hides the overlay.
        /// </summary>
        private void SearchSegmentFinished(IAsyncResult ir)
        {
            _IsCancelSearchSegment = false;
            lcWindow.SetVisible(false);
        }

        private delegate void AsyncSearchDeviceSegment();

        /// <summary>
        /// Searches the whole span from midnight of StartDay to 23:59:59 of EndDay and sets the
        /// pickers from what it finds. For multi-file devices each valid file is opened as its own
        /// local device and passed the file count and its zero-based position, so progress can be
        /// reported across files.
        /// </summary>
        private void SearchDeviceSegment()
        {
            DateTime startTime = _StartDay.Date;
            DateTime endTime = _EndDay.Date.AddDays(1).AddSeconds(-1);

            Int32 convertStartTime = Share.ConvertToTimeStamp(startTime);
            Int32 convertEndTime = Share.ConvertToTimeStamp(endTime);

            List<EVENT_T_P2> arrays = new List<EVENT_T_P2>();
            
            if(_Device != null && _Device.Type == DeviceType.DEVICE_MULTI_FILE && _Device.MultiFile != null && _Device.MultiFile.DicMultiFileChildList != null)
            {
                int found = 0;

                List<string> files = Share.GetMultiFileDeviceValidFileList(_Device, startTime, endTime);

                int totalFounds = files.Count;

                foreach (string str in files)
                {
                    found++;
                    Device d = Share.CreateLocalFileDevice(str);
                    List<EVENT_T_P2> tmpList = SDKShell.OpenDeviceSearchEvent(d, convertStartTime, convertEndTime, SDKShell.SEARCH_SEGMENT, totalFounds, (found - 1));
                    arrays.AddRange(tmpList); 
                }
            }
            else
            {
                arrays = SDKShell.OpenDeviceSearchEvent(_Device, convertStartTime, convertEndTime, SDKShell.SEARCH_SEGMENT, 1, 0);
                SDKShell.CloseDeviceSearchEvent(_Device);

            }

            // A cancelled or empty search shows the full requested span instead of a narrowed one.
            if (_IsCancelSearchSegment || arrays.Count == 0)
            {
                SetDateTimeMethod(startTime, endTime);
                return;
            }

            DateTime minStartTime = DateTime.MinValue;
            DateTime maxEndTime = DateTime.MinValue;
            // In resource mode the range ends at the play position and starts DefaultSearchHours
            // before it; with 2 hours and a play time of 14:30, the pickers show 12:30 to 14:30.
            if (_IsResourceMode && _CurrentPlayTime.HasValue)
            {
                minStartTime = _CurrentPlayTime.Value.AddHours(-ResourceSaveConfigure.AllResourceSaveConfigure.DefaultSearchHours);
                maxEndTime = _CurrentPlayTime.Value;
            }
            else
            {
                // Only SEGMENT events count. For example, segments 08:00–10:00 and 13:00–15:00 on
                // one day give 08:00 to 15:00.
                foreach (EVENT_T_P2 item in arrays)
                {
                    if (item.uiEventType != (uint)EventType.SEGMENT) continue;

                    DateTime tmpStartTime = Share.ConvertToDateTime(item.nStartTime);
                    DateTime tmpEndTime = Share.ConvertToDateTime(item.nEndTime);

                    if (minStartTime == DateTime.MinValue || tmpStartTime < minStartTime)
                        minStartTime = tmpStartTime;
                    if (maxEndTime == DateTime.MinValue || tmpEndTime > maxEndTime)
                        maxEndTime = tmpEndTime;
                }
                // Found bounds are clamped to the requested span; if no SEGMENT event was seen,
                // the full span is used.
                if (minStartTime != DateTime.MinValue && maxEndTime != DateTime.MinValue)
                {
                    if (minStartTime < startTime)
                        minStartTime = startTime;
                    if (maxEndTime > endTime)
                        maxEndTime = endTime;
                }
                else
                {
                    minStartTime = startTime;
                    maxEndTime = endTime;
                }
            }

            SetDateTimeMethod(minStartTime, maxEndTime);
        }
        #endregion

        #region UiEvent
        /// <summary>
        /// Sets the flag first so the worker falls back to the full range, then stops the SDK
        /// search off the UI thread, because that stop call may block.
        /// </summary>
        private void Window_SearchCancelled(object sender, RoutedEventArgs e)
        {
            _IsCancelSearchSegment = true;
            lcWindow.SetCancelEnabled(false);
            AsyncStopSearchDvrSegment assds = new AsyncStopSearchDvrSegment(CancelSearchDvrSegment);
            assds.BeginInvoke(null, null);
        }

        private delegate void AsyncStopSearchDvrSegment();

        private void CancelSearchDvrSegment()
        {
            SDKShell.StopDeviceSearchDiskmap(_Device);
        }

        /// <summary>
        /// btnChangeStart_Click
        /// </summary>
        private void btnChangeStart_Click(object sender, RoutedEventArgs e)
        {
            // Start pickers are enabled only after the user asks to change them.
            dpStart.IsEnabled = true;
            tpStart.IsEnabled = true;
        }

        /// <summary>
        /// btnChangeEnd_Click
        /// </summary>
        private void btnChangeEnd_Click(object sender, RoutedEventArgs e)
        {
            dpEnd.IsEnabled = true;
            tpEnd.IsEnabled = true;
        }

        /// <summary>
        /// btnColor_Click
        /// </summary>
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;

            BrushConfigureWindow window = new BrushConfigureWindow();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();

            // The dialog must leave a bool in its Tag, because the unboxing cast throws otherwise.
            _IsColorChanged = (bool)window.Tag;
        }

        /// <summary>
        /// btnGpsAdd_PreviewMouseLeftButtonUp
        /// </summary>
        private void btnGpsAdd_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The add menu opens on left click, sized to the button and placed to its right.
            if (btnGpsAdd.ContextMenu == null) return;

            btnGpsAdd.ContextMenu.Width = btnGpsAdd.ActualWidth;
            btnGpsAdd.ContextMenu.PlacementTarget = btnGpsAdd;
            btnGpsAdd.ContextMenu.Placement = PlacementMode.Right;
            ContextMenuService.SetPlacement(btnGpsAdd, PlacementMode.Right);
            btnGpsAdd.ContextMenu.IsOpen = true;
            // Clearing the selection lets the same rectangle be picked again; Selected fires only
            // when an item becomes selected.
            lbGpsRectList.SelectedItem = null;
        }

        /// <summary>
        /// btnGpsAdd_ContextMenuOpening
        /// </summary>
        private void btnGpsAdd_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Cancels the normal right-click opening, so the menu opens only through the
            // left-click handler above.
            btnGpsAdd.ContextMenu.IsOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// btnGpsRemove_Click
        /// </summary>
        void btnGpsRemove_Click(object sender, RoutedEventArgs e)
        {
            object obj = lbSearchGpsRect.SelectedItem;
            if (obj is null) return;

            // Only removes the entry from the search list; the stored rectangle is not touched.
            lbSearchGpsRect.Items.Remove(obj);
        }

        /// <summary>
        /// btnGpsEdit_Click
        /// </summary>
        private void btnGpsEdit_Click(object sender, RoutedEventArgs e)
        {
            try
			{
                // The edit window is handed ModifyGpsRectListBoxItem so edits can update matching
                // search entries while it is open; both lists are reloaded after it closes.
                AsyncGpsRectHasCreatedListItem agrhcli = new AsyncGpsRectHasCreatedListItem(ModifyGpsRectListBoxItem);
                ElWindow window = new ElWindow(agrhcli);
                window.Owner = this;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ShowDialog();
                LoadGpsRectList();
                LoadSearchGpsRectList();
            }
            catch (Exception ex)
            {
                // Failures in the edit dialog are written to the console and the window stays
                // open.
                Console.WriteLine("<#:618> " + ex.Message);
            }
        }

        /// <summary>
        /// ModifyGpsRectListBoxItem
        /// </summary>
        bool ModifyGpsRectListBoxItem(DataLayer.Entities.GpsRect gpsRect)
        {
            // Finds the first search entry with the same description and swaps its Tag for the
            // given rectangle. It returns true when one was found, which tells the selection
            // handler not to add a duplicate.
            if (gpsRect is null) return false;

            for (int c = lbSearchGpsRect.Items.Count, i = 0; i < c; i++)
            {
                ListBoxItem lbi = lbSearchGpsRect.Items[i] as ListBoxItem;
                if (lbi is null) continue;

                DataLayer.Entities.GpsRect gr = lbi.Tag as DataLayer.Entities.GpsRect;
                if (gr is null) continue;
                if (gr.RectDescription != gpsRect.RectDescription) continue;
                lbi.Tag = gpsRect;
                return true;
            }

            return false;
        }

        /// <summary>
        /// btnSearch_Click
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Both dates and a device are required; otherwise the click is ignored and the window
            // stays open.
            if (dpStart.SelectedDate == null || dpEnd.SelectedDate == null || _Device == null)
                return;
            // Values shown before this click are kept so that unchanged times can be recognised
            // below.
            DateTime? orgStartTime = StartTime;  
            DateTime? orgEndTime = EndTime;      

            if (dpStart.SelectedDate != null)
                StartTime = dpStart.SelectedDate.Value.Date.AddHours(tpStart.SelectedHour).AddMinutes(tpStart.SelectedMinute).AddSeconds(tpStart.SelectedSecond);

            if (dpEnd.SelectedDate != null)
                EndTime = dpEnd.SelectedDate.Value.Date.AddHours(tpEnd.SelectedHour).AddMinutes(tpEnd.SelectedMinute).AddSeconds(tpEnd.SelectedSecond);

            DateTime startTime = StartTime.Value, endTime = EndTime.Value;
            // A range that ends at or before its start is rejected silently and the window stays
            // open.
            if (endTime <= startTime) return;

            _Configure = new SearchFilterConfigure();
            _Configure.Type = _Device.Type;
            _Configure.Key = _Device.Key;

            StringBuilder sb = new StringBuilder();
            // Each box is prepended, so the first value becomes the lowest bit; with only the
            // first box ticked, the string "0000001" parses as binary 1. An unchecked or
            // indeterminate box adds 0.
            foreach (CheckBox ckb in _DicFilterAlarmTypeCheckBox.Values)
                sb.Insert(0, Convert.ToInt32(ckb.IsChecked));
            _Configure.FilterAlarmMask = Convert.ToUInt32(sb.ToString(), 2);

            sb = new StringBuilder();
            foreach (CheckBox ckb in _DicSearchInputsCheckBox.Values)
                sb.Insert(0, Convert.ToInt32(ckb.IsChecked));
            // The eight input boxes fill one byte.
            _Configure.SearchInputsMask = Convert.ToByte(sb.ToString(), 2);

            sb = new StringBuilder();
            foreach (CheckBox cb in _DicSearchIgnCheckBox.Values)
                sb.Insert(0, Convert.ToInt32(cb.IsChecked));
            _Configure.SearchIgnMask = Convert.ToByte(sb.ToString(), 2);

            _Configure.SearchPanicMask = Convert.ToByte(cbInputPanic.IsChecked);
            _Configure.IsSearchMetaMotion = cbMetaMotion.IsChecked.Value;
            _Configure.IsSearchSpeedOver = cbOver.IsChecked.Value;
            _Configure.SearchSpeedOverValue = nudOver.Value;
            _Configure.IsSearchSpeedUnder = cbUnder.IsChecked.Value;
            _Configure.SearchSpeedUnderValue = nudUnder.Value;
            _Configure.IsSearchGSensorX = cbX.IsChecked.Value;
            _Configure.SearchGSensorXValue = nudX.Value;
            _Configure.IsSearchGSensorY = cbY.IsChecked.Value;
            _Configure.SearchGSensorYValue = nudY.Value;
            _Configure.IsSearchGSensorZ = cbZ.IsChecked.Value;
            _Configure.SearchGSensorZValue = nudZ.Value;
            _Configure.IsSearchText = cbEnable.IsChecked.Value;
            // An empty tag or message becomes "*".
            _Configure.SearchTextTagValue = (txtTag.Text == string.Empty) ? "*" : txtTag.Text;
            _Configure.SearchTextMessageValue = (txtMessage.Text == string.Empty) ? "*" : txtMessage.Text;
            _Configure.IsSearchLog = cbLog.IsChecked.Value;
            _Configure.IsSearchGpsEntry = cbEntry.IsChecked.Value;
            _Configure.IsSearchGpsExit = cbExit.IsChecked.Value;

            _Configure.SearchGpsList = new List<String>();
            _Configure.SearchGpsDetailList = new List<DataLayer.Entities.GpsRect>();

            // Rectangle names and objects are collected only when GPS entry or exit is ticked;
            // otherwise both lists stay empty.
            if (cbEntry.IsChecked.Value || cbExit.IsChecked.Value)
            {
                if (this.lbSearchGpsRect.Items.Count > 0)
                {
                    foreach (ListBoxItem lbi in this.lbSearchGpsRect.Items)
                    {
                        _Configure.SearchGpsList.Add(lbi.Content.ToString());
                        _Configure.SearchGpsDetailList.Add(lbi.Tag as DataLayer.Entities.GpsRect);
                    }
                }
            }

            _Configure.StartTime = startTime;
            _Configure.EndTime = endTime;

            _IsApply = true;

            // IsSelectedAnyItem is false only when a day range was supplied, the times were left
            // as shown, and every mask and flag is off.
            if (!_IsSelectedDayNull && orgStartTime == StartTime && orgEndTime == EndTime &&
                _Configure.FilterAlarmMask == 0 && _Configure.SearchInputsMask == 0 && _Configure.SearchPanicMask == 0 && _Configure.SearchIgnMask==0 &&
                !_Configure.IsSearchSpeedOver && !_Configure.IsSearchSpeedUnder && !_Configure.IsSearchGSensorX && !_Configure.IsSearchGSensorY &&
                !_Configure.IsSearchGSensorZ && !_Configure.IsSearchGpsEntry && !_Configure.IsSearchGpsExit && !_Configure.IsSearchText &&
                !_Configure.IsSearchLog && !Configure.IsSearchMetaMotion)
            {
                _IsSelectedAnyItem = false;
            }
            else
            {
                _IsSelectedAnyItem = true;
            }

            Close();
        }

        /// <summary>
        /// btnCancel_Click
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching IsApply or Configure, so the caller sees the values from
            // before the window opened.
            Close();
        }
        #endregion
    }
}
