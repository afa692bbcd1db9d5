/*
 * Checks HtmlSanitizer.Sanitize on two inputs: whitelisted tags survive, with strong coming back
 * as b, while script elements and event attributes are dropped. Markup inside an iframe's src or
 * inside a style element comes back entity-encoded as text rather than as tags.
 */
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
    public void SanitizeKeepsIframeSourceAndStyleTextAsText()
    {
        string widget = HtmlSanitizer.Sanitize("<widget type=\"video\"><iframe src=\"http://v.test/?t=<b>x</b>\"></iframe></widget>");
        string style = HtmlSanitizer.Sanitize("<p>a<style>p { color: red } <i>b</i></style></p>");

        Assert.Contains("http://v.test/?t=&lt;b&gt;x&lt;/b&gt;", widget);
        Assert.Contains("&lt;i&gt;b&lt;/i&gt;", style);
    }
}
