namespace Ui.Systems
{
    /// <summary>
    /// Raise before changing context of objects.
    /// </summary>
    public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);
}

namespace Ui.Systems
{
    /// <summary>
    /// Data of the IndexChangedEventHandler event.
    /// </summary>
    public class IndexChangedEventArgs : System.EventArgs
    {
    }
}
