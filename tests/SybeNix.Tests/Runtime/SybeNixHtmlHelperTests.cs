/*
 * Checks two edge cases of HTML-to-text conversion: a trailing "class=" in paragraph text survives
 * tag stripping, and text between two script elements stays in the plain text.
 */
using SybeNix.Runtime.Code.Helper;
using Xunit;

namespace SybeNix.Tests.Runtime;

public class SybeNixHtmlHelperTests
{
    [Fact]
    public void Text_ending_in_an_attribute_name_and_equals_sign_is_kept()
    {
        Assert.Equal("Set the class=", SybeNixHtmlHelper.StripHtmlTags("<p>Set the class=</p>"));
    }

    [Fact]
    public void Text_between_two_scripts_stays_in_the_plain_text()
    {
        var text = "<script>a();</script>Visible<script>b();</script>".ConvertHtmlToPlainText();

        Assert.Contains("Visible", text);
    }
}
