/*
 * Holds a string constant, UnitTestSymbol, visible only inside this assembly.
 */
using System.Windows;

namespace UiToolkit.Core
{
    internal static class Globals
    {
        internal const string UnitTestSymbol = "UNIT_TESTS";
    }
}
