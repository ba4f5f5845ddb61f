/*
 * Lists three time granularities, coarsest to finest; Day is the default value.
 */
namespace UiToolkit.Controls
{
    public enum TimeScale
    {
        Day,
        Hour,
        Minute
    }
}
