namespace Ui.Windows
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the month of a year. The value is the month number, 1 to 12.
    /// </summary>
    public enum MonthType
    {
        #region Enumeration

        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12

        #endregion Enumeration
    }
}
