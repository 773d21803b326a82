using Launcher.Extension.Utils;
using System;
using Xunit;

namespace Launcher.Extension.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void ToReadableString_GivesDaysHoursMinutes_ZeroUnderAMinute_NeverPastTenThousandDays()
        {
            Assert.Equal("1Д. 2Ч. 5М.", new TimeSpan(1, 2, 5, 40).ToReadableString());
            Assert.Equal("3Ч. ", TimeSpan.FromHours(-3).ToReadableString());
            Assert.Equal("0 секунд", TimeSpan.FromSeconds(59).ToReadableString());
            Assert.Equal("Никогда", TimeSpan.FromDays(10001).ToReadableString());
        }

        [Fact]
        public void Hash_IsLowercaseSha1OfUtf8()
        {
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", "abc".Hash());
        }
    }
}
