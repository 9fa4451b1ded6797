/*
 * Pairs an OpenRouterDiscoveryError category with the localized message, so callers can branch on
 * the kind of failure.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenRouter;

public sealed class OpenRouterDiscoveryException(
    OpenRouterDiscoveryError error,
    string message,
    Exception? innerException = null)
    : Exception(message, innerException)
{
  public OpenRouterDiscoveryError Error { get; } = error;
}
