namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the method that will handle the decoded status.
    /// </summary>
    public delegate void DecodedEventHandler(object sender, StatusEventArgs e);
}
