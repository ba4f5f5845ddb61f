/*
 * Delegate that takes a width, a height and a bitmap encoder and returns a MemoryStream.
 */
namespace Ui.Controls
{
    #region Using Directive

    using System.IO;
    using System.Windows.Media.Imaging;

    #endregion

    public delegate MemoryStream CopyFrameworkElementToMemoryStreamDelegateType(double width, double height, System.Windows.Media.Imaging.BitmapEncoder enc);
}
