/*
 * Hosts a WinForms viewer surface inside a WPF control and shows either an intro image or a live
 * device view opened through SDKShell on the viewer's window handle. On the first Loaded event it
 * initializes the view, wires the viewer's WinForms mouse events, and climbs the parent chain to
 * find the enclosing MdiChild, whose Closing event closes the device view. While that MdiChild's
 * BlurMode is NORMAL or INVERSE, press, drag and release draw a rectangle anchored at the press
 * point. The rectangle is stored in _DicBlurRect under a numeric id and reported through
 * BlurActionRoutedEvent with the device channel and an action type.
 */
namespace Ui.Controls
{
    #region Namespaces

    #region System
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    #endregion

    #region UiToolkit
    using WinformForm = System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using System.Windows.Input;
    using Ui.SDK;
    #endregion

    #endregion

    public partial class PlayerLayout : UserControl
    {
        #region Member Variables
        private Device _Device;
        private ViewType _ViewType;
        private Systems.MdiChild _MdiChild;
        private bool _IsMouseOverViewer = false;
        private string _LocalFile;
        /// <summary>
        /// Set by the first OnLoaded so that later Loaded events do not wire the viewer handlers
        /// again or reopen the view.
        /// </summary>
        private bool _IsNotFirstLoaded = false;
        /// <summary>
        /// Reused by CalculateBlurRect as the rectangle it fills and returns.
        /// </summary>
        private Rect _BlurRect;
        /// <summary>
        /// Anchor of the rectangle being drawn, in viewer pixel coordinates, set on mouse down.
        /// </summary>
        private Point _BlurStartPoint;
        private Point _BlurLocation;
        /// <summary>
        /// Keyed by rectangle id starting at 1; each rectangle keeps the viewer size it was last
        /// measured against so Viewer_Resize can rescale it.
        /// </summary>
        private Dictionary<int, BLUR_RECT> _DicBlurRect = new Dictionary<int, BLUR_RECT>();
        /// <summary>
        /// True from a mouse down in a drawing mode until the next mouse up.
        /// </summary>
        private bool _IsDrag = false;
        #endregion

        /// <summary>
        /// One drawn rectangle in viewer pixels plus the viewer size that those pixels refer to.
        /// </summary>
        public struct BLUR_RECT
        {
            public int containerWidth;                   // 생성된 부모의 width 값
            public int containerHeight;                  // 생성된 부모의 height 값
            public Rect rect;
        }

        #region Member Properties
        /// <summary>
        /// 선택된 Device
        /// </summary>
        public Device Device
        {
            get { return _Device; }
        }

        /// <summary>
        /// 선택된 Device의 ViewType
        /// </summary>
        public ViewType ViewType
        {
            get { return _ViewType; }
        }

        public Systems.MdiChild MdiChild
        {
            get { return _MdiChild; }
        }

        public bool IsMouseOverViewer
        {
            get { return _IsMouseOverViewer; }
        }
        #endregion

        public PlayerLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 로컬파일을 재생하기 위한 콘스트럭터
        /// </summary>
        public PlayerLayout(string fileName)
        {
            InitializeComponent();
            _ViewType = ViewType.PLAY_VIEW;
            _LocalFile = fileName;
        }

        /// <summary>
        /// 비디오 디바이스를 실행시키기 위한 contructor
        /// </summary>
        /// <param name="device"></param>
        /// <param name="viewType"></param>
        public PlayerLayout(Device device, ViewType viewType)
        {
            InitializeComponent();
            _Device = device;
            _ViewType = viewType;
        }

