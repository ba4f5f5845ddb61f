using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace UiToolkit.Windows
{
    /// <summary>
    /// Dialog window opened over another window of the program.
    /// </summary>
    public class ChildWindow : GlassWindow
    {
        #region Dependency Properties
        /// <summary>
        /// Setting it true plays the window's opening effect again (its content fades in twice) to
        /// draw the user's eye to the dialog; it turns false by itself when the effect ends.
        /// </summary>
        public bool IsWindowOpening
        {
            get { return (bool)GetValue(IsWindowOpeningProperty); }
            set { SetValue(IsWindowOpeningProperty, value); }
        }
        public static readonly DependencyProperty IsWindowOpeningProperty =
            DependencyProperty.Register("IsWindowOpening", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false, OnIsWindowOpeningChanged));
        #endregion Dependency Properties

        #region Handlers
        private static void OnIsWindowOpeningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (ChildWindow)d;
            if (!(bool)e.NewValue)
            {
                return;
            }
            var content = window.Content as UIElement;
            if (content == null)
            {
                window.IsWindowOpening = false;
                return;
            }
            var animation = new DoubleAnimation(0.3, 1.0, new Duration(TimeSpan.FromMilliseconds(150)));
            animation.RepeatBehavior = new RepeatBehavior(2);
            animation.Completed += (sender, args) =>
            {
                // Removing the animation gives the content back its own opacity.
                content.BeginAnimation(UIElement.OpacityProperty, null);
                window.IsWindowOpening = false;
            };
            content.BeginAnimation(UIElement.OpacityProperty, animation);
        }
        #endregion Handlers
    }
}
