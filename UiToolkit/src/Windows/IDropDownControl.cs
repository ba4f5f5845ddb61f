using System.Windows.Controls.Primitives;

namespace UiToolkit.Windows
{
    /// <summary>
    /// Indicates a control has a dropdown control that can be opened and closed through data binding.
    /// </summary>
    public interface IDropDownControl
    {
        /// <summary>
        /// Gets the popup that contains the dropdown control.
        /// </summary>
        Popup DropDownPopup { get; }

        /// <summary>
        /// Gets or sets whether the dropdown is open.
        /// </summary>
        bool IsDropDownOpen { get; set; }

        /// <summary>
        /// Gets or sets whether the dropdown context menu is open.
        /// </summary>
        bool IsContextMenuOpened { get; set; }
    }
}
