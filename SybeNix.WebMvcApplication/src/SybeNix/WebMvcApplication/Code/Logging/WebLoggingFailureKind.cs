/*
 * Kinds of logging failure; Unknown is 0 and the default.
 */
namespace SybeNix.WebMvcApplication.Code.Logging;

public enum WebLoggingFailureKind
{
    Unknown,
    AccessDenied,
    Io,
    InvalidConfiguration
}
