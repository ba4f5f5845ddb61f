namespace Ui.Systems
{
    /// <summary>
    /// Raise before changing context of objects.
    /// </summary>
    public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);
}
