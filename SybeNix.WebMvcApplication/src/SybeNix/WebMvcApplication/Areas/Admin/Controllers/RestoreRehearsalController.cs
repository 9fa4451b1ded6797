/*
 * Serves an admin page that takes two uploaded zip archives, runs a restore drill on them, and
 * keeps one receipt of the outcome as JSON in the admin settings table. Run checks both uploads
 * and takes a process-wide lock without waiting, so only one drill runs at a time. It then records
 * each archive's name and hash prefix, runs the probe, saves the receipt in a transaction and
 * redirects to Index, which reads the receipt back. Upload errors and busy rejections show Index
 * again with the stored receipt and an error status. The receipt tracks the latest run and the
 * last passed run separately.
 */
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Dapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Data.Sqlite;
using System.Text.Json;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Http;
using SybeNix.WebMvcApplication.Areas.Admin.Code.RestoreDrill;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Areas.Admin.Controllers;

/// <summary>
/// The restore rehearsal form and its last receipt.
/// </summary>
[Area("Admin")]
[Route("admin/restore-rehearsal")]
[Authorize(Policy = "admin")]
[TypeFilter(typeof(DemoFilter), Order = -1000)]
[AutoValidateAntiforgeryToken]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class RestoreRehearsalController(
    ILogger<RestoreRehearsalController> logger) : Controller
{
    /// <summary>
    /// Sha256Prefix holds the first 16 hex characters of the digest, which is the first 8 bytes.
    /// </summary>
    public sealed record ArchiveStamp(string Name, string Sha256Prefix);

    public sealed record Receipt(
        RestoreDrillResult? Latest, DateTimeOffset? CompletedUtc, DateTimeOffset? LastSuccessfulUtc,
        ArchiveStamp? ProjectArchive = null, ArchiveStamp? ServerArchive = null);

    private const string ReceiptSetting = "RestoreRehearsalReceipt";
    /// <summary>
    /// Extra room for multipart boundaries and part headers. The whole request may carry two full
    /// archives plus this, and each part may carry one archive plus this.
    /// </summary>
    private const long MultipartOverhead = 64 * 1024;
    /// <summary>
    /// Static, so every controller instance in the process shares it. A count of 1 allows one drill
    /// at a time.
    /// </summary>
    private static readonly SemaphoreSlim RunLock = new(1, 1);

    public sealed class DemoFilter(DemoAiBudgetOptions demo) : IAuthorizationFilter
    {
        private readonly DemoAiBudgetOptions demo = demo;

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            // Setting Result ends the pipeline, so while the demo option is enabled every action
            // here answers 404.
            if (this.demo.Enabled) { context.Result = new NotFoundResult(); }
        }
    }

    [HttpGet("")]
    public IActionResult Index() =>
        this.View(this.ReadReceipt());

    /// <summary>
    /// Runs the restore drill on an uploaded project archive and server archive.
    /// </summary>
    [HttpPost("run")]
    [RequestSizeLimit(RestoreDrillProbe.MaximumArchiveBytes * 2 + MultipartOverhead)]
    [RequestFormLimits(
        MultipartBodyLengthLimit = RestoreDrillProbe.MaximumArchiveBytes + MultipartOverhead,
        ValueCountLimit = 8)]
    public async Task<IActionResult> Run(
        IFormFile projectZip,
        IFormFile serverZip,
        CancellationToken cancellationToken)
    {
        // A file is null when its form field is missing. Empty files and files larger than the
        // probe's archive limit are rejected before any work starts.
        if (projectZip == null || serverZip == null
                || projectZip.Length <= 0
                || projectZip.Length > RestoreDrillProbe.MaximumArchiveBytes
                || serverZip.Length <= 0
                || serverZip.Length > RestoreDrillProbe.MaximumArchiveBytes)
        {
            return this.ShowError(StatusCodes.Status400BadRequest, "InvalidUpload");
        }

        // A zero timeout returns false at once if a drill is running, so a second request gets 409
        // instead of queueing. The finally below is reached only after the lock was acquired.
        if (!await RunLock.WaitAsync(0, cancellationToken))
        {
            return this.ShowError(StatusCodes.Status409Conflict, "Busy");
        }

        try
        {
            ArchiveStamp projectArchive = await ReadArchiveStampAsync(projectZip, cancellationToken).ConfigureAwait(false);
            ArchiveStamp serverArchive = await ReadArchiveStampAsync(serverZip, cancellationToken).ConfigureAwait(false);

            // The drill opens both uploads again instead of reusing the streams hashed above.
            RestoreDrillResult result = await RestoreDrillProbe.RunAsync(
                projectZip.OpenReadStream, serverZip.OpenReadStream, cancellationToken).ConfigureAwait(false);
            // If the request is cancelled after the drill finishes, no receipt is saved.
            cancellationToken.ThrowIfCancellationRequested();

            this.SaveReceipt(result, DateTimeOffset.UtcNow, projectArchive, serverArchive);
            // Redirecting after the post means reloading the page does not upload and run the
            // drill again.
            return this.RedirectToAction(nameof(Index), new { originUrl = AdminPageNavigation.Origin(this.Request) });
        }
        finally
        {
            RunLock.Release();
        }
    }

    /// <summary>
    /// A client error cannot replace the last receipt and is never logged as one.
    /// </summary>
    private ViewResult ShowError(int status, string error)
    {
        this.ViewData["RestoreRehearsalError"] = error;
        // The view is named explicitly so this works from the Run action.
        ViewResult result = this.View("Index", this.ReadReceipt());
        result.StatusCode = status;
        return result;
    }

    private Receipt ReadReceipt() =>
        this.ParseReceipt(AdminDatabaseSettingsManager.GetValue(ReceiptSetting));

    /// <summary>
    /// Ignores an older run finishing after a newer one. A passed run also advances
    /// the time of the last successful run.
    /// </summary>
    private void SaveReceipt(
        RestoreDrillResult result, DateTimeOffset completedUtc, ArchiveStamp projectArchive,
        ArchiveStamp serverArchive)
    {
        using SqliteConnection connection = AdminDatabaseStorageHelper.GetConnection();
        connection.Open();
        using SqliteTransaction transaction = connection.BeginTransaction();
        // The read happens inside the transaction, so comparing with the stored receipt and
        // replacing it is one unit.
        Receipt current = this.ParseReceipt(connection.ExecuteScalar<string>(
            "SELECT [Value] FROM [Values] WHERE [Name] = @Name",
            new { Name = ReceiptSetting },
            transaction));
        // With a stored time of 10:05 and this run at 10:04, the stored receipt is kept. With
        // equal times, this run replaces it.
        Receipt latest = current.CompletedUtc is { } recorded && recorded > completedUtc
            ? current
            : current with
            {
                Latest = result,
                CompletedUtc = completedUtc,
                ProjectArchive = projectArchive,
                ServerArchive = serverArchive
            };
        // This runs even when the older-run branch kept the stored receipt. For example, if the
        // stored run at 10:05 failed, the last success was 9:00 and this run passed at 10:04, then
        // LastSuccessfulUtc becomes 10:04 while Latest stays the 10:05 failure.
        if (result.Passed && (latest.LastSuccessfulUtc is not { } lastSuccessful
                || lastSuccessful < completedUtc))
        {
            latest = latest with { LastSuccessfulUtc = completedUtc };
        }

        // Delete then insert keeps a single row for the setting.
        connection.Execute(
            "DELETE FROM [Values] WHERE [Name] = @Name; " +
                "INSERT INTO [Values] ([Name], [Value]) VALUES (@Name, @Value);",
            new { Name = ReceiptSetting, Value = JsonSerializer.Serialize(latest) }, transaction);
        transaction.Commit();
    }

    private Receipt ParseReceipt(string? value)
    {
        if (value != null)
        {
            try
            {
                // A stored JSON null deserializes to null and falls through to the empty receipt.
                if (JsonSerializer.Deserialize<Receipt>(value) is { } parsed) { return parsed; }
            }
            catch (JsonException exc)
            {
                logger.LogWarning(exc, "Could not read the restore rehearsal receipt.");
            }
        }

        // Returned when there is no setting or it cannot be read, so the page always has a receipt
        // to show.
        return new Receipt(null, null, null);
    }

    /// <summary>
    /// Recognition data only: the file name without its path or control characters,
    /// and a short prefix of the SHA-256 digest.
    /// </summary>
    internal static async Task<ArchiveStamp> ReadArchiveStampAsync(
        IFormFile file, CancellationToken cancellationToken)
    {
        // Turning backslashes into slashes lets both Windows and Unix paths lose their folders.
        // For example, "C:\backups\site.zip" becomes "site.zip".
        string name = file.FileName.Replace('\\', '/');
        name = name[(name.LastIndexOf('/') + 1)..];
        // The name is cut to 180 characters before trimming.
        name = new string(name.Where(character => !char.IsControl(character)
            && char.GetUnicodeCategory(character) != UnicodeCategory.Format).Take(180).ToArray()).Trim();

        using Stream stream = file.OpenReadStream();
        byte[] digest = await SHA256.HashDataAsync(stream, cancellationToken).ConfigureAwait(false);
        return new ArchiveStamp(name, Convert.ToHexString(digest)[..16]);
    }
}
