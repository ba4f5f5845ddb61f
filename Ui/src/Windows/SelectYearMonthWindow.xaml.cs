/*
 * Lets the user choose a month that has recorded data on a device. On load, a year-scale diskmap
 * search runs on a background thread and fills the year list. Selecting a year runs a month-scale
 * search for that year and fills the month list. OK reports the first day of the chosen month
 * through MonthSelected. Three flags shared by the UI thread and the worker choose the search
 * scale, block overlapping searches and record cancellation, and every control update from the
 * worker is marshalled through the dispatcher. Device must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ui.SDK;

namespace Ui.Windows
{
    public partial class SymWindow : UiToolkit.Windows.ChildWindow
    {
        /// <summary>
        /// Set through Device before the window loads; while it is null, loading and year selection
        /// do nothing.
        /// </summary>
        private Device _Device = null;

        /// <summary>
        /// Set by either cancel handler and read when the search finishes, where it suppresses the
        /// automatic year selection; it is reset after every search.
        /// </summary>
        private bool _IsCancelSearchDiskmap = false;
        /// <summary>
        /// True from SearchDiskmapStarted until SearchDiskmapFinished; it blocks a second start and
        /// blocks closing.
        /// </summary>
        private bool _IsSearchDiskmap = false;

        public SymWindow()
        {
            InitializeComponent();
        }

        internal Device Device
        {
            set { this._Device = value; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this._Device == null)
            {
                return;
            }

            // The year -1 passed below is ignored, because the year-scale path does not read it.
            _SearchYearScale = true;

            SearchDiskmapStarted();

            AsyncSearchDeviceDiskmap async = new AsyncSearchDeviceDiskmap(this.SearchDeviceDiskmap);
            // Delegate BeginInvoke runs the search on a thread-pool thread and calls
            // SearchDiskmapFinished on that thread, so both go through the dispatcher wrappers to
            // touch controls.
            async.BeginInvoke(-1, SearchDiskmapFinished, null);
        }

        private void LbYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._Device == null)
            {
                return;
            }

            this.LbMonth.Items.Clear();

            int year;
            ListBoxItem item = this.LbYear.SelectedItem as ListBoxItem;
            // Year items hold an int, so their text parses back to the year.
            string selectedText = item == null || item.Content == null ? string.Empty : item.Content.ToString();
            if (!Int32.TryParse(selectedText, out year))
            {
                return;
            }

            // Set before starting so the month loading control is shown, and so the worker and the
            // item builder take the month path.
            _SearchYearScale = false;

            SearchDiskmapStarted();

            AsyncSearchDeviceDiskmap async = new AsyncSearchDeviceDiskmap(this.SearchDeviceDiskmap);
            async.BeginInvoke(year, SearchDiskmapFinished, null);
        }

        private delegate void AsyncSearchDeviceDiskmap(int year);
        /// <summary>
        /// Shared by the UI thread and the worker: it picks the search scale, the loading control
        /// shown and the format of added items.
        /// </summary>
        private bool _SearchYearScale = true;
        private void SearchDeviceDiskmap(int year)
        {
            // The year scale spans January 1 of the year fifteen years before the current one
            // through December 31 five years after it. Each entry with data adds its year.
            if (_SearchYearScale)
            {
                DateTime today = DateTime.Now.Date;
                List<DISKMAP_T_P2> lstMonthsHasData = SDKShell.OpenDeviceSearchDiskmap(this._Device,
                                                                                       new DateTime(today.Year - 15, 1, 1),
                                                                                       new DateTime(today.Year + 5, 12, 31),
                                                                                       DiskmapScale.YEAR, 1, 0);
                foreach (DISKMAP_T_P2 each in lstMonthsHasData)
                {
                    // Entries with a zero record status are skipped, so only periods that have
                    // recordings are listed.
                    if (each.uiRecordStatus == 0)
                    {
                        continue;
                    }

                    DateTime begin = Share.ConvertToDateTime(each.nStartTime);
                    AddListBoxItemMethod(this.LbYear, begin);
                }
            }
            else
            {
                // The month scale spans the whole chosen year and adds one item per month that has
                // data.
                List<DISKMAP_T_P2> lstMonthsHasData = SDKShell.OpenDeviceSearchDiskmap(this._Device,
                                                                                       new DateTime(year, 1, 1),
                                                                                       new DateTime(year, 12, 31),
                                                                                       DiskmapScale.MONTH, 1, 0);
                foreach (DISKMAP_T_P2 each in lstMonthsHasData)
                {
                    if (each.uiRecordStatus == 0)
                    {
                        continue;
                    }

                    DateTime begin = Share.ConvertToDateTime(each.nStartTime);
                    AddListBoxItemMethod(this.LbMonth, begin);
                }
            }
            // Closes the SDK search after either scale, including after a stop request.
            SDKShell.CloseDeviceSearchDiskmap(this._Device);
        }

        private void Year_SearchCancelled(object sender, RoutedEventArgs e)
        {
            // Marks the search cancelled, disables its own cancel button and queues the SDK stop
            // on the dispatcher.
            _IsCancelSearchDiskmap = true;
            this.lcYear.SetCancelEnabled(false);

            AsyncCancelDeviceSearchDiskmap cancelAsync = new AsyncCancelDeviceSearchDiskmap(CancelDeviceSearchDiskmap);
            base.Dispatcher.BeginInvoke(cancelAsync);
        }

        private void Month_SearchCancelled(object sender, RoutedEventArgs e)
        {
            // A cancelled month search still selects its first month when it finishes, unlike a
            // cancelled year search.
            _IsCancelSearchDiskmap = true;
            this.lcMonth.SetCancelEnabled(false);

            AsyncCancelDeviceSearchDiskmap cancelAsync = new AsyncCancelDeviceSearchDiskmap(CancelDeviceSearchDiskmap);
            base.Dispatcher.BeginInvoke(cancelAsync);
        }

        private delegate void AsyncCancelDeviceSearchDiskmap();
        private void CancelDeviceSearchDiskmap()
        {
            SDKShell.StopDeviceSearchDiskmap(_Device);
        }

        /// <summary>
        /// Does nothing if a search is already running. Binds the visible loading control's text to
        /// the SDK's diskmap status callback, and keeps cancel disabled until the SDK reports that
        /// it has started invoking that callback. Year items and both buttons stay disabled for the
        /// whole search.
        /// </summary>
        private void SearchDiskmapStarted()
        {
            if (_IsSearchDiskmap)
            {
                return;
            }
            _IsSearchDiskmap = true;

            #region Binding
            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_DISKMAP);
            binding.Path = new PropertyPath(SDKShell.StatusTextName);
            #endregion

            // Replaced at each start; the callback enables cancel on both loading controls once
            // diskmap status updates begin.
            SDKShell.StartInvokeCallback = new StartInvokeCallbackMethod(SDKShellStartInvokeCallback);

            if (_SearchYearScale)
            {
                this.lcYear.SetBinding(UiToolkit.Controls.LoadingControl.TextProperty, binding);
                this.lcYear.SetVisible(true);
                this.lcYear.SetCancelEnabled(false);
            }
            else
            {
                this.lcMonth.SetBinding(UiToolkit.Controls.LoadingControl.TextProperty, binding);
                this.lcMonth.SetVisible(true);
                this.lcMonth.SetCancelEnabled(false);
            }

            EnabledListBoxMethod(this.LbYear, false);
            EnabledButtonMethod(this.btnOK, false);
            EnabledButtonMethod(this.btnCancel, false);
        }

        private void SDKShellStartInvokeCallback(CallbackType callbackType)
        {
            if (callbackType == CallbackType.STATUS_DISKMAP)
            {
                this.lcYear.SetCancelEnabled(true);
                this.lcMonth.SetCancelEnabled(true);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Re-enables the controls, hides both loading controls and
        /// selects the first item. Selecting the first year fires LbYear_SelectionChanged, which
        /// starts the month search for that year, so a cancelled year search skips that step. Both
        /// flags are cleared last.
        /// </summary>
        private void SearchDiskmapFinished(IAsyncResult ir)
        {
            EnabledListBoxMethod(this.LbYear, true);
            EnabledButtonMethod(this.btnOK, true);
            EnabledButtonMethod(this.btnCancel, true);

            this.lcYear.SetVisible(false);
            this.lcMonth.SetVisible(false);

            if (_SearchYearScale)
            {
                if (!this._IsCancelSearchDiskmap)
                {
                    SelectListBoxFirstItemMethod(this.LbYear);
                }
            }
            else
            {
                SelectListBoxFirstItemMethod(this.LbMonth);
            }

            _IsSearchDiskmap = false;
            _IsCancelSearchDiskmap = false;
        }

        private delegate void AsyncEnabledListBox(ListBox listbox, bool isEnabled);
        private void EnabledListBoxMethod(ListBox listbox, bool isEnabled)
        {
            if (listbox == null)
            {
                return;
            }

            // Calls directly when on the control's own thread; otherwise it queues the call with
            // Dispatcher.BeginInvoke and returns without waiting.
            if (Thread.CurrentThread == listbox.Dispatcher.Thread)
            {
                EnabledListBox(listbox, isEnabled);
            }
            else
            {
                AsyncEnabledListBox async = new AsyncEnabledListBox(EnabledListBox);
                listbox.Dispatcher.BeginInvoke(async, listbox, isEnabled);
            }
        }

        /// <summary>
        /// Affects only items already in the list.
        /// </summary>
        private void EnabledListBox(ListBox listbox, bool isEnabled)
        {
            foreach (ListBoxItem item in listbox.Items)
            {
                item.IsEnabled = isEnabled;
            }
        }

        private delegate void AsyncSelectListBoxFirstItem(ListBox listbox);
        private void SelectListBoxFirstItemMethod(ListBox listbox)
        {
            // The year list's dispatcher serves both lists, since both belong to this window.
            if (Thread.CurrentThread == this.LbYear.Dispatcher.Thread)
            {
                SelectListBoxFirstItem(listbox);
            }
            else
            {
                AsyncSelectListBoxFirstItem async = new AsyncSelectListBoxFirstItem(SelectListBoxFirstItem);
                this.LbYear.Dispatcher.BeginInvoke(async, listbox);
            }
        }

        private void SelectListBoxFirstItem(ListBox listbox)
        {
            if (listbox.Items.Count > 0)
            {
                listbox.SelectedIndex = 0;
            }
        }

        private delegate void AsyncAddListBoxItem(ListBox listbox, DateTime dateTime);
        private void AddListBoxItemMethod(ListBox listbox, DateTime dateTime)
        {
            if (listbox == null)
            {
                return;
            }

            if (Thread.CurrentThread == listbox.Dispatcher.Thread)
            {
                AddListBoxItem(listbox, dateTime);
            }
            else
            {
                AsyncAddListBoxItem async = new AsyncAddListBoxItem(AddListBoxItem);
                listbox.Dispatcher.BeginInvoke(async, listbox, dateTime);
            }
        }

        private void AddListBoxItem(ListBox listbox, DateTime dateTime)
        {
            // Year items are created disabled while a search runs and are enabled by
            // EnabledListBox at the end. Month items show the month as MonthType and carry its
            // first day in Tag; month 3 gives the 1st of March of that year.
            if (_SearchYearScale)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = dateTime.Year;
                item.IsEnabled = !_IsSearchDiskmap;
                listbox.Items.Add(item);
            }
            else
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = (MonthType)dateTime.Month;
                item.Tag = new DateTime(dateTime.Year, dateTime.Month, 1);
                listbox.Items.Add(item);
            }
        }

        private delegate void AsyncEnabledButton(Button button, bool isEnabled);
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
                AsyncEnabledButton async = new AsyncEnabledButton(EnabledButton);
                button.Dispatcher.BeginInvoke(async, button, isEnabled);
            }
        }

        private void EnabledButton(Button button, bool isEnabled)
        {
            button.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Raised with the first day of the chosen month.
        /// </summary>
        public event System.EventHandler<MonthSelectedEventArgs> MonthSelected;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = this.LbMonth.SelectedItem as ListBoxItem;
            // Without a selected month item that carries a DateTime, OK closes without raising
            // MonthSelected.
            if (!(item == null || !(item.Tag is DateTime)))
            {
                DateTime beginDate = (DateTime)item.Tag;
                
                #region Register Event
                if (MonthSelected != null)
                {
                    MonthSelected(this, new MonthSelectedEventArgs(beginDate));
                }
                #endregion
            }
            base.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Keeps the window open while a search runs, because the worker still updates its
        /// controls.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if(_IsSearchDiskmap)
            {
                e.Cancel = true;
            }
        }
    }

    #region Custom Event
    /// <summary>
    /// Carries the first day of the chosen month. Although it derives from RoutedEventArgs, it is
    /// raised here as a plain CLR event with no routed event set.
    /// </summary>
    public class MonthSelectedEventArgs : RoutedEventArgs
    {
        private DateTime _Date;

        public MonthSelectedEventArgs(DateTime date)
        {
            this._Date = date;
        }

        public DateTime Date
        {
            get { return this._Date; }
        }
    }
    #endregion
}
