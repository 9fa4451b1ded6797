#if NETFRAMEWORK
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SybeNix.RuntimeFrontend
{
    // Members of newer .NET that the code here calls; in the assembly's root namespace, so found before imported ones.
    internal static class Net48Polyfills
    {
        /// <summary>net48 reads the body without a cancellation token; the token is checked before.</summary>
        public static Task<string> ReadAsStringAsync(this HttpContent content, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return content.ReadAsStringAsync();
        }

        extension(HttpStatusCode)
        {
            public static HttpStatusCode TooManyRequests => (HttpStatusCode)429;
        }
    }
}
#endif
