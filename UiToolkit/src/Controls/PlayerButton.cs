using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// Button of the player bar that shows the symbol of its type (play, pause, fast forward...).
    /// </summary>
    public class PlayerButton : Button
    {
        static PlayerButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlayerButton), new FrameworkPropertyMetadata(typeof(PlayerButton)));
        }

        #region Dependency Properties
        /// <summary>
        /// Symbol shown on the button.
        /// </summary>
        public PlayerButtonType Type
        {
            get { return (PlayerButtonType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(PlayerButtonType), typeof(PlayerButton), new PropertyMetadata(PlayerButtonType.None));

        /// <summary>
        /// Marks the button pressed last among its group; the button is drawn highlighted.
        /// </summary>
        public bool IsSpecial
        {
            get { return (bool)GetValue(IsSpecialProperty); }
            set { SetValue(IsSpecialProperty, value); }
        }
        public static readonly DependencyProperty IsSpecialProperty =
            DependencyProperty.Register("IsSpecial", typeof(bool), typeof(PlayerButton), new PropertyMetadata(false));
        #endregion Dependency Properties
    }
}
