using VideoEditor.UI.Service;
using Xunit;

public class HtmlSanitizerTests
{
    [Fact]
    public void SanitizeKeepsWhitelistedMarkupAndDropsScripts()
    {
        var html = HtmlSanitizer.Sanitize("<p onclick=\"x()\">Hi <strong>there</strong><script>alert(1)</script></p>");

        Assert.Contains("<b>there</b>", html);
        Assert.DoesNotContain("script", html);
        Assert.DoesNotContain("onclick", html);
    }

    [Fact]
    public void DecodeTextDecodesPortalValuesAndSanitizesHtml()
    {
        Assert.Equal("Tom & Jerry", HtmlSanitizer.DecodeText("Tom &amp; Jerry", false));

        var html = HtmlSanitizer.DecodeText("&lt;strong&gt;Hi&lt;/strong&gt;&lt;script&gt;x()&lt;/script&gt;", true);
        Assert.Contains("<b>Hi</b>", html);
        Assert.DoesNotContain("script", html);
    }
}
