namespace Ui.Controls
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represent the method that handle the blur event.
    /// </summary>
    public delegate void BlurEventHandler(object sender, BlurEventArgs e);
}
