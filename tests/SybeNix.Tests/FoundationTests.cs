using SybeNix.DatabaseWriteGuard;
using VelbeLio;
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

    [Fact]
    public void OrderPosition_clone_keeps_every_other_value_and_leaves_the_source()
    {
        var pool = new object();
        var source = new OrderPositionStoreInformation
            { ThreadPoolManager = pool, AsynchronousMode = AsynchronousMode.Decide, UserValue = "u" };

        var clone = source.CloneSetPostExecuteCallback("cb");

        Assert.NotSame(source, clone);
        Assert.Same(pool, clone.ThreadPoolManager);
        Assert.Equal(AsynchronousMode.Decide, clone.AsynchronousMode);
        Assert.Equal("u", clone.UserValue);
        Assert.Null(source.PostExecuteCallback);
        Assert.Null(source.CloneSetAsynchronousMode(AsynchronousMode.Asynchronous).UserValue);
    }
}
