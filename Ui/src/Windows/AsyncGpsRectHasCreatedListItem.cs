/*
 * Delegate type that takes a GpsRect and returns a Boolean result.
 */
using System;
using System.Windows;
using Ui.Systems;

using DataLayer.Entities;

namespace Ui.Windows
{
    public delegate Boolean AsyncGpsRectHasCreatedListItem(GpsRect gpsRect);
}
