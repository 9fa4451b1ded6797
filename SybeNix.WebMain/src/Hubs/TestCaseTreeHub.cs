using Microsoft.AspNet.SignalR;

namespace SybeNix.WebMain
{
    /// <summary>
    /// Tells the browsers showing the test case tree that a node changed or was removed.
    /// </summary>
    public class TestCaseTreeHub : Hub
    {
    }
}
