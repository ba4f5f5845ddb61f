using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// The program's expander type (the main window's video-segment and search-result panels);
    /// it looks and behaves as the framework's Expander.
    /// </summary>
    public class ExpanderEx : Expander
    {
    }
}
