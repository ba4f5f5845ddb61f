/*
 * Every call to RedrawPlotLines throws the whole drawing away and builds it again. It first works
 * out the grid values of both axes, then creates and measures the labels. The label sizes decide
 * the margins around the plot area. Grid lines and primitives go on an inner canvas that is moved
 * onto that area and clipped to it, while labels, axes and legend go on the outer canvas. ToPixelX
 * and ToPixelY map chart units to pixels inside the plot area. GetHorizontalLineMaxDistance
 * repeats the Y grid calculation and uses the plot height kept from the last successful redraw.
 */
namespace Ui.Controls
{
    #region Using Directive

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    #endregion

    /// <summary>
    /// A line chart drawn with WPF shapes. X is in seconds from AxisXBaseTime and is labelled as a
    /// time of day; Y is in plotted units, labelled as Y / AxisYBaseTimes + AxisYBaseValue with
    /// AxisYUnitText, or with the replaced texts and brushes. Settings take effect on the next
    /// RedrawPlotLines, which also runs on load and on every size change.
    /// </summary>
    public class XYLineChart : UserControl
    {
        #region Fields

        // Number of spaces between the labelled grid lines of each axis. It is even, so the
        // centre of the axis always falls on a grid line.
        private const int AxisXDivisions = 4;
        private const int AxisYDivisions = 4;
        /// <summary>
        /// Pixels between a label and the plot edge. It is also used as the gap after a legend
        /// sample and as the legend's padding.
        /// </summary>
        private const double LabelGap = 4;
        /// <summary>
        /// Pixels between the legend and the top-right corner of the plot area.
        /// </summary>
        private const double LegendInset = 4;
        private const string AxisXTimeFormat = "HH:mm:ss";

        /// <summary>
        /// A semi-transparent grey shared by every chart for grid lines and the legend border. It
        /// is frozen so that it cannot change and can be shared across threads.
        /// </summary>
        private static readonly Brush GridLineBrush;

        /// <summary>
        /// Holds the labels, the two axis lines, the legend and _PlotCanvas, all in the control's
        /// own pixel coordinates.
        /// </summary>
        private Canvas _RootCanvas;
        /// <summary>
        /// Placed over the plot area and clipped to it, so grid lines and any primitive points
        /// outside the axis ranges are cut off at its edges.
        /// </summary>
        private Canvas _PlotCanvas;
        /// <summary>
        /// Stays 0 until the first redraw that leaves room for a plot area. A later redraw that is
        /// too small keeps the old value.
        /// </summary>
        private double _PlotHeight = 0;

        private List<ChartPrimitive> _Primitives = new List<ChartPrimitive>();
        /// <summary>
        /// The defaults give both axes a range of 1, so a chart with nothing set still passes the
        /// range checks in RedrawPlotLines.
        /// </summary>
        private double _MinAxisX = 0;
        private double _MaxAxisX = 1;
        private double _MinAxisY = 0;
        private double _MaxAxisY = 1;
        private DateTime _AxisXBaseTime = DateTime.MinValue;
        /// <summary>
        /// With 0 nothing is drawn, because RedrawPlotLines returns early. A negative value still
        /// labels, but IsAxisYFullGridLine then falls back to equal divisions.
        /// </summary>
        private int _AxisYBaseTimes = 1;
        private double _AxisYBaseValue = 0;
        private string _AxisYUnitText = string.Empty;
        private Dictionary<double, string> _DicAxisYReplaceText = new Dictionary<double, string>();
        private Dictionary<double, Brush> _DicAxisYReplaceBrush = new Dictionary<double, Brush>();
        private bool _IsLegend = false;
        private bool _IsAxisXCenterGridLineBold = false;
        private bool _IsAxisYCenterGridLineBold = false;
        private bool _IsAxisXDrawExtMiddleGridLine = false;
        private bool _IsAxisYDrawExtMiddleGridLine = false;
        private bool _IsAxisYFullGridLine = false;
        private bool _IsAxisYReplaceText = false;
        private bool _IsAxisYReplaceBrush = false;

        #endregion

        static XYLineChart()
        {
            GridLineBrush = new SolidColorBrush(Color.FromArgb(0xA0, 0x80, 0x80, 0x80));
            GridLineBrush.Freeze();
        }

