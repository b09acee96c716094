/*
 * Checks that the Warn/Index and Warn/LowVersion pages each return text containing their expected
 * Chinese warning message.
 */
using Xunit;

namespace SSCMobile.Tests
{
    public class WarnTests
    {
        [Fact]
        public void WarningPagesAreServed()
        {
            Site site = new Site();
            Assert.Contains("请使用手机浏览器访问本站", site.GetText("Warn/Index"));
            Assert.Contains("浏览器版本过低", site.GetText("Warn/LowVersion"));
        }
    }
}
