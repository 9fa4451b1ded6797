using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Provides dependency-free access to generated status-sharing resources.
/// </summary>
public static class StatusShareText
{
    /// <summary>
    /// The base name must match the embedded StatusShare resources; a mismatch fails at first
    /// lookup, not at startup.
    /// </summary>
    private static readonly ResourceManager Texts = new(
        "SybeNix.WebMvcApplication.Localization.StatusShare",
        typeof(StatusShareText).Assembly);

    // The keys the callers name.
    public const string MailTitle = nameof(MailTitle);
    public const string MailBody = nameof(MailBody);
    public const string Target = nameof(Target);
    public const string Progress = nameof(Progress);
    public const string Failed = nameof(Failed);
    public const string TrafficLight = nameof(TrafficLight);

    /// <summary>
    /// Returns one generated status-sharing string for the current UI culture.
    /// </summary>
    public static string Get(string key)
    {
        // Returns null for an unknown key; the caller must handle that.
        return Texts.GetString(key);
    }
}
