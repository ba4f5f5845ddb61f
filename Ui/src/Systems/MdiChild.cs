using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ui.Controls;

namespace Ui.Systems
{
    /// <summary>
    /// A window inside MdiContainer: a title bar (number and three titles, blur, snapshot, record
    /// and close buttons) over its content. A click highlights it through its container.
    /// </summary>
    [TemplatePart(Name = PartBlurButton, Type = typeof(Button))]
    [TemplatePart(Name = PartSnapButton, Type = typeof(Button))]
    [TemplatePart(Name = PartRecordButton, Type = typeof(Button))]
    [TemplatePart(Name = PartCloseButton, Type = typeof(Button))]
    public class MdiChild : ContentControl
    {
        /// <summary>
        /// Blur state of a player window, and the action code handed to the SDK with a blur
        /// rectangle (the SDK's clear-all code 5 follows DELETE).
        /// </summary>
        public enum BlurType
        {
            NONE = 0,
            NORMAL = 1,
            /// <summary>
            /// The blur menu's name for the NORMAL mode: the same value.
            /// </summary>
            RECTANGLE = NORMAL,
            INVERSE = 2,
            UPDATE = 3,
            DELETE = 4
        }

        #region Member Variables

        private const string PartBlurButton = "PART_BlurButton";
        private const string PartSnapButton = "PART_SnapButton";
        private const string PartRecordButton = "PART_RecordButton";
        private const string PartCloseButton = "PART_CloseButton";

        private Button _BlurButton;
        private Button _SnapButton;
        private Button _RecordButton;
        private Button _CloseButton;
        private int _Index = -1;
        private bool _Highlightable;
        private bool _IsKeyboardShiftCtrl;
        private bool _IsClosedByClickButton;
        private BlurType _BlurMode = BlurType.NONE;
        private int _BlurLevel = 1;
        private bool _IsBlurInverse;

        #endregion Member Variables

        #region Dependency Properties

