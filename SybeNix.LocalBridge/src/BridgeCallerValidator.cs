/*
 * Takes the first argument that starts with the chrome-extension scheme as the caller origin, and
 * accepts only an exact, case-sensitive match of one fixed origin string.
 */
namespace SybeNix.LocalBridge;

public static class BridgeCallerValidator
{
    public static string? FindCallerOrigin(IEnumerable<string> arguments)
    {
        return arguments.FirstOrDefault(argument =>
            argument.StartsWith("chrome-extension://", StringComparison.Ordinal));
    }

    public static bool IsAllowed(string? callerOrigin)
    {
        return string.Equals(
            callerOrigin,
            "chrome-extension://cmpdmjhlegecmhmoebiajgkmklgmlenf/",
            StringComparison.Ordinal);
    }
}
