/*
 * Keeps an uploaded Word requirements file on disk between requests, so that later calls can open
 * it, rewrite it and finally consume it by token. StageAsync checks the upload and writes
 * data-protected content and JSON metadata into a temp folder named by a new GUID token, then
 * returns a ticket. Open checks that folder again for the same project and user, copies the plain
 * bytes into a separate lease folder and returns a lease. ReplaceWithPreparedContent writes the
 * lease file back into staging, and Consume moves the staging folder aside and deletes it. All of
 * this runs under one lock, which also guards the in-memory token sets; disposing the lease frees
 * its token and deletes the lease folder.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public sealed class RequirementWordImportStagingService
{
    /// <summary>
    /// Every staging ticket is a direct child folder of this temp folder, named by its token, and
    /// cleanup deletes any child whose name is not a GUID in "N" form.
    /// </summary>
    private const string RootFolderName = "SybeNixWebRequirementWordImports";
    /// <summary>
    /// A ticket expires 12 hours after staging; expiry is checked on every read and during the
    /// cleanup that runs on each stage call.
    /// </summary>
    private static readonly TimeSpan Lifetime = TimeSpan.FromHours(12);
    /// <summary>
    /// The same options are used to serialize and deserialize, so the metadata round-trips.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Separate purpose strings isolate the two protectors, so a content payload cannot be
    /// unprotected as metadata or the reverse.
    /// </summary>
    private readonly IDataProtector _metadataProtector;
    private readonly IDataProtector _contentProtector;
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<RequirementWordImportStagingService> _logger;
    private readonly object _gate = new();
    /// <summary>
    /// Tokens that have an open lease; Open refuses a second lease for the same token until
    /// ReleaseLease removes it.
    /// </summary>
    private readonly HashSet<string> _activeTokens = new(StringComparer.Ordinal);
    /// <summary>
    /// Tokens being consumed, which TryRead rejects; a token stays here only if Consume failed to
    /// move its folder.
    /// </summary>
    private readonly HashSet<string> _consumedTokens = new(StringComparer.Ordinal);

    public RequirementWordImportStagingService(
        IDataProtectionProvider dataProtectionProvider,
        TimeProvider timeProvider,
        ILogger<RequirementWordImportStagingService> logger)
    {
        _metadataProtector = dataProtectionProvider.CreateProtector("SybeNixManagement.Requirements.WordImport.Metadata.v1");
        _contentProtector = dataProtectionProvider.CreateProtector("SybeNixManagement.Requirements.WordImport.Content.v1");
        _timeProvider = timeProvider;
        _logger = logger;
    }

    public async Task<RequirementWordImportStageResult> StageAsync(string projectId,
        int userId,
        IFormFile file,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(file);
        // GetFileName drops any directory part the client sent, so "a/b/req.docx" becomes
        // "req.docx"; a null name becomes empty and goes through the checks below.
        var fileName = Path.GetFileName(file.FileName ?? string.Empty);

        // Length must be 1 to MaximumFileBytes, and the int.MaxValue check also guards the int
        // cast for the buffer capacity below.
        if (string.IsNullOrWhiteSpace(projectId)
            || userId <= 0
            || !RequirementWordImportService.IsSupportedFileName(fileName)
            || file.Length is <= 0 or > RequirementWordImportService.MaximumFileBytes
            || file.Length > int.MaxValue)
            return new RequirementWordImportStageResult(RequirementWordImportStageCode.InvalidInput, null);

        byte[] content;
        await using (var source = new MemoryStream((int)file.Length))
        {
            await file.CopyToAsync(source, cancellationToken);
            content = source.ToArray();
        }

        // The bytes themselves must carry a supported signature, not just the extension.
        if (!RequirementWordImportService.HasSupportedSignature(content, fileName))
            return new RequirementWordImportStageResult(RequirementWordImportStageCode.InvalidInput, null);

        lock (_gate)
        {
            // Expired and unreadable tickets are swept here on each stage call, under the lock.
            CleanupExpiredCore();
            // The "N" format gives 32 hex digits with no hyphens, the form TryRead and cleanup
            // parse.
            var token = Guid.NewGuid().ToString("N");
            var folder = TokenFolder(token);
            Directory.CreateDirectory(folder);
            var now = _timeProvider.GetUtcNow().UtcDateTime;
            var metadata = new StagedMetadata(
                projectId,
                userId,
                fileName,
                content.LongLength,
                Convert.ToHexString(SHA256.HashData(content)),
                now,
                now.Add(Lifetime));

            try
            {
                // If content is written but metadata is not, TryRead rejects the folder and
                // cleanup deletes it as unreadable.
                File.WriteAllBytes(ContentPath(folder), _contentProtector.Protect(content));
                File.WriteAllText(MetadataPath(folder), _metadataProtector.Protect(JsonSerializer.Serialize(metadata, JsonOptions)));
                return new RequirementWordImportStageResult(
                    RequirementWordImportStageCode.Succeeded,
                    new RequirementWordImportStageTicket(token, fileName, content.LongLength, metadata.Sha256, metadata.ExpiresUtc));
            }
            catch
            {
                // Removes the half-written folder before rethrowing.
                DeleteFolderCore(folder, "staging failure");
                throw;
            }
        }
    }

    /// <summary>
    /// Returns null when the ticket fails any TryRead check or already has an active lease; the
    /// caller must dispose the lease.
    /// </summary>
    public RequirementWordImportStagingLease? Open(string token, string projectId, int userId)
    {
        lock (_gate)
        {
            if (!TryRead(token, projectId, userId, out var folder, out var metadata, out var content))
                return null;

            if (!_activeTokens.Add(token))
                return null;

            // Lease folders sit outside the staging root, so cleanup never touches them; they hold
            // the unprotected bytes.
            var leaseFolder = Path.Combine(Path.GetTempPath(), "SybeNixRequirementWordImportLeases", Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(leaseFolder);
                // For "req.docx" the lease file is "source.docx".
                var leaseFile = Path.Combine(leaseFolder, "source" + Path.GetExtension(metadata!.OriginalFileName));
                File.WriteAllBytes(leaseFile, content);
                var source = RequirementWordImportService.CreateSource(leaseFile, metadata.OriginalFileName);
                // The source's hash must equal the stored hash, so the lease only exposes the
                // bytes TryRead verified.
                if (source is null || !string.Equals(source.Sha256, metadata.Sha256, StringComparison.Ordinal))
                {
                    _activeTokens.Remove(token);
                    DeleteFolderCore(leaseFolder, "invalid lease");
                    return null;
                }

                // The token stays in the active set until the lease is disposed.
                return new RequirementWordImportStagingLease(token, folder, source, leaseFolder, this);
            }
            catch
            {
                _activeTokens.Remove(token);
                DeleteFolderCore(leaseFolder, "lease creation failure");
                throw;
            }
        }
    }

    /// <summary>
    /// Makes whatever now sits in the lease file the staged content, after rechecking the ticket;
    /// returns false and changes nothing if the ticket or new bytes fail.
    /// </summary>
    public bool ReplaceWithPreparedContent(RequirementWordImportStagingLease lease,
        string projectId,
        int userId)
    {
        ArgumentNullException.ThrowIfNull(lease);
        lock (_gate)
        {
            if (!TryRead(lease.Token, projectId, userId, out var folder, out var metadata, out _))
                return false;

            var content = File.ReadAllBytes(lease.Source.FilePath);
            if (content.LongLength is <= 0 or > RequirementWordImportService.MaximumFileBytes
                || !RequirementWordImportService.HasSupportedSignature(content, metadata!.OriginalFileName))
                return false;

            // Only length and hash change; project, user, name, creation and expiry are kept, so
            // the expiry is not extended.
            var updated = metadata with
            {
                Length = content.LongLength,
                Sha256 = Convert.ToHexString(SHA256.HashData(content))
            };
            // Content goes first; if the metadata write then throws, the hash no longer matches
            // and TryRead rejects the ticket.
            File.WriteAllBytes(ContentPath(folder), _contentProtector.Protect(content));
            File.WriteAllText(MetadataPath(folder),
                _metadataProtector.Protect(JsonSerializer.Serialize(updated, JsonOptions)));
            return true;
        }
    }

    public void Consume(RequirementWordImportStagingLease lease)
    {
        ArgumentNullException.ThrowIfNull(lease);
        lock (_gate)
        {
            // On the early return below, the token stays in this set, so TryRead keeps rejecting
            // it though its folder remains.
            _consumedTokens.Add(lease.Token);
            // The quarantine name is not a plain GUID, so if deleting it fails the next cleanup
            // removes it.
            var quarantine = lease.StagingFolder + ".consumed-" + Guid.NewGuid().ToString("N");
            try
            {
                // If cleanup already removed the folder, nothing moves and the delete finds
                // nothing.
                if (Directory.Exists(lease.StagingFolder))
                    Directory.Move(lease.StagingFolder, quarantine);
                _consumedTokens.Remove(lease.Token);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                _logger.LogWarning(exception, "Could not quarantine a consumed requirements Word-import staging ticket.");
                return;
            }

            // The lease folder is left for ReleaseLease when the lease is disposed.
            DeleteFolderCore(quarantine, "successful import");
        }
    }

    /// <summary>
    /// Callers hold the gate; on false the outputs are empty defaults.
    /// </summary>
    private bool TryRead(string token,
        string projectId,
        int userId,
        out string folder,
        out StagedMetadata? metadata,
        out byte[] content)
    {
        folder = string.Empty;
        metadata = null;
        content = [];

        // Parsing the token first means only a 32-digit hex name can reach the path built in
        // TokenFolder.
        if (!Guid.TryParseExact(token, "N", out _) || _consumedTokens.Contains(token))
            return false;

        folder = TokenFolder(token);
        if (!File.Exists(MetadataPath(folder)) || !File.Exists(ContentPath(folder)))
            return false;

        try
        {
            metadata = JsonSerializer.Deserialize<StagedMetadata>(_metadataProtector.Unprotect(File.ReadAllText(MetadataPath(folder))), JsonOptions);
            // A wrong project or user gets the same false as a missing ticket; project ids compare
            // ordinally.
            if (metadata is null || metadata.ExpiresUtc <= _timeProvider.GetUtcNow().UtcDateTime
                || !string.Equals(metadata.ProjectId, projectId, StringComparison.Ordinal)
                || metadata.UserId != userId
                || !RequirementWordImportService.IsSupportedFileName(metadata.OriginalFileName))
                return false;

            content = _contentProtector.Unprotect(File.ReadAllBytes(ContentPath(folder)));
            // Length, size range, hash and signature must all agree, so altered content is
            // rejected.
            return content.LongLength == metadata.Length
                   && content.LongLength is > 0 and <= RequirementWordImportService.MaximumFileBytes
                   && string.Equals(Convert.ToHexString(SHA256.HashData(content)), metadata.Sha256, StringComparison.Ordinal)
                   && RequirementWordImportService.HasSupportedSignature(content, metadata.OriginalFileName);
        }
        catch (Exception exception) when (exception is CryptographicException or JsonException
                                             or IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(exception, "Rejected an unreadable requirements Word-import staging ticket.");
            return false;
        }
    }

    /// <summary>
    /// Cleanup covers every child folder of the root, including those of tokens with an open lease.
    /// </summary>
    private void CleanupExpiredCore()
    {
        var root = RootFolder();
        foreach (var folder in Directory.EnumerateDirectories(root))
        {
            if (!Guid.TryParseExact(Path.GetFileName(folder), "N", out _))
            {
                DeleteFolderCore(folder, "consumed or invalid ticket");
                continue;
            }

            try
            {
                // A missing metadata file throws FileNotFoundException, an IOException, so
                // incomplete folders are deleted below.
                var metadata = JsonSerializer.Deserialize<StagedMetadata>(
                    _metadataProtector.Unprotect(File.ReadAllText(MetadataPath(folder))),
                    JsonOptions);
                if (metadata is null || metadata.ExpiresUtc <= _timeProvider.GetUtcNow().UtcDateTime)
                    DeleteFolderCore(folder, "expired ticket");
            }
            catch (Exception exception) when (exception is CryptographicException or JsonException
                                                 or IOException or UnauthorizedAccessException)
            {
                _logger.LogWarning(exception, "Removing an unreadable requirements Word-import staging ticket.");
                DeleteFolderCore(folder, "unreadable ticket");
            }
        }
    }

    /// <summary>
    /// Deletion is best effort: a failure is logged and the caller carries on.
    /// </summary>
    private void DeleteFolderCore(string folder, string reason)
    {
        try
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(exception, "Could not remove a requirements Word-import temporary folder after {Reason}.", reason);
        }
    }

    /// <summary>
    /// Called once per lease from Dispose; afterwards the token can be leased again unless its
    /// folder is gone.
    /// </summary>
    internal void ReleaseLease(string token, string folder)
    {
        lock (_gate)
        {
            _activeTokens.Remove(token);
            DeleteFolderCore(folder, "lease disposal");
        }
    }

    private static string RootFolder()
    {
        var path = Path.Combine(Path.GetTempPath(), RootFolderName);
        Directory.CreateDirectory(path);
        return path;
    }

    private static string TokenFolder(string token) => Path.Combine(RootFolder(), token);
    private static string MetadataPath(string folder) => Path.Combine(folder, "metadata.protected");
    private static string ContentPath(string folder) => Path.Combine(folder, "content.protected");

    private sealed record StagedMetadata(string ProjectId,
        int UserId,
        string OriginalFileName,
        long Length,
        string Sha256,
        DateTime CreatedUtc,
        DateTime ExpiresUtc);
}

/// <summary>
/// Ticket is set only with Succeeded; InvalidInput carries null.
/// </summary>
public sealed record RequirementWordImportStageResult(RequirementWordImportStageCode Code,
    RequirementWordImportStageTicket? Ticket);

public sealed record RequirementWordImportStageTicket(string Token,
    string OriginalFileName,
    long Length,
    string Sha256,
    DateTime ExpiresUtc);

public sealed class RequirementWordImportStagingLease : IDisposable
{
    private readonly RequirementWordImportStagingService _owner;
    /// <summary>
    /// 0 until the first Dispose, then 1.
    /// </summary>
    private int _disposed;

    internal RequirementWordImportStagingLease(string token,
        string stagingFolder,
        RequirementWordImportSource source,
        string leaseFolder,
        RequirementWordImportStagingService owner)
    {
        Token = token;
        StagingFolder = stagingFolder;
        Source = source;
        LeaseFolder = leaseFolder;
        _owner = owner;
    }

    public string Token { get; }
    public string StagingFolder { get; }
    public RequirementWordImportSource Source { get; }
    private string LeaseFolder { get; }

    public void Dispose()
    {
        // Exchange makes ReleaseLease run at most once, even when Dispose is called twice or
        // concurrently.
        if (Interlocked.Exchange(ref _disposed, 1) == 0)
            _owner.ReleaseLease(Token, LeaseFolder);
    }
}
