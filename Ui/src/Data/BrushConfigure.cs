/*
 * Holds one static dictionary from BrushConfigureType to Brush shared by all callers. The getter
 * creates an empty dictionary when none is set, so assigning null makes the next read start empty.
 */
namespace Ui.Data
{
    using System.Collections.Generic;

    using System.Windows.Threading;
    using System.Windows.Media;
    
    /// <summary>
    /// Holds the shared brushes for each BrushConfigureType
    /// </summary>
    public class BrushConfigure
    {
        private static Dictionary<BrushConfigureType, Brush> _AllEventBrush;
        public static Dictionary<BrushConfigureType, Brush> AllEventBrush
        {
            get
            {
                if (_AllEventBrush == null)
                {
                    _AllEventBrush = new Dictionary<BrushConfigureType, Brush>();
                }
                return _AllEventBrush;
            }
            set { _AllEventBrush = value; }
        }
    }
}
