/*
 * Plots time-stamped device data on the xyLineChart element for one of several graph types: a
 * single value series, accelerometer axes, alarm input on/off states, or temperatures. Each data
 * dependency property has a change callback that copies the new dictionary and runs the matching
 * refresh method on the control's dispatcher. Each refresh clears the chart, reapplies the axis
 * layout for the current GraphType, sets the X origin from BaseTime, builds ChartPrimitive series
 * and redraws. Points sit at seconds after the X origin on X and at (value − AxisYBaseValue) ×
 * AxisYBaseTimes on Y. Input states instead use per-input Y rows that the axis setup computes and
 * keeps in _dicDynamicInputsAxisY, so that setup must run before input points are placed. OnLoaded
 * finds the hosting MdiChild once and applies the first axis layout.
 */
using Ui.Data;
using Ui.Systems;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace Ui.Controls
{
    /// <summary>
    /// ChartControl.xaml 的互動邏輯
    /// </summary>
    public partial class ChartControl : Grid
    {
        /// <summary>
        /// Hosting MdiChild, found in OnLoaded; it stays null until the control has loaded.
        /// </summary>
        private MdiChild _MdiChild;
        private string _DeviceKey;
        /// <summary>
        /// Selects which axis layout RefreshXYLineChartBasicSetting applies and which legend text
        /// and brush each series gets. The layout is reapplied on every data refresh, so a new
        /// value takes effect on the next data update.
        /// </summary>
        private GraphType _GraphType;
        /// <summary>
        /// Y row for each shown alarm input, rebuilt by the Inputs branch of
        /// RefreshXYLineChartBasicSetting. Rows start at 1 and rise by 1 for each input that has an
        /// alarm text.
        /// </summary>
        private Dictionary<InputsType, double> _dicDynamicInputsAxisY;
        /// <summary>
        /// Base time and input dictionary of the last completed input redraw;
        /// RefreshInputsDataBinding compares both by reference.
        /// </summary>
        private DateTime? sameTime = null;
        private Dictionary<DateTime, Dictionary<InputsType, bool>> sameInputsData = null;

        public ChartControl()
        {
            InitializeComponent();

            // Exposes the protected copy method through a public delegate field, so owners can
            // render the plot area to a stream.
            this.CopyFrameworkElementToMemoryStreamDelegate = new CopyFrameworkElementToMemoryStreamDelegateType(this.CopyFrameworkElementToMemoryStream);
        }

        public MdiChild MdiChild
        {
            get { return _MdiChild; }
        }

        public string DeviceKey
        {
            get { return _DeviceKey; }
            set
            {
                _DeviceKey = value;
            }
        }

        public GraphType GraphType
        {
            get { return _GraphType; }
            set { _GraphType = value; }
        }

        public Dictionary<InputsType, double> dicDynamicInputsAxisY
        {
            get { return _dicDynamicInputsAxisY; }
            set { _dicDynamicInputsAxisY = value; }
        }

        /// <summary>
        /// No change callback is registered, so changing BaseTime alone does not redraw; the value
        /// is read when the next data dictionary is set.
        /// </summary>
        public static DependencyProperty BaseTimeProperty =
            DependencyProperty.Register("BaseTime", typeof(DateTime?), typeof(ChartControl));

        public DateTime? BaseTime
        {
            get { return (DateTime?)GetValue(BaseTimeProperty); }
            set { SetValue(BaseTimeProperty, value); }
        }

        #region DateTimeSingleMetadata 單一值

        public static DependencyProperty DateTimeSingleMetadataProperty =
            DependencyProperty.Register("DateTimeSingleMetadata",
            typeof(Dictionary<DateTime, double>),
            typeof(ChartControl),
            new PropertyMetadata(new PropertyChangedCallback(OnDateTimeSingleMetadataChanged)));

        public Dictionary<DateTime, double> DateTimeSingleMetadata
        {
            get { return (Dictionary<DateTime, double>)GetValue(DateTimeSingleMetadataProperty); }
            set { SetValue(DateTimeSingleMetadataProperty, value); }
        }

        /// <summary>
        /// Delegate signatures like this one match the refresh methods, so those methods can be
        /// passed with their arguments to Dispatcher.Invoke.
        /// </summary>
        private delegate void AsyncRefreshSingleDataBinding(DateTime? baseTime, Dictionary<DateTime, double> dictionary);

        private static void OnDateTimeSingleMetadataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or wrongly typed new value returns here, so setting the property to null
            // leaves the last plot on screen.
            Dictionary<DateTime, double> o = e.NewValue as Dictionary<DateTime, double>;
            if (o == null)
            {
                return;
            }
            ChartControl c = (d as ChartControl);
            if (c == null)
            {
                return;
            }
            try
            {
                // Shallow copy of the bound dictionary, so later changes to the caller's
                // dictionary do not change the map handed to the refresh.
                Dictionary<DateTime, double> dic = new Dictionary<DateTime, double>(o);
                AsyncRefreshSingleDataBinding asyncRF = new AsyncRefreshSingleDataBinding(c.RefreshSingleDataBinding);
                // Invoke runs the refresh on the control's dispatcher thread and blocks until it
                // finishes; BaseTime is read at this moment. The empty catch below swallows any
                // exception from the copy or the refresh.
                c.Dispatcher.Invoke(asyncRF, c.BaseTime, dic);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws one series, with legend index −1, from a time-to-value map.
        /// </summary>
        private void RefreshSingleDataBinding(DateTime? baseTime, Dictionary<DateTime, double> dictionary)
        {
            // 清除目前所顯示內容.
            this.xyLineChart.Primitives.Clear();
            // The axis layout must be reapplied before CreatePrimitives, which reads
            // AxisYBaseTimes and AxisYBaseValue from the chart.
            this.RefreshXYLineChartBasicSetting();
            if (baseTime == null)
            {
                // With no base time the origin is DateTime.MinValue, so no sample is dropped and X
                // becomes seconds since that value.
                this.xyLineChart.AxisXBaseTime = DateTime.MinValue;
            }
            else
            {
                this.xyLineChart.AxisXBaseTime = baseTime.Value;
            }

            // An empty dictionary leaves the chart cleared with no series.
            if (dictionary != null && dictionary.Count > 0)
            {
                ChartPrimitive primitive = this.CreatePrimitives(-1, baseTime, dictionary);
                this.xyLineChart.Primitives.Add(primitive);
            }
            // Refresh Lines layout
            this.xyLineChart.RedrawPlotLines();
        }

        /// <summary>
        /// Converts one time-to-value map into a series; extType selects legend text and brush. The
        /// X origin comes from the chart's AxisXBaseTime, which the caller has just set, not from
        /// the baseTime argument. A null map returns a new ChartPrimitive with no label or points.
        /// </summary>
        private ChartPrimitive CreatePrimitives(int extType, DateTime? baseTime, Dictionary<DateTime, double> dictionary)
        {
            if (dictionary == null)
            {
                return new ChartPrimitive();
            }
            int timesBase = this.xyLineChart.AxisYBaseTimes;
            double axisYBaseValue = this.xyLineChart.AxisYBaseValue;
            DateTime axisXBaseTime = this.xyLineChart.AxisXBaseTime;
            ChartPrimitive primitive = CreatePrimitive(extType);

            if (dictionary != null && dictionary.Count > 0)
            {
                Dictionary<DateTime, double> localDictionary = new Dictionary<DateTime, double>(dictionary);
                lock (localDictionary)
                {
                    foreach (DateTime item in localDictionary.Keys)
                    {
                        // Samples earlier than the origin are skipped.
                        if (item < axisXBaseTime)
                        {
                            continue;
                        }
                        TimeSpan ts = item.Subtract(axisXBaseTime);
                        // Example for the Speed layout (base 0, times 100): a reading of 60 taken
                        // 90 s after the origin gives point (90, 6000) against MaxAxisY 12000. For
                        // SysVolt (base 8), a reading of 12 gives Y 400.
                        primitive.AddPoint(ts.TotalSeconds, (localDictionary[item] - axisYBaseValue) * timesBase);
                    }
                }
            }

            return primitive;
        }

        /// <summary>
        /// Creates an empty, unfilled series with label and brush from Share for the current graph
        /// type and extType, with a default thickness of 1.5.
        /// </summary>
        private ChartPrimitive CreatePrimitive(int extType)
        {
            ChartPrimitive primitive = new ChartPrimitive();
            primitive.Label = Share.GetChartLegendText((int)this.GraphType, extType);
            primitive.brush = Share.GetChartLineBrush((int)this.GraphType, extType);
            primitive.LineThickness = 1.5;
            // 計數主圖表適合X軸長度.
            if (this.GraphType == Data.GraphType.Inputs)
            {
                // A chart GetHorizontalLineMaxDistance value of 15 or more gives thickness 3.5,
                // from 9 up to 15 gives 2.5, and anything lower keeps 1.5; other graph types
                // always keep 1.5.
                double distance = this.xyLineChart.GetHorizontalLineMaxDistance();
                if (distance >= 15)
                {
                    primitive.LineThickness = 3.5;
                }
                else if (distance >= 9)
                {
                    primitive.LineThickness = 2.5;
                }
            }
            primitive.Filled = false;
            return primitive;
        }
        #endregion

        #region DateTimeAccelData 陀螺儀

        private delegate void AsyncRefreshAccelDataBinding(DateTime? baseTime, List<AccelType> shownAccelList,
            Dictionary<AccelType, Dictionary<DateTime, double>> dictionary);

        public static DependencyProperty DateTimeAccelDataProperty =
            DependencyProperty.Register("DateTimeAccelData", 
            typeof(Dictionary<AccelType, Dictionary<DateTime, double>>),
            typeof(ChartControl),
            new PropertyMetadata(new PropertyChangedCallback(OnDateTimeAccelDataChanged)));

        public Dictionary<AccelType, Dictionary<DateTime, double>> DateTimeAccelData
        {
            get { return (Dictionary<AccelType, Dictionary<DateTime, double>>)GetValue(DateTimeAccelDataProperty); }
            set { SetValue(DateTimeAccelDataProperty, value); }
        }

        private static void OnDateTimeAccelDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same flow as the single-value callback: a null value leaves the plot as it is, and
            // exceptions are swallowed.
            Dictionary<AccelType, Dictionary<DateTime, double>> o = e.NewValue as Dictionary<AccelType, Dictionary<DateTime, double>>;
            if (o == null)
            {
                return;
            }
            ChartControl c = (d as ChartControl);
            if (c == null)
            {
                return;
            }
            try
            {
                // Enabled axes are read from configuration on the calling thread before Invoke, so
                // the refresh uses the configuration as it was when the data was set.
                List<AccelType> shownAccelList = c.GetGraphConfigAccelDetail();
                Dictionary<AccelType, Dictionary<DateTime, double>> dic = new Dictionary<AccelType, Dictionary<DateTime, double>>(o);
                AsyncRefreshAccelDataBinding asyncRF = new AsyncRefreshAccelDataBinding(c.RefreshAccelDataBinding);
                c.Dispatcher.Invoke(asyncRF, c.BaseTime, shownAccelList, dic);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the accel types whose flag is true in GraphConfigure.DicGraphTypeDetail under
        /// GraphType.Accel, in that dictionary's key order. A null configuration, a missing entry,
        /// or an entry of another type gives an empty list, and then no accel series is drawn.
        /// </summary>
        private List<AccelType> GetGraphConfigAccelDetail()
        {
            List<AccelType> result = new List<AccelType>();
            object o = null;
            Dictionary<AccelType, bool> accelDetail = Ui.Data.GraphConfigure.DicGraphTypeDetail == null ? null :
                Ui.Data.GraphConfigure.DicGraphTypeDetail.TryGetValue(Data.GraphType.Accel, out o) ? Ui.Data.GraphConfigure.DicGraphTypeDetail[Data.GraphType.Accel] as Dictionary<AccelType, bool> : null;
            if (accelDetail != null)
            {
                foreach (AccelType accelType in accelDetail.Keys)
                {
                    if (accelDetail[accelType])
                    {
                        result.Add(accelType);
                    }
                }
            }
            return result;
        }

        private void RefreshAccelDataBinding(DateTime? baseTime, List<AccelType> shownAccelList,
            Dictionary<AccelType, Dictionary<DateTime, double>> dictionary)
        {
            // 清除目前所顯示內容.
            this.xyLineChart.Primitives.Clear();
            this.RefreshXYLineChartBasicSetting();
            if (baseTime == null)
            {
                this.xyLineChart.AxisXBaseTime = DateTime.MinValue;
            }
            else
            {
                this.xyLineChart.AxisXBaseTime = baseTime.Value;
            }

            if (dictionary != null && dictionary.Count > 0)
            {
                Dictionary<DateTime, double> localDictionary;
                // Series are drawn only for types that are both enabled in configuration and
                // present in the data, in configuration order; data for disabled types is ignored.
                foreach (AccelType item in shownAccelList)
                {
                    if (dictionary.TryGetValue(item, out localDictionary))
                    {
                        ChartPrimitive primitive = this.CreatePrimitives((int)item, baseTime, dictionary[item]);
                        this.xyLineChart.Primitives.Add(primitive);
                    }
                }
            }
            // Refresh Lines layout
            this.xyLineChart.RedrawPlotLines();
        }
        #endregion

        #region DateTimeAlarmInputData 輸出輸入報警

        private delegate void AsyncRefreshInputsDataBinding(
            DateTime? baseTime,
            List<InputsType> shownInputsList,
            Dictionary<DateTime, Dictionary<InputsType, bool>> dictionary);

        /// <summary>
        /// Has no change callback; the axis setup reads it. A shown input without an entry here
        /// gets no Y row and is never plotted.
        /// </summary>
        public static readonly DependencyProperty AlarmInputTextProperty =
            DependencyProperty.Register("AlarmInputText",
            typeof(Dictionary<InputsType, string>),
            typeof(ChartControl));

        public Dictionary<InputsType, string> AlarmInputText
        {
            get { return (Dictionary<InputsType, string>)GetValue(AlarmInputTextProperty); }
            set { SetValue(AlarmInputTextProperty, value); }
        }

        public static DependencyProperty DateTimeAlarmInputDataProperty =
            DependencyProperty.Register("DateTimeAlarmInputData",
            typeof(Dictionary<DateTime, Dictionary<InputsType, bool>>),
            typeof(ChartControl),
            new PropertyMetadata(new PropertyChangedCallback(OnDateTimeAlarmInputDataChanged)));

        public Dictionary<DateTime, Dictionary<InputsType, bool>> DateTimeAlarmInputData
        {
            get { return (Dictionary<DateTime, Dictionary<InputsType, bool>>)GetValue(DateTimeAlarmInputDataProperty); }
            set { SetValue(DateTimeAlarmInputDataProperty, value); }
        }

        private static void OnDateTimeAlarmInputDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Dictionary<DateTime, Dictionary<InputsType, bool>> o = e.NewValue as Dictionary<DateTime, Dictionary<InputsType, bool>>;
            if (o == null)
            {
                return;
            }
            ChartControl c = (d as ChartControl);
            if (c == null)
            {
                return;
            }
            try
            {
                // Shown inputs are read on the calling thread before the dispatcher call, like the
                // accel list.
                List<InputsType> shownInputsList = c.GetGraphConfigInputsDetail();
                // Copies only the outer time map; each per-time state dictionary is still shared
                // with the caller.
                Dictionary<DateTime, Dictionary<InputsType, bool>> dic = new Dictionary<DateTime, Dictionary<InputsType, bool>>(o);
                AsyncRefreshInputsDataBinding asyncRF = new AsyncRefreshInputsDataBinding(c.RefreshInputsDataBinding);
                c.Dispatcher.Invoke(asyncRF, c.BaseTime, shownInputsList, dic);
            }
            catch (Exception)
            {
            }
        }

        private void RefreshInputsDataBinding(
            DateTime? baseTime,
            List<InputsType> shownInputsList,
            Dictionary<DateTime, Dictionary<InputsType, bool>> dictionary)
        {
            #region
            // Returns when the base time and the data are the same as on the last completed
            // redraw, so a repeated call for the same window and data leaves the current plot in
            // place. New data for the same window is always drawn.
            if (baseTime == this.sameTime && dictionary == this.sameInputsData)
            {
                return;
            }
            // Returns without clearing the chart while no rows are assigned. The field stays null
            // until the Inputs axis setup has run once (in OnLoaded or an earlier refresh) or the
            // public property has been set.
            if (this.dicDynamicInputsAxisY == null)
            {
                return;
            }
            #endregion

            #region
            // 清除目前所顯示內容.
            this.xyLineChart.Primitives.Clear();
            // This call rebuilds _dicDynamicInputsAxisY from the current AlarmInputText and
            // configuration, so the copy below holds rows that match the axis labels just set.
            this.RefreshXYLineChartBasicSetting();
            if (baseTime == null)
            {
                this.xyLineChart.AxisXBaseTime = DateTime.MinValue;
            }
            else
            {
                this.xyLineChart.AxisXBaseTime = baseTime.Value;
            }
            #endregion

            #region
            // Local snapshot of the row map, used for every lookup during this redraw.
            Dictionary<InputsType, double> dicDynamicInputsAxisY = new Dictionary<InputsType, double>(this.dicDynamicInputsAxisY);

            if (dictionary != null && dictionary.Count > 0 &&
                shownInputsList != null && shownInputsList.Count > 0)
            {
				#region
                // The Inputs layout sets these to 1 and 0, so a point's Y equals its row.
                int timesBase = this.xyLineChart.AxisYBaseTimes;
                double axisYBaseValue = this.xyLineChart.AxisYBaseValue;
                DateTime axisXBaseTime = this.xyLineChart.AxisXBaseTime;
                #endregion

                #region
                // allNewPrimitives collects every run in creation order. For each shown input,
                // dicExistsPrimitive holds its open run, or null when none is open. Inputs missing
                // from shownInputsList are never found here, so their states are skipped.
                List<ChartPrimitive> allNewPrimitives = new List<ChartPrimitive>();
                Dictionary<InputsType, ChartPrimitive> dicExistsPrimitive = new Dictionary<InputsType, ChartPrimitive>();
                foreach (InputsType item in shownInputsList)
                {
                    dicExistsPrimitive.Add(item, null);
                }
                #endregion

                #region
                // Time keys are handled in the dictionary's enumeration order, and each run
                // receives points in that same order.
                foreach (DateTime dTime in dictionary.Keys)
                {
                    if (dTime < axisXBaseTime)
                    {
                        continue;
                    }

                    Dictionary<InputsType, bool> item = dictionary[dTime];
                    foreach (InputsType inputsType in item.Keys)
                    {
                        ChartPrimitive localExistsPrimitive;

                        if (dicExistsPrimitive.TryGetValue(inputsType, out localExistsPrimitive))
                        {
                            ChartPrimitive existsPrimitive = dicExistsPrimitive[inputsType];
                            // true,得到Y軸座標點.
                            double localValue;
                            // A true state for an input that has a row extends its open run, or
                            // starts a new run if none is open. A false state, or an input with no
                            // row, closes the run.
                            if (item[inputsType] && dicDynamicInputsAxisY.TryGetValue(inputsType, out localValue))
                            {
                                if (existsPrimitive == null)
                                {
                                    existsPrimitive = this.CreatePrimitive((int)inputsType);
                                    allNewPrimitives.Add(existsPrimitive);
                                }

                                TimeSpan ts = dTime.Subtract(axisXBaseTime);
                                // Example: an input on row 2 with a sample 30 s after the origin
                                // adds point (30, 2).
                                existsPrimitive.AddPoint(ts.TotalSeconds, (dicDynamicInputsAxisY[inputsType] - axisYBaseValue) * timesBase);
                                dicExistsPrimitive[inputsType] = existsPrimitive;
                            }
                            else
                            {
                                // 此點前有未完成Primitive爲此點有一點的話，則增加補齊.
                                if (existsPrimitive != null && existsPrimitive.Points.Count == 1)
                                {
                                    // A run with a single point is widened to three points 0.25 s
                                    // apart. Example: a lone point (10, 2) becomes (9.75, 2), (10,
                                    // 2), (10.25, 2). The second insert at index 2 lands after the
                                    // original point, which the first insert moved to index 1.
                                    Point p = existsPrimitive.Points[0];
                                    existsPrimitive.InsertPoint(new Point(p.X - 0.25, p.Y), 0);
                                    existsPrimitive.InsertPoint(new Point(p.X + 0.25, p.Y), 2);
                                }
                                // Closing the run makes the next true state start a separate
                                // series, so no line bridges a gap between true states. A run
                                // still open after the last sample is kept as it is, even with one
                                // point.
                                dicExistsPrimitive[inputsType] = null;
                            }
                        }
                    }
                }
                #endregion

                #region
                if (allNewPrimitives.Count > 0)
                {
                    // Runs are added to the chart only after every sample has been processed.
                    this.xyLineChart.Primitives.AddRange(allNewPrimitives);
                }
                #endregion
            }
            #endregion

            #region Refresh Lines layout
            this.xyLineChart.RedrawPlotLines();
            #endregion

            #region
            // Records this redraw for the early return at the top. This point is reached only
            // after the null check has passed.
            this.sameTime = baseTime;
            this.sameInputsData = dictionary;
            #endregion
        }

        /// <summary>
        /// Same selection as GetGraphConfigAccelDetail, but for the Inputs entry. Both the data
        /// callback and the axis setup call it, so plotted inputs and Y rows come from the same
        /// configuration entry.
        /// </summary>
        private List<InputsType> GetGraphConfigInputsDetail()
        {
            List<InputsType> result = new List<InputsType>();
            object o = null;
            Dictionary<InputsType, bool> inputsDetail = Ui.Data.GraphConfigure.DicGraphTypeDetail == null ? null :
                Ui.Data.GraphConfigure.DicGraphTypeDetail.TryGetValue(Data.GraphType.Inputs, out o) ? Ui.Data.GraphConfigure.DicGraphTypeDetail[Data.GraphType.Inputs] as Dictionary<InputsType, bool> : null;
            if (inputsDetail != null)
            {
                foreach (InputsType inputsType in inputsDetail.Keys)
                {
                    if (inputsDetail[inputsType])
                    {
                        result.Add(inputsType);
                    }
                }
            }
            return result;
        }

        #endregion

        #region DateTimeTemperatureData 溫度資料
        public static DependencyProperty DateTimeTemperatureDataProperty =
            DependencyProperty.Register("DateTimeTemperatureData", 
            typeof(Dictionary<TemperatureType, Dictionary<DateTime, double>>),
            typeof(ChartControl),
            new PropertyMetadata(new PropertyChangedCallback(OnDateTimeTemperatureDataChanged)));

        public Dictionary<TemperatureType, Dictionary<DateTime, double>> DateTimeTemperatureData
        {
            get { return (Dictionary<TemperatureType, Dictionary<DateTime, double>>)GetValue(DateTimeTemperatureDataProperty); }
            set { SetValue(DateTimeTemperatureDataProperty, value); }
        }

        private delegate void AsyncRefreshTemperatureDataBinding(DateTime? baseTime, Dictionary<TemperatureType, Dictionary<DateTime, double>> dictionary);

        private static void OnDateTimeTemperatureDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Dictionary<TemperatureType, Dictionary<DateTime, double>> o = e.NewValue as Dictionary<TemperatureType, Dictionary<DateTime, double>>;
            if (o == null)
            {
                return;
            }
            ChartControl c = (d as ChartControl);
            if (c == null)
            {
                return;
            }
            try
            {
                // Shallow copy as in the other callbacks; the inner per-type maps stay shared with
                // the caller.
                Dictionary<TemperatureType, Dictionary<DateTime, double>> dic = new Dictionary<TemperatureType, Dictionary<DateTime, double>>(o);
                AsyncRefreshTemperatureDataBinding asyncRF = new AsyncRefreshTemperatureDataBinding(c.RefreshTemperatureDataBinding);
                c.Dispatcher.Invoke(asyncRF, c.BaseTime, dic);
            }
            catch (Exception)
            {
            }
        }

        private void RefreshTemperatureDataBinding(DateTime? baseTime, Dictionary<TemperatureType, Dictionary<DateTime, double>> dictionary)
        {
            // 清除目前所顯示內容.
            this.xyLineChart.Primitives.Clear();
            this.RefreshXYLineChartBasicSetting();
            if (baseTime == null)
            {
                this.xyLineChart.AxisXBaseTime = DateTime.MinValue;
            }
            else
            {
                this.xyLineChart.AxisXBaseTime = baseTime.Value;
            }

            if (dictionary != null && dictionary.Count > 0)
            {
                // Every temperature type in the data is drawn, with no configuration filter; the
                // enum's integer value picks legend text and brush.
                foreach (TemperatureType item in dictionary.Keys)
                {
                    ChartPrimitive primitive = this.CreatePrimitives((int)item, baseTime, dictionary[item]);
                    this.xyLineChart.Primitives.Add(primitive);
                }
            }
            // Refresh Lines layout
            this.xyLineChart.RedrawPlotLines();
        }

        #endregion

        /// <summary>
        /// Makes OnLoaded's work run only once, even if Loaded fires again.
        /// </summary>
        bool _IsNotFirstLoaded = false;
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_IsNotFirstLoaded)
            {
                return;
            }
            _IsNotFirstLoaded = true;
            FrameworkElement root = this;
            // Walks up the tree through the logical Parent, or through TemplatedParent where
            // Parent is null, and stops at the first MdiChild.
            while (!(root is MdiChild))
            {
                if (root.Parent == null)
                {
                    root = root.TemplatedParent as FrameworkElement;
                }
                else
                {
                    root = root.Parent as FrameworkElement;
                }
            }

            _MdiChild = root as MdiChild;

            // Applies the axis layout on load, so the empty chart shows axes before any data
            // arrives.
            this.RefreshXYLineChartBasicSetting();
        }

        /// <summary>
        /// Resets the shared chart options on every call, then applies the layout for GraphType.
        /// Each data refresh calls this first, so changes to GraphType, ScaleType, AlarmInputText
        /// or the configuration take effect on the next data update.
        /// </summary>
        private void RefreshXYLineChartBasicSetting()
        {
            this.xyLineChart.IsLegend = false;
            this.xyLineChart.IsAxisXDrawExtMiddleGridLine = true;
            this.xyLineChart.IsAxisYDrawExtMiddleGridLine = true;
            this.xyLineChart.IsAxisXCenterGridLineBold = true;
            this.xyLineChart.IsAxisYCenterGridLineBold = true;
            this.xyLineChart.IsAxisYReplaceText = false;
            this.xyLineChart.IsAxisYReplaceBrush = false;
            this.xyLineChart.IsAxisYFullGridLine = false;
            this.xyLineChart.MinAxisX = 0;
            this.xyLineChart.MinAxisY = 0;
            // The X range is the integer value of ScaleType times 60 seconds; for example, a value
            // of 5 gives 300.
            this.xyLineChart.MaxAxisX = (int)GraphConfigure.ScaleType * 60;
            // Every layout scales Y values by 100 except Inputs, which sets the factor to 1 below.
            this.xyLineChart.AxisYBaseTimes = 100;
            if (this.GraphType == Data.GraphType.Inputs)
            {
                this.xyLineChart.IsAxisYDrawExtMiddleGridLine = false;
                this.xyLineChart.IsAxisYCenterGridLineBold = false;
                this.xyLineChart.IsAxisYReplaceText = true;
                this.xyLineChart.IsAxisYReplaceBrush = true;
                this.xyLineChart.IsAxisYFullGridLine = true;
                this.xyLineChart.AxisYBaseTimes = 1;
                this.xyLineChart.AxisYBaseValue = 0;
                // Rows start at 1, and MaxAxisY rises by 1 for each input given a row. Example:
                // two shown inputs with texts get rows 1 and 2, and MaxAxisY ends at 3.
                this.xyLineChart.MaxAxisY = 1;
                Dictionary<InputsType, string> alarmInputText = this.AlarmInputText;
                Dictionary<double, string> dicAxisYReplaceText = new Dictionary<double, string>();
                Dictionary<double, Brush> dicAxisYReplaceBrush = new Dictionary<double, Brush>();
                List<InputsType> shownInputsList = GetGraphConfigInputsDetail();
                Dictionary<InputsType, double> dicDynamicInputsAxisY = new Dictionary<InputsType, double>();
                // 設定Y軸顯示報警輸入文字.
                foreach (InputsType item in shownInputsList)
                {
                    string localText;
                    if (alarmInputText != null && alarmInputText.TryGetValue(item, out localText))
                    {
                        // Keys are the row plus AxisYBaseValue (0 here), so they equal the row.
                        // Each row gets the input's alarm text as its axis label and the input's
                        // line brush.
                        dicAxisYReplaceText.Add(this.xyLineChart.MaxAxisY + this.xyLineChart.AxisYBaseValue, alarmInputText[item]);
                        dicAxisYReplaceBrush.Add(this.xyLineChart.MaxAxisY + this.xyLineChart.AxisYBaseValue, Share.GetChartLineBrush((int)this.GraphType, (int)item));
                        dicDynamicInputsAxisY[item] = this.xyLineChart.MaxAxisY;
                        this.xyLineChart.MaxAxisY += 1;
                    }
                }
                // Replaces the row map that RefreshInputsDataBinding reads.
                this.dicDynamicInputsAxisY = dicDynamicInputsAxisY;
                this.xyLineChart.DicAxisYReplaceText = dicAxisYReplaceText;
                this.xyLineChart.DicAxisYReplaceBrush = dicAxisYReplaceBrush;
            }
            else if (this._GraphType == Data.GraphType.Accel)
            {
                this.xyLineChart.IsLegend = true;
                // Base −3 and MaxAxisY 600 cover readings from −3 to +3 after scaling by 100; a
                // reading of 1.5 plots at 450.
                this.xyLineChart.AxisYBaseValue = -3;
                this.xyLineChart.AxisYUnitText = " Gs";
                this.xyLineChart.MaxAxisY = 6 * this.xyLineChart.AxisYBaseTimes;
            }
            else if (this._GraphType == Data.GraphType.Speed)
            {
                this.xyLineChart.AxisYBaseValue = 0;
                this.xyLineChart.AxisYUnitText = " MPH";
                this.xyLineChart.MaxAxisY = 120 * this.xyLineChart.AxisYBaseTimes;
            }
            else if (this._GraphType == Data.GraphType.SysVolt)
            {
                // Base 8 and MaxAxisY 2200 cover readings from 8 to 30.
                this.xyLineChart.AxisYBaseValue = 8;
                this.xyLineChart.AxisYUnitText = " V";
                this.xyLineChart.MaxAxisY = 22 * this.xyLineChart.AxisYBaseTimes;
            }
            else if (this._GraphType == Data.GraphType.Temperature)
            {
                this.xyLineChart.IsLegend = true;
                // Base −40 and MaxAxisY 12500 cover −40 to 85; a reading of 25 plots at 6500.
                this.xyLineChart.AxisYBaseValue = -40;
                this.xyLineChart.AxisYUnitText = "° C";
                this.xyLineChart.MaxAxisY = 125 * this.xyLineChart.AxisYBaseTimes;
            }
        }

        public CopyFrameworkElementToMemoryStreamDelegateType CopyFrameworkElementToMemoryStreamDelegate;
        /// <summary>
        /// Passes plotToCopy, the requested size and the encoder to
        /// ChartUtilities.CopyFrameworkElementToMemoryStream and returns the stream it produces.
        /// </summary>
        protected MemoryStream CopyFrameworkElementToMemoryStream(double width, double height, BitmapEncoder enc)
        {
            return ChartUtilities.CopyFrameworkElementToMemoryStream(this.plotToCopy, width, height, enc);
        }
    }
}
