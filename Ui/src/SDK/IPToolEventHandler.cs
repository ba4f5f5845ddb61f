using System;


namespace Ui.SDK
{
    /// <summary>
    /// Represents the method that will handle the search device.
    /// </summary>
    public delegate void IPToolEventHandler(Object sender, IPToolEventArgs e);
}
