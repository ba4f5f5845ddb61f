using System;

namespace UiToolkit.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time of day as the player controls show it: HH:mm:ss.
        /// </summary>
        public static string ConvertToTimeFormat(this DateTime time)
        {
            return time.ToString("HH:mm:ss");
        }
    }
}
