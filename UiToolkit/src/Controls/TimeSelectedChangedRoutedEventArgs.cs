using System;
using System.Windows;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Data of the routed notice raised when the selected time changes.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan? oldTime, TimeSpan? newTime)
            : base(routedEvent)
        {
            OldTime = oldTime;
            NewTime = newTime;
        }

        public TimeSpan? OldTime { get; private set; }

        public TimeSpan? NewTime { get; private set; }
    }
}
