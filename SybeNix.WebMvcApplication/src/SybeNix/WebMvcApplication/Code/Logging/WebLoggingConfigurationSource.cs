/*
 * Where logging settings came from; AppSettings is 0 and the default.
 */
namespace SybeNix.WebMvcApplication.Code.Logging;

public enum WebLoggingConfigurationSource
{
    AppSettings,
    Persisted,
    Invalid
}
