/*
 * A child window for choosing a multi-grid layout and stepping through pages. At construction it
 * gathers the MultipleSubGrid children of MAIN_Grid and listens to their CheckedChanged. A checked
 * grid sets CheckedLayoutType, and that property's change callback checks the matching grid's
 * radio button and raises LayoutTypeChanged, so setting the property from code also updates the
 * radios. The previous-page, next-page and full-screen buttons are passed on as plain CLR events.
 * PageTextConverter turns a zero-based current page and a page count into a "n / total" label.
 */
using System;
using System.Collections.Generic;
using Ui.Controls;
using UiToolkit.Windows;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;

namespace Ui.Windows
{
    public partial class ViewLayoutWindow : ChildWindow
    {
        /// <summary>
        /// Defaults to None; every change goes through CheckedLayoutTypeChanged.
        /// </summary>
        public static readonly DependencyProperty CheckedLayoutTypeProperty = DependencyProperty.Register("CheckedLayoutType", typeof(MultiGridType), typeof(ViewLayoutWindow), new PropertyMetadata(MultiGridType.None, CheckedLayoutTypeChanged));
        public static readonly RoutedEvent LayoutTypeChangedEvent = EventManager.RegisterRoutedEvent("LayoutTypeChanged", RoutingStrategy.Direct, typeof(RoutedEventArgs), typeof(ViewLayoutWindow));
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(int), typeof(ViewLayoutWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register("TotalPage", typeof(int), typeof(ViewLayoutWindow), new PropertyMetadata(0));
        private List<MultipleSubGrid> _MsGridList;

        public ViewLayoutWindow()
        {
            InitializeComponent();
            OnInitControls();
        }

        /// <summary>
        /// Only direct children of MAIN_Grid that are MultipleSubGrid are collected; grids nested
        /// deeper are not tracked.
        /// </summary>
        private void OnInitControls()
        {
            this._MsGridList = new List<MultipleSubGrid>();
            MultipleSubGrid msGrid;
            foreach (var u in this.MAIN_Grid.Children)
            {

                msGrid = u as MultipleSubGrid;

                if (msGrid != null)
                {
                    this._MsGridList.Add(msGrid);
                    msGrid.CheckedChanged += MsGrid_CheckedChanged;
                }
            }

        }

        private void MsGrid_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var msGrid = sender as MultipleSubGrid;

            // Notifications from a grid being unchecked are ignored, so only the newly checked
            // grid sets the property.
            if (msGrid == null || !msGrid.RadioButton.IsChecked.Value) { return; }

            this.CheckedLayoutType = msGrid.Type;

        }
        public MultiGridType CheckedLayoutType
        {
            get { return (MultiGridType)this.GetValue(CheckedLayoutTypeProperty); }
            set { this.SetValue(CheckedLayoutTypeProperty, value); }
        }

        public event RoutedEventHandler LayoutTypeChanged
        {
            add { this.AddHandler(LayoutTypeChangedEvent, value); }
            remove { this.RemoveHandler(LayoutTypeChangedEvent, value); }
        }

        /// <summary>
        /// Fires when CheckedLayoutTypeProperty changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CheckedLayoutTypeChanged(
            DependencyObject sender, 
            DependencyPropertyChangedEventArgs e)
        {
            var newValue = (MultiGridType)e.NewValue;
            var oldValue = (MultiGridType)e.OldValue;

            // Defensive guard; the callback does nothing when the value has not changed.
            if (newValue == oldValue) { return; }

            var instance = sender as ViewLayoutWindow;

            // The list is still null if the property changes during InitializeComponent, before
            // OnInitControls has run.
            if (instance._MsGridList != null)
            {
                foreach (var msgrid in instance._MsGridList)
                {
                    if (msgrid.Type == newValue)
                    {
                        // If this makes the grid raise CheckedChanged, MsGrid_CheckedChanged sets
                        // the same value again, which the property system treats as no change, so
                        // the callback does not re-enter.
                        msgrid.RadioButton.IsChecked = true;
                        break;
                    }
                }
            }

            // Raised even when no grid matches the new value, for example None.
            instance.RaiseEvent(new RoutedEventArgs(LayoutTypeChangedEvent, instance));

        }

        public int CurrentPage
        {
            get { return (int)this.GetValue(CurrentPageProperty); }
            set { this.SetValue(CurrentPageProperty, value); }
        }

        public int TotalPage
        {
            get { return (int)this.GetValue(TotalPageProperty); }
            set { this.SetValue(TotalPageProperty, value); }
        }

        public event RoutedEventHandler PrevPageClick
        {
            add { _PrevPageClick += value; }
            remove { _PrevPageClick -= value; }
        }

        /// <summary>
        /// Kept private so only this window can raise it, through the button handler below.
        /// </summary>
        private event RoutedEventHandler _PrevPageClick;
        
        /// <summary>
        /// Passes on the button's own sender and event args; nothing is raised when no handler is
        /// attached.
        /// </summary>
        private void BtnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (this._PrevPageClick != null)
            {
                this._PrevPageClick(sender, e);
            }
        }

        public event RoutedEventHandler NextPageClick
        {
            add { _NextPageClick += value; }
            remove { _NextPageClick -= value; }
        }
        private event RoutedEventHandler _NextPageClick;

        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (this._NextPageClick != null)
            {
                this._NextPageClick(sender, e);
            }
        }

        public event RoutedEventHandler FullScreenClick
        {
            add { _FullScreenClick += value; }
            remove { _FullScreenClick -= value; }
        }
        private event RoutedEventHandler _FullScreenClick;

        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (this._FullScreenClick != null)
            {
                this._FullScreenClick(sender, e);
            }
        }
    }

    [ValueConversion(typeof(object), typeof(string))]
    public class PageTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the zero-based current page and values[1] the page count, both read through
        /// ToString. For example, 2 and 5 give "3 / 5". A failed TryParse sets its result to 0, so
        /// an unparsable current page shows as page 1. Only a null current page stays at -1 and
        /// gives an empty string. A count of zero or less also gives an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2) { return string.Empty; }
            var currentPage = -1;
            if (values[0] != null)
            {
                int.TryParse(values[0].ToString(), out currentPage);
            }
            var totalPage = 0;
            if (values[1] != null)
            {
                int.TryParse(values[1].ToString(), out totalPage);
            }

            if (currentPage < 0 || totalPage <= 0) { return string.Empty; }
            return string.Format("{0} / {1}", currentPage + 1, totalPage);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; the label cannot be turned back into page numbers.
            throw new NotSupportedException();
        }
    }
}
