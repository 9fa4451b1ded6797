using SybeNix.DatabaseWriteGuard;
using Xunit;

namespace SybeNix.Tests;

public class FoundationTests
{
    [Fact]
    public void ProtocolGuard_asks_the_registered_callback_and_refuses_without_it()
    {
        AppDomain.CurrentDomain.SetData(ProtocolGuard.CapabilityKey, null);
        Assert.False(ProtocolGuard.Allows("db"));

        var asked = new List<bool>();
        AppDomain.CurrentDomain.SetData(ProtocolGuard.CapabilityKey,
            new Func<string, bool, bool>((token, first) => { asked.Add(first); return token == "ok" && !first; }));
        try
        {
            Assert.True(ProtocolGuard.Allows("ok"));
            Assert.Equal(new[] { true, false }, asked);
            Assert.False(ProtocolGuard.Allows("other"));
        }
        finally
        {
            AppDomain.CurrentDomain.SetData(ProtocolGuard.CapabilityKey, null);
        }
    }
}