        public XYLineChart()
        {
            _PlotCanvas = new Canvas();
            _PlotCanvas.ClipToBounds = true;
            _RootCanvas = new Canvas();
            _RootCanvas.Children.Add(_PlotCanvas);
            this.Content = _RootCanvas;
            // Snapping keeps the one-pixel grid and axis lines sharp instead of blurred across two
            // pixel rows.
            this.SnapsToDevicePixels = true;

            // Drawing depends on ActualWidth and ActualHeight, so it waits for Loaded. A
            // SizeChanged also redraws, which is what lets CopyFrameworkElementToMemoryStream
            // render the chart at a new size.
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RedrawPlotLines();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawPlotLines();
        }

        #region Setter And Getter

        /// <summary>
        /// The lines drawn, in drawing order.
        /// </summary>
        public List<ChartPrimitive> Primitives
        {
            // This is the live list. Adding or removing lines shows only after the next
            // RedrawPlotLines.
            get { return _Primitives; }
        }

        public double MinAxisX
        {
            get { return _MinAxisX; }
            // Not checked here. If MaxAxisX is not above MinAxisX, RedrawPlotLines draws nothing.
            set { _MinAxisX = value; }
        }

        public double MaxAxisX
        {
            get { return _MaxAxisX; }
            set { _MaxAxisX = value; }
        }

        public double MinAxisY
        {
            get { return _MinAxisY; }
            // Not checked here. If MaxAxisY is not above MinAxisY, RedrawPlotLines draws nothing
            // and GetHorizontalLineMaxDistance returns 0.
            set { _MinAxisY = value; }
        }

        public double MaxAxisY
        {
            get { return _MaxAxisY; }
            set { _MaxAxisY = value; }
        }

        /// <summary>
        /// The time at X = 0.
        /// </summary>
        public DateTime AxisXBaseTime
        {
            get { return _AxisXBaseTime; }
            set { _AxisXBaseTime = value; }
        }

        /// <summary>
        /// Plotted units per unit of value on the Y axis.
        /// </summary>
        public int AxisYBaseTimes
        {
            get { return _AxisYBaseTimes; }
            // For example, with 10 and a base value of 0, a plotted Y of 250 is labelled 25.
            set { _AxisYBaseTimes = value; }
        }

        /// <summary>
        /// The value at Y = 0.
        /// </summary>
        public double AxisYBaseValue
        {
            get { return _AxisYBaseValue; }
            set { _AxisYBaseValue = value; }
        }

        /// <summary>
        /// Appended to each numeric Y label.
        /// </summary>
        public string AxisYUnitText
        {
            get { return _AxisYUnitText; }
            set { _AxisYUnitText = value; }
        }

        /// <summary>
        /// Y label texts by value, used instead of the numbers when IsAxisYReplaceText is set.
        /// </summary>
        public Dictionary<double, string> DicAxisYReplaceText
        {
            get { return _DicAxisYReplaceText; }
            // Keys must equal the label value exactly as computed by y / AxisYBaseTimes +
            // AxisYBaseValue, since the lookup is an exact double comparison.
            set { _DicAxisYReplaceText = value; }
        }

        /// <summary>
        /// Y label brushes by value, used when IsAxisYReplaceBrush is set.
        /// </summary>
        public Dictionary<double, Brush> DicAxisYReplaceBrush
        {
            get { return _DicAxisYReplaceBrush; }
            set { _DicAxisYReplaceBrush = value; }
        }

        public bool IsLegend
        {
            get { return _IsLegend; }
            set { _IsLegend = value; }
        }

        public bool IsAxisXCenterGridLineBold
        {
            get { return _IsAxisXCenterGridLineBold; }
            set { _IsAxisXCenterGridLineBold = value; }
        }

        public bool IsAxisYCenterGridLineBold
        {
            get { return _IsAxisYCenterGridLineBold; }
            set { _IsAxisYCenterGridLineBold = value; }
        }

        /// <summary>
        /// Draws a dashed grid line halfway between each pair of labelled vertical grid lines.
        /// </summary>
        public bool IsAxisXDrawExtMiddleGridLine
        {
            get { return _IsAxisXDrawExtMiddleGridLine; }
            set { _IsAxisXDrawExtMiddleGridLine = value; }
        }

