/*
 * Builds a ZIP evidence package for one release review snapshot. The package holds an HTML report,
 * JSON of the comparison sources and the acceptance decisions, the selected attachment files and a
 * SHA-256 checksum list. Export checks the selection, reads the snapshot through the
 * project-checked ReadSource and pages through the decision history. It then reads the attachments
 * and builds the archive. Afterwards it reads the snapshot hash, decision revision and attachment
 * metadata again and rejects the result if any of them changed meanwhile. Build and Render both
 * stop with EvidencePackageTooLarge once output passes maximumBytes, and they check cancellation
 * between steps.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ReleaseEvidence;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>Builds an immutable package from the previously tenant/scope/snapshot-proven review source.</summary>
internal sealed class ReleaseEvidencePackageService
{
    /// <summary>
    /// Upper bound on attachment ids accepted per export; a larger selection fails with
    /// EvidencePackageInvalidSelection.
    /// </summary>
    const int MaximumSelectedFiles = 50;
    /// <summary>
    /// Upper bound on history rows scanned across all pages, counted before rows are filtered to
    /// the snapshot.
    /// </summary>
    const int MaximumHistoryRows = 2500;

    readonly ReleaseReviewWebService reviews = new();
    readonly ReleaseAcceptanceStore store = new();
    /// <summary>
    /// Web defaults give camelCase property names, and the converter writes enum values as their
    /// names instead of numbers.
    /// </summary>
    static readonly JsonSerializerOptions ExportJson = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Runs the same active-user and project checks as Export, then passes the comparison result on
    /// so attachments can be listed for it.
    /// </summary>
    public (ReleaseReviewSnapshot Snapshot, IReadOnlyList<ReleaseEvidenceAttachment> Attachments) List(
        Runtime.Code.BusinessLogic.Projects.Project project, User user, Guid snapshotId)
    {
        var (snapshot, result) = ReadSource(project, user, snapshotId);
        return (snapshot, ReleaseEvidencePackageAttachments.List(project, user, result.Result));
    }

    public byte[] Export(Runtime.Code.BusinessLogic.Projects.Project project, User user, Guid snapshotId,
        IReadOnlyList<int> attachmentIds, int maximumBytes, CancellationToken cancellationToken)
    {
        // Rejects more than 50 ids, any id below 1 and duplicates. For example, [3, 3] has one
        // distinct value against a count of two. An empty list is accepted and gives a package
        // without attachment files.
        if (attachmentIds.Count > MaximumSelectedFiles || attachmentIds.Any(id => id < 1) ||
            attachmentIds.Distinct().Count() != attachmentIds.Count)
            throw new ReleaseReviewConflictException("EvidencePackageInvalidSelection");
        cancellationToken.ThrowIfCancellationRequested();
        var (snapshot, result) = ReadSource(project, user, snapshotId);
        // Taken before the history is read, so that the comparison after building detects any
        // decision recorded while the package was being assembled.
        var decisionRevision = store.GetDecisionRevision(project, snapshot.TargetContextId);
        var decisions = ReadHistory(project, user, snapshot, cancellationToken);
        // Sorting by id keeps the archive entries and the report list in the same order whatever
        // order the files arrive in.
        var evidence = ReleaseEvidencePackageAttachments.Read(project, user, result.Result, attachmentIds,
            maximumBytes, cancellationToken)
            .OrderBy(file => file.Attachment.Id).ToArray();
        // The single timestamp used in sources.json, in every attachment record and in the HTML
        // report.
        var exported = DateTime.UtcNow;
        var bytes = Build(snapshot, result.Result, decisions, evidence, exported, maximumBytes, cancellationToken);
        // The second read repeats the authorization checks and lets the payload hash and decision
        // revision be compared with the first read. On a mismatch the built bytes are discarded
        // and SourcesChanged is thrown.
        var (freshSnapshot, _) = ReadSource(project, user, snapshotId);
        if (freshSnapshot.PayloadHash != snapshot.PayloadHash ||
            store.GetDecisionRevision(project, snapshot.TargetContextId) != decisionRevision)
            throw new ReleaseReviewConflictException("SourcesChanged");
        // Each packaged file must still appear in freshly read metadata under its id, and that
        // metadata must compare equal to the record that was read, otherwise
        // EvidenceAttachmentUnavailable is thrown.
        if (evidence.Length > 0)
        {
            var selected = ReleaseEvidencePackageAttachments.ReadMetadata(project, user, result.Result,
                attachmentIds, cancellationToken).ToDictionary(file => file.Id);
            if (evidence.Any(file => !selected.TryGetValue(file.Attachment.Id, out var current) ||
                current != file.Attachment))
                throw new ReleaseReviewConflictException("EvidenceAttachmentUnavailable");
        }
        cancellationToken.ThrowIfCancellationRequested();
        return bytes;
    }

    (ReleaseReviewSnapshot Snapshot, ReleaseReviewPayload Result) ReadSource(Runtime.Code.BusinessLogic.Projects.Project project,
        User user, Guid snapshotId)
    {
        // Inactive users are refused before anything is read, with the same key as a project
        // mismatch.
        if (!user.IsActive) throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");
        var source = reviews.Read(project, user, snapshotId);
        // The snapshot and both comparison sides must belong to the given project; any other
        // project id is treated as forbidden.
        if (source.Snapshot.ProjectId != project.UniqueID ||
            source.Payload.Result.Base.ProjectId != project.UniqueID ||
            source.Payload.Result.Target.ProjectId != project.UniqueID)
            throw new UnauthorizedAccessException("ReleaseSnapshotForbidden");
        return source;
    }

    /// <summary>
    /// Pages backwards by passing each page's NextBeforeRevision into the next request until it is
    /// null. It keeps only decisions of this snapshot and returns them in ascending revision order.
    /// </summary>
    ReleaseAcceptanceDecision[] ReadHistory(Runtime.Code.BusinessLogic.Projects.Project project, User user,
        ReleaseReviewSnapshot snapshot, CancellationToken cancellationToken)
    {
        var decisions = new List<ReleaseAcceptanceDecision>();
        // Null is passed for the first page request.
        long? before = null;
        var count = 0;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            var page = store.GetHistoryPage(project, user, snapshot.TargetContextId, before, snapshot.ProjectId);
            count += page.Items.Count;
            // The count includes rows of other snapshots. For example, 2,400 rows followed by a
            // page of 200 gives 2,600, which throws even if only a few rows belong to this
            // snapshot.
            if (count > MaximumHistoryRows) throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
            decisions.AddRange(page.Items.Where(item => item.SnapshotId == snapshot.Id));
            before = page.NextBeforeRevision;
        }
        while (before is not null);
        return decisions.OrderBy(item => item.Revision).ToArray();
    }

    static byte[] Build(ReleaseReviewSnapshot snapshot, ProjectReleaseComparisonResult result,
        IReadOnlyList<ReleaseAcceptanceDecision> decisions, IReadOnlyList<ReleaseEvidenceAttachmentFile> evidence,
        DateTime exportedUtc, int maximumBytes, CancellationToken cancellationToken)
    {
        // The path comes from AttachmentPath, the same function that names the archive entries, so
        // sources.json points at the real entries.
        var attachments = evidence.Select(file => new
        {
            id = file.Attachment.Id,
            name = file.Attachment.Name,
            resultItemId = file.Attachment.ResultItemId,
            path = AttachmentPath(file.Attachment),
            exportedUtc
        }).ToArray();
        // The ZipArchive below is opened with leaveOpen true. Disposing it writes the central
        // directory, so the length check and ToArray must run after its using block ends.
        using var output = new MemoryStream();
        // Sums the uncompressed bytes of every entry, including the checksum file.
        var total = 0L;
        var checksums = new StringBuilder();
        using (var archive = new ZipArchive(output, ZipArchiveMode.Create, true))
        {
            // Each entry counts toward the budget before it is written. It also appends a line of
            // lowercase hex hash, two spaces and path, the layout that sha256sum -c reads.
            void Add(string path, byte[] content, bool checksum = true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                total += content.Length;
                if (total > maximumBytes) throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
                if (checksum) checksums.Append(Convert.ToHexStringLower(SHA256.HashData(content))).Append("  ")
                    .Append(path).Append('\n');
                using var stream = archive.CreateEntry(path).Open();
                stream.Write(content);
            }
            // Render also checks its own character count against the same limit, so a very large
            // report fails before it reaches Add.
            Add("index.html", Render(snapshot, result, decisions, evidence, exportedUtc, maximumBytes, cancellationToken));
            Add("sources.json", JsonSerializer.SerializeToUtf8Bytes(new
            {
                format = "garravio-release-evidence-package",
                version = 1,
                selectedSnapshotId = snapshot.Id,
                projectId = snapshot.ProjectId,
                snapshot.CapturedUtc,
                snapshot.ContentFingerprint,
                exportedUtc,
                baseSide = ProjectSide(result.Base),
                targetSide = ProjectSide(result.Target),
                counts = result.Counts,
                attachments
            }, ExportJson));
            // The decision fields are projected one by one, so only the listed properties reach
            // the JSON.
            Add("decisions.json", JsonSerializer.SerializeToUtf8Bytes(decisions.Select(decision => new
            {
                snapshotId = decision.SnapshotId,
                decision.Revision,
                decision.Outcome,
                decision.DecidedUtc,
                decision.ActorName,
                decision.ResponsibleName,
                decision.Comment,
                decision.OpenPoints
            }), ExportJson));
            // Paths are attachments/<id><ext>. Duplicate ids are rejected, so no two entries share
            // a path.
            foreach (var file in evidence) Add(AttachmentPath(file.Attachment), file.Bytes);
            // Added last and left out of its own list, because it cannot contain its own hash; its
            // bytes still count toward total.
            Add("SHA256SUMS.txt", Encoding.UTF8.GetBytes(checksums.ToString()), false);
        }
        // The final check uses the compressed archive length, including ZIP headers and directory,
        // which the per-entry total does not cover.
        if (output.Length > maximumBytes)
            throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
        return output.ToArray();
    }

    /// <summary>
    /// The path uses only the attachment id and a cleaned extension, never the stored name. For
    /// example, "report.PDF" with id 12 gives attachments/12.pdf, "a.tar.gz" gives .gz, and a name
    /// without an extension gives .bin.
    /// </summary>
    static string AttachmentPath(ReleaseEvidenceAttachment attachment)
    {
        var extension = Path.GetExtension(attachment.Name);
        // Length includes the dot, so the allowed range is one to nine ASCII letters or digits
        // after it; anything else becomes .bin.
        if (extension.Length is < 2 or > 10 || !extension[1..].All(char.IsAsciiLetterOrDigit))
            extension = ".bin";
        return FormattableString.Invariant($"attachments/{attachment.Id}{extension.ToLowerInvariant()}");
    }

    /// <summary>
    /// Shapes one comparison side as an anonymous object for sources.json; shorthand members take
    /// camelCase names from the Web serializer policy.
    /// </summary>
    static object ProjectSide(ProjectReleaseComparisonSide side)
    {
        return new
        {
            contextId = side.Context.Id,
            title = side.Context.Title,
            externalReference = side.Context.ExternalReference,
            side.CapturedUtc,
            side.Sources,
            side.Gaps,
            entries = side.Entries.Select(entry => new
            {
                entry.Title,
                variantTitle = entry.VariantTitle,
                entry.IsExpected,
                identity = entry.Identity,
                testRunId = entry.TestRunId,
                plannedTestCaseId = entry.PlannedTestCaseId,
                plannedVariantId = entry.PlannedVariantId,
                testCaseRevisionId = entry.TestCaseRevisionId,
                linkedRequirementIds = entry.LinkedRequirementIds,
                resultItemId = entry.Execution.ResultItemId,
                state = entry.Execution.State,
                resultTitle = entry.Execution.ResultTitle,
                evidenceFingerprint = entry.Execution.EvidenceFingerprint,
                checkedRequirementIds = entry.Execution.CheckedRequirementIds,
                entry.Gaps
            })
        };
    }

    /// <summary>
    /// Text looks up a localized string by key and then encodes it; H encodes null as an empty
    /// string, so every value inserted into the report goes through HTML encoding.
    /// </summary>
    static string Text(string key) => H(ReleaseReviewLocalization.Get(key));
    internal static string H(string? value) => HtmlEncoder.Default.Encode(value ?? "");

    static byte[] Render(ReleaseReviewSnapshot snapshot, ProjectReleaseComparisonResult result,
        IReadOnlyList<ReleaseAcceptanceDecision> decisions, IReadOnlyList<ReleaseEvidenceAttachmentFile> attachments,
        DateTime exportedUtc, int maximumBytes, CancellationToken cancellationToken)
    {
        // The "u" format writes a sortable value with a trailing Z, using invariant culture and no
        // time-zone conversion.
        static string Time(DateTime value) => value.ToString("u", System.Globalization.CultureInfo.InvariantCulture);
        // Any UI culture whose two-letter code is de yields lang="de"; every other culture yields
        // en.
        var language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";
        // The policy blocks scripts and every external load but allows inline styles, which the
        // style block below needs.
        var html = new StringBuilder("<!doctype html><html lang=\"" + language + "\"><meta charset=\"utf-8\">" +
            "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
            "<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; style-src 'unsafe-inline'; base-uri 'none'\">");
        // Compares the character count, not the UTF-8 byte count, with maximumBytes; larger byte
        // sizes are caught later by Add.
        void CheckSize()
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (html.Length > maximumBytes) throw new ReleaseReviewConflictException("EvidencePackageTooLarge");
        }
        void WriteSide(ProjectReleaseComparisonSide side, string heading)
        {
            html.Append("<h2>").Append(Text(heading)).Append(" · ").Append(H(side.Context.Title)).Append("</h2><ul>");
            foreach (var source in side.Sources)
            {
                html.Append("<li>").Append(H(source.TestPlanTitle)).Append(" · ").Append(H(source.TestRunTitle));
                // The environment is appended only when it is not blank and the run title does not
                // already end with it. For example, a run "Nightly QA" with environment "qa" shows
                // no extra part.
                var environment = source.EnvironmentTitle.Trim();
                if (environment.Length > 0 && !source.TestRunTitle.Trim().EndsWith(environment, StringComparison.OrdinalIgnoreCase))
                    html.Append(" · ").Append(H(environment));
                html.Append(" · #").Append(source.TestRunId).Append("</li>");
            }
            html.Append("</ul>");
            if (side.Entries.Count == 0) html.Append("<p>").Append(Text("NoRows")).Append("</p>");
            else
            {
                html.Append("<div class=\"table\"><table><thead><tr>");
                foreach (var column in new[] { "Test", "PackageRun", "PackageResult", "PackageCaseVersion" })
                    html.Append("<th scope=\"col\">").Append(Text(column)).Append("</th>");
                html.Append("</tr></thead><tbody>");
                foreach (var entry in side.Entries)
                {
                    html.Append("<tr><th scope=\"row\">").Append(H(entry.Title));
                    if (!string.IsNullOrWhiteSpace(entry.VariantTitle))
                        html.Append("<br>").Append(H(entry.VariantTitle));
                    html.Append("</th><td>#").Append(entry.TestRunId).Append("</td><td>");
                    // Without a result title, the localized state is shown. With one, the state is
                    // added below the title only when it is not Effective.
                    if (string.IsNullOrWhiteSpace(entry.Execution.ResultTitle))
                        html.Append(Text(entry.Execution.State.ToString()));
                    else
                    {
                        html.Append(H(entry.Execution.ResultTitle));
                        if (entry.Execution.State != ProjectReleaseExecutionState.Effective)
                            html.Append("<br>").Append(Text(entry.Execution.State.ToString()));
                    }
                    html.Append("</td><td><code>").Append(H(entry.TestCaseRevisionId)).Append("</code></td></tr>");
                    CheckSize();
                }
                html.Append("</tbody></table></div>");
            }
        }
        // The title and styles are appended before the body, after the local functions are
        // declared; the order of appends fixes the document structure.
        html.Append("<title>").Append(H(snapshot.Name)).Append("</title><style>\r\n" +
            "body{font:1rem system-ui,sans-serif;max-width:75rem;margin:2rem auto;padding:0 1rem;color:#172235;background:#fff}\r\n" +
            "table{border-collapse:collapse;width:100%}th,td{text-align:start;padding:.45rem;border-bottom:1px solid #cbd5e1;vertical-align:top}\r\n" +
            "th{background:#f1f5f9}td,code{overflow-wrap:anywhere}.table{overflow-x:auto}p,li{line-height:1.55}\r\n" +
            "</style><body><main>");
        html.Append("<h1>").Append(H(snapshot.Name)).Append("</h1><p>").Append(Text("Captured")).Append(' ')
            .Append(Time(snapshot.CapturedUtc)).Append(" · ").Append(Text("PackageExported")).Append(' ')
            .Append(Time(exportedUtc)).Append("</p><p><code>").Append(snapshot.Id).Append("</code></p>");
        WriteSide(result.Base, "Base");
        WriteSide(result.Target, "Target");
        html.Append("<h2>").Append(Text("History")).Append("</h2>");
        if (decisions.Count == 0) html.Append("<p>").Append(Text("PackageNoDecisions")).Append("</p>");
        else
        {
            html.Append("<ol>");
            foreach (var decision in decisions)
            {
                // The value attribute makes each list number show the decision revision instead of
                // its position.
                html.Append("<li value=\"").Append(decision.Revision).Append("\"><strong>")
                    .Append(Text(decision.Outcome.ToString())).Append("</strong> · ").Append(Time(decision.DecidedUtc)).Append(" · ")
                    .Append(H(decision.ActorName)).Append("<br>").Append(Text("Responsible")).Append(" · ")
                    .Append(H(decision.ResponsibleName));
                if (!string.IsNullOrWhiteSpace(decision.Comment)) html.Append("<p>").Append(H(decision.Comment)).Append("</p>");
                if (decision.OpenPoints.Count > 0)
                {
                    html.Append("<ul>");
                    foreach (var point in decision.OpenPoints) html.Append("<li>").Append(H(point)).Append("</li>");
                    html.Append("</ul>");
                }
                html.Append("</li>");
                CheckSize();
            }
            html.Append("</ol>");
        }
        html.Append("<h2>").Append(Text("PackageAttachments")).Append("</h2>");
        if (attachments.Count == 0) html.Append("<p>").Append(Text("PackageNoAttachments")).Append("</p>");
        else
        {
            // The list shows each encoded attachment name next to its archive path, which is shown
            // because the name is not used in the file name.
            html.Append("<p>").Append(Text("PackageLiveAttachments")).Append("</p><ul>");
            foreach (var file in attachments)
                html.Append("<li>").Append(H(file.Attachment.Name)).Append(" · <code>")
                    .Append(AttachmentPath(file.Attachment)).Append("</code></li>");
            html.Append("</ul>");
        }
        // Tells readers how to check the files against SHA256SUMS.txt.
        html.Append("<h2>SHA-256</h2><p>").Append(Text("PackageCheckHelp")).Append("</p><p><code>sha256sum -c SHA256SUMS.txt</code></p>")
            .Append("<p><code>").Append("Get-FileHash -Algorithm SHA256 -LiteralPath .\\index.html").Append("</code></p></main></body></html>");
        // Final size check after the closing tags, before the string is encoded to UTF-8.
        CheckSize();
        return Encoding.UTF8.GetBytes(html.ToString());
    }
}
