using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace UiToolkit.Windows
{
    /// <summary>
    /// Top-level window of the program (main window, download manager, message box). It keeps the
    /// system frame and adds what its windows ask of the frame: the caption font, hiding the
    /// minimize and maximize boxes, full screen, and a notice when the user clicks the window
    /// while an owned modal window keeps it disabled.
    /// </summary>
    public class GlassWindow : Window
    {
        #region Fields
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;
        private const int WM_SETCURSOR = 0x0020;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_MOVE = 0x0003;
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_DEVICECHANGE = 0x0219;
        private const int HTERROR = -2;

        private bool _MaximizeBox = true;
        private bool _MinimizeBox = true;
        private bool _IsFullScreen;
        private WindowState _RestoreWindowState;
        private WindowStyle _RestoreWindowStyle;
        private ResizeMode _RestoreResizeMode;
        #endregion Fields

        #region Routed Events
        /// <summary>
        /// Raised when the user clicks this window while it is disabled by an owned modal window.
        /// </summary>
        public static readonly RoutedEvent NonClientAreaClickEvent =
            EventManager.RegisterRoutedEvent("NonClientAreaClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlassWindow));

        public event RoutedEventHandler NonClientAreaClick
        {
            add { AddHandler(NonClientAreaClickEvent, value); }
            remove { RemoveHandler(NonClientAreaClickEvent, value); }
        }

        /// <summary>
        /// Raised when the system reports a device change (a drive plugged in or removed).
        /// </summary>
        public static readonly RoutedEvent DeviceChangeEvent =
            EventManager.RegisterRoutedEvent("DeviceChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlassWindow));

        public event RoutedEventHandler DeviceChange
        {
            add { AddHandler(DeviceChangeEvent, value); }
            remove { RemoveHandler(DeviceChangeEvent, value); }
        }

        /// <summary>
        /// Raised when the window has moved, so video drawn into child windows can be redrawn.
        /// </summary>
        public static readonly RoutedEvent UpdateRenderEvent =
            EventManager.RegisterRoutedEvent("UpdateRender", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlassWindow));

        public event RoutedEventHandler UpdateRender
        {
            add { AddHandler(UpdateRenderEvent, value); }
            remove { RemoveHandler(UpdateRenderEvent, value); }
        }

        /// <summary>
        /// Raised when the left button goes down anywhere in the window, also over child windows
        /// (hosted video) that WPF's mouse events do not reach.
        /// </summary>
        public static readonly RoutedEvent LButtonDownEvent =
            EventManager.RegisterRoutedEvent("LButtonDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlassWindow));

        public event RoutedEventHandler LButtonDown
        {
            add { AddHandler(LButtonDownEvent, value); }
            remove { RemoveHandler(LButtonDownEvent, value); }
        }
        #endregion Routed Events

        #region Properties
        /// <summary>
        /// Font family the system draws the caption with.
        /// </summary>
        public FontFamily CaptionFontFamily
        {
            get { return SystemFonts.CaptionFontFamily; }
        }

        /// <summary>
        /// Font size (device-independent pixels) the system draws the caption with.
        /// </summary>
        public double CaptionFontSize
        {
            get { return SystemFonts.CaptionFontSize; }
        }

        /// <summary>
        /// Whether the caption shows the maximize box; a window that cannot be resized has none.
        /// </summary>
        public bool MaximizeBox
        {
            get { return _MaximizeBox && ResizeMode != ResizeMode.NoResize; }
            set
            {
                _MaximizeBox = value;
                ApplyCaptionBoxes();
            }
        }

        /// <summary>
        /// Whether the caption shows the minimize box; a window that cannot be resized has none.
        /// </summary>
        public bool MinimizeBox
        {
            get { return _MinimizeBox && ResizeMode != ResizeMode.NoResize; }
            set
            {
                _MinimizeBox = value;
                ApplyCaptionBoxes();
            }
        }

        /// <summary>
        /// True fills the screen with the window, without frame and over the taskbar; false brings
        /// back the frame, resize mode and state it had before.
        /// </summary>
        public bool IsFullScreen
        {
            get { return _IsFullScreen; }
            set
            {
                if (_IsFullScreen == value)
                {
                    return;
                }
                _IsFullScreen = value;
                if (value)
                {
                    _RestoreWindowState = WindowState;
                    _RestoreWindowStyle = WindowStyle;
                    _RestoreResizeMode = ResizeMode;
                    // A window that is already maximized keeps its old bounds when the frame goes,
                    // so it is restored first and maximized again without the frame.
                    WindowState = WindowState.Normal;
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.NoResize;
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                    WindowStyle = _RestoreWindowStyle;
                    ResizeMode = _RestoreResizeMode;
                    WindowState = _RestoreWindowState;
                }
            }
        }
        #endregion Properties

        #region Window messages
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
            {
                source.AddHook(WndProc);
            }
            ApplyCaptionBoxes();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A disabled window gets WM_SETCURSOR with HTERROR in the low word and the mouse
            // message in the high word when it is clicked. The message is left to the system.
            if (msg == WM_SETCURSOR)
            {
                var value = lParam.ToInt64();
                var hitTest = (short)(value & 0xFFFF);
                var mouseMsg = (int)((value >> 16) & 0xFFFF);
                if (hitTest == HTERROR && mouseMsg == WM_LBUTTONDOWN)
                {
                    RaiseEvent(new RoutedEventArgs(NonClientAreaClickEvent, this));
                }
            }
            else if (msg == WM_DEVICECHANGE)
            {
                RaiseEvent(new RoutedEventArgs(DeviceChangeEvent, this));
            }
            else if (msg == WM_MOVE)
            {
                RaiseEvent(new RoutedEventArgs(UpdateRenderEvent, this));
            }
            else if (msg == WM_PARENTNOTIFY && (wParam.ToInt64() & 0xFFFF) == WM_LBUTTONDOWN)
            {
                RaiseEvent(new RoutedEventArgs(LButtonDownEvent, this));
            }
            return IntPtr.Zero;
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            RaiseEvent(new RoutedEventArgs(LButtonDownEvent, this));
        }

        /// <summary>
        /// Takes the boxes that are switched off out of the window style. Boxes that are on are
        /// left as the resize mode made them.
        /// </summary>
        private void ApplyCaptionBoxes()
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            var style = GetWindowLong(hwnd, GWL_STYLE);
            var newStyle = style;
            if (!_MaximizeBox)
            {
                newStyle &= ~WS_MAXIMIZEBOX;
            }
            if (!_MinimizeBox)
            {
                newStyle &= ~WS_MINIMIZEBOX;
            }
            if (newStyle != style)
            {
                SetWindowLong(hwnd, GWL_STYLE, newStyle);
            }
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion Window messages
    }
}
