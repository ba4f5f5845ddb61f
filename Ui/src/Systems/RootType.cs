/*
 * Two-member enum for a root kind, SpecialFolder as 0 and Path as 1.
 */
namespace Ui.Systems
{
    public enum RootType
    {
        SpecialFolder = 0,
        Path = 1,
    }
}