        /// <summary>
        /// Draws a dashed grid line halfway between each pair of labelled horizontal grid lines.
        /// </summary>
        public bool IsAxisYDrawExtMiddleGridLine
        {
            get { return _IsAxisYDrawExtMiddleGridLine; }
            set { _IsAxisYDrawExtMiddleGridLine = value; }
        }

        /// <summary>
        /// Puts a labelled horizontal grid line at every unit of value (every AxisYBaseTimes
        /// plotted units) instead of dividing the axis into equal parts.
        /// </summary>
        public bool IsAxisYFullGridLine
        {
            get { return _IsAxisYFullGridLine; }
            set { _IsAxisYFullGridLine = value; }
        }

        public bool IsAxisYReplaceText
        {
            get { return _IsAxisYReplaceText; }
            set { _IsAxisYReplaceText = value; }
        }

        public bool IsAxisYReplaceBrush
        {
            get { return _IsAxisYReplaceBrush; }
            set { _IsAxisYReplaceBrush = value; }
        }

        #endregion

        #region Grid Lines

        /// <summary>
        /// Returns divisions + 1 values, both ends included. For example, min 0, max 100 and 4
        /// divisions give 0, 25, 50, 75, 100.
        /// </summary>
        private static List<double> GetDividedLineValues(double min, double max, int divisions)
        {
            List<double> result = new List<double>();
            for (int i = 0; i <= divisions; i++)
            {
                result.Add(min + (max - min) * i / divisions);
            }
            return result;
        }

        /// <summary>
        /// Gives one midpoint for each neighbouring pair, so n values give n - 1 midpoints. Fewer
        /// than two values give an empty list.
        /// </summary>
        private static List<double> GetMiddleLineValues(List<double> lineValues)
        {
            List<double> result = new List<double>();
            for (int i = 1; i < lineValues.Count; i++)
            {
                result.Add((lineValues[i - 1] + lineValues[i]) / 2);
            }
            return result;
        }

        /// <summary>
        /// The tolerance scales with the range so that rounding in the divided values still
        /// matches. For 0 to 100, the value 50 counts as the centre and 25 does not.
        /// </summary>
        private static bool IsCenterValue(double value, double min, double max)
        {
            return Math.Abs(value - (min + max) / 2) <= (max - min) * 1e-9;
        }

        private List<double> GetAxisXLineValues()
        {
            return GetDividedLineValues(_MinAxisX, _MaxAxisX, AxisXDivisions);
        }

        private List<double> GetAxisYLineValues()
        {
            // Equal divisions are used unless full grid lines are on with a positive
            // AxisYBaseTimes.
            if (!_IsAxisYFullGridLine || _AxisYBaseTimes <= 0)
            {
                return GetDividedLineValues(_MinAxisY, _MaxAxisY, AxisYDivisions);
            }
            List<double> result = new List<double>();
            // Counts the whole steps that fit in the range. For 0 to 250 with a step of 100, the
            // count is floor(2.5) = 2, giving lines at 0, 100 and 200, so the top edge gets no
            // line. The small epsilon stops an exact multiple such as 300 from rounding down to 2.
            int count = (int)Math.Floor((_MaxAxisY - _MinAxisY) / _AxisYBaseTimes + 1e-9);
            for (int i = 0; i <= count; i++)
            {
                result.Add(_MinAxisY + (double)i * _AxisYBaseTimes);
            }
            return result;
        }

        /// <summary>
        /// The largest distance, in pixels, between two neighbouring horizontal grid lines for the
        /// current Y settings and the height of the last drawn plot area; 0 before the chart has
        /// been laid out.
        /// </summary>
        public double GetHorizontalLineMaxDistance()
        {
            // Before any plot area has been drawn, the whole control height is used. That height
            // also includes the room kept for labels.
            double height = _PlotHeight > 0 ? _PlotHeight : this.ActualHeight;
            if (height <= 0 || _MaxAxisY <= _MinAxisY)
            {
                return 0;
            }
            List<double> lineValues = GetAxisYLineValues();
            if (_IsAxisYDrawExtMiddleGridLine)
            {
                // Midpoints are taken from a fresh list, then merged in and sorted so that
                // neighbours are adjacent. For 0 to 100 in 4 divisions, the spacing falls from 25
                // to 12.5.
                lineValues.AddRange(GetMiddleLineValues(GetAxisYLineValues()));
            }
            lineValues.Sort();
            double maxDistance = 0;
            for (int i = 1; i < lineValues.Count; i++)
            {
                maxDistance = Math.Max(maxDistance, lineValues[i] - lineValues[i - 1]);
            }
            // Converts the value spacing to pixels. A spacing of 12.5 over a range of 100 on a
            // 200-pixel plot gives 25.
            return maxDistance * height / (_MaxAxisY - _MinAxisY);
        }

