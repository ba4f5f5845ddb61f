using System.Windows;


namespace Ui.Systems
{
    public class ClosingEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Canceling the closing event.
        /// </summary>
        private bool _Cancel;
        /// <summary>
        /// Set to true by a handler to cancel the close. All handlers reached by the routed event
        /// share this value, so a later handler can reset it.
        /// </summary>
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ClosingEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event to use for the specified sender and argument data.</param>
        public ClosingEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }
}
