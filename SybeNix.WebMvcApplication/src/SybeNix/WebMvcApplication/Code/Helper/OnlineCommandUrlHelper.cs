/*
 * Builds links to the backend dispatch URL for online commands, adding the trimmed command, app
 * version, build date, a fixed Web flavor and the current cultures as query parameters.
 */
using System.Globalization;
using System.IO;

using Microsoft.AspNetCore.WebUtilities;

using SybeNix.AppVersion;
using SybeNix.RuntimeFrontend.Helper;

namespace SybeNix.WebMvcApplication.Code.Helper;
public static class OnlineCommandUrlHelper
{
    public static string SupportPageUrl => CreateOnlineCommandUrl(@"CmdWebSupport");

    public static string CreateOnlineCommandUrl(string command)
    {
        // The version date is the last write time of the file at AppVersionInfo.Location, or the
        // current time when no location is known; it is sent in round-trip "O" format.
        DateTime versionDate = string.IsNullOrEmpty(AppVersionInfo.Location)
            ? System.DateTime.Now
            : new FileInfo(AppVersionInfo.Location).LastWriteTime;

        return QueryHelpers.AddQueryString(
            BackendDispatchUrlHelper.DispatchUrl,
            new Dictionary<string, string>()
            {
                { @"Cmd", command.Trim() },
                { @"VersionNo", AppVersionInfo.Version.ToString() },
                { @"VersionDate", versionDate.ToString("O", CultureInfo.InvariantCulture) },
                { @"BuildFlavor", @"Web" },
                { @"CurrentCulture", CultureInfo.CurrentCulture.Name },
                { @"CurrentUICulture", CultureInfo.CurrentUICulture.Name }
            });
    }
}
