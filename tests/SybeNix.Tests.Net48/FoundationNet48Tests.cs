using SybeNix.DatabaseWriteGuard;
using Xunit;

namespace SybeNix.Tests.Net48;

public class FoundationNet48Tests
{
    [Fact]
    public void ProtocolGuard_allows_through_the_registered_callback_under_mono()
    {
        AppDomain.CurrentDomain.SetData(ProtocolGuard.CapabilityKey, new Func<string, bool, bool>((token, _) => token == "ok"));
        try
        {
            Assert.True(ProtocolGuard.Allows("ok"));
            Assert.False(ProtocolGuard.Allows("no"));
        }
        finally
        {
            AppDomain.CurrentDomain.SetData(ProtocolGuard.CapabilityKey, null);
        }
    }
}
