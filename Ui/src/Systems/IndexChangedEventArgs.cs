namespace Ui.Systems
{
    /// <summary>
    /// Raise before changing context of objects.
    /// </summary>
    public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);

    /// <summary>
    /// Event data for IndexChangedEventHandler.
    /// </summary>
    public class IndexChangedEventArgs : System.EventArgs
    {
    }
}
