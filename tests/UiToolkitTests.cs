using UiToolkit.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rule the time picker applies to typed times (H:m:s, up to 23:59:59).
    /// </summary>
    public class TimeHelperTests
    {
        [Fact]
        public void ValidateInputTimeString_AcceptsTimesOfDayOnly()
        {
            Assert.True(TimeHelper.ValidateInputTimeString("23:59:59"));
            Assert.True(TimeHelper.ValidateInputTimeString("9:5:7"));
            Assert.False(TimeHelper.ValidateInputTimeString("24:00:00"));
            Assert.False(TimeHelper.ValidateInputTimeString("12:30"));
        }
    }
}
