/*
 * Holds the data for one bar that spans a time range: its start and end times, two horizontal
 * scale positions, fill and border brushes, and a highlight flag. The four constructors differ
 * only in whether a border brush and a highlight flag are passed in. Each one sets every field
 * itself, so none of them calls another. The type does no drawing or computing of its own, and its
 * public fields are read and written directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UiToolkit.Controls
{
   public class ChildBar
    {
       /// <summary>
       /// Start and end times are stored exactly as given, and no constructor checks that EndTime
       /// comes after StartTime.
       /// </summary>
       public DateTime StartTime;
       /// <summary>
       /// Every constructor sets each scale position to -1 rather than leaving it at zero, and
       /// nothing in this type works it out from the times.
       /// </summary>
       public double StartScaleX;
       public DateTime EndTime;
       public double EndScaleX;
       public Brush Background;
       public Brush BorderBrush;
       public bool IsHighlighted;


       /// <param name="startTime">开始时间</param>
       /// <param name="endTime">结束时间</param>
       /// <param name="background">背景色</param>
       public ChildBar(DateTime startTime,DateTime endTime,Brush background)
       {
           StartScaleX = -1;
           EndScaleX = -1;
           this.StartTime = startTime;
           this.EndTime = endTime;
           this.Background = background;
           // When no border brush argument is passed, the border defaults to white and
           // highlighting defaults to off.
           this.BorderBrush = Brushes.White;
           this.IsHighlighted = false;
       }

       /// <param name="startTime">开始时间</param>
       /// <param name="endTime">结束时间</param>
       /// <param name="background">背景色</param>
       /// <param name="isHighlighted">左键选中效果</param>
       public ChildBar(DateTime startTime, DateTime endTime, Brush background,bool isHighlighted)
       {
           StartScaleX = -1;
           EndScaleX = -1;
           this.StartTime = startTime;
           this.EndTime = endTime;
           this.Background = background;
           this.BorderBrush = Brushes.White;
           this.IsHighlighted = isHighlighted;
       }

       /// <param name="startTime">开始时间</param>
       /// <param name="endTime">结束时间</param>
       /// <param name="background">背景色</param>
       /// <param name="borderBrush">边框色</param>
       public ChildBar(DateTime startTime, DateTime endTime, Brush background, Brush borderBrush)
       {
           StartScaleX = -1;
           EndScaleX = -1;
           this.StartTime = startTime;
           this.EndTime = endTime;
           this.Background = background;
           this.BorderBrush = borderBrush;
           this.IsHighlighted = false;
       }

       /// <param name="startTime">开始时间</param>
       /// <param name="endTime">结束时间</param>
       /// <param name="background">背景色</param>
       /// <param name="borderBrush">边框色</param>
       /// <param name="isHighlighted">左键选中效果</param>
       public ChildBar(DateTime startTime, DateTime endTime, Brush background, Brush borderBrush,bool isHighlighted)
       {
           StartScaleX = -1;
           EndScaleX = -1;
           this.StartTime = startTime;
           this.EndTime = endTime;
           this.Background = background;
           this.BorderBrush = borderBrush;
           this.IsHighlighted = isHighlighted;
       }

    }

}
