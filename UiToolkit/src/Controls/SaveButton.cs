using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Button at either end of the player slider that sets that end of the save range.
    /// </summary>
    public class SaveButton : Button
    {
        static SaveButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SaveButton), new FrameworkPropertyMetadata(typeof(SaveButton)));
        }
    }
}
