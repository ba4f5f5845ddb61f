/*
 * Declares the handler signature for events carrying TimeSelectedChangedRoutedEventArgs.
 */
using System.Windows;

namespace UiToolkit.Controls
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);
}
