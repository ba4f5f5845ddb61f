/*
 * Renders a time-axis slider that maps a one-day, one-hour or ten-minute window onto the slider's
 * numeric range, and keeps several DateTime properties in step with its thumbs. Each mode stores
 * its own window start and end. A change of the start redraws ticks, labels, thumbs and overlay
 * bars. NowTime, SaveStartTime and SaveEndTime are turned into slider values when they are set,
 * and the value-changed handlers turn user moves back into times. Those handlers are detached
 * while values are written from code, so the two directions do not feed each other. Most work
 * returns early until OnApplyTemplate has found the slider part, and the first window is built at
 * its end.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Specialized;

namespace UiToolkit.Controls
{
    /// <summary>
    /// PlayerSlider 启动后期望显示的时间格式为：HH:mm:ss
    /// InTime/OutTime/BufferStartTime/BufferEndTime，不在控件内计算的时间，外部传入
    /// StartTime/EndTime/NowTime/SaveStartTime/SaveEndTime/MouseMoveTime，允许控件内计算的时间，如鼠标拖动、保存区间等操作
    /// Mode为day时：StartTime=2018-01-01 00:00:00, EndTime=2018-01-02 00:00:00
    /// Mode为hour时：StartTime=2018-01-01 10:00:00, EndTime=2018-01-01 11:00:00
    /// Mode为minute时：StartTime=2018-01-01 10:10:00, EndTime=2018-01-01 10:20:00
    /// 在StartTime设置时或修改了Mode时，会刷新控件显示的时间刻度或保存区间
    /// 在计算时，会使用StartTime和EndTime两个值作为时间范围
    /// </summary>
    [TemplatePart(Name = ElementSlider, Type = typeof(SliderEx))]
    [TemplatePart(Name = BackwardRangeButton, Type = typeof(PlayerButton))]
    [TemplatePart(Name = ForwardRangeButton, Type = typeof(PlayerButton))]
    [TemplatePart(Name = StartSaveButton, Type = typeof(SaveButton))]
    [TemplatePart(Name = EndSaveButton, Type = typeof(SaveButton))]
    [TemplatePart(Name = ElementDay, Type = typeof(Grid))]
    [TemplatePart(Name = ElementHour, Type = typeof(Grid))]
    [TemplatePart(Name = ElementMinute, Type = typeof(Grid))]
    public class PlayerSlider : UserControl
    {
        /// <summary>
        /// 事件：开始拖动
        /// </summary>
        public event RoutedEventHandler PreviewNowTimeChangedByDragStarted;
        /// <summary>
        /// 事件：拖动
        /// </summary>
        public event RoutedEventHandler NowTimeChangingByDragging;
        /// <summary>
        /// 事件：拖动完成
        /// </summary>
        public event RoutedEventHandler NowTimeChangedByDragCompleted;
        /// <summary>
        /// 事件：单击空白处
        /// </summary>
        public event RoutedEventHandler NowTimeChangedByMouseClick;
        /// <summary>
        /// 事件：时间指针时间发生变化
        /// </summary>
        public static event EventHandler NowTimeChanged;
        #region 常量、字段
        /// <summary>
        /// Window lengths in seconds per mode: a day window spans 86400 s, an hour window 3600 s
        /// and a minute window 600 s, so the minute window covers ten minutes. Every end time is
        /// its start plus this length, and the bar, button and buffer fractions divide by it.
        /// </summary>
        private const int _DAY_MaxSecs = 86400;
        private const int _HOUR_MaxSecs = 3600;
        private const int _MINUTE_MaxSecs = 600;
        /// <summary>
        /// Spacing in seconds between labelled ticks per mode. ResetSliderTickText writes one label
        /// per spacing plus one for the far edge, so day mode needs 86400/3600 + 1 = 25 label
        /// TextBlocks, hour mode 3600/300 + 1 = 13 and minute mode 600/60 + 1 = 11.
        /// </summary>
        private const int _DAY_TickSecs = 3600;
        /// <summary>
        /// With 300 s the hour scale has a major tick every 5 slider units (minutes) and a label
        /// every five minutes across its 60-minute range.
        /// </summary>
        private const int _HOUR_TickSecs = 300;//要能被小时(3600)整除，可选值：60 900 1200
        private const int _MINUTE_TickSecs = 60;
        /// <summary>
        /// Seconds per slider unit, used to derive Maximum in ResetSliderTickList: the day slider
        /// runs from 0 to 24 in hours, the hour slider from 0 to 60 in minutes and the minute
        /// slider from 0 to 10 in minutes. The value-to-time handlers hard-code the same factors of
        /// 3600 and 60.
        /// </summary>
        private const int _DAY_UnitSecs = 3600;
        private const int _HOUR_UnitSecs = 60;
        private const int _MINUTE_UnitSecs = 60;
        /// <summary>
        /// Minute grid used to align a new window when the mode changes: the time of day is floored
        /// to a multiple of this span. For example, 10:47 gives a day start of 06:00, an hour start
        /// of 10:40 and a minute start of 10:45.
        /// </summary>
        private const int _DAY_StartSpanMins = 360;
        private const int _HOUR_StartSpanMins = 10;
        private const int _MINUTE_StartSpanMins = 5;
        /// <summary>
        /// Margin in minutes before the window edge at which automatic paging triggers. With 0 the
        /// window moves only once NowTime reaches or passes the end, or the start when paging back.
        /// </summary>
        private const int _DAY_JumpMins = 0;
        private const int _HOUR_JumpMins = 0;
        private const int _MINUTE_JumpMins = 0;
        /// <summary>
        /// Template part names. SaveButtonOnClick and RangeButtonOnClick also compare the sender's
        /// Name against these, so the template elements must carry exactly these names.
        /// </summary>
        private const string TimeScaleButton = "btnTimeScale";
        private const string ElementSlider = "PART_Slider";
        private const string BackwardRangeButton = "BACKWARD_Range";
        private const string ForwardRangeButton = "FORWARD_Range";
        private const string StartSaveButton = "START_SaveButton";
        private const string EndSaveButton = "END_SaveButton";
        private const string ElementDay = "PART_DayTick";
        private const string ElementHour = "PART_HourTick";
        private const string ElementMinute = "PART_MinuteTick";
        /// <summary>
        /// Format passed to TimeFormattingConverter for all four thumb tooltips.
        /// </summary>
        private const string TimeFormat = "HH:mm:ss";
        /// <summary>
        /// Texts that ResetScaleText assigns to ScaleText: the first for day mode, the second
        /// shared by hour and minute modes.
        /// </summary>
        private const string TimeScaleDay = "HOURS";
        private const string TimeScaleMinute = "HH:MM";
        #region 模板
        /// <summary>
        /// Template parts captured in OnApplyTemplate. Any of them stays null when the template
        /// lacks that part, and the code that uses them checks for null first.
        /// </summary>
        private SliderEx _SliderEx;
        private PlayerButton _TimeScaleButton;
        private PlayerButton _BackwardRangeButton;
        private PlayerButton _ForwardRangeButton;
        private SaveButton _StartSaveButton;
        private SaveButton _EndSaveButton;
        private Grid _DayTickGrid;
        /// <summary>
        /// Label TextBlocks taken from each tick grid in child order; entry i shows the time at the
        /// i-th labelled tick. A child that is not a TextBlock leaves a null entry.
        /// </summary>
        private TextBlock[] _DayTicks;
        private Grid _HourTickGrid;
        private TextBlock[] _HourTicks;
        private Grid _MinuteTickGrid;
        private TextBlock[] _MinuteTicks;
        #endregion
        /// <summary>
        /// Overlay items drawn on the slider. The constructor subscribes to the collections it
        /// creates, so adding or removing items triggers RedrawChildBarsButtons.
        /// </summary>
        private ObservableCollection<ChildBar> _ChildBars;
        private ObservableCollection<ChildButton> _ChildButtons;
        #endregion 常量、字段
        #region 依赖属性
        #region Size
        /// <summary>
        /// 播放按钮高度（当前页1:1、精确扫查）
        /// </summary>
        public double PlayerButtonHeight
        {
            get { return (double)GetValue(PlayerButtonHeightProperty); }
            set { SetValue(PlayerButtonHeightProperty, value); }
        }
        public static readonly DependencyProperty PlayerButtonHeightProperty =
            DependencyProperty.Register("PlayerButtonHeight", typeof(double), typeof(PlayerSlider), new PropertyMetadata(30.0));
        /// <summary>
        /// 翻页区按钮宽度（前一页、后一页）
        /// </summary>
        public double RangeButtonWidth
        {
            get { return (double)GetValue(RangeButtonWidthProperty); }
            set { SetValue(RangeButtonWidthProperty, value); }
        }
        public static readonly DependencyProperty RangeButtonWidthProperty =
            DependencyProperty.Register("RangeButtonWidth", typeof(double), typeof(PlayerSlider), new PropertyMetadata(45.0));
        /// <summary>
        /// 保存区按钮宽度（开始、结束）
        /// </summary>
        public double SaveButtonWidth
        {
            get { return (double)GetValue(SaveButtonWidthProperty); }
            set { SetValue(SaveButtonWidthProperty, value); }
        }
        public static readonly DependencyProperty SaveButtonWidthProperty =
            DependencyProperty.Register("SaveButtonWidth", typeof(double), typeof(PlayerSlider), new PropertyMetadata(24.0));
        #endregion
        #region Scale
        /// <summary>
        /// 时间刻度文本，默认显示刻度切换按钮，默认在时间刻度线左边
        /// </summary>
        public string ScaleText
        {
            get { return (string)GetValue(ScaleTextProperty); }
            set { SetValue(ScaleTextProperty, value); }
        }
        /// <summary>
        /// Written by ResetScaleText when the template is applied and when the mode changes, so a
        /// value set from outside is replaced at those points.
        /// </summary>
        public static readonly DependencyProperty ScaleTextProperty =
            DependencyProperty.Register("ScaleText", typeof(string), typeof(PlayerSlider), new PropertyMetadata(null));
        /// <summary>
        /// 时间刻度文本，默认显示刻度切换按钮，默认在时间刻度线左边
        /// </summary>
        public Visibility ScaleTextVisibility
        {
            get { return (Visibility)GetValue(ScaleTextVisibilityProperty); }
            set { SetValue(ScaleTextVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ScaleTextVisibilityProperty =
            DependencyProperty.Register("ScaleTextVisibility", typeof(Visibility), typeof(PlayerSlider), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// 时间刻度起点文本，默认开始在时间刻度线右边
        /// </summary>
        public string ScaleDate
        {
            get { return (string)GetValue(ScaleDateProperty); }
            set { SetValue(ScaleDateProperty, value); }
        }
        /// <summary>
        /// Bound by ResetBindingScaleDate to the active mode's start time through
        /// TimeFormattingConverter; that SetBinding replaces any local value.
        /// </summary>
        public static readonly DependencyProperty ScaleDateProperty =
            DependencyProperty.Register("ScaleDate", typeof(string), typeof(PlayerSlider), new PropertyMetadata(null));
        /// <summary>
        /// 时间刻度文本，默认显示刻度切换按钮，默认在时间刻度线左边
        /// </summary>
        public Visibility ScaleDateVisibility
        {
            get { return (Visibility)GetValue(ScaleDateVisibilityProperty); }
            set { SetValue(ScaleDateVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ScaleDateVisibilityProperty =
            DependencyProperty.Register("ScaleDateVisibility", typeof(Visibility), typeof(PlayerSlider), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// 刻度起点显示格式化
        /// </summary>
        public string ScaleDateFormat
        {
            get { return (string)GetValue(ScaleDateFormatProperty); }
            set { SetValue(ScaleDateFormatProperty, value); }
        }
        /// <summary>
        /// Default yyyy-MM-dd. The value is copied into the ScaleDate binding when that binding is
        /// created, so a later change shows only after the next rebinding.
        /// </summary>
        public static readonly DependencyProperty ScaleDateFormatProperty =
            DependencyProperty.Register("ScaleDateFormat", typeof(string), typeof(PlayerSlider), new PropertyMetadata("yyyy-MM-dd"));
        #endregion
        #region Button visibility
        /// <summary>
        /// 自动切换到下一个区间，仅当播放指针移动时有效，IsMovePlayThumbToPointEnabled=true时有效
        /// </summary>
        public bool JumpToNextRangeEnabled
        {
            get { return (bool)GetValue(JumpToNextRangeEnabledProperty); }
            set { SetValue(JumpToNextRangeEnabledProperty, value); }
        }
        /// <summary>
        /// Checked by ResetStartEndTimeWhenMoveToJumpTime on every NowTime change; when false, the
        /// window never pages forward on its own.
        /// </summary>
        public static readonly DependencyProperty JumpToNextRangeEnabledProperty =
            DependencyProperty.Register("JumpToNextRangeEnabled", typeof(bool), typeof(PlayerSlider), new PropertyMetadata(false));
        /// <summary>
        /// 自动切换到上一个区间，仅当播放指针移动时有效，IsMovePlayThumbToPointEnabled=true时有效
        /// </summary>
        public bool BackToPreviewRangeEnabled
        {
            get { return (bool)GetValue(BackToPreviewRangeEnabledProperty); }
            set { SetValue(BackToPreviewRangeEnabledProperty, value); }
        }
        /// <summary>
        /// Checked by ResetStartEndTimeWhenMoveToBackTime on every NowTime change; when false, the
        /// window never pages back on its own.
        /// </summary>
        public static readonly DependencyProperty BackToPreviewRangeEnabledProperty =
            DependencyProperty.Register("BackToPreviewRangeEnabled", typeof(bool), typeof(PlayerSlider), new PropertyMetadata(false));
        #endregion
        #region VM
        /// <summary>
        /// These setters swap only the backing field. The CollectionChanged subscriptions made in
        /// the constructor stay on the collections created there.
        /// </summary>
        public ObservableCollection<ChildBar> ChildBars { get { return _ChildBars; } set { _ChildBars = value; } }
        public ObservableCollection<ChildButton> ChildButtons { get { return _ChildButtons; } set { _ChildButtons = value; } }
        ///
        /// mode
        ///
        // ScaleMode
        /// <summary>
        /// 刻度单位
        /// </summary>
        public TimeScale Mode
        {
            get { return (TimeScale)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }
        /// <summary>
        /// The default is Day, which does not raise OnModeChanged, so InitSliderTime builds the
        /// first window instead. Each later change rebuilds the window, ticks, labels and overlays
        /// for the new mode.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(TimeScale), typeof(PlayerSlider), new PropertyMetadata(TimeScale.Day, OnModeChanged));


        //PlayThumbAlwaysVisible
        /// <summary>
        /// 仅对播出箱前端有效
        /// </summary>
        public bool PlayThumbAlwaysVisible
        {
            get { return (bool)GetValue(PlayThumbAlwaysVisibleTimeProperty); }
            set { SetValue(PlayThumbAlwaysVisibleTimeProperty, value); }
        }
        /// <summary>
        /// Read by RefreshSliderByNowTime as a one-shot request. On the next NowTime change the
        /// window is realigned around NowTime as on a mode change, and the flag is then set back to
        /// false.
        /// </summary>
        public static readonly DependencyProperty PlayThumbAlwaysVisibleTimeProperty =
            DependencyProperty.Register("PlayThumbAlwaysVisible", typeof(bool), typeof(PlayerSlider), new PropertyMetadata(false));


        // ScaleDateMode
        /// <summary>
        /// 刻度起始时间
        /// </summary>
        public bool IsSpecifiedDateAsStart
        {
            get { return (bool)GetValue(IsSpecifiedDateAsStartProperty); }
            set { SetValue(IsSpecifiedDateAsStartProperty, value); }
        }
        /// <summary>
        /// Arms OnSpecifiedDateAsStartChanged. Only while this is true does a change of
        /// SpecifiedDateAsStart move the window, and the callback then resets it to false.
        /// </summary>
        public static readonly DependencyProperty IsSpecifiedDateAsStartProperty =
            DependencyProperty.Register("IsSpecifiedDateAsStart", typeof(bool), typeof(PlayerSlider), new PropertyMetadata(false));


        // 刻度起始时间
        public DateTime? SpecifiedDateAsStart
        {
            get { return (DateTime?)GetValue(SpecifiedDateAsStartProperty); }
            set { SetValue(SpecifiedDateAsStartProperty, value); }
        }
        /// <summary>
        /// The callback runs only when the value actually changes, and it needs
        /// IsSpecifiedDateAsStart to be true already, so set the flag first and then the date.
        /// </summary>
        public static readonly DependencyProperty SpecifiedDateAsStartProperty =
            DependencyProperty.Register("SpecifiedDateAsStart", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnSpecifiedDateAsStartChanged));

        // phase In/Out Time
        public DateTime? InTime
        {
            get { return (DateTime?)GetValue(InTimeProperty); }
            set { SetValue(InTimeProperty, value); }
        }
        /// <summary>
        /// InTime and OutTime limit paging: the range buttons and automatic paging refuse a window
        /// that would start at or after OutTime, or end at or before InTime. Setting either of them
        /// to null clears every mode's window.
        /// </summary>
        public static readonly DependencyProperty InTimeProperty =
            DependencyProperty.Register("InTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnInOutTimeChanged));

        // phase In/Out Time
        public DateTime? OutTime
        {
            get { return (DateTime?)GetValue(OutTimeProperty); }
            set { SetValue(OutTimeProperty, value); }
        }
        public static readonly DependencyProperty OutTimeProperty =
            DependencyProperty.Register("OutTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnInOutTimeChanged));

        // phase BufferRange
        public DateTime? BufferStartTime
        {
            get { return (DateTime?)GetValue(BufferStartTimeProperty); }
            set { SetValue(BufferStartTimeProperty, value); }
        }
        /// <summary>
        /// Buffer range drawn as a white bar. A change of either end redraws only that bar, through
        /// RedrawBufferBar.
        /// </summary>
        public static readonly DependencyProperty BufferStartTimeProperty =
            DependencyProperty.Register("BufferStartTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnBufferTimeChanged));

        // phase BufferRange
        public DateTime? BufferEndTime
        {
            get { return (DateTime?)GetValue(BufferEndTimeProperty); }
            set { SetValue(BufferEndTimeProperty, value); }
        }
        public static readonly DependencyProperty BufferEndTimeProperty =
            DependencyProperty.Register("BufferEndTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnBufferTimeChanged));


        // phase MouseMove
        /// <summary>
        /// 当前鼠标移动指针值
        /// </summary>
        public DateTime? MouseMoveTime
        {
            get { return (DateTime?)GetValue(MouseMoveTimeProperty); }
            set { SetValue(MouseMoveTimeProperty, value); }
        }
        /// <summary>
        /// Time under the mouse. RefreshSliderMouseMoveTime writes it and the mouse-move tooltip
        /// binding shows it; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty MouseMoveTimeProperty =
            DependencyProperty.Register("MouseMoveTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null));


        // phase Start Time
        /// <summary>
        /// 当前显示日刻度段开始时间
        /// </summary>
        private DateTime? DayModeStartTime
        {
            get { return (DateTime?)GetValue(DayModeStartTimeProperty); }
            set { SetValue(DayModeStartTimeProperty, value); }
        }
        /// <summary>
        /// Only the three start properties carry OnStartTimeChanged, which performs the redraw. The
        /// end properties are only read during redraws, so code that moves a window assigns the end
        /// first; the redraw triggered by the start then already sees the new end.
        /// </summary>
        private static readonly DependencyProperty DayModeStartTimeProperty =
            DependencyProperty.Register("DayModeStartTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnStartTimeChanged));
        /// <summary>
        /// 当前显示日刻度段结束时间
        /// </summary>
        private DateTime? DayModeEndTime
        {
            get { return (DateTime?)GetValue(DayModeEndTimeProperty); }
            set { SetValue(DayModeEndTimeProperty, value); }
        }
        private static readonly DependencyProperty DayModeEndTimeProperty =
            DependencyProperty.Register("DayModeEndTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null));
        /// <summary>
        /// 当前显示时刻度段开始时间
        /// </summary>
        private DateTime? HourModeStartTime
        {
            get { return (DateTime?)GetValue(HourModeStartTimeProperty); }
            set { SetValue(HourModeStartTimeProperty, value); }
        }
        private static readonly DependencyProperty HourModeStartTimeProperty =
            DependencyProperty.Register("HourModeStartTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnStartTimeChanged));
        /// <summary>
        /// 当前显示时刻度段结束时间
        /// </summary>
        private DateTime? HourModeEndTime
        {
            get { return (DateTime?)GetValue(HourModeEndTimeProperty); }
            set { SetValue(HourModeEndTimeProperty, value); }
        }
        private static readonly DependencyProperty HourModeEndTimeProperty =
            DependencyProperty.Register("HourModeEndTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null));
        /// <summary>
        /// 当前显示分刻度段开始时间
        /// </summary>
        private DateTime? MinuteModeStartTime
        {
            get { return (DateTime?)GetValue(MinuteModeStartTimeProperty); }
            set { SetValue(MinuteModeStartTimeProperty, value); }
        }
        private static readonly DependencyProperty MinuteModeStartTimeProperty =
            DependencyProperty.Register("MinuteModeStartTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnStartTimeChanged));
        /// <summary>
        /// 当前显示分刻度段结束时间
        /// </summary>
        private DateTime? MinuteModeEndTime
        {
            get { return (DateTime?)GetValue(MinuteModeEndTimeProperty); }
            set { SetValue(MinuteModeEndTimeProperty, value); }
        }
        private static readonly DependencyProperty MinuteModeEndTimeProperty =
            DependencyProperty.Register("MinuteModeEndTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null));

        // phase Now Time
        /// <summary>
        /// 当前时间指针指向的当前时间
        /// </summary>
        public DateTime? NowTime
        {
            get { return (DateTime?)GetValue(NowTimeProperty); }
            set { SetValue(NowTimeProperty, value); }
        }
        /// <summary>
        /// Main pointer time. Its callback may page the window, repositions the play thumb and
        /// raises the static NowTimeChanged event.
        /// </summary>
        public static readonly DependencyProperty NowTimeProperty =
            DependencyProperty.Register("NowTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnNowTimeChanged));
        // phase Save Range Time
        /// <summary>
        /// 保存区间开始时间
        /// </summary>
        public DateTime? SaveStartTime
        {
            get { return (DateTime?)GetValue(SaveStartTimeProperty); }
            set { SetValue(SaveStartTimeProperty, value); }
        }
        /// <summary>
        /// Save range ends. OnTimeChanged repositions the matching thumb, and when the start ends
        /// up after the end it moves the other end by the mode's save length.
        /// </summary>
        public static readonly DependencyProperty SaveStartTimeProperty =
            DependencyProperty.Register("SaveStartTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnTimeChanged));
        /// <summary>
        /// 保存区间结束时间
        /// </summary>
        public DateTime? SaveEndTime
        {
            get { return (DateTime?)GetValue(SaveEndTimeProperty); }
            set { SetValue(SaveEndTimeProperty, value); }
        }
        public static readonly DependencyProperty SaveEndTimeProperty =
            DependencyProperty.Register("SaveEndTime", typeof(DateTime?), typeof(PlayerSlider), new PropertyMetadata(null, OnTimeChanged));
        #endregion VM
        #endregion 依赖属性
        #region 变量属性
        /// <summary>
        /// 打开日、时、分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        private uint _DayModeRangeMins = _DAY_StartSpanMins;
        /// <summary>
        /// 打开时、分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        private uint _HourModeRangeMins = 30;
        /// <summary>
        /// 打开分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        private uint _MinuteModeRangeMins = _MINUTE_StartSpanMins;
        /// <summary>
        /// 打开日、时、分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        private uint _DayModeSaveMins = _DAY_UnitSecs / 60;
        /// <summary>
        /// 打开时、分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        private uint _HourModeSaveMins = 10;
        /// <summary>
        /// 打开分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        private uint _MinuteModeSaveMins = 2;
        /// <summary>
        /// 打开日、时、分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        private uint _DayModeTickSecs = 60;
        /// <summary>
        /// 打开时、分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        private uint _HourModeTickSecs = 10;
        /// <summary>
        /// 打开分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        private uint _MinuteModeTickSecs = 1;
        #endregion
        #region constructor & public methods
        static PlayerSlider()
        {
            // Makes the control look up its default style by this type, which is where the slider
            // part, buttons and tick grids come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlayerSlider), new FrameworkPropertyMetadata(typeof(PlayerSlider)));
        }
        public PlayerSlider()
        {
            // The overlay collections exist and are watched before any template is applied, so
            // items can be added early. RedrawChildBarsButtons then computes their fractions and
            // skips drawing until the slider exists.
            ChildBars = new ObservableCollection<ChildBar>();
            ChildButtons = new ObservableCollection<ChildButton>();
            ChildBars.CollectionChanged += ChildBars_CollectionChanged;
            ChildButtons.CollectionChanged += ChildButtons_CollectionChanged;
        }
        /// <summary>
        /// 获取Template的VisualTree上的组件引用
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The slider part is looked up first, because every later step, including
            // InitSliderTime at the end, returns early without it. Its events drive MouseMoveTime,
            // overlay redraws on resize, and the forwarded drag and click events.
            _SliderEx = this.GetTemplateChild(ElementSlider) as SliderEx;
            if (_SliderEx != null)
            {
                _SliderEx.MouseMoveValueChanged += SliderEx_MouseMoveValueChanged;
                _SliderEx.SizeChanged += SliderEx_SizeChanged;
                _SliderEx.PreviewValueChangedByDragStarted += SliderEx_PreviewValueChangedByDragStarted;
                _SliderEx.PlayThumbDragging += SliderEx_PlayThumbDragging;
                _SliderEx.ValueChangedByDragCompleted += SliderEx_ValueChangedByDragCompleted;
                _SliderEx.ValueChangedByMouseClick += SliderEx_ValueChangedByMouseClick;
            }
            // Runs on every template application and sets the fixed slider options again.
            InitSliderProperties();

            _TimeScaleButton = this.GetTemplateChild(TimeScaleButton) as PlayerButton;
            if (_TimeScaleButton != null)
            {
                // Mode-cycling button; each click advances Mode one step.
                _TimeScaleButton.Click += btnTimeScale_Click;
            }

            _BackwardRangeButton = this.GetTemplateChild(BackwardRangeButton) as PlayerButton;
            if (_BackwardRangeButton != null)
            {
                // Both range buttons share RangeButtonOnClick, which tells them apart by Name.
                _BackwardRangeButton.Click += RangeButtonOnClick;
            }
            _ForwardRangeButton = this.GetTemplateChild(ForwardRangeButton) as PlayerButton;
            if (_ForwardRangeButton != null)
            {
                _ForwardRangeButton.Click += RangeButtonOnClick;
            }
            // Both save buttons share SaveButtonOnClick, which also dispatches on Name.
            _StartSaveButton = this.GetTemplateChild(StartSaveButton) as SaveButton;
            if (_StartSaveButton != null)
            {
                _StartSaveButton.Click += SaveButtonOnClick;
            }
            _EndSaveButton = this.GetTemplateChild(EndSaveButton) as SaveButton;
            if (_EndSaveButton != null)
            {
                _EndSaveButton.Click += SaveButtonOnClick;
            }

            // Labels are taken from the grid's children by index, so the template must list them
            // in axis order. ResetSliderTickText writes them only when the grid has more children
            // than there are tick intervals.
            _DayTickGrid = this.GetTemplateChild(ElementDay) as Grid;
            if (_DayTickGrid != null)
            {
                var len = _DayTickGrid.Children.Count;
                _DayTicks = new TextBlock[len];
                for (var i = 0; i < len; i++)
                {
                    _DayTicks[i] = _DayTickGrid.Children[i] as TextBlock;
                }
            }
            _HourTickGrid = this.GetTemplateChild(ElementHour) as Grid;
            if (_HourTickGrid != null)
            {
                var len = _HourTickGrid.Children.Count;
                _HourTicks = new TextBlock[len];
                for (var i = 0; i < len; i++)
                {
                    _HourTicks[i] = _HourTickGrid.Children[i] as TextBlock;
                }
            }
            _MinuteTickGrid = this.GetTemplateChild(ElementMinute) as Grid;
            if (_MinuteTickGrid != null)
            {
                var len = _MinuteTickGrid.Children.Count;
                _MinuteTicks = new TextBlock[len];
                for (var i = 0; i < len; i++)
                {
                    _MinuteTicks[i] = _MinuteTickGrid.Children[i] as TextBlock;
                }
            }

            // Runs last, because it needs the slider and the label arrays gathered above to draw
            // the first window.
            InitSliderTime();
        }
        #region Handlers
        // PlayerButton
        private void btnTimeScale_Click(object sender, RoutedEventArgs e)
        {
            // Cycles Day → Hour → Minute → Day. Each assignment raises OnModeChanged, which
            // rebuilds the window for the new mode.
            if (Mode == TimeScale.Day)
            {
                Mode = TimeScale.Hour;
            }
            else if (Mode == TimeScale.Hour)
            {
                Mode = TimeScale.Minute;
            }
            else if (Mode == TimeScale.Minute)
            {
                Mode = TimeScale.Day;
            }
        }

        // SliderEx
        private void SliderEx_PreviewValueChangedByDragStarted(object sender, RoutedEventArgs e)
        {
            // Drag and click notifications are passed on with the slider's own sender and
            // arguments, not with this control as sender.
            if (PreviewNowTimeChangedByDragStarted != null)
            {
                PreviewNowTimeChangedByDragStarted(sender, e);
            }
        }
        private void SliderEx_PlayThumbDragging(object sender, RoutedEventArgs e)
        {
            if (NowTimeChangingByDragging != null)
            {
                NowTimeChangingByDragging(sender, e);
            }
        }
        private void SliderEx_ValueChangedByDragCompleted(object sender, RoutedEventArgs e)
        {
            if (NowTimeChangedByDragCompleted != null)
            {
                NowTimeChangedByDragCompleted(sender, e);
            }
        }
        private void SliderEx_ValueChangedByMouseClick(object sender, RoutedEventArgs e)
        {
            // A click is passed on only while a pointer time exists; with NowTime null,
            // subscribers are not told.
            if (NowTime != null && NowTimeChangedByMouseClick != null)
            {
                NowTimeChangedByMouseClick(sender, e);
            }
        }
        #endregion
        #endregion constructor & public methods
        #region private methods

        /// <summary>
        /// 初始化Slider的控制属性，如果修改，会接着调用InitSliderTime()
        /// </summary>
        private void InitSliderProperties()
        {
            if (_SliderEx == null)
            {
                return;
            }
            // Options set on every template application. Tick snapping works against the Ticks
            // list that ResetSliderTickList builds later in InitSliderTime.
            _SliderEx.AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.None;
            _SliderEx.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.Both;
            _SliderEx.IsDirectionReversed = false;
            _SliderEx.IsSelectionRangeEnabled = true;
            _SliderEx.IsSnapToTickEnabled = true;
            _SliderEx.IsMovePlayThumbToPointEnabled = true;
            _SliderEx.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// 初始化时间。必然修改的
        /// </summary>
        private void InitSliderTime()
        {
            // When not supplied, both are set to the same non-null time so that a window can still
            // be built when NowTime is null. The day window then starts at midnight of that date.
            if (InTime == null)
            {
                // SetCurrentValue keeps any binding on InTime or OutTime intact. Because the new
                // value is not null, OnInOutTimeChanged leaves the windows alone.
                SetCurrentValue(InTimeProperty, new DateTime(1970, 1, 1));
            }
            if (OutTime == null)
            {
                SetCurrentValue(OutTimeProperty, new DateTime(1970, 1, 1));
            }
            
            // The window is built first so that RefreshSliderByMode, the ScaleDate binding and the
            // labels all see it. RefreshSliderByMode also supplies the redraw that the end
            // assignment alone does not trigger.
            ResetStartEndTimeWhenModeChanged(Mode);
            RefreshSliderByMode(Mode);
            ResetBindingScaleDate(Mode);
            ResetScaleText(Mode);
            SetBindingThumbsTooltip();
        }
        #region 辅助计算
        #region 设置值后计算
        /// <summary>
        /// 新的刻度单位时，设置刻度时间，Mode改变时
        /// </summary>
        /// <param name="nowMode"></param>
        private void ResetStartEndTimeWhenModeChanged(TimeScale nowMode)
        {
            if (_SliderEx == null)
            {
                return;
            }
            // rangeMins is the alignment grid for the new window (360, 10 or 5 minutes), not the
            // page size used for paging.
            var rangeMins = 0u;
            var thumbTime = NowTime;
            if (nowMode == TimeScale.Day)
            {
                rangeMins = _DAY_StartSpanMins;
                // With no pointer to align to, the start of another mode's window is used as the
                // anchor: Day reads Minute, Hour reads Day and Minute reads Hour. That is the mode
                // that precedes it in the order btnTimeScale_Click cycles through.
                if (!_SliderEx.PlayThumbVisible && thumbTime == null)
                {
                    thumbTime = MinuteModeStartTime;
                }
            }
            else if (nowMode == TimeScale.Hour)
            {
                rangeMins = _HOUR_StartSpanMins;
                if (!_SliderEx.PlayThumbVisible && thumbTime == null)
                {
                    thumbTime = DayModeStartTime;
                }
            }
            else if (nowMode == TimeScale.Minute)
            {
                rangeMins = _MINUTE_StartSpanMins;
                if (!_SliderEx.PlayThumbVisible && thumbTime == null)
                {
                    thumbTime = HourModeStartTime;
                }
            }

            // InTime is the last fallback; InitSliderTime makes sure it is set before the first
            // call.
            if (thumbTime == null)
            {
                thumbTime = InTime;
            }
            // rangeMins is unsigned, so this test catches only an unknown mode, which leaves it at
            // 0.
            if (thumbTime == null || rangeMins <= 0u)
            {
                return;
            }

            var time = thumbTime.Value;
            // Only hours and minutes are used, so seconds are dropped and the division floors.
            // Example in day mode: 10:47:30 gives 647 minutes, 647 / 360 = 1, so the window runs
            // from 06:00 to 06:00 the next day.
            TimeSpan timeSpan = new TimeSpan(time.Hour, time.Minute, 0);
            int quotient = (int)(timeSpan.TotalMinutes / rangeMins);
            // Here the start is assigned before the end, so the redraw raised by the new start
            // still reads the previous end. Each caller follows with RefreshSliderByMode, which
            // redraws with both new values.
            if (nowMode == TimeScale.Day)
            {
                DayModeStartTime = time.Date.AddMinutes(quotient * rangeMins);
                DayModeEndTime = time.Date.AddMinutes(quotient * rangeMins).AddSeconds(_DAY_MaxSecs);
            }
            else if (nowMode == TimeScale.Hour)
            {
                HourModeStartTime = time.Date.AddMinutes(quotient * rangeMins);
                HourModeEndTime = time.Date.AddMinutes(quotient * rangeMins).AddSeconds(_HOUR_MaxSecs);
            }
            else if (nowMode == TimeScale.Minute)
            {
                MinuteModeStartTime = time.Date.AddMinutes(quotient * rangeMins);
                MinuteModeEndTime = time.Date.AddMinutes(quotient * rangeMins).AddSeconds(_MINUTE_MaxSecs);
            }
        }

        // jump
        private void ResetStartEndTimeWhenMoveToJumpTime(DateTime? nowTime)
        {
            // Forward paging runs only while JumpToNextRangeEnabled is set and the play thumb is
            // visible. This class shows the thumb only when the previous redraw found NowTime
            // inside the window.
            if (nowTime == null || _SliderEx == null || !_SliderEx.PlayThumbVisible || !JumpToNextRangeEnabled)
            {
                return;
            }
            // thresholdSecs holds a *_JumpMins constant and is applied with AddMinutes, so it
            // counts minutes. rangeMins is the shift per page, taken from the settable
            // *ModeRangeMins fields: 360, 30 and 5 minutes by default.
            int thresholdSecs = 0;
            uint rangeMins = 0u;
            DateTime? startTime = null, endTime = null;
            DependencyProperty startDp = null, endDp = null;
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
                startDp = DayModeStartTimeProperty;
                endDp = DayModeEndTimeProperty;
                thresholdSecs = _DAY_JumpMins;
                rangeMins = _DayModeRangeMins;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
                startDp = HourModeStartTimeProperty;
                endDp = HourModeEndTimeProperty;
                thresholdSecs = _HOUR_JumpMins;
                rangeMins = _HourModeRangeMins;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
                startDp = MinuteModeStartTimeProperty;
                endDp = MinuteModeEndTimeProperty;
                thresholdSecs = _MINUTE_JumpMins;
                rangeMins = _MinuteModeRangeMins;
            }
            if (startTime == null || endTime == null)
            {
                return;
            }
            var start = startTime.Value;
            var now = nowTime.Value;
            var end = endTime.Value;
            // With a zero threshold the window moves only once NowTime is at or past the end.
            // Example in hour mode with the default 30-minute shift: window 10:40–11:40 and
            // NowTime 11:40 move the window to 11:10–12:10.
            if (now.AddMinutes(thresholdSecs) < end)
            {
                return;
            }
            // The window is shifted once per NowTime change. A pointer that jumps several pages
            // ahead moves the window by one page, and the later redraw leaves the thumb hidden.
            var newStart = start.AddMinutes(rangeMins);
            var newEnd = end.AddMinutes(rangeMins);
            // The new window must still overlap [InTime, OutTime): it may not start at or after
            // OutTime, nor end at or before InTime. && binds tighter than ||, so each null check
            // pairs with its own comparison, and a null bound does not block.
            if (OutTime != null && newStart >= OutTime.Value || InTime != null && newEnd <= InTime.Value)
            {
                return;
            }
            // End before start, because only the start property's callback redraws and that redraw
            // reads the end.
            SetValue(endDp, newEnd);
            SetValue(startDp, newStart);
        }

        // back
        private void ResetStartEndTimeWhenMoveToBackTime(DateTime? nowTime)
        {
            // Unlike forward paging, paging back also requires both InTime and OutTime to be set.
            if (nowTime == null || InTime == null || OutTime == null || _SliderEx == null || !_SliderEx.PlayThumbVisible || !BackToPreviewRangeEnabled)
            {
                return;
            }
            int thresholdSecs = 0;
            uint rangeMins = 0u;
            DateTime? startTime = null, endTime = null;
            DependencyProperty startDp = null, endDp = null;
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
                startDp = DayModeStartTimeProperty;
                endDp = DayModeEndTimeProperty;
                thresholdSecs = _DAY_JumpMins;
                rangeMins = _DayModeRangeMins;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
                startDp = HourModeStartTimeProperty;
                endDp = HourModeEndTimeProperty;
                thresholdSecs = _HOUR_JumpMins;
                rangeMins = _HourModeRangeMins;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
                startDp = MinuteModeStartTimeProperty;
                endDp = MinuteModeEndTimeProperty;
                thresholdSecs = _MINUTE_JumpMins;
                rangeMins = _MinuteModeRangeMins;
            }
            if (startTime == null || endTime == null)
            {
                return;
            }
            var start = startTime.Value;
            var now = nowTime.Value;
            var end = endTime.Value;
            // Triggers once NowTime is at or before the window start. Example in minute mode with
            // the default 5-minute shift: window 10:45–10:55 and NowTime 10:45 move it to
            // 10:40–10:50.
            if (now.AddMinutes(-thresholdSecs) > start)
            {
                return;
            }
            // The window keeps its length and moves back by the page size; the same overlap rule
            // as for forward paging follows.
            var newStart = start.AddMinutes(-rangeMins);
            var newEnd = end.AddMinutes(-rangeMins);
            if (OutTime != null && newStart >= OutTime.Value || InTime != null && newEnd <= InTime.Value)
            {
                return;
            }
            SetValue(endDp, newEnd);
            SetValue(startDp, newStart);
        }

        // button click
        private void ResetStartEndTimeWhenClickRangeButton(RangeType rangeType)
        {
            // Despite its name, thresholdSecs here is the page size in minutes from the
            // *ModeRangeMins fields; it is negated below for backward paging.
            var thresholdSecs = 0;
            DateTime? endTime = null, startTime = null;
            var nowTime = NowTime;
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
                thresholdSecs = (int)_DayModeRangeMins;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
                thresholdSecs = (int)_HourModeRangeMins;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
                thresholdSecs = (int)_MinuteModeRangeMins;
            }
            // A page size of zero, set through the public setters, disables the range buttons for
            // that mode.
            if (startTime == null || endTime == null || thresholdSecs == 0)
            {
                return;
            }
            var start = startTime.Value;
            var end = endTime.Value;
            // Paging by button needs both bounds. InitSliderTime supplies them when none were
            // given.
            if (InTime == null || OutTime == null)
            {
                return;
            }
            if (rangeType == RangeType.Backward)
            {
                thresholdSecs = -thresholdSecs;
            }
            var inTime = InTime.Value;
            var outTime = OutTime.Value;
            // Same overlap rule as automatic paging. Example in day mode with the default 360
            // minutes: forward from 06:00–06:00 gives 12:00–12:00, and this is accepted only if
            // the new 12:00 start is before OutTime.
            if (start.AddMinutes(thresholdSecs) >= outTime || end.AddMinutes(thresholdSecs) <= inTime)
            {
                return;
            }

            // End before start, so the redraw triggered by the start assignment reads the new end.
            if (Mode == TimeScale.Day)
            {
                DayModeEndTime = end.AddMinutes(thresholdSecs);
                DayModeStartTime = start.AddMinutes(thresholdSecs);
            }
            else if (Mode == TimeScale.Hour)
            {
                HourModeEndTime = end.AddMinutes(thresholdSecs);
                HourModeStartTime = start.AddMinutes(thresholdSecs);
            }
            else if (Mode == TimeScale.Minute)
            {
                MinuteModeEndTime = end.AddMinutes(thresholdSecs);
                MinuteModeStartTime = start.AddMinutes(thresholdSecs);
            }
        }
        #endregion 设置值后计算
        #region refresh D.P.
        /// <summary>
        /// 鼠标移动时，计算对应的值
        /// </summary>
        private void RefreshSliderMouseMoveTime()
        {
            if (_SliderEx == null)
            {
                return;
            }
            // Turns the slider position under the mouse back into a time: day-mode values are
            // hours, hour- and minute-mode values are minutes. Example in hour mode: start 10:40
            // and value 12.5 give 10:52:30.
            double offsetSecs = 0;
            double mouseMoveValue = _SliderEx.MouseMoveValue;
            DateTime? startTime = null;
            if (Mode == TimeScale.Day)
            {
                offsetSecs = mouseMoveValue * 60 * 60;
                startTime = DayModeStartTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                offsetSecs = mouseMoveValue * 60;
                startTime = HourModeStartTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                offsetSecs = mouseMoveValue * 60;
                startTime = MinuteModeStartTime;
            }
            // Without a window for the current mode, MouseMoveTime is cleared.
            if (startTime == null)
            {
                MouseMoveTime = null;
                return;
            }
            MouseMoveTime = startTime.Value.AddSeconds(offsetSecs);
        }
        /// <summary>
        /// 新的刻度单位时，重绘刻度
        /// </summary>
        /// <param name="mode"></param>
        private void RefreshSliderByMode(TimeScale mode)
        {
            // Redraws for the given mode, using that mode's stored start and the current NowTime.
            DateTime? startTime = null;
            if (mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
            }
            else if (mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
            }
            else if (mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
            }
            RefreshSliderByStartNowTimeMode(mode, startTime, NowTime);
        }
        /// <summary>
        /// 起始时间改变时，重绘刻度
        /// </summary>
        /// <param name="startTime"></param>
        private void RefreshSliderByStartTime(DateTime? startTime)
        {
            // Called from OnStartTimeChanged for whichever of the three start properties changed;
            // the value is paired with the current Mode.
            RefreshSliderByStartNowTimeMode(Mode, startTime, NowTime);
        }
        /// <summary>
        /// 主时间指针时间改变时，重绘刻度
        /// </summary>
        /// <param name="nowTime"></param>
        private void RefreshSliderByNowTime(DateTime? nowTime)
        {
            // One-shot rebuild. While PlayThumbAlwaysVisible is set, the window is realigned
            // around NowTime as on a mode change and the overlays are redrawn. The flag is then
            // cleared, so later pointer moves only page.
            if (PlayThumbAlwaysVisible)
            {
                ResetStartEndTimeWhenModeChanged(Mode);
                RefreshSliderByMode(Mode);

                ResetBindingScaleDate(Mode);
                ResetScaleText(Mode);
                RedrawChildBarsButtons();

                PlayThumbAlwaysVisible = false;
            }
            // Reads the start after any paging done in OnNowTimeChanged, so the pointer is placed
            // in the current window.
            DateTime? startTime = null;
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
            }
            RefreshSliderByStartNowTimeMode(Mode, startTime, nowTime);
        }
        /// <summary>
        /// 显示的时间刻度改变时，重绘刻度
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="startTime"></param>
        private void RefreshSliderByStartNowTimeMode(TimeScale mode, DateTime? startTime, DateTime? nowTime)
        {
            if (_SliderEx == null)
            {
                return;
            }

            // The play thumb is hidden first and shown again only once NowTime is found inside
            // [start, end]; each early return below leaves it hidden.
            _SliderEx.PlayThumbVisible = false;

            // Ticks and labels are refreshed on every call; ResetSliderTickList itself skips the
            // rebuild when the range has not changed.
            ResetSliderTickList(mode);
            ResetSliderTickText();

            // The save thumbs are placed against the same start before the pointer checks, so they
            // still update when NowTime is null.
            RefreshSaveThumbs(mode, SaveThumbType.Start, startTime, SaveStartTime);

            RefreshSaveThumbs(mode, SaveThumbType.End, startTime, SaveEndTime);

            if (startTime == null || nowTime == null)
            {
                return;
            }
            TimeSpan ts = nowTime.Value.Subtract(startTime.Value);

            // Detached so that writing Value below does not run SliderValueChanged and write the
            // converted time back into NowTime, which would re-enter this path.
            _SliderEx.ValueChanged -= SliderValueChanged;
            // Looks up the end of the window being drawn; a null end means that window has not
            // been built.
            var end = mode == TimeScale.Day ? DayModeEndTime
                : Mode == TimeScale.Hour ? HourModeEndTime
                : Mode == TimeScale.Minute ? MinuteModeEndTime : (DateTime?)null;
            if (end == null)
            {
                return;
            }
            TimeSpan ts2 = end.Value.Subtract(nowTime.Value);
            // Inclusive range check: NowTime equal to the start gives 0, and equal to the end
            // gives the slider Maximum.
            if (ts.TotalSeconds < 0 || ts2.TotalSeconds < 0)
            {
                return;
            }
            _SliderEx.PlayThumbVisible = true;
            // Day values are hours, hour and minute values are minutes. Example in day mode: start
            // 06:00 and NowTime 10:30 give 4.5. In hour mode, start 10:40 and NowTime 10:47:30
            // give 7.5.
            if (mode == TimeScale.Day)
            {
                _SliderEx.Value = ts.TotalSeconds / 3600;
            }
            else if (mode == TimeScale.Hour)
            {
                _SliderEx.Value = ts.TotalSeconds / 60;
            }
            else if (mode == TimeScale.Minute)
            {
                _SliderEx.Value = ts.TotalSeconds / 60;
            }
            _SliderEx.ValueChanged += SliderValueChanged;
        }
        /// <summary>
        /// 保存区间的开始或结束时间改变时，重绘
        /// </summary>
        /// <param name="type"></param>
        /// <param name="thumbTime"></param>
        private void RefreshSaveThumbsByTime(SaveThumbType type, DateTime? thumbTime)
        {
            DateTime? startTime = null;
            uint saveMins = 0u;
            // The length used to repair a reversed save range comes from the settable
            // *ModeSaveMins fields: 60, 10 and 2 minutes by default.
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
                saveMins = _DayModeSaveMins;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
                saveMins = _HourModeSaveMins;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
                saveMins = _MinuteModeSaveMins;
            }

            RefreshSaveThumbs(Mode, type, startTime, thumbTime);
            //刷新保存区间
            if (SaveStartTime == null || SaveEndTime == null || SaveStartTime <= SaveEndTime)
            {
                return;
            }
            // Only a start strictly after the end is repaired, by moving the end that was not
            // edited. Example in hour mode: end 10:50 and a new start of 10:55 set the end to
            // 11:05. That assignment re-enters through OnTimeChanged, finds start <= end and
            // stops.
            if (type == SaveThumbType.Start)
            {
                SaveEndTime = SaveStartTime.Value.AddMinutes(saveMins);
            }
            else if (type == SaveThumbType.End)
            {
                SaveStartTime = SaveEndTime.Value.AddMinutes(-saveMins);
            }
        }

        // refresh
        /// <summary>
        /// 保存区间的开始或结束时间的圆点时间、区间时，重绘
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="type"></param>
        /// <param name="startTime"></param>
        /// <param name="thumbTime"></param>
        private void RefreshSaveThumbs(TimeScale mode, SaveThumbType type, DateTime? startTime, DateTime? thumbTime)
        {
            if (_SliderEx == null)
            {
                return;
            }
            // Like the play thumb, the save thumb is hidden first and shown only when its time
            // lies inside [start, end] of the window.
            if (type == SaveThumbType.Start)
            {
                _SliderEx.StartThumbVisible = false;
            }
            else if (type == SaveThumbType.End)
            {
                _SliderEx.EndThumbVisible = false;
            }
            if (startTime == null || thumbTime == null)
            {
                return;
            }
            TimeSpan ts = thumbTime.Value.Subtract(startTime.Value);

            // Detached while StartThumbValue or EndThumbValue is written, so the write does not
            // come back as a user edit of SaveStartTime or SaveEndTime.
            if (type == SaveThumbType.Start)
            {
                _SliderEx.StartThumbValueChanged -= SliderStartThumbValueChanged;
            }
            else if (type == SaveThumbType.End)
            {
                _SliderEx.EndThumbValueChanged -= SliderEndThumbValueChanged;
            }
            // Same end lookup as for the play thumb. A thumb time outside [start, end] leaves the
            // thumb hidden.
            var end = mode == TimeScale.Day ? DayModeEndTime
                : Mode == TimeScale.Hour ? HourModeEndTime
                : Mode == TimeScale.Minute ? MinuteModeEndTime : (DateTime?)null;
            if (end == null)
            {
                return;
            }
            TimeSpan ts2 = end.Value.Subtract(thumbTime.Value);
            if (ts.TotalSeconds < 0 || ts2.TotalSeconds < 0)
            {
                return;
            }
            // Same units as the play thumb: hours in day mode, minutes otherwise. Example in hour
            // mode: window 10:40–11:40 and SaveEndTime 11:40 give an end value of 60, the slider
            // maximum.
            if (type == SaveThumbType.Start)
            {
                _SliderEx.StartThumbVisible = true;
                if (mode == TimeScale.Day)
                {
                    _SliderEx.StartThumbValue = ts.TotalSeconds / 3600;
                }
                else if (mode == TimeScale.Hour)
                {
                    _SliderEx.StartThumbValue = ts.TotalSeconds / 60;
                }
                else if (mode == TimeScale.Minute)
                {
                    _SliderEx.StartThumbValue = ts.TotalSeconds / 60;
                }
                _SliderEx.StartThumbValueChanged += SliderStartThumbValueChanged;
            }
            else if (type == SaveThumbType.End)
            {
                _SliderEx.EndThumbVisible = true;
                if (mode == TimeScale.Day)
                {
                    _SliderEx.EndThumbValue = ts.TotalSeconds / 3600;
                }
                else if (mode == TimeScale.Hour)
                {
                    _SliderEx.EndThumbValue = ts.TotalSeconds / 60;
                }
                else if (mode == TimeScale.Minute)
                {
                    _SliderEx.EndThumbValue = ts.TotalSeconds / 60;
                }
                _SliderEx.EndThumbValueChanged += SliderEndThumbValueChanged;
            }

        }
        /// <summary>
        /// 绘制刻度线之前，计算刻度线要显示的数量
        /// </summary>
        /// <param name="mode"></param>
        private void ResetSliderTickList(TimeScale mode)
        {
            // Derived ranges: day maximum 3600/3600*24 = 24, with major ticks every 1 and minor
            // ticks every 0.5. Hour maximum 3600/60 = 60, with major ticks every 5 and minor ticks
            // every 1. Minute maximum 60/60*10 = 10, with major ticks every 1 and minor ticks
            // every 0.5.
            double maximum = 0, tickFrequency = 0, minorTickFrequency = 0;
            if (mode == TimeScale.Day)
            {
                maximum = _DAY_TickSecs == 0 ? 0 : _DAY_UnitSecs / _DAY_TickSecs * 24;
                tickFrequency = _DAY_TickSecs / 3600d;
                minorTickFrequency = tickFrequency / 2;
            }
            else if (mode == TimeScale.Hour)
            {
                maximum = _HOUR_UnitSecs == 0 ? 0 : _HOUR_MaxSecs / _HOUR_UnitSecs;
                tickFrequency = _HOUR_TickSecs / 60d;
                minorTickFrequency = tickFrequency / 5;
            }
            else if (mode == TimeScale.Minute)
            {
                maximum = _MINUTE_TickSecs == 0 ? 0 : _MINUTE_UnitSecs / _MINUTE_TickSecs * 10;
                tickFrequency = _MINUTE_TickSecs / 60d;
                minorTickFrequency = tickFrequency / 2;
            }

            // Nothing is rebuilt while Maximum and TickFrequency already match. The three modes
            // have different maxima, so the rebuild happens on each mode switch, and a later
            // change through the *ModeTickSecs setters takes effect only then.
            if (maximum <= 0 || tickFrequency <= 0 || _SliderEx == null || _SliderEx.Maximum == maximum && _SliderEx.TickFrequency == tickFrequency)
            {
                return;
            }
            // The three value handlers are detached while Maximum and TickFrequency change, so any
            // thumb value change caused by the new range is not written back as a time. They are
            // reattached before the tick bar is drawn.
            _SliderEx.ValueChanged -= SliderValueChanged;
            _SliderEx.StartThumbValueChanged -= SliderStartThumbValueChanged;
            _SliderEx.EndThumbValueChanged -= SliderEndThumbValueChanged;
            _SliderEx.Maximum = maximum;
            _SliderEx.TickFrequency = tickFrequency;
            _SliderEx.ValueChanged += SliderValueChanged;
            _SliderEx.StartThumbValueChanged += SliderStartThumbValueChanged;
            _SliderEx.EndThumbValueChanged += SliderEndThumbValueChanged;
            // Draws the tick bar for the new maximum, major frequency and minor frequency.
            _SliderEx.ResetTickBarTicks(maximum, tickFrequency, minorTickFrequency);

            // Ticks holds one position per *ModeTickSecs step across the window, both ends
            // included. With the defaults: day 86400/60 = 1440 steps, one per minute (1/60 of a
            // unit); hour 3600/10 = 360 steps, one per 10 seconds; minute 600/1 = 600 steps, one
            // per second. The division is integral, so the step count is truncated when the step
            // does not divide the window.
            double divider = 0;
            if (mode == TimeScale.Day && _DayModeTickSecs > 0) divider = _DAY_MaxSecs / _DayModeTickSecs;
            else if (mode == TimeScale.Hour && _HourModeTickSecs > 0) divider = _HOUR_MaxSecs / _HourModeTickSecs;
            else if (mode == TimeScale.Minute && _MinuteModeTickSecs > 0) divider = _MINUTE_MaxSecs / _MinuteModeTickSecs;
            DoubleCollection tickList = new DoubleCollection();//可以使用条数处理
            if (divider > 0)
            {
                for (int i = 0; i <= divider; i++)
                {
                    tickList.Add(maximum * i / divider);
                }
            }
            // Replaces the whole Ticks list; a zero tick step leaves it empty.
            _SliderEx.Ticks = tickList;
        }
        /// <summary>
        /// 重绘刻度文本，在刻度线被重绘后，必须重绘，否则文本与刻度有误差。可以只在刻度生成变化后重绘
        /// </summary>
        private void ResetSliderTickText()
        {
            // Label texts: day labels show the hour number only, hour and minute labels show
            // HH:mm. Example in hour mode from 10:40: 13 labels reading 10:40, 10:45 and so on up
            // to 11:40.
            if (_SliderEx == null || _SliderEx.TickFrequency <= 0)
            {
                return;
            }
            if (Mode == TimeScale.Day && DayModeStartTime != null)
            {
                // c is the number of label intervals, 24 here. The loop runs c + 1 times so both
                // ends get a label; a window from 06:00 reads 6, 7 … 23, 0 … 6.
                var c = _DAY_MaxSecs / _DAY_TickSecs;
                var time = DayModeStartTime.Value;
                // Labels are written only when the grid holds more TextBlocks than intervals, that
                // is at least 25 for day mode; with fewer, the old texts stay.
                if (_DayTicks != null && c > 0 && _DayTicks.Length > c)
                {
                    double spanSecs = (double)_DAY_MaxSecs / c;
                    for (int i = 0; i <= c; i++)
                    {
                        _DayTicks[i].Text = time.AddSeconds(i * spanSecs).Hour.ToString();
                    }
                }
            }
            else if (Mode == TimeScale.Hour && HourModeStartTime != null)
            {
                var c = _HOUR_MaxSecs / _HOUR_TickSecs;
                var time = HourModeStartTime.Value;
                if (_HourTicks != null && _HourTicks.Length > c)
                {
                    double spanSecs = (double)_HOUR_MaxSecs / c;
                    for (int i = 0; i <= c; i++)
                    {
                        _HourTicks[i].Text = time.AddSeconds(i * spanSecs).ToString("HH:mm");
                    }
                }
            }
            else if (Mode == TimeScale.Minute && MinuteModeStartTime != null)
            {
                var c = _MINUTE_MaxSecs / _MINUTE_TickSecs;
                var time = MinuteModeStartTime.Value;
                if (_MinuteTicks != null && _MinuteTicks.Length > c)
                {
                    double spanSecs = (double)_MINUTE_MaxSecs / c;
                    for (int i = 0; i <= c; i++)
                    {
                        _MinuteTicks[i].Text = time.AddSeconds(i * spanSecs).ToString("HH:mm");
                    }
                }
            }
        }
        #endregion refresh D.P.
        #region reset binding
        /// <summary>
        /// 创建刻度文本数据源模板
        /// </summary>
        private void ResetBindingScaleDate(TimeScale mode)
        {
            // ScaleDate follows the active mode's start, so it updates whenever that window pages.
            // ScaleDateFormat is copied into ConverterParameter at this moment, so this rebinding
            // on a mode change or template application is what picks up a new format.
            Binding bindingX = new Binding();
            bindingX.Source = this;
            bindingX.Converter = new TimeFormattingConverter();
            bindingX.ConverterParameter = ScaleDateFormat;
            if (mode == TimeScale.Day)
            {
                bindingX.Path = new PropertyPath(DayModeStartTimeProperty);
            }
            else if (mode == TimeScale.Hour)
            {
                bindingX.Path = new PropertyPath(HourModeStartTimeProperty);
            }
            else if (mode == TimeScale.Minute)
            {
                bindingX.Path = new PropertyPath(MinuteModeStartTimeProperty);
            }
            SetBinding(ScaleDateProperty, bindingX);
        }
        private void ResetScaleText(TimeScale mode)
        {
            // An unknown mode leaves ScaleText empty.
            string text = string.Empty;
            if (mode == TimeScale.Day)
            {
                text = TimeScaleDay;
            }
            else if (mode == TimeScale.Hour || mode == TimeScale.Minute)
            {
                text = TimeScaleMinute;
            }
            ScaleText = text;
        }
        private void SetBindingThumbsTooltip()
        {
            if (_SliderEx == null)
            {
                return;
            }
            // Binds each slider tooltip text to the matching time property of this control, all
            // formatted with TimeFormat. The bindings then follow later changes of those
            // properties without further calls.
            Binding bindingX;
            bindingX = new Binding();
            bindingX.Source = this;
            bindingX.Converter = new TimeFormattingConverter();
            bindingX.ConverterParameter = TimeFormat;
            bindingX.Path = new PropertyPath(MouseMoveTimeProperty);
            _SliderEx.SetBinding(SliderEx.MouseMoveTooltipTextProperty, bindingX);


            bindingX = new Binding();
            bindingX.Source = this;
            bindingX.Converter = new TimeFormattingConverter();
            bindingX.ConverterParameter = TimeFormat;
            bindingX.Path = new PropertyPath(NowTimeProperty);
            _SliderEx.SetBinding(SliderEx.PlayThumbTooltipTextProperty, bindingX);


            bindingX = new Binding();
            bindingX.Source = this;
            bindingX.Converter = new TimeFormattingConverter();
            bindingX.ConverterParameter = TimeFormat;
            bindingX.Path = new PropertyPath(SaveStartTimeProperty);
            _SliderEx.SetBinding(SliderEx.StartThumbTooltipTextProperty, bindingX);


            bindingX = new Binding();
            bindingX.Source = this;
            bindingX.Converter = new TimeFormattingConverter();
            bindingX.ConverterParameter = TimeFormat;
            bindingX.Path = new PropertyPath(SaveEndTimeProperty);
            _SliderEx.SetBinding(SliderEx.EndThumbTooltipTextProperty, bindingX);
        }
        #endregion reset binding

        /// <summary>
        /// 收到新的播放时间，NowTime重设时调用
        /// </summary>
        /// <param name="nowTime"></param>
        public void ReadyToPlay(DateTime? nowTime)
        {
            // Same as assigning NowTime. Setting the same value again does nothing, because the
            // property callback runs only on a change.
            NowTime = nowTime;
        }
        /// <summary>
        /// 重绘所有的BarButton
        /// </summary>
        public void RedrawChildBarsButtons()
        {
            // Fractions are computed even without a slider, so the items' scale values stay
            // current. Drawing then clears every slider child and draws bars, buttons and the
            // buffer bar in that order. Items left at -1 are still handed to the slider.
            CalculateChildBars();
            CalculateChildButtons();
            var destBufferBar = CalculateBufferBar(BufferStartTime, BufferEndTime);
            if (_SliderEx == null)
            {
                return;
            }
            // All overlay children on the slider are removed first, so every item in both
            // collections is drawn again from scratch.
            _SliderEx.ClearSliderChildren();
            if (_ChildBars != null)
            {
                foreach (var item in _ChildBars)
                {
                    _SliderEx.DrawChildBar(item, Mode);
                }
            }
            if (_ChildButtons != null)
            {
                foreach (var item in _ChildButtons)
                {
                    _SliderEx.DrawChildButton(item);
                }
            }
            if (destBufferBar != null)
            {
                _SliderEx.DrawBufferBar(destBufferBar);
            }
        }
        /// <summary>
        /// 重绘缓存条
        /// </summary>
        /// <param name="bufferStartTime"></param>
        /// <param name="bufferEndTime"></param>
        public void RedrawBufferBar(DateTime? bufferStartTime, DateTime? bufferEndTime)
        {
            if (_SliderEx == null)
            {
                return;
            }
            // Only the buffer bar is replaced; child bars and buttons stay as drawn. A null result
            // leaves no buffer bar: a missing or reversed range, no window, or a range wholly
            // before the window.
            var destBufferBar = CalculateBufferBar(bufferStartTime, bufferEndTime);
            _SliderEx.RemoveBufferBar();
            if (destBufferBar != null)
            {
                _SliderEx.DrawBufferBar(destBufferBar);
            }
        }

        // calculate child bars buttons in timecanvas
        private void CalculateChildBars()
        {
            if (_ChildBars == null)
            {
                return;
            }
            double totalSecs = 0;
            DateTime? startTime = null, endTime = null;
            if (Mode == TimeScale.Day)
            {
                totalSecs = _DAY_MaxSecs;
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                totalSecs = _HOUR_MaxSecs;
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                totalSecs = _MINUTE_MaxSecs;
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
            }
            // A missing window bound becomes DateTime.MinValue only to keep the comparisons typed;
            // the null test in the loop then skips every bar.
            DateTime stTime = startTime == null ? DateTime.MinValue : startTime.Value;
            DateTime edTime = endTime == null ? DateTime.MinValue : endTime.Value;
            int c = _ChildBars.Count;
            for (int i = 0; i < c; i++)
            {
                var bar = _ChildBars[i];
                // -1 marks a bar as not placed. It is reset for each bar, so a bar that has left
                // the window loses its old position.
                bar.StartScaleX = -1;
                bar.EndScaleX = -1;
                // Skipped: no window, a bar whose end is before its start, or a bar wholly outside
                // the window. A bar that only touches the start or end edge counts as outside.
                if (startTime == null || endTime == null || bar.EndTime < bar.StartTime || bar.StartTime >= edTime || bar.EndTime <= stTime)
                {
                    continue;
                }

                TimeSpan stSpan = bar.StartTime.Subtract(stTime);
                TimeSpan edSpan = bar.EndTime.Subtract(stTime);
                var stSecs = stSpan.TotalSeconds;
                var edSecs = edSpan.TotalSeconds;
                if (stSecs < 0 && edSecs < 0)
                {
                    continue;
                }
                // Fractions of the window, clipped to [0, 1]. Example in day mode from 06:00: a
                // bar from 04:00 to 09:00 gives -7200/86400, clipped to 0, and 10800/86400 =
                // 0.125.
                bar.StartScaleX = Math.Max(0, stSecs / totalSecs);
                bar.EndScaleX = Math.Min(1, edSecs / totalSecs);
            }
        }
        private void CalculateChildButtons()
        {
            if (_ChildButtons == null)
            {
                return;
            }
            double totalSecs = 0;
            DateTime? startTime = null, endTime = null;
            if (Mode == TimeScale.Day)
            {
                totalSecs = _DAY_MaxSecs;
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                totalSecs = _HOUR_MaxSecs;
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                totalSecs = _MINUTE_MaxSecs;
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
            }

            DateTime stTime = startTime == null ? DateTime.MinValue : startTime.Value;
            DateTime edTime = endTime == null ? DateTime.MinValue : endTime.Value;
            int c = _ChildButtons.Count;
            for (int i = 0; i < c; i++)
            {
                var btn = _ChildButtons[i];
                btn.ScaleX = -1;
                // Unlike bars, buttons are kept when their time lies anywhere in the closed
                // window, both edges included.
                if (startTime == null || endTime == null || btn.Time > edTime || btn.Time < stTime)
                {
                    continue;
                }

                TimeSpan stSpan = btn.Time.Subtract(stTime);
                var stSecs = stSpan.TotalSeconds;
                if (stSecs < 0)
                {
                    continue;
                }
                // Example in hour mode from 10:40: a button at 11:10 gives 1800/3600 = 0.5, and
                // one at the window end gives 1.
                btn.ScaleX = stSecs / totalSecs;
            }
        }
        private ChildBar CalculateBufferBar(DateTime? bufferStartTime, DateTime? bufferEndTime)
        {
            // A buffer range needs both ends, with the start not after the end.
            if (bufferStartTime == null || bufferEndTime == null || bufferStartTime > bufferEndTime)
            {
                return null;
            }
            double totalSecs = 0;
            DateTime? startTime = null, endTime = null;
            if (Mode == TimeScale.Day)
            {
                totalSecs = _DAY_MaxSecs;
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                totalSecs = _HOUR_MaxSecs;
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                totalSecs = _MINUTE_MaxSecs;
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
            }

            DateTime stTime = startTime == null ? DateTime.MinValue : startTime.Value;
            DateTime edTime = endTime == null ? DateTime.MinValue : endTime.Value;
            if (startTime == null || endTime == null)
            {
                return null;
            }

            // The buffer is returned as a new white ChildBar, separate from ChildBars, so
            // collection changes do not touch it.
            var childBar = new ChildBar((DateTime)bufferStartTime, (DateTime)bufferEndTime, Brushes.White);
            TimeSpan stSpan = childBar.StartTime.Subtract(stTime);
            TimeSpan edSpan = childBar.EndTime.Subtract(stTime);
            var stSecs = stSpan.TotalSeconds;
            var edSecs = edSpan.TotalSeconds;
            // Only a range lying wholly before the window is rejected here. A range after the
            // window keeps a start fraction above 1, while its end is capped at 1.
            if (stSecs < 0 && edSecs < 0)
            {
                return null;
            }
            childBar.StartScaleX = Math.Max(0, stSecs / totalSecs);
            childBar.EndScaleX = Math.Min(1, edSecs / totalSecs);
            return childBar;
        }
        #endregion about method
        #endregion private methods
        #region Handlers
        #region 时间轴方法
        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldMode = (TimeScale)e.OldValue;
            var nowMode = (TimeScale)e.NewValue;
            if (oldMode == nowMode)
            {
                return;
            }
            // Rebuild order: the window for the new mode, slider ticks and thumbs, the ScaleDate
            // binding to the new start, the scale text, and then overlay fractions, which depend
            // on the new window length.
            ui.ResetStartEndTimeWhenModeChanged(nowMode);
            ui.RefreshSliderByMode(nowMode);
            ui.ResetBindingScaleDate(nowMode);
            ui.ResetScaleText(nowMode);
            ui.RedrawChildBarsButtons();
        }
        #endregion 时间轴方法
        #region 刻度界限时间方法
        private static void OnSpecifiedDateAsStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (!ui.IsSpecifiedDateAsStart)
            {
                return;
            }
            // A null date falls back to NowTime. With neither, nothing changes and the flag stays
            // set.
            if (nowValue == null)
            {
                nowValue = ui.NowTime;
            }
            if (nowValue == null)
            {
                return;
            }
            // Only the date part is used, so each mode's window starts at midnight: day
            // 00:00–24:00, hour 00:00–01:00, minute 00:00–00:10. The flag is cleared before the
            // window moves, so each request is used once.
            DateTime date = nowValue.Value.Date;
            ui.IsSpecifiedDateAsStart = false;
            if (ui.Mode == TimeScale.Day)
            {
                // End before start, because the start's callback performs the redraw.
                ui.DayModeEndTime = date.AddSeconds(_DAY_MaxSecs);
                ui.DayModeStartTime = date;
            }
            else if (ui.Mode == TimeScale.Hour)
            {
                ui.HourModeEndTime = date.AddSeconds(_HOUR_MaxSecs);
                ui.HourModeStartTime = date;
            }
            else if (ui.Mode == TimeScale.Minute)
            {
                ui.MinuteModeEndTime = date.AddSeconds(_MINUTE_MaxSecs);
                ui.MinuteModeStartTime = date;
            }
        }
        #endregion 界限时间方法
        #region 渲染通道方法
        private static void OnInOutTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }
            // Clearing either bound clears all six window bounds. Each start that becomes null
            // redraws through OnStartTimeChanged with no start, which hides every thumb. Setting a
            // bound that is not null does not realign the window.
            if (nowValue == null)
            {
                ui.DayModeStartTime = null;
                ui.DayModeEndTime = null;
                ui.HourModeStartTime = null;
                ui.HourModeEndTime = null;
                ui.MinuteModeStartTime = null;
                ui.MinuteModeEndTime = null;
            }
        }
        private static void OnBufferTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }
            // The changed end comes from the event arguments and the other end from its property,
            // so a single assignment redraws the full range.
            if (e.Property.Name == BufferStartTimeProperty.Name)
            {
                ui.RedrawBufferBar(nowValue, ui.BufferEndTime);
            }
            else if (e.Property.Name == BufferEndTimeProperty.Name)
            {
                ui.RedrawBufferBar(ui.BufferStartTime, nowValue);
            }
        }
        #endregion 渲染通道方法
        #region 时间方法（播放、保存）
        private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }
            // Every window move ends here: ticks, labels and thumbs are redrawn for the current
            // mode, then the overlay fractions are recomputed for the new window.
            ui.RefreshSliderByStartTime(nowValue);//必须重绘刻度
            ui.RedrawChildBarsButtons();
        }
        private static void OnNowTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }
            // The paging checks run first, while the pointer still reflects the current window.
            // If they move the window, the start-changed handler redraws; the pointer is then
            // redrawn in the resulting window.
            ui.ResetStartEndTimeWhenMoveToJumpTime(nowValue);
            ui.ResetStartEndTimeWhenMoveToBackTime(nowValue);
            ui.RefreshSliderByNowTime(nowValue);//必须重绘刻度

            // NowTimeChanged is static and shared by every instance, with the instance as sender.
            // It is raised only for a move between two times that are both set; a change from or
            // to null does not raise it.
            if (oldValue == null || nowValue == null)
            {
                return;
            }
            NowTimeChanged?.Invoke(ui, new EventArgs());
        }
        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ui = (PlayerSlider)d;
            var oldValue = e.OldValue == null ? null : (DateTime?)e.OldValue;
            var nowValue = e.NewValue == null ? null : (DateTime?)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }
            // Dispatches on the property name and takes the new value from the event arguments.
            if (e.Property.Name == SaveStartTimeProperty.Name)
            {
                ui.RefreshSaveThumbsByTime(SaveThumbType.Start, nowValue);
            }
            else if (e.Property.Name == SaveEndTimeProperty.Name)
            {
                ui.RefreshSaveThumbsByTime(SaveThumbType.End, nowValue);
            }
        }
        #endregion 时间方法
        #region 自定义方法
        /// <summary>
        /// 打开日、时、分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        public uint DayModeRangeMins
        {
            // Day-mode page size in minutes for range buttons and automatic paging. It is read at
            // the next page, so assigning it does not redraw anything.
            set { _DayModeRangeMins = value; }
        }
        /// <summary>
        /// 打开时、分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        public uint HourModeRangeMins
        {
            // Hour-mode page size in minutes, default 30. It is read at the next page.
            set { _HourModeRangeMins = value; }
        }
        /// <summary>
        /// 打开分刻度显示时，显示的区间分钟数，即开始结束的时间差
        /// </summary>
        public uint MinuteModeRangeMins
        {
            // Minute-mode page size in minutes, default 5. It is read at the next page.
            set { _MinuteModeRangeMins = value; }
        }
        /// <summary>
        /// 打开日、时、分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        public uint DayModeSaveMins
        {
            // Day-mode length in minutes used by RefreshSaveThumbsByTime to repair a save range
            // whose start passed its end.
            set { _DayModeSaveMins = value; }
        }
        /// <summary>
        /// 打开时、分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        public uint HourModeSaveMins
        {
            // Hour-mode save repair length in minutes, default 10.
            set { _HourModeSaveMins = value; }
        }
        /// <summary>
        /// 打开分刻度显示时，开始结束时间按钮对应的时间长度分钟数
        /// </summary>
        public uint MinuteModeSaveMins
        {
            // Minute-mode save repair length in minutes, default 2.
            set { _MinuteModeSaveMins = value; }
        }
        /// <summary>
        /// 打开日、时、分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        public uint DayModeTickSecs
        {
            // Day-mode step in seconds for the Ticks list. It is read only when
            // ResetSliderTickList rebuilds, which happens on a switch into day mode; zero leaves
            // the list empty.
            set { _DayModeTickSecs = value; }
        }
        /// <summary>
        /// 打开时、分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        public uint HourModeTickSecs
        {
            // Hour-mode Ticks step in seconds, default 10. It is read when the hour range is next
            // built.
            set { _HourModeTickSecs = value; }
        }
        /// <summary>
        /// 打开分刻度显示时，显示的刻度线对应的时间长度秒数
        /// </summary>
        public uint MinuteModeTickSecs
        {
            // Minute-mode Ticks step in seconds, default 1. It is read when the minute range is
            // next built.
            set { _MinuteModeTickSecs = value; }
        }
        #endregion 自定义方法

        #region 其它UI事件
        // Thumb
        private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var oldValue = (double)e.OldValue;
            var nowValue = (double)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }

            // Reverses the placement done in RefreshSliderByStartNowTimeMode: day values are
            // hours, the others minutes. Example in day mode: start 06:00 and value 4.5 give a
            // NowTime of 10:30.
            double offsetSecs = 0;
            DateTime? startTime = null;
            if (Mode == TimeScale.Day)
            {
                offsetSecs = nowValue * 3600;
                startTime = DayModeStartTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                offsetSecs = nowValue * 60;
                startTime = HourModeStartTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                offsetSecs = nowValue * 60;
                startTime = MinuteModeStartTime;
            }

            if (startTime != null)
            {
                // Assigning NowTime runs OnNowTimeChanged, which may page the window and rewrites
                // Value with this handler detached, so the assignment does not loop.
                NowTime = startTime.Value.AddSeconds(offsetSecs);
                if (_SliderEx != null)
                {
                    _SliderEx.RefreshPlayThumbTooltip();
                }
            }
        }
        private void SliderStartThumbValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var oldValue = (double)e.OldValue;
            var nowValue = (double)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }

            // Converts as in SliderValueChanged. The SaveStartTime assignment runs OnTimeChanged,
            // which may push SaveEndTime past the new start.
            double offsetSecs = 0;
            DateTime? startTime = null;
            if (Mode == TimeScale.Day)
            {
                offsetSecs = nowValue * 3600;
                startTime = DayModeStartTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                offsetSecs = nowValue * 60;
                startTime = HourModeStartTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                offsetSecs = nowValue * 60;
                startTime = MinuteModeStartTime;
            }

            if (startTime != null)
            {
                // Without a window for the current mode, the drag is not written back.
                SaveStartTime = startTime.Value.AddSeconds(offsetSecs);
            }
        }
        private void SliderEndThumbValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var oldValue = (double)e.OldValue;
            var nowValue = (double)e.NewValue;
            if (oldValue == nowValue)
            {
                return;
            }

            // Converts as in SliderValueChanged. The SaveEndTime assignment may pull SaveStartTime
            // back before the new end.
            double offsetSecs = 0;
            DateTime? startTime = null;
            if (Mode == TimeScale.Day)
            {
                offsetSecs = nowValue * 3600;
                startTime = DayModeStartTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                offsetSecs = nowValue * 60;
                startTime = HourModeStartTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                offsetSecs = nowValue * 60;
                startTime = MinuteModeStartTime;
            }

            if (startTime != null)
            {
                SaveEndTime = startTime.Value.AddSeconds(offsetSecs);
            }
        }
        // Button
        private void SaveButtonOnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as SaveButton;
            if (btn == null || _SliderEx == null)
            {
                return;
            }
            DateTime? startTime = null, endTime = null;
            if (Mode == TimeScale.Day)
            {
                startTime = DayModeStartTime;
                endTime = DayModeEndTime;
            }
            else if (Mode == TimeScale.Hour)
            {
                startTime = HourModeStartTime;
                endTime = HourModeEndTime;
            }
            else if (Mode == TimeScale.Minute)
            {
                startTime = MinuteModeStartTime;
                endTime = MinuteModeEndTime;
            }
            // Nothing happens without a window or with a zero-length one.
            if (startTime == null || endTime == null || startTime == endTime)
            {
                return;
            }
            // The start button pins SaveStartTime to the window start, and the end button pins
            // SaveEndTime to the window end. The thumb is then shown, which also covers the case
            // where the time was already equal and no change callback ran.
            if (btn.Name == StartSaveButton)
            {
                SaveStartTime = startTime;
                _SliderEx.StartThumbVisible = true;
            }
            else if (btn.Name == EndSaveButton)
            {
                SaveEndTime = endTime;
                _SliderEx.EndThumbVisible = true;
            }
        }
        private void RangeButtonOnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as PlayerButton;
            if (btn == null || _SliderEx == null)
            {
                return;
            }

            // Buttons are told apart by their template Name. The window moves by the mode's page
            // size within the InTime–OutTime limits.
            if (btn.Name == BackwardRangeButton)
            {
                ResetStartEndTimeWhenClickRangeButton(RangeType.Backward);
            }
            else if (btn.Name == ForwardRangeButton)
            {
                ResetStartEndTimeWhenClickRangeButton(RangeType.Forward);
            }
        }

        // SliderEx
        private void SliderEx_MouseMoveValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps MouseMoveTime, and with it the mouse tooltip, in step with the pointer
            // position.
            RefreshSliderMouseMoveTime();
        }
        private void SliderEx_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Overlay positions are fractions of the window, so they are redrawn whenever the
            // slider's size changes.
            RedrawChildBarsButtons();
        }

        // CollectionChanged
        private void ChildBars_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the child bars recomputes and redraws all overlays, including the
            // buttons and the buffer bar.
            RedrawChildBarsButtons();
        }

        private void ChildButtons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change to the buttons likewise redraws every overlay, not just the buttons.
            RedrawChildBarsButtons();
        }
        #endregion 其它UI事件
        #endregion Handlers
    }
}
