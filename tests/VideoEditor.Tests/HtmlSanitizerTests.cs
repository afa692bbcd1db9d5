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
}
