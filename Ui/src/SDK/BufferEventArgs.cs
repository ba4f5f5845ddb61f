using System;

namespace Ui.SDK
{
    /// <summary>
    /// Read-only once constructed. Progress is the buffered percent of BUFFER_PROGRESS; the
    /// one-argument constructor leaves it at 0.
    /// </summary>
    public class BufferEventArgs : EventArgs
    {
        public BufferStatusType BufferType { get { return _BufferType; } }
        public int Progress { get { return _Progress; } }

        private BufferStatusType _BufferType;
        private int _Progress;

        public BufferEventArgs(BufferStatusType bufferType)
        {
            _BufferType = bufferType;
        }

        public BufferEventArgs(BufferStatusType bufferType, int progress)
        {
            _BufferType = bufferType;
            _Progress = progress;
        }
    }
}
