/*
 * Delegate that turns a WPF Point into display text.
 */
using System.Windows;

namespace Ui.Controls
{
    public delegate string DelegateCalculateCoordinateText(Point point);
}
