/*
 * A modal WPF message box that sizes itself to its content and returns which button closed it.
 * Show records the button set, fills in the caption, text and icon, wires up to three buttons
 * (labels, default and cancel roles), stores an initial result and plays a system sound. It then
 * lays the window out at its maximum size to learn how wide the text may wrap, sizes the icon, the
 * message and finally the window, and blocks in ShowDialog. The click handlers overwrite the
 * stored result and close the window, DialogClosing refuses to close while that result is None,
 * and Show returns the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Share = Ui.Share;
using Size = System.Windows.Size;
using UIToolkit = UiToolkit.Windows;

namespace Ui.Systems
{
/// <summary>
/// MessageBoxDialog.xaml에 대한 상호 작용 논리
/// </summary>
public partial class MessageBoxDialog : UIToolkit.GlassWindow
{
    /// <summary>
    /// Initializes a new instance of the MessageBoxDialog class.
    /// </summary>
    public MessageBoxDialog()
    {
        InitializeComponent();
        // The window is capped at 60% of the work area's width and 90% of its height; for a
        // 1920x1040 work area that gives 1152 x 936.
        MaxinumWidth = SystemParameters.WorkArea.Width * 0.6;
        MaxinumHeight = SystemParameters.WorkArea.Height * 0.9;
    }

    private const int SYSTEM_BUTTON_RIGHT = 2;
    private double MaxinumWidth;
    private double MaxinumHeight;
    /// <summary>
    /// These hold the Grid's render size after Show lays the window out at its maximum size, and
    /// stay 0 until then; MaxLayoutWidth becomes the wrap width for the message.
    /// </summary>
    private double MaxLayoutWidth;
    private double MaxLayoutHeight;
    private System.Windows.Controls.Button _Button;
    private MessageBoxButtonEx _Buttons;
    /// <summary>
    /// Holds the result Show returns: Show sets it to the answer for a close without a button
    /// click, and the button handlers overwrite it.
    /// </summary>
    private MessageBoxResultEx _MbResult;

    #region MessageBox Window내 Icon, Title, Button 설정

    /// <summary>
    /// A missing icon is hidden and given zero width so the width sums in the later sizing steps
    /// leave it out.
    /// </summary>
    private void SetIconSizeAndVisibility()
    {
        if (imgIcon.Source == null)
        {
            imgIcon.Visibility = Visibility.Hidden;
            imgIcon.Width = 0;
        }
    }

    private void SetMessageSizeAndVisibility()
    {
        if (string.IsNullOrEmpty(txtMessage.Text))
        {
            txtMessage.Width = 0;
            txtMessage.Visibility = Visibility.Collapsed;
        }
        else
        {
            // When a layout width is known and an icon is shown, the wrap width is reduced by the
            // icon and its margins beside the text; with a layout width of 0 it is passed through
            // unchanged.
            var txtMaxWidth = MaxLayoutWidth;
            if (txtMaxWidth > 0 && imgIcon.Width > 0)
            {
                txtMaxWidth = txtMaxWidth - imgIcon.Margin.Left - imgIcon.Width - imgIcon.Margin.Right - txtMessage.Margin.Left
                              - imgIcon.Margin.Right;
            }
            var txtSize = MeasureString(txtMessage.Text, txtMaxWidth, txtMessage.FontFamily, txtMessage.FontSize);
            // The text box is never shorter than the icon, so a one-line message still lines up
            // with a taller icon.
            txtSize.Height = Math.Max(imgIcon.Height, txtSize.Height);
            txtMessage.Width = txtSize.Width;
            txtMessage.Height = txtSize.Height;
            txtMessage.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Measures wrapped text through GDI+ on a temporary WinForms form. The WPF size in 1/96-inch
    /// units becomes points by *72/96 (12 becomes 9pt), maxWidth is truncated to whole pixels as
    /// the wrap width, and the result is multiplied by the X and Y factors from
    /// Share.GetSystemDpiSetting and rounded up.
    /// </summary>
    private Size MeasureString(string str, double maxWidth, FontFamily fontFamily, double fontSize)
    {
        var dpi = Share.GetSystemDpiSetting();
        var font = new System.Drawing.Font(fontFamily.Source, (float)(fontSize * 72 / 96));
        var tempForm = new Form();
        tempForm.Font = font;
        var gp = tempForm.CreateGraphics();
        var size = gp.MeasureString(str, font, (int)maxWidth);
        gp.Dispose();

        return new Size((int)Math.Ceiling(size.Width * dpi.X), (int)Math.Ceiling(size.Height * dpi.Y));
    }

    /// <summary>
    /// Picks the window size from the content row (icon plus text with margins), the button row and
    /// the caption, whichever is widest, then adds the frame. Example: content 300, buttons 250 and
    /// grid margins 10+10 give 320; a caption needing 400 raises it to 400, so the text box gains
    /// the surplus width beyond the icon.
    /// </summary>
    private void SetOptimumSize()
    {
        double neededContentWidth;
        double neededButtonsWidth;
        double neededCaptionWidth;
        double neededWidthFromContext;
        double neededWidth, txtWidth;
        double neededHeight;

        System.Windows.Thickness tm = imgIcon.Margin;

        neededContentWidth = tm.Left + imgIcon.Width + imgIcon.Margin.Right + txtMessage.Margin.Left + txtMessage.Width + txtMessage.Margin.Right;
        neededButtonsWidth = GetWidthOfAllButtons();
        neededCaptionWidth = GetCaptionSize().Width;
        neededWidthFromContext = Math.Max(neededContentWidth, neededButtonsWidth);
        neededWidth = Grid.Margin.Left + neededWidthFromContext + Grid.Margin.Right;
        if (neededWidth < neededCaptionWidth)
        {
            neededWidth = neededCaptionWidth;
        }
        txtWidth = neededWidth - Grid.Margin.Left - Grid.Margin.Right;
        if (txtWidth > neededContentWidth)
        {
            txtMessage.Width += Math.Max(0, txtWidth - imgIcon.Margin.Left - imgIcon.Width - imgIcon.Margin.Right - neededContentWidth);
            MeasureString(txtMessage.Text, txtMessage.Width, txtMessage.FontFamily, txtMessage.FontSize);
        }
        // The width adds two resize borders and 4 more units; the height below adds the same
        // together with the caption bar.
        neededWidth = neededWidth + 2 * SystemParameters.Border + 4;

        var gridTm = Grid.Margin;

        neededHeight = gridTm.Top + txtMessage.Margin.Top + Math.Max(txtMessage.Height, imgIcon.Height) + txtMessage.Margin.Bottom + stButtons.Margin.Top
                       + stButtons.Height + stButtons.Margin.Bottom + Grid.Margin.Bottom + 2 * SystemParameters.Border
                       + SystemParameters.CaptionHeight + 4;
        // If the height overshoots the cap, the text box loses exactly the overshoot: a needed
        // 1000 against a 936 cap shrinks the text by 64, and the window becomes 936 tall.
        if (neededHeight > MaxinumHeight)
        {
            txtMessage.Height -= neededHeight - MaxinumHeight;
        }

        Height = Math.Min(neededHeight, MaxinumHeight);
        Width = Math.Min(neededWidth, MaxinumWidth);
    }

    /// <summary>
    /// Adds the width and side margins of each visible button, plus the panel's own margins only
    /// when at least one button is visible, so it returns 0 when all buttons are collapsed.
    /// </summary>
    private double GetWidthOfAllButtons()
    {
        double width = 0;
        if (Button1.Visibility == Visibility.Visible)
        {
            width += Button1.Width + Button1.Margin.Left + Button1.Margin.Right;
        }
        if (Button2.Visibility == Visibility.Visible)
        {
            width += Button2.Width + Button2.Margin.Left + Button2.Margin.Right;
        }
        if (Button3.Visibility == Visibility.Visible)
        {
            width += Button3.Width + Button3.Margin.Left + Button3.Margin.Right;
        }
        if (width > 0)
        {
            width += stButtons.Margin.Left + stButtons.Margin.Right;
        }
        return width;
    }

    /// <summary>
    /// Reserves 50 units for the close button and 50 for each enabled maximize or minimize box,
    /// plus 2 and the system icon width. The title is measured in the width left under the cap, and
    /// the reservation is added back onto the measured width.
    /// </summary>
    private Size GetCaptionSize()
    {
        var font = new System.Drawing.Font(this.CaptionFontFamily.Source, (float)CaptionFontSize);
        var captionWidth = 50 * (Convert.ToByte(this.MaximizeBox) + Convert.ToByte(this.MinimizeBox) + 1) + 2 + SystemParameters.IconWidth;
        var size = MeasureString(this.Title, MaxinumWidth - captionWidth, this.CaptionFontFamily, CaptionFontSize);
        size.Width += captionWidth;
        return size;
    }

    /// <summary>
    /// Button1 holds the first choice of each set (OK, Yes, Retry or Abort); in the OK set it is
    /// collapsed, and none of the checks below matches.
    /// </summary>
    private void Button1_Click(object sender, RoutedEventArgs e)
    {
        if (_Buttons == MessageBoxButtonEx.OKCancel) _MbResult = MessageBoxResultEx.OK;
        else if (_Buttons == MessageBoxButtonEx.YesNo) _MbResult = MessageBoxResultEx.Yes;
        else if (_Buttons == MessageBoxButtonEx.RetryCancel) _MbResult = MessageBoxResultEx.Retry;

        if (_Buttons == MessageBoxButtonEx.AbortRetryIgnore) _MbResult = MessageBoxResultEx.Abort;
        if (_Buttons == MessageBoxButtonEx.YesNoCancel) _MbResult = MessageBoxResultEx.Yes;

        Close();
    }

    /// <summary>
    /// Button2 is the middle choice. For the OK set no check matches, so the OK result stored by
    /// Show is kept.
    /// </summary>
    private void Button2_Click(object sender, RoutedEventArgs e)
    {
        if (_Buttons == MessageBoxButtonEx.YesNoCancel) _MbResult = MessageBoxResultEx.No;
        else if (_Buttons == MessageBoxButtonEx.AbortRetryIgnore) _MbResult = MessageBoxResultEx.Retry;
        Close();
    }

    /// <summary>
    /// Button3 holds the last choice of each set (Cancel, No or Ignore) and is also the Esc button
    /// in the sets that show it.
    /// </summary>
    private void Button3_Click(object sender, RoutedEventArgs e)
    {
        if (_Buttons == MessageBoxButtonEx.OKCancel) _MbResult = MessageBoxResultEx.Cancel;
        else if (_Buttons == MessageBoxButtonEx.YesNo) _MbResult = MessageBoxResultEx.No;
        else if (_Buttons == MessageBoxButtonEx.RetryCancel) _MbResult = MessageBoxResultEx.Cancel;

        if (_Buttons == MessageBoxButtonEx.AbortRetryIgnore) _MbResult = MessageBoxResultEx.Ignore;
        if (_Buttons == MessageBoxButtonEx.YesNoCancel) _MbResult = MessageBoxResultEx.Cancel;

        Close();
    }

    /// <summary>
    /// Closing is vetoed only while no result has been stored. Because Show stores an initial
    /// result for every button set it handles, the title-bar close button returns that initial
    /// value.
    /// </summary>
    private void DialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (_MbResult == MessageBoxResultEx.None)
        {
            e.Cancel = true;
            return;
        }
        e.Cancel = false;
    }

    /// <summary>
    /// Call once per instance: the button visibility and default flags it sets are never reset.
    /// </summary>
    public MessageBoxResultEx Show(Window owner, string text, string caption, MessageBoxButtonEx buttons, MessageBoxImage icon,
        MessageBoxResultEx defaultResult, bool topMost)
    {
        _Buttons = buttons;
        Title = caption;

        txtMessage.Text = text;

        if (icon != MessageBoxImage.None)
        {
            imgIcon.Source = GetSystemImage(icon);
        }
        else
        {
            imgIcon.Source = null;
        }

        switch (buttons)
        {
            case MessageBoxButtonEx.OKCancel:
            case MessageBoxButtonEx.YesNo:
            case MessageBoxButtonEx.RetryCancel:
            {
                // Two-choice sets use Button1 and Button3 and collapse the middle button. Button1
                // starts as the default, and Button3 answers Esc.
                _Button = Button1;
                Button2.Visibility = Visibility.Collapsed;
                Button1.IsDefault = true;
                Button3.IsCancel = true;
                if (defaultResult == MessageBoxResultEx.OK || defaultResult == MessageBoxResultEx.Yes)
                {
                    Button1.IsDefault = true;
                }
                else if (defaultResult == MessageBoxResultEx.Cancel || defaultResult == MessageBoxResultEx.No)
                {
                    // A default result of Cancel or No moves the default from Button1 to Button3;
                    // any other value leaves Button1 as the default.
                    Button1.IsDefault = false;
                    Button3.IsDefault = true;
                }
                // Result for a close without a click: Cancel, or No for YesNo.
                _MbResult = MessageBoxResultEx.Cancel;
                if (buttons == MessageBoxButtonEx.YesNo)
                    _MbResult = MessageBoxResultEx.No;
            }
                break;
            case MessageBoxButtonEx.OK:
            {
                // With OK alone, Button2 is both default and cancel, so Enter, Esc and the close
                // box all give OK.
                _Button = Button2;
                Button1.Visibility = Visibility.Collapsed;
                Button3.Visibility = Visibility.Collapsed;
                Button2.IsDefault = true;
                Button2.IsCancel = true;
                _MbResult = MessageBoxResultEx.OK;
            }
                break;
            case MessageBoxButtonEx.YesNoCancel:
            case MessageBoxButtonEx.AbortRetryIgnore:
            {
                _Button = Button1;
                // All three buttons stay visible. If defaultResult matches none of the listed
                // values, no button becomes the default.
                Button3.IsCancel = true;
                if (defaultResult == MessageBoxResultEx.Yes || defaultResult == MessageBoxResultEx.Abort)
                {
                    Button1.IsDefault = true;
                }
                else if (defaultResult == MessageBoxResultEx.No || defaultResult == MessageBoxResultEx.Retry)
                {
                    Button2.IsDefault = true;
                }
                else if (defaultResult == MessageBoxResultEx.Cancel || defaultResult == MessageBoxResultEx.Ignore)
                {
                    Button3.IsDefault = true;
                }
                // Result for a close without a click: Cancel, or Ignore for AbortRetryIgnore.
                _MbResult = MessageBoxResultEx.Cancel;
                if (buttons == MessageBoxButtonEx.AbortRetryIgnore)
                    _MbResult = MessageBoxResultEx.Ignore;
            }
                break;
        }

        SetButtonText(buttons);

        // Question plays the Question sound, Information plays Asterisk, and every other icon,
        // None included, plays Exclamation.
        if (icon == MessageBoxImage.Question)
        {
            System.Media.SystemSounds.Question.Play();
        }
        else if (icon == MessageBoxImage.Information)
        {
            System.Media.SystemSounds.Asterisk.Play();
        }
        else
        {
            System.Media.SystemSounds.Exclamation.Play();
        }

        if (Topmost != topMost) Topmost = topMost;
        Owner = owner;

        //width 와 icon 및 text는 반드시 show 이전에 설정해야 함
        //icon 과 text는 ShowDialog후 초기 폭과 높이를 설정해야 하기 때문임.

        Width = this.MaxinumWidth;
        // The window is laid out at its largest allowed size first, so the Grid's render size
        // shows the most room the text can have; SetMessageSizeAndVisibility depends on it.
        Height = this.MaxinumHeight;
        Measure(new Size(Width, Height));
        Arrange(new Rect(0, 0, Width, Height));
        MaxLayoutWidth = Grid.RenderSize.Width;
        MaxLayoutHeight = Grid.RenderSize.Height;

        // Order matters: message sizing reads the icon width set here, and SetOptimumSize reads
        // both sizes.
        SetIconSizeAndVisibility();
        SetMessageSizeAndVisibility();

        SetOptimumSize();

        // ShowDialog blocks until a button or the close box ends the dialog, so the result is read
        // only after it returns.
        ShowDialog();

        return this._MbResult;
    }

    private void SetButtonText(MessageBoxButtonEx buttons)
    {
        switch (buttons)
        {
            case MessageBoxButtonEx.AbortRetryIgnore:
                Button1.Content = GetString(NativeMethods.SystemStrings.Abort);
                Button2.Content = GetString(NativeMethods.SystemStrings.Retry);
                Button3.Content = GetString(NativeMethods.SystemStrings.Ignore);
                break;
            case MessageBoxButtonEx.OK:
                Button2.Content = GetString(NativeMethods.SystemStrings.OK);
                break;
            case MessageBoxButtonEx.OKCancel:
                Button1.Content = GetString(NativeMethods.SystemStrings.OK);
                Button3.Content = GetString(NativeMethods.SystemStrings.Cancel);
                break;
            case MessageBoxButtonEx.RetryCancel:
                Button1.Content = GetString(NativeMethods.SystemStrings.Retry);
                Button3.Content = GetString(NativeMethods.SystemStrings.Cancel);
                break;
            case MessageBoxButtonEx.YesNo:
                Button1.Content = GetString(NativeMethods.SystemStrings.Yes);
                Button3.Content = GetString(NativeMethods.SystemStrings.No);
                break;
            case MessageBoxButtonEx.YesNoCancel:
                Button1.Content = GetString(NativeMethods.SystemStrings.Yes);
                Button2.Content = GetString(NativeMethods.SystemStrings.No);
                Button3.Content = GetString(NativeMethods.SystemStrings.Cancel);
                break;
        }
    }

    #endregion MessageBox Window내 Icon, Title, Button 설정

    #region Getting Text

    /// <summary>
    /// On a non-English UI culture, and only when MessageBoxEx.UseSystemLocalizedString is true,
    /// the label comes from NativeMethods.MB_GetString, with each '&amp;' mnemonic marker turned
    /// into WPF's '_' access-key marker ("&amp;Yes" becomes "_Yes"). If the lookup throws or yields
    /// no text, the English literal below is used, where '_' marks the access key. The AccessText
    /// does not take hit tests, so the button gets the clicks.
    /// </summary>
    private static AccessText GetString(NativeMethods.SystemStrings sysString)
    {
        var text = "";
        bool isEnglish = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "en";
        if (isEnglish == false && MessageBoxEx.UseSystemLocalizedString)
        {
            try
            {
                text = NativeMethods.MB_GetString((int)sysString);
                text = text.Replace("&", "_");
            }
            catch
            {
                text = "";
            }
        }

        if (text == "")
        {
            switch (sysString)
            {
                case NativeMethods.SystemStrings.Abort:
                    text = "_Abort"; break;
                case NativeMethods.SystemStrings.Cancel:
                    text = "_Cancel"; break;
                case NativeMethods.SystemStrings.Close:
                    text = "C_lose"; break;
                case NativeMethods.SystemStrings.Continue:
                    text = "Co_ntinue"; break;
                case NativeMethods.SystemStrings.Help:
                    text = "_Help"; break;
                case NativeMethods.SystemStrings.Ignore:
                    text = "_Ignore"; break;
                case NativeMethods.SystemStrings.No:
                    text = "_No"; break;
                case NativeMethods.SystemStrings.OK:
                    text = "_OK"; break;
                case NativeMethods.SystemStrings.Retry:
                    text = "_Retry"; break;
                case NativeMethods.SystemStrings.TryAgain:
                    text = "_Try Again"; break;
                case NativeMethods.SystemStrings.Yes:
                    text = "_Yes"; break;
            }
        }

        return new AccessText() { IsHitTestVisible = false, Text = text };
    }

    #endregion Getting Text

    #region Getting Images

    /// <summary>
    /// Maps the WPF icon to a GDI+ system icon, with Stop drawn as Error and Warning as
    /// Exclamation. The icon is drawn onto a transparent bitmap of its own size, which
    /// Share.CreatePngImage turns into an image, and that image's Source is returned, or null when
    /// no image is made.
    /// </summary>
    private ImageSource GetSystemImage(MessageBoxImage icon)
    {
        System.Drawing.Icon sysIcon = null;

        switch (icon)
        {
            case MessageBoxImage.Asterisk:
                sysIcon = System.Drawing.SystemIcons.Asterisk;
                break;
            case MessageBoxImage.Stop:
                sysIcon = System.Drawing.SystemIcons.Error;
                break;
            case MessageBoxImage.Warning:
                sysIcon = System.Drawing.SystemIcons.Exclamation;
                break;
            case MessageBoxImage.Question:
                sysIcon = System.Drawing.SystemIcons.Question;
                break;
        }

        var bitmap = new System.Drawing.Bitmap(sysIcon.Width, sysIcon.Height);
        bitmap.MakeTransparent();
        using (var gp = System.Drawing.Graphics.FromImage(bitmap))
        {
            // On runtime version 1.0, build at most 3705, revision 288, the icon is drawn through
            // native DrawIconEx on the bitmap's device context, and the context is always
            // released. Otherwise Graphics.DrawIcon is used, and a drawing failure leaves the
            // bitmap transparent.
            if (Environment.Version.Build <= 3705 && Environment.Version.Revision == 288 && Environment.Version.Major == 1
                && Environment.Version.Minor == 0)
            {
                IntPtr hDC = gp.GetHdc();
                try
                {
                    NativeMethods.DrawIconEx(hDC, 0, 0, sysIcon.Handle, sysIcon.Width, sysIcon.Height, 0, IntPtr.Zero, 0x0003);
                }
                finally
                {
                    gp.ReleaseHdc(hDC);
                }
            }
            else
            {
                if (sysIcon.Handle != IntPtr.Zero)
                {
                    try
                    {
                        gp.DrawIcon(sysIcon, 0, 0);
                    }
                    catch { }
                }
            }
        }
        var image = Share.CreatePngImage(bitmap);
        if (image != null)
        {
            return image.Source;
        }
        else
        {
            return null;
        }
    }

    #endregion Getting Images
}
}
