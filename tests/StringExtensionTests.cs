using System;
using Xunit;

public class StringExtensionTests
{
    [Fact]
    public void Substring_TakesWhatStandsBetweenHeadAndTail()
    {
        Assert.Equal("b", "a[b]c".Substring("[", "]"));
        Assert.Equal("b]c", "a[b]c".Substring("[", null));
        Assert.Equal("x", "]a[x]".Substring("[", "]"));
        Assert.Equal("", "abc".Substring("[", "]"));
        Assert.Equal("", "a[bc".Substring("[", "]"));
    }

    [Fact]
    public void TrimEnter_RemovesEveryLineBreak()
    {
        Assert.Equal("ab", "  a\r\nb\n ".TrimEnter());
    }

    [Fact]
    public void Split_UsesTheRegexPattern()
    {
        Assert.Equal(new[] { "a", "b", "c" }, "a1b22c".Split("[0-9]+"));
    }

    [Fact]
    public void JingHua_DropsTheOfficeNames()
    {
        Assert.Equal("北京", "北京电子税务局".jing_hua());
        Assert.Equal("增值税平台", "增值税综合服务平台".jing_hua());
    }

    [Fact]
    public void ToDateTime_TenDigitsAreSecondsElseMilliseconds()
    {
        DateTime expected = DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime;
        Assert.Equal(expected, "1700000000".to_DateTime());
        Assert.Equal(expected.AddMilliseconds(123), "1700000000123".to_DateTime());
    }
}
