namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represent the input type for setting special color to the input signal pane.
    /// </summary>
    public enum InputsType : uint
    {
        #region Enumeration

        /// <summary>
        /// Input type : IGN
        /// </summary>
        IGN = 1,

        /// <summary>
        /// Input type : PCB Panic
        /// </summary>
        PANIC,

        #region Four Camera

        /// <summary>
        /// Input type : Rear Window
        /// </summary>
        RW,

        /// <summary>
        /// Input type : Yard Window
        /// </summary>
        YW,

        /// <summary>
        /// Input type : Left Cabin
        /// </summary>
        LT,

        /// <summary>
        /// Input type : Right Cabin
        /// </summary>
        RT,

        #endregion Four Camera

        #region Seven Camera

        /// <summary>
        /// Input type : Spare
        /// </summary>
        SA,

        /// <summary>
        /// Input type : Back Of Vehicle
        /// </summary>
        BK,

        /// <summary>
        /// Input type : Face Down
        /// </summary>
        FD,

        /// <summary>
        /// Input type : Rear Down
        /// </summary>
        RD

        #endregion Seven Camera

        #endregion Enumeration
    }
}
