/*
 * Checks that a license key the decoder rejects grants none of the requested license codes,
 * reports the text "None" and yields a license count of zero, each under the manager's current
 * license name.
 */
using SybeNix.Runtime.Code.Licensing;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class LicensingManagerTests
{
    [Fact]
    public void A_key_the_decoder_refuses_unlocks_no_edition()
    {
        var manager = LicensingManager.Current;

        Assert.False(manager.HasLicenseCode(LicenseCodes.WindowsClient | LicenseCodes.WebAccess, manager.LicenseName, "AAAA-BBBB-CCCC-DDDD"));
        Assert.Equal("None", manager.GetLicenseText(manager.LicenseName, "AAAA-BBBB-CCCC-DDDD"));
        Assert.Equal(0, manager.GetLicenseCount(manager.LicenseName, "AAAA-BBBB-CCCC-DDDD"));
    }
}
