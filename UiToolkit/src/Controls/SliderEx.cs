/*
 * Extends the WPF Slider into a time line with a play thumb (the slider's own Value), two save
 * thumbs and drawn overlays. Template parts are looked up in OnApplyTemplate. Settings made before
 * the template exists, such as tick spacing, thumb values and visibility, are applied at that
 * point. Presses away from any thumb and mouse moves become MouseMoveValue and a click event, and
 * a press can also set a new Value. Play thumb drags raise their own events and keep a tooltip
 * above the thumb. Save thumb values are clamped to Minimum..Maximum, turned into pixels through
 * PixelsPerValue and mirrored in the selection range. Overlays are placed once in pixels from
 * ScaleX fractions, and only the save thumbs follow later resizes or range changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace UiToolkit.Controls
{
    /// <summary>
    /// The slider inside PlayerSlider. Besides the play thumb (the slider's own Value) it has a
    /// start and an end thumb for the save range, reports the value under the mouse, tells drags
    /// and clicks apart from values set by code, and draws child bars, child buttons and a buffer
    /// bar over the track. Child items are placed by their ScaleX values, fractions (0 to 1) of the
    /// track; thumbs by slider values. The track keeps half a play thumb free at each end, so a
    /// fraction and the value at the same fraction of Minimum..Maximum fall on the same pixel.
    /// </summary>
    [TemplatePart(Name = ElementTrack, Type = typeof(Track))]
    [TemplatePart(Name = ElementChildCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementStartThumb, Type = typeof(Thumb))]
    [TemplatePart(Name = ElementEndThumb, Type = typeof(Thumb))]
    [TemplatePart(Name = ElementMajorTickBar, Type = typeof(TickBar))]
    [TemplatePart(Name = ElementMinorTickBar, Type = typeof(TickBar))]
    public class SliderEx : Slider
    {
        /// <summary>
        /// 事件：播放指针开始拖动（值改变之前）
        /// </summary>
        public event RoutedEventHandler PreviewValueChangedByDragStarted;
        /// <summary>
        /// 事件：播放指针拖动中（值已改变）
        /// </summary>
        public event RoutedEventHandler PlayThumbDragging;
        /// <summary>
        /// 事件：播放指针拖动完成
        /// </summary>
        public event RoutedEventHandler ValueChangedByDragCompleted;
        /// <summary>
        /// 事件：单击指针以外的地方
        /// </summary>
        public event RoutedEventHandler ValueChangedByMouseClick;
        /// <summary>
        /// 事件：鼠标移动值发生变化
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> MouseMoveValueChanged;
        /// <summary>
        /// 事件：保存区间开始指针值发生变化
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> StartThumbValueChanged;
        /// <summary>
        /// 事件：保存区间结束指针值发生变化
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> EndThumbValueChanged;
        #region 常量、字段
        /// <summary>
        /// Names the template must give its parts. A part that is missing or of another type leaves
        /// its field null, and the code using that field then skips its work.
        /// </summary>
        private const string ElementTrack = "PART_Track";
        private const string ElementChildCanvas = "PART_ChildCanvas";
        private const string ElementStartThumb = "PART_StartThumb";
        private const string ElementEndThumb = "PART_EndThumb";
        private const string ElementMajorTickBar = "PART_MajorTickBar";
        private const string ElementMinorTickBar = "PART_MinorTickBar";
        /// <summary>
        /// In day mode one pixel is about two minutes, so shorter bars are widened to stay visible.
        /// </summary>
        private const double DayModeMinBarWidth = 2;
        /// <summary>
        /// Narrowest bar outside day mode, and the narrowest buffer bar, so a bar of zero or
        /// negative length still shows as one pixel at its start.
        /// </summary>
        private const double MinBarWidth = 1;
        /// <summary>
        /// Diameter of each child button's circle, which is centred on its ScaleX position and on
        /// the canvas height.
        /// </summary>
        private const double ChildButtonSize = 8;
        /// <summary>
        /// Height of the buffer bar, which sits along the bottom edge of the child canvas.
        /// </summary>
        private const double BufferBarHeight = 3;
        #region 模板
        /// <summary>
        /// Parts from the current template; OnApplyTemplate replaces them and moves the event
        /// handlers from the old parts to the new ones.
        /// </summary>
        private Track _Track;
        private Canvas _ChildCanvas;
        private Thumb _StartThumb;
        private Thumb _EndThumb;
        private TickBar _MajorTickBar;
        private TickBar _MinorTickBar;
        #endregion
        /// <summary>
        /// The buffer rectangle now on the canvas, kept so DrawBufferBar can replace it; null when
        /// none is drawn or after the canvas it was on was cleared or replaced.
        /// </summary>
        private Rectangle _BufferBar;
        /// <summary>
        /// Created on the first play thumb drag and reused; opened at drag start, refreshed during
        /// the drag and closed when the drag completes.
        /// </summary>
        private ToolTip _DragToolTip;
        /// <summary>
        /// Tick bar values kept until the template is there to take them.
        /// </summary>
        private double _TickBarMaximum;
        /// <summary>
        /// Major and minor tick spacing for the two tick bars, stored together with _TickBarMaximum
        /// by ResetTickBarTicks.
        /// </summary>
        private double _TickFrequency;
        private double _MinorTickFrequency;
        #endregion 常量、字段
        #region 依赖属性
        #region Thumbs
        /// <summary>
        /// 播放指针是否显示
        /// </summary>
        public bool PlayThumbVisible
        {
            get { return (bool)GetValue(PlayThumbVisibleProperty); }
            set { SetValue(PlayThumbVisibleProperty, value); }
        }
        /// <summary>
        /// The play thumb is shown by default, while both save thumbs start hidden; a change to any
        /// of the three visibility properties reruns RefreshThumbsVisibility, which also updates
        /// the selection range.
        /// </summary>
        public static readonly DependencyProperty PlayThumbVisibleProperty =
            DependencyProperty.Register("PlayThumbVisible", typeof(bool), typeof(SliderEx), new PropertyMetadata(true, OnThumbVisibleChanged));
        /// <summary>
        /// 保存区间开始指针是否显示
        /// </summary>
        public bool StartThumbVisible
        {
            get { return (bool)GetValue(StartThumbVisibleProperty); }
            set { SetValue(StartThumbVisibleProperty, value); }
        }
        public static readonly DependencyProperty StartThumbVisibleProperty =
            DependencyProperty.Register("StartThumbVisible", typeof(bool), typeof(SliderEx), new PropertyMetadata(false, OnThumbVisibleChanged));
        /// <summary>
        /// 保存区间结束指针是否显示
        /// </summary>
        public bool EndThumbVisible
        {
            get { return (bool)GetValue(EndThumbVisibleProperty); }
            set { SetValue(EndThumbVisibleProperty, value); }
        }
        public static readonly DependencyProperty EndThumbVisibleProperty =
            DependencyProperty.Register("EndThumbVisible", typeof(bool), typeof(SliderEx), new PropertyMetadata(false, OnThumbVisibleChanged));
        /// <summary>
        /// 保存区间开始指针值，保持在Minimum和Maximum之间
        /// </summary>
        public double StartThumbValue
        {
            get { return (double)GetValue(StartThumbValueProperty); }
            set { SetValue(StartThumbValueProperty, value); }
        }
        /// <summary>
        /// Both save values share CoerceThumbValue and OnSaveThumbValueChanged. WPF keeps the value
        /// that was set beside the coerced one, so the re-coercion done when Minimum or Maximum
        /// change can bring back a value that an earlier, narrower range had clamped.
        /// </summary>
        public static readonly DependencyProperty StartThumbValueProperty =
            DependencyProperty.Register("StartThumbValue", typeof(double), typeof(SliderEx), new PropertyMetadata(0.0, OnSaveThumbValueChanged, CoerceThumbValue));
        /// <summary>
        /// 保存区间结束指针值，保持在Minimum和Maximum之间
        /// </summary>
        public double EndThumbValue
        {
            get { return (double)GetValue(EndThumbValueProperty); }
            set { SetValue(EndThumbValueProperty, value); }
        }
        public static readonly DependencyProperty EndThumbValueProperty =
            DependencyProperty.Register("EndThumbValue", typeof(double), typeof(SliderEx), new PropertyMetadata(0.0, OnSaveThumbValueChanged, CoerceThumbValue));
        /// <summary>
        /// 单击时播放指针移动到单击处（播放指针显示时）
        /// </summary>
        public bool IsMovePlayThumbToPointEnabled
        {
            get { return (bool)GetValue(IsMovePlayThumbToPointEnabledProperty); }
            set { SetValue(IsMovePlayThumbToPointEnabledProperty, value); }
        }
        /// <summary>
        /// Off by default; even when on, a click moves Value only while the play thumb is shown,
        /// and the click event is raised either way.
        /// </summary>
        public static readonly DependencyProperty IsMovePlayThumbToPointEnabledProperty =
            DependencyProperty.Register("IsMovePlayThumbToPointEnabled", typeof(bool), typeof(SliderEx), new PropertyMetadata(false));
        #endregion
        #region Mouse move
        /// <summary>
        /// 鼠标所在位置对应的值
        /// </summary>
        public double MouseMoveValue
        {
            get { return (double)GetValue(MouseMoveValueProperty); }
            set { SetValue(MouseMoveValueProperty, value); }
        }
        /// <summary>
        /// Written by the slider on each mouse move and each press away from a thumb; the change
        /// callback raises MouseMoveValueChanged only when the value differs from the last one, and
        /// values set from code raise it too.
        /// </summary>
        public static readonly DependencyProperty MouseMoveValueProperty =
            DependencyProperty.Register("MouseMoveValue", typeof(double), typeof(SliderEx), new PropertyMetadata(0.0, OnMouseMoveValueChanged));
        #endregion
        #region Tooltip
        /// <summary>
        /// 鼠标移动提示文本
        /// </summary>
        public string MouseMoveTooltipText
        {
            get { return (string)GetValue(MouseMoveTooltipTextProperty); }
            set { SetValue(MouseMoveTooltipTextProperty, value); }
        }
        public static readonly DependencyProperty MouseMoveTooltipTextProperty =
            DependencyProperty.Register("MouseMoveTooltipText", typeof(string), typeof(SliderEx), new PropertyMetadata(null));
        /// <summary>
        /// 播放指针提示文本
        /// </summary>
        public string PlayThumbTooltipText
        {
            get { return (string)GetValue(PlayThumbTooltipTextProperty); }
            set { SetValue(PlayThumbTooltipTextProperty, value); }
        }
        /// <summary>
        /// Read when a play thumb drag starts and on each RefreshPlayThumbTooltip; changing it
        /// alone does not update a tooltip that is already open.
        /// </summary>
        public static readonly DependencyProperty PlayThumbTooltipTextProperty =
            DependencyProperty.Register("PlayThumbTooltipText", typeof(string), typeof(SliderEx), new PropertyMetadata(null));
        /// <summary>
        /// 保存区间开始指针提示文本
        /// </summary>
        public string StartThumbTooltipText
        {
            get { return (string)GetValue(StartThumbTooltipTextProperty); }
            set { SetValue(StartThumbTooltipTextProperty, value); }
        }
        public static readonly DependencyProperty StartThumbTooltipTextProperty =
            DependencyProperty.Register("StartThumbTooltipText", typeof(string), typeof(SliderEx), new PropertyMetadata(null));
        /// <summary>
        /// 保存区间结束指针提示文本
        /// </summary>
        public string EndThumbTooltipText
        {
            get { return (string)GetValue(EndThumbTooltipTextProperty); }
            set { SetValue(EndThumbTooltipTextProperty, value); }
        }
        public static readonly DependencyProperty EndThumbTooltipTextProperty =
            DependencyProperty.Register("EndThumbTooltipText", typeof(string), typeof(SliderEx), new PropertyMetadata(null));
        #endregion
        #endregion 依赖属性
        #region constructor & public methods
        /// <summary>
        /// Makes the control look up its default style by the SliderEx type instead of the Slider
        /// one.
        /// </summary>
        static SliderEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderEx), new FrameworkPropertyMetadata(typeof(SliderEx)));
        }
        /// <summary>
        /// 获取Template的VisualTree上的组件引用
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Handlers are taken off the old parts first, so a replaced template leaves no
            // handlers on parts it no longer shows.
            if (_Track != null)
            {
                _Track.SizeChanged -= Track_SizeChanged;
            }
            if (_StartThumb != null)
            {
                _StartThumb.DragDelta -= SaveThumb_DragDelta;
            }
            if (_EndThumb != null)
            {
                _EndThumb.DragDelta -= SaveThumb_DragDelta;
            }
            base.OnApplyTemplate();
            _Track = GetTemplateChild(ElementTrack) as Track;
            if (_Track != null)
            {
                _Track.SizeChanged += Track_SizeChanged;
            }
            _ChildCanvas = GetTemplateChild(ElementChildCanvas) as Canvas;
            _StartThumb = GetTemplateChild(ElementStartThumb) as Thumb;
            if (_StartThumb != null)
            {
                _StartThumb.DragDelta += SaveThumb_DragDelta;
            }
            _EndThumb = GetTemplateChild(ElementEndThumb) as Thumb;
            if (_EndThumb != null)
            {
                _EndThumb.DragDelta += SaveThumb_DragDelta;
            }
            _MajorTickBar = GetTemplateChild(ElementMajorTickBar) as TickBar;
            _MinorTickBar = GetTemplateChild(ElementMinorTickBar) as TickBar;
            // The new canvas does not hold the old buffer rectangle, so the reference is dropped
            // instead of being removed later.
            _BufferBar = null;

            // Pushes tick settings, visibility and save thumb values set earlier, or under the
            // previous template, into the new parts.
            ApplyTickBarTicks();
            RefreshThumbsVisibility();
            // Before layout the widths are still zero, so this first placement is rough;
            // Track_SizeChanged places the save thumbs again once the track has a size.
            RefreshSaveThumbsPosition();
        }
        /// <summary>
        /// 重设刻度线：主刻度间隔tickFrequency，次刻度间隔minorTickFrequency，范围0至maximum
        /// </summary>
        public void ResetTickBarTicks(double maximum, double tickFrequency, double minorTickFrequency)
        {
            // Stored as well as applied, so a call made before the template exists takes effect in
            // OnApplyTemplate. A maximum of zero or less hides both tick bars.
            _TickBarMaximum = maximum;
            _TickFrequency = tickFrequency;
            _MinorTickFrequency = minorTickFrequency;
            ApplyTickBarTicks();
        }
        /// <summary>
        /// 拖动中刷新播放指针提示文本及位置
        /// </summary>
        public void RefreshPlayThumbTooltip()
        {
            // Does nothing unless a play thumb drag has the tooltip open, so it can be called at
            // any time, for example after PlayThumbTooltipText changes during a drag.
            if (_DragToolTip == null || !_DragToolTip.IsOpen)
            {
                return;
            }
            _DragToolTip.Content = PlayThumbTooltipText;
            // A popup stays where it opened; moving its offset and back places it at the thumb
            // again.
            _DragToolTip.HorizontalOffset += 1;
            _DragToolTip.HorizontalOffset -= 1;
        }
        /// <summary>
        /// 清除所有子条、子按钮及缓存条
        /// </summary>
        public void ClearSliderChildren()
        {
            // Dropped first, so a later RemoveBufferBar does not look for a rectangle that Clear
            // has already taken away.
            _BufferBar = null;
            if (_ChildCanvas != null)
            {
                _ChildCanvas.Children.Clear();
            }
        }
        /// <summary>
        /// 绘制子条，StartScaleX/EndScaleX为-1时不绘制
        /// </summary>
        public void DrawChildBar(ChildBar bar, TimeScale mode)
        {
            // Any negative ScaleX skips the bar, not only -1; without the template nothing is
            // drawn.
            if (bar == null || _ChildCanvas == null || bar.StartScaleX < 0 || bar.EndScaleX < 0)
            {
                return;
            }
            // Bars span the canvas height as it is now, so a canvas not yet laid out gives
            // zero-height bars. Example in day mode: on a 1000-pixel track with a 10-pixel play
            // thumb, a bar from 0.5 to 0.5001 runs from x 500 to 500.099, and its 0.099 width is
            // raised to 2.
            var rect = CreateBarRectangle(bar, mode == TimeScale.Day ? DayModeMinBarWidth : MinBarWidth, _ChildCanvas.ActualHeight);
            rect.Stroke = bar.BorderBrush;
            rect.StrokeThickness = bar.IsHighlighted ? 2 : 1;
            // Items are added in call order, so later bars and buttons are drawn over earlier
            // ones.
            _ChildCanvas.Children.Add(rect);
        }
        /// <summary>
        /// 绘制子按钮，ScaleX为-1时不绘制
        /// </summary>
        public void DrawChildButton(ChildButton button)
        {
            if (button == null || _ChildCanvas == null || button.ScaleX < 0)
            {
                return;
            }
            var ellipse = new Ellipse();
            ellipse.Width = ChildButtonSize;
            ellipse.Height = ChildButtonSize;
            ellipse.Fill = button.Background;
            ellipse.Stroke = button.BorderBrush;
            // Drawn items do not take the mouse, so a press on one reaches the slider as a click
            // on the time line and never counts as a thumb.
            ellipse.IsHitTestVisible = false;
            // Centred on the pixel ScaleToX gives, the same pixel a bar edge or save thumb centre
            // at that fraction uses.
            Canvas.SetLeft(ellipse, ScaleToX(button.ScaleX) - ChildButtonSize / 2);
            Canvas.SetTop(ellipse, (_ChildCanvas.ActualHeight - ChildButtonSize) / 2);
            _ChildCanvas.Children.Add(ellipse);
        }
        /// <summary>
        /// 绘制缓存条，在轨道底部
        /// </summary>
        public void DrawBufferBar(ChildBar bufferBar)
        {
            // The old buffer bar is removed even when the new one is rejected below, so this
            // method never leaves two buffer bars on the canvas.
            RemoveBufferBar();
            if (bufferBar == null || _ChildCanvas == null || bufferBar.StartScaleX < 0 || bufferBar.EndScaleX < 0)
            {
                return;
            }
            _BufferBar = CreateBarRectangle(bufferBar, MinBarWidth, BufferBarHeight);
            // Clamped so a canvas shorter than the bar, or not yet laid out, keeps the bar at its
            // top edge.
            Canvas.SetTop(_BufferBar, Math.Max(0, _ChildCanvas.ActualHeight - BufferBarHeight));
            _ChildCanvas.Children.Add(_BufferBar);
        }
        /// <summary>
        /// 移除缓存条
        /// </summary>
        public void RemoveBufferBar()
        {
            if (_BufferBar != null && _ChildCanvas != null)
            {
                _ChildCanvas.Children.Remove(_BufferBar);
            }
            _BufferBar = null;
        }
        #endregion constructor & public methods
        #region private methods
        /// <summary>
        /// Width is the pixel distance between the two ScaleX positions but never below minWidth,
        /// so a bar whose end lies before its start is drawn minWidth wide from its start. Height
        /// is clamped because WPF rejects a negative Height.
        /// </summary>
        private Rectangle CreateBarRectangle(ChildBar bar, double minWidth, double height)
        {
            var startX = ScaleToX(bar.StartScaleX);
            var rect = new Rectangle();
            rect.Width = Math.Max(minWidth, ScaleToX(bar.EndScaleX) - startX);
            rect.Height = Math.Max(0, height);
            rect.Fill = bar.Background;
            rect.IsHitTestVisible = false;
            Canvas.SetLeft(rect, startX);
            return rect;
        }
        /// <summary>
        /// Zero until the template supplies a track with a thumb; a hidden play thumb still counts
        /// with its full width.
        /// </summary>
        private double PlayThumbWidth
        {
            get { return _Track == null || _Track.Thumb == null ? 0 : _Track.Thumb.ActualWidth; }
        }
        /// <summary>
        /// Horizontal position in the track of a fraction of its length.
        /// </summary>
        private double ScaleToX(double scale)
        {
            // Without a track every item is placed at 0.
            if (_Track == null)
            {
                return 0;
            }
            var thumbWidth = PlayThumbWidth;
            // Half a thumb is left at each end, so fractions 0 and 1 land on the thumb centre at
            // Minimum and Maximum. Example: a 1000-pixel track and 10-pixel thumb give 5 for 0,
            // 252.5 for 0.25 and 995 for 1.
            return thumbWidth / 2 + scale * Math.Max(0, _Track.ActualWidth - thumbWidth);
        }
        /// <summary>
        /// Pixels of track per unit of value.
        /// </summary>
        private double PixelsPerValue
        {
            get
            {
                var range = Maximum - Minimum;
                // Zero for no track or an empty range; SaveThumb_DragDelta then ignores drags, and
                // the save thumbs sit half a play thumb in from the left.
                if (_Track == null || range <= 0)
                {
                    return 0;
                }
                // Example: a 1000-pixel track, a 10-pixel thumb and a range of 0 to 100 give 990 /
                // 100 = 9.9 pixels per value.
                return Math.Max(0, _Track.ActualWidth - PlayThumbWidth) / range;
            }
        }
        /// <summary>
        /// Callers check _Track first. The track can give values beyond the range for points past
        /// its ends, hence the clamp.
        /// </summary>
        private double ValueFromMouse(MouseEventArgs e)
        {
            var value = _Track.ValueFromPoint(e.GetPosition(_Track));
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }
        /// <summary>
        /// The tick nearest to the value (Ticks first, else multiples of TickFrequency), as the
        /// slider itself snaps; the value unchanged when snapping is off.
        /// </summary>
        private double SnapToTick(double value)
        {
            // Both callers pass a value already clamped to Minimum..Maximum, so returning it
            // unchanged keeps it in range.
            if (!IsSnapToTickEnabled)
            {
                return value;
            }
            var snapped = value;
            // Example: Ticks 0, 10, 30 and value 22 give 30 (distance 8 against 12); on a tie the
            // tick met first in Ticks wins.
            if (Ticks != null && Ticks.Count > 0)
            {
                var distance = double.MaxValue;
                foreach (var tick in Ticks)
                {
                    if (Math.Abs(tick - value) < distance)
                    {
                        distance = Math.Abs(tick - value);
                        snapped = tick;
                    }
                }
            }
            else if (TickFrequency > 0)
            {
                // Example: Minimum 2, TickFrequency 5 and value 9 give 2 + Round(1.4) × 5 = 7.
                // Math.Round takes halves to the even multiple, so value 4.5 gives 2. With neither
                // Ticks nor a positive frequency the value stays as it is.
                snapped = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
            }
            return Math.Max(Minimum, Math.Min(Maximum, snapped));
        }
        /// <summary>
        /// True when the source or any parent up to this slider is a Thumb: the play thumb, either
        /// save thumb or any other thumb inside the template. Sources that are not visuals are
        /// walked by their logical parents. The slider itself gives false.
        /// </summary>
        private bool IsInThumb(object source)
        {
            var element = source as DependencyObject;
            while (element != null && element != this)
            {
                if (element is Thumb)
                {
                    return true;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return false;
        }
        private bool IsPlayThumb(object source)
        {
            // Drag events come from the thumb itself, so a reference comparison separates play
            // thumb drags from save thumb drags.
            return _Track != null && _Track.Thumb != null && source == _Track.Thumb;
        }
        private void ApplyTickBarTicks()
        {
            foreach (var tickBar in new[] { _MajorTickBar, _MinorTickBar })
            {
                if (tickBar == null)
                {
                    continue;
                }
                // The slider's Ticks are its snap points; the bars draw every TickFrequency, once
                // a scale has been given.
                tickBar.Visibility = _TickBarMaximum > 0 ? Visibility.Visible : Visibility.Hidden;
                tickBar.Ticks = null;
                tickBar.Minimum = 0;
                // The bars use their own 0-to-maximum scale, set apart from the slider's Minimum
                // and Maximum.
                tickBar.Maximum = _TickBarMaximum;
                tickBar.TickFrequency = tickBar == _MajorTickBar ? _TickFrequency : _MinorTickFrequency;
            }
        }
        private void RefreshThumbsVisibility()
        {
            // Hidden rather than collapsed: the track keeps the play thumb's width in its layout.
            if (_Track != null && _Track.Thumb != null)
            {
                _Track.Thumb.Visibility = PlayThumbVisible ? Visibility.Visible : Visibility.Hidden;
            }
            if (_StartThumb != null)
            {
                _StartThumb.Visibility = StartThumbVisible ? Visibility.Visible : Visibility.Hidden;
            }
            if (_EndThumb != null)
            {
                _EndThumb.Visibility = EndThumbVisible ? Visibility.Visible : Visibility.Hidden;
            }
            // The selection range depends on whether both save thumbs are shown, so it is
            // refreshed with their visibility.
            RefreshSelectionRange();
        }
        private void RefreshSaveThumbsPosition()
        {
            var pixelsPerValue = PixelsPerValue;
            var thumbWidth = PlayThumbWidth;
            if (_StartThumb != null)
            {
                // Left edge is the value's pixel minus half the save thumb, so its centre lands
                // where ScaleToX puts the same fraction. Example: range 0..100, 1000-pixel track,
                // 10-pixel play thumb, 8-pixel start thumb, value 25: 5 + 25 × 9.9 − 4 = 248.5,
                // centre 252.5.
                Canvas.SetLeft(_StartThumb, thumbWidth / 2 + (StartThumbValue - Minimum) * pixelsPerValue - _StartThumb.ActualWidth / 2);
            }
            if (_EndThumb != null)
            {
                Canvas.SetLeft(_EndThumb, thumbWidth / 2 + (EndThumbValue - Minimum) * pixelsPerValue - _EndThumb.ActualWidth / 2);
            }
            RefreshSelectionRange();
        }
        /// <summary>
        /// The selection range shows the save range while both of its thumbs are shown.
        /// </summary>
        private void RefreshSelectionRange()
        {
            // SelectionStart drops to Minimum first because Slider keeps SelectionEnd at or above
            // SelectionStart; against an old, larger start the new end would be raised. Max and
            // Min keep the range the right way round when the end thumb sits before the start
            // thumb.
            SelectionStart = Minimum;
            if (StartThumbVisible && EndThumbVisible)
            {
                SelectionEnd = Math.Max(StartThumbValue, EndThumbValue);
                SelectionStart = Math.Min(StartThumbValue, EndThumbValue);
            }
            else
            {
                // With either save thumb hidden the range is empty at Minimum.
                SelectionEnd = Minimum;
            }
        }
        #endregion private methods
        #region Handlers
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Save thumb drag starts and completions also arrive here, since only their DragDelta
            // is handled; this check keeps them from raising play thumb events or opening the
            // tooltip.
            var isPlayThumb = IsPlayThumb(e.OriginalSource);
            if (isPlayThumb && PreviewValueChangedByDragStarted != null)
            {
                // Raised before the base handling, so handlers run before the drag changes Value.
                PreviewValueChangedByDragStarted(this, new RoutedEventArgs());
            }
            base.OnThumbDragStarted(e);
            if (isPlayThumb)
            {
                if (_DragToolTip == null)
                {
                    _DragToolTip = new ToolTip();
                    // Top placement puts the tooltip above the play thumb it targets.
                    _DragToolTip.Placement = PlacementMode.Top;
                }
                _DragToolTip.PlacementTarget = _Track.Thumb;
                _DragToolTip.Content = PlayThumbTooltipText;
                _DragToolTip.IsOpen = true;
            }
        }
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // The base moves Value first, so PlayThumbDragging handlers see the new value and can
            // update PlayThumbTooltipText before the tooltip reads it.
            base.OnThumbDragDelta(e);
            if (IsPlayThumb(e.OriginalSource))
            {
                if (PlayThumbDragging != null)
                {
                    PlayThumbDragging(this, new RoutedEventArgs());
                }
                RefreshPlayThumbTooltip();
            }
        }
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            if (IsPlayThumb(e.OriginalSource))
            {
                // The tooltip is closed before ValueChangedByDragCompleted is raised.
                if (_DragToolTip != null)
                {
                    _DragToolTip.IsOpen = false;
                }
                if (ValueChangedByDragCompleted != null)
                {
                    ValueChangedByDragCompleted(this, new RoutedEventArgs());
                }
            }
        }
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Thumbs are dragged; a press anywhere else is a click on the time line.
            if (_Track == null || IsInThumb(e.OriginalSource))
            {
                return;
            }
            // MouseMoveValue is set before the click event, so its handlers can read the clicked
            // value from it; the press itself is not marked handled.
            var value = ValueFromMouse(e);
            MouseMoveValue = value;
            if (IsMovePlayThumbToPointEnabled && PlayThumbVisible)
            {
                // Snapped the way a drag would be when IsSnapToTickEnabled is on.
                Value = SnapToTick(value);
            }
            Focus();
            if (ValueChangedByMouseClick != null)
            {
                ValueChangedByMouseClick(this, new RoutedEventArgs());
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_Track != null)
            {
                // Also runs during drags, so MouseMoveValue follows the mouse while a thumb is
                // dragged.
                MouseMoveValue = ValueFromMouse(e);
            }
        }
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            // A new range can push the save values out and changes PixelsPerValue, so both are
            // re-coerced and the thumbs placed again.
            CoerceValue(StartThumbValueProperty);
            CoerceValue(EndThumbValueProperty);
            RefreshSaveThumbsPosition();
        }
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            // Same steps as for a new Minimum.
            CoerceValue(StartThumbValueProperty);
            CoerceValue(EndThumbValueProperty);
            RefreshSaveThumbsPosition();
        }
        private void Track_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A new track width changes PixelsPerValue, so the save thumbs are placed again; drawn
            // bars and buttons keep their pixels.
            RefreshSaveThumbsPosition();
        }
        private void SaveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Handled here, so the slider does not take the save thumbs' drags for its own.
            e.Handled = true;
            var pixelsPerValue = PixelsPerValue;
            if (pixelsPerValue <= 0)
            {
                return;
            }
            // Any sender other than the start thumb is taken as the end thumb.
            var valueProperty = sender == _StartThumb ? StartThumbValueProperty : EndThumbValueProperty;
            // Example: at 9.9 pixels per value, a change of 19.8 pixels adds 2. The result is
            // clamped, then snapped, and setting it runs the coercion and OnSaveThumbValueChanged.
            var value = (double)GetValue(valueProperty) + e.HorizontalChange / pixelsPerValue;
            SetValue(valueProperty, SnapToTick(Math.Max(Minimum, Math.Min(Maximum, value))));
        }
        private static object CoerceThumbValue(DependencyObject d, object baseValue)
        {
            var ui = (SliderEx)d;
            // Maximum is not below Minimum in a Slider, so the clamp always has a range to work
            // in.
            return Math.Max(ui.Minimum, Math.Min(ui.Maximum, (double)baseValue));
        }
        private static void OnThumbVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SliderEx)d).RefreshThumbsVisibility();
        }
        private static void OnSaveThumbValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (SliderEx)d;
            ui.RefreshSaveThumbsPosition();
            // The event matches the property that changed and carries the coerced old and new
            // values; values set from code raise it just as drags do.
            var handler = e.Property == StartThumbValueProperty ? ui.StartThumbValueChanged : ui.EndThumbValueChanged;
            if (handler != null)
            {
                handler(ui, new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
            }
        }
        private static void OnMouseMoveValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (SliderEx)d;
            if (ui.MouseMoveValueChanged != null)
            {
                // Raised only for real changes, since WPF calls this callback only when the value
                // differs.
                ui.MouseMoveValueChanged(ui, new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
            }
        }
        #endregion Handlers
    }
}
