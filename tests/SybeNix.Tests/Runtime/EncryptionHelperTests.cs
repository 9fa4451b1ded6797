/*
 * Checks EncryptionHelper's marker format: protecting with placeholders wraps the ciphertext in
 * [enc: and :enc], and unprotecting replaces a marked section inside a longer string while leaving
 * unmarked text alone.
 */
using SybeNix.Runtime.Code.BusinessLogic.Encryption;
using Xunit;

namespace SybeNix.Tests.Runtime;

public class EncryptionHelperTests
{
    [Fact]
    public void A_protected_value_in_markers_is_unprotected_in_place()
    {
        var marked = EncryptionHelper.CheckProtect("s3cret Pa$$", wantProtect: true, addPlaceholders: true);

        Assert.StartsWith("[enc:", marked);
        Assert.EndsWith(":enc]", marked);
        Assert.DoesNotContain("s3cret", marked);
        Assert.Equal("Password=s3cret Pa$$;", EncryptionHelper.CheckUnprotect("Password=" + marked + ";"));
    }

    [Fact]
    public void Text_without_markers_stays_and_a_prefix_without_suffix_is_refused()
    {
        Assert.Equal("plain", EncryptionHelper.CheckUnprotect("plain"));
        // Assert.Throws needs exactly Exception, not a subtype, for a prefix with no closing
        // marker.
        Assert.Throws<Exception>(() => EncryptionHelper.CheckUnprotect("[enc:abc"));
    }
}
