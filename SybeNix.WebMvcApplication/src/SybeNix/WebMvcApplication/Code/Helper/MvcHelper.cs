/*
 * Holds one process-wide IHttpContextAccessor in a static field: Configure stores it and
 * GetHttpContextAccessor returns it, or null until Configure has run.
 */
using Microsoft.AspNetCore.Http;

using System.Runtime.CompilerServices;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class MvcHelper
	{
        private static IHttpContextAccessor? _httpContextAccessor;

        public static void Configure(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public static IHttpContextAccessor? GetHttpContextAccessor()
        {
            return _httpContextAccessor;
        }
    }
}