        /// <summary>
        /// 비디오 화면 초기화 작업
        /// </summary>
        internal void InitPlayerWindow()
        {
            // Falls back to the intro screen when the view type is NONE or there is neither a
            // local file nor a device.
            if (_ViewType == ViewType.NONE || (string.IsNullOrEmpty(_LocalFile) && null == _Device))
            {
                Image.Source = Share.CreatePngImage(Properties.Resources.Intro_Screen).Source;
                return;
            }

            Image.Visibility = Visibility.Hidden;
            host.Visibility = Visibility.Visible;

            if (_Device != null)
            {
                // The viewer is sized to the control's actual size, truncated to int, before its
                // handle goes to the SDK, so the view opens at the current layout size.
                viewer.Width = (int)ActualWidth;
                viewer.Height = (int)ActualHeight;
                SDKShell.OpenDeviceView(_Device, viewer.Handle, _ViewType, _Device.PlayBackTime);
            }
        }

        internal void ClearBlurList()
        {
            _DicBlurRect.Clear();
        }

        internal void SetBlurMode(Systems.MdiChild.BlurType mode)
        {
            // Drawing modes show a cross cursor; every other mode restores the arrow.
            if (mode == Systems.MdiChild.BlurType.NORMAL ||
                mode == Systems.MdiChild.BlurType.INVERSE)
            {
                Cursor = Cursors.Cross;
                return;
            }
            Cursor = Cursors.Arrow;
        }

        #region Events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once for the same control, so only the first call
            // does the setup.
            if (_IsNotFirstLoaded)
            {
                return;
            }
            _IsNotFirstLoaded = true;

            InitPlayerWindow();

            viewer.MouseDown += Viewer_MouseDown;
            viewer.MouseUp += Viewer_MouseUp;
            viewer.MouseMove += Viewer_MouseMove;
            viewer.MouseDoubleClick += Viewer_MouseDoubleClick;
            viewer.Resize += Viewer_Resize;

            // These two handlers are the only writers of IsMouseOverViewer.
            viewer.MouseEnter += delegate (object c, EventArgs d) { _IsMouseOverViewer = true; };
            viewer.MouseLeave += delegate (object c, EventArgs d) { _IsMouseOverViewer = false; };

            // Uses the logical Parent and falls back to TemplatedParent when there is none; the
            // loop stops only once an MdiChild is reached.
            FrameworkElement parentElement = this;
            while ((parentElement is Systems.MdiChild) == false)
            {
                if (parentElement.Parent == null)
                {
                    parentElement = parentElement.TemplatedParent as FrameworkElement;
                }
                else
                {
                    parentElement = parentElement.Parent as FrameworkElement;
                }
            }
            if ((parentElement is Systems.MdiChild))
            {
                _MdiChild = parentElement as Systems.MdiChild;
                _MdiChild.Closing += ParentMdiChild_Closing;
            }
        }

        private void Viewer_Resize(object sender, EventArgs e)
        {
            // Keys are copied with ToList because entries are reassigned inside the loop, which a
            // live dictionary enumeration does not allow. Example: a rectangle (10,20,50,40)
            // recorded at 400x300 with the viewer now 800x600 gives factors 2 and 2, and
            // Rect.Scale makes it (20,40,100,80).
            foreach (int blurId in _DicBlurRect.Keys.ToList())
            {
                var blurRect = _DicBlurRect[blurId];

                double xx = ((double)viewer.Width) / blurRect.containerWidth;
                double yy = ((double)viewer.Height) / blurRect.containerHeight;

                blurRect.rect.Scale(xx, yy);

                blurRect.containerWidth = viewer.Width;
                blurRect.containerHeight = viewer.Height;

                // BLUR_RECT is a struct, so the edited copy has to be written back into the
                // dictionary.
                _DicBlurRect[blurId] = blurRect;
            }
        }

        private void Viewer_MouseDoubleClick(object sender, WinformForm.MouseEventArgs e)
        {
            if (null == _MdiChild)
            {
                return;
            }

            // Double clicks are passed on to the enclosing MdiChild, and nothing happens when none
            // was found.
            _MdiChild.RaiseMouseDoubleClick();
        }

