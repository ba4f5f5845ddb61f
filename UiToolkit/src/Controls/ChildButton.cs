/*
 * Holds the data for one marker at a single point in time: the time, a horizontal scale position,
 * and fill and border brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UiToolkit.Controls
{
   public class ChildButton
    {
       public DateTime Time;
       public double ScaleX;
       public Brush Background;
       public Brush BorderBrush;
       

       /// <param name="time">按下的时间</param>
       /// <param name="background">背景色</param>
       public ChildButton(DateTime time, Brush background)
       {
           // Both constructors start ScaleX at -1.
           ScaleX = -1;
           this.Time = time;
           this.Background = background;           
           // When no border brush is given, the border is gray, unlike the white default in
           // ChildBar.
           this.BorderBrush = Brushes.Gray;
           
       }

       /// <param name="time">按下的时间</param>
       /// <param name="background">背景色</param>
       /// <param name="borderBrush">边框色</param>
       public ChildButton(DateTime time, Brush background,Brush borderBrush)
       {
           ScaleX = -1;
           this.Time = time;
           this.Background = background;
           this.BorderBrush = borderBrush;
       }
    }
}
