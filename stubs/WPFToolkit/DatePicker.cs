// Stands in for the WPF Toolkit's DatePicker (Microsoft.Windows.Controls.DatePicker, assembly
// WPFToolkit), which no package registry serves: the framework's own DatePicker under that name.
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
