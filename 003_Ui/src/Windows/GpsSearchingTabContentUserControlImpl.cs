using System.Windows;
using System.Windows.Controls;

using Entities = DataLayer.Entities.ObjectQuery;
using Jeeno.WPFToolkit.DataVisualization.Charting;
using DataLayer.Business;
using Ui.Systems;
using R4Subscriber;
using Ui.Windows;
using DataLayer.Entities;
using System.Windows.Threading;
using VelbeTor;
using VALRADOR_Security;
using UiToolkit.Mask;

namespace Ui.Windows
{
    partial class GpsSearchingTabContentUserControl
    {
    }
}
