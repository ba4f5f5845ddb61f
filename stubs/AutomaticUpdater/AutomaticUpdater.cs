// Stands in for wyDay's AutomaticUpdater control (wyDay.Controls), whose update client and update
// server are not part of this project: a plain element that never finds an update.
using System;
using System.Windows;

namespace wyDay.Controls
{
    public class AutomaticUpdater : FrameworkElement
    {
        /// <summary>
        /// Always false: no update is ever being installed, so the window runs its own setup at once.
        /// </summary>
        public bool ClosingForInstall
        {
            get { return false; }
        }

        /// <summary>
        /// Never raised: closing the program for an install never starts.
        /// </summary>
        public event EventHandler ClosingAborted
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Never raised: no update check is ever made.
        /// </summary>
        public event EventHandler BeforeChecking
        {
            add { }
            remove { }
        }
    }
}
