/*
 * Single-method contract that takes a list of strings and returns a bool.
 */
namespace Ui
{
    using System.Collections.Generic;

    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
