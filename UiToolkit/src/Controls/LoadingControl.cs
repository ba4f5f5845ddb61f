#region Namespaces

using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

#endregion

namespace UiToolkit.Controls {
   /// <summary>
   /// A control for making the entire UI wait on something.
   /// </summary>
    public class LoadingControl : UserControl {
        #region Delegates

         /// <summary>
         /// Concrete delegate types let the method groups be passed to Dispatcher.BeginInvoke,
         /// which takes a Delegate.
         /// </summary>
         private delegate void AsyncBeginStory(Storyboard storyboard);
         private delegate void AsyncSetCancelButtonEnabled(bool isEnabled);
         private delegate void AsyncSetVisibility(bool isVisible);
        #endregion Delegates

        #region Dependency Properties

        /// <summary>
        /// The dependency property for the loading text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LoadingControl));


        /// <summary>
        /// The dependency property for the TextVisibility property.
        /// </summary>
        public static readonly DependencyProperty TextVisibilityProperty = DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(LoadingControl), new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// The dependency property for the CancelVisibility property.
        /// </summary>
        public static readonly DependencyProperty CancelVisibilityProperty = DependencyProperty.Register("CancelVisibility", typeof(Visibility), typeof(LoadingControl), new PropertyMetadata(Visibility.Visible));
        #endregion Dependency Properties

        #region Routed Events

        /// <summary>
        /// The routed event ID for the CancelledEvent.
        /// </summary>
        public static readonly RoutedEvent CancelledEvent = EventManager.RegisterRoutedEvent("Cancelled", RoutingStrategy.Bubble, typeof(RoutedEventArgs), typeof(LoadingControl));

        #endregion

        #region Private Properties
        private Button _cancelButton;
        #endregion

        #region Construction
        static LoadingControl() {
            // The default style is looked up by this type, and it must supply the template that
            // OnApplyTemplate searches.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingControl), new FrameworkPropertyMetadata(typeof(LoadingControl)));
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The text displayed by the loading control.
        /// </summary>
        public string Text {
            get {
                return (string)GetValue(TextProperty);
            }
            set {
                SetValue(TextProperty, value);
            }
        }


        /// <summary>
        /// The visibility of the text.
        /// </summary>
        public Visibility TextVisibility {
            get {
                return (Visibility)GetValue(TextVisibilityProperty);
            }
            set {
                SetValue(TextVisibilityProperty, value);
            }
        }


        /// <summary>
        /// The visibility of the cancel menu.
        /// </summary>
        public Visibility CancelVisibility {
            get {
                return (Visibility)GetValue(CancelVisibilityProperty);
            }
            set {
                SetValue(CancelVisibilityProperty, value);
            }
        }

        #endregion Public Properties

        #region Routed Event Handlers
        /// <summary>
        /// Occurs when the user clicks the cancel button.
        /// </summary>
        public event RoutedEventHandler Cancelled {
            add { AddHandler(CancelledEvent, value); }
            remove { RemoveHandler(CancelledEvent, value); }
        }
        #endregion Routed Event Handlers

        #region Protected Methods

        /// <summary>
        /// Overridden to register event handlers in the template's child elements.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // FindName returns null if the template has no element named "CancelButton", and the
            // cancel calls then do nothing. An element with that name that is not a Button makes
            // this cast throw.
            _cancelButton = (Button)Template.FindName("CancelButton", this);
            if (_cancelButton != null) {
                // The button starts disabled each time a template is applied, so cancel stays off
                // until SetCancelEnabled(true) is called.
                _cancelButton.IsEnabled = false;
                _cancelButton.Click += CancelButton_Click;
            }
        }


        /// <summary>
        /// Called when the user clicks the cancel button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
       protected void CancelButton_Click(object sender, RoutedEventArgs e) {
           // Cancelled bubbles, so any ancestor can handle it. This only raises the notice and
           // leaves the overlay's visibility and the button's state unchanged.
           RaiseEvent(new RoutedEventArgs(LoadingControl.CancelledEvent));
        }
        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Sets the visibility of the loading control.
        /// </summary>
        /// <param name="isVisible">Should the control be visible?</param>
        public void SetVisible(bool isVisible) {
            // From a worker thread the change is queued with BeginInvoke, so this returns before
            // the overlay actually appears or hides. On the UI thread it applies at once.
            if (!Equals(Thread.CurrentThread, Dispatcher.Thread)) {
                AsyncSetVisibility asyncCall = SetVisibility;
                Dispatcher.BeginInvoke(asyncCall, isVisible);
            }
            else {
                SetVisibility(isVisible);
            }
        }

        /// <summary>
        /// Sets the cancel button to enabled or disabled.
        /// </summary>
        /// <param name="isEnabled">Should the cancel button be enabled?</param>
        public void SetCancelEnabled(bool isEnabled) {
            // Same marshalling as SetVisible. A call made before the template is applied does
            // nothing, because _cancelButton is still null then.
            if (!Equals(Thread.CurrentThread, Dispatcher.Thread)) {
                AsyncSetCancelButtonEnabled asyncCall = SetCancelButtonEnabled;
                Dispatcher.BeginInvoke(asyncCall, isEnabled);
            }
            else {
                SetCancelButtonEnabled(isEnabled);
            }
        }


        #endregion Public Methods

        #region Helper Methods
        /// <summary>
        /// Actually begins a storyboard.
        /// </summary>
        /// <param name="storyboard">The storyboard we want to begin.</param>
        private void BeginStory(Storyboard storyboard) {
            storyboard.Begin();
        }


        /// <summary>
        /// Hides the control once the Fade Out animation is complete.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The event arguments.</param>
        private void StoryboardCompleted(object sender, EventArgs e) {
            // Completion may be reported off the UI thread, so the hide is marshalled like
            // SetVisible.
            if (!Equals(Thread.CurrentThread, Dispatcher.Thread)) {
                AsyncSetVisibility asyncCall = SetVisibility;
                Dispatcher.BeginInvoke(asyncCall, false);
            }
            else {
                SetVisibility(false);
            }
        }


        /// <summary>
        /// Sets the visibility of the control.
        /// </summary>
        /// <param name="isVisible">Should the control be visible?</param>
        private void SetVisibility(bool isVisible) {
            if (isVisible) {
                // Showing always resets opacity to 0.9, while hiding leaves opacity as it was.
                Opacity = 0.9;
                Visibility = Visibility.Visible;
            }
            else {
                // Collapsed rather than Hidden, so the hidden overlay takes no layout space.
                Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Sets the cancel button to enabled or disabled.
        /// </summary>
        /// <param name="isEnabled">Should the cancel button be enabled?</param>
        private void SetCancelButtonEnabled(bool isEnabled) {
            if (_cancelButton == null) {
                return;
            }
            _cancelButton.IsEnabled = isEnabled;
        }
        #endregion Helper Methods
    }
}