        #endregion

        #region Draw

        private double ToPixelX(double x, double width)
        {
            // For example, with an axis from 0 to 3600 on a 400-pixel plot, x = 900 maps to 100.
            return (x - _MinAxisX) / (_MaxAxisX - _MinAxisX) * width;
        }

        private double ToPixelY(double y, double height)
        {
            // Y is flipped because canvas Y grows downward: MaxAxisY maps to 0 at the top and
            // MinAxisY maps to height at the bottom.
            return (_MaxAxisY - y) / (_MaxAxisY - _MinAxisY) * height;
        }

        /// <summary>
        /// Adds a label to the drawing and measures it there, so its size comes from the font the
        /// chart passes on to it.
        /// </summary>
        private TextBlock CreateLabel(string text)
        {
            TextBlock label = new TextBlock();
            label.Text = text;
            _RootCanvas.Children.Add(label);
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return label;
        }

        private TextBlock CreateAxisYLabel(double y)
        {
            // The same value is the key for both replacement dictionaries, so text and brush are
            // looked up for one value.
            double value = y / _AxisYBaseTimes + _AxisYBaseValue;
            string text;
            if (_IsAxisYReplaceText)
            {
                // Values without a replaced text stay unlabelled.
                if (_DicAxisYReplaceText == null || !_DicAxisYReplaceText.TryGetValue(value, out text))
                {
                    text = string.Empty;
                }
            }
            else
            {
                // Shows at most two decimals: 3 gives "3" and 2.5 gives "2.5", followed by the
                // unit text.
                text = value.ToString("0.##") + _AxisYUnitText;
            }
            TextBlock label = CreateLabel(text);
            Brush brush;
            // A value without a brush entry keeps the foreground it inherits from the chart.
            if (_IsAxisYReplaceBrush && _DicAxisYReplaceBrush != null && _DicAxisYReplaceBrush.TryGetValue(value, out brush))
            {
                label.Foreground = brush;
            }
            return label;
        }

        private void AddGridLine(double x1, double y1, double x2, double y2, double thickness, bool dashed)
        {
            Line line = new Line();
            line.X1 = x1;
            line.Y1 = y1;
            line.X2 = x2;
            line.Y2 = y2;
            line.Stroke = GridLineBrush;
            line.StrokeThickness = thickness;
            if (dashed)
            {
                // Dash and gap lengths are multiples of the stroke thickness, so this means two
                // thicknesses on and two off.
                line.StrokeDashArray = new DoubleCollection(new double[] { 2, 2 });
            }
            // Grid line coordinates are relative to the plot area, not to the whole control.
            _PlotCanvas.Children.Add(line);
        }

