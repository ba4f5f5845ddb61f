/*
 * Event-handler delegate that receives a sender object and RelatedDeviceEventArgs data.
 */
using System;
using System.Windows;
using Ui.SDK;

namespace Ui.Windows
{
    public delegate void RelatedDeviceEventHandler(Object sender, RelatedDeviceEventArgs e);
}
