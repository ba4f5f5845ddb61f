using System.Windows;
using Ui.SDK;

namespace Ui.Windows
{
    /// <summary>
    /// Routed event data for a device source that a window chose or deleted: the device and a
    /// tag (whether the source opens a view right away). Handled keeps the raising window open.
    /// </summary>
    public class RelatedDeviceEventArgs : RoutedEventArgs
    {
        #region Member Variables

        private Device _Device;
        private object _Tag;

        #endregion Member Variables

        #region Properties

        public Device Device
        {
            get
            {
                return _Device;
            }
        }

        public object Tag
        {
            get
            {
                return _Tag;
            }
        }

        #endregion Properties

        public RelatedDeviceEventArgs(RoutedEvent routedEvent, Device device)
            : base(routedEvent)
        {
            _Device = device;
        }

        public RelatedDeviceEventArgs(RoutedEvent routedEvent, Device device, object tag)
            : this(routedEvent, device)
        {
            _Tag = tag;
        }
    }
}
