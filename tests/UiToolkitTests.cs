using UiToolkit.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rule the time picker applies to typed times (H:m:s, up to 23:59:59).
    /// </summary>
    public class TimeHelperTests
    {
        [Theory]
        [InlineData("23:59:59")]
        [InlineData("19:30:05")]
        [InlineData("00:00:00")]
        [InlineData("9:5:7")]
        public void ValidateInputTimeString_AcceptsTimesOfDay(string time)
        {
            Assert.True(TimeHelper.ValidateInputTimeString(time));
        }

        [Theory]
        [InlineData("24:00:00")]
        [InlineData("12:60:00")]
        [InlineData("12:30:60")]
        [InlineData("0:30:30")]
        [InlineData("12:0:30")]
        [InlineData("12:30")]
        [InlineData("12.30.45")]
        [InlineData(" 12:30:45")]
        public void ValidateInputTimeString_RefusesOtherText(string time)
        {
            Assert.False(TimeHelper.ValidateInputTimeString(time));
        }
    }
}
