using System.Windows;
using System.Windows.Controls;

using DataLayer.Business;
using Ui.Systems;
using Ui.Windows;
using DataLayer.Entities;
using System.Windows.Threading;
using MapControl;

namespace Ui.Windows
{
    partial class GpsSearchingTabContentUserControl
    {
    }
}
