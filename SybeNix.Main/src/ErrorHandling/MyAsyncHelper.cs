/*
 * Runs an async operation to completion on the calling thread through AsyncBridge, blocking until
 * the returned task finishes.
 */
using System;

namespace SybeNix.Main.ErrorHandling
{
    internal static class MyAsyncHelper
    {
        public static void RunSync(Func<System.Threading.Tasks.Task> func)
        {
            using (AsyncBridge.AsyncHelper.AsyncBridge bridge = AsyncBridge.AsyncHelper.Wait)
            {
                bridge.Run(func());
            }
        }
    }
}
