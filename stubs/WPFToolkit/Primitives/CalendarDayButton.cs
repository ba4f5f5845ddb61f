// Stands in for the WPF Toolkit's CalendarDayButton (Microsoft.Windows.Controls.Primitives,
// assembly WPFToolkit), which no package registry serves. The framework's own day button is sealed
// and made by the calendar itself, so this hands each member on to the framework's button.
using System;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Windows.Controls.Primitives
{
    /// <summary>
    /// One day of a Calendar's month view, as Calendar.FindDayButtonFromDay returns it.
    /// </summary>
    public class CalendarDayButton
    {
        private readonly System.Windows.Controls.Primitives.CalendarDayButton _Button;

        internal CalendarDayButton(System.Windows.Controls.Primitives.CalendarDayButton button)
        {
            _Button = button;
        }

        #region Properties
        public object Tag
        {
            get { return _Button.Tag; }
            set { _Button.Tag = value; }
        }

        public bool IsEnabled
        {
            get { return _Button.IsEnabled; }
            set { _Button.IsEnabled = value; }
        }

        public Brush Background
        {
            get { return _Button.Background; }
            set { _Button.Background = value; }
        }

        /// <summary>
        /// The day's own fill (the program's colour for what is recorded that day). The framework's
        /// day template fills the cell with the button's Background, so it is shown through that.
        /// </summary>
        public Brush NewDayBackground
        {
            get { return _Button.Background; }
            set { _Button.Background = value; }
        }

        /// <summary>
        /// The day's date (a DateTime), as the month view sets it.
        /// </summary>
        public object DataContext
        {
            get { return _Button.DataContext; }
        }

        public object Content
        {
            get { return _Button.Content; }
        }
        #endregion Properties

        #region Methods
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            _Button.AddHandler(routedEvent, handler, handledEventsToo);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            _Button.RemoveHandler(routedEvent, handler);
        }
        #endregion Methods
    }
}
