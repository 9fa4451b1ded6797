using Microsoft.Extensions.Options;

namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId;

/// <summary>
/// Reads the anonymous id from its cookie, or makes a new one, puts it into the request's
/// features and writes the cookie back with the renewed expiry when sliding expiration is on.
/// </summary>
public sealed class AnonymousIdMiddleware(RequestDelegate next, IOptions<AnonymousIdCookieOptions> options)
{
    public async Task InvokeAsync(HttpContext context)
    {
        AnonymousIdCookieOptions settings = options.Value;
        AnonymousIdData? data = AnonymousIdEncoder.Decode(context.Request.Cookies[settings.CookieName]);
        DateTime expires = DateTime.UtcNow.AddSeconds(settings.TimeoutInSeconds);
        var feature = new AnonymousIdFeature { AnonymousId = data?.AnonymousId ?? Guid.NewGuid().ToString() };
        context.Features.Set<IAnonymousIdFeature>(feature);

        if (data?.AnonymousId == null || settings.SlidingExpiration)
        {
            context.Response.Cookies.Append(
                settings.CookieName,
                AnonymousIdEncoder.Encode(new AnonymousIdData(feature.AnonymousId, expires))!,
                new CookieOptions
                {
                    Expires = expires,
                    HttpOnly = true,
                    SameSite = SameSiteMode.Lax,
                    Secure = settings.CookieName.StartsWith("__Secure-", StringComparison.Ordinal) || context.Request.IsHttps
                });
        }

        await next(context);
    }
}
