// Stands in for the WPF Toolkit's Calendar (Microsoft.Windows.Controls.Calendar, assembly WPFToolkit),
// which no package registry serves: the framework's own System.Windows.Controls.Calendar with the
// members the program uses on top of it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// A month calendar. It stays in month mode: its header button asks the program for a month
    /// (HeaderButtonClicked) instead of switching to the year view, and its previous and next
    /// buttons tell the program that another month is shown (PreviousNextButtonClicked).
    /// </summary>
    public class Calendar : System.Windows.Controls.Calendar
    {
        #region Events
        /// <summary>
        /// Raised after the previous or next button has changed the displayed month.
        /// </summary>
        public event EventHandler PreviousNextButtonClicked;

        /// <summary>
        /// Raised when the month header button is clicked.
        /// </summary>
        public event EventHandler HeaderButtonClicked;
        #endregion Events

        static Calendar()
        {
            // Every switch to the year or decade view is turned back to month mode, so the day
            // buttons the program fills stay the ones shown.
            DisplayModeProperty.OverrideMetadata(typeof(Calendar),
                new FrameworkPropertyMetadata(CalendarMode.Month, null, CoerceDisplayMode));
        }

        public Calendar()
        {
            // The month view's own buttons handle the click first and have changed the month by
            // the time it reaches the calendar.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(MonthViewButton_Click), true);
        }

        /// <summary>
        /// Returns the day button that the month view shows for the day, or null when the view
        /// shows no button for it (another month, or the template not applied yet).
        /// </summary>
        public Primitives.CalendarDayButton FindDayButtonFromDay(DateTime day)
        {
            System.Windows.Controls.Primitives.CalendarDayButton button = FindDayButton(this, day.Date);
            return button == null ? null : new Primitives.CalendarDayButton(button);
        }

        private static System.Windows.Controls.Primitives.CalendarDayButton FindDayButton(DependencyObject parent, DateTime day)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                System.Windows.Controls.Primitives.CalendarDayButton button = child as System.Windows.Controls.Primitives.CalendarDayButton;
                if (button != null)
                {
                    // The month view keeps the date of each of its day buttons in DataContext.
                    if (button.DataContext is DateTime && ((DateTime)button.DataContext).Date == day)
                    {
                        return button;
                    }
                    continue;
                }
                button = FindDayButton(child, day);
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        private static object CoerceDisplayMode(DependencyObject d, object value)
        {
            return CalendarMode.Month;
        }

        private void MonthViewButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = e.OriginalSource as FrameworkElement;
            if (button == null)
            {
                return;
            }

            switch (button.Name)
            {
                case "PART_PreviousButton":
                case "PART_NextButton":
                    if (PreviousNextButtonClicked != null)
                    {
                        PreviousNextButtonClicked(this, EventArgs.Empty);
                    }
                    break;
                case "PART_HeaderButton":
                    if (HeaderButtonClicked != null)
                    {
                        HeaderButtonClicked(this, EventArgs.Empty);
                    }
                    break;
            }
        }
    }
}
