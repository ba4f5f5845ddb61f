using System;

namespace Ui.SDK
{
    /// <summary>
    /// Read-only once constructed. The constructor without arguments leaves ErrorType at NONE.
    /// </summary>
    public class PlaybackErrorArgs : EventArgs
    {
        public PlaybackErrorType ErrorType { get { return _ErrorType; } }

        private PlaybackErrorType _ErrorType;

        public PlaybackErrorArgs() { }

        public PlaybackErrorArgs(PlaybackErrorType errorType)
        {
            _ErrorType = errorType;
        }
    }
}
