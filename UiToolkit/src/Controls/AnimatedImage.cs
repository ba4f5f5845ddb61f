using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Image that plays the frames of an animated GIF (a System.Drawing bitmap, as resources
    /// give it) while it is shown; WPF's own Image shows only the first frame.
    /// </summary>
    public class AnimatedImage : Image
    {
        #region Fields
        /// <summary>
        /// GIF frame delays (PropertyTagFrameDelay): one 4-byte value per frame, in 1/100 s.
        /// </summary>
        private const int _FrameDelayId = 0x5100;
        private const int _DefaultDelay = 10;
        private readonly DispatcherTimer _Timer;
        private BitmapSource[] _Frames;
        private TimeSpan[] _Delays;
        private int _FrameIndex;
        #endregion

        #region constructor & public methods
        public AnimatedImage()
        {
            _Timer = new DispatcherTimer();
            _Timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// With isShow the image is shown and its frames play from the first, looping; without it
        /// the animation stops and the control is collapsed.
        /// </summary>
        public void AnimatedImageControl(System.Drawing.Bitmap image, bool isShow)
        {
            _Timer.Stop();
            if (!isShow)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            LoadFrames(image);
            _FrameIndex = 0;
            Source = _Frames[0];
            Visibility = Visibility.Visible;
            if (_Frames.Length > 1)
            {
                _Timer.Interval = _Delays[0];
                _Timer.Start();
            }
        }
        #endregion

        #region private methods
        private void LoadFrames(System.Drawing.Bitmap image)
        {
            FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);
            int count = image.GetFrameCount(dimension);
            byte[] delays = Array.IndexOf(image.PropertyIdList, _FrameDelayId) >= 0
                ? image.GetPropertyItem(_FrameDelayId).Value : null;

            _Frames = new BitmapSource[count];
            _Delays = new TimeSpan[count];
            for (int i = 0; i < count; i++)
            {
                image.SelectActiveFrame(dimension, i);
                _Frames[i] = ToBitmapSource(image);

                int delay = delays != null && delays.Length >= (i + 1) * 4 ? BitConverter.ToInt32(delays, i * 4) : 0;
                // Like browsers, a delay of 0 or 1 hundredth plays at the common default instead.
                _Delays[i] = TimeSpan.FromMilliseconds((delay <= 1 ? _DefaultDelay : delay) * 10);
            }
        }

        private static BitmapSource ToBitmapSource(System.Drawing.Bitmap image)
        {
            // The copy holds the active frame alone, fully composed.
            using (System.Drawing.Bitmap frame = new System.Drawing.Bitmap(image))
            using (MemoryStream stream = new MemoryStream())
            {
                frame.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }
        #endregion

        #region Handlers
        private void Timer_Tick(object sender, EventArgs e)
        {
            _FrameIndex = (_FrameIndex + 1) % _Frames.Length;
            Source = _Frames[_FrameIndex];
            _Timer.Interval = _Delays[_FrameIndex];
        }
        #endregion
    }
}
