namespace Ui.Controls
{
    #region Using Directive

    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// One line of an XYLineChart. The points are in chart units (X in seconds from the chart's
    /// base time, Y already scaled by the chart's Y base value and times), in drawing order.
    /// </summary>
    public class ChartPrimitive
    {
        private List<Point> _Points = new List<Point>();
        private string _Label = string.Empty;
        private double _LineThickness = 1;
        private bool _Filled = false;

        /// <summary>
        /// Line and fill colour.
        /// </summary>
        public Brush brush = Brushes.Black;

        public List<Point> Points
        {
            get { return _Points; }
        }

        /// <summary>
        /// Text shown for the line in the chart's legend.
        /// </summary>
        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        public double LineThickness
        {
            get { return _LineThickness; }
            set { _LineThickness = value; }
        }

        /// <summary>
        /// When true the area between the line and the bottom of the Y axis is filled with the
        /// brush.
        /// </summary>
        public bool Filled
        {
            get { return _Filled; }
            set { _Filled = value; }
        }

        public void AddPoint(double x, double y)
        {
            _Points.Add(new Point(x, y));
        }

        public void InsertPoint(Point point, int index)
        {
            _Points.Insert(index, point);
        }
    }
}
