/*
 * Names a speed direction; None comes first, so it is the default value.
 */
namespace UiToolkit.Controls
{
    public enum SpeedDirection
    {
        None,
        Forward,
        Reverse
    }
}
