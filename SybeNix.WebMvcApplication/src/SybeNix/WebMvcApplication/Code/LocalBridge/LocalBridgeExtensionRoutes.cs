/*
 * Path prefix shared by the local bridge extension routes.
 */
namespace SybeNix.WebMvcApplication.Code.LocalBridge;

public static class LocalBridgeExtensionRoutes
{
    public const string RoutePrefix = "/local-bridge/extension";
}
