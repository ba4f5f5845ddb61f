/*
 * Keeps the template text box and SelectedIp in step in both directions. Typing sets SelectedIp to
 * the trimmed text when it passes IsIpAddress and to empty otherwise, while a SelectedIp set from
 * outside rewrites the text. _IsSyncing is raised around each write so that the write does not
 * echo back through the other handler. Until a template with PART_TextBox is applied, SelectedIp
 * changes only the property.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// IPv4 address entry. SelectedIp holds the typed address once it is four numbers from 0 to
    /// 255 joined by dots, and is empty while the text is anything else.
    /// </summary>
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    public class IpInput : Control
    {
        #region Fields
        private const string ElementTextBox = "PART_TextBox";
        private TextBox _TextBox;
        /// <summary>
        /// Set while the text is written from SelectedIp, so the text handler leaves it alone.
        /// </summary>
        private bool _IsSyncing;
        #endregion Fields

        #region Dependency Properties
        public string SelectedIp
        {
            get { return (string)GetValue(SelectedIpProperty); }
            set { SetValue(SelectedIpProperty, value); }
        }
        public static readonly DependencyProperty SelectedIpProperty =
            DependencyProperty.Register("SelectedIp", typeof(string), typeof(IpInput), new PropertyMetadata(string.Empty, OnSelectedIpChanged));
        #endregion Dependency Properties

        #region constructor & public methods
        static IpInput()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IpInput), new FrameworkPropertyMetadata(typeof(IpInput)));
        }

        public override void OnApplyTemplate()
        {
            // Unhooks the previous template's text box, so a template applied again does not leave
            // a handler on a discarded box.
            if (_TextBox != null)
            {
                _TextBox.TextChanged -= TextBox_TextChanged;
            }
            base.OnApplyTemplate();
            _TextBox = GetTemplateChild(ElementTextBox) as TextBox;
            if (_TextBox != null)
            {
                // The text is filled before the handler is attached, so the initial value is not
                // parsed back into SelectedIp.
                RefreshText();
                _TextBox.TextChanged += TextBox_TextChanged;
            }
        }
        #endregion constructor & public methods

        #region private methods
        private void RefreshText()
        {
            // A null SelectedIp counts as empty. Nothing is written when the text already matches.
            if (_TextBox == null || _TextBox.Text == (SelectedIp ?? string.Empty))
            {
                return;
            }
            _IsSyncing = true;
            _TextBox.Text = SelectedIp ?? string.Empty;
            _IsSyncing = false;
        }

        /// <summary>
        /// Four dot-separated numbers of one to three digits, each at most 255.
        /// </summary>
        private static bool IsIpAddress(string text)
        {
            var parts = text.Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            foreach (var part in parts)
            {
                if (part.Length == 0 || part.Length > 3)
                {
                    return false;
                }
                foreach (var c in part)
                {
                    // Checking each character rejects signs, spaces and letters before int.Parse
                    // runs. The three-digit limit keeps the parse small, so "256" reaches the
                    // range check and fails there.
                    if (c < '0' || c > '9')
                    {
                        return false;
                    }
                }
                if (int.Parse(part) > 255)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion private methods

        #region Handlers
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_IsSyncing)
            {
                return;
            }
            var text = _TextBox.Text.Trim();
            // While the user types "192.168", SelectedIp becomes empty, but the flag stops
            // OnSelectedIpChanged from clearing the half-typed text.
            _IsSyncing = true;
            SelectedIp = IsIpAddress(text) ? text : string.Empty;
            _IsSyncing = false;
        }

        private static void OnSelectedIpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (IpInput)d;
            if (!ui._IsSyncing)
            {
                ui.RefreshText();
            }
        }
        #endregion Handlers
    }
}
