/*
 * Captures point-in-time copies of a project's requirement and test library, stores them as hashed
 * JSON in LibraryBaselines with file bytes in LibraryBaselineAssets, and later lists, reads and
 * diffs them against live data. Each public entry opens a ReleaseReviewTransaction and checks that
 * the user is active before any permission check; capture and compare first lock every table in
 * SourceTables. ResolveScope picks the object trees, CaptureItems turns each object into a
 * LibraryBaselineItem via CaptureItem, and one CaptureContext per capture collects the
 * permission-checked sources, asset bytes and file hashes, which VerifyFiles re-checks before
 * results are used. Reads verify the payload hash, format and item hash before returning anything,
 * and Compare flattens items into path/value leaves to report added, removed and changed fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines
{
    using Path = System.IO.Path;
    /// <summary>Captures and reads immutable reference-library baselines.</summary>
    public static class LibraryBaselineService
    {
        /// <summary>
        /// MaximumItems caps resolved objects, decoded baseline items and scope options.
        /// MaximumPayloadBytes is compared with UTF-8 byte counts: the running total in
        /// CaptureItems, each item's content JSON, the full payload in Create, and every payload in
        /// Decode.
        /// </summary>
        private const int MaximumItems = 10000, MaximumPayloadBytes = 33554432;
        /// <summary>
        /// MaximumAssetBytes caps a single file or stored attachment. MaximumTotalBytes caps the
        /// sum of distinct asset bytes kept in one CaptureContext.
        /// </summary>
        private const long MaximumAssetBytes = 100000000L, MaximumTotalBytes = 256000000L;
        /// <summary>
        /// LockSources locks these tables in this array order for every caller. The list also
        /// includes the two baseline tables.
        /// </summary>
        private static readonly string[] SourceTables = new[] { "Users", "UserGroups", "UserMemberships", "ObjectPermissions", "Settings", "ReqFolders", "ReqDocuments", "ReqChapters", "TestSuits", "TestCases", "TestCaseVariants", "TestCaseVariantValues", "TestVariantValues", "TestVariants", "TestCaseDependencies", "Attributes", "AttributeStyleFields", "AttributeStyles", "Tags", "ChainElements", "Attachments", "ReusableTestStepBlocks", "ReusableTestStepRevisions", "ReusableTestStepSections", "QuickStyles", "QuickStyleFields", "TestCaseQuickRows", "TestCaseQuickCells", "LibraryBaselines", "LibraryBaselineAssets" };
        /// <summary>
        /// Only attribute fields of these types get a portable definition; fields of any other type
        /// are left out of PortableAttributeDefinitions.
        /// </summary>
        internal static readonly string[] PortableAttributeTypes = new[] { "TextBoxSingleLine", "TextBoxMultiLine", "NumericIntegerUpDown", "DatePicker", "CheckBox", "DropDownList", "MultiSelectDropDownList", "SimpleHtmlWysiwygEditor" };
        /// <summary>
        /// Settings exported for every portable type; PortableAttributeSettingNames appends the
        /// type-specific names to this list.
        /// </summary>
        private static readonly string[] portableCommonSettings = new[] { "IsRequired", "AllowMultipleInstances", "IsPromoted", "ShowEverywhere", "IsDisplayedInLists", "ShowPromotionTextLabel", "UsePromotionTextLabelSpace", "PromotionTextLabel", "DefaultValue", "DefaultWidthInGrids", "HeightInLines" };

        /// <summary>
        /// When TryLockVistaTable returns false, the fallback SELECT with TABLOCK,HOLDLOCK takes a
        /// shared table lock that SQL Server holds until the transaction ends.
        /// </summary>
        private static void LockSources(ReleaseReviewTransaction tx) { foreach (var table in SourceTables) if (!tx.TryLockVistaTable(table)) tx.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)"); }
        /// <summary>
        /// Active requires a non-null user belonging to this project, a positive ID and a non-null
        /// IsActive column. A missing user row or a DBNull value yields false, as does every other
        /// case.
        /// </summary>
        private static bool IsActive(Project project, User user, ReleaseReviewTransaction tx) { if (user != null && project == user.Project && user.ID > 0) { var v = tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@ID", ("@ID", user.ID)); if (v != null && !(v is DBNull)) return Convert.ToBoolean(v); } return false; }
        private static bool IsAdministrator(User user, ReleaseReviewTransaction tx) => Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [UserMemberships] m INNER JOIN [UserGroups] g ON m.[UserGroupID]=g.[ID] WHERE m.[UserID]=@ID AND g.[Role]='Administrator'", ("@ID", user.ID))) > 0;
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as: administrator, or
        /// (ProjectManager member and the AllowProjectManagerEditProjectSettings setting parses as
        /// true). A missing or non-boolean setting denies project managers.
        /// </summary>
        private static bool IsManager(Project project, User user, ReleaseReviewTransaction tx) => IsAdministrator(user, tx) || Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [UserMemberships] m INNER JOIN [UserGroups] g ON m.[UserGroupID]=g.[ID] WHERE m.[UserID]=@ID AND g.[Role]='ProjectManager'", ("@ID", user.ID))) > 0 && bool.TryParse(tx.ReadGlobalSetting(project, "AllowProjectManagerEditProjectSettings") as string, out var allowed) && allowed;
        /// <summary>
        /// Every public read path calls this before any other permission check, so an inactive user
        /// gets Forbidden even for baselines that would otherwise be readable.
        /// </summary>
        private static void RequireActive(Project project, User user, ReleaseReviewTransaction tx) { if (!IsActive(project, user, tx)) throw Error("Forbidden"); }
        /// <summary>
        /// Only active managers or administrators may create; ValidateCreate and Create both call
        /// this after locking.
        /// </summary>
        private static void RequireCreator(Project project, User user, ReleaseReviewTransaction tx) { RequireActive(project, user, tx); if (!IsManager(project, user, tx)) throw Error("Forbidden"); }
        /// <summary>
        /// Readable only when the user is active. Administrators skip the project and source
        /// checks. Everyone else needs the stored ProjectID to equal the current project's UniqueID
        /// and read access to every recorded source, so losing access to one source, or that source
        /// being deleted, hides the whole baseline.
        /// </summary>
        private static bool CanRead(Project project, User user, ReleaseReviewTransaction tx, LibraryBaseline baseline)
        {
            if (!IsActive(project, user, tx)) return false;
            if (IsAdministrator(user, tx)) return true;
            if (baseline.ProjectID != CurrentProjectID(project, tx)) return false;
            foreach (var source in baseline.Sources)
            {
                if (source.ObjectType == "ReusableTestStepBlocks")
                {
                    // Blocks are recorded with ObjectID 0 and the block ID in ReferenceID (see
                    // CaptureItem), so they are looked up by ReferenceID. Read access is then
                    // judged on the owning test suite.
                    var block = Rows(project, "SELECT [TestUnitID] FROM [ReusableTestStepBlocks] WHERE [ID]=@ID", ("@ID", source.ReferenceID)).SingleOrDefault();
                    DBObjectBase suit = block == null ? null : Load(project, "TestSuits", Number(block, "TestUnitID"));
                    if (suit == null || !HasRead(project, user, tx, suit)) return false;
                }
                else if (source.ObjectType == "Project" || source.ObjectType == "Projects")
                {
                    // A project source must name this project's ID, and the project-level
                    // permission is required.
                    if (source.ObjectID != project.ID || !project.ObjectPermissionManager.HasReusableStepPermission(tx, user, project, false)) return false;
                }
                else
                {
                    // Load throws Corrupt for a type outside its switch, so an unknown stored
                    // source type surfaces as an exception rather than as false.
                    var item = Load(project, source.ObjectType, source.ObjectID);
                    if (item == null || !HasRead(project, user, tx, item)) return false;
                }
            }
            return true;
        }
        private static void RequireRead(Project project, User user, ReleaseReviewTransaction tx, LibraryBaseline baseline) { if (!CanRead(project, user, tx, baseline)) throw Error("Forbidden"); }
        /// <summary>
        /// Project identity comes from the UniqueID global setting. A missing, unparsable or empty
        /// GUID throws Corrupt instead of matching anything.
        /// </summary>
        private static Guid CurrentProjectID(Project project, ReleaseReviewTransaction tx) { if (!Guid.TryParse(tx.ReadGlobalSetting(project, "UniqueID") as string, out var id) || id == Guid.Empty) throw Error("Corrupt"); return id; }
        /// <summary>
        /// Style, quick-style and variant-definition tables are checked against the project-level
        /// permission. Variant rows delegate to their test case, quick rows to their variant, and
        /// quick cells to their row, recursively. For example, a cell resolves to its row, then to
        /// the row's variant, then to that variant's test case. All other items are checked
        /// directly.
        /// </summary>
        private static bool HasRead(Project project, User user, ReleaseReviewTransaction tx, DBObjectBase item)
        {
            IPermittableObject permission = item;
            if (item.TableName is "QuickStyles" or "QuickStyleFields" or "TestVariants" or "TestVariantValues" or "AttributeStyleFields") return project.ObjectPermissionManager.HasReusableStepPermission(tx, user, project, false);
            if (item.TableName is "TestCaseVariants" or "TestCaseQuickRows" or "TestCaseQuickCells")
            {
                // If the row or its parent is gone, the result is false rather than an error.
                var row = Rows(project, "SELECT * FROM [" + item.TableName + "] WHERE [ID]=@ID", ("@ID", item.ID)).SingleOrDefault(); if (row == null) return false;
                if (item.TableName == "TestCaseVariants") permission = Load(project, "TestCases", Number(row, "TestCaseID"));
                if (item.TableName == "TestCaseQuickRows") { var v = Load(project, "TestCaseVariants", Number(row, "TestCaseVariantID")); return v != null && HasRead(project, user, tx, v); }
                if (item.TableName == "TestCaseQuickCells") { var r = Load(project, "TestCaseQuickRows", Number(row, "TestCaseQuickRowID")); return r != null && HasRead(project, user, tx, r); }
            }
            return permission != null && project.ObjectPermissionManager.HasReusableStepPermission(tx, user, permission, false);
        }
        /// <summary>
        /// Builds an empty object from the matching manager factory and fills it with item.Load
        /// from the row. Returns null for non-positive IDs, for a project ID other than this
        /// project's, or for an absent row. Throws Corrupt for types missing from the switch.
        /// </summary>
        private static DBObjectBase Load(Project project, string type, int id)
        {
            if (id <= 0) return null;
            if (type == "Project" || type == "Projects") return id == project.ID ? (DBObjectBase)project : null;
            DBObjectBase item = type switch { "ReqFolders" => project.RequirementsManager.CreateNewReqFolder(), "ReqDocuments" => project.RequirementsManager.CreateNewReqDocument(), "ReqChapters" => project.RequirementsManager.CreateNewReqChapter(), "TestSuits" => project.TestUnitManager.CreateNewTestUnit(), "TestCases" => project.TestCaseManager.CreateNewTestCase(), "TestCaseVariants" => project.TestCaseManager.CreateNewTestCaseVariant(), "TestCaseQuickRows" => new TestCaseQuickRow { OwningManager = project.TestCaseManager }, "TestCaseQuickCells" => new TestCaseQuickCell { OwningManager = project.TestCaseManager }, "QuickStyles" => project.QuickManager.CreateNewQuickStyle(), "QuickStyleFields" => project.QuickManager.CreateNewQuickStyleField(), "AttributeStyleFields" => project.AttributeManager.CreateNewAttributeStyleField(), "TestVariants" => project.TestVariantManager.CreateNewTestVariant(), "TestVariantValues" => project.TestVariantManager.CreateNewTestVariantValue(), _ => null };
            if (item == null) throw Error("Corrupt");
            var row = Rows(project, "SELECT * FROM [" + type + "] WHERE [ID]=@ID", ("@ID", id)).SingleOrDefault();
            if (row == null) return null;
            item.Load(row);
            return item;
        }
        /// <summary>
        /// Returns the common names plus the type-specific names in ordinal order, so serialized
        /// definitions and hashes stay stable. For example, "CheckBox" gives the 11 common names
        /// plus LabelText, 12 in all; "DatePicker" gives only the 11 common names.
        /// </summary>
        internal static string[] PortableAttributeSettingNames(string type) => portableCommonSettings.Concat(type switch
        {
            "TextBoxSingleLine" => new string[] { "HistoryOfDistinctValues", "AllowMarkdownInterpretation" },
            "NumericIntegerUpDown" => new string[] { "MinValue", "MaxValue" },
            "CheckBox" => new string[] { "LabelText" },
            "DropDownList" => new string[] { "DropDownItems", "TextEnterable" },
            "MultiSelectDropDownList" => new string[] { "DropDownItems" },
            _ => Array.Empty<string>()
        }).Order(StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Maps each distinct positive ID whose field type is portable to a JSON definition holding
        /// identity, name, type and normalized settings. IDs with no row or a non-portable type are
        /// absent from the result. Empty input returns an empty map without querying.
        /// </summary>
        internal static Dictionary<int, string> PortableAttributeDefinitions(Project project, IEnumerable<int> ids)
        {
            var distinct = ids.Where(id => id > 0).Distinct().ToArray();
            if (distinct.Length == 0) return new Dictionary<int, string>();
            // The IDs are ints, so the IN list is plain comma-joined numbers, for example "3,7".
            var idList = string.Join(",", distinct);
            var fields = Rows(project, "SELECT * FROM [AttributeStyleFields] WHERE [ID] IN (" + idList + ")");
            var names = PortableAttributeTypes.SelectMany(PortableAttributeSettingNames).Distinct().ToArray();
            var nameList = string.Join(",", names.Select(name => "'" + name + "'"));
            // Only project-wide settings count: rows with a user or computer name are excluded.
            var q = "SELECT [ScopeElementID],[Name],[Value] FROM [Settings] WHERE [Scope]='AttributeStyleField' AND [ScopeElementID] IN ("+idList+") AND [Name] IN ("+nameList+") AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')";
            var settings = Rows(project, q);
            return fields.Where(field => PortableAttributeTypes.Contains(Text(field, "FieldType"), StringComparer.Ordinal)).ToDictionary(field => Number(field, "ID"), field =>
            {
                int id = Number(field, "ID"); string type = Text(field, "FieldType");
                // When one name has several rows, the last row in query order wins. Names with no
                // row get null, which the normalizer turns into the default.
                var stored = settings.Where(row => Number(row, "ScopeElementID")==id).GroupBy(row => Text(row, "Name"), StringComparer.Ordinal).ToDictionary(group => group.Key, group => Text(group.Last(), "Value"), StringComparer.Ordinal);
                return JsonConvert.SerializeObject(new { FormatVersion = 1, ID = id, UniqueID = Text(field, "UniqueID"), Name = Text(field, "Name"), Type = type, Settings = PortableAttributeSettingNames(type).Select(name => new TestCaseVersionSetting { Name = name, Value = NormalizePortableAttributeSetting(name, stored.GetValueOrDefault(name)) }).ToArray() });
            });
        }

        /// <summary>
        /// Numbers fall back to defaults: "abc" for DefaultWidthInGrids gives "75", a missing
        /// MaxValue gives "100", and MinValue gives "0". Text settings map null to "". Booleans map
        /// "1" or any-case "true" to "true". An empty value gives "true" only for the three
        /// show/use settings. Any other value, such as "yes", gives "false".
        /// </summary>
        internal static string NormalizePortableAttributeSetting(string name, string value)
        {
            if (name is "DefaultWidthInGrids" or "HeightInLines" or "MinValue" or "MaxValue")
            {
                int fallback = name == "DefaultWidthInGrids" ? 75 : name == "HeightInLines" ? 1 : name == "MaxValue" ? 100 : 0;
                return (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedNumber) ? parsedNumber : fallback).ToString(CultureInfo.InvariantCulture);
            }
            if (name is "DefaultValue" or "PromotionTextLabel" or "LabelText" or "DropDownItems") return value ?? "";
            bool missingTrue = name is "ShowEverywhere" or "ShowPromotionTextLabel" or "UsePromotionTextLabelSpace";
            if (string.IsNullOrEmpty(value)) return missingTrue ? "true" : "false";
            return value == "1" || (bool.TryParse(value, out bool parsed) && parsed) ? "true" : "false";
        }

        /// <summary>
        /// The identity of an object in Sources. Values of type TestVariantValue are forced to
        /// "TestVariantValues" whatever their TableName. ReferenceID holds the UniqueID in "D"
        /// form, or "" when it is empty.
        /// </summary>
        private static LibraryBaselineSource Source(DBObjectBase item) => new(item is TestVariantValue ? "TestVariantValues" : item.TableName, item.ID) { ReferenceID = item.UniqueID == Guid.Empty ? "" : item.UniqueID.ToString("D") };
        /// <summary>
        /// Invalidates the project's data cache before resolving, then captures items in scope
        /// order. It keeps a running total of each serialized item's size and aborts with
        /// PayloadTooLarge as soon as the total passes the limit, before Create's final payload
        /// check.
        /// </summary>
        private static LibraryBaselineItem[] CaptureItems(CaptureContext context, LibraryBaselineScope scope, bool allowMissing)
        {
            context.Project.DataQuerier.CacheManager.InvalidateData();
            var output = new List<LibraryBaselineItem>(); long bytes = 0;
            foreach (var item in ResolveScope(context, scope, allowMissing))
            {
                var captured = CaptureItem(context, item); bytes += Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(captured)); if (bytes > MaximumPayloadBytes) throw Error("PayloadTooLarge"); output.Add(captured);
            }
            return output.ToArray();
        }
        /// <summary>
        /// Requires read access to the item, then gathers its row fields, description, attachments,
        /// attributes, tags, chapter links or test-case snapshot, and the images they reference. It
        /// serializes that content, and finally hashes the whole item. Every object touched is
        /// checked and recorded in context.Sources.
        /// </summary>
        private static LibraryBaselineItem CaptureItem(CaptureContext context, DBObjectBase item)
        {
            context.Require(item);
            var project = context.Project; var row = Rows(project, "SELECT * FROM [" + item.TableName + "] WHERE [ID]=@ID", ("@ID", item.ID)).Single();
            // The parent pair comes from the same Parent mapping ResolveScope uses, for example
            // ("ReqDocuments", 2) for a top-level chapter.
            var parent = Parent(item.TableName, row);
            var content = new LibraryBaselineItemContent { TextFormat = project.Settings.TextEditorMode.DeclaredName(), DescriptionRaw = Text(row, "DescriptionRaw") };
            var assets = new List<LibraryBaselineAsset>(); var display = Text(row, "Description");
            CaptureDescriptions(context, item, content, assets);
            CaptureAttachments(context, item, content, assets);
            if (item is IAttributeAware attributed)
            {
                context.RequireAttributes(attributed);
                // The direct values and the inherited effective values are both stored, so Compare
                // can show either kind of change.
                content.Attributes = BaselineAttributes(attributed, false); content.EffectiveAttributes = BaselineAttributes(attributed, true);
                CaptureAttributeImages(context, attributed, assets);
            }
            // Tags are sorted by text so an unchanged set always serializes identically.
            content.Tags = Rows(project, "SELECT [Tag] FROM [Tags] WHERE [OwningType]=@Type AND [OwningID]=@ID ORDER BY [Tag]", ("@Type", item.TableName), ("@ID", item.ID)).Select(r => Text(r, "Tag")).ToArray();
            if (item.TableName == "ReqChapters")
            {
                // A chapter and a test case are linked when both appear in ChainElements under the
                // same ChainUniqueID. Each linked test case must be readable, or RequireSource
                // throws Forbidden.
                content.LinkedTestCases = Rows(project, "SELECT DISTINCT c.[ID],c.[Title] FROM [TestCases] c INNER JOIN [ChainElements] a ON a.[ObjectID]=c.[ID] AND a.[ObjectType]='TestCases' INNER JOIN [ChainElements] b ON b.[ChainUniqueID]=a.[ChainUniqueID] WHERE b.[ObjectID]=@ID AND b.[ObjectType]='ReqChapters' ORDER BY c.[ID]", ("@ID", item.ID)).Select(r => new TestCaseVersionRelationship { ID = Number(r, "ID"), Title = Text(r, "Title") }).ToArray();
                foreach (var linked in content.LinkedTestCases) context.RequireSource("TestCases", linked.ID);
            }
            // For test cases, attributes move into the TestCase snapshot and the top-level
            // attribute and tag arrays are emptied. Dependencies, requirements, variants, variant
            // values with their variants, and reusable-block suites are all permission-checked and
            // recorded as sources.
            if (item is TestCase testCase)
            {
                content.TestCase = TestCaseVersionService.Snapshot(testCase);
                content.TestCase.Attributes = BaselineAttributes(testCase, false);
                content.TestCase.EffectiveAttributes = BaselineAttributes(testCase, true);
                content.VariantDefinitions = CaptureVariantDefinitions(context, content.TestCase, assets);
                content.Attributes = Array.Empty<TestCaseVersionAttribute>();
                content.EffectiveAttributes = Array.Empty<TestCaseVersionAttribute>();
                content.Tags = Array.Empty<string>();
                foreach (var dependency in content.TestCase.Dependencies) context.RequireSource("TestCases", dependency.ID);
                foreach (var requirement in content.TestCase.Requirements) context.RequireSource("ReqChapters", requirement.ID);
                foreach (var v in content.TestCase.Variants)
                {
                    // A variant in the snapshot that no longer loads means the data shifted during
                    // capture, so the result is Conflict.
                    var variant = (TestCaseVariant)(Load(project, "TestCaseVariants", v.ID) ?? throw Error("Conflict")); context.Require(variant); context.RequireAttributes(variant);
                    v.Attributes = BaselineAttributes(variant, false); v.EffectiveAttributes = BaselineAttributes(variant, true);
                    CaptureAttributeImages(context, variant, assets);
                    // RequireSource runs before the Single lookup, so a missing value row yields
                    // Forbidden from Load returning null before Single is reached.
                    foreach (int valueID in v.ValueIDs) { context.RequireSource("TestVariantValues", valueID); var valueRow = Rows(project, "SELECT [TestVariantID] FROM [TestVariantValues] WHERE [ID]=@ID", ("@ID", valueID)).Single(); context.RequireSource("TestVariants", Number(valueRow, "TestVariantID")); }
                    foreach (ReusableTestStepSection section in v.Sections.Where(section => !string.IsNullOrEmpty(section.BlockID)))
                    {
                        // The block itself is added with ObjectID 0 and its BlockID as
                        // ReferenceID, without a permission check of its own. CanRead later
                        // resolves it through its suite.
                        var blockRow = Rows(project, "SELECT [TestUnitID] FROM [ReusableTestStepBlocks] WHERE [ID]=@ID", ("@ID", section.BlockID)).SingleOrDefault() ?? throw Error("Conflict"); context.RequireSource("TestSuits", Number(blockRow, "TestUnitID")); context.Sources.Add(new LibraryBaselineSource("ReusableTestStepBlocks", 0) { ReferenceID = section.BlockID });
                    }
                    // Scans all six variant HTML fields plus each section's steps and expected
                    // HTML. Images are resolved in the test case's inline image folder.
                    foreach (string html in new[] { v.PrerequisitesHtml, v.StepsHtml, v.ExpectedHtml, v.EffectivePrerequisitesHtml, v.EffectiveStepsHtml, v.EffectiveExpectedHtml }.Concat(v.Sections.SelectMany(section => new[] { section.StepsHtml, section.ExpectedHtml }))) context.CaptureImages(testCase, html, "inline", assets);
                }
                if (testCase.IsQuick) content.Quick = CaptureQuick(context, testCase, row, assets);
            }
            var json = JsonConvert.SerializeObject(content);
            if (Encoding.UTF8.GetByteCount(json) > MaximumPayloadBytes) throw Error("PayloadTooLarge");
            // ContentHash starts empty and is replaced by the hash of the item serialized with
            // that empty hash. Assets are deduplicated by ID and ordered ordinally so identical
            // content hashes identically.
            var result = new LibraryBaselineItem(item.TableName, item.ID, Text(row, "Title"), parent.Item1, parent.Item2, Number(row, "OrderPosition"), display, json, "", assets.DistinctBy(a => a.ID).OrderBy(a => a.ID, StringComparer.Ordinal).ToArray());
            return result with { ContentHash = Hash(JsonConvert.SerializeObject(result)) };
        }
        /// <summary>
        /// First captures images from the item's own description. It then walks up the hierarchy to
        /// the nearest non-empty description, or stays on the item when inheritance is off, and
        /// records it as EffectiveDescriptionHtml with its DescriptionSource. For example, an empty
        /// chapter under a document with HTML yields the document's HTML and a ReqDocuments source.
        /// If no ancestor has text, both fields stay unset. A revisited object throws Conflict.
        /// </summary>
        private static void CaptureDescriptions(CaptureContext context, DBObjectBase item, LibraryBaselineItemContent content, List<LibraryBaselineAsset> assets)
        {
            if (item is not IDescriptionAware descriptionAware) return;
            context.CaptureImages(item, descriptionAware.GetDescription(default(ImageExpandMode)) ?? "", "inline", assets);
            var visited = new HashSet<LibraryBaselineSource>();
            while (true)
            {
                if (!visited.Add(Source(item))) throw Error("Conflict");
                context.Require(item); string html = descriptionAware.GetDescription(default(ImageExpandMode)) ?? "";
                // With inheritance off, the item's own HTML is used even when empty, so the walk
                // never leaves the item.
                if (!SybeNixHtmlHelper.IsHtmlEmpty(html) || !context.Project.Settings.AllowDescriptionInheritance)
                { content.EffectiveDescriptionHtml = html; content.DescriptionSource = Source(item); context.CaptureImages(item, html, "inline", assets); return; }
                if (item is not IHierarchy { ParentHierarchyItem: DBObjectBase parent } || parent is not IDescriptionAware parentDescription) return;
                item = parent; descriptionAware = parentDescription;
            }
        }
        /// <summary>
        /// Walks up from the item to the first object with attachments, records it as
        /// AttachmentSource and captures each attachment. The item's own attachments are checked
        /// before the inheritance setting, so they are captured even when inheritance is off. Every
        /// object visited must be readable, and a repeat throws Conflict.
        /// </summary>
        private static void CaptureAttachments(CaptureContext context, DBObjectBase original, LibraryBaselineItemContent content, List<LibraryBaselineAsset> assets)
        {
            var item = original; var visited = new HashSet<LibraryBaselineSource>();
            while (true)
            {
                if (!visited.Add(Source(item))) throw Error("Conflict");
                context.Require(item); var collection = (item as IAttachmentAware)?.Attachments;
                if (collection != null && collection.Count > 0)
                { content.AttachmentSource = Source(item); foreach (var attachment in collection) context.CaptureAttachment(item, attachment, assets); return; }
                if (!context.Project.Settings.AllowAttachmentInheritance || item is not IHierarchy { ParentHierarchyItem: DBObjectBase parent }) return;
                item = parent;
            }
        }
        /// <summary>
        /// Direct and effective attributes are combined and deduplicated by attribute ID. Images
        /// are taken only when the defining object lists a field with the same ID and name whose
        /// type is SimpleHtmlWysiwygEditor.
        /// </summary>
        private static void CaptureAttributeImages(CaptureContext context, IAttributeAware owner, List<LibraryBaselineAsset> assets)
        {
            foreach (var attribute in owner.CumulatedEffectiveAttributes.Concat(owner.Attributes).DistinctBy(a => a.ID))
                if (TestCaseVersionService.ReadAttributes(context.Project, attribute.ObjectType, attribute.ObjectID).Any(a => a.ID == attribute.AttributeStyleFieldID && a.Name == attribute.Name && a.Type == "SimpleHtmlWysiwygEditor"))
                    context.CaptureAttributeImages(attribute.ID, attribute.Value ?? "", assets);
        }
        /// <summary>
        /// Reads the direct or effective values and links each one to the first source attribute
        /// whose style field, name and value all match, or 0 when none matches. It then attaches
        /// the portable definition JSON for the value's field.
        /// </summary>
        private static TestCaseVersionAttribute[] BaselineAttributes(IAttributeAware owner, bool effective)
        {
            TestCaseVersionAttribute[] values = effective ? TestCaseVersionService.ReadEffectiveAttributes(owner) : TestCaseVersionService.ReadAttributes(owner.Project, owner.Type, owner.ID);
            Attribute[] sources = (effective ? owner.CumulatedEffectiveAttributes : owner.Attributes).ToArray();
            var definitions = PortableAttributeDefinitions(owner.Project, values.Select(value => value.ID));
            foreach (var value in values)
            {
                value.SourceAttributeID = sources.FirstOrDefault(a => a.AttributeStyleFieldID == value.ID && a.Name == value.Name && a.Value == value.Value)?.ID ?? 0;
                if (definitions.TryGetValue(value.ID, out string definition)) value.Definition = definition;
            }
            return values;
        }
        /// <summary>
        /// Captures the live state of the baseline's scope with allowMissing, so a deleted root
        /// gives fewer items rather than ScopeMissing. Files are verified, the result is compared,
        /// and any scope root that no longer loads is listed. Captured bytes are never stored, and
        /// the transaction is not committed.
        /// </summary>
        public static LibraryBaselineComparison CompareCurrent(Project project, User user, Guid id)
        {
            using var tx = new ReleaseReviewTransaction(project); LockSources(tx); RequireActive(project, user, tx);
            var baseline = Read(project, id); RequireRead(project, user, tx, baseline);
            var context = new CaptureContext(project, user, tx);
            var current = CaptureItems(context, baseline.Summary.Scope, true);
            context.VerifyFiles();
            var scope = baseline.Summary.Scope;
            // A root ID of 0 means the whole requirement or test library; it is dropped by the
            // ObjectID > 0 filter.
            var refs = new[] { new LibraryBaselineSource(scope.RequirementType, scope.RequirementID), new LibraryBaselineSource("TestSuits", scope.TestUnitID) };
            return Compare(baseline, current) with { MissingScopeRoots = refs.Where(r => r.ObjectID > 0 && Load(project, r.ObjectType, r.ObjectID) == null).ToArray() };
        }
        /// <summary>
        /// Keys items as "Type:ID" and walks the union of keys in ordinal order. Fields differ when
        /// presence or value differs. Items present on both sides with no differing fields count as
        /// unchanged; the rest are added, removed or changed. For example, "TestCases:5" present
        /// only in the baseline becomes removed, with every leaf having BeforeExists true and
        /// AfterExists false.
        /// </summary>
        internal static LibraryBaselineComparison Compare(LibraryBaseline baseline, LibraryBaselineItem[] current)
        {
            static string Key(LibraryBaselineItem item) => item.ObjectType + ":" + item.ObjectID.ToString(CultureInfo.InvariantCulture);
            var left = baseline.Items.ToDictionary(Key, StringComparer.Ordinal); var right = current.ToDictionary(Key, StringComparer.Ordinal);
            var items = new List<LibraryBaselineItemDifference>(); int unchanged = 0;
            foreach (string key in left.Keys.Union(right.Keys).Order(StringComparer.Ordinal))
            {
                left.TryGetValue(key, out var before); right.TryGetValue(key, out var after);
                var leftFields = before == null ? new Dictionary<string, string>() : Leaves(before); var rightFields = after == null ? new Dictionary<string, string>() : Leaves(after);
                var fields = leftFields.Keys.Union(rightFields.Keys).Order(StringComparer.Ordinal).Select(field => { bool had = leftFields.TryGetValue(field, out string oldValue); bool has = rightFields.TryGetValue(field, out string newValue); return new LibraryBaselineFieldDifference(field, oldValue ?? "", newValue ?? "", had, has); }).Where(f => f.BeforeExists != f.AfterExists || f.Before != f.After).ToArray();
                if (before != null && after != null && fields.Length == 0) unchanged++;
                else { var item = after ?? before; items.Add(new LibraryBaselineItemDifference(before == null ? "added" : after == null ? "removed" : "changed", item.ObjectType, item.ObjectID, item.Title, fields)); }
            }
            return new LibraryBaselineComparison(baseline.Summary.ID, DateTime.UtcNow, items.Count(i => i.ChangeKind == "added"), items.Count(i => i.ChangeKind == "removed"), items.Count(i => i.ChangeKind == "changed"), unchanged, items.ToArray());
        }
        /// <summary>
        /// Flattens an item into path-to-string leaves. ContentHash is removed and ContentJson is
        /// parsed under "Content", so differences appear per field. Object properties are visited
        /// in ordinal order, and DefinitionJson strings are parsed and visited under ".Definition".
        /// </summary>
        private static Dictionary<string, string> Leaves(LibraryBaselineItem item)
        {
            var token = JObject.FromObject(item); token.Remove("ContentHash"); token["Content"] = JToken.Parse(item.ContentJson); token.Remove("ContentJson");
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            void Visit(JToken value, string path, int depth)
            {
                // Nesting deeper than 128 or more than 1,000,000 leaves aborts with
                // PayloadTooLarge.
                if (depth > 128 || result.Count > 1000000) throw Error("PayloadTooLarge");
                switch (value)
                {
                    case JObject obj:
                        foreach (var p in obj.Properties().OrderBy(p => p.Name, StringComparer.Ordinal))
                            if (!path.StartsWith("Assets[", StringComparison.Ordinal) || p.Name != "ID") { if (p.Name == "DefinitionJson" && p.Value.Type == JTokenType.String) Visit(JToken.Parse(p.Value.Value<string>()), path + ".Definition", depth + 1); else Visit(p.Value, path.Length == 0 ? p.Name : path + "." + p.Name, depth + 1); }
                        // Empty objects and arrays become "{}" and "[]" leaves, so their
                        // appearance or disappearance still shows up as a difference.
                        if (!obj.HasValues) result[path] = "{}";
                        break;
                    case JArray arr:
                        if (arr.Count == 0) result[path] = "[]";
                        for (int i = 0; i < arr.Count; i++)
                        {
                            // Array elements are keyed by identity rather than position, so one
                            // inserted element shows as one addition instead of shifting every
                            // later index. The key is ID or BlockID, except in Sections arrays,
                            // which keep the index.
                            var d = arr[i]; string nested = d is JObject nestedObject ? (nestedObject["ID"] ?? nestedObject["BlockID"])?.ToString() : null; if (path.EndsWith("Sections", StringComparison.Ordinal)) nested = null;
                            // Objects with a Context property are keyed by Context, Kind and
                            // OriginalReference joined with "|".
                            if (d is JObject dependency && dependency["Context"] != null) nested = dependency["Context"] + "|" + dependency["Kind"] + "|" + dependency["OriginalReference"];
                            // If nested is still null, C# concatenation yields "|Name". For
                            // example, {ID:4, Name:"Prio", Value:"x"} becomes "id=4%7CPrio" after
                            // escaping.
                            if (d is JObject property && property["Name"] != null && property["Value"] != null) nested += "|" + property["Name"];
                            if (d is JValue && path.EndsWith("Tags", StringComparison.Ordinal)) nested = d.ToString();
                            // Keys are URL-escaped so separators inside them cannot be confused
                            // with path syntax. For example, the tag "a b" becomes
                            // "Content.Tags[id=a%20b]".
                            string suffix = nested == null ? i.ToString(CultureInfo.InvariantCulture) : "id=" + Uri.EscapeDataString(nested);
                            Visit(d, path + "[" + suffix + "]", depth + 1);
                        }
                        // Strings are stored raw; everything else is compact JSON, for example 3
                        // becomes "3", true becomes "true" and a null token becomes "null".
                        break; default: result[path] = value.Type == JTokenType.String ? value.Value<string>() ?? "" : value.ToString(Formatting.None); break;
                }
            }
            Visit(token, "", 0); return result;
        }
        /// <summary>
        /// Runs the same active and manager checks as Create, but takes no table locks.
        /// </summary>
        public static bool CanCreate(Project project, User user) { using var tx = new ReleaseReviewTransaction(project); return IsActive(project, user, tx) && IsManager(project, user, tx); }

        /// <summary>Verifies without committing that the analysis scope can later be captured.</summary>
        public static LibraryBaselineCreateRequest ValidateCreate(Project project, User user, LibraryBaselineCreateRequest request)
        {
            // Runs full scope resolution and per-object permission checks with file capture off,
            // so no asset file is read. Nothing is written, and the transaction is never
            // committed.
            request = Normalize(request); using var tx = new ReleaseReviewTransaction(project); LockSources(tx); RequireCreator(project, user, tx);
            CaptureItems(new CaptureContext(project, user, tx, false), request.Scope, false); return request;
        }

        /// <summary>Creates an immutable point-in-time baseline.</summary>
        public static LibraryBaseline Create(Project project, User user, LibraryBaselineCreateRequest request)
        {
            // Create is idempotent by OperationID. The request hash combines the project ID, user
            // ID and normalized request. An existing row with the same hash returns its stored
            // baseline after a read check, and a different hash throws Conflict.
            request = Normalize(request); using var tx = new ReleaseReviewTransaction(project); LockSources(tx); RequireCreator(project, user, tx);
            var projectID = CurrentProjectID(project, tx);
            var requestHash = Hash(JsonConvert.SerializeObject(new { ProjectID = projectID, UserID = user.ID, Request = request }));
            var existing = Rows(project, "SELECT [RequestHash],[Payload],[PayloadHash] FROM [LibraryBaselines] WHERE [OperationID]=@ID", ("@ID", request.OperationID.ToString("D"))).SingleOrDefault();
            if (existing != null) { if (Text(existing, "RequestHash") != requestHash) throw Error("Conflict"); var decoded = DecodeRow(existing); RequireRead(project, user, tx, decoded); tx.Commit(); return decoded; }
            // Files are read during capture and read again by VerifyFiles, so a change in between
            // aborts with AssetChanged before anything is inserted.
            var capture = new CaptureContext(project, user, tx);
            var items = CaptureItems(capture, request.Scope, false);
            capture.VerifyFiles();
            // Requirement counts include every type starting with "Req": folders, documents and
            // chapters together. ContentHash is the hash of the items JSON, which Decode
            // recomputes.
            var summary = new LibraryBaselineSummary(Guid.NewGuid(), request.Name, request.Reason, user.ID, ReleaseAcceptanceStore.ReadActiveUserName(tx, user.ID), DateTime.UtcNow, request.Scope, items.Count(i => i.ObjectType.StartsWith("Req", StringComparison.Ordinal)), items.Count(i => i.ObjectType == "TestSuits"), items.Count(i => i.ObjectType == "TestCases"), Hash(JsonConvert.SerializeObject(items)));
            // Sources are sorted by type, then ID, so the payload bytes do not depend on HashSet
            // order.
            var baseline = new LibraryBaseline(summary, 1, items) { ProjectID = projectID, Sources = capture.Sources.OrderBy(s => s.ObjectType, StringComparer.Ordinal).ThenBy(s => s.ObjectID).ToArray() };
            string json = JsonConvert.SerializeObject(baseline);
            // This final check also covers the summary and sources, which the per-item checks do
            // not include.
            if (Encoding.UTF8.GetByteCount(json) > MaximumPayloadBytes) throw Error("PayloadTooLarge");
            // PayloadHash is taken over the exact stored JSON; DecodeRow compares it before
            // deserializing.
            tx.Execute("INSERT INTO [LibraryBaselines] ([ID],[OperationID],[RequestHash],[CapturedUtc],[PayloadHash],[Payload]) VALUES (@ID,@Operation,@Request,@Utc,@Hash,@Payload)", ("@ID", summary.ID.ToString("D")), ("@Operation", request.OperationID.ToString("D")), ("@Request", requestHash), ("@Utc", summary.CreatedUtc), ("@Hash", Hash(json)), ("@Payload", json));
            // Bytes already holds one entry per distinct asset ID, so each asset row is inserted
            // once.
            foreach (var asset in capture.Bytes) tx.Execute("INSERT INTO [LibraryBaselineAssets] ([BaselineID],[AssetID],[Content]) VALUES (@ID,@Asset,@Content)", ("@ID", summary.ID.ToString("D")), ("@Asset", asset.Key), ("@Content", asset.Value));
            tx.Commit(); return baseline;
        }
        public static LibraryBaselinePage List(Project project, User user, int skip = 0, int take = 25) => ListCore(project, user, skip, take, null, 0);

        public static LibraryBaselinePage ListForObject(Project project, User user, string objectType, int objectID, int skip, int take)
        {
            // Only test cases and requirement chapters can be filtered, and they need a positive
            // ID.
            if ((objectType != "TestCases" && objectType != "ReqChapters") || objectID <= 0) throw Error("Invalid");
            return ListCore(project, user, skip, take, objectType, objectID);
        }

        /// <summary>
        /// Pages from newest to oldest by fetching one row at a time with a (CapturedUtc, ID)
        /// keyset, decoding it and checking read access. It stops once it has more than skip+take
        /// readable summaries. For example, skip 25 with take 25 stops at 51 and returns items
        /// 26–50 with HasMore true.
        /// </summary>
        private static LibraryBaselinePage ListCore(Project project, User user, int skip, int take, string objectType, int objectID)
        {
            if (skip < 0 || take < 1 || take > 100 || skip > 100000) throw Error("Invalid");
            // The project UniqueID is read only when filtering by object, since only that path
            // compares it directly.
            using var tx = new ReleaseReviewTransaction(project); RequireActive(project, user, tx); Guid? currentProjectID = objectType == null ? null : CurrentProjectID(project, tx);
            // The filtered object itself must be readable, otherwise the call is Forbidden even if
            // some baselines contain it.
            if (objectType != null) { var item = Load(project, objectType, objectID); if (item == null || !HasRead(project, user, tx, item)) throw Error("Forbidden"); }
            var output = new List<LibraryBaselineSummary>(); DateTime? before = null; string beforeID = null;
            while (true)
            {
                // Each query returns the next row strictly older than the last one seen, with
                // equal timestamps ordered by ID.
                var row = Rows(project, "SELECT TOP 1 [ID],[CapturedUtc],[Payload],[PayloadHash] FROM [LibraryBaselines]" + (before == null ? "" : " WHERE [CapturedUtc]<@Before OR ([CapturedUtc]=@Before AND [ID]<@ID)") + " ORDER BY [CapturedUtc] DESC,[ID] DESC", ("@Before", before), ("@ID", beforeID)).SingleOrDefault(); if (row == null) break;
                // DecodeRow throws Corrupt for any row whose hash or content fails the checks,
                // which ends the whole listing.
                before = Convert.ToDateTime(row["CapturedUtc"]); beforeID = Text(row, "ID"); var baseline = DecodeRow(row);
                // A filtered listing keeps only baselines from the current project that contain
                // the object, before the read check runs.
                if (objectType != null && (baseline.ProjectID != currentProjectID.Value || !baseline.Items.Any(item => item.ObjectType == objectType && item.ObjectID == objectID))) continue;
                if (CanRead(project, user, tx, baseline)) output.Add(baseline.Summary);
                if (output.Count > skip + take) break;
            }
            return new LibraryBaselinePage(output.Skip(skip).Take(take).ToArray(), skip, take, output.Count > skip + take);
        }
        public static LibraryBaseline Get(Project project, User user, Guid id) { using var tx = new ReleaseReviewTransaction(project); RequireActive(project, user, tx); var baseline = Read(project, id); RequireRead(project, user, tx, baseline); return baseline; }
        /// <summary>
        /// Only assets listed in the payload with Availability "captured" can be fetched. The
        /// stored bytes must match the payload's length and hash, otherwise the result is Corrupt.
        /// A missing asset row gives AssetMissing.
        /// </summary>
        public static LibraryBaselineAssetContent GetAsset(Project project, User user, Guid id, string assetId)
        {
            using var tx = new ReleaseReviewTransaction(project); RequireActive(project, user, tx); var baseline = Read(project, id); RequireRead(project, user, tx, baseline);
            var asset = baseline.Items.SelectMany(i => i.Assets).FirstOrDefault(a => a.ID == assetId) ?? throw Error("NotFound"); if (asset.Availability != "captured") throw Error("AssetUnavailable");
            var content = (byte[])(Rows(project, "SELECT [Content] FROM [LibraryBaselineAssets] WHERE [BaselineID]=@ID AND [AssetID]=@Asset", ("@ID", id.ToString("D")), ("@Asset", assetId)).SingleOrDefault() ?? throw Error("AssetMissing"))["Content"];
            if (content.Length != asset.Length || TestCaseVersionService.Hash(content) != asset.ContentHash) throw Error("Corrupt");
            return new LibraryBaselineAssetContent(asset, content);
        }
        private static LibraryBaseline Read(Project project, Guid id)
        {
            // An empty GUID is rejected as Invalid; an unknown ID gives NotFound.
            if (id == Guid.Empty) throw Error("Invalid");
            var row = Rows(project, "SELECT [Payload],[PayloadHash] FROM [LibraryBaselines] WHERE [ID]=@ID", ("@ID", id.ToString("D"))).SingleOrDefault() ?? throw Error("NotFound");
            return DecodeRow(row);
        }
        private static LibraryBaseline DecodeRow(DataRow row) { var payload = Text(row, "Payload"); if (Hash(payload) != Text(row, "PayloadHash")) throw Error("Corrupt"); return Decode(payload); }
        /// <summary>
        /// Size is checked before parsing, and the serializer depth is limited to 128.
        /// JsonException becomes Corrupt with the exception as inner. The decoded value must have
        /// format 1, all parts present, a non-empty ProjectID, an item count within MaximumItems,
        /// and an items hash equal to the summary's.
        /// </summary>
        private static LibraryBaseline Decode(string json)
        {
            if (Encoding.UTF8.GetByteCount(json) > MaximumPayloadBytes) throw Error("Corrupt");
            // Error("Corrupt") thrown inside the try is a LibraryBaselineException, not a
            // JsonException, so it passes through the catch unchanged.
            try { var value = JsonConvert.DeserializeObject<LibraryBaseline>(json, new JsonSerializerSettings { MaxDepth = 128 }) ?? throw Error("Corrupt"); if (value.FormatVersion != 1 || value.Summary == null || value.Items == null || value.Sources == null || value.ProjectID == Guid.Empty || value.Items.Length > MaximumItems || Hash(JsonConvert.SerializeObject(value.Items)) != value.Summary.ContentHash) throw Error("Corrupt"); return value; } catch (JsonException exception) { throw new LibraryBaselineException("Corrupt", exception); }
        }
        private static LibraryBaselineCreateRequest Normalize(LibraryBaselineCreateRequest request)
        {
            // Name must be non-blank and at most 200 characters, measured before trimming. Scope
            // IDs cannot be negative. A positive RequirementID requires one of the three
            // requirement types. With RequirementID 0 any type other than "" passes and
            // ResolveScope ignores it. Returns a trimmed copy.
            if (request == null || request.Scope == null || request.Name == null || request.Reason == null || request.OperationID == Guid.Empty || string.IsNullOrWhiteSpace(request.Name) || request.Name.Length > 200 || string.IsNullOrWhiteSpace(request.Reason) || request.Reason.Length > MaximumItems || request.Scope.RequirementID < 0 || request.Scope.TestUnitID < 0 || (request.Scope.RequirementType == "" && request.Scope.RequirementID != 0) || (request.Scope.RequirementID > 0 && request.Scope.RequirementType is not ("ReqFolders" or "ReqDocuments" or "ReqChapters"))) throw Error("Invalid"); return request with { Name = request.Name.Trim(), Reason = request.Reason.Trim() };
        }
        private static DataRow[] Rows(Project project, string sql, params (string Name, object Value)[] parameters) => TestCaseVersionService.Rows(project, sql, parameters);
        /// <summary>
        /// Missing columns give "" or 0, so helpers such as Parent accept rows from narrow SELECTs.
        /// </summary>
        private static string Text(DataRow row, string name) => row.Table.Columns.Contains(name) ? TestCaseVersionService.Str(row, name) : "";
        private static int Number(DataRow row, string name) => row.Table.Columns.Contains(name) ? TestCaseVersionService.Int(row, name) : 0;
        private static string Hash(string value) => ReleaseAcceptanceStore.Hash(value);
        private static LibraryBaselineException Error(string code) => new LibraryBaselineException(code, null);
        /// <summary>
        /// Captures the quick style with its description images and its fields with selected
        /// project-wide settings. It then captures every quick row of the test case's variants,
        /// ordered by variant, position and ID, each with its attributes and cells. Every row and
        /// cell must load and be readable, and cells contribute inline images and attachments. A
        /// missing style gives empty style text.
        /// </summary>
        private static LibraryBaselineQuickContent CaptureQuick(CaptureContext context, TestCase item, DataRow row, List<LibraryBaselineAsset> assets)
        {
            var project = context.Project; int styleID = Number(row, "QuickStyleID"); var style = Rows(project, "SELECT * FROM [QuickStyles] WHERE [ID]=@ID", ("@ID", styleID)).SingleOrDefault();
            var result = new LibraryBaselineQuickContent { StyleID = styleID, StyleName = style == null ? "" : Text(style, "Name"), DescriptionHtml = style == null ? "" : Text(style, "Description"), DescriptionRaw = style == null ? "" : Text(style, "DescriptionRaw") };
            if (style != null) { context.RequireSource("QuickStyles", styleID); context.CaptureImages(Load(project, "QuickStyles", styleID), result.DescriptionHtml, "inline", assets); }
            // Each field keeps only the listed settings, restricted to project-wide rows and
            // sorted by name, serialized as one JSON string per field.
            result.Fields = Rows(project, "SELECT * FROM [QuickStyleFields] WHERE [QuickStyleID]=@ID ORDER BY [OrderPosition],[ID]", ("@ID", styleID)).Select(r => new LibraryBaselineQuickField(Number(r, "ID"), Text(r, "Name"), Number(r, "OrderPosition"), Number(r, "IsForInput") != 0, Text(r, "FieldType"), Text(r, "FieldMainType"), JsonConvert.SerializeObject(new { Settings = Rows(project, "SELECT [Name],[Value] FROM [Settings] WHERE [Scope]='QuickStyleField' AND [ScopeElementID]=@ID AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='') ORDER BY [Name]", ("@ID", Number(r, "ID"))).Where(s => new[] { "DropDownItems", "TextEnterable", "Minimum", "Maximum", "DecimalPlaces", "Unit", "DefaultValue", "Required", "MaxLength" }.Contains(Text(s, "Name"), StringComparer.Ordinal)).Select(s => new { Name = Text(s, "Name"), Value = Text(s, "Value") }).ToArray() }))).ToArray();
            foreach (var field in result.Fields) context.RequireSource("QuickStyleFields", field.ID);
            var rows = Rows(project, "SELECT r.* FROM [TestCaseQuickRows] r INNER JOIN [TestCaseVariants] v ON v.[ID]=r.[TestCaseVariantID] WHERE v.[TestCaseID]=@ID ORDER BY r.[TestCaseVariantID],r.[OrderPosition],r.[ID]", ("@ID", item.ID));
            result.Rows = rows.Select(r => { var qr = (TestCaseQuickRow)(Load(project, "TestCaseQuickRows", Number(r, "ID")) ?? throw Error("Conflict")); context.Require(qr); context.RequireAttributes(qr); CaptureAttributeImages(context, qr, assets); var cells = Rows(project, "SELECT * FROM [TestCaseQuickCells] WHERE [TestCaseQuickRowID]=@ID ORDER BY [OrderPosition],[ID]", ("@ID", qr.ID)).Select(c => { var qc = (TestCaseQuickCell)(Load(project, "TestCaseQuickCells", Number(c, "ID")) ?? throw Error("Conflict")); context.Require(qc); context.CaptureImages(qc, Text(c, "Value"), "inline", assets); foreach (var a in ((IAttachmentAware)qc).Attachments ?? new AttachmentCollection()) context.CaptureAttachment(qc, a, assets); return new LibraryBaselineQuickCell(qc.ID, Number(c, "QuickStyleFieldID"), Number(c, "OrderPosition"), Text(c, "Value"), Text(c, "ValueRaw")); }).ToArray(); return new LibraryBaselineQuickRow(qr.ID, Number(r, "TestCaseVariantID"), Number(r, "OrderPosition"), BaselineAttributes(qr, false), BaselineAttributes(qr, true), cells); }).ToArray();
            return result;
        }
        /// <summary>
        /// Lists scope candidates the user can read: requirement folders, documents and chapters in
        /// one list and test suites in the other, each ordered by title then ID. It stops with
        /// PayloadTooLarge once more than MaximumItems are collected.
        /// </summary>
        public static LibraryBaselineOptions GetOptions(Project project, User user)
        {
            using var tx = new ReleaseReviewTransaction(project); RequireActive(project, user, tx);
            var requirements = new List<LibraryBaselineScopeOption>(); var tests = new List<LibraryBaselineScopeOption>();
            foreach (string type in new[] { "ReqFolders", "ReqDocuments", "ReqChapters", "TestSuits" })
                foreach (var row in Rows(project, "SELECT [ID],[Title] FROM [" + type + "] ORDER BY [Title],[ID]")) { int id = Number(row, "ID"); var item = Load(project, type, id); if (HasRead(project, user, tx, item)) { (type == "TestSuits" ? tests : requirements).Add(new LibraryBaselineScopeOption(type, id, Text(row, "Title"))); if (requirements.Count + tests.Count > MaximumItems) throw Error("PayloadTooLarge"); } }
            return new LibraryBaselineOptions(requirements.ToArray(), tests.ToArray());
        }
        /// <summary>
        /// Reads ID and parent columns for the five library tables and builds parent and child
        /// maps. Each side then selects either every row of its family, when the root ID is 0, or
        /// the breadth-first subtree under the chosen root. Every selected node's parent chain is
        /// validated, and the objects are loaded in type and ID order.
        /// </summary>
        private static DBObjectBase[] ResolveScope(CaptureContext context, LibraryBaselineScope scope, bool allowMissing)
        {
            var project = context.Project; var types = new[] { "ReqFolders", "ReqDocuments", "ReqChapters", "TestSuits", "TestCases" };
            var columns = new Dictionary<string, string> { ["ReqFolders"] = "[ID],[ParentFolderID]", ["ReqDocuments"] = "[ID],[FolderID]", ["ReqChapters"] = "[ID],[ParentChapterID],[DocumentID]", ["TestSuits"] = "[ID],[ParentID]", ["TestCases"] = "[ID],[TestSuitID]" };
            // More than 100,000 rows across the five tables aborts before any tree work.
            var rows = types.ToDictionary(t => t, t => Rows(project, "SELECT " + columns[t] + " FROM [" + t + "] ORDER BY [ID]")); if (rows.Values.Sum(r => r.Length) > 100000) throw Error("PayloadTooLarge");
            // Roots map to a parent with ID 0, for example ("ReqFolders", 0), which ends the chain
            // walk below.
            var selected = new HashSet<(string Type, int ID)>(); var parentLookup = types.SelectMany(t => rows[t].Select(r => (((t, Number(r, "ID"))), Parent(t, r)))).ToDictionary(p => p.Item1, p => p.Item2);
            var childLookup = types.SelectMany(t => rows[t].Select(r => (Parent(t, r), (t, Number(r, "ID"))))).ToLookup(p => p.Item1, p => p.Item2);
            // selected.Add returning false stops revisiting, so cyclic child links still
            // terminate. The cap is checked as nodes are added.
            void AddTree((string, int) root) { var queue = new Queue<(string, int)>(); queue.Enqueue(root); while (queue.TryDequeue(out var current)) { if (selected.Add(current)) { if (selected.Count > MaximumItems) throw Error("PayloadTooLarge"); foreach (var child in childLookup[current]) queue.Enqueue(child); } } }
            // A missing root throws ScopeMissing for Create and ValidateCreate, and is silently
            // skipped when comparing.
            void Resolve(string type, int id) { if (!rows[type].Any(r => Number(r, "ID") == id)) { if (!allowMissing) throw Error("ScopeMissing"); return; } AddTree((type, id)); }
            if (scope.RequirementID == 0) foreach (string t in types.Where(t => t.StartsWith("Req", StringComparison.Ordinal))) foreach (var r in rows[t]) selected.Add((t, Number(r, "ID"))); else Resolve(scope.RequirementType, scope.RequirementID);
            if (scope.TestUnitID == 0) foreach (string t in new[] { "TestSuits", "TestCases" }) foreach (var r in rows[t]) selected.Add((t, Number(r, "ID"))); else Resolve("TestSuits", scope.TestUnitID);
            if (selected.Count > MaximumItems) throw Error("PayloadTooLarge");
            // Each chain must reach ID 0 within 128 steps with no repeats and no missing parent,
            // or Conflict is thrown. For example, chapter 9 goes to chapter 4, then
            // ("ReqDocuments", 2), then ("ReqFolders", 1), then ("ReqFolders", 0), where the walk
            // stops.
            foreach (var start in selected) { var seen = new HashSet<(string, int)>(); (string, int) current = start; while (current.Item2 > 0) { if (!seen.Add(current) || seen.Count > 128 || !parentLookup.TryGetValue(current, out current)) throw Error("Conflict"); } }
            // An object that fails to load after resolution means rows changed underneath, so the
            // result is Conflict.
            return selected.OrderBy(k => k.Type, StringComparer.Ordinal).ThenBy(k => k.ID).Select(k => Load(project, k.Type, k.ID) ?? throw Error("Conflict")).ToArray();
        }
        /// <summary>
        /// Chapters with a positive ParentChapterID hang under that chapter, otherwise under their
        /// document. Unknown types map to ("", 0).
        /// </summary>
        private static (string Type, int ID) Parent(string type, DataRow row) => type switch { "ReqFolders" => ("ReqFolders", Number(row, "ParentFolderID")), "ReqDocuments" => ("ReqFolders", Number(row, "FolderID")), "ReqChapters" => Number(row, "ParentChapterID") > 0 ? ("ReqChapters", Number(row, "ParentChapterID")) : ("ReqDocuments", Number(row, "DocumentID")), "TestSuits" => ("TestSuits", Number(row, "ParentID")), "TestCases" => ("TestSuits", Number(row, "TestSuitID")), _ => ("", 0) };

        /// <summary>
        /// Collects distinct variant value IDs across all variants, loads and checks each one, and
        /// groups them by parent variant in variant-ID order with values ordered by ID. Variant
        /// description images are captured as "definition-inline". An unparsable UniqueID becomes
        /// Guid.Empty.
        /// </summary>
        private static LibraryBaselineVariantDefinition[] CaptureVariantDefinitions(CaptureContext context, TestCaseVersionSnapshot snapshot, List<LibraryBaselineAsset> assets)
        {
            return snapshot.Variants
                .SelectMany(v => v.ValueIDs)
                .Distinct()
                .Select(id =>
                {
                    var row = Rows(context.Project, "SELECT * FROM [TestVariantValues] WHERE [ID]=@ID", ("@ID", id)).SingleOrDefault() ?? throw Error("Conflict");
                    context.RequireSource("TestVariantValues", id);
                    return new { ID = id, ParentID = Number(row, "TestVariantID"), Value = new LibraryBaselineVariantValueDefinition(id, Guid.TryParse(Text(row, "UniqueID"), out var uid) ? uid : Guid.Empty, Text(row, "Name"), Number(row, "OrderPosition")) };
                })
                .ToArray()
                .GroupBy(v => v.ParentID)
                .OrderBy(g => g.Key)
                .Select(group =>
                {
                    var row = Rows(context.Project, "SELECT * FROM [TestVariants] WHERE [ID]=@ID", ("@ID", group.Key)).SingleOrDefault() ?? throw Error("Conflict");
                    context.RequireSource("TestVariants", group.Key);
                    context.CaptureImages(Load(context.Project, "TestVariants", group.Key), Text(row, "Description"), "definition-inline", assets);
                    return new LibraryBaselineVariantDefinition(group.Key, Guid.TryParse(Text(row, "UniqueID"), out var id) ? id : Guid.Empty, Text(row, "Name"), Text(row, "DescriptionRaw"), Text(row, "Description"), Number(row, "OrderPosition"), group.Select(v => v.Value).OrderBy(v => v.ID).ToArray());
                })
                .ToArray();
        }
        /// <summary>
        /// Holds the state of a single capture: Sources lists every permission-checked object,
        /// Bytes maps asset ID to content, and files maps each read path to the hash and length
        /// first observed. user and tx are kept only for permission checks.
        /// </summary>
        private sealed class CaptureContext
        {
            /// <summary>
            /// Paths are compared case-insensitively; every later read of the same path must match
            /// the first observation.
            /// </summary>
            private readonly Dictionary<string, (string Hash, long Length)> files;
            private long totalBytes;
            private readonly User user;
            private readonly ReleaseReviewTransaction tx;
            /// <summary>
            /// Each image name found in the HTML, deduplicated case-insensitively, is validated by
            /// SafeName and looked up in the owner's inline image folder. The asset context is
            /// "Table:ID".
            /// </summary>
            internal void CaptureImages(DBObjectBase owner, string html, string kind, List<LibraryBaselineAsset> assets)
            {
                foreach (string reference in ZetaHtmlEditControl.Code.Html.HtmlConversionHelper.GetContainedImageFileNames(html).Distinct(StringComparer.OrdinalIgnoreCase))
                { string name = SafeName(reference); AddAsset(owner.TableName + ":" + owner.ID, kind, reference, name, name, "", 0, Path.Combine(owner.HtmlEditorInlineImagesFolderPath.FullName, name), null, assets); }
            }
            /// <summary>
            /// Attribute images are read from the shared "Attribute" subfolder of the project's
            /// base inline image folder, under the context "Attributes:ID".
            /// </summary>
            internal void CaptureAttributeImages(int attributeID, string html, List<LibraryBaselineAsset> assets)
            {
                foreach (string reference in ZetaHtmlEditControl.Code.Html.HtmlConversionHelper.GetContainedImageFileNames(html).Distinct(StringComparer.OrdinalIgnoreCase))
                { string name = SafeName(reference); AddAsset("Attributes:" + attributeID, "attribute-inline", reference, name, name, "", 0, Path.Combine(Project.HtmlEditorInlineImagesBaseFolderPath.FullName, "Attribute", name), null, assets); }
            }
            /// <summary>
            /// Dynamically linked attachments become "external" entries holding only the linked
            /// path, with no bytes. For other attachments the file name is validated by SafeName
            /// (result discarded, only the throw matters), then AddAsset reads the file path and
            /// falls back to the stored Content.
            /// </summary>
            internal void CaptureAttachment(DBObjectBase owner, Attachment attachment, List<LibraryBaselineAsset> assets)
            { string ctx = owner.TableName + ":" + owner.ID, reference = attachment.ID.ToString(CultureInfo.InvariantCulture), name = attachment.FileName ?? ""; if (attachment.IsDynamicallyLinked) { assets.Add(new LibraryBaselineAsset(AssetID(ctx,"external",reference), "external", ctx, reference, name, attachment.UserReadableName ?? "", attachment.Remarks ?? "", (int)attachment.Type, "", 0, "external") { ExternalLocation = attachment.LinkedToFilePath ?? "" }); return; } if (!string.IsNullOrEmpty(name)) SafeName(name); AddAsset(ctx, "attachment", reference, name, attachment.UserReadableName ?? "", attachment.Remarks ?? "", (int)attachment.Type, attachment.FilePath?.FullName, attachment.Content, assets); }
            /// <summary>
            /// The asset ID is a hash of context, kind and reference. When file capture is on, the
            /// file is read and its hash and length are recorded, and a different second read
            /// throws AssetChanged. Without file bytes the stored bytes are used. The entry is
            /// "captured" with a hash and length, or "missing" with neither.
            /// </summary>
            private void AddAsset(string context, string kind, string reference, string name, string display, string remarks, int attachmentType, string path, byte[] stored, List<LibraryBaselineAsset> assets)
            {
                string id = AssetID(context, kind, reference); byte[] bytes = null;
                // A missing file is recorded as (null, 0), so if it appears before VerifyFiles the
                // verification fails.
                if (CaptureFiles && path != null) { bytes = ReadFile(path); var observed = bytes == null ? (Hash: (string)null, Length: 0L) : (Hash: TestCaseVersionService.Hash(bytes), Length: bytes.LongLength); if (files.TryGetValue(path, out var previous) && (previous.Hash != observed.Hash || previous.Length != observed.Length)) throw LibraryBaselineService.Error("AssetChanged"); files[path] = observed; }
                if (CaptureFiles && bytes == null) bytes = stored; if (bytes != null && bytes.LongLength > LibraryBaselineService.MaximumAssetBytes) throw Error("AssetTooLarge"); string hash = bytes == null ? "" : TestCaseVersionService.Hash(bytes);
                // Bytes for an ID already seen must hash the same. totalBytes grows only the first
                // time an ID's bytes are kept.
                if (bytes != null) { if (Bytes.TryGetValue(id, out var existing)) { if (TestCaseVersionService.Hash(existing) != hash) throw Error("AssetChanged"); } else { totalBytes += bytes.LongLength; if (totalBytes > MaximumTotalBytes) throw Error("AssetTooLarge"); Bytes[id] = bytes; } }
                assets.Add(new LibraryBaselineAsset(id, kind, context, reference, name, display, remarks, attachmentType, hash, bytes?.LongLength ?? 0, bytes == null ? "missing" : "captured"));
                if (assets.Count > 100000) throw Error("PayloadTooLarge");
            }
            /// <summary>
            /// Re-reads every recorded path after capture. Any change, including a file appearing
            /// or disappearing, throws AssetChanged, because files are not covered by the database
            /// locks.
            /// </summary>
            internal void VerifyFiles() { foreach (var file in files) { var bytes=ReadFile(file.Key); var observed=bytes==null?(Hash:(string)null,Length:0L):(Hash:TestCaseVersionService.Hash(bytes),Length:bytes.LongLength); if(observed.Hash!=file.Value.Hash||observed.Length!=file.Value.Length) throw Error("AssetChanged"); } }
            /// <summary>
            /// Returns null for an absent file, throws Invalid for reparse points, and throws
            /// AssetTooLarge above the cap. Not-found errors are logged and return null; any other
            /// IOException becomes AssetChanged. The specific catches must stay before IOException
            /// because both exceptions derive from it.
            /// </summary>
            private static byte[] ReadFile(string path){ try{ if(!File.Exists(path))return null;
                if((File.GetAttributes(path)& FileAttributes.ReparsePoint)!=0) throw Error("Invalid");
                using var stream=new FileStream(path,FileMode.Open,FileAccess.Read,FileShare.Read); if(stream.Length>MaximumAssetBytes)throw Error("AssetTooLarge"); using var memory=new MemoryStream(); stream.CopyTo(memory); return memory.ToArray(); }catch(FileNotFoundException exception){Ralvenor.VoyagerLibrary.Core.Logging.LoggerExtensions.Warn(Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current, exception,"Reference baseline source file is missing.");return null;}catch(DirectoryNotFoundException exception){Ralvenor.VoyagerLibrary.Core.Logging.LoggerExtensions.Warn(Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current, exception,"Reference baseline source directory is missing.");return null;}catch(IOException exception){throw new LibraryBaselineException("AssetChanged",exception);} }
            /// <summary>
            /// URL-decodes the reference, then requires a bare file name. For example,
            /// "img%20one.png" gives "img one.png", while "a%2Fb.png" decodes to "a/b.png", whose
            /// file name differs, so Invalid is thrown. Empty names, "." and ".." are also
            /// rejected.
            /// </summary>
            private static string SafeName(string reference) { string value = Uri.UnescapeDataString(reference); bool unsafeName = Path.GetFileName(value) != value || value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || value is "" or "." or ".."; if (unsafeName) throw Error("Invalid"); return value; }
            /// <summary>
            /// The parts are joined with newlines before hashing, so the same reference under two
            /// owners or kinds gets different IDs.
            /// </summary>
            private static string AssetID(string context, string kind, string reference) => TestCaseVersionService.Hash(Encoding.UTF8.GetBytes(context + "\n" + kind + "\n" + reference));
            /// <summary>
            /// captureFiles defaults to true; ValidateCreate passes false so only metadata is
            /// checked.
            /// </summary>
            public CaptureContext(Project project, User user, ReleaseReviewTransaction tx, bool captureFiles = true) { Project = project; this.user = user; this.tx = tx; CaptureFiles = captureFiles; files = new Dictionary<string, (string,long)>(StringComparer.OrdinalIgnoreCase); }
            internal Project Project { get; }
            internal HashSet<LibraryBaselineSource> Sources { get; } = new();
            internal Dictionary<string, byte[]> Bytes { get; } = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            internal bool CaptureFiles { get; }
            /// <summary>
            /// Checks each source at most once per capture and records it after the check passes.
            /// More than ten times MaximumItems sources aborts with PayloadTooLarge.
            /// </summary>
            internal void Require(DBObjectBase item) { var source = LibraryBaselineService.Source(item); if (Sources.Contains(source)) return; if (!LibraryBaselineService.HasRead(Project, user, tx, item)) throw Error("Forbidden"); Sources.Add(source); if (Sources.Count > MaximumItems * 10) throw Error("PayloadTooLarge"); }
            /// <summary>
            /// Project sources need the project-level permission and are recorded as "Projects".
            /// Any other source that no longer loads is reported as Forbidden, so a deleted object
            /// looks the same as an unreadable one.
            /// </summary>
            internal void RequireSource(string type, int id) { if (type == "Project" || type == "Projects") { if (!Project.ObjectPermissionManager.HasReusableStepPermission(tx, user, Project, false)) throw Error("Forbidden"); Sources.Add(new LibraryBaselineSource("Projects", Project.ID)); return; } Require(LibraryBaselineService.Load(Project, type, id) ?? throw Error("Forbidden")); }
            /// <summary>
            /// Every direct or effective attribute requires read access to its defining object and,
            /// when set, its style field.
            /// </summary>
            internal void RequireAttributes(IAttributeAware owner) { foreach (var a in owner.CumulatedEffectiveAttributes.Concat(owner.Attributes).DistinctBy(a => a.ID)) { RequireSource(a.ObjectType, a.ObjectID); if (a.AttributeStyleFieldID > 0) RequireSource("AttributeStyleFields", Convert.ToInt32(a.AttributeStyleFieldID)); } }
        }
    }
}
