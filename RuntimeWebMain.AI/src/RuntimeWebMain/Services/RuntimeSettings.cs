namespace RuntimeWebMain.Services;

/// <summary>
/// Implements authentication settings for the admin area.
/// </summary>
public sealed class AuthenticationSettings : IAuthenticationSettings
{
    /// <summary>
    /// When true, the admin area can be reached without signing in.
    /// </summary>
    public bool AllowAnonymousAdminArea { get; set; }
    public string[] AdminUserEMailAddresses { get; set; }
}

/// <summary>
/// Implements caching settings for web middleware.
/// </summary>
public sealed class CacheSettings : ICacheSettings
{
    /// <summary>
    /// Minutes a cached response stays valid.
    /// </summary>
    public int ExpirationMinutes { get; set; }
}

/// <summary>
/// Implements debug-mode paths visibility settings.
/// </summary>
public sealed class DebuggingSettings : IDebuggingSettings
{
    public bool ShowProjectPath { get; set; }
}

/// <summary>
/// Implements internationalization/language settings.
/// </summary>
public sealed class InternationalizationSettings : IInternationalizationSettings
{
    /// <summary>
    /// Used when no language is chosen; "de" is the value a fresh settings object starts with until
    /// configuration overrides it.
    /// </summary>
    public string DefaultLanguage { get; set; } = "de";
    public string[] ActiveLanguages { get; set; }
}

/// <summary>
/// Implements security API settings and default behavior.
/// </summary>
public sealed class SecurityApiSettings : ISecurityApiSettings
{
    public string JwtSecret { get; set; }
    public string JwtValidIssuer { get; set; }
    public string JwtValidAudience { get; set; }
    public bool AlwaysUseSwagger { get; set; }
}

/// <summary>
/// Implements security settings for authentication and API behavior.
/// </summary>
public sealed class SecuritySettings : ISecuritySettings
{
    public bool AllowRegisterNewUsers { get; set; }
    public bool DisableOptIn { get; set; }
    /// <summary>
    /// Starts non-null so callers can read nested API settings even when configuration supplies no
    /// Api section.
    /// </summary>
    public ISecurityApiSettings Api { get; set; } = new SecurityApiSettings();
}

/// <summary>
/// Implements SMTP settings for email sending.
/// </summary>
public sealed class SmtpSettings : ISmtpSettings
{
    public string Security { get; set; }
    public string Authentication { get; set; }
    /// <summary>
    /// When true, mail is sent even if the server certificate fails validation.
    /// </summary>
    public bool IgnoreCertificateErrors { get; set; }
    public string TenantId { get; set; }
    public string ClientId { get; set; }
    public string FromAddress { get; set; }
    public string Host { get; set; }
    public int Port { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// Nullable so that an unset value can be told apart from an explicit false.
    /// </summary>
    public bool? UseSsl { get; set; }
}

/// <summary>
/// Implements user-related settings.
/// </summary>
public sealed class UserSettings : IUserSettings;