        /// <summary>
        /// Clears the drawing and lays out the axes, grid lines, labels, every primitive and the
        /// legend again from the current settings and size.
        /// </summary>
        public void RedrawPlotLines()
        {
            // Clearing the root canvas also detaches the plot canvas. Adding it back first keeps
            // it at the bottom, so labels, axes and legend draw above it.
            _PlotCanvas.Children.Clear();
            _RootCanvas.Children.Clear();
            _RootCanvas.Children.Add(_PlotCanvas);

            double totalWidth = this.ActualWidth;
            double totalHeight = this.ActualHeight;
            // A zero AxisYBaseTimes would divide by zero in the Y labels, and an empty or reversed
            // range would divide by zero in ToPixelX and ToPixelY.
            if (totalWidth <= 0 || totalHeight <= 0 || _MaxAxisX <= _MinAxisX || _MaxAxisY <= _MinAxisY || _AxisYBaseTimes == 0)
            {
                return;
            }

            #region Labels and plot area

            List<double> xLineValues = GetAxisXLineValues();
            List<double> yLineValues = GetAxisYLineValues();

            List<TextBlock> xLabels = new List<TextBlock>();
            double xLabelHeight = 0;
            foreach (double x in xLineValues)
            {
                // Each X grid value is taken as seconds after AxisXBaseTime and shown as a time of
                // day.
                TextBlock label = CreateLabel(_AxisXBaseTime.AddSeconds(x).ToString(AxisXTimeFormat));
                xLabelHeight = Math.Max(xLabelHeight, label.DesiredSize.Height);
                xLabels.Add(label);
            }

            List<TextBlock> yLabels = new List<TextBlock>();
            double yLabelWidth = 0;
            double yLabelHeight = 0;
            foreach (double y in yLineValues)
            {
                TextBlock label = CreateAxisYLabel(y);
                yLabelWidth = Math.Max(yLabelWidth, label.DesiredSize.Width);
                yLabelHeight = Math.Max(yLabelHeight, label.DesiredSize.Height);
                yLabels.Add(label);
            }

            // Room is left for half of the top Y label above the plot and half of the first and
            // last X labels beside it, since these are centred on the plot's edges.
            double left = Math.Max(yLabelWidth + LabelGap, xLabels.Count > 0 ? xLabels[0].DesiredSize.Width / 2 : 0);
            double top = yLabelHeight / 2;
            double right = xLabels.Count > 0 ? xLabels[xLabels.Count - 1].DesiredSize.Width / 2 : 0;
            double bottom = xLabelHeight + LabelGap;
            double width = totalWidth - left - right;
            double height = totalHeight - top - bottom;
            // The control is too small for the labels. The labels already added are removed so
            // that no half-laid-out drawing is left.
            if (width <= 0 || height <= 0)
            {
                _RootCanvas.Children.Clear();
                _RootCanvas.Children.Add(_PlotCanvas);
                return;
            }
            _PlotHeight = height;

            Canvas.SetLeft(_PlotCanvas, left);
            Canvas.SetTop(_PlotCanvas, top);
            _PlotCanvas.Width = width;
            _PlotCanvas.Height = height;

            for (int i = 0; i < xLabels.Count; i++)
            {
                TextBlock label = xLabels[i];
                // Centres each X label under its grid line.
                Canvas.SetLeft(label, left + ToPixelX(xLineValues[i], width) - label.DesiredSize.Width / 2);
                Canvas.SetTop(label, top + height + LabelGap);
            }

            for (int i = 0; i < yLabels.Count; i++)
            {
                TextBlock label = yLabels[i];
                // Right-aligns each Y label against the gap left of the plot and centres it
                // vertically on its grid line.
                Canvas.SetLeft(label, left - LabelGap - label.DesiredSize.Width);
                Canvas.SetTop(label, top + ToPixelY(yLineValues[i], height) - label.DesiredSize.Height / 2);
            }

            #endregion

            #region Grid lines and axes

            foreach (double x in xLineValues)
            {
                // Only the grid line at the centre of the range is drawn two pixels thick. With
                // the four equal divisions, that is the third of the five lines.
                bool bold = _IsAxisXCenterGridLineBold && IsCenterValue(x, _MinAxisX, _MaxAxisX);
                double pixelX = ToPixelX(x, width);
                AddGridLine(pixelX, 0, pixelX, height, bold ? 2 : 1, false);
            }
            if (_IsAxisXDrawExtMiddleGridLine)
            {
                foreach (double x in GetMiddleLineValues(xLineValues))
                {
                    double pixelX = ToPixelX(x, width);
                    AddGridLine(pixelX, 0, pixelX, height, 1, true);
                }
            }

            foreach (double y in yLineValues)
            {
                bool bold = _IsAxisYCenterGridLineBold && IsCenterValue(y, _MinAxisY, _MaxAxisY);
                double pixelY = ToPixelY(y, height);
                AddGridLine(0, pixelY, width, pixelY, bold ? 2 : 1, false);
            }
            if (_IsAxisYDrawExtMiddleGridLine)
            {
                foreach (double y in GetMiddleLineValues(yLineValues))
                {
                    double pixelY = ToPixelY(y, height);
                    AddGridLine(0, pixelY, width, pixelY, 1, true);
                }
            }

            // The axes go on the root canvas in control coordinates, along the left and bottom
            // edges of the plot area, and use the chart's Foreground brush.
            Line axisY = new Line();
            axisY.X1 = left;
            axisY.Y1 = top;
            axisY.X2 = left;
            axisY.Y2 = top + height;
            axisY.Stroke = this.Foreground;
            axisY.StrokeThickness = 1;
            _RootCanvas.Children.Add(axisY);

            Line axisX = new Line();
            axisX.X1 = left;
            axisX.Y1 = top + height;
            axisX.X2 = left + width;
            axisX.Y2 = top + height;
            axisX.Stroke = this.Foreground;
            axisX.StrokeThickness = 1;
            _RootCanvas.Children.Add(axisX);

            #endregion

            #region Primitives

            foreach (ChartPrimitive primitive in _Primitives)
            {
                if (primitive.Points.Count == 0)
                {
                    // A line with no points is skipped. A filled shape would otherwise fail,
                    // because it reads the first and last points.
                    continue;
                }
                PointCollection points = new PointCollection();
                foreach (Point point in primitive.Points)
                {
                    // Points are not limited to the axis ranges. Anything outside is cut off by
                    // the plot canvas's clipping.
                    points.Add(new Point(ToPixelX(point.X, width), ToPixelY(point.Y, height)));
                }
                Shape shape;
                if (primitive.Filled)
                {
                    // Closed down to the bottom of the Y axis under the last and first points.
                    points.Add(new Point(points[points.Count - 1].X, height));
                    points.Add(new Point(points[0].X, height));
                    Polygon polygon = new Polygon();
                    polygon.Points = points;
                    polygon.Fill = primitive.brush;
                    shape = polygon;
                }
                else
                {
                    Polyline polyline = new Polyline();
                    polyline.Points = points;
                    shape = polyline;
                }
                shape.Stroke = primitive.brush;
                shape.StrokeThickness = primitive.LineThickness;
                // Round joins avoid sharp spikes where a thick line turns sharply.
                shape.StrokeLineJoin = PenLineJoin.Round;
                _PlotCanvas.Children.Add(shape);
            }

            #endregion

            #region Legend

            if (_IsLegend)
            {
                // One entry per label, so lines that share a label share an entry.
                StackPanel entries = new StackPanel();
                List<string> shownLabels = new List<string>();
                foreach (ChartPrimitive primitive in _Primitives)
                {
                    // A primitive with a null or empty label gets no legend entry, and for a
                    // repeated label only the first primitive's brush and thickness are shown.
                    if (string.IsNullOrEmpty(primitive.Label) || shownLabels.Contains(primitive.Label))
                    {
                        continue;
                    }
                    shownLabels.Add(primitive.Label);

                    StackPanel entry = new StackPanel();
                    entry.Orientation = Orientation.Horizontal;
                    Rectangle sample = new Rectangle();
                    sample.Width = 16;
                    // The sample is at least two pixels high so that thin lines stay visible in
                    // the legend.
                    sample.Height = Math.Max(2, primitive.LineThickness);
                    sample.Fill = primitive.brush;
                    sample.VerticalAlignment = VerticalAlignment.Center;
                    sample.Margin = new Thickness(0, 0, LabelGap, 0);
                    entry.Children.Add(sample);
                    TextBlock text = new TextBlock();
                    text.Text = primitive.Label;
                    entry.Children.Add(text);
                    entries.Children.Add(entry);
                }

                if (entries.Children.Count > 0)
                {
                    Border legend = new Border();
                    // A half-transparent black background lets the lines under the legend show
                    // through.
                    legend.Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
                    legend.BorderBrush = GridLineBrush;
                    legend.BorderThickness = new Thickness(1);
                    legend.Padding = new Thickness(LabelGap);
                    legend.Child = entries;
                    _RootCanvas.Children.Add(legend);
                    // Measured after it joins the canvas so that its width, taken from the
                    // inherited font, can right-align it inside the plot area.
                    legend.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    Canvas.SetLeft(legend, left + width - legend.DesiredSize.Width - LegendInset);
                    Canvas.SetTop(legend, top + LegendInset);
                }
            }

            #endregion
        }

        #endregion
    }
}
