/*
 * Immutable event data carrying a point and a flag named Locked, both set once by the constructor.
 */
using System;
using System.Windows;


namespace Ui.Controls
{
    public class ClosestPointArgs : EventArgs
    {
        public readonly Boolean Locked;
        public readonly Point ClosestPoint;


        public ClosestPointArgs(Boolean locked, Point closestPoint)
        {
            this.Locked = locked;
            this.ClosestPoint = closestPoint;
        }
    }
}
