/*
 * Routed-event arguments that carry four values (CH, a rectangle number, a Rect and a
 * MdiChild.BlurType action). Each value is a read-write property over a private field, so a
 * handler can read the values and change them while the event travels.
 */
using System;
using System.Windows;
using Ui.Systems;

namespace Ui.Controls
{
public class BlurEventArgs : RoutedEventArgs
{
    #region Member Variables

    private int _CH;
    private int _RectNo;
    private Rect _BlurRect;
    private MdiChild.BlurType _Action;

#endregion Member Variables

#region Properties

    public int CH
    {
        get
        {
            return _CH;
        }
        set
        {
            _CH = value;
        }
    }

    public int RectNo
    {
        get
        {
            return _RectNo;
        }
        set
        {
            _RectNo = value;
        }
    }

    public Rect BlurRect
    {
        get
        {
            return _BlurRect;
        }
        set
        {
            _BlurRect = value;
        }
    }

    public MdiChild.BlurType Action
    {
        get
        {
            return _Action;
        }
        set
        {
            _Action = value;
        }
    }

#endregion Properties

    /// <summary>
    /// Initializes a new instance of the BlurEventArgs class.
    /// </summary>
    public BlurEventArgs(RoutedEvent routedEvent) : base(routedEvent)
    {
    }

    /// <summary>
    /// Initializes a new instance of the BlurEventArgs class.
    /// </summary>
    public BlurEventArgs(RoutedEvent routedEvent, int ch, int rectNo, Rect blurRect, MdiChild.BlurType action)
        : base(routedEvent)
    {
        // The one-argument constructor skips these assignments, leaving 0, 0, a zero-sized Rect at
        // the origin and the enum's zero value until the properties are set.
        _CH = ch;
        _RectNo = rectNo;
        _BlurRect = blurRect;
        _Action = action;
    }
}
}
