namespace Ui.Controls
{
    #region Using Directive

    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    #endregion

    /// <summary>
    /// Helpers for the chart controls.
    /// </summary>
    public static class ChartUtilities
    {
        /// <summary>
        /// Lays the element out at the given size, renders it and writes the image through the
        /// given encoder into a new stream positioned at its start. Afterwards the element is
        /// handed back to its parent's layout, so on screen it returns to its own size.
        /// </summary>
        public static MemoryStream CopyFrameworkElementToMemoryStream(FrameworkElement copyTarget, double width, double height, BitmapEncoder enc)
        {
            Size size = new Size(width, height);

            // Arranged at the origin so the render holds no offset from the parent. The layout
            // pass raises SizeChanged, so a chart redraws itself for the bigger size first.
            copyTarget.Measure(size);
            copyTarget.Arrange(new Rect(size));
            copyTarget.UpdateLayout();

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(copyTarget);

            copyTarget.InvalidateMeasure();
            UIElement parent = VisualTreeHelper.GetParent(copyTarget) as UIElement;
            if (parent != null)
            {
                parent.InvalidateMeasure();
                parent.InvalidateArrange();
            }
            copyTarget.UpdateLayout();

            MemoryStream memoryStream = new MemoryStream();
            enc.Frames.Add(BitmapFrame.Create(bitmap));
            enc.Save(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
