using System.Windows;
using Ui.Systems;
using Ui.SDK;

namespace Ui.Windows
{
    /// <param name="device"></param>
    /// <returns>true if user did not cancel.</returns>
    public delegate bool AsyncDeviceHasCreatedWindow(Device device);
}
