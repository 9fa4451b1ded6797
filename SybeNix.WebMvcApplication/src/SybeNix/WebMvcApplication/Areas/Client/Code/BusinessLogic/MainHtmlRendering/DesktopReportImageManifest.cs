/*
 * Builds, for one report request, a map from inline image keys of the form folder/GUID to the
 * database objects whose stored HTML embeds them, and later decides whether a key may be read.
 * Create checks the session identity, resolves the selected scope, then walks the object tree
 * below it depth first through Children. For each object it keeps, it checks the permission owner
 * and collects keys with ImageKeys over the HTML from Contents. CanRead repeats the checks at read
 * time. It also requires that every row found by a database search for the key is viewable; those
 * search results are cached per key under a lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using SybeNix.RuntimeClientServerShared.Helpers;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

/// <summary>
/// Resolves the exact report-local persisted images under the selected item.
///
/// The image key is untrusted browser data. It must still be connected by a
/// reachable database field through a table-specific loader. Hierarchy and
/// attribute edges keep this bounded to the selected subtree.
/// </summary>
public sealed class DesktopReportImageManifest {
    /// <summary>
    /// Caps both the number of distinct objects visited and the size of the pending stack in
    /// Create; it also sets the fixed part of StorageSize.
    /// </summary>
    private const int MaximumObjects = 10000;
    /// <summary>
    /// Caps the distinct (key, object) pairs collected in Create and the total owner entries cached
    /// by HasOnlyReadableOwners.
    /// </summary>
    private const int MaximumImages = 10000;
    /// <summary>
    /// Passed to every description getter in Contents, so each read of stored HTML uses the same
    /// expand mode.
    /// </summary>
    private const ImageExpandMode StoredImages = default;
    /// <summary>
    /// Tables whose rows act as permission owners: PermissionOwner stops climbing at them, and Load
    /// accepts them.
    /// </summary>
    private static readonly HashSet<string> ProtectedTables = new(StringComparer.Ordinal) {
        "TestCases", "TestCaseVariants", "TestSuits", "RunnableTestCases",
        "RunnableTestCaseVariants", "RunnableTestCaseResultItems", "RunnableTestSuits",
        "TestPlans", "TestRuns", "TestContainers", "TestEnvironments", "ReqFolders",
        "ReqDocuments", "ReqChapters"
    };
    /// <summary>
    /// Maps the folder part of a key to the tables ResolveStoredOwners searches; for example
    /// "TestCase/&lt;guid&gt;" searches TestCases and TestCaseVariants. A folder not listed here
    /// yields no owners, so CanRead returns false for it.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string[]> ImageTables =
        new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) {
            ["TestUnit"] = ["TestSuits"],
            ["TestCase"] = ["TestCases", "TestCaseVariants"],
            ["TestCaseVariant"] = ["TestCases", "TestCaseVariants"],
            ["PlannedTestUnit"] = ["RunnableTestSuits"],
            ["PlannedTestCase"] = ["RunnableTestCases", "RunnableTestCaseVariants"],
            ["PlannedTestCaseResultItem"] = ["RunnableTestCaseResultItems"],
            ["TestPlan"] = ["TestPlans"],
            ["TestRun"] = ["TestRuns"],
            ["TestEnvironment"] = ["TestEnvironments"],
            ["TestContainer"] = ["TestContainers"],
            ["ReqFolder"] = ["ReqFolders"],
            ["ReqDocument"] = ["ReqDocuments"],
            ["ReqChapter"] = ["ReqChapters"],
            ["Attribute"] = ["Attributes"],
            ["TestCaseQuickCell"] = ["TestCaseQuickCells"],
            ["PlannedTestCaseQuickCell"] = ["RunnableTestCaseQuickCells"],
            ["PlannedTestCaseResultItemDetailCell"] = ["RunnableTestCaseResultItemDetailCells"],
            ["PlannedTestCaseResultItemDetail"] = ["RunnableTestCaseResultItemDetails"]
        };

    /// <summary>
    /// Record equality compares ID and TableName, so the HashSets in Create treat the same row
    /// reached twice as one entry.
    /// </summary>
    private sealed record ObjectReference(int ID, string TableName) {
        internal static ObjectReference From(DBObjectBase item) {
            return new ObjectReference(item.ID, item.TableName);
        }

        internal DBObjectBase Load(Project project) {
            // Only the project itself, the protected tables and these content tables can be
            // reloaded from a stored reference; any other table gives null.
            return ID == project.ID && TableName == project.TableName
                ? project
                : ID > 0 && (ProtectedTables.Contains(TableName) || TableName is
                    "Attributes" or "TestCaseQuickRows" or "TestCaseQuickCells" or
                    "RunnableTestCaseQuickRows" or "RunnableTestCaseQuickCells" or
                    "RunnableTestCaseResultItemDetails" or "RunnableTestCaseResultItemDetailCells")
                    ? project.LoadDynamicDBObject(ID, TableName, false)
                    : null;
        }
    }

    /// <summary>
    /// Null means a project-level report. It is stored as a reference rather than a loaded object,
    /// so CanRead reloads it and sees permission changes made after Create.
    /// </summary>
    private readonly ObjectReference scope;
    private readonly IReadOnlyDictionary<string, ObjectReference[]> images;
    /// <summary>
    /// Running total of owner entries held in ownership; read and changed only under ownershipLock.
    /// </summary>
    private int cachedOwnerCount;

    private DesktopReportImageManifest(ObjectReference scope,
            IReadOnlyDictionary<string, ObjectReference[]> images) {
        this.scope = scope;
        this.images = images;
    }

    /// <summary>
    /// ReportProject must be true exactly when ReportItem is null; for example, ReportProject true
    /// together with a ReportItem is rejected before anything is loaded.
    /// </summary>
    public static DesktopReportImageManifest Create(Project project, User user,
            SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering.
                DesktopResourceUploadModel request) {
        // Authorize from the request's immutable session identity before the
        // selected object is loaded. No report or item field can replace it.
        if (!user.IsActive || user.ID != request.ProjectUserID ||
                (!string.Equals(project.UniqueID.ToString(), request.ProjectUnique,
                    StringComparison.OrdinalIgnoreCase)) ||
                request.ReportProject == (request.ReportItem != null)) {
            throw new UnauthorizedAccessException(
                DesktopPreviewText.Get("LoginRequired"));
        }

        // A null reference makes ResolveScope return the project, but only when the user has the
        // export permission.
        ObjectReference requestedScope = request.ReportItem == null ? null :
            new ObjectReference(request.ReportItem.ID, request.ReportItem.TableName);
        DBObjectBase scope = ResolveScope(project, user, requestedScope)
            ?? throw new UnauthorizedAccessException(
                DesktopPreviewText.Get("LoginRequired"));
        var foundImages = new Dictionary<string, HashSet<ObjectReference>>(
            StringComparer.OrdinalIgnoreCase);
        // The stack is seeded with the project roots or the single scope object. Take allows one
        // more than the limit, so an oversized root set still trips the visited check below.
        Stack<DBObjectBase> pending = new(
            (scope == project ? ProjectRoots(project) :
                new DBObjectBase[] { scope }).Take(MaximumObjects + 1));
        var visited = new HashSet<ObjectReference>();
        var imageReferences = 0;
        while (pending.TryPop(out DBObjectBase item)) {
            // Empty objects and objects already seen are skipped, so an object reachable along two
            // paths is processed once.
            if (item.IsEmpty || !visited.Add(ObjectReference.From(item))) continue;
            if (visited.Count > MaximumObjects) {
                throw new ArgumentException(
                    DesktopPreviewText.Get("Limit"));
            }

            // Because of the continue, an object with no owner or with an owner the user cannot
            // view is skipped together with its whole subtree, since its children are never
            // pushed.
            DBObjectBase owner = PermissionOwner(project, item);
            if (owner == null || !CanView(project, user, owner)) continue;
            foreach (string image in ImageKeys(item)) {
                if (!foundImages.TryGetValue(image, out HashSet<ObjectReference> references)) {
                    foundImages.Add(image, references = new HashSet<ObjectReference>());
                }

                // Count each referenced object once per image, not every
                // duplicate occurrence of the same value.
                if (references.Add(ObjectReference.From(item)) &&
                        ++imageReferences > MaximumImages) {
                    throw new ArgumentException(
                        DesktopPreviewText.Get("Limit"));
                }
            }

            // The limit is checked before each push, so the stack never holds more than
            // MaximumObjects entries from children.
            foreach (DBObjectBase child in Children(item)) {
                if (pending.Count >= MaximumObjects) {
                    throw new ArgumentException(
                        DesktopPreviewText.Get("Limit"));
                }
                pending.Push(child);
            }
        }

        // Stores the requested reference rather than the resolved object, and turns each set into
        // an array for the immutable manifest.
        return new DesktopReportImageManifest(requestedScope,
            foundImages.ToDictionary(pair => pair.Key,
                pair => pair.Value.ToArray(), StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The key must be in the manifest and the scope must still resolve. Every owner found in the
    /// database must be viewable, and at least one manifest reference must still load, be viewable
    /// and still embed the key. An unknown key returns false before any database access.
    /// </summary>
    internal bool CanRead(Project project, User user, string key) {
        if (!images.TryGetValue(key, out ObjectReference[] references)) return false;
        if (ResolveScope(project, user, scope) == null) return false;
        return HasOnlyReadableOwners(project, user, key) && references.Any(reference => {
            DBObjectBase item = reference.Load(project);
            if (item == null || item.IsEmpty) return false;
            DBObjectBase owner = PermissionOwner(project, item);
            return owner != null && CanView(project, user, owner)
                && ImageKeys(item).Contains(key, StringComparer.OrdinalIgnoreCase);
        });
    }

    /// <summary>
    /// Parses each non-empty content with AngleSharp and turns each img src into a folder and a
    /// name. A pseudo-folder URL keeps the item's folder, a file URI takes its parent directory
    /// name, and any other src is used as the name. A key is yielded only when the folder passes
    /// IsSafeName and the name parses as a GUID in D format. For example, a file URI ending in
    /// TestCase/&lt;guid&gt; yields "TestCase/&lt;guid&gt;", but a name with ".png" after the GUID
    /// yields nothing.
    /// </summary>
    private static IEnumerable<string> ImageKeys(DBObjectBase item) {
        foreach (string content in Contents(item)) {
            if (string.IsNullOrEmpty(content)) continue;
            // One content string longer than 2,097,152 characters aborts the whole request with
            // the Limit message rather than being skipped.
            if (content.Length > 2 * 1024 * 1024) {
                throw new ArgumentException(
                    DesktopPreviewText.Get("Limit"));
            }
            HtmlParser parser = new();
            IHtmlDocument document = parser.ParseDocument(content);
            foreach (AngleSharp.Dom.IElement image in document.QuerySelectorAll("img[src]")) {
                string source = image.GetAttribute("src");
                string folder = item.HtmlEditorInlineImagesFolderPath.Name;
                string name;
                const string resourceUrlPrefix = "http://pseudo-image-folder-path/";
                if (source.StartsWith(resourceUrlPrefix,
                        StringComparison.OrdinalIgnoreCase)) {
                    // The part after the prefix is URL-unescaped before the GUID check.
                    name = Uri.UnescapeDataString(source[
                        resourceUrlPrefix.Length..]);
                } else if (Uri.TryCreate(source, UriKind.Absolute, out Uri uri) && uri.IsFile) {
                    name = System.IO.Path.GetFileName(uri.LocalPath);
                    folder = System.IO.Path.GetFileName(
                        System.IO.Path.GetDirectoryName(uri.LocalPath));
                } else {
                    name = source;
                }

                if (DesktopResourceStore.IsSafeName(folder) && Guid.TryParseExact(name, "D", out _)) {
                    yield return folder + "/" + name;
                }
            }
        }
    }

    /// <summary>
    /// An item can match several of these patterns and yield content from each; null or empty
    /// strings are dropped later by ImageKeys.
    /// </summary>
    private static IEnumerable<string> Contents(DBObjectBase item) {
        if (item is Project project) yield return project.Settings.GetDescription(StoredImages);
        if (item is IDescriptionAware descriptionAware)
            yield return descriptionAware.GetDescription(StoredImages);
        if (item is TestCaseVariant variant) {
            yield return variant.GetPrerequisitesDescription(StoredImages);
            yield return variant.GetTestStepsDescription(StoredImages);
            yield return variant.GetExpectedResultsDescription(StoredImages);
        }
        if (item is IPlannedTestDescriptions planned) {
            yield return planned.GetEffectiveTestCaseDescription(StoredImages);
            yield return planned.GetEffectiveTestCasePrerequisitesDescription(StoredImages);
            yield return planned.GetEffectiveTestCaseTestStepsDescription(StoredImages);
            yield return planned.GetEffectiveTestCaseExpectedResultsDescription(StoredImages);
        }
        if (item is Attribute attribute) yield return attribute.Value;
        if (item is TestCaseQuickCell quickCell) yield return quickCell.GetValue(StoredImages);
        if (item is PlannedTestCaseQuickCell plannedQuickCell) yield return plannedQuickCell.GetValue(StoredImages);
        if (item is PlannedTestCaseResultItemDetailCell resultDetailCell) yield return resultDetailCell.Value;
    }
    /// <summary>
    /// Sums the number of objects per key; for example, one key embedded by two objects and another
    /// by one gives 3.
    /// </summary>
    internal int ReferenceCount => images.Values.Sum(owners => owners.Length);
    /// <summary>
    /// Guards ownership and cachedOwnerCount together, so the lookup, the count check and the
    /// insert happen as one step.
    /// </summary>
    private readonly Lock ownershipLock = new();
    /// <summary>
    /// Caches database-resolved owners per key for the manifest's lifetime, including empty arrays,
    /// so a rejected key is never searched again.
    /// </summary>
    private readonly Dictionary<string, ObjectReference[]> ownership =
        new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// For a null scope, the project is returned only with the export permission; otherwise the
    /// result is null. A non-null scope is returned only if it loads, is not empty and
    /// CanViewObject allows it.
    /// </summary>
    private static DBObjectBase ResolveScope(Project project, User user,
            ObjectReference scope) {
        // The selected item is loaded as the desktop views' own request loads it, whatever its table;
        // CanViewObject below decides whether the user may see it.
        DBObjectBase item = scope == null ? null : project.LoadDynamicDBObject(scope.ID, scope.TableName, false);
        if (scope == null && new TestUnitRootUserActionsController(
                project, user).CanExportTestCasesToExcel()) {
            // Project-level debug HTML uses the same complete Project export
            // descendant set as the Export All HTML button.
            return project;
        }
        return item == null || item.IsEmpty ||
                !Areas.Project.ViewModels.DesktopViews.DesktopViewAccess.CanViewObject(
                    project, user, item) ? null : item;
    }

    /// <summary>
    /// The project itself is judged by the export permission; every other owner is judged by the
    /// desktop view access check.
    /// </summary>
    private static bool CanView(Project project, User user, DBObjectBase item) {
        return item == project ? new TestUnitRootUserActionsController(project, user)
                .CanExportTestCasesToExcel() :
            Areas.Project.ViewModels.DesktopViews.DesktopViewAccess.CanViewObject(project, user, item);
    }

    /// <summary>
    /// Climbs at most 16 steps: an attribute goes to the object named by its ObjectID and
    /// ObjectType, and other items go to ParentHierarchyItem. For example, an attribute on a
    /// TestCases row returns that row after one step. A broken chain or a chain longer than 16
    /// steps returns null.
    /// </summary>
    private static DBObjectBase PermissionOwner(Project project, DBObjectBase item) {
        for (int depth = 0; depth < 16; depth++) {
            if (item is Project || ProtectedTables.Contains(item.TableName)) return item;
            DBObjectBase parent = item is Attribute attribute
                ? project.LoadDynamicDBObject(attribute.ObjectID, attribute.ObjectType, false)
                : (item as IHierarchy)?.ParentHierarchyItem as DBObjectBase;
            if (parent == null || parent.IsEmpty) return null;
            item = parent;
        }
        return null;
    }

    /// <summary>
    /// The project comes first, followed by the root items of the test unit, test plan, test
    /// container and requirements managers.
    /// </summary>
    private static IEnumerable<DBObjectBase> ProjectRoots(Project project) {
        yield return project;
        foreach (var item in project.TestUnitManager.GetRootTestUnits()) yield return item;
        foreach (var item in project.TestPlanManager.GetAllRootTestPlans()) yield return item;
        foreach (var item in project.TestContainerManager.GetRootTestContainers()) yield return item;
        foreach (var item in project.RequirementsManager.GetRootFolders()) yield return item;
        foreach (var item in project.RequirementsManager.GetRootDocuments()) yield return item;
    }

    /// <summary>
    /// Children cover hierarchy children, attributes, a plan's template planned test units, and a
    /// planned variant's result item and quick rows. A null child list is treated as empty.
    /// </summary>
    private static IEnumerable<DBObjectBase> Children(DBObjectBase item) {
        if (item is IHierarchy hierarchy) {
            foreach (var child in (hierarchy.ChildHierarchyItems ??
                    Array.Empty<IHierarchy>()).OfType<DBObjectBase>()) yield return child;
        }
        if (item is IAttributeAware attributeAware) {
            foreach (var attribute in attributeAware.Attributes) yield return attribute;
        }
        if (item is TestPlan plan) {
            foreach (var plannedTestUnit in plan.TemplateAllPlannedTestUnits) yield return plannedTestUnit;
        }
        if (item is PlannedTestCaseVariant plannedVariant) {
            if (plannedVariant.ResultItem is { } resultItem) yield return resultItem;
            foreach (var plannedQuickRow in plannedVariant.PlannedQuickRows) yield return plannedQuickRow;
        }
    }

    /// <summary>
    /// Estimates 512 bytes per reference plus a fixed 1,280,000; for example, 3 references give
    /// 1,281,536.
    /// </summary>
    internal long StorageSize => ReferenceCount * 512L +
        (long)MaximumObjects * 128;

    private bool HasOnlyReadableOwners(Project project, User user, string key) {
        // Keys in the Project folder skip the database search and depend only on the export
        // permission.
        if (key.StartsWith("Project/", StringComparison.OrdinalIgnoreCase)) {
            // A project-level merge has one folder and no item owner table.
            // Custom/content objects do not inherit this export permission.
            return new TestUnitRootUserActionsController(project, user)
                .CanExportTestCasesToExcel();
        }

        ObjectReference[] references;
        // Because ResolveStoredOwners runs inside the lock, each key is searched at most once per
        // manifest.
        using (this.ownershipLock.EnterScope()) {
            if (!this.ownership.TryGetValue(key, out references)) {
                references = ResolveStoredOwners(project, key);
                // Once the total would pass MaximumImages, the key is cached with no owners, which
                // makes this method return false for it.
                if (this.cachedOwnerCount + references.Length > MaximumImages) {
                    // Reject a maximal hostile key set without keeping more
                    // than one manifest's worth of cache entries.
                    references = Array.Empty<ObjectReference>();
                }

                this.cachedOwnerCount += references.Length;
                this.ownership.Add(key, references);
            }
        }

        // An empty owner list denies the key, and a single owner the user cannot view also denies
        // it.
        return references.Length > 0 && references.All(reference => {
            var item = reference.Load(project);
            DBObjectBase owner = item == null || item.IsEmpty ? null :
                PermissionOwner(project, item);
            return owner != null && CanView(project, user, owner);
        });
    }

    private static ObjectReference[] ResolveStoredOwners(Project project, string key) {
        // The key must be exactly folder/GUID with a D-format GUID and a folder listed in
        // ImageTables; any other form returns no owners.
        var parts = key.Split('/');
        if (parts.Length != 2 || !Guid.TryParseExact(parts[1], "D", out _) ||
                !ImageTables.TryGetValue(parts[0], out var tables)) {
            return Array.Empty<ObjectReference>();
        }

        List<ObjectReference> references = new();
        var foundRows = 0;
        foreach (string table in tables) {
            // Bracket identifiers and bind the already validated untrusted
            // GUID once for the complete statement. This reads only row IDs
            // and no full content.
            string[] string_columns = ((DataTable)project.DataQuerier.ExecuteTable(
                    $"SELECT TOP 0 * FROM [{table}]")).Columns.Cast<DataColumn>()
                .Where(column => column.DataType == typeof(string))
                .Select(column => "[" + column.ColumnName.Replace("]", "]]",
                    StringComparison.Ordinal) + "] LIKE @Image")
                .ToArray();
            // Tables without string columns cannot hold HTML, so no query is run for them.
            if (string_columns.Length == 0) continue;
            // The GUID is wrapped in % so LIKE matches it anywhere within each string column.
            DbParameter[] parameters = {
                project.DataQuerier.CreateParameter("@Image", "%" + parts[1] + "%")
            };
            // Asks for 257 rows, one more than the limit, so the check below can detect an
            // overflow.
            DataTable rows = project.DataQuerier.ExecuteTable(
                $"SELECT TOP 257 [ID] FROM [{table}] WHERE " +
                string.Join(" OR ", string_columns),
                project.DataQuerier.CreateParameterCollection(parameters));
            // The row count adds up across all tables of the folder; more than 256 matches in
            // total drops every owner, so the key is denied.
            if ((foundRows += rows.Rows.Count) > 256) {
                return Array.Empty<ObjectReference>();
            }
            // LIKE only finds the GUID text, so each row is loaded and kept only if ImageKeys
            // yields the exact key, folder included.
            foreach (DataRow row in rows.Rows) {
                var item = project.LoadDynamicDBObject(Convert.ToInt32(row["ID"]), table, false);
                if (item != null && !item.IsEmpty &&
                        ImageKeys(item).Contains(key, StringComparer.OrdinalIgnoreCase)) {
                    references.Add(ObjectReference.From(item));
                }
            }
        }
        return references.ToArray();
    }

}
