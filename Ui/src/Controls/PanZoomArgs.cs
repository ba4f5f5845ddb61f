/*
 * Event arguments carrying two Point values that the constructor sets once and nothing changes
 * afterwards.
 */
using System;
using System.Windows;

namespace Ui.Controls
{
    class PanZoomArgs:EventArgs
    {
        public readonly Point currentPan;
        public readonly Point currentZoom;
        public PanZoomArgs(Point currentPan, Point currentZoom)
        {
            this.currentPan = currentPan;
            this.currentZoom = currentZoom;
        }
    }
}