        private void Viewer_MouseMove(object sender, WinformForm.MouseEventArgs e)
        {
            if (_IsDrag)
            {
                // During a drag in a drawing mode, each move reports the current rectangle as an
                // UPDATE without storing it.
                if (_MdiChild.BlurMode == Systems.MdiChild.BlurType.NORMAL ||
                    _MdiChild.BlurMode == Systems.MdiChild.BlurType.INVERSE)
                {
                    Rect blurRect = CalculateBlurRect(e.X, e.Y);
                    if (null != BlurActionRoutedEvent)
                    {
                        // The highest id is the rectangle that was added on mouse down.
                        int id = _DicBlurRect.Max(x => x.Key);
                        BlurEventArgs args = new BlurEventArgs(BlurActionRoutedEvent, (int)_Device.CurrentChannel, id, blurRect, Systems.MdiChild.BlurType.UPDATE);
                        RaiseEvent(args);
                    }
                }
            }
        }

        private void Viewer_MouseUp(object sender, WinformForm.MouseEventArgs e)
        {
            _IsDrag = false;

            if (_MdiChild.BlurMode == Systems.MdiChild.BlurType.NORMAL ||
                _MdiChild.BlurMode == Systems.MdiChild.BlurType.INVERSE)
            {
                // The final entry in enumeration order is taken as the rectangle being drawn.
                int id = _DicBlurRect.Last().Key;
                BLUR_RECT blurRect = _DicBlurRect[id];
                blurRect.rect = CalculateBlurRect(e.X, e.Y);

                // A release at the exact press point encloses no area, so the rectangle is removed
                // and reported as DELETE.
                if (_BlurStartPoint.X == e.X && _BlurStartPoint.Y == e.Y)
                {
                    _DicBlurRect.Remove(id);
                    if (null != BlurActionRoutedEvent)
                    {
                        BlurEventArgs args = new BlurEventArgs(BlurActionRoutedEvent, (int)_Device.CurrentChannel, id, blurRect.rect, Systems.MdiChild.BlurType.DELETE);
                        RaiseEvent(args);
                    }
                }
                else
                {
                    if (null != BlurActionRoutedEvent)
                    {
                        BlurEventArgs args = new BlurEventArgs(BlurActionRoutedEvent, (int)_Device.CurrentChannel, id, blurRect.rect, _MdiChild.BlurMode);
                        RaiseEvent(args);
                    }

                    // A completed rectangle ends drawing mode, so each NORMAL or INVERSE mode
                    // yields at most one rectangle.
                    _MdiChild.BlurMode = Systems.MdiChild.BlurType.NONE;
                }

            }
        }

        private void Viewer_MouseDown(object sender, WinformForm.MouseEventArgs e)
        {
            if (null == _MdiChild)
            {
                return;
            }

            // Right and Middle map directly; every other WinForms button, including none, is
            // treated as Left.
            var button = e.Button == WinformForm.MouseButtons.Right ? MouseButton.Right :
                                (e.Button == WinformForm.MouseButtons.Middle ? MouseButton.Middle :
                                    MouseButton.Left);

            // With Ctrl or Shift held, a synthetic WPF mouse down with timestamp 0 is raised on
            // the MdiChild, and IsKeyboardShiftCtrl is true only while that event runs.
            bool isKeyboard = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0 ? true : false;
            if (isKeyboard)
            {
                _MdiChild.IsKeyboardShiftCtrl = isKeyboard;
                var args = new System.Windows.Input.MouseButtonEventArgs(Mouse.PrimaryDevice, 0, button);
                args.RoutedEvent = Mouse.MouseDownEvent;
                _MdiChild.RaiseEvent(args);
                _MdiChild.IsKeyboardShiftCtrl = false;
            }

            if (_MdiChild.BlurMode == Systems.MdiChild.BlurType.NORMAL ||
                _MdiChild.BlurMode == Systems.MdiChild.BlurType.INVERSE)
            {
                _IsDrag = true;
                Point startPoint = new Point(e.X, e.Y);
                InitBlurRect(startPoint);

                // Next id is the last key plus one, or 1 when empty; keys 1 and 2 give 3.
                // FindTopOfBlurRect uses 0 for not found, which no id takes.
                int id = _DicBlurRect.Count > 0 ? (_DicBlurRect.Last().Key + 1) : 1;
                
                BLUR_RECT blurRect = new BLUR_RECT();
                // At the press the pointer equals the anchor, so the rectangle has zero size; a
                // press at (30,40) gives (30,40,0,0).
                blurRect.rect = CalculateBlurRect(e.X, e.Y);
                blurRect.containerWidth = viewer.Width;
                blurRect.containerHeight = viewer.Height;
                _DicBlurRect.Add(id, blurRect);

                if (null != BlurActionRoutedEvent)
                {
                    BlurEventArgs args = new BlurEventArgs(BlurActionRoutedEvent, (int)_Device.CurrentChannel, id, blurRect.rect, _MdiChild.BlurMode);
                    RaiseEvent(args);
                }
            }
            else
            {
                // Outside drawing modes only a single left click is forwarded, so the second press
                // of a double click is not.
                if (button == MouseButton.Left)
                {
                    if (e.Clicks == 1)
                    {
                        _MdiChild.RaisePreviewLeftMouseDown();
                    }
                }
            }
        }

