using System;
using System.Runtime.InteropServices;

namespace Ui.Systems
{
    /// <summary>
    /// The user32 calls the message box dialog uses: the system's localized button captions and
    /// icon drawing.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Indexes of the button captions MB_GetString returns.
        /// </summary>
        internal enum SystemStrings
        {
            OK = 0,
            Cancel = 1,
            Abort = 2,
            Retry = 3,
            Ignore = 4,
            Yes = 5,
            No = 6,
            Close = 7,
            Help = 8,
            TryAgain = 9,
            Continue = 10,
        }

        [DllImport("user32.dll", EntryPoint = "MB_GetString", CharSet = CharSet.Unicode)]
        private static extern IntPtr MB_GetStringPtr(int wBtn);

        /// <summary>
        /// The caption of a message box button in the system's language, with '&amp;' before its
        /// access key, e.g. "&amp;Retry". The string belongs to user32 and is copied here.
        /// </summary>
        internal static string MB_GetString(int wBtn)
        {
            return Marshal.PtrToStringUni(MB_GetStringPtr(wBtn));
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DrawIconEx(IntPtr hdc, int xLeft, int yTop, IntPtr hIcon, int cxWidth, int cyWidth, int istepIfAniCur, IntPtr hbrFlickerFreeDraw, int diFlags);
    }
}
