/*
 * Delegate type that takes a device type, the previous key string and the new Device.
 */
using System;
using System.Windows;
using Ui.Systems;
using Ui.SDK;

using DataLayer.Entities;
namespace Ui.Windows
{
    public delegate void AsyncDeviceHasCreatedListItem(DeviceType deviceType, String previousKey, Device newDevice);
}
