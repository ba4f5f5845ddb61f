using System;

namespace Ui.SDK
{
    /// <summary>
    /// Read-only once constructed. Direction is true for a multi-file source moving to the next
    /// file (false: the previous), and for a busy decoder, whose SlowSpeed is the speed to drop
    /// to; the one-argument constructor leaves SlowSpeed at SPEED_0X.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        public bool Direction { get { return _Direction; } }
        public Speed SlowSpeed { get { return _SlowSpeed; } }

        private bool _Direction;
        private Speed _SlowSpeed;

        public StatusEventArgs(bool direction)
        {
            _Direction = direction;
        }

        public StatusEventArgs(bool direction, Speed slowSpeed)
        {
            _Direction = direction;
            _SlowSpeed = slowSpeed;
        }
    }
}
