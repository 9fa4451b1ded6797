/*
 * Keeps a revision history of test cases and restores old revisions. Snapshot reads a case's live
 * rows, variants, attributes, tags, dependencies and requirements, and CaptureAssets adds its
 * images and attachments with their bytes. CaptureCore hashes the result and, inside the caller's
 * ReleaseReviewTransaction, inserts a numbered revision with a JSON payload plus asset content
 * rows. Public methods taking a test case ID run Check before reading revisions. PreviewRestore
 * lists blockers and differences, and Restore repeats those checks, rewrites files and rows, then
 * commits the transaction before the staged files.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZetaHtmlEditControl.Code.Html;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using Path = System.IO.Path;
/// <summary>
/// The service's own errors are TestCaseVersionExceptions built by Error, each carrying a short
/// code such as Forbidden, NotFound, QuickTestExcluded, Conflict, Invalid, RestoreBlocked,
/// AssetMissing or AssetTooLarge.
/// </summary>
public static class TestCaseVersionService
{
    /// <summary>
    /// Fills snapshot.Assets with one entry per image referenced from the case's HTML texts, per
    /// image in WYSIWYG attribute values and per attachment. It returns their bytes keyed by asset
    /// ID for WriteAssets. With allowMissing false, a referenced file that cannot be found throws
    /// AssetMissing; with true, it is recorded with Missing set and no bytes. Asset IDs are the
    /// SHA-256 hex of kind plus name, so the same file name under the same kind gives the same ID
    /// in every revision.
    /// </summary>
    static Dictionary<string, byte[]> CaptureAssets(TestCase item, TestCaseVersionSnapshot snapshot, bool allowMissing)
    {
        Dictionary<string, byte[]> content = new(StringComparer.Ordinal);
        List<TestCaseVersionAsset> assets = new();
        long totalBytes = 0;
        // Only the HTML forms are scanned for images: the description and each variant's own and
        // effective texts, reusable step sections and bound test data texts. A null DataBinding
        // contributes nothing.
        List<string> html = new() { snapshot.DescriptionHtml };
        foreach (TestCaseVersionVariant variant in snapshot.Variants)
        {
            html.AddRange(new[] { variant.PrerequisitesHtml, variant.StepsHtml, variant.ExpectedHtml, variant.EffectivePrerequisitesHtml, variant.EffectiveStepsHtml, variant.EffectiveExpectedHtml });
            foreach (ReusableTestStepSection section in variant.Sections) html.AddRange(new[] { section.StepsHtml, section.ExpectedHtml });
            foreach (TestDataText text in variant.DataBinding?.Texts ?? Array.Empty<TestDataText>()) html.AddRange(new[] { text.TemplateHtml, text.Html });
        }
        // Names are de-duplicated ignoring case and then sorted ordinally, so asset order does not
        // depend on where an image first appears; for example, "Pic.png" and "pic.png" yield one
        // asset.
        foreach (string name in html.SelectMany(HtmlConversionHelper.GetContainedImageFileNames).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.Ordinal))
        {
            // The name is URL-unescaped and must then be a bare file name. For example,
            // "sub%2Fpic.png" becomes "sub/pic.png", whose file name part "pic.png" differs, so
            // the capture fails with Invalid. The escaped form is still what the asset records as
            // its name.
            string safeName = Uri.UnescapeDataString(name);
            if (Path.GetFileName(safeName) != safeName || safeName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || safeName is "." or "..") throw Error("Invalid");
            // Inline images have no stored copy, so their bytes come only from the case's inline
            // image folder.
            Add(kind: "inline", name, display: name, Path.Combine(item.HtmlEditorInlineImagesFolderPath.FullName, safeName), null, "", 0);
        }
        // Images inside attribute values are gathered the same way, but only from attributes whose
        // field type is SimpleHtmlWysiwygEditor. They are looked up in the project-wide
        // "Attribute" subfolder rather than the case's own folder.
        foreach (string name in snapshot.Attributes.Concat(snapshot.EffectiveAttributes).Concat(snapshot.Variants.SelectMany(v => v.Attributes.Concat(v.EffectiveAttributes))).Where(a => a.Type == "SimpleHtmlWysiwygEditor").SelectMany(a => HtmlConversionHelper.GetContainedImageFileNames(a.Value)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.Ordinal))
        {
            string safeName = Uri.UnescapeDataString(name);
            if (Path.GetFileName(safeName) != safeName || safeName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || safeName is "." or "..") throw Error("Invalid");
            Add("attribute-inline", name, name, Path.Combine(item.Project.HtmlEditorInlineImagesBaseFolderPath.FullName, "Attribute", safeName), null, "", 0);
        }
        // Attachments are visited in ID order. Dynamically linked ones become "external" assets
        // described by metadata only, with no bytes and no size check; their ID hashes "external:"
        // plus the attachment ID.
        foreach (Attachment attachment in item.Attachments.OrderBy(a => a.ID))
        {
            if (attachment.IsDynamicallyLinked) assets.Add(new() { ID = Hash(Encoding.UTF8.GetBytes("external:" + attachment.ID)), Kind = "external", FileName = attachment.FileName ?? "", DisplayName = attachment.UserReadableName ?? "", Remarks = attachment.Remarks ?? "", AttachmentType = (int)attachment.Type });
            else Add("attachment", attachment.FileName ?? "", attachment.UserReadableName ?? "", attachment.FilePath.FullName, attachment.Content, attachment.Remarks ?? "", (int)attachment.Type);
        }
        // Sorting by ID fixes the asset order regardless of discovery order, which keeps the
        // serialized snapshot, and therefore its hash, stable.
        snapshot.Assets = assets.OrderBy(a => a.ID, StringComparer.Ordinal).ToArray();
        return content;

        // Builds one asset record, enforces the size limits, and either collects the bytes or
        // marks the asset missing. It updates the enclosing method's running total and content
        // map.
        void Add(string kind, string name, string display, string path, byte[]? stored, string remarks = "", int attachmentType = 0)
        {
            TestCaseVersionAsset asset = new()
            {
                ID = Hash(Encoding.UTF8.GetBytes(kind + ":" + name)),
                Kind = kind,
                FileName = name,
                DisplayName = display,
                Remarks = remarks,
                AttachmentType = attachmentType
            };
            // Each asset may hold at most 100,000,000 bytes. This is checked against the stored
            // bytes and against the file on disk before anything is read.
            if (stored is { Length: > 100000000 } || (File.Exists(path) && new FileInfo(path).Length > 100000000L)) throw Error("AssetTooLarge");
            // A file on disk wins over stored attachment content; stored bytes are used only when
            // no file exists at the path.
            byte[]? bytes = File.Exists(path) ? File.ReadAllBytes(path) : stored;
            if (bytes == null)
            {
                // With neither a disk file nor stored bytes, the capture either aborts or keeps a
                // metadata-only entry, depending on allowMissing.
                if (!allowMissing) throw Error("AssetMissing");
                asset.Missing = true;
            }
            else
            {
                // The running total across all assets of one capture is capped at 256,000,000
                // bytes. Three files of 90,000,000 bytes each pass the per-asset check, but the
                // third brings the total to 270,000,000 and throws AssetTooLarge.
                totalBytes += bytes.Length;
                if (totalBytes > 256000000L) throw Error("AssetTooLarge");
                // ContentHash is the SHA-256 hex of the bytes; restores verify content against it,
                // and snapshot hashing renames images to it.
                asset.ContentHash = Hash(bytes);
                asset.Length = bytes.Length;
                content[asset.ID] = bytes;
            }
            assets.Add(asset);
        }
    }
    /// <summary>
    /// Stores the captured bytes as one row per asset under the given revision. External and
    /// missing assets have no bytes and so get no row, which GetAsset later reports as
    /// AssetMissing.
    /// </summary>
    static void WriteAssets(ReleaseReviewTransaction tx, string revisionID, Dictionary<string, byte[]> assets)
    {
        foreach ((string id, byte[] content) in assets)
            tx.Execute("INSERT INTO [TestCaseRevisionAssets] ([RevisionID],[AssetID],[Content]) VALUES (@Revision,@Asset,@Content)", ("@Revision", revisionID), ("@Asset", id), ("@Content", content));
    }
    /// <summary>
    /// Maps each writable, saved case among the items to its current head revision ID, or to an
    /// empty string when it has none. Cases the user cannot write, quick cases and IDs of zero or
    /// below are left out entirely, and repeated items collapse to one key.
    /// </summary>
    public static IReadOnlyDictionary<int, string> GetWritableHeads(Project project, User? user, IEnumerable<TestCase> items)
    {
        Dictionary<int, string> heads = items.Where(item => item.ID > 0 && CanWrite(project, user, item)).Select(item => item.ID).Distinct().ToDictionary(id => id, _ => string.Empty);
        // IDs are queried 200 at a time with one named parameter each, so 450 cases run three
        // queries of 200, 200 and 50 parameters.
        foreach (int[] batch in heads.Keys.ToArray().Chunk(200))
        {
            (string Name, object? Value)[] arguments = batch.Select((id, index) => (Name: $"@Case{index}", Value: (object?)id)).ToArray();
            string ids = string.Join(",", arguments.Select(parameter => parameter.Name));
            // The head is the revision for which no other revision of the same case has a higher
            // RevisionNumber.
            DataRow[] rows = Rows(project, "SELECT v.[TestCaseID],v.[ID] FROM [TestCaseRevisions] v WHERE v.[TestCaseID] IN (" + ids + ") AND NOT EXISTS (SELECT 1 FROM [TestCaseRevisions] newer WHERE newer.[TestCaseID]=v.[TestCaseID] AND newer.[RevisionNumber]>v.[RevisionNumber])", arguments);
            foreach (DataRow row in rows) heads[Int(row, "TestCaseID")] = Str(row, "ID");
        }
        return heads;
    }
    public static TestCaseRevision[] List(Project project, User? user, int testCaseID, int skip = 0, int take = 25)
    {
        return ListCore(project, user, testCaseID, skip, take, "RevisionNumber");
    }
    public static TestCaseRevision[] ListChronological(Project project, User? user, int testCaseID, int skip, int take)
    {
        return ListCore(project, user, testCaseID, skip, take, "CreatedUtc");
    }
    /// <summary>
    /// Shared paging for both listings. Read permission is enough; skip must be zero or more, take
    /// must be 1 to 100, and skip plus take may not pass int.MaxValue. Rows come back without
    /// payload, so each Snapshot is an empty object, and any sortField other than "CreatedUtc"
    /// sorts by revision number.
    /// </summary>
    static TestCaseRevision[] ListCore(Project project, User? user, int testCaseID, int skip, int take, string sortField)
    {
        Check(project, user, testCaseID, false);
        if (skip < 0 || take is < 1 or > 100 || skip > int.MaxValue - take) throw Error("Invalid");
        string order = sortField == "CreatedUtc" ? "[CreatedUtc] DESC,[RevisionNumber] DESC" : "[RevisionNumber] DESC";
        // The database returns the first skip plus take rows and the skip is applied in memory:
        // skip 50 and take 25 fetch TOP 75 and return rows 51 to 75.
        return Rows(project, $"SELECT TOP {skip + take} [ID],[TestCaseID],[RevisionNumber],[PredecessorID],[ContentHash],[CreatedByUserID],[CreatedByName],[CreatedUtc],[Note],[OperationID],[RestoredFromID],[IsBaseline] FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID ORDER BY {order}", ("@ID", testCaseID)).Skip(skip).Take(take).Select(r => ReadRevision(r, false)).ToArray();
    }
    /// <summary>
    /// Looks up the revision written under a given operation ID, with payload. Returns null when
    /// there is none, and SingleOrDefault throws if several share it.
    /// </summary>
    public static TestCaseRevision? GetOperation(Project project, User? user, int testCaseID, string operationID)
    {
        Check(project, user, testCaseID);
        return Rows(project, "SELECT * FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID AND [OperationID]=@Operation", ("@ID", testCaseID), ("@Operation", operationID)).Select(r => ReadRevision(r, true)).SingleOrDefault();
    }
    /// <summary>
    /// Total number of revisions of the case, after a read permission check.
    /// </summary>
    public static int Count(Project project, User? user, int testCaseID) { Check(project, user, testCaseID); return Convert.ToInt32(project.DataQuerier.ExecuteValue($"SELECT COUNT(*) FROM [TestCaseRevisions] WHERE [TestCaseID]={testCaseID}")); }
    /// <summary>
    /// Empty string when the case has no revisions yet.
    /// </summary>
    public static string Head(Project project, User? user, int testCaseID) => GetHead(project, user, testCaseID)?.ID ?? "";
    public static TestCaseRevision? GetHead(Project project, User? user, int testCaseID)
    {
        Check(project, user, testCaseID);
        return GetHeadCore(project, testCaseID);
    }
    /// <summary>
    /// No permission check. Returns the revision with the highest number, payload included, or null
    /// for a case without history.
    /// </summary>
    internal static TestCaseRevision? GetHeadCore(Project project, int testCaseID)
    {
        return Rows(project, "SELECT TOP 1 * FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID ORDER BY [RevisionNumber] DESC", ("@ID", testCaseID)).Select(r => ReadRevision(r, true)).FirstOrDefault();
    }
    public static TestCaseRevision Get(Project project, User? user, int testCaseID, string revisionID)
    {
        Check(project, user, testCaseID);
        return GetCore(project, testCaseID, revisionID);
    }
    /// <summary>
    /// Both the revision ID and the case ID must match, so a revision ID belonging to another case
    /// gives NotFound.
    /// </summary>
    static TestCaseRevision GetCore(Project project, int testCaseID, string revisionID)
    {
        return Rows(project, "SELECT * FROM [TestCaseRevisions] WHERE [ID]=@Revision AND [TestCaseID]=@ID", ("@Revision", revisionID), ("@ID", testCaseID)).Select(r => ReadRevision(r, true)).SingleOrDefault() ?? throw Error("NotFound");
    }
    /// <summary>
    /// Returns one stored asset of a revision. The asset must be listed in that revision's snapshot
    /// (otherwise NotFound) and must have a content row (otherwise AssetMissing), so external and
    /// missing assets cannot be fetched this way.
    /// </summary>
    public static TestCaseVersionAssetContent GetAsset(Project project, User? user, int testCaseID, string revisionID, string assetID)
    {
        TestCaseVersionAsset asset = Get(project, user, testCaseID, revisionID).Snapshot.Assets.SingleOrDefault(a => a.ID == assetID) ?? throw Error("NotFound");
        DataRow row = Rows(project, "SELECT [Content] FROM [TestCaseRevisionAssets] WHERE [RevisionID]=@Revision AND [AssetID]=@Asset", ("@Revision", revisionID), ("@Asset", assetID)).SingleOrDefault() ?? throw Error("AssetMissing");
        return new() { Asset = asset, Content = (byte[])row["Content"] };
    }
    /// <summary>
    /// Each revision is loaded with its own permission check and compared property by property
    /// through Differences.
    /// </summary>
    public static TestCaseVersionDifference[] Compare(Project project, User? user, int testCaseID, string beforeID, string afterID)
    {
        return Differences(Get(project, user, testCaseID, beforeID).Snapshot, Get(project, user, testCaseID, afterID).Snapshot);
    }
    /// <summary>
    /// Writing needs an active user scoped to this project, a case of the same project that is not
    /// a quick test, and FullAccess on the case itself, checked shallowly.
    /// </summary>
    public static bool CanWrite(Project project, User? user, TestCase item) => IsProjectUser(project, user) && item.Project == project && !item.IsQuick && project.ObjectPermissionManager.HasUserPermissionOnObject(user, item, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
    /// <summary>
    /// A null user, a user of another project, a user with ID zero or below, or an inactive user
    /// all fail.
    /// </summary>
    static bool IsProjectUser(Project project, User? user) => user is { Project: var scoped } && scoped == project && user.ID > 0 && user.IsActive;
    /// <summary>
    /// Gatekeeper for calls on a case ID, checked in this order: project user or Forbidden,
    /// existing case or NotFound, not quick or QuickTestExcluded, then FullAccess for writes or any
    /// permission for reads, else Forbidden. Returns the loaded case for further use.
    /// </summary>
    internal static TestCase Check(Project project, User? user, int id, bool write = false)
    {
        if (!IsProjectUser(project, user)) throw Error("Forbidden");
        var item = project.TestCaseManager.GetTestCaseByID(id) ?? throw Error("NotFound");
        if (item.IsQuick) throw Error("QuickTestExcluded");
        if (write ? !CanWrite(project, user, item) : !project.ObjectPermissionManager.HasUserPermissionOnObject(user, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow)) throw Error("Forbidden");
        return item;
    }
    /// <summary>
    /// Runs a parameterized query and returns its rows. Null parameter values are sent as DBNull,
    /// and a null table yields an empty array.
    /// </summary>
    internal static DataRow[] Rows(Project project, string sql, params (string Name, object? Value)[] parameters) => project.DataQuerier.ExecuteTable(sql, project.DataQuerier.CreateParameterCollection(parameters.Select(p => project.DataQuerier.CreateParameter(p.Name, p.Value ?? DBNull.Value)).ToArray()))?.AsEnumerable().ToArray() ?? [];
    /// <summary>
    /// DBNull reads as an empty string.
    /// </summary>
    internal static string Str(DataRow row, string name) => Convert.ToString(row[name]) ?? "";
    /// <summary>
    /// DBNull reads as zero.
    /// </summary>
    internal static int Int(DataRow row, string name) => row[name] is DBNull ? 0 : Convert.ToInt32(row[name]);
    internal static TestCaseVersionException Error(string code) => new(code);
    /// <summary>
    /// Maps a revision row to a TestCaseRevision. Without payload the Snapshot is a fresh empty
    /// object; with payload the JSON column is deserialized, and a null result is Invalid.
    /// CreatedUtc is only marked as UTC; its clock value is not shifted.
    /// </summary>
    static TestCaseRevision ReadRevision(DataRow r, bool payload) => new()
    {
        ID = Str(r, "ID"),
        TestCaseID = Int(r, "TestCaseID"),
        Number = Int(r, "RevisionNumber"),
        PredecessorID = Str(r, "PredecessorID"),
        ContentHash = Str(r, "ContentHash"),
        CreatedByUserID = Int(r, "CreatedByUserID"),
        CreatedByName = Str(r, "CreatedByName"),
        CreatedUtc = DateTime.SpecifyKind(Convert.ToDateTime(r["CreatedUtc"]), DateTimeKind.Utc),
        Note = Str(r, "Note"),
        OperationID = Str(r, "OperationID"),
        RestoredFromID = Str(r, "RestoredFromID"),
        IsBaseline = Int(r, "IsBaseline") != 0,
        Snapshot = payload ? JsonConvert.DeserializeObject<TestCaseVersionSnapshot>(Str(r, "Payload")) ?? throw Error("Invalid") : new()
    };
    /// <summary>
    /// Only these settings form part of a field definition; other settings of the field are ignored
    /// when definitions are compared.
    /// </summary>
    static readonly string[] definitionSettingNames = ["DropDownItems", "TextEnterable", "Minimum", "Maximum", "DecimalPlaces", "Unit", "DefaultValue", "Required", "MaxLength"];
    /// <summary>
    /// Serializes a field's identity, type and selected settings to JSON. The string is stored on
    /// each captured attribute, and PreviewRestore compares it to the current definition to detect
    /// a changed field.
    /// </summary>
    static string FieldDefinition(Project project, DataRow field) => JsonConvert.SerializeObject(new { ID = Int(field, "ID"), UniqueID = Str(field, "UniqueID"), Name = Str(field, "Name"), FieldType = Str(field, "FieldType"), Settings = ReadSettings(project, "AttributeStyleField", Int(field, "ID"), definitionSettingNames) });
    /// <summary>
    /// Reads the settings of one scope element that are tied to no user and no computer, sorted by
    /// name. Only the requested names are kept, so the resulting JSON is stable.
    /// </summary>
    static TestCaseVersionSetting[] ReadSettings(Project project, string scope, int id, string[] names) => Rows(project, "SELECT [Name],[Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@ID AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='') ORDER BY [Name]", ("@Scope", scope), ("@ID", id)).Where(r => names.Contains(Str(r, "Name"), StringComparer.Ordinal)).Select(r => new TestCaseVersionSetting { Name = Str(r, "Name"), Value = Str(r, "Value") }).ToArray();
    /// <summary>
    /// Opens a change scope for edits to a case, or returns null when there is nothing to track: no
    /// case, a quick case, a case already inside a scope, or a database without the revisions
    /// schema. The actor defaults to the host's current user, and an actor with ID zero or below
    /// also gives null.
    /// </summary>
    internal static TestCaseVersionChangeScope? Track(TestCase? item, User? actor = null, string? note = null)
    {
        if (item == null || item.IsQuick || TestCaseVersionChangeScope.Contains(item) || !HasSchema(item.Project, "TestCaseRevisions")) return null;
        User? resolved = actor ?? item.Project.Context.Host.CurrentUser;
        return resolved is { ID: > 0 } ? BeginChange(item, resolved, note: note) : null;
    }
    /// <summary>
    /// Resolves a row of TestCases or TestCaseVariants to its owning case before tracking; any
    /// other type gives null.
    /// </summary>
    internal static TestCaseVersionChangeScope? Track(Project project, string type, int id)
    {
        TestCase? item = type switch { "TestCases" => project.TestCaseManager.GetTestCaseByID(id), "TestCaseVariants" => project.TestCaseManager.GetTestCaseVariantByID(id)?.TestCase, _ => null };
        return Track(item);
    }
    /// <summary>
    /// Same resolution for an attachment, through the type and ID of the object it belongs to.
    /// </summary>
    internal static TestCaseVersionChangeScope? Track(Attachment attachment)
    {
        TestCase? item = attachment.ObjectType switch { "TestCases" => attachment.Project.TestCaseManager.GetTestCaseByID(attachment.ObjectID), "TestCaseVariants" => attachment.Project.TestCaseManager.GetTestCaseVariantByID(attachment.ObjectID)?.TestCase, _ => null };
        return Track(item);
    }
    /// <summary>
    /// Checks whether the live case still has the content recorded in a revision, by building a
    /// fresh snapshot with assets and comparing hashes. A null revision never matches.
    /// </summary>
    internal static bool MatchesLiveContent(TestCase item, TestCaseRevision? revision)
    {
        if (revision == null) return false;
        // Cached data is dropped first, so the reloaded case and snapshot reflect the database
        // rather than earlier cached reads.
        item.Project.DataQuerier.CacheManager.InvalidateData();
        TestCase current = item.Project.TestCaseManager.GetTestCaseByID(item.ID) ?? throw Error("NotFound");
        var liveSnapshot = Snapshot(current);
        // Missing files are tolerated here, so a lost image changes the hash instead of throwing.
        // Only the Assets filled in on the snapshot matter; the returned bytes are discarded.
        CaptureAssets(current, liveSnapshot, true);
        return string.Equals(Hash(liveSnapshot), revision.ContentHash, StringComparison.Ordinal);
    }
    /// <summary>
    /// Dry run of Restore, requiring write permission. It reports what would block the restore and
    /// the differences between the current head (or, without history, the live case) and the chosen
    /// revision. Nothing is written.
    /// </summary>
    public static TestCaseVersionRestorePreview PreviewRestore(Project project, User? user, int testCaseID, string revisionID, string expectedHead, TestCaseVersionRestoreOptions? options = null)
    {
        var item = Check(project, user, testCaseID, true);
        var source = GetCore(project, testCaseID, revisionID);
        var head = GetHeadCore(project, testCaseID);
        // Optimistic concurrency: the caller passes the head ID it last saw, empty when there was
        // none. If another revision has been added since, Conflict is thrown.
        if ((head?.ID ?? "") != expectedHead) throw Error("Conflict");
        options ??= new();
        // ExcludedAttributeIDs must be a non-null array of at most 1,000 non-negative field IDs.
        if (options.ExcludedAttributeIDs == null || options.ExcludedAttributeIDs.Length > 1000 || options.ExcludedAttributeIDs.Any(id => id < 0)) throw Error("Invalid");
        List<string> blockers = new();
        foreach (var attribute in source.Snapshot.Attributes.Concat(source.Snapshot.Variants.SelectMany(v => v.Attributes)))
        {
            if (options.ExcludedAttributeIDs.Contains(attribute.ID)) continue;
            var field = Rows(project, "SELECT * FROM [AttributeStyleFields] WHERE [ID]=@ID", ("@ID", attribute.ID)).FirstOrDefault();
            // Only attributes bound to a field (ID above zero) can block. The field must still
            // exist and its current definition JSON must equal the captured one, otherwise
            // "attribute:" plus the ID is reported. Excluded IDs are skipped, and effective
            // attributes are not examined.
            if (attribute.ID > 0 && (field == null || FieldDefinition(project, field) != attribute.Definition)) blockers.Add("attribute:" + attribute.ID);
        }
        // A reusable step section blocks when its block is gone, archived or lacks the captured
        // revision, unless the caller allowed flattening such sections.
        foreach (var section in source.Snapshot.Variants.SelectMany(v => v.Sections).Where(s => !string.IsNullOrEmpty(s.BlockID)))
            if (!CanRestoreSection(project, user, section) && !options.FlattenUnavailableReusableSteps) blockers.Add("reusable:" + section.BlockID);
        // Each distinct variant value referenced by the revision must still exist in
        // TestVariantValues.
        foreach (int valueID in source.Snapshot.Variants.SelectMany(v => v.ValueIDs).Distinct()) if (Rows(project, "SELECT [ID] FROM [TestVariantValues] WHERE [ID]=@ID", ("@ID", valueID)).Length == 0) blockers.Add("variant-value:" + valueID);
        // A revision captured with missing files is reported as blocked, since those files have no
        // stored content.
        if (source.Snapshot.Assets.Any(a => a.Missing)) blockers.Add("assets:missing");
        // Blockers are de-duplicated, so an attribute captured on several variants is reported
        // once.
        return new() { HeadID = head?.ID ?? "", Blockers = blockers.Distinct().ToArray(), Differences = Differences(head?.Snapshot ?? Snapshot(item), source.Snapshot) };
    }
    /// <summary>
    /// True when the referenced block exists, is not archived, and still has a revision equal to
    /// the captured one. Lookups failing with NotFound, Forbidden or Archived are logged and count
    /// as unavailable; other exceptions propagate.
    /// </summary>
    static bool CanRestoreSection(Project project, User? user, ReusableTestStepSection section)
    {
        try
        {
            var block = ReusableTestStepService.Get(project, user, section.BlockID);
            return !block.Archived && ReusableTestStepService.Revisions(project, user, block.ID).Any(r => r.CurrentRevision == section.Revision);
        }
        catch (ReusableTestStepException ex) when (ex.Code is "NotFound" or "Forbidden" or "Archived")
        {
            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Test case restore requires explicit flattening for an unavailable reusable step: {0}.", ex.Code);
            return false;
        }
    }
    /// <summary>
    /// Writes an old revision back over the live case and records the result as a new revision tied
    /// to operationID. Repeating a call with the same operation ID returns the revision already
    /// written, so retries do not restore twice.
    /// </summary>
    public static TestCaseRevision? Restore(Project project, User? user, int testCaseID, string revisionID, string expectedHead, string operationID, string? note, TestCaseVersionRestoreOptions? options = null)
    {
        using ReleaseReviewTransaction tx = new(project);
        // The transaction is opened before this check, so RestoreRows and RestoreFiles find it as
        // the current transaction.
        var item = Check(project, user, testCaseID, true);
        var existing = Rows(project, "SELECT * FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID AND [OperationID]=@Operation", ("@ID", testCaseID), ("@Operation", operationID)).SingleOrDefault();
        // A replay that restored a different revision under the same operation ID is a Conflict
        // rather than a silent success.
        if (existing != null) { var replay = ReadRevision(existing, true); if (replay.RestoredFromID != revisionID) throw Error("Conflict"); return replay; }
        // user is non-null here because Check passed. The scope receives expectedHead and
        // operationID, and its Revision is what the method returns after Complete.
        using var scope = BeginChange(item, user!, expectedHead, operationID, note);
        options ??= new();
        if (options.ExcludedAttributeIDs == null || options.ExcludedAttributeIDs.Length > 1000 || options.ExcludedAttributeIDs.Any(id => id < 0)) throw Error("Invalid");
        // The preview runs again inside the transaction, repeating the head comparison and blocker
        // checks. If it reports that the restore cannot proceed, RestoreBlocked is thrown.
        if (!PreviewRestore(project, user, testCaseID, revisionID, expectedHead, options).CanRestore) throw Error("RestoreBlocked");
        var source = GetCore(project, testCaseID, revisionID);
        // A JSON round-trip copy is edited instead of source.Snapshot. RestoreFiles renames image
        // references in the copy while still reading asset names and hashes from the original.
        var snapshot = JsonConvert.DeserializeObject<TestCaseVersionSnapshot>(JsonConvert.SerializeObject(source.Snapshot))!;
        using TestCaseVersionRestoredFiles files = new();
        // Files go first because they rewrite image names in the copy, which RestoreRows then
        // writes to the database.
        RestoreFiles(project, user, item, source, snapshot, files);
        RestoreRows(item, user!, snapshot, options);
        scope.RestoredFromID = revisionID;
        scope.Complete();
        // The database transaction commits before the staged files are committed; if anything
        // throws earlier, neither commit is reached.
        tx.Commit();
        files.Commit();
        return scope.Revision;
    }
    /// <summary>
    /// Overwrites the case's rows from a snapshot inside the current transaction: the case row;
    /// each variant with its values, sections, data binding and attributes; and the case's own
    /// attributes and tags. Variants absent from the snapshot are deleted, and the in-memory case
    /// is reloaded at the end.
    /// </summary>
    static void RestoreRows(TestCase item, User user, TestCaseVersionSnapshot source, TestCaseVersionRestoreOptions options)
    {
        var tx = ReleaseReviewTransaction.Current(item.Project);
        // The review state is reset, and the modification stamp uses local time and the restoring
        // user's SAM name.
        tx.Execute("UPDATE [TestCases] SET [Title]=@Title,[Description]=@Html,[DescriptionRaw]=@Raw,[EstimatedDurationMinutes]=@Minutes,[EstimatedDurationSeconds]=@Seconds,[ReviewEditState]=0,[ReviewMostRecentComment]=NULL,[DateModified]=@Modified,[UserSamNameModified]=@User WHERE [ID]=@ID", ("@Title", source.Title), ("@Html", source.DescriptionHtml), ("@Raw", source.DescriptionRaw), ("@Minutes", source.EstimatedDurationMinutes), ("@Seconds", source.EstimatedDurationSeconds), ("@ID", item.ID), ("@Modified", DateTime.Now), ("@User", user.SamName));
        HashSet<int> sourceVariants = new();
        foreach (var variant in source.Variants)
        {
            // A snapshot variant is loaded into the model only if a row with its ID still belongs
            // to this case. Otherwise the model starts fresh, and StoreVariant returns the ID it
            // was stored under.
            var row = Rows(item.Project, "SELECT * FROM [TestCaseVariants] WHERE [ID]=@ID AND [TestCaseID]=@Case", ("@ID", variant.ID), ("@Case", item.ID)).FirstOrDefault();
            TestCaseVariant model = item.Project.TestCaseManager.CreateNewTestCaseVariant();
            model.TestCase = item;
            if (row != null) model.Load(row);
            int id = ReusableTestStepService.StoreVariant(tx, "TestCaseVariants", model.ID, r =>
            {
                model.Store(r);
                // The column is written only when it is present in the table.
                if (r.Table.Columns.Contains("DataTextMaterialized")) r["DataTextMaterialized"] = variant.DataTextMaterialized ? 1 : 0;
                r["TestCaseID"] = item.ID;
                r["IsPrimary"] = variant.IsPrimary;
                r["OrderPosition"] = variant.OrderPosition;
                r["VariantValueIDs"] = variant.VariantValueIDs;
                r["PrerequisitesDescriptionRaw"] = variant.PrerequisitesRaw;
                r["PrerequisitesDescription"] = variant.PrerequisitesHtml;
                r["TestStepsDescriptionRaw"] = variant.StepsRaw;
                r["TestStepsDescription"] = variant.StepsHtml;
                r["ExpectedResultsDescriptionRaw"] = variant.ExpectedRaw;
                r["ExpectedResultsDescription"] = variant.ExpectedHtml;
                r["ManagedTestSteps"] = variant.ManagedTestSteps;
                r["ManagedExpectedResults"] = variant.ManagedExpectedResults;
            });
            TestDataSetService.WriteBinding(tx, id, variant.DataBinding);
            // The stored ID, which may be new, is remembered so the cleanup below keeps this
            // variant.
            sourceVariants.Add(id);
            // Variant values are replaced, not merged: all existing links are removed before the
            // captured ones are inserted.
            tx.Execute("DELETE FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]=@ID", ("@ID", id));
            foreach (int value in variant.ValueIDs) tx.Execute("INSERT INTO [TestCaseVariantValues] ([TestCaseVariantID],[TestVariantValueID]) VALUES (@ID,@Value)", ("@ID", id), ("@Value", value));
            // Reaching this point with an unavailable block means flattening was allowed, so the
            // section is kept as plain content with its block link and revision cleared.
            foreach (var section in variant.Sections.Where(s => !string.IsNullOrEmpty(s.BlockID)))
                if (!CanRestoreSection(item.Project, user, section)) { section.BlockID = null; section.Revision = 0; }
            ReusableTestStepService.WriteSections(tx, "TestCaseVariantID", id, variant.Sections);
            RestoreAttributes(tx, "TestCaseVariants", id, variant.Attributes, options);
        }
        // Any variant of the case whose ID was not produced above is removed, along with its
        // sections, values and attributes. For example, live variants 5, 6 and 9 against restored
        // variants 5 and 6 delete variant 9.
        foreach (DataRow row in Rows(item.Project, "SELECT [ID] FROM [TestCaseVariants] WHERE [TestCaseID]=@ID", ("@ID", item.ID))) { int id = Int(row, "ID"); if (!sourceVariants.Contains(id)) { tx.Execute("DELETE FROM [ReusableTestStepSections] WHERE [TestCaseVariantID]=@ID", ("@ID", id)); tx.Execute("DELETE FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]=@ID", ("@ID", id)); tx.Execute("DELETE FROM [Attributes] WHERE [ObjectType]='TestCaseVariants' AND [ObjectID]=@ID", ("@ID", id)); tx.Execute("DELETE FROM [TestCaseVariants] WHERE [ID]=@ID", ("@ID", id)); } }
        RestoreAttributes(tx, "TestCases", item.ID, source.Attributes, options);
        // Tags are replaced wholesale by the captured ones.
        tx.Execute("DELETE FROM [Tags] WHERE [OwningType]='TestCases' AND [OwningID]=@ID", ("@ID", item.ID));
        foreach (string tag in source.Tags) tx.Execute("INSERT INTO [Tags] ([OwningType],[OwningID],[Tag]) VALUES ('TestCases',@ID,@Tag)", ("@ID", item.ID), ("@Tag", tag));
        item.Reload();
    }
    /// <summary>
    /// Replaces the attributes of one object. Rows for password-type fields and for excluded field
    /// IDs are left untouched, while rows without a field are always deleted; the snapshot's
    /// attributes are then inserted, except excluded ones. With excluded ID 7, the live value of
    /// field 7 survives and the captured one is dropped. Snapshots never hold password-type
    /// attributes, so those live values survive as well.
    /// </summary>
    static void RestoreAttributes(ReleaseReviewTransaction tx, string type, int id, TestCaseVersionAttribute[] attributes, TestCaseVersionRestoreOptions options)
    {
        string exclusion = options.ExcludedAttributeIDs.Length == 0 ? "" : " AND ([AttributeStyleFieldID] IS NULL OR [AttributeStyleFieldID] NOT IN (" + string.Join(",", options.ExcludedAttributeIDs) + "))";
        tx.Execute("DELETE FROM [Attributes] WHERE [ObjectType]=@Type AND [ObjectID]=@ID AND ([AttributeStyleFieldID] IS NULL OR [AttributeStyleFieldID]=0 OR [AttributeStyleFieldID] IN (SELECT [ID] FROM [AttributeStyleFields] WHERE [FieldType]<>'TextBoxSingleLinePassword'))" + exclusion, ("@Type", type), ("@ID", id));
        foreach (var a in attributes.Where(a => !options.ExcludedAttributeIDs.Contains(a.ID))) tx.Execute("INSERT INTO [Attributes] ([ObjectType],[ObjectID],[Name],[Value],[AttributeStyleFieldID],[Entail],[UICategoryName]) VALUES (@Type,@ID,@Name,@Value,@Field,@Entail,@Category)", ("@Type", type), ("@ID", id), ("@Name", a.Name), ("@Value", a.Value), ("@Field", a.ID), ("@Entail", a.Entail), ("@Category", a.Category));
    }
    /// <summary>
    /// Recreates the case's files from a revision's stored assets inside the current transaction.
    /// Existing attachments that are not dynamically linked are deleted first; linked ones and
    /// external assets are left alone.
    /// </summary>
    static void RestoreFiles(Project project, User user, TestCase item, TestCaseRevision source, TestCaseVersionSnapshot snapshot, TestCaseVersionRestoredFiles files)
    {
        ReleaseReviewTransaction.Current(project).Execute("DELETE FROM [Attachments] WHERE [ObjectType]='TestCases' AND [ObjectID]=@ID AND ([IsDynamicallyLinked] IS NULL OR [IsDynamicallyLinked]=@NotLinked)", ("@ID", item.ID), ("@NotLinked", false));
        foreach (TestCaseVersionAsset asset in source.Snapshot.Assets)
        {
            if (asset.Kind == "external") continue;
            // GetAsset repeats the permission check and throws AssetMissing when no content row
            // exists. Content whose hash differs from the recorded ContentHash is treated the same
            // way.
            byte[] content = GetAsset(project, user, item.ID, source.ID, asset.ID).Content;
            if (Hash(content) != asset.ContentHash) throw Error("AssetMissing");
            // Every restored file gets a fresh random name that keeps only the original extension:
            // "photo.png" becomes 32 hex digits followed by ".png".
            string disk = Guid.NewGuid().ToString("N") + Path.GetExtension(asset.FileName);
            if (asset.Kind is "inline" or "attribute-inline")
            {
                // Images go back into the case's inline folder or the project's "Attribute"
                // folder, and references in the snapshot copy are pointed at the new name.
                files.Write(Path.Combine(asset.Kind == "inline" ? item.HtmlEditorInlineImagesFolderPath.FullName : Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "Attribute"), disk), content);
                RenameSnapshotImage(snapshot, asset.FileName, disk, asset.Kind);
            }
            else
            {
                // Stored attachments become new attachment records on the case. Their bytes are
                // written as a file at the attachment's path through the staged file set, while
                // Content is left empty.
                Attachment attachment = project.AttachmentManager.CreateNewAttachment();
                attachment.Parent = item;
                attachment.FileName = disk;
                attachment.UserReadableName = asset.DisplayName;
                attachment.Remarks = asset.Remarks;
                attachment.Type = (AttachmentType)asset.AttachmentType;
                attachment.Content = Array.Empty<byte>();
                files.Write(attachment.FilePath.FullName, content);
                attachment.Store();
            }
        }
    }
    /// <summary>
    /// Points image references in a snapshot from oldName to newName. Attribute-inline images are
    /// renamed only in WYSIWYG attribute values, own and effective. All other kinds are renamed in
    /// the description and in every variant text, including data texts and reusable step sections,
    /// in both raw and HTML forms.
    /// </summary>
    static void RenameSnapshotImage(TestCaseVersionSnapshot snapshot, string oldName, string newName, string kind)
    {
        string Rename(string text) => RenameImageReference(text, oldName, newName);
        if (kind == "attribute-inline")
        {
            foreach (TestCaseVersionAttribute attribute in snapshot.Attributes.Concat(snapshot.EffectiveAttributes).Concat(snapshot.Variants.SelectMany(v => v.Attributes.Concat(v.EffectiveAttributes))))
                if (attribute.Type == "SimpleHtmlWysiwygEditor") attribute.Value = Rename(attribute.Value);
            return;
        }
        snapshot.DescriptionRaw = Rename(snapshot.DescriptionRaw);
        snapshot.DescriptionHtml = Rename(snapshot.DescriptionHtml);
        foreach (TestCaseVersionVariant variant in snapshot.Variants)
        {
            variant.EffectivePrerequisitesRaw = Rename(variant.EffectivePrerequisitesRaw);
            variant.EffectivePrerequisitesHtml = Rename(variant.EffectivePrerequisitesHtml);
            variant.EffectiveStepsRaw = Rename(variant.EffectiveStepsRaw);
            variant.EffectiveStepsHtml = Rename(variant.EffectiveStepsHtml);
            variant.EffectiveExpectedRaw = Rename(variant.EffectiveExpectedRaw);
            variant.EffectiveExpectedHtml = Rename(variant.EffectiveExpectedHtml);
            variant.PrerequisitesRaw = Rename(variant.PrerequisitesRaw);
            variant.PrerequisitesHtml = Rename(variant.PrerequisitesHtml);
            variant.StepsRaw = Rename(variant.StepsRaw);
            variant.StepsHtml = Rename(variant.StepsHtml);
            variant.ExpectedRaw = Rename(variant.ExpectedRaw);
            variant.ExpectedHtml = Rename(variant.ExpectedHtml);
            foreach (TestDataText text in variant.DataBinding?.Texts ?? Array.Empty<TestDataText>()) { text.TemplateRaw = Rename(text.TemplateRaw); text.TemplateHtml = Rename(text.TemplateHtml); text.Raw = Rename(text.Raw); text.Html = Rename(text.Html); }
            foreach (ReusableTestStepSection section in variant.Sections) { section.StepsRaw = Rename(section.StepsRaw); section.StepsHtml = Rename(section.StepsHtml); section.ExpectedRaw = Rename(section.ExpectedRaw); section.ExpectedHtml = Rename(section.ExpectedHtml); }
        }
    }
    /// <summary>
    /// Rewrites references of the form placeholder/oldName to placeholder/newName in four shapes:
    /// quoted and unquoted HTML img src attributes, matched case-insensitively, and Markdown inline
    /// images and reference definitions, matched case-sensitively. Each pattern requires a
    /// delimiter right after the name. With oldName "a.png", src="{placeholder}/a.png" is rewritten
    /// but src="{placeholder}/a.png2" is not.
    /// </summary>
    internal static string RenameImageReference(string text, string oldName, string newName)
    {
        string escaped = Regex.Escape(HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + oldName);
        string target = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + newName;
        text = Regex.Replace(text, "(<img\\b[^>]*?\\bsrc\\s*=\\s*[\"'])" + escaped + "(?=[\"'])", m => m.Groups[1].Value + target, RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "(<img\\b[^>]*?\\bsrc\\s*=\\s*)" + escaped + "(?=\\s|/?>)", m => m.Groups[1].Value + target, RegexOptions.IgnoreCase);
        // Markdown image of the form ![alt](path), with optional angle brackets around the path,
        // ended by a space, a closing angle bracket or a closing parenthesis.
        text = Regex.Replace(text, "(!\\[[^\\]]*\\]\\(\\s*<?)" + escaped + "(?=>?(?:\\s|\\)))", m => m.Groups[1].Value + target);
        // Reference definition at the start of a line with up to three leading spaces, of the form
        // [id]: path.
        return Regex.Replace(text, "(^\\s{0,3}\\[[^\\]]+\\]:\\s*<?)" + escaped + "(?=>?(?:\\s|$))", m => m.Groups[1].Value + target, RegexOptions.Multiline);
    }
    /// <summary>
    /// The revisions schema counts as present when the stored DatabaseVersion is at least 179 or
    /// the named table exists. The version read is cached against the Settings table.
    /// </summary>
    internal static bool HasSchema(Project project, string table) => Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(project.DataQuerier.ExecuteValue("SELECT [Value]\r\n                        FROM [Settings]\r\n                        WHERE [Name]='DatabaseVersion'", new DataCacheInformation(new[] { "Settings" }))) >= 179 || project.DataQuerier.ContainsTable(table);
    /// <summary>
    /// Reads the live state of a case straight from its rows into a snapshot, with every collection
    /// in a fixed order so that equal content serializes identically. Assets are left for
    /// CaptureAssets to fill. The case row must exist, since Single throws otherwise.
    /// </summary>
    internal static TestCaseVersionSnapshot Snapshot(TestCase item)
    {
        Project project = item.Project;
        DataRow row = Rows(project, "SELECT * FROM [TestCases] WHERE [ID]=@ID", ("@ID", item.ID)).Single();
        // Requirements reached through several shared chains are kept once per requirement ID.
        TestCaseVersionSnapshot s = new()
        {
            Title = Str(row, "Title"),
            DescriptionRaw = Str(row, "DescriptionRaw"),
            DescriptionHtml = Str(row, "Description"),
            TextFormat = project.Settings.TextEditorMode.DeclaredName(),
            EstimatedDurationMinutes = Int(row, "EstimatedDurationMinutes"),
            EstimatedDurationSeconds = Int(row, "EstimatedDurationSeconds"),
            Attributes = ReadAttributes(project, "TestCases", item.ID),
            EffectiveAttributes = ReadEffectiveAttributes(item),
            Dependencies = Rows(project, "SELECT d.[DependsOnTestCaseID],d.[Rule],c.[Title] FROM [TestCaseDependencies] d LEFT JOIN [TestCases] c ON c.[ID]=d.[DependsOnTestCaseID] WHERE d.[TestCaseID]=@ID ORDER BY d.[OrderPosition],d.[ID]", ("@ID", item.ID)).Select(r => new TestCaseVersionRelationship { ID = Int(r, "DependsOnTestCaseID"), Title = Str(r, "Title"), Rule = ((TestCaseDependencyRule)Int(r, "Rule")).DeclaredName() }).ToArray(),
            DependencyProvenance = Str(row, "DependsUponTestCaseIDs"),
            Requirements = Rows(project, "SELECT r.[ID],r.[Title] FROM [ReqChapters] r INNER JOIN [ChainElements] b ON b.[ObjectID]=r.[ID] AND b.[ObjectType]='ReqChapters' INNER JOIN [ChainElements] a ON a.[ChainUniqueID]=b.[ChainUniqueID] WHERE a.[ObjectID]=@ID AND a.[ObjectType]='TestCases' ORDER BY r.[ID]", ("@ID", item.ID)).GroupBy(r => Int(r, "ID")).Select(g => g.First()).Select(r => new TestCaseVersionRelationship { ID = Int(r, "ID"), Title = Str(r, "Title") }).ToArray(),
            Tags = Rows(project, "SELECT [Tag] FROM [Tags] WHERE [OwningType]='TestCases' AND [OwningID]=@ID ORDER BY [Tag]", ("@ID", item.ID)).Select(r => Str(r, "Tag")).ToArray()
        };
        // Variants follow OrderPosition, then ID.
        s.Variants = Rows(project, "SELECT * FROM [TestCaseVariants] WHERE [TestCaseID]=@ID ORDER BY [OrderPosition],[ID]", ("@ID", item.ID)).Select(r => ReadVariant(item, r)).ToArray();
        return s;
    }
    /// <summary>
    /// Captures a variant's own raw and HTML texts from its row, together with the effective texts
    /// the loaded model computes, plus its value links, reusable step sections and attributes.
    /// </summary>
    static TestCaseVersionVariant ReadVariant(TestCase item, DataRow row)
    {
        TestCaseVariant model = item.Project.TestCaseManager.CreateNewTestCaseVariant();
        model.Load(row);
        TestCaseVersionVariant variant = new() { DataTextMaterialized = model.DataTextMaterialized, DataBinding = model.DataBinding, ID = model.ID, Title = model.TitleLong ?? "", IsPrimary = Convert.ToBoolean(row["IsPrimary"]), OrderPosition = Int(row, "OrderPosition"), VariantValueIDs = Str(row, "VariantValueIDs"), ValueIDs = Rows(item.Project, "SELECT [TestVariantValueID] FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]=@ID ORDER BY [TestVariantValueID]", ("@ID", model.ID)).Select(r => Int(r, "TestVariantValueID")).ToArray(), PrerequisitesRaw = Str(row, "PrerequisitesDescriptionRaw"), PrerequisitesHtml = Str(row, "PrerequisitesDescription"), StepsRaw = Str(row, "TestStepsDescriptionRaw"), StepsHtml = Str(row, "TestStepsDescription"), ExpectedRaw = Str(row, "ExpectedResultsDescriptionRaw"), ExpectedHtml = Str(row, "ExpectedResultsDescription"), EffectivePrerequisitesRaw = model.GetEffectivePrerequisitesDescriptionRaw(ImageExpandMode.Auto) ?? "", EffectivePrerequisitesHtml = model.GetEffectivePrerequisitesDescription(ImageExpandMode.Auto) ?? "", EffectiveStepsRaw = model.GetEffectiveTestStepsDescriptionRaw(ImageExpandMode.Auto) ?? "", EffectiveStepsHtml = model.GetEffectiveTestStepsDescription(ImageExpandMode.Auto) ?? "", EffectiveExpectedRaw = model.GetEffectiveExpectedResultsDescriptionRaw(ImageExpandMode.Auto) ?? "", EffectiveExpectedHtml = model.GetEffectiveExpectedResultsDescription(ImageExpandMode.Auto) ?? "", ManagedTestSteps = Int(row, "ManagedTestSteps"), ManagedExpectedResults = Int(row, "ManagedExpectedResults"), Sections = ReusableTestStepService.ReadSections(item.Project, "TestCaseVariantID", model.ID) };
        variant.Attributes = ReadAttributes(item.Project, "TestCaseVariants", model.ID);
        variant.EffectiveAttributes = ReadEffectiveAttributes(model);
        return variant;
    }
    /// <summary>
    /// An object's own attributes in row order, without password-type fields.
    /// </summary>
    internal static TestCaseVersionAttribute[] ReadAttributes(Project project, string type, int id) => Rows(project, "SELECT * FROM [Attributes] WHERE [ObjectType]=@Type AND [ObjectID]=@ID ORDER BY [ID]", ("@Type", type), ("@ID", id)).Select(r => ReadAttributeRow(project, r)).Where(a => a.Type != "TextBoxSingleLinePassword").ToArray();
    /// <summary>
    /// ID is the attribute's field ID, zero when the row has none; such attributes carry an empty
    /// Definition and Type. A null Entail reads as false.
    /// </summary>
    static TestCaseVersionAttribute ReadAttributeRow(Project project, DataRow r)
    {
        DataRow? field = Rows(project, "SELECT * FROM [AttributeStyleFields] WHERE [ID]=@ID", ("@ID", Int(r, "AttributeStyleFieldID"))).FirstOrDefault();
        return new() { ID = Int(r, "AttributeStyleFieldID"), Name = Str(r, "Name"), Value = Str(r, "Value"), Definition = field == null ? "" : FieldDefinition(project, field), Entail = r["Entail"] is not DBNull && Convert.ToBoolean(r["Entail"]), Category = Str(r, "UICategoryName"), Type = field == null ? "" : Str(field, "FieldType") };
    }
    /// <summary>
    /// Re-reads each effective attribute's row by ID, dropping rows that no longer exist and
    /// password-type fields. Results are sorted by field ID, then name, so the order does not
    /// depend on how the owner collects them.
    /// </summary>
    internal static TestCaseVersionAttribute[] ReadEffectiveAttributes(SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware owner)
    {
        return owner.CumulatedEffectiveAttributes.Select(a => Rows(a.Project, "SELECT * FROM [Attributes] WHERE [ID]=@ID", ("@ID", a.ID)).FirstOrDefault()).Where(r => r != null).Select(r => ReadAttributeRow(owner.Project, r!)).Where(a => a.Type != "TextBoxSingleLinePassword").OrderBy(a => a.ID).ThenBy(a => a.Name, StringComparer.Ordinal).ToArray();
    }
    /// <summary>
    /// Upper-case hex SHA-256, 64 characters long.
    /// </summary>
    internal static string Hash(byte[] content) => Convert.ToHexString(SHA256.HashData(content));
    /// <summary>
    /// The snapshot is hashed on a JSON round-trip copy, so renaming images here never touches the
    /// caller's snapshot. Inline and attribute-inline images are renamed to their content hash
    /// before hashing. Restore writes images under fresh random disk names, so the same picture
    /// stored under another name still gives the same hash and MatchesLiveContent can match.
    /// </summary>
    /// <summary>
    /// The attributes of a snapshot and its variants as text to compare: compact JSON, or "Name: Value"
    /// lines when readable. With effective set, the effective attributes are taken instead of the own ones.
    /// </summary>
    public static string Serialize(TestCaseVersionSnapshot snapshot, bool effective, bool readable = false)
    {
        // Attributes from the case and all variants are merged and sorted by name, then value, so
        // reordering does not change the text. Attributes B=1 and A=2 read as "A: 2" and "B: 1" on
        // separate lines.
        var attributes = (effective ? snapshot.EffectiveAttributes : snapshot.Attributes)
            .Concat(snapshot.Variants.SelectMany(v => effective ? v.EffectiveAttributes : v.Attributes))
            .Select(a => new { a.Name, a.Value }).OrderBy(a => a.Name, StringComparer.Ordinal).ThenBy(a => a.Value, StringComparer.Ordinal).ToArray();
        return readable ? string.Join("\n", attributes.Select(a => $"{a.Name}: {a.Value}")) : JsonConvert.SerializeObject(attributes);
    }
    /// <summary>
    /// Missing inline assets keep their original names and references, since there is no content
    /// hash to rename them to.
    /// </summary>
    internal static string Hash(TestCaseVersionSnapshot value)
    {
        var clone = JsonConvert.DeserializeObject<TestCaseVersionSnapshot>(JsonConvert.SerializeObject(value))!;
        foreach (var asset in clone.Assets.Where(a => a.Kind is "inline" or "attribute-inline" && !a.Missing))
        {
            RenameSnapshotImage(clone, asset.FileName, asset.ContentHash, asset.Kind);
            asset.ID = asset.ContentHash;
            asset.FileName = asset.ContentHash;
            asset.DisplayName = "";
        }
        var json = JObject.FromObject(clone);
        // Renaming changes the asset IDs, so the Assets array is re-sorted by the new IDs before
        // the compact JSON is hashed.
        json["Assets"] = new JArray(json["Assets"]!.OrderBy(a => (string?)a["ID"], StringComparer.Ordinal));
        return Hash(Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
    }
    /// <summary>
    /// Lists the top-level snapshot properties whose JSON differs between the two sides. A change
    /// anywhere in a nested value, such as one variant's steps, is reported once under that
    /// property, here "Variants", with the whole before and after values as text.
    /// </summary>
    static TestCaseVersionDifference[] Differences(TestCaseVersionSnapshot before, TestCaseVersionSnapshot after)
    {
        var left = JObject.FromObject(before);
        var right = JObject.FromObject(after);
        // String values are given as plain text and other values as their JSON text. A property
        // missing on the right gives an empty After.
        return left.Properties().Where(p => !JToken.DeepEquals(p.Value, right[p.Name])).Select(p => new TestCaseVersionDifference { Field = p.Name, Before = p.Value.Type == JTokenType.String ? p.Value.Value<string>() ?? "" : p.Value.ToString(), After = right[p.Name]?.ToString() ?? "" }).ToArray();
    }
    public static TestCaseVersionChangeScope BeginChange(TestCase item, User user, string? expectedHead = null, string? operationID = null, string? note = null) => new(item, user, expectedHead, operationID, note);
    /// <summary>
    /// Returns the current head, creating a baseline revision first when the case has none. Quick
    /// cases return null before any permission check; others need read permission.
    /// </summary>
    public static TestCaseRevision? EnsureBaseline(TestCase item, User? user)
    {
        if (item.IsQuick) return null;
        Check(item.Project, user, item.ID);
        // user is non-null after Check succeeds.
        return EnsureBaselineCore(item, user!.ID);
    }
    /// <summary>
    /// Without a head, a baseline is captured in a transaction of its own under a random operation
    /// ID. Baselines tolerate missing files, which are recorded as missing assets.
    /// </summary>
    internal static TestCaseRevision? EnsureBaselineCore(TestCase item, int userID = 0)
    {
        if (item.IsQuick) return null;
        TestCaseRevision? head = GetHeadCore(item.Project, item.ID);
        if (head != null) return head;
        using ReleaseReviewTransaction tx = new(item.Project);
        var revision = CaptureCore(item, userID, Guid.NewGuid().ToString(), "", true, null, false);
        tx.Commit();
        return revision;
    }
    /// <summary>
    /// Gives every non-quick case without history a baseline attributed to user ID 0, each in its
    /// own committed transaction. Cases that cannot be loaded are skipped.
    /// </summary>
    internal static void CreateMigrationBaselines(Project project)
    {
        foreach (DataRow row in Rows(project, "SELECT [ID] FROM [TestCases] WHERE [IsQuick]=0 ORDER BY [ID]"))
        {
            var item = project.TestCaseManager.GetTestCaseByID(Int(row, "ID")); if (item != null && GetHeadCore(project, item.ID) == null) { using ReleaseReviewTransaction tx = new(project); CaptureCore(item, 0, Guid.NewGuid().ToString(), "", true, null); tx.Commit(); }
        }
    }
    /// <summary>
    /// Writes a new revision of the case into the current transaction and returns it, or returns an
    /// existing revision when nothing needs writing.
    /// </summary>
    internal static TestCaseRevision? CaptureCore(TestCase item, int userID, string operationID, string? note, bool baseline, string? restoredFrom = null, bool recordOperation = false)
    {
        Project project = item.Project;
        // No transaction of its own: the caller must have opened one, otherwise
        // InvalidOperationException is thrown.
        ReleaseReviewTransaction tx = ReleaseReviewTransaction.Current(project) ?? throw new InvalidOperationException("Revision capture requires a transaction.");
        TestCaseRevision? head = GetHeadCore(project, item.ID);
        var replay = Rows(project, "SELECT * FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID AND [OperationID]=@Operation", ("@ID", item.ID), ("@Operation", operationID)).FirstOrDefault();
        // A revision already recorded under this operation ID is returned as is, which makes
        // repeated calls idempotent.
        if (replay != null) return ReadRevision(replay, true);
        // Cached data is dropped so the snapshot reads current database rows rather than cached
        // ones.
        project.DataQuerier.CacheManager.InvalidateData();
        var snapshot = Snapshot(item);
        // Only baseline captures accept missing files; a regular capture throws AssetMissing.
        var assets = CaptureAssets(item, snapshot, baseline);
        string hash = Hash(snapshot);
        // Unchanged content is not stored again: when the hash equals the head's, the head is
        // returned. The exceptions are restores and calls where recordOperation asks for a
        // revision anyway.
        if (head?.ContentHash == hash && restoredFrom == null && !recordOperation) return head;
        // Numbers start at 1 and rise by one from the head, and PredecessorID links to the head
        // (empty for the first revision). A user ID that finds no user gives an empty
        // CreatedByName.
        TestCaseRevision revision = new()
        {
            ID = Guid.NewGuid().ToString(), TestCaseID = item.ID, Number = (head?.Number ?? 0) + 1, PredecessorID = head?.ID ?? "", ContentHash = hash,
            CreatedByUserID = userID, CreatedByName = project.UserManager.GetUserByID(userID)?.NameIntelli ?? "", CreatedUtc = DateTime.UtcNow,
            Note = note, OperationID = operationID, RestoredFromID = restoredFrom ?? "", IsBaseline = baseline, Snapshot = snapshot
        };
        // The full snapshot, with its original image names, is stored as JSON in Payload. The hash
        // beside it is computed on the renamed copy that Hash builds.
        tx.Execute("INSERT INTO [TestCaseRevisions] ([ID],[TestCaseID],[RevisionNumber],[PredecessorID],[ContentHash],[CreatedByUserID],[CreatedByName],[CreatedUtc],[Note],[OperationID],[RestoredFromID],[IsBaseline],[Payload]) VALUES (@ID,@Case,@Number,@Previous,@Hash,@User,@UserName,@Utc,@Note,@Operation,@Restore,@Baseline,@Payload)", ("@ID", revision.ID), ("@Case", item.ID), ("@Number", revision.Number), ("@Previous", revision.PredecessorID), ("@Hash", hash), ("@User", userID), ("@UserName", revision.CreatedByName), ("@Utc", revision.CreatedUtc), ("@Note", note), ("@Operation", operationID), ("@Restore", revision.RestoredFromID), ("@Baseline", baseline ? 1 : 0), ("@Payload", JsonConvert.SerializeObject(snapshot)));
        WriteAssets(tx, revision.ID, assets);
        return revision;
    }
}
