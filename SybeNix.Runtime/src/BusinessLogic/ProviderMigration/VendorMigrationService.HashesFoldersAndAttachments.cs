/*
 * Supports vendor migration imports. It finds an earlier finished result run that already holds
 * the same imported results, and it escapes imported plain text for the project's editor mode. It
 * computes SHA-256 fingerprints of migration packages and stored test cases, and it resolves or
 * creates nested test-unit folders from slash-separated paths. Attachment files are written into
 * the project's Attachments folder through a pending file that is then moved into place, and
 * cleanup is registered on the transaction's rollback. Every attachment path passes
 * RequireLocalPath before any file access. Migration state is kept as JSON rows in the Settings
 * table for the project.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

using Path = System.IO.Path;

public static partial class VendorMigrationService
{
    /// <summary>
    /// Returns the ID of a finished run for this plan, environment and source whose cases and
    /// evidence exactly equal the expected results. The first match in run ID order that the user
    /// can view wins. A match the user cannot view throws Forbidden. With exclusiveSource, any
    /// other finished run for the source throws RequestConflict. Otherwise it returns null.
    /// </summary>
    private static int? FindExistingResultRun(Project project, User user, ReleaseReviewTransaction transaction,
        int planId, int environmentId, string source, VendorMigrationLatestResult[] results,
        IReadOnlyDictionary<string, TestCase> targets, bool exclusiveSource)
    {
        // Maps each target case ID to its expected evidence string. ToDictionary throws if two
        // results resolve to the same case, and the indexer throws if an external ID has no
        // target.
        Dictionary<int, string> expected = results.ToDictionary(item => targets[item.ExternalId].ID,
            item => new VendorImportedExecution(item.Outcome, item.ExecutedUtc).ToStorageValue());
        IAdoNetQuerier querier = transaction.Querier;
        // The inner join drops runs without planned cases. A planned case with several result
        // items yields several rows with the same TestCaseID.
        DataTable runs = querier.ExecuteTable(
            "SELECT r.[ID] AS [RunID], p.[TestCaseID], e.[VendorImportEvidence]\r\n" +
            "FROM [TestRuns] r\r\n" +
            "INNER JOIN [RunnableTestCases] p ON p.[TestRunID]=r.[ID]\r\n" +
            "LEFT JOIN [RunnableTestCaseResultItems] e ON e.[RunnableTestCaseID]=p.[ID]\r\n" +
            "WHERE r.[TestPlanID]=@Plan AND r.[TestEnvironmentID]=@Environment\r\n" +
            "    AND r.[VendorImportSource]=@Source AND r.[State]=@Finished\r\n" +
            "ORDER BY r.[ID]",
            querier.CreateParameterCollection(
                querier.CreateParameter("@Plan", planId),
                querier.CreateParameter("@Environment", environmentId),
                querier.CreateParameter("@Source", source),
                querier.CreateParameter("@Finished", "Finished")),
            new DataCacheInformation(DataCacheUsage.DoesNotAffect, new[] { "TestRuns" }));
        bool forbidden = false;
        TestRunTreeController tests = new(project, user);
        foreach (IGrouping<int, DataRow> run in runs.AsEnumerable().GroupBy(row => row.Field<int>("RunID")))
        {
            HashSet<int> cases = [];
            // Tests exact set equality. Each row needs an int case ID not already seen in this
            // run, an expected entry and equal evidence, and the distinct count must equal the
            // expected count. Example: expected {5:"a",7:"b"} matches rows (5,"a"),(7,"b"). It
            // fails on (5,"a") alone by count, and fails on an extra (9,"c") or a repeated 5.
            if (run.All(row => row["TestCaseID"] is int wire && cases.Add(wire) && expected.TryGetValue(wire, out string value) &&
                string.Equals(row.Field<string>("VendorImportEvidence"), value, StringComparison.Ordinal))
                && cases.Count == expected.Count)
            {
                // This is set before the visibility check, so a matching run the user cannot see
                // ends in Forbidden rather than a conflict or null.
                forbidden = true;
                TestRun existing = project.TestRunManager.GetTestRunByID(run.Key);
                if (existing != null && tests.CanViewTestRun(existing))
                {
                    return existing.ID;
                }
            }
        }
        if (forbidden)
        {
            throw Error("Forbidden");
        }
        // Rows counts joined case rows, so it is positive whenever any finished run for this
        // source has at least one planned case.
        if (exclusiveSource && runs.Rows.Count > 0)
        {
            throw Error("RequestConflict");
        }
        return null;
    }

    /// <summary>
    /// Normalizes CRLF and lone CR to LF first. Empty input returns an empty string rather than an
    /// empty paragraph.
    /// </summary>
    private static string ImportText(Project project, string text)
    {
        if (text.Length == 0)
        {
            return "";
        }
        text = text.Replace("\r\n", "\n").Replace('\r', '\n');
        // For Markdown, each line is HTML-encoded and then Markdown punctuation is
        // backslash-escaped. For example, "a*b" becomes "a\*b". A '#' directly after '&' is left
        // alone so numeric entities from HtmlEncode stay intact. Lines are joined with two spaces
        // before the newline so each one stays a hard line break. Otherwise the encoded text is
        // wrapped in a paragraph with <br /> breaks.
        return project.Settings.TextEditorMode == TextEditorMode.Markdown
            ? string.Join("  \n", text.Split('\n').Select(line => Regex.Replace(WebUtility.HtmlEncode(line), @"([\\`*_{}\[\]()+.!|>~=-]|(?<!&)#)", @"\$1")))
            : "<p>" + WebUtility.HtmlEncode(text).Replace("\n", "<br />") + "</p>";
    }

    /// <summary>
    /// Serializes with Json.NET, then hashes the UTF-8 bytes and returns 64 uppercase hex
    /// characters. The result depends on property order, so the anonymous shapes below must keep
    /// their member order.
    /// </summary>
    private static string Hash(object value) => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));

    private static string PackageHash(VendorMigrationPackage package)
    {
        // Decisions are sorted ordinally so the hash does not depend on dictionary order. Key
        // selection, however, ignores case.
        KeyValuePair<string, VendorMigrationFieldDecision>[] decisions = EffectiveDecisions(package).OrderBy(entry => entry.Key, StringComparer.Ordinal).ToArray();
        HashSet<string> selected = decisions.Select(entry => entry.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Hashes a normalized copy in which each case keeps only the attributes chosen by
        // decisions, sorted by key. With no decisions, attributes are emptied and
        // AmbiguousCustomField diagnostics are dropped, so neither affects the hash.
        VendorMigrationPackage binding = package with
        {
            Cases = package.Cases.Select(source => source with
            {
                Attributes = selected.Count == 0 ? new Dictionary<string, string>() : source.Attributes
                    .Where(entry => selected.Contains(entry.Key))
                    .OrderBy(entry => entry.Key, StringComparer.Ordinal)
                    .ToDictionary(entry => entry.Key, entry => entry.Value)
            }).ToArray(),
            Diagnostics = decisions.Length == 0 ? package.Diagnostics.Where(d => d.Code != "AmbiguousCustomField").ToArray() : package.Diagnostics
        };
        // Each optional part wraps the hash of what came before. With both parts present, the
        // result is Hash({Package=Hash({Package=Hash(base), ResultImport}), ExecutionHistory}). An
        // empty ExecutionHistory counts as absent.
        object value = decisions.Length == 0 ? binding : new { package = binding, decisions };
        if (package.ResultImport != null)
        {
            value = new { Package = Hash(value), package.ResultImport };
        }
        if (package.ExecutionHistory is { Length: > 0 })
        {
            value = new { Package = Hash(value), package.ExecutionHistory };
        }
        return Hash(value);
    }

    /// <summary>
    /// Fingerprints a stored test case from its identity, unit, version snapshot and attachments
    /// ordered by ID. Dynamically linked attachments contribute the literal "linked" instead of
    /// file content. A null FileName resolves to the TestCases folder itself, which File.Exists
    /// reports as absent, so it hashes as "missing".
    /// </summary>
    private static string LiveHash(TestCase item) => Hash(new
    {
        item.UniqueID,
        item.TestUnitID,
        Snapshot = TestCaseVersionService.Snapshot(item),
        Attachments = item.Attachments.OrderBy(a => a.ID).Select(a => new
        {
            a.ID,
            a.FileName,
            a.UserReadableName,
            a.Remarks,
            a.IsDynamicallyLinked,
            a.LinkedToFilePath,
            Content = a.IsDynamicallyLinked ? "linked" : ReadAttachmentHash(item.Project, Path.Combine(item.Project.BaseFolderPath.FullName, "Attachments", "TestCases", a.FileName ?? ""))
        }).ToArray()
    });

    /// <summary>
    /// Returns "missing" for a null path or a file that does not exist. Otherwise it returns the
    /// uppercase hex SHA-256 of the bytes. The path check runs before the existence test, so an
    /// out-of-bounds path throws rather than reporting "missing".
    /// </summary>
    private static string ReadAttachmentHash(Project project, string? path)
    {
        if (path == null)
        {
            return "missing";
        }
        RequireLocalPath(project, path);
        if (!File.Exists(path))
        {
            return "missing";
        }
        using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(stream));
    }

    /// <summary>
    /// Loads the case from its database row into a fresh object. It returns null when no row
    /// exists, and SingleOrDefault throws if more than one row matches.
    /// </summary>
    private static TestCase ReadCase(Project project, int id)
    {
        DataRow? row = TestCaseVersionService.Rows(project, "SELECT * FROM [TestCases] WHERE [ID]=@ID",
            ("@ID", id)).SingleOrDefault();
        if (row == null)
        {
            return null;
        }
        TestCase item = project.TestCaseManager.CreateNewTestCase();
        item.Load(row);
        return item;
    }

    /// <summary>
    /// Same pattern as ReadCase, for test units stored in the TestSuits table.
    /// </summary>
    private static TestUnit ReadUnit(Project project, int id)
    {
        DataRow? row = TestCaseVersionService.Rows(project, "SELECT * FROM [TestSuits] WHERE [ID]=@ID",
            ("@ID", id)).SingleOrDefault();
        if (row == null)
        {
            return null;
        }
        TestUnit unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Load(row);
        return unit;
    }

    /// <summary>
    /// Normalizes backslashes to slashes. An empty path gives no parts, which means the root
    /// itself.
    /// </summary>
    private static string[] FolderParts(string path)
    {
        if (path.Length == 0)
        {
            return [];
        }
        string[] parts = path.Replace('\\', '/').Split('/');
        // Rejects paths over 2000 characters or 32 segments. It also rejects segments that are
        // blank, padded with whitespace, over 500 characters, "." or "..". So "/A", "A//B" and "A/
        // B" all fail, while "A\B" gives ["A","B"].
        if (path.Length > 2000 || parts.Length > 32 ||
            parts.Any(p => string.IsNullOrWhiteSpace(p) || p != p.Trim() || p.Length > 500 || p is "." or ".."))
        {
            throw Error("Invalid");
        }
        return parts;
    }

    /// <summary>
    /// Walks from root one segment at a time, matching children by exact parent and title. observed
    /// keeps the first state seen for each folder ID. observeFieldTarget receives the deepest
    /// folder reached. When a segment is missing and create is false, that callback gets the last
    /// existing folder and the method returns null. The root is not permission-checked here, and an
    /// empty path returns the root.
    /// </summary>
    private static TestUnit ResolveFolder(Project project, User user, ReleaseReviewTransaction tx, TestUnit root, string path,
        bool create, Dictionary<int, FolderState>? observed = null, Action<TestUnit>? observeFieldTarget = null)
    {
        TestUnit current = root;
        observed?.TryAdd(current.ID, new FolderState(current.ID, current.UniqueID, current.ParentID, current.Title));
        foreach (string title in FolderParts(path))
        {
            DataRow[] existing = TestCaseVersionService.Rows(project,
                "SELECT * FROM [TestSuits] WHERE [ParentID]=@Parent AND [Title]=@Title",
                ("@Parent", current.ID), ("@Title", title));
            // Two siblings with the same title make the path ambiguous, so this throws instead of
            // picking one.
            if (existing.Length > 1)
            {
                throw Error("FolderConflict");
            }
            if (existing.Length == 0)
            {
                if (!create)
                {
                    observeFieldTarget?.Invoke(current);
                    return null;
                }
                TestUnit folder = project.TestUnitManager.CreateNewTestUnit();
                folder.Parent = current;
                folder.Title = title;
                folder.OrderPosition = Base.DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
                folder.Store();
                ((IHierarchy)folder).RecalculateParentHierarchyIDs();
                current = folder;
            }
            else
            {
                TestUnit folder = project.TestUnitManager.CreateNewTestUnit();
                folder.Load(existing[0]);
                current = folder;
            }
            observed?.TryAdd(current.ID, new FolderState(current.ID, current.UniqueID, current.ParentID, current.Title));
            // Checked on every resolved or newly created folder, so one forbidden level stops the
            // walk.
            if (!project.ObjectPermissionManager.HasLibraryCreationPermission(tx, user, current))
            {
                throw Error("Forbidden");
            }
        }
        observeFieldTarget?.Invoke(current);
        return current;
    }

    /// <summary>
    /// Stored names are derived from source key, area, external ID, attachment path and content
    /// hash. The same input always maps to the same file. The cancellation check runs before each
    /// attachment. Files already written stay under the rollback handlers registered for them.
    /// </summary>
    private static void WriteAttachments(Project project, ReleaseReviewTransaction tx, TestCase item, VendorMigrationCase source,
        string sourceKey, Guid area, CancellationToken cancellationToken)
    {
        if (source.Attachments.Length == 0)
        {
            return;
        }
        string folder = Path.Combine(project.BaseFolderPath.FullName, "Attachments", "TestCases");
        RequireLocalPath(project, folder);
        Directory.CreateDirectory(folder);
        foreach (VendorMigrationAttachment attachment in source.Attachments)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Uses the first 48 hex characters of the hash plus the lowercased extension, for
            // example "garravio-vendor-<48 hex>.png".
            string storedName = "garravio-vendor-" + Hash(new
            {
                sourceKey,
                area,
                source.ExternalId,
                attachment.Path,
                Content = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(attachment.Content))
            })[..48] + Path.GetExtension(attachment.Path).ToLowerInvariant();
            string path = Path.Combine(folder, storedName);
            RequireLocalPath(project, path);
            string pending = path + ".pending";
            RequireLocalPath(project, pending);
            // Any attachment record already naming this file, or linking to its final or pending
            // path, is a conflict.
            int existing = Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [Attachments] WHERE [FileName]=@Name OR [LinkedToFilePath]=@Path OR [LinkedToFilePath]=@Pending",
                ("@Name", storedName), ("@Path", path), ("@Pending", pending)));
            if (existing > 0)
            {
                throw Error("AssetFileConflict");
            }
            // A file already present must equal the content byte for byte. A leftover pending file
            // must be a prefix of the content, as a partial earlier write would be.
            if (File.Exists(path) && (new FileInfo(path).Length != attachment.Content.Length || !File.ReadAllBytes(path).AsSpan().SequenceEqual(attachment.Content)) ||
                File.Exists(pending) && !PendingMatches(pending, attachment.Content))
            {
                throw Error("AssetFileConflict");
            }
            if (File.Exists(pending))
            {
                File.Delete(pending);
            }
            // A file already present with identical bytes is reused and, like a newly written one,
            // removed on rollback.
            bool owned = File.Exists(path);
            bool ownsPending = false;
            tx.OnRollback(() =>
            {
                if (ownsPending && File.Exists(pending))
                {
                    File.Delete(pending);
                }
                if (owned && File.Exists(path))
                {
                    File.Delete(path);
                }
            });
            if (!owned)
            {
                // CreateNew fails if a pending file reappears. Content is flushed to disk before
                // the move, so the final name only ever holds complete bytes.
                using (FileStream stream = new(pending, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    ownsPending = true;
                    stream.Write(attachment.Content);
                    stream.Flush(flushToDisk: true);
                }
                File.Move(pending, path);
                // After the move, rollback must target the final file, not the pending one.
                ownsPending = false;
                owned = true;
            }
            Attachment record = project.AttachmentManager.CreateNewAttachment();
            record.Parent = item;
            record.FileName = storedName;
            record.UserReadableName = Path.GetFileName(attachment.Path.Replace('\\', '/'));
            if (attachment.SourceStep is { } step)
            {
                // Prefixes the step number, giving for example "3 · shot.png".
                record.UserReadableName = step.ToString(CultureInfo.InvariantCulture) + " · " + record.UserReadableName;
            }
            // The record keeps no inline bytes; its content is the file named by FileName.
            record.Content = [];
            record.Store();
        }
    }

    /// <summary>
    /// True when the pending file is no longer than expected and its bytes equal expected's prefix.
    /// A 4-byte file matching the first 4 of 10 bytes passes, and an empty file always passes.
    /// </summary>
    private static bool PendingMatches(string path, byte[] expected)
    {
        if (new FileInfo(path).Length > expected.Length)
        {
            return false;
        }
        byte[] content = File.ReadAllBytes(path);
        return content.AsSpan().SequenceEqual(expected.AsSpan(0, content.Length));
    }

    /// <summary>
    /// The fully resolved path must equal or lie under &lt;base&gt;/Attachments, compared without
    /// case. Then every entry from the path up to, but not including, the base folder must stay
    /// under the base and must not be an existing reparse point such as a symlink or junction.
    /// Example: "&lt;base&gt;/Attachments/../x" resolves outside Attachments and throws.
    /// </summary>
    private static void RequireLocalPath(Project project, string path)
    {
        string folder = Path.GetFullPath(Path.Combine(project.BaseFolderPath.FullName, "Attachments")).TrimEnd(Path.DirectorySeparatorChar);
        string full = Path.GetFullPath(path);
        if (!full.Equals(folder, StringComparison.OrdinalIgnoreCase) &&
            !full.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
        {
            throw Error("AssetPathInvalid");
        }
        string boundary = Path.GetFullPath(project.BaseFolderPath.FullName).TrimEnd(Path.DirectorySeparatorChar);
        for (string? current = full; !current.Equals(boundary, StringComparison.OrdinalIgnoreCase);
             current = Path.GetDirectoryName(current))
        {
            if (string.IsNullOrEmpty(current) || !current.StartsWith(boundary + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw Error("AssetPathInvalid");
            }
            if ((File.Exists(current) || Directory.Exists(current)) && (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
            {
                throw Error("AssetPathInvalid");
            }
        }
    }

    /// <summary>
    /// Returns null when there is no row or the value is not a string. A JSON literal null or
    /// malformed JSON throws StateInvalid.
    /// </summary>
    private static T? ReadSetting<T>(Project project, ReleaseReviewTransaction tx, string key) where T : class
    {
        if (tx.Value("SELECT [Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name",
                ("@Scope", Scope), ("@Project", project.ID), ("@Name", key)) is not string text)
        {
            return null;
        }
        try
        {
            return JsonConvert.DeserializeObject<T>(text) ?? throw Error("StateInvalid");
        }
        catch (JsonException ex)
        {
            throw Error("StateInvalid", ex);
        }
    }

    /// <summary>
    /// Serializes and size-checks before the shared transaction is mutated.
    /// </summary>
    private static void WriteSetting(Project project, ReleaseReviewTransaction tx, string key, object value)
    {
        string encoded = JsonConvert.SerializeObject(value);
        // The limit is 2 MiB of UTF-8.
        if (Encoding.UTF8.GetByteCount(encoded) > 2097152)
        {
            throw Error("StateLimitExceeded");
        }
        object existingId = tx.Value("SELECT [ID] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name",
            ("@Scope", Scope), ("@Project", project.ID), ("@Name", key));
        // Updates the row found by ID, or inserts one when none exists.
        if (existingId == null || existingId is DBNull)
        {
            tx.Execute("INSERT INTO [Settings] ([Scope],[ScopeElementID],[Name],[Value]) VALUES (@Scope,@Project,@Name,@Value)",
                ("@Scope", Scope), ("@Project", project.ID), ("@Name", key), ("@Value", encoded));
        }
        else
        {
            tx.Execute("UPDATE [Settings] SET [Value]=@Value WHERE [ID]=@ID", ("@Value", encoded), ("@ID", existingId));
        }
    }

    private sealed partial class BackgroundTargets
    {
        private Project project;
        private User user;
        private ReleaseReviewTransaction tx;
        private TestUnit area;
        private string sourceKey;
        /// <summary>
        /// Target case ID mapped to external ID, which is the inverse of completedTargets.
        /// </summary>
        private readonly Dictionary<int, string> ids;
        private readonly Dictionary<int, TestCase> verified;

        /// <summary>
        /// Keys compare by ordinal, so they are case-sensitive.
        /// </summary>
        public Dictionary<string, TestCase> Dependencies { get; } = new(StringComparer.Ordinal);

        public BackgroundTargets(Project project, User user, ReleaseReviewTransaction tx, TestUnit area,
            string sourceKey, IReadOnlyDictionary<string, int>? completedTargets)
        {
            this.project = project;
            this.user = user;
            this.tx = tx;
            this.area = area;
            this.sourceKey = sourceKey;
            // ToDictionary throws if two external IDs were completed into the same target ID.
            ids = (completedTargets ?? new Dictionary<string, int>()).ToDictionary(entry => entry.Value, entry => entry.Key);
            verified = [];
        }

        /// <summary>
        /// True only when the ID was recorded as completed and ReadTarget returns a non-null result
        /// for its external ID.
        /// </summary>
        public bool Recognizes(int id) => ids.TryGetValue(id, out string? externalId) && ReadTarget(externalId, id) != null;
    }
}
