/*
 * Asks a remote update service whether a newer program version exists. The constructor resolves
 * the service base address once, from configuration or a built-in default, and every request posts
 * to a fixed route relative to it. IsUpdatePresentAsync builds a description of the running
 * program and its environment with CreateCheckInformation, sends it as JSON and reads the JSON
 * reply. NormalizeExternalUrls is a separate static step that callers can apply to the reply's
 * links.
 */
using System.Net.Http.Json;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using SybeNix.AppVersion;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;
using SybeNix.BackendRuntime;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.UpdateCheck;

public sealed class AdminProgramUpdateCheckClient
{
    private const string DefaultCheckUpdateEndpoint =
        "https://updates.example/modules/6.0/Backend";
    private const string CheckUpdateConfigurationKey = "ws.url.checkUpdate";
    private const string CheckUpdateRoute = "api/v1/check-update/is-update-present";

    private readonly IHttpClientFactory _httpClientFactory;

    public AdminProgramUpdateCheckClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
        // Resolved once here, so a later change to the configured address only takes effect for a
        // new instance.
        ServiceEndpoint = CreateServiceEndpoint();
    }

    public Uri ServiceEndpoint { get; }

    public async Task<AdminUpdatePresentCheckResult> IsUpdatePresentAsync(
        string? licenseNumber,
        CancellationToken cancellationToken)
    {
        AdminUpdatePresentCheckInformation checkInformation =
            CreateCheckInformation(licenseNumber, quietIfNoUpdatePresent: false);
        using HttpClient client = _httpClientFactory.CreateClient();
        client.Timeout = TimeSpan.FromSeconds(30);
        using HttpResponseMessage response = await client.PostAsJsonAsync(
            new Uri(ServiceEndpoint, CheckUpdateRoute),
            checkInformation,
            cancellationToken);
        // A non-success status throws HttpRequestException, so callers see a rejected check as an
        // exception rather than as an empty result.
        response.EnsureSuccessStatusCode();
        AdminUpdatePresentCheckResult? result =
            await response.Content.ReadFromJsonAsync<AdminUpdatePresentCheckResult>(cancellationToken);
        // A JSON null body gives a default result instead of null, so callers never receive null.
        return result ?? new AdminUpdatePresentCheckResult();
    }

    public static void NormalizeExternalUrls(AdminUpdatePresentCheckResult result)
    {
        result.DownloadWebsiteUrl = NormalizeExternalUrl(result.DownloadWebsiteUrl);
        result.DirectDownloadUrl = NormalizeExternalUrl(result.DirectDownloadUrl);
        result.UpdateInformationUrl = NormalizeExternalUrl(result.UpdateInformationUrl);
    }

    public static string? NormalizeExternalUrl(string? value)
    {
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out Uri? uri))
        {
            return null;
        }
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            return null;
        }
        return uri.AbsoluteUri;
    }

    public static Uri CreateServiceEndpoint()
    {
        string? configured = FlexibleConfigurationManager.AppSettings[CheckUpdateConfigurationKey];
        // A blank or whitespace setting falls back to the default address, and a set value is
        // trimmed before use.
        string baseUrl = string.IsNullOrWhiteSpace(configured) ? DefaultCheckUpdateEndpoint : configured.Trim();
        string normalized = BackendHelper.ReplaceDefaultBackendUrl(baseUrl);
        return new Uri(normalized.TrimEnd('/') + "/");
    }

    public static AdminUpdatePresentCheckInformation CreateCheckInformation(
        string? licenseNumber,
        bool quietIfNoUpdatePresent)
    {
        // Uses the last write time of the file at AppVersionInfo.Location as the version date, or
        // the current local time when the location is empty.
        DateTime versionDate = string.IsNullOrEmpty(AppVersionInfo.Location)
            ? DateTime.Now
            : new FileInfo(AppVersionInfo.Location).LastWriteTime;
        var information = new AdminUpdatePresentCheckInformation
        {
            CurrentVersionStringToCheckAgainst = AppVersionInfo.Version.ToString(),
            EnvironmentInfo = new SafeApplicationEnvironmentInformation
            {
                LicenseKey = licenseNumber,
                NetVersion = Environment.Version.ToString(),
                OS = RuntimeInformation.OSDescription,
                UsedUILanguage3 = System.Globalization.CultureInfo.CurrentUICulture.Name,
                VersionDate = versionDate,
                VersionNo = AppVersionInfo.Version.ToString(),
                CurrentCultureLCID = System.Globalization.CultureInfo.CurrentCulture.LCID,
                CurrentUICultureLCID = System.Globalization.CultureInfo.CurrentUICulture.LCID
            },
            CustomValues =
            [
                CreateInfoValue("quiet-check", quietIfNoUpdatePresent.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                CreateInfoValue("program-build-flavor", "Web"),
                CreateInfoValue("program-commandline", Environment.CommandLine),
                CreateInfoValue("program-currentdirectory", Environment.CurrentDirectory),
                CreateInfoValue("program-entryassembly-location", AppVersionInfo.Location)
            ]
        };
        return information;
    }

    /// <summary>
    /// Null values become empty strings, so every custom entry carries a string value.
    /// </summary>
    private static AdminUpdateCheckInfoValue CreateInfoValue(string key, string? value)
        => new()
        {
            Key = key,
            Value = value ?? string.Empty
        };
}

[Serializable]
[DataContract]
public sealed class AdminUpdatePresentCheckInformation
{
    /// <summary>
    /// CreateCheckInformation does not set this, so it stays null in requests built there.
    /// </summary>
    [DataMember] public string? ApiKey { get; set; }
    [DataMember] public string? CurrentVersionStringToCheckAgainst { get; set; }
    [DataMember] public SafeApplicationEnvironmentInformation? EnvironmentInfo { get; set; }
    [DataMember] public AdminUpdateCheckInfoValue[]? CustomValues { get; set; }
}
