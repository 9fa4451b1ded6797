/*
 * Builds the preview plan for importing a vendor migration package into one target test unit.
 * Prepare first validates the package's shape and limits, then takes table locks inside the
 * transaction, checks the acting user and the target permissions, and fingerprints the target
 * context. It then sorts each case into new, unchanged, update or conflict, with blocker codes,
 * and runs a second pass that adds name conflicts. The preview id is a hash over the project,
 * user, target, settings, classified items, folder states and field bindings.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationService
{
    /// <summary>
    /// Validation, locking and the permission checks must all pass before any case is classified;
    /// each failure throws rather than producing a partial preview.
    /// </summary>
    private static Preparation Prepare(Project project, User user, VendorMigrationPackage package, int targetUnitId,
        ReleaseReviewTransaction tx, int caseLimit = 500, IReadOnlyDictionary<string, int>? completedTargets = null,
        string? expectedTargetContext = null)
    {
        // Runs first, so a malformed package throws Invalid before any lock is taken or any row is
        // read.
        ValidatePackage(package, caseLimit, completedTargets);
        var gherkin = package.Gherkin != null;
        // Where TryLockVistaTable returns false, a SELECT with TABLOCK and HOLDLOCK takes a shared
        // table lock that SQL Server holds until the transaction ends. The table names are fixed
        // literals inside the interpolated SQL.
        foreach (var table in new[] { "Users", "UserGroups", "UserMemberships", "ObjectPermissions", "Settings", "TestSuits", "TestCases", "TestCaseVariants", "Attachments", "TestCaseDependencies" })
            if (!tx.TryLockVistaTable(table)) tx.Value($"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)");
        // The attribute tables are locked only when the package carries effective field decisions.
        if (EffectiveDecisions(package).Any())
            foreach (var table in new[] { "AttributeStyles", "AttributeStyleFields", "Attributes" })
                if (!tx.TryLockVistaTable(table)) tx.Value($"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)");
        // An inactive actor and a missing unit both produce the same Forbidden error.
        if (!IsActor(project, user, tx)) throw Error("Forbidden");
        var unit = ReadUnit(project, targetUnitId) ?? throw Error("Forbidden");
        if (!project.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, unit)) throw Error("Forbidden");
        var target = ReadTargetContext(project, user, unit, tx, expectedTargetContext);
        var resultImport = package.ResultImport;
        if (resultImport != null) ValidateResultImportTarget(project, user, tx, resultImport);
        // The result is used later: Recognizes excuses name collisions with cases from earlier
        // batches, and Dependencies is handed on with the preparation.
        var batchTargets = BackgroundTargets.Validate(project, user, tx, unit, package, completedTargets);
        var items = new List<Prepared>();
        // A lookup returns an empty sequence for an external id that has no relationships, so
        // cases without dependencies need no special case.
        var grouped = package.Relationships.ToLookup(r => r.FromExternalId, StringComparer.Ordinal);
        var targets = LoadRequirementTargets(project, user, tx, package.RequirementLinks);
        // A null RequirementLinks array is treated as having no links.
        var linkGrouped = (package.RequirementLinks ?? Array.Empty<VendorMigrationRequirementLink>())
            .ToLookup(link => link.CaseExternalId, StringComparer.Ordinal);
        var folderStates = new Dictionary<int, FolderState>();
        var fieldTargets = new Dictionary<string, TestUnit>(StringComparer.Ordinal);
        // Each distinct folder path is resolved once with the create flag false. The callback
        // records a field target under its path, and folderStates collects state that is later
        // hashed into the preview id.
        var folderTargets = package.Cases.Select(c => c.FolderPath).Distinct(StringComparer.Ordinal)
            .ToDictionary(path => path, path => ResolveFolder(project, user, tx, unit, path, false, folderStates, fieldTarget => fieldTargets.Add(path, fieldTarget)), StringComparer.Ordinal);
        // Runs after folder resolution because fieldTargets is filled only by the ResolveFolder
        // callbacks.
        var fieldPlan = PrepareFields(project, tx, user, unit, package, fieldTargets);
        foreach (var item in package.Cases)
        {
            // The key includes the unit's UniqueID and the Gherkin flag, so the same external id
            // under another unit or mode reads a different origin setting.
            var source = OriginKey(package.SourceKey, item.ExternalId, unit.UniqueID, gherkin);
            var origin = ReadSetting<Origin>(project, tx, source);
            var existing = origin == null ? null : ReadCase(project, origin.Id);
            if (existing != null && !project.ObjectPermissionManager.HasReusableStepPermission(tx, user, existing, true)) throw Error("Forbidden");
            var blockers = new List<string>();
            // Relationships are sorted by target id, so their order in the package does not change
            // the hash.
            var sourceHash = SourceHash(item, grouped[item.ExternalId].OrderBy(r => r.ToExternalId, StringComparer.Ordinal).ToArray(), fieldPlan);
            // Links are folded in only for cases that have them, so a case without links keeps its
            // base hash. Links are sorted by issue key and carry the requirement's UniqueID rather
            // than its numeric id.
            if (linkGrouped.Contains(item.ExternalId))
                sourceHash = Hash(new
                {
                    Base = sourceHash,
                    Links = linkGrouped[item.ExternalId].OrderBy(link => link.JiraIssueKey, StringComparer.Ordinal)
                        .Select(link => new { link.JiraIssueKey, ReqUID = targets[link.TargetRequirementId].UniqueID }).ToArray()
                });
            string appliedHash = "", state = "new";
            if (origin != null)
            {
                // A stored origin must match this project, this unit and a case that still exists;
                // otherwise the case is blocked as TargetIdentityMissing.
                if (origin.Project != project.UniqueID || origin.Area != unit.UniqueID || existing == null || origin.Object != existing.UniqueID)
                    blockers.Add("TargetIdentityMissing");
                else
                {
                    appliedHash = LiveHash(existing);
                    var sourceChanged = origin.SourceHash != sourceHash;
                    var localChanged = origin.AppliedHash != appliedHash;
                    // For a non-Gherkin case, any source change blocks it. For Gherkin, a source
                    // change blocks it only together with a local edit. So a Gherkin case whose
                    // source changed and whose live hash still equals AppliedHash becomes an
                    // unblocked "update".
                    if (sourceChanged && (!gherkin || localChanged)) blockers.Add("SourceChanged");
                    if (localChanged) blockers.Add("LocalChanged");
                    state = sourceChanged ? "update" : "unchanged";
                }
            }
            var folder = folderTargets[item.FolderPath];
            foreach (var attachment in item.Attachments)
            {
                // A limit of 0 or less disables the size check. A limit of 10 MB allows up to 10 ×
                // 1024 × 1024 = 10,485,760 bytes, computed in long arithmetic.
                if (project.Settings.MaxAttachmentSizeMB > 0 && attachment.Content.Length > project.Settings.MaxAttachmentSizeMB * 1024L * 1024L)
                    blockers.Add("AssetSizeNotAllowed");
                var extension = Path.GetExtension(attachment.Path).TrimStart('.');
                // Allowed entries are trimmed of spaces and of a leading '*' or '.', so "*.pdf",
                // ".pdf" and "pdf" all accept "report.PDF". An empty list allows every extension.
                if (project.Settings.AllowedAttachmentExtensions.Length > 0 && !project.Settings.AllowedAttachmentExtensions.Any(e => e.Trim().TrimStart('*', '.').Equals(extension, StringComparison.OrdinalIgnoreCase)))
                    blockers.Add("AssetExtensionNotAllowed");
            }
            // Any blocker overrides the state chosen above, including "update".
            if (blockers.Count > 0) state = "conflict";
            // Several attachments can add the same code, so blockers are de-duplicated.
            // PreviousName is set only for a Gherkin rename, and Gherkin content is omitted for
            // unchanged cases.
            items.Add(new Prepared(item, source, sourceHash, appliedHash, existing, folder?.ID,
                new(item.ExternalId, item.Name, state, existing?.ID, blockers.Distinct().ToArray())
                {
                    PreviousName = gherkin && existing != null && existing.Title != item.Name ? existing.Title : null,
                    GherkinContent = gherkin && state != "unchanged"
                        ? new(item.Description, item.Prerequisites, item.Steps, item.ExpectedResult) : null
                }));
        }
        // These are existing targets that will be updated without conflict; a same-titled row that
        // is one of them is not a collision.
        var recognized = items.Where(i => i.Target != null && i.Item.Blockers.Length == 0)
            .Select(i => i.Target!.ID).ToHashSet();
        // A second pass is needed because recognized must cover every item before collisions are
        // judged.
        for (var position = 0; position < items.Count; position++)
        {
            var item = items[position];
            var isRename = gherkin && item.Item.Status == "update" && item.Item.PreviousName != null;
            // Existing targets are skipped unless they are a Gherkin rename, and items whose
            // folder did not resolve are skipped too.
            if ((item.Target != null && !isRename) || item.FolderId == null)
                continue;
            // A rename whose new name matches another item's name in the batch
            // (case-insensitively) skips the database check and goes straight to NameConflict.
            if (!(isRename && items.Any(other => other.Key != item.Key && other.Source.Name.Equals(item.Source.Name, StringComparison.OrdinalIgnoreCase))))
            {
                var collision = TestCaseVersionService.Rows(project, "SELECT [ID] FROM [TestCases] WHERE [TestSuitID]=@Unit AND [Title]=@Title", ("@Unit", item.FolderId.Value), ("@Title", item.Source.Name));
                // For a rename, a same-titled row counts unless it is the item's own case or
                // another case in this batch that is being updated to a different name. For a new
                // case, a row counts unless it is recognized here or by an earlier batch.
                if (!collision.Select(r => Convert.ToInt32(r["ID"])).Any(id => isRename
                        ? id != item.Target!.ID && !items.Any(other => other.Target is { } existing && existing.ID == id && other.Item.Status == "update" && !other.Source.Name.Equals(item.Source.Name, StringComparison.OrdinalIgnoreCase))
                        : !recognized.Contains(id) && !batchTargets.Recognizes(id))) continue;
            }
            // The record is replaced with a with-expression: its status becomes conflict and
            // NameConflict is added to its existing blockers.
            items[position] = item with { Item = item.Item with { Status = "conflict", Blockers = [.. item.Item.Blockers, "NameConflict"] } };
        }
        var id = Hash(new
        {
            Project = project.UniqueID,
            User = user.UniqueID,
            Parent = unit.UniqueID,
            unit.ParentID,
            Package = PackageHash(package),
            Editor = project.Settings.TextEditorMode,
            AttachmentLimit = project.Settings.MaxAttachmentSizeMB,
            Extensions = project.Settings.AllowedAttachmentExtensions,
            Items = items.Select(i => new { i.Key, i.SourceHash, i.LocalHash, i.Item }).ToArray(),
            Folders = folderStates.Values.OrderBy(folder => folder.Id).ToArray(),
            Fields = fieldPlan.Bindings.Select(binding => new { binding.Source, binding.Name, binding.Type, binding.Action, StyleUID = binding.Style?.UniqueID, ExistingUID = binding.Existing?.UniqueID }).ToArray()
        });
        // ImportedResultCount sums the results of the historical runs when they exist; otherwise
        // it uses the length of the flat Results array, or 0 when there is no result import.
        var preview = new VendorMigrationPreview(id, items.Select(i => i.Item).ToArray(), fieldPlan.Diagnostics)
            {
                Fields = fieldPlan.Results,
                Candidates = fieldPlan.Candidates,
                FieldOptions = fieldPlan.Options,
                TargetContextFingerprint = target,
                ImportedResultCount = package.ResultImport?.HistoricalRuns?.Sum(run => run.Results.Length) ?? package.ResultImport?.Results.Length ?? 0,
                HistoricalRunCount = package.ResultImport?.HistoricalRuns?.Length,
                ExecutionHistory = package.ExecutionHistory,
                Gherkin = package.Gherkin
            };
        return new Preparation(unit, [.. items], preview, fieldPlan) { PriorDependencies = batchTargets.Dependencies, Requirements = targets };
    }
    /// <summary>
    /// Reloads the three attachment and editor settings from the persisted global values (a missing
    /// value becomes "") before hashing, so the fingerprint reflects stored settings. Unlike the
    /// preview id, it also includes the unit's Title. It throws TargetChanged when a fingerprint
    /// supplied by the caller no longer matches.
    /// </summary>
    private static string ReadTargetContext(Project project, User user, TestUnit unit, ReleaseReviewTransaction tx, string? expectedTargetContext)
    {
        foreach (var key in new[] { "TextEditorMode", "MaxAttachmentSizeMB", "AllowedAttachmentExtensions" })
            project.Settings.DynamicSettings.RefreshPersistedValue(key, tx.ReadGlobalSetting(project, key) ?? "");
        var target = Hash(new
        {
            Project = project.UniqueID,
            User = user.UniqueID,
            Parent = unit.UniqueID,
            unit.ParentID,
            unit.Title,
            Editor = project.Settings.TextEditorMode,
            AttachmentLimit = project.Settings.MaxAttachmentSizeMB,
            Extensions = project.Settings.AllowedAttachmentExtensions
        });
        if (expectedTargetContext != null && target != expectedTargetContext) throw Error("TargetChanged");
        return target;
    }
    private static bool IsActor(Project project,User user, ReleaseReviewTransaction tx)
    {
        // Rejects a null user, a user bound to another project instance, a non-positive id or an
        // empty UniqueID before any query runs.
        if (user == null || !ReferenceEquals(user.Project, project) || user.ID <= 0 || user.UniqueID == Guid.Empty) return false;
        var rows = TestCaseVersionService.Rows(project, "SELECT * FROM [Users] WHERE [ID]=@ID", ("@ID", user.ID));
        // Requires exactly one row, with IsActive non-null and true and a UniqueID that parses and
        // equals the user's. Only then does Load refresh the user from that row.
        if (rows.Length != 1 || rows[0]["IsActive"] is DBNull || !Convert.ToBoolean(rows[0]["IsActive"]) ||
            !Guid.TryParse(Convert.ToString(rows[0]["UniqueID"]), out var unique) || unique != user.UniqueID)
            return false;
        user.Load(rows[0]);
        return true;
    }
    private static int[] ValidatePackage(VendorMigrationPackage package, int caseLimit = 500, IReadOnlyDictionary<string, int>? completedTargets = null)
    {
        // Limits: SourceKey up to 200 characters, 1 to caseLimit cases, up to 2000 relationships,
        // up to 250 field decisions; Diagnostics must be present.
        if (package == null || string.IsNullOrWhiteSpace(package.SourceKey) || package.SourceKey.Length > 200 || package.Cases == null || package.Cases.Length == 0 || package.Cases.Length > caseLimit || package.Relationships == null || package.Relationships.Length > 2000 || package.Diagnostics == null || (package.FieldDecisions?.Count ?? 0) > 250)
            throw Error("Invalid");
        var ids = new HashSet<string>(StringComparer.Ordinal);
        foreach (var item in package.Cases)
        {
            // ids.Add returns false for a repeated external id, so duplicates within the package
            // make it Invalid.
            if (item == null || string.IsNullOrWhiteSpace(item.ExternalId) || item.ExternalId.Length > 200 || !ids.Add(item.ExternalId) ||
                string.IsNullOrWhiteSpace(item.Name) || item.Name.Length > 500 || item.FolderPath == null || item.Description == null || item.ExpectedResult == null || item.Prerequisites == null || item.Steps == null || item.Attributes == null || item.Attachments == null)
                throw Error("Invalid");
            // Called only so that its checks on the path can throw; the result is not kept.
            FolderParts(item.FolderPath);
            foreach (var attachment in item.Attachments)
                if (attachment == null || attachment.Content == null || string.IsNullOrWhiteSpace(attachment.Path) || attachment.Path.Length > 240 || attachment.Path.Replace('\\', '/').Split('/').Any(part => part is "." or ".." or ""))
                    throw Error("Invalid");
        }
        if (package.Gherkin is { } gherkin)
        {
            // A Gherkin package must use the default case limit and no completed targets. It needs
            // a 40- or 64-character hex commit and a bare .feature file name, and it may carry no
            // result import, history, relationships or field decisions. Every case must have
            // non-blank text in all four fields.
            if (completedTargets != null || caseLimit != 500 || gherkin.Commit?.Length is not (40 or 64) || !gherkin.Commit.All(Uri.IsHexDigit) ||
                string.IsNullOrWhiteSpace(gherkin.FileName) || gherkin.FileName.Length > 260 || gherkin.FileName.Contains('/') ||
                gherkin.FileName.Contains('\\') || !string.Equals(Path.GetExtension(gherkin.FileName), ".feature", StringComparison.OrdinalIgnoreCase) ||
                package.ResultImport != null || package.ExecutionHistory != null || package.Relationships.Length != 0 ||
                package.FieldDecisions is { Count: > 0 } || package.Cases.Any(item => string.IsNullOrWhiteSpace(item.Description) ||
                    string.IsNullOrWhiteSpace(item.Prerequisites) || string.IsNullOrWhiteSpace(item.ExpectedResult) ||
                    string.IsNullOrWhiteSpace(item.Steps)))
                throw Error("Invalid");
        }
        // Package-wide totals: the combined length of all Steps values may not exceed 500, and
        // attachment content may not exceed 64 × 1024 × 1024 bytes, summed as long.
        if (package.Cases.Sum(item => item.Steps.Length) > 500 ||
            package.Cases.Sum(item => item.Attachments.Sum(attachment => (long)attachment.Content.Length)) > 64L * 1024 * 1024)
            throw Error("Invalid");
        if (package.ResultImport is { } runs)
            ValidateResultImportCases(runs, ids);
        ValidateRequirements(package, ids);
        var pairs = new HashSet<(string, string)>();
        foreach (var relationship in package.Relationships)
        {
            // Only "depends-on" is accepted. The source must be in the package, and the target
            // must be in the package or in completedTargets. A repeated (from, to) pair is
            // Invalid.
            if (relationship == null || relationship.Type != "depends-on" || !ids.Contains(relationship.FromExternalId) ||
                (!ids.Contains(relationship.ToExternalId) && (completedTargets == null || !completedTargets.ContainsKey(relationship.ToExternalId))) ||
                !pairs.Add((relationship.FromExternalId, relationship.ToExternalId)))
                throw Error("Invalid");
        }
        // Pairs that point at completed targets from earlier batches are left out of the ordering;
        // only dependencies inside this package are ordered.
        return OrderByDependencies(package, pairs.Where(pair => ids.Contains(pair.Item2)).ToHashSet());
    }
    private static void ValidateRequirements(VendorMigrationPackage package, IReadOnlySet<string> ids)
    {
        if (package.RequirementLinks is not { Length: > 0 } links) return;
        // Requirement links are accepted only for sources whose key starts with "xray:" or
        // "zephyr:", never with Gherkin, and at most 2000 of them.
        if (links.Length > 2000 || package.Gherkin != null || (!package.SourceKey.StartsWith("xray:", StringComparison.Ordinal) && !package.SourceKey.StartsWith("zephyr:", StringComparison.Ordinal))) throw Error("Invalid");
        var issueIds = new Dictionary<string, int>(StringComparer.Ordinal);
        var pairs = new HashSet<(string, string)>();
        foreach (var link in links)
        {
            // Each Jira issue key must map to one requirement id across the package. For example,
            // links ABC-1→7 and then ABC-1→9 are Invalid, and the same case linked twice to ABC-1
            // is Invalid as well.
            if (link == null || !ids.Contains(link.CaseExternalId) || link.TargetRequirementId <= 0 ||
                !VendorMigrationPackageReader.IsJiraIssueKey(link.JiraIssueKey) || !pairs.Add((link.CaseExternalId, link.JiraIssueKey)) ||
                (issueIds.TryGetValue(link.JiraIssueKey, out var existingId) && existingId != link.TargetRequirementId)) throw Error("Invalid");
            issueIds[link.JiraIssueKey] = link.TargetRequirementId;
        }
    }
}
