using System;
using System.Reflection;
using Ui.SDK;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recorder SDK's status callback as a drive's playback receives it: which statuses count
    /// as a disk read sector error, the error that takes the drive off the play source list.
    /// </summary>
    public class StatusCallbackTests
    {
        [Theory]
        [InlineData(-1, false)]
        [InlineData(5, true)]
        public void OnlyRealSectorErrorsAreReported(int result, bool reported)
        {
            // CallbackClass is internal, and Ui can't name the tests as its friends under Mono.
            Type type = typeof(SDKShell).GetNestedType("CallbackClass", BindingFlags.NonPublic);
            object callback = Activator.CreateInstance(type);
            IntPtr handle = new IntPtr(7);
            type.GetProperty("ExtHandle").SetValue(callback, handle);
            type.GetProperty("ExtCallbackType").SetValue(callback, CallbackType.STATUS_DISKMAP);
            bool raised = false;
            type.GetEvent("HddReadSectorError").AddEventHandler(callback, (EventHandler)((s, e) => raised = true));

            object[] args = { callback, handle, 112, new IntPtr(result) };
            type.GetMethod("StatusCallbackMethod", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(callback, args);

            Assert.Equal(reported, raised);
            Assert.Equal(reported, (string)type.GetProperty("StatusText").GetValue(callback) == "DISK READ SECTOR ERROR");
        }
    }
}
