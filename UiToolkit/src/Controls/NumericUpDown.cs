/*
 * Holds a decimal Value that CoerceValue keeps at zero or above, and every change of Value
 * rewrites the text box in the current culture through OnValueChanged. Typed text is parsed only
 * at commit points: on losing focus, on Enter, and at the start of each button step, so that a
 * typed number becomes the base of the step. Text that does not parse leaves Value unchanged, and
 * the last value is written back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Number entry with up and down buttons that step by one. The values it holds (ports,
    /// speeds, G-sensor levels) are never negative. Typed text is taken when the box loses focus
    /// or Enter is pressed; text that is no number brings back the last value.
    /// </summary>
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementUpButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ElementDownButton, Type = typeof(RepeatButton))]
    public class NumericUpDown : Control
    {
        #region Fields
        private const string ElementTextBox = "PART_TextBox";
        private const string ElementUpButton = "PART_UpButton";
        private const string ElementDownButton = "PART_DownButton";
        private TextBox _TextBox;
        private RepeatButton _UpButton;
        private RepeatButton _DownButton;
        #endregion Fields

        #region Dependency Properties
        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(0m, OnValueChanged, CoerceValue));
        #endregion Dependency Properties

        #region constructor & public methods
        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public override void OnApplyTemplate()
        {
            if (_TextBox != null)
            {
                // Handlers on the parts of a previous template are removed, so that a template
                // applied again does not leave events on discarded controls.
                _TextBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
                _TextBox.KeyDown -= TextBox_KeyDown;
            }
            if (_UpButton != null)
            {
                _UpButton.Click -= UpButton_Click;
            }
            if (_DownButton != null)
            {
                _DownButton.Click -= DownButton_Click;
            }
            base.OnApplyTemplate();
            _TextBox = GetTemplateChild(ElementTextBox) as TextBox;
            if (_TextBox != null)
            {
                _TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
                _TextBox.KeyDown += TextBox_KeyDown;
            }
            _UpButton = GetTemplateChild(ElementUpButton) as RepeatButton;
            if (_UpButton != null)
            {
                _UpButton.Click += UpButton_Click;
            }
            _DownButton = GetTemplateChild(ElementDownButton) as RepeatButton;
            if (_DownButton != null)
            {
                _DownButton.Click += DownButton_Click;
            }
            // Shows the current Value in the new text box, because OnValueChanged does not fire
            // when a template is applied.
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
            decimal value;
            // NumberStyles.Number accepts a sign, group separators and a decimal point, so "-5"
            // parses and is coerced to 0. "abc" fails and leaves Value as it was.
            if (decimal.TryParse(_TextBox.Text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            // This call runs even when Value did not change, because then no change callback
            // rewrites the text. For example, typing "007" while Value is 7 is shown again as "7",
            // and typing "-3" while Value is 0 is shown again as "0".
            RefreshText();
        }

        private void RefreshText()
        {
            if (_TextBox == null)
            {
                return;
            }
            // The same culture is used for parsing in CommitText, so that the shown text always
            // parses back to the same value.
            _TextBox.Text = Value.ToString(CultureInfo.CurrentCulture);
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
                CommitText();
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Committing first means that with "12" typed and not yet taken, Up gives 13 rather
            // than the old value plus one.
            CommitText();
            Value = Value + 1;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            CommitText();
            // At 0 this asks for -1, which CoerceValue turns back into 0, so Down stops at zero.
            Value = Value - 1;
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            // Every value that is set passes through here. For example, -1 becomes 0 and 2.5 stays
            // 2.5, because the value is only floored at zero and not rounded.
            return Math.Max(0m, (decimal)baseValue);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).RefreshText();
        }
        #endregion Handlers
    }
}
