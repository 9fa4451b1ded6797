using SybeNix.BackendRuntime;

namespace SybeNix.RuntimeFrontend.Helper;

public static class BackendDispatchUrlHelper
{
    /// <summary>
    /// The vendor backend's dispatch address, which the setting "alternativeBackendBaseUrl" can
    /// point elsewhere.
    /// </summary>
    public static string DispatchUrl => BackendHelper.DispatchUrl;
}
