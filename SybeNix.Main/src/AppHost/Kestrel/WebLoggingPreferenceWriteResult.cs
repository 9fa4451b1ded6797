namespace SybeNix.Main.AppHost.Kestrel;

/// <summary>
/// The outcome of writing the local web server's logging preference; on failure the path and the error tell the user
/// what to change by hand.
/// </summary>
public sealed class WebLoggingPreferenceWriteResult
{
    public bool IsSuccess { get; init; }
    public string ConfigurationFilePath { get; init; }
    public string ErrorMessage { get; init; }
}
