namespace Ui.SDK
{
    /// <summary>
    /// Represent the method that buffer status changed.
    /// </summary>
    public delegate void BufferEventHandler(object sender, BufferEventArgs e);
}