        public static readonly DependencyProperty MainTitleProperty = DependencyProperty.Register("MainTitle", typeof(string), typeof(MdiChild), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty SecondTitleProperty = DependencyProperty.Register("SecondTitle", typeof(string), typeof(MdiChild), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ThirdTitleProperty = DependencyProperty.Register("ThirdTitle", typeof(string), typeof(MdiChild), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(string), typeof(MdiChild), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ShowNumberTitleProperty = DependencyProperty.Register("ShowNumberTitle", typeof(bool), typeof(MdiChild), new PropertyMetadata(true));
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(Brush), typeof(MdiChild), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty HighlightedProperty = DependencyProperty.Register("Highlighted", typeof(bool), typeof(MdiChild), new PropertyMetadata(false, new PropertyChangedCallback(MdiChild.HighlightedChanged)));
        public static readonly DependencyProperty IsRecordingProperty = DependencyProperty.Register("IsRecording", typeof(bool), typeof(MdiChild), new PropertyMetadata(false));
        public static readonly DependencyProperty CloseButtonEnabledProperty = DependencyProperty.Register("CloseButtonEnabled", typeof(bool), typeof(MdiChild), new PropertyMetadata(true));
        public static readonly DependencyProperty BlurButtonVisibilityProperty = DependencyProperty.Register("BlurButtonVisibility", typeof(Visibility), typeof(MdiChild), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty SnapButtonVisibilityProperty = DependencyProperty.Register("SnapButtonVisibility", typeof(Visibility), typeof(MdiChild), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty RecordButtonVisibilityProperty = DependencyProperty.Register("RecordButtonVisibility", typeof(Visibility), typeof(MdiChild), new PropertyMetadata(Visibility.Collapsed));

        #endregion Dependency Properties

        #region Routed Events

        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent("Closing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent SnapedEvent = EventManager.RegisterRoutedEvent("Snaped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent RecordedEvent = EventManager.RegisterRoutedEvent("Recorded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent BlurButtonClickedEvent = EventManager.RegisterRoutedEvent("BlurButtonClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent PreviewGotHighlightedEvent = EventManager.RegisterRoutedEvent("PreviewGotHighlighted", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MdiChild));
        public static readonly RoutedEvent GotHighlightedEvent = EventManager.RegisterRoutedEvent("GotHighlighted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdiChild));

        /// <summary>
        /// Raised before the window leaves its container; the args are ClosingEventArgs, and a
        /// handler that sets Cancel keeps the window open.
        /// </summary>
        public event RoutedEventHandler Closing
        {
            add { AddHandler(ClosingEvent, value); }
            remove { RemoveHandler(ClosingEvent, value); }
        }

        /// <summary>
        /// Raised after the window has left its container.
        /// </summary>
        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        public event RoutedEventHandler Snaped
        {
            add { AddHandler(SnapedEvent, value); }
            remove { RemoveHandler(SnapedEvent, value); }
        }

        public event RoutedEventHandler Recorded
        {
            add { AddHandler(RecordedEvent, value); }
            remove { RemoveHandler(RecordedEvent, value); }
        }

        public event RoutedEventHandler BlurButtonClicked
        {
            add { AddHandler(BlurButtonClickedEvent, value); }
            remove { RemoveHandler(BlurButtonClickedEvent, value); }
        }

        /// <summary>
        /// Raised before a click highlights the window; a handler that marks it handled keeps
        /// the highlight where it is.
        /// </summary>
        public event RoutedEventHandler PreviewGotHighlighted
        {
            add { AddHandler(PreviewGotHighlightedEvent, value); }
            remove { RemoveHandler(PreviewGotHighlightedEvent, value); }
        }

        /// <summary>
        /// Raised when Highlighted turns true.
        /// </summary>
        public event RoutedEventHandler GotHighlighted
        {
            add { AddHandler(GotHighlightedEvent, value); }
            remove { RemoveHandler(GotHighlightedEvent, value); }
        }

        #endregion Routed Events

        static MdiChild()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MdiChild), new FrameworkPropertyMetadata(typeof(MdiChild)));
        }

        #region Properties

        public string MainTitle
        {
            get { return (string)GetValue(MainTitleProperty); }
            set { SetValue(MainTitleProperty, value); }
        }

        public string SecondTitle
        {
            get { return (string)GetValue(SecondTitleProperty); }
            set { SetValue(SecondTitleProperty, value); }
        }

        public string ThirdTitle
        {
            get { return (string)GetValue(ThirdTitleProperty); }
            set { SetValue(ThirdTitleProperty, value); }
        }

        /// <summary>
        /// The number shown before the titles; MdiContainer numbers its children from 1.
        /// </summary>
        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public bool ShowNumberTitle
        {
            get { return (bool)GetValue(ShowNumberTitleProperty); }
            set { SetValue(ShowNumberTitleProperty, value); }
        }

        public Brush TitleForeground
        {
            get { return (Brush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public bool Highlighted
        {
            get { return (bool)GetValue(HighlightedProperty); }
            set { SetValue(HighlightedProperty, value); }
        }

        public bool IsRecording
        {
            get { return (bool)GetValue(IsRecordingProperty); }
            set { SetValue(IsRecordingProperty, value); }
        }

        /// <summary>
        /// Enables the close button only; Close and OnCloseButtonClick still close the window.
        /// </summary>
        public bool CloseButtonEnabled
        {
            get { return (bool)GetValue(CloseButtonEnabledProperty); }
            set { SetValue(CloseButtonEnabledProperty, value); }
        }

        public Visibility BlurButtonVisibility
        {
            get { return (Visibility)GetValue(BlurButtonVisibilityProperty); }
            set { SetValue(BlurButtonVisibilityProperty, value); }
        }

        public Visibility SnapButtonVisibility
        {
            get { return (Visibility)GetValue(SnapButtonVisibilityProperty); }
            set { SetValue(SnapButtonVisibilityProperty, value); }
        }

        public Visibility RecordButtonVisibility
        {
            get { return (Visibility)GetValue(RecordButtonVisibilityProperty); }
            set { SetValue(RecordButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// The template's blur button, or null before the template is applied.
        /// </summary>
        public Button BlurButton
        {
            get { return _BlurButton; }
        }

        /// <summary>
        /// The position in the container's children, kept by MdiContainer; -1 outside a container.
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        /// <summary>
        /// Only a highlightable window is highlighted by a click or when it loads.
        /// </summary>
        public bool Highlightable
        {
            get { return _Highlightable; }
            set { _Highlightable = value; }
        }

        /// <summary>
        /// Set by a caller around a mouse-down it raises, to say Ctrl or Shift was held: the
        /// other highlighted windows are then kept.
        /// </summary>
        public bool IsKeyboardShiftCtrl
        {
            get { return _IsKeyboardShiftCtrl; }
            set { _IsKeyboardShiftCtrl = value; }
        }

        /// <summary>
        /// True once the window was closed through OnCloseButtonClick.
        /// </summary>
        public bool IsClosedByClickButton
        {
            get { return _IsClosedByClickButton; }
        }

        /// <summary>
        /// Whether the mouse is over the hosted video window, which WPF mouse tests don't see.
        /// </summary>
        public bool IsMouseOverOcx
        {
            get
            {
                PlayerLayout playerLayout = Content as PlayerLayout;
                return playerLayout != null && playerLayout.IsMouseOverViewer;
            }
        }

        public bool IsMouseOverSystemButton
        {
            get
            {
                return IsMouseOverButton(_BlurButton) || IsMouseOverButton(_SnapButton) ||
                       IsMouseOverButton(_RecordButton) || IsMouseOverButton(_CloseButton);
            }
        }

        /// <summary>
        /// Setting it also gives a player content its drawing cursor.
        /// </summary>
        public BlurType BlurMode
        {
            get { return _BlurMode; }
            set
            {
                _BlurMode = value;
                PlayerLayout playerLayout = Content as PlayerLayout;
                if (playerLayout != null)
                {
                    playerLayout.SetBlurMode(value);
                }
            }
        }

        public int BlurLevel
        {
            get { return _BlurLevel; }
            set { _BlurLevel = value; }
        }

        public bool IsBlurInverse
        {
            get { return _IsBlurInverse; }
            set { _IsBlurInverse = value; }
        }

        #endregion Properties

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_BlurButton != null)
                _BlurButton.Click -= BlurButton_Click;
            if (_SnapButton != null)
                _SnapButton.Click -= SnapButton_Click;
            if (_RecordButton != null)
                _RecordButton.Click -= RecordButton_Click;
            if (_CloseButton != null)
                _CloseButton.Click -= CloseButton_Click;

            _BlurButton = GetTemplateChild(PartBlurButton) as Button;
            _SnapButton = GetTemplateChild(PartSnapButton) as Button;
            _RecordButton = GetTemplateChild(PartRecordButton) as Button;
            _CloseButton = GetTemplateChild(PartCloseButton) as Button;

            if (_BlurButton != null)
                _BlurButton.Click += BlurButton_Click;
            if (_SnapButton != null)
                _SnapButton.Click += SnapButton_Click;
            if (_RecordButton != null)
                _RecordButton.Click += RecordButton_Click;
            if (_CloseButton != null)
                _CloseButton.Click += CloseButton_Click;
        }

        /// <summary>
        /// Closes the window as its close button does, whether or not the button is enabled.
        /// </summary>
        public void OnCloseButtonClick()
        {
            _IsClosedByClickButton = true;
            Close();
        }

        /// <summary>
        /// Raises Closing; unless a handler cancels, takes the window out of its container and
        /// raises Closed.
        /// </summary>
        public void Close()
        {
            ClosingEventArgs closingArgs = new ClosingEventArgs(ClosingEvent);
            RaiseEvent(closingArgs);
            if (closingArgs.Cancel)
            {
                _IsClosedByClickButton = false;
                return;
            }

            MdiContainer container = GetContainer();
            if (container != null)
            {
                container.Children.Remove(this);
            }
            RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
        }

        /// <summary>
        /// Hands a double-click on the hosted video window to the container, which gets no WPF
        /// mouse input from it.
        /// </summary>
        public void RaiseMouseDoubleClick()
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left);
            args.RoutedEvent = Control.MouseDoubleClickEvent;
            MdiContainer container = GetContainer();
            if (container != null)
            {
                container.RaiseEvent(args);
            }
            else
            {
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Plays a left press on the hosted video window through WPF: the preview event (which
        /// lets the container start a drag) and then, unless handled, the press itself.
        /// </summary>
        public void RaisePreviewLeftMouseDown()
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left);
            args.RoutedEvent = Mouse.PreviewMouseDownEvent;
            RaiseEvent(args);
            if (args.Handled)
                return;

            args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left);
            args.RoutedEvent = Mouse.MouseDownEvent;
            RaiseEvent(args);
        }

        #endregion Public Methods

        #region Event Callbacks

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // A press on a title-bar button is left to that button.
            if (IsMouseOverSystemButton)
                return;
            HighlightByClick();
        }

        private static void HighlightedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MdiChild child = sender as MdiChild;
            if ((bool)e.NewValue)
            {
                child.RaiseEvent(new RoutedEventArgs(GotHighlightedEvent, child));
            }
        }

        private void BlurButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(BlurButtonClickedEvent, this));
        }

        private void SnapButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(SnapedEvent, this));
        }

        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(RecordedEvent, this));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnCloseButtonClick();
        }

        #endregion Event Callbacks

        #region Private Methods

        /// <summary>
        /// Highlights the window through its container, keeping the other highlighted windows
        /// while Ctrl or Shift is held, unless a PreviewGotHighlighted handler refuses.
        /// </summary>
        private void HighlightByClick()
        {
            if (!_Highlightable)
                return;

            RoutedEventArgs previewArgs = new RoutedEventArgs(PreviewGotHighlightedEvent, this);
            RaiseEvent(previewArgs);
            if (previewArgs.Handled)
                return;

            bool keepOtherHighlighted = _IsKeyboardShiftCtrl ||
                (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None;
            MdiContainer container = GetContainer();
            if (container != null)
            {
                container.HighlightedChild(this, keepOtherHighlighted);
            }
            else
            {
                Highlighted = true;
            }
        }

        /// <summary>
        /// The MdiContainer holding this window (through its canvas), or null.
        /// </summary>
        private MdiContainer GetContainer()
        {
            DependencyObject element = this;
            while (element != null && !(element is MdiContainer))
            {
                DependencyObject parent = LogicalTreeHelper.GetParent(element);
                if (parent == null && element is Visual)
                {
                    parent = VisualTreeHelper.GetParent(element);
                }
                element = parent;
            }
            return element as MdiContainer;
        }

        private static bool IsMouseOverButton(Button button)
        {
            return button != null && button.IsMouseOver;
        }

        #endregion Private Methods
    }
}
