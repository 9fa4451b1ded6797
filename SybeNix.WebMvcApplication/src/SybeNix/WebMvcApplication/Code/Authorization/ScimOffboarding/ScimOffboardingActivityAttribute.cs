/*
 * Records when an action decorated with this filter last succeeded. After a result runs without
 * being cancelled, without an exception and with a 2xx status, the current UTC time goes into the
 * memory cache for seven days. The cache key is built from the options' ProjectId and Authority,
 * and LastSucceeded reads back that same key.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace SybeNix.WebMvcApplication.Code.Authorization.ScimOffboarding;

sealed class ScimOffboardingActivityAttribute : ActionFilterAttribute
{
    public override void OnResultExecuted(ResultExecutedContext context)
    {
        // A result that does not implement IStatusCodeActionResult, or whose StatusCode is null,
        // fails this pattern and is not recorded.
        if (context.Canceled || context.Exception != null || context.Result is not IStatusCodeActionResult { StatusCode: >= 200 and < 300 })
        {
            return;
        }

        var services = context.HttpContext.RequestServices;
        // If the cache or the options are not registered, the request finishes without recording
        // anything.
        if (services.GetService<Microsoft.Extensions.Caching.Memory.IMemoryCache>() is not { } cache ||
            services.GetService<Microsoft.Extensions.Options.IOptions<ScimOffboardingOptions>>()?.Value is not { } options)
        {
            return;
        }

        cache.Set(Key(options), DateTimeOffset.UtcNow, TimeSpan.FromDays(7));
    }

    internal static DateTimeOffset? LastSucceeded(
        Microsoft.Extensions.Caching.Memory.IMemoryCache cache, ScimOffboardingOptions options) =>
        cache.TryGetValue(Key(options), out DateTimeOffset time) ? time : null;

    /// <summary>
    /// The attribute type as the first tuple element keeps this key distinct from cache entries
    /// keyed only by ProjectId and Authority.
    /// </summary>
    private static object Key(ScimOffboardingOptions options) =>
        (typeof(ScimOffboardingActivityAttribute), options.ProjectId, options.Authority);
}
