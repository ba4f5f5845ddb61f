/*
 * Connects toolkit controls to SDK status values through WPF data bindings. Each Create method
 * binds a control's dependency property to a named property of the object that
 * SDKShell.CreateCallback returns for a callback type. The matching Clear method removes those
 * bindings. Every method returns without doing anything when the control is null, and calling
 * Create again replaces the earlier binding on that property.
 */
using System.Windows;
using System.Windows.Data;

using UiToolkit.Controls;

namespace Ui.SDK
{
    public class SDKBinding
    {
        public static void CreateStatusTextBinding(LoadingControl loadingCtl, CallbackType callbackType)
        {
            if (loadingCtl == null) return;

            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            // The caller's callback type selects which status source feeds the text; the property
            // read is the one named by SDKShell.StatusTextName.
            binding.Source = SDKShell.CreateCallback(callbackType);
            binding.Path = new PropertyPath(SDKShell.StatusTextName);

            loadingCtl.SetBinding(LoadingControl.TextProperty, binding);
        }

        public static void ClearStatusTextBinding(LoadingControl loadingCtl)
        {
            if (loadingCtl == null) return;

            BindingOperations.ClearBinding(loadingCtl, LoadingControl.TextProperty);
        }

        public static void CreateBufferTimeBinding(PlayerSlider playerSlider)
        {
            if (playerSlider == null) return;

            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_VIDEO_TIME);
            binding.Path = new PropertyPath(SDKShell.BufferStartTimeName);

            playerSlider.SetBinding(PlayerSlider.BufferStartTimeProperty, binding);

            // A fresh Binding is built for the end time because a Binding cannot be changed once
            // it has been applied to a property.
            binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_VIDEO_TIME);
            binding.Path = new PropertyPath(SDKShell.BufferEndTimeName);

            playerSlider.SetBinding(PlayerSlider.BufferEndTimeProperty, binding);
        }

        public static void ClearBufferTimeBinding(PlayerSlider playerSlider)
        {
            if (playerSlider == null) return;

            BindingOperations.ClearBinding(playerSlider, PlayerSlider.BufferStartTimeProperty);
            BindingOperations.ClearBinding(playerSlider, PlayerSlider.BufferEndTimeProperty);
        }

        public static void CreateNowTimeBinding(PlayerSlider playerSlider)
        {
            if (playerSlider == null) return;

            Binding binding = new Binding();
            // This is TwoWay, unlike the other bindings, so a change to the slider's NowTime is
            // written back into the callback's video-time property as well as read from it.
            binding.Mode = BindingMode.TwoWay;
            binding.Source = SDKShell.CreateCallback(CallbackType.STATUS_VIDEO_TIME);
            binding.Path = new PropertyPath(SDKShell.VideoTimeName);

            playerSlider.SetBinding(PlayerSlider.NowTimeProperty, binding);
        }

        public static void ClearNowTimeBinding(PlayerSlider playerSlider)
        {
            if (playerSlider == null) return;

            BindingOperations.ClearBinding(playerSlider, PlayerSlider.NowTimeProperty);
        }
    }    
}
