using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Shows the playback direction as an arrow and the speed text ("1X", "1/2X", "PAU") beside
    /// it, in a warning colour while IsWarning is set.
    /// </summary>
    public class SpeedIndicator : Control
    {
        static SpeedIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpeedIndicator), new FrameworkPropertyMetadata(typeof(SpeedIndicator)));
        }

        #region Dependency Properties
        /// <summary>
        /// Arrow shown: right for Forward, left for Reverse, none for None.
        /// </summary>
        public SpeedDirection Direction
        {
            get { return (SpeedDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(SpeedDirection), typeof(SpeedIndicator), new PropertyMetadata(SpeedDirection.None));

        /// <summary>
        /// Speed text shown beside the arrow; the player reads it back to find the next speed.
        /// </summary>
        public string SpeedText
        {
            get { return (string)GetValue(SpeedTextProperty); }
            set { SetValue(SpeedTextProperty, value); }
        }
        public static readonly DependencyProperty SpeedTextProperty =
            DependencyProperty.Register("SpeedText", typeof(string), typeof(SpeedIndicator), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Set while the decoder is busy; the arrow and text are drawn in the warning colour.
        /// </summary>
        public bool IsWarning
        {
            get { return (bool)GetValue(IsWarningProperty); }
            set { SetValue(IsWarningProperty, value); }
        }
        public static readonly DependencyProperty IsWarningProperty =
            DependencyProperty.Register("IsWarning", typeof(bool), typeof(SpeedIndicator), new PropertyMetadata(false));
        #endregion Dependency Properties
    }
}
