/*
 * Pairs a point in time with a horizontal scale position that starts at -1.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
   public class ChildThumb
    {
       public DateTime Time;
       public double ScaleX;

       public ChildThumb(DateTime time)
       {
           ScaleX = -1;
           this.Time = time;
       }
    }
}
