/*
 * Keeps a time of day in SelectedTime and in separate hour, minute and second properties, and
 * edits it through the template's text box. On Enter or loss of focus, accepted text sets
 * SelectedTime and the box is rewritten from SelectedTime. SelectedTime is coerced to whole
 * seconds within a day. Its change callback writes the three parts, the parts' callbacks rebuild
 * SelectedTime, and _IsSyncing stops each side from writing back. A SelectedTime change refreshes
 * the text and raises the bubbling SelectedTimeChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiToolkit.Core;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Time-of-day entry. The text is taken when the box loses focus or Enter is pressed, and only
    /// if TimeHelper.ValidateInputTimeString accepts it; otherwise the last time is shown again.
    /// SelectedTime and SelectedHour/SelectedMinute/SelectedSecond always describe the same time.
    /// </summary>
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    public class TimePicker : Control
    {
        #region Fields
        private const string ElementTextBox = "PART_TextBox";
        /// <summary>
        /// TimeSpan custom format with escaped colons; 7 hours 5 minutes 9 seconds shows as
        /// 07:05:09.
        /// </summary>
        private const string TimeFormat = @"hh\:mm\:ss";
        private TextBox _TextBox;
        /// <summary>
        /// Set while SelectedTime and its parts are written from each other.
        /// </summary>
        private bool _IsSyncing;
        #endregion Fields

        #region Routed Events
        /// <summary>
        /// Bubbles to containers; its arguments carry the coerced old and new times, either of
        /// which may be null.
        /// </summary>
        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

        /// <summary>
        /// Raised after SelectedTime has changed.
        /// </summary>
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }
        #endregion Routed Events

        #region Dependency Properties
        /// <summary>
        /// Selected time of day, from 00:00:00 to 23:59:59; days and fractions of a second are
        /// dropped.
        /// </summary>
        public TimeSpan? SelectedTime
        {
            get { return (TimeSpan?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }
        /// <summary>
        /// Defaults to midnight, not null; null is allowed and shows an empty box.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan?), typeof(TimePicker), new PropertyMetadata(TimeSpan.Zero, OnSelectedTimeChanged, CoerceSelectedTime));

        public int SelectedHour
        {
            get { return (int)GetValue(SelectedHourProperty); }
            set { SetValue(SelectedHourProperty, value); }
        }
        /// <summary>
        /// Values outside 0..23 are clamped before OnTimePartChanged sees them, so setting 25 gives
        /// 23.
        /// </summary>
        public static readonly DependencyProperty SelectedHourProperty =
            DependencyProperty.Register("SelectedHour", typeof(int), typeof(TimePicker), new PropertyMetadata(0, OnTimePartChanged, CoerceHour));

        public int SelectedMinute
        {
            get { return (int)GetValue(SelectedMinuteProperty); }
            set { SetValue(SelectedMinuteProperty, value); }
        }
        /// <summary>
        /// Minutes and seconds share the 0..59 clamp.
        /// </summary>
        public static readonly DependencyProperty SelectedMinuteProperty =
            DependencyProperty.Register("SelectedMinute", typeof(int), typeof(TimePicker), new PropertyMetadata(0, OnTimePartChanged, CoerceMinuteSecond));

        public int SelectedSecond
        {
            get { return (int)GetValue(SelectedSecondProperty); }
            set { SetValue(SelectedSecondProperty, value); }
        }
        public static readonly DependencyProperty SelectedSecondProperty =
            DependencyProperty.Register("SelectedSecond", typeof(int), typeof(TimePicker), new PropertyMetadata(0, OnTimePartChanged, CoerceMinuteSecond));
        #endregion Dependency Properties

        #region constructor & public methods
        static TimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        public override void OnApplyTemplate()
        {
            if (_TextBox != null)
            {
                // Handlers are moved off a box the new template no longer uses.
                _TextBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
                _TextBox.KeyDown -= TextBox_KeyDown;
            }
            base.OnApplyTemplate();
            _TextBox = GetTemplateChild(ElementTextBox) as TextBox;
            if (_TextBox != null)
            {
                _TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
                _TextBox.KeyDown += TextBox_KeyDown;
            }
            // Shows the current time in the new text box.
            RefreshText();
        }
        #endregion constructor & public methods

        #region private methods
        private void CommitText()
        {
            if (_TextBox == null)
            {
                return;
            }
            var text = _TextBox.Text.Trim();
            if (TimeHelper.ValidateInputTimeString(text))
            {
                // The split and int.Parse calls need three colon-separated numbers, so they rely
                // on the validator accepting only such text. Example: " 7:5:9 " is trimmed and
                // becomes 07:05:09.
                var parts = text.Split(':');
                // Setting the time already held changes nothing and raises no event, but
                // RefreshText below still rewrites the box.
                SelectedTime = new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
            }
            // Accepted or not, the box shows the selected time in its full form.
            RefreshText();
        }

        private void RefreshText()
        {
            if (_TextBox == null)
            {
                return;
            }
            _TextBox.Text = SelectedTime == null ? string.Empty : SelectedTime.Value.ToString(TimeFormat);
        }
        #endregion private methods

        #region Handlers
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter commits without moving focus; losing focus later commits the same text
                // again, which changes nothing.
                CommitText();
            }
        }

        private static object CoerceSelectedTime(DependencyObject d, object baseValue)
        {
            var time = (TimeSpan?)baseValue;
            if (time == null)
            {
                return null;
            }
            // Hours, Minutes and Seconds are components within a day, so 1.02:03:04.5 becomes
            // 02:03:04.
            return new TimeSpan(time.Value.Hours, time.Value.Minutes, time.Value.Seconds);
        }

        private static object CoerceHour(DependencyObject d, object baseValue)
        {
            return Math.Max(0, Math.Min(23, (int)baseValue));
        }

        private static object CoerceMinuteSecond(DependencyObject d, object baseValue)
        {
            return Math.Max(0, Math.Min(59, (int)baseValue));
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (TimePicker)d;
            var oldTime = (TimeSpan?)e.OldValue;
            var newTime = (TimeSpan?)e.NewValue;
            // When the change comes from OnTimePartChanged the flag is already set, so the parts
            // are left alone.
            if (!ui._IsSyncing)
            {
                ui._IsSyncing = true;
                // A null time writes zero to the parts while SelectedTime itself stays null.
                var time = newTime ?? TimeSpan.Zero;
                // Each part set calls OnTimePartChanged, which returns because of the flag, so
                // changing 10:20:30 to 11:00:00 raises SelectedTimeChanged once.
                ui.SelectedHour = time.Hours;
                ui.SelectedMinute = time.Minutes;
                ui.SelectedSecond = time.Seconds;
                ui._IsSyncing = false;
            }
            ui.RefreshText();
            ui.RaiseEvent(new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent, oldTime, newTime));
        }

        private static void OnTimePartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (TimePicker)d;
            if (ui._IsSyncing)
            {
                return;
            }
            ui._IsSyncing = true;
            // A full time is built from all three parts, so a null SelectedTime gets a value once
            // any part changes, and setting hour then minute raises SelectedTimeChanged twice.
            ui.SelectedTime = new TimeSpan(ui.SelectedHour, ui.SelectedMinute, ui.SelectedSecond);
            ui._IsSyncing = false;
        }
        #endregion Handlers
    }
}
