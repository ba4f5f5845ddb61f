/*
 * Shows a MessageBoxDialog and returns the button the user chose. Every public Show overload
 * forwards to ShowInternal and fills any argument it lacks: an empty caption, the OK button, no
 * icon and OK as the default result. Overloads that take an owner also read whether that owner is
 * topmost, so the dialog can match it. ShowInternal centres the dialog on the owner when one is
 * given and on the screen otherwise. UseSystemLocalizedString keeps a settable flag, but its
 * getter reads false on OS major version 6 or later whatever was set.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Ui.Systems
{
    /// <summary>
    /// Displays a message box that has a message and that returns a result.
    /// </summary>
    public class MessageBoxEx
    {
        /// <summary>
        /// Displays a message box that has a message or Display a message box in front of the specified window.
        /// </summary>
        /// <param name="text">A System.String that specifies the text to display.</param>
        /// <returns>
        /// A MessageBoxResultEx value that specifies which message box button is clicked by the user.
        /// </returns>
        public static MessageBoxResultEx Show(String text)
        {
            // With no owner there is nothing to stay above, so topMost is passed as false, as in
            // every owner-less overload.
            return ShowInternal(null, text, String.Empty,
                MessageBoxButtonEx.OK, MessageBoxImage.None, MessageBoxResultEx.OK, false);
        }
        public static MessageBoxResultEx Show(Window owner, String text)
        {
            // The owner's Topmost value is read before the dialog is built and passed on as the
            // topMost argument.
            return ShowInternal(owner, text, String.Empty,
                MessageBoxButtonEx.OK, MessageBoxImage.None, MessageBoxResultEx.OK, GetTopMostMethod(owner));
        }

        public static MessageBoxResultEx Show(String text, String caption)
        {
            return ShowInternal(null, text, caption,
                MessageBoxButtonEx.OK, MessageBoxImage.None, MessageBoxResultEx.OK, false);
        }
        public static MessageBoxResultEx Show(Window owner, String text, String caption)
        {
            return ShowInternal(owner, text, caption,
                MessageBoxButtonEx.OK, MessageBoxImage.None, MessageBoxResultEx.OK, GetTopMostMethod(owner));
        }


        public static MessageBoxResultEx Show(String text, String caption, MessageBoxButtonEx buttons)
        {
            return ShowInternal(null, text, caption,
                buttons, MessageBoxImage.None, MessageBoxResultEx.OK, false);
        }
        public static MessageBoxResultEx Show(Window owner, String text, String caption, MessageBoxButtonEx buttons)
        {
            return ShowInternal(owner, text, caption,
                buttons, MessageBoxImage.None, MessageBoxResultEx.OK, GetTopMostMethod(owner));
        }

        public static MessageBoxResultEx Show(String text, String caption, MessageBoxButtonEx buttons, MessageBoxImage icon)
        {
            return ShowInternal(null, text, caption,
                buttons, icon, MessageBoxResultEx.OK, false);
        }
        public static MessageBoxResultEx Show(Window owner, String text, String caption, MessageBoxButtonEx buttons, MessageBoxImage icon)
        {
            return ShowInternal(owner, text, caption,
                buttons, icon, MessageBoxResultEx.OK, GetTopMostMethod(owner));
        }

        public static MessageBoxResultEx Show(String text, String caption, MessageBoxButtonEx buttons, MessageBoxImage icon, MessageBoxResultEx defaultResult)
        {
            return ShowInternal(null, text, caption,
                buttons, icon, defaultResult, false);
        }
        public static MessageBoxResultEx Show(Window owner, String text, String caption, MessageBoxButtonEx buttons, MessageBoxImage icon, MessageBoxResultEx defaultResult)
        {
            return ShowInternal(owner, text, caption,
                buttons, icon, defaultResult, GetTopMostMethod(owner));
        }



        private static MessageBoxResultEx ShowInternal(Window owner, String text, String caption,
            MessageBoxButtonEx buttons, MessageBoxImage icon, MessageBoxResultEx defaultResult, bool topMost)
        {
            MessageBoxDialog messageBox = new MessageBoxDialog();

            // CenterOwner needs an owner to centre on, so a null owner falls back to centring on
            // the screen.
            if (owner == null)
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // The owner, the topMost flag and the chosen defaults all go to the dialog's own Show,
            // whose result is returned unchanged.
            return messageBox.Show(owner, text, caption, buttons, icon, defaultResult, topMost);
        }

        private delegate bool AsyncGetTopMost(Window owner);
        /// <summary>
        /// Reads owner.Topmost on the thread that owns the window's dispatcher, because a WPF
        /// window's properties are read on that thread; a null owner gives false.
        /// </summary>
        private static bool GetTopMostMethod(Window owner)
        {
            if (owner == null)
                return false;

            // On the dispatcher's own thread the value is read directly, because queueing the read
            // and then sleeping here would block the very thread that must run it.
            if (Thread.CurrentThread == owner.Dispatcher.Thread)
            {
                return GetTopMost(owner);
            }

            AsyncGetTopMost asyncGetTopMost = new AsyncGetTopMost(GetTopMost);
            // From any other thread the read is queued on the owner's dispatcher, and this thread
            // polls its status every 10 ms until it reports Completed.
            DispatcherOperation dispatcherOperation = owner.Dispatcher.BeginInvoke(asyncGetTopMost, owner);
            while (dispatcherOperation.Status != DispatcherOperationStatus.Completed)
            {
                Thread.Sleep(10);
            }
            // Result carries GetTopMost's bool return value as an object, hence the cast.
            return (bool)dispatcherOperation.Result;
        }

        private static bool GetTopMost(Window owner)
        {
            if (owner == null)
                return false;
            return owner.Topmost;
        }



        /// <summary>
        /// Starts as true; the getter returns it only when the OS major version is below 6.
        /// </summary>
        private static bool _UseSystemLocalizedString = true;
        public static bool UseSystemLocalizedString
        {
            get
            {
                //if OSVersion.Major>=6  always return false,metro style doesn't fix the string
                if (System.Environment.OSVersion.Version.Major >= 6)
                {
                    return false;
                }
                else
                {
                    // For example, with OS major version 5 and the setter given false, the getter
                    // returns false, and with no set call it returns true.
                    return _UseSystemLocalizedString;
                }
            }
            // The setter always stores its value, even where the getter ignores it.
            set { _UseSystemLocalizedString = value; }
        }
    }
}
