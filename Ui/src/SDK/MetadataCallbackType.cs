/*
 * Internal enum whose sole member is 1, leaving 0 unnamed.
 */
namespace Ui.SDK
{
    internal enum MetadataCallbackType
    {
		 META_TYPE_LUKE  = 1,
    }
}