        private void InitBlurRect(Point point)
        {
            // Clears the reused rectangle and location before a new anchor is recorded.
            _BlurRect = new Rect();
            _BlurLocation = new Point();
            _BlurStartPoint = point;
        }

        private Rect CalculateBlurRect(int posX, int posY)
        {
            // The pointer is clamped to 0..Width and 0..Height first; with a 640x480 viewer,
            // (-10,500) becomes (0,480).
            if (posX > viewer.Width)
            {
                posX = viewer.Width;
            }
            else if (posX < 0) posX = 0;
            if (posY > viewer.Height)
            {
                posY = viewer.Height;
            }
            else if (posY < 0) posY = 0;

            // Taking the minimum corner and absolute extents allows drags in any direction.
            // Example: anchor (100,80) and pointer (40,120) give x 40, y 80, width 60, height 40.
            int x = Math.Min(posX, (int)_BlurStartPoint.X);
            int y = Math.Min(posY, (int)_BlurStartPoint.Y);
            int width = Math.Abs(posX - (int)_BlurStartPoint.X);
            int height = Math.Abs(posY - (int)_BlurStartPoint.Y);


            _BlurLocation.X = x;
            _BlurLocation.Y = y;
            _BlurRect.Location = _BlurLocation;
            _BlurRect.Width = width;
            _BlurRect.Height = height;
            // Rect is a struct, so the caller gets a copy of _BlurRect.
            return _BlurRect;
        }

        private int FindTopOfBlurRect(Point point)
        {
            // Ids are searched from highest to lowest, so the newest rectangle that contains the
            // point wins; 0 means none does.
            foreach (var item in _DicBlurRect.OrderByDescending(c => c.Key))
            {
                BLUR_RECT blurRect = item.Value;
                if (blurRect.rect.Contains(point))
                {
                    return item.Key;
                }
            }
            return 0;
        }
        #endregion

        #region Public method & event
        /// <summary>
        /// Direct routing means only handlers attached to the raising element receive it; the owner
        /// type is registered as MdiChild.
        /// </summary>
        public static readonly RoutedEvent
            BlurActionRoutedEvent = EventManager.RegisterRoutedEvent(
                 "BlurActionEvent",
                 RoutingStrategy.Direct,
                 typeof(BlurEventHandler),
                 typeof(Systems.MdiChild));

        /// <summary>
        /// Maps the CLR event onto the routed event's handler list on this control.
        /// </summary>
        public event BlurEventHandler BlurActionEvent
        {
            add { this.AddHandler(BlurActionRoutedEvent, value); }
            remove { this.RemoveHandler(BlurActionRoutedEvent, value); }
        }

        private void ParentMdiChild_Closing(object sender, RoutedEventArgs e)
        {
            // The device view is closed and the rectangles dropped only when the layout was built
            // for a device.
            if (null != _Device)
            {
                SDKShell.CloseDeviceView(_Device, _ViewType);
                _DicBlurRect.Clear();
                _DicBlurRect = null;
            }
        }
        #endregion
    }
}
