/*
 * Formats composite strings with the invariant culture, so numbers and dates come out the same
 * whatever the current culture is.
 */
using System.Net.Sockets;
using System.Globalization;

namespace Ui.Systems
{
    internal static class InvariantString
    {
        public static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
