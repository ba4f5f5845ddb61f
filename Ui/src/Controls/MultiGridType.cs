/*
 * Layout choices for the multi-channel grid, stored as consecutive integers from None = 0 through
 * Wide_15B = 24.
 */
namespace Ui.Controls
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the layout of the multi-channel grid.
    /// </summary>
    public enum MultiGridType
    {
        #region Enumeration

        /// <summary>
        /// The values are sequential, so inserting or reordering members shifts every later number
        /// and changes what any stored or cast value means.
        /// </summary>
        None = 0,
        Narrow_1 = 1,
        Narrow_4 = 2,
        Narrow_6 = 3,
        Narrow_7 = 4,
        Narrow_8 = 5,
        Narrow_9 = 6,
        Narrow_10 = 7,
        Narrow_11 = 8,
        Narrow_13 = 9,
        Narrow_16 = 10,
        Narrow_18 = 11,
        Wide_3 = 12,
        Wide_4 = 13,
        Wide_6 = 14,
        Wide_7 = 15,
        Wide_8 = 16,
        Wide_9A = 17,
        Wide_9B = 18,
        Wide_10 = 19,
        Wide_11 = 20,
        Wide_12A = 21,
        Wide_12B = 22,
        Wide_15A = 23,
        Wide_15B = 24

        #endregion Enumeration
    }
}
