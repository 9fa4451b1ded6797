using System;
using System.Threading.Tasks;

namespace SybeNix.ReportDesigner.Code
{
    internal static class MyAsyncHelper
    {
        /// <summary>
        /// Blocks until the task that <paramref name="func"/> returns has finished, and throws its exception.
        /// It runs on the thread pool, so no synchronisation context of the caller can deadlock it.
        /// </summary>
        public static void RunSync(Func<Task> func)
        {
            Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
