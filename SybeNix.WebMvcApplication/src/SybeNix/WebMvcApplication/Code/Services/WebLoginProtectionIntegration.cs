/*
 * Registers the login-protection service with a validated state directory, and provides helpers
 * that key accounts and reject throttled logins.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;
using Resources;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.Services;

public static class WebLoginProtectionIntegration
{
    public static IServiceCollection AddWebLoginProtection(this IServiceCollection services, AppSettings settings, IWebHostEnvironment environment)
    {
        settings.LoginProtection.Validate();
        // Without a configured directory, state goes under LoginProtection in the admin database
        // folder. The path is checked before the singleton is registered, so a bad setting fails
        // during registration.
        var directory = GetStateDirectory(settings.LoginProtectionStateDirectory ?? Path.Combine(AdminDatabaseStorageHelper.DatabaseFolderPath.FullName, "LoginProtection"), environment.ContentRootPath, environment.WebRootPath);
        services.AddSingleton(provider => new LoginProtectionService(settings.LoginProtection, directory, logger: provider.GetRequiredService<ILogger<LoginProtectionService>>()));
        return services;
    }
    public static string GetStateDirectory(string directory, string contentRoot, string? webRoot)
    {
        if (!Path.IsPathFullyQualified(directory)) throw new InvalidOperationException("Login protection state directory must be absolute.");
        var fullPath = Path.GetFullPath(directory); var publicRoot = Path.GetFullPath(webRoot ?? Path.Combine(contentRoot, "wwwroot"));
        // Rejects the web root itself and anything below it, ignoring case; appending the
        // separator keeps a sibling such as wwwroot2 from matching wwwroot.
        if (string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar), publicRoot.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase) || fullPath.StartsWith(publicRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException("Login protection state must be outside the web root.");
        return fullPath;
    }
    /// <summary>
    /// Known users are keyed by id; otherwise the key is the trimmed, upper-cased name, so " bob "
    /// and "BOB" share one key.
    /// </summary>
    public static string AccountKey(int? userId, string userName) => userId is int id ? "user:" + id.ToString(CultureInfo.InvariantCulture) : "unknown:" + userName.Trim().ToUpperInvariant();
    /// <summary>
    /// Sets 503 when the service is unavailable and 429 otherwise, with a Retry-After of at least
    /// one second, and returns the matching localized message.
    /// </summary>
    public static string Reject(HttpResponse response, LoginAttempt attempt) { response.StatusCode = attempt.IsUnavailable ? StatusCodes.Status503ServiceUnavailable : StatusCodes.Status429TooManyRequests; response.Headers.RetryAfter = Math.Max(1, attempt.RetryAfterSeconds).ToString(CultureInfo.InvariantCulture); return attempt.IsUnavailable ? AccountRes.LoginProtectionUnavailable : AccountRes.LoginProtectionRetry; }
}
