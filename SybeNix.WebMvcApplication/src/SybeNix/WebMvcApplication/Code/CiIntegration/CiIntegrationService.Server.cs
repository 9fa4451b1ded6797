/*
 * Controls administration of CI connections and builds the HTTP addresses used to reach a CI
 * server from a connection's settings. The admin service checks access before every list or save.
 * Saves pass the caller's expected revision through to the store. CiEndpoint.Base validates the
 * whole input and returns a root ending in a slash. Job, Build and Queue resolve relative paths
 * against that root, so each address call revalidates the input. Failures surface as
 * CiIntegrationException carrying a short code string.
 */
#nullable enable
namespace SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Code.AI.Demo;
internal sealed record CiArtifact(Guid ImportId, Guid ProjectId, int TestRunId, int UserId, string IdentityHash, Guid ConnectionId, long ConnectionRevision, long BuildNumber, string Hash, byte[] Bytes, DateTime ExpiresUtc, string? PreviewToken = null, string? ReceiptJson = null, string? ReceiptToken = null);
public sealed class CiIntegrationAdminService(CiIntegrationStore store, Microsoft.AspNetCore.Authorization.IAuthorizationService authorization, DemoAiBudgetOptions demo)
{
    public async Task<IReadOnlyList<CiConnectionView>> ListAsync(System.Security.Claims.ClaimsPrincipal actor) { await EnsureAccessAsync(actor); return store.Connections().Select(View).ToArray(); }
    public async Task<CiConnectionView> SaveAsync(System.Security.Claims.ClaimsPrincipal actor, CiConnectionInput input, long expectedRevision, string? replacementSecret = null) { await EnsureAccessAsync(actor); return View(store.Save(input, expectedRevision, replacementSecret)); }
    internal async Task EnsureAccessAsync(System.Security.Claims.ClaimsPrincipal actor)
    {
        // The demo check runs before authorization, so even an admin is refused while the demo
        // budget is enabled.
        if (demo.Enabled) throw new CiIntegrationException("DemoRestricted");
        var result = await authorization.AuthorizeAsync(actor, null, "admin");
        if (!result.Succeeded) throw new UnauthorizedAccessException();
    }
    /// <summary>
    /// The view reports only whether the stored secret is non-empty, so callers learn that a secret
    /// exists without receiving it.
    /// </summary>
    internal static CiConnectionView View(CiConnection connection) => new(connection.Settings, connection.Revision, connection.Secret.Length>0);
}
public static class CiEndpoint
{
    public static Uri Base(CiConnectionInput input)
    {
        // Rejecting user info, query, fragment, backslashes and percent signs keeps the base URL
        // free of encoded or ambiguous parts that could change where later relative paths resolve.
        if (input.Id == Guid.Empty || string.IsNullOrWhiteSpace(input.Name) || input.Name.Length>200 || input.ProjectIds is null || input.ProjectIds.Length is < 1 or > 1000 || input.ProjectIds.Any(id=>id==Guid.Empty) || string.IsNullOrEmpty(input.BaseUrl) || input.BaseUrl.Length>1000 || !Uri.TryCreate(input.BaseUrl, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) || uri.UserInfo.Length>0 || uri.Query.Length>0 || uri.Fragment.Length>0 || input.BaseUrl.Contains('\\') || input.BaseUrl.Contains('%') || string.IsNullOrWhiteSpace(input.UserName) || input.UserName.Length>200 || input.UserName.Contains(':') || input.UserName.Any(char.IsControl)) throw new CiIntegrationException("InvalidConnection");
        ValidatePath(uri.AbsolutePath.Trim('/'), true); ValidatePath(input.JobPath); ValidatePath(input.ArtifactPath);
        // The job path must alternate "job" and a name. For example, "job/a/job/b" splits into
        // four parts with "job" at indexes 0 and 2 and passes, while "job/a/b" has three parts and
        // fails.
        var parts = input.JobPath.Split('/'); if (parts.Length % 2 != 0 || parts.Where((_,i)=>i%2==0).Any(p=>p!="job")) throw new CiIntegrationException("InvalidJobPath");
        return new Uri(uri.AbsoluteUri.TrimEnd('/') + "/");
    }
    public static Uri Job(CiConnectionInput input, string suffix="") => new(Base(input), input.JobPath + "/" + suffix);
    /// <summary>
    /// For example, build 42 with suffix "api" yields the root, then the job path, then "/42/api".
    /// </summary>
    public static Uri Build(CiConnectionInput input, long number, string suffix="") { if (number<=0) throw new CiIntegrationException("InvalidBuild"); return Job(input, number.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + suffix); }
    public static Uri Queue(CiConnectionInput input, string location)
    {
        var root = Base(input);
        // The location may be absolute or relative, but after resolution it must stay on the
        // root's scheme, host and port and under the root's "queue/item/" path.
        if (string.IsNullOrWhiteSpace(location) || location.Contains('%') || location.Contains('\\') || !Uri.TryCreate(root, location, out var uri) || uri.UserInfo.Length>0 || uri.Query.Length>0 || uri.Fragment.Length>0 || uri.Scheme!=root.Scheme || uri.Host!=root.Host || uri.Port!=root.Port || !uri.AbsolutePath.StartsWith(root.AbsolutePath + "queue/item/", StringComparison.Ordinal)) throw new CiIntegrationException("InvalidQueueLocation");
        var suffix=uri.AbsolutePath[(root.AbsolutePath.Length + "queue/item/".Length)..].TrimEnd('/');
        // NumberStyles.None rejects signs and whitespace. A location ending "queue/item/17/" gives
        // suffix "17" and is rebuilt as the canonical "queue/item/17/".
        if(!long.TryParse(suffix, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var id) || id <= 0) throw new CiIntegrationException("InvalidQueueLocation");
        return new Uri(root, "queue/item/" + id.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/");
    }
    /// <summary>
    /// An exact ordinal match against Build with an empty suffix means the location must end with
    /// the build number followed by a slash.
    /// </summary>
    public static void ValidateBuildLocation(CiConnectionInput input, long number, string location) { if(!Uri.TryCreate(location, UriKind.Absolute, out var uri) || !string.Equals(uri.AbsoluteUri, Build(input,number).AbsoluteUri, StringComparison.Ordinal)) throw new CiIntegrationException("InvalidBuildLocation"); }
    /// <summary>
    /// Each segment must be non-empty, must not be "." or "..", and may use only ASCII letters,
    /// digits, '-', '.' and '_'. An empty path is accepted only for the base URL's path.
    /// </summary>
    private static void ValidatePath(string path, bool allowEmpty=false) { if (path is null || path.Length > 1000 || (!allowEmpty && path.Length==0) || (path.Length>0 && path.Split('/').Any(part => part.Length==0 || part=="."||part==".." || part.Any(c=>!char.IsAsciiLetterOrDigit(c) && c is not '-' and not '.' and not '_')))) throw new CiIntegrationException("InvalidPath"); }
}
public sealed class CiIntegrationException(string code, Exception? inner=null): Exception(code, inner) { public string Code { get; } = code; }
