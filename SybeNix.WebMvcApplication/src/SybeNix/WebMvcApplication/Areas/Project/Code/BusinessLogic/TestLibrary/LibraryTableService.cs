/*
 * Serves paged, filtered and sorted reads of the test cases under a test unit as table rows, and
 * saves single-row edits, creations and undos. Page walks the visible units, collects their cases
 * and attribute columns, checks DevExtreme sort and filter descriptors against allowed keys, and
 * projects the resulting page through ProjectRows and ProjectRow. Save and Undo run inside
 * RunMutation, which turns exceptions into rejection codes and invalidates the data cache
 * afterwards. Each mutation takes a stateless lock, opens an edit transaction, re-reads the case
 * and compares the client's fingerprint and expected head before opening a revision, applying
 * values and committing. The Editable and Locked lists built by ProjectRow decide which keys Apply
 * and UndoFields accept.
 */
using System.Collections;
using System.Dynamic;
using System.Globalization;
using System.Text.Json;
using DevExtreme.AspNet.Data;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Bounded library-table reads and row saves. Every mutation rechecks permissions, holds a stateless lock
/// and runs in a versioned edit transaction.
/// </summary>
internal sealed class LibraryTableService(
    SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
    User user,
    ILogger logger)
{
    /// <summary>
    /// Built-in column keys that sort and filter descriptors may name; attribute keys of the form
    /// "Attr&lt;id&gt;" are accepted only when they appear among the page's columns.
    /// </summary>
    static readonly HashSet<string> IndexFields = new(StringComparer.Ordinal)
    {
        "Number", "Title", "Description", "Prerequisites", "Steps", "Expected",
        "DurationSeconds", "Unit", "ModifiedAt", "ModifiedBy",
    };
    /// <summary>
    /// Prefix of a table-save revision note, followed by the edited keys joined with commas, for
    /// example "library-table-save:DurationSeconds,Title". UndoFields reads that suffix back, and
    /// Undo and AvailableUndo check for the prefix.
    /// </summary>
    const string TableSaveNote = "library-table-save:";
    /// <summary>
    /// Create compares a found revision's note with this value to tell a retried create from a
    /// different operation that reused the same operation id.
    /// </summary>
    const string TableCreateNote = "library-table-create";
    /// <summary>
    /// This note lacks the save prefix, so Undo rejects an undo revision and AvailableUndo never
    /// offers one.
    /// </summary>
    const string TableUndoNote = "library-table-undo";
    readonly TestUnitTreeController units = new(project, user);
    readonly TestLibraryCreateService creator = new();
    readonly TestLibraryBasicsService basics = new();
    /// <summary>
    /// Upper bound on string inputs in TryInput; a longer text is rejected as Invalid.
    /// </summary>
    const int MaxTextLength = 100_000;

    /// <summary>
    /// Quick cases and projects with attributes disabled get no attributes, and so does a case
    /// without an effective default style. Otherwise only single-instance fields whose type is
    /// ordered at or below DatePicker are used.
    /// </summary>
    private IEnumerable<SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField> GetAttributes(TestCase item)
        => item.IsQuick || !project.Settings.SettingsAttributeStyles.AttributesEnabled
            ? []
            : (item as IAttributeAware).EffectiveDefaultAttributeStyleForThisElement?.Fields.Where(field => !field.FieldInfo.AllowMultipleInstances && field.FieldType <= AttributeStyleFieldType.DatePicker) ?? [];
    /// <summary>
    /// For example, 42 becomes "Attr42"; Apply and TryInput depend on the "Attr" prefix, and Apply
    /// parses the id from index 4.
    /// </summary>
    private static string AttributeKey(int id) => "Attr" + id.ToString(CultureInfo.InvariantCulture);

    private LibraryTableColumn CreateColumn(string key, SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field)
    {
        // Drop-down fields list their items after placeholder expansion, with a null expansion
        // turned into ""; every other field type gets no options.
        var options = field.FieldInfo as AttributeStyleFieldTypeInfoDropDownList is { } choice
            ? choice.DropDownItems.Select(option => project.Settings.ExpandTinyPlaceholders(option) ?? "").ToArray()
            : [];
        return new(key, field.Name, AttributeKind(field.FieldType.DeclaredName()), options);
    }

    /// <summary>
    /// Maps the field type's declared name to a table kind; any type not listed becomes Text.
    /// </summary>
    private static string AttributeKind(string fieldType) => fieldType switch
    {
        "DropDownList" => "Choice",
        "DatePicker" => "Date",
        "NumericIntegerUpDown" => "Number",
        "CheckBox" => "Boolean",
        _ => "Text",
    };
    /// <summary>
    /// Number parses with the invariant culture and yields null when parsing fails, so "" becomes
    /// null. Boolean is true for "1" or for any text bool.TryParse reads as true, such as "True".
    /// Every other kind returns the string unchanged.
    /// </summary>
    private static object AttributeValue(string kind, string value) => kind switch
    {
        "Number" => int.TryParse(value, CultureInfo.InvariantCulture, out var number) ? number : null,
        "Boolean" => value == "1" || bool.TryParse(value, out var boolean) && boolean,
        _ => value,
    };

    /// <summary>
    /// Returns null on success and a rejection code otherwise. Each input must name one of the
    /// case's current attribute fields. Values are normalized in Ai access mode, and each change
    /// records whether the stored value differs ordinally from the normalized comparable value. All
    /// changes are then applied together as a single succeeded plan.
    /// </summary>
    private string SaveAttributes(TestCase item, List<TestLibraryPromotedAttributeInput> inputs)
    {
        // With no attribute inputs, nothing is touched and the save counts as successful.
        if (inputs.Count == 0) return null;
        var definitions = GetAttributes(item).ToDictionary(field => field.ID);
        var aware = (IAttributeAware)item;
        var changes = new List<TestLibraryPromotedAttributeChange>(inputs.Count);
        foreach (var input in inputs)
        {
            // A field id that is absent from the case's current attribute set is treated as
            // Locked, not as Invalid.
            if (!definitions.TryGetValue(input.FieldId, out var field)) return "Locked";
            var normalized = TestLibraryAttributeService.NormalizeValue(project, field, input.Value, TestLibraryAttributeAccessMode.Ai);
            if (!normalized.IsSuccess) return "Invalid";
            // A missing attribute compares as "", so setting it to an empty value is not marked as
            // a change.
            var current = aware.GetAttribute(field)?.Value ?? "";
            changes.Add(new(field, normalized.Value, current, !string.Equals(current, normalized.StoredComparableValue, StringComparison.Ordinal)));
        }
        var result = TestLibraryAttributeService.ApplyPromotedValues(
            aware,
            TestLibraryPromotedAttributePlan.Succeeded(changes));
        // Any result code other than Succeeded collapses to Invalid.
        return result.Code == TestLibraryAttributeCode.Succeeded ? null : "Invalid";
    }

    internal TestUnit FindUnit(int id)
    {
        // Returns null both when the unit is missing and when the user cannot view it, so callers
        // cannot tell the two cases apart.
        var unit = project.TestUnitManager.GetTestUnitByID(id);
        return unit is null || !units.CanViewTestUnit(unit) ? null : unit;
    }

    // Review the saved heads in the same request; revisions do not become a row-by-row N+1.
    private LibraryTableRow[] ProjectRows(IEnumerable<TestCase> selected)
    {
        // The selection is materialized once, so the head lookup and the projection use the same
        // cases.
        var rows = selected.ToArray();
        var heads = TestCaseVersionService.GetWritableHeads(project, user, rows);
        // A case with no entry in the writable-heads map gets revision "" and canWrite false, so
        // it is projected read-only. This skips the per-row CanWrite and List calls in ProjectRow.
        return rows.Select(item => ProjectRow(item, heads.GetValueOrDefault(item.ID, ""), heads.ContainsKey(item.ID))).ToArray();
    }

    // Unit hierarchy is visible metadata; heads visibility is enforced separately for each test case.
    IEnumerable<TestUnit> EnumerateUnits(int unitId, TestUnit scope, bool includeDescendants)
    {
        // A positive unitId whose unit could not be resolved yields nothing, rather than falling
        // back to the roots.
        if (unitId > 0 && scope is null) yield break;
        var pending = new Stack<TestUnit>(scope is not null
            ? [scope]
            : project.TestUnitManager.GetRootTestUnits().Where(units.CanViewTestUnit).Reverse());
        var seen = new HashSet<int>();
        while (pending.TryPop(out var unit))
        {
            // The seen set keeps a unit reached twice from being yielded or expanded again, and it
            // also ends a cycle.
            if (!seen.Add(unit.ID)) continue;
            yield return unit;
            if (!includeDescendants && unitId > 0) continue;
            foreach (var child in unit.GetChildTestUnitsAC(user).AsEnumerable().Reverse()) pending.Push(child);
        }
    }
    /// <summary>
    /// Walks from the case's unit up through its parents, and every unit passed must be viewable.
    /// Example: with scope 5 and a case in unit 9 whose parent is 5, the walk with descendants
    /// checks 9, then 5, and returns true; without descendants it returns false at 9. A repeated
    /// ancestor id ends the loop with false.
    /// </summary>
    bool InScope(TestCase item, TestUnit scope, bool includeDescendants)
    {
        var ancestors = new HashSet<int>();
        for (var unit = item.TestUnit; unit is not null && ancestors.Add(unit.ID); unit = unit.Parent)
        {
            if (!units.CanViewTestUnit(unit)) return false;
            // With no scope, the case is in scope as soon as its own unit is viewable.
            if (scope is null || unit.ID == scope.ID) return true;
            if (!includeDescendants) return false;
        }
        return false;
    }
    /// <summary>
    /// The Write permission check uses ChildCheckMode.Current, so it is evaluated on the unit
    /// itself.
    /// </summary>
    bool CanCreate(TestUnit unit)
        => user.IsActive && creator.CanCreateTestCase(project, user, unit) &&
            project.ObjectPermissionManager.HasUserPermissionOnObject(user, unit, SybeNix.Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Write, SybeNix.Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.Current);
    bool CanWrite(TestCase item)
        => basics.CanUpdate(project, user, item) && TestCaseVersionService.CanWrite(project, user, item);

    /// <summary>
    /// Every key goes either to editable or to locked. Every key of a read-only row is locked as
    /// ReadOnly. On a writable row, a given reason locks the key, and otherwise the key is
    /// editable. The fingerprint signs the stored raw values together with both lists, so any
    /// change to them between load and save makes the save a Conflict.
    /// </summary>
    LibraryTableRow ProjectRow(TestCase item, string revision = null, bool? canWrite = null)
    {
        var editable = new List<string>();
        var locked = new Dictionary<string, string>(StringComparer.Ordinal);
        // A canWrite value from ProjectRows avoids another permission check; a direct call checks
        // CanWrite.
        var writable = canWrite ?? CanWrite(item);
        var variants = item.IsQuick ? [] : item.Variants.ToArray();
        // Variant fields are edited only when the case has exactly one variant.
        var variant = variants.Length == 1 ? variants[0] : null;
        void Field(string key, string reason = null)
        {
            if (!writable) locked.Add(key, "ReadOnly");
            else if (reason is not null) locked.Add(key, reason);
            else editable.Add(key);
        }
        string Text(string key, string raw, string reason = null)
        {
            // Text that TryRead cannot turn into plain text is locked as Formatted, but an
            // explicit reason passed in takes precedence.
            bool formatted = LibraryTableText.TryRead(raw, out var plain);
            Field(key, reason ?? (formatted ? null : "Formatted"));
            return plain;
        }

        Field("Title");
        Field("DurationSeconds");
        // Two or more variants lock variant fields as MultipleVariants; no variant, which includes
        // quick cases, locks them as ReadOnly.
        var unknown = variants.Length > 1 ? "MultipleVariants" : variant is null ? "ReadOnly" : null;
        var description = Text("Description", item.IsQuick ? null : item.GetDescription());
        var prerequisites = Text("Prerequisites", variant?.GetPrerequisitesDescription(), unknown);
        // When unknown is null there is exactly one variant, so variant is not null where
        // HasManagedTestSteps is read. Managed steps are locked as Formatted and shown as empty
        // text.
        var steps = Text("Steps", variant is { HasManagedTestSteps: false } ? variant.GetTestStepsDescription() : null, unknown ?? (variant.HasManagedTestSteps ? "Formatted" : null));
        var expected = Text("Expected", variant is { HasManagedExpectedResults: false } ? variant.GetExpectedResultsDescription() : null, unknown ?? (variant.HasManagedExpectedResults ? "Formatted" : null));

        // Starts from the newest DateModified among the variants and the case; an attribute
        // modified later replaces it in the loop below.
        var modified = variants.Cast<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase>().Append(item).MaxBy(value => value.DateModified) ?? item;
        var values = new Dictionary<string, object>(StringComparer.Ordinal);
        foreach (var field in GetAttributes(item))
        {
            var key = AttributeKey(field.ID);
            Field(key);
            var attribute = ((IAttributeAware)item).GetAttribute(field);
            if (attribute is not null && attribute.DateModified > modified.DateModified) modified = attribute;
            values.Add(key, AttributeValue(AttributeKind(field.FieldType.DeclaredName()), attribute?.Value ?? ""));
        }
        // Only writable rows get a fingerprint. Read-only rows get "", which SaveExisting rejects
        // as an expected fingerprint.
        var fingerprint = writable ? TestLibraryEditFingerprint.Sign(new
        {
            Version = "LibraryTable",
            CaseId = item.ID,
            UnitId = item.TestUnitID,
            Title = item.Title,
            Description = item.DescriptionRaw,
            Duration = item.EstimatedDuration,
            Variants = variants.Select(value => value.ID),
            Prerequisites = variant?.PrerequisitesDescriptionRaw,
            Steps = variant?.TestStepsDescriptionRaw,
            Expected = variant?.ExpectedResultsDescriptionRaw,
            Editable = editable,
            Locked = locked,
            Values = values,
        }) : "";
        return new(
            item.ID, item.HeadingNumber ?? "", item.Title ?? "", description, prerequisites, steps, expected,
            (int)item.EstimatedDuration.TotalSeconds, item.TestUnit?.Title ?? "",
            modified.DateModified.Year < 1900 ? null : modified.DateModified,
            modified.UserModified?.NameIntelli ?? "", item.IsQuick, fingerprint,
            revision ?? (writable ? TestCaseVersionService.List(project, user, item.ID, 0, 1).FirstOrDefault()?.ID ?? "" : ""),
            [.. editable], locked, values);
    }

    internal LibraryTableResult Save(TestUnit unit, bool includeDescendants, LibraryTableRowEdit edit)
    {
        var id = edit?.Id ?? 0;
        // A valid request carries 1 to 100 values, a non-negative id and an operation id in GUID
        // "D" format. A null edit yields id 0 and fails the Values check.
        if (edit?.Values is null || edit.Values.Count > 100 || edit.Values.Count == 0 || id < 0 || !Guid.TryParseExact(edit.OperationId, "D", out _))
            return LibraryTableResult.Reject(id, "Invalid");
        // Re-formatting the GUID gives the operation id one canonical text form, so a retry
        // written in different letter case matches the stored operation.
        var operation = Guid.Parse(edit.OperationId).ToString("D");
        // Id 0 means create; any positive id edits an existing case.
        return RunMutation(id, () => id == 0
            ? Create(unit, edit.Values, operation)
            : SaveExisting(unit, includeDescendants, edit, operation));
    }

    /// <summary>
    /// The steps run in order: quick checks, lock and transaction, a cache reload, replay
    /// detection, fingerprint and head comparison, an editable-key check, then a revision. After
    /// the revision opens, the case is re-read and the fingerprint re-checked before the values are
    /// applied and committed. Any early return leaves the transaction uncommitted.
    /// </summary>
    private LibraryTableResult SaveExisting(
        TestUnit scope,
        bool includeDescendants,
        LibraryTableRowEdit edit,
        string operation)
    {
        var id = edit.Id;
        // ExpectedHead may be "", which AvailableUndo treats as accepting any predecessor, but it
        // must not be null.
        if (edit.ExpectedHead is null || string.IsNullOrEmpty(edit.ExpectedFingerprint)) return LibraryTableResult.Reject(id, "Invalid");
        var item = FindWritable(id);
        if (item is null || !InScope(item, scope, includeDescendants)) return LibraryTableResult.Reject(id, "Forbidden");
        // The lock comes before the transaction, and the cache is invalidated so that the re-read
        // below sees changes made while the lock was pending.
        using var stateless = project.LockManager.LockForStatelessOperation(item);
        using var transaction = new TestLibraryEditTransaction(project);
        project.DataQuerier.CacheManager.InvalidateData();
        item = FindWritable(id);
        if (item is null || !InScope(item, scope, includeDescendants)) return LibraryTableResult.Reject(id, "Forbidden");
        // The newest listed revision serves both for replay detection and as the revision of the
        // row that is compared.
        var operationHead = TestCaseVersionService.List(project, user, id, default, 1).FirstOrDefault();
        // A head that is a table save by this user with this operation id means the request is a
        // retry. The current row is returned without applying anything again.
        if (operationHead is { } oldOperation
            && oldOperation.Note.StartsWith(TableSaveNote, StringComparison.Ordinal)
            && oldOperation.OperationID == operation
            && oldOperation.CreatedByUserID == user.ID)
            return LibraryTableResult.Saved(ProjectRow(item), AvailableUndo(oldOperation, edit.ExpectedHead));
        var current = ProjectRow(item, operationHead?.ID ?? "");
        // Both the fingerprint and the head must match what the client loaded; either mismatch is
        // a Conflict.
        if (current.Fingerprint != edit.ExpectedFingerprint) return LibraryTableResult.Reject(id, "Conflict");
        if (current.Revision != edit.ExpectedHead)
            return LibraryTableResult.Reject(id, "Conflict");
        // An unknown key is Invalid, but a key listed as locked reports Locked.
        if (edit.Values.Keys.Any(key => !current.Editable.Contains(key, StringComparer.Ordinal)))
            return LibraryTableResult.Reject(id, edit.Values.Keys.Any(current.Locked.ContainsKey) ? "Locked" : "Invalid");
        // Keys are sorted ordinally, so {"Title", "Attr7", "DurationSeconds"} gives
        // "library-table-save:Attr7,DurationSeconds,Title".
        var reason = TableSaveNote + string.Join(',', edit.Values.Keys.Order(StringComparer.Ordinal));
        using var revision = TestCaseVersionService.BeginChange(item, user, edit.ExpectedHead, operation, reason);
        // After BeginChange, the case is loaded and fingerprinted again, so a change made before
        // the revision opened still causes a rejection.
        item = FindWritable(id);
        if (item is null || !InScope(item, scope, includeDescendants)) return LibraryTableResult.Reject(id, "Forbidden");
        current = ProjectRow(item, current.Revision);
        if (current.Fingerprint != edit.ExpectedFingerprint) return LibraryTableResult.Reject(id, "Conflict");
        var rejection = Apply(item, current, edit.Values);
        if (rejection is not null) return LibraryTableResult.Reject(id, rejection);
        // Complete runs before the final projection so that the new revision id is known; Commit
        // comes last.
        revision.Complete();
        var row = ProjectRow(FindWritable(item.ID) ?? item, revision.Revision?.ID);
        transaction.Commit();
        return LibraryTableResult.Saved(row, AvailableUndo(revision.Revision, edit.ExpectedHead));
    }

    // Creates the test case with the unit's default variants before the remaining values are applied.
    private LibraryTableResult Create(
        TestUnit unit,
        Dictionary<string, JToken> values,
        string operation)
    {
        if (unit is null || !CanCreate(unit)) return LibraryTableResult.Reject(0, "Forbidden");
        // A missing Title reads as "" and is rejected as blank; a non-string Title fails
        // TryString. The trimmed title may have at most 500 characters.
        if (!TryString(values.GetValueOrDefault("Title"), out var title) || string.IsNullOrWhiteSpace(title) || title.Trim().Length > 500)
            return LibraryTableResult.Reject(0, "Invalid");
        using var stateless = project.LockManager.LockForStatelessOperation(unit);
        using var transaction = new TestLibraryEditTransaction(project);
        project.DataQuerier.CacheManager.InvalidateData();
        unit = FindUnit(unit.ID);
        if (unit is null || !CanCreate(unit)) return LibraryTableResult.Reject(0, "Forbidden");
        // Looks for a case in this unit that has a revision carrying this operation id and created
        // by this user.
        var idObject = project.DataQuerier.ExecuteValue(
            "SELECT TOP 1 [TestCases].[ID] FROM [TestCases]" +
            " INNER JOIN [TestCaseRevisions] ON [TestCaseRevisions].[TestCaseID]=[TestCases].[ID]" +
            " WHERE [TestCases].[TestSuitID]=@Unit AND [TestCaseRevisions].[OperationID]=@Operation AND [TestCaseRevisions].[CreatedByUserID]=@User",
            project.DataQuerier.CreateParameterCollection(
                project.DataQuerier.CreateParameter("@Unit", unit.ID),
                project.DataQuerier.CreateParameter("@Operation", operation),
                project.DataQuerier.CreateParameter("@User", user.ID)));
        // ExecuteValue may return null or DBNull when no row matches; both mean no earlier create.
        if (idObject is not null and not DBNull)
        {
            var existing = FindWritable(Convert.ToInt32(idObject, CultureInfo.InvariantCulture));
            if (existing is null) return LibraryTableResult.Reject(0, "Forbidden");
            var existingOperation = TestCaseVersionService.GetOperation(project, user, existing.ID, operation);
            // The same operation id on a revision that is not a create note is a Conflict.
            return existingOperation?.Note == TableCreateNote
                ? LibraryTableResult.Saved(ProjectRow(existing), null)
                : LibraryTableResult.Reject(0, "Conflict");
        }
        var item = project.TestCaseManager.CreateNewTestCase();
        item.TestUnit = unit;
        item.Title = title.Trim();
        // There is no expected head because the case is new. The revision is opened before the
        // default variants, the order position and the first Store.
        using var revision = TestCaseVersionService.BeginChange(item, user, null, operation, TableCreateNote);
        TestCaseController.CreateDefaultVariants(item, unit.EffectiveDefaultTestVariantPreset);
        item.OrderPosition = Runtime.Code.BusinessLogic.Base.DBObjectBase.GetOrderPositionForNewItem(typeof(TestCase));
        item.Store();
        var row = ProjectRow(item);
        // If the new case is not editable, the request is rejected before any values are applied.
        if (!row.Editable.Contains("Title")) return LibraryTableResult.Reject(0, "Forbidden");
        // The values still contain Title, so Apply validates and stores the title a second time.
        var rejection = Apply(item, row, values);
        if (rejection is not null) return LibraryTableResult.Reject(0, rejection);
        revision.Complete();
        var saved = ProjectRow(FindWritable(item.ID) ?? item, revision.Revision?.ID);
        transaction.Commit();
        return LibraryTableResult.Saved(saved, null);
    }
    /// <summary>
    /// The case is loaded again after the lock. The current head must be exactly the revision the
    /// client saw, its predecessor must be the revision to restore, and it must be a table save by
    /// this user. Unlike Save, the GUID texts are compared exactly as sent.
    /// </summary>
    internal LibraryTableResult Undo(LibraryTableUndoRequest request)
        => RunMutation(request.Id, () =>
        {
            if (request.Id <= 0 || !Guid.TryParseExact(request.ExpectedHead, "D", out _) || !Guid.TryParseExact(request.UndoRevision, "D", out _))
                return LibraryTableResult.Reject(request.Id, "Invalid");
            var item = FindWritable(request.Id);
            if (item is null) return LibraryTableResult.Reject(request.Id, "Forbidden");
            using var stateless = project.LockManager.LockForStatelessOperation(item);
            project.DataQuerier.CacheManager.InvalidateData();
            item = FindWritable(request.Id);
            if (item is null) return LibraryTableResult.Reject(request.Id, "Forbidden");
            var head = TestCaseVersionService.GetHead(project, user, item.ID);
            if (head is null || head.ID != request.ExpectedHead || head.PredecessorID != request.UndoRevision
                || head.CreatedByUserID != user.ID || !head.Note.StartsWith(TableSaveNote, StringComparison.Ordinal))
                return LibraryTableResult.Reject(request.Id, "Conflict");
            return UndoFields(item, head, request.UndoRevision);
        });

    /// <summary>
    /// Returns the predecessor id only for a table save. For example, if the client expected head A
    /// and the saved revision B has predecessor A, undo to A is offered. If B's predecessor is C
    /// because another save came in between, nothing is offered.
    /// </summary>
    static string AvailableUndo(TestCaseRevision revision, string previous)
        => revision is not null && revision.Note.StartsWith(TableSaveNote, StringComparison.Ordinal)
            && !string.IsNullOrEmpty(revision.PredecessorID)
            && (previous.Length == 0 || revision.PredecessorID == previous)
            ? revision.PredecessorID : null;
    TestCase FindWritable(int id)
    {
        // Returns null both for a missing case and for one the user may not write.
        var item = project.TestCaseManager.GetTestCaseByID(id);
        return item is null || !CanWrite(item) ? null : item;
    }

    /// <summary>
    /// LockException becomes Locked, and version exceptions map to Forbidden, Conflict or Invalid
    /// by code. Any other exception is logged as an error and reported as Failed. The finally block
    /// invalidates the cache on every exit, including success.
    /// </summary>
    LibraryTableResult RunMutation(int id, Func<LibraryTableResult> mutation)
    {
        try { return mutation(); }
        catch (LockException ex) { logger.LogDebug(ex, "Library table row {CaseId} is locked.", id); return LibraryTableResult.Reject(id, "Locked"); }
        catch (TestCaseVersionException ex)
        {
            logger.LogDebug(ex, "Library table revision rejected for row {CaseId}: {Code}.", id, ex.Code);
            return LibraryTableResult.Reject(id, ex.Code switch
            {
                "Forbidden" or "NotFound" or "QuickTestExcluded" => "Forbidden",
                "Conflict" or "RestoreBlocked" => "Conflict",
                _ => "Invalid",
            });
        }
        catch (Exception ex) { logger.LogError(ex, "Library table mutation failed for row {CaseId}.", id); return LibraryTableResult.Reject(id, "Failed"); }
        finally { project.DataQuerier.CacheManager.InvalidateData(); }
    }

    // The first rejected field aborts the save; the transaction commits only when none are rejected.
    string Apply(TestCase item, LibraryTableRow row, Dictionary<string, JToken> values)
    {
        // Every value is checked before anything is written. Text fields then go to the case and
        // the single variant, and attributes are saved last.
        var text = new Dictionary<string, string>(StringComparer.Ordinal);
        var attributes = new List<TestLibraryPromotedAttributeInput>();
        foreach (var (key, token) in values)
        {
            if (!row.Editable.Contains(key, StringComparer.Ordinal)) return row.Locked.ContainsKey(key) ? "Locked" : "Invalid";
            if (!TryInput(key, token, out var raw)) return "Invalid";
            // "Attr12" gives field id 12; the key was already matched against the editable list,
            // which contains only AttributeKey output.
            if (key.StartsWith("Attr", StringComparison.Ordinal))
                attributes.Add(new(int.Parse(key.AsSpan(4), CultureInfo.InvariantCulture), raw));
            else text[key] = raw;
        }
        if (text.TryGetValue("Title", out var title))
        {
            // Same title rule as Create: not blank and at most 500 characters after trimming.
            if (string.IsNullOrWhiteSpace(title) || title.Trim().Length > 500) return "Invalid";
            item.Title = title.Trim();
        }
        if (text.TryGetValue("Description", out var description)) item.DescriptionRaw = EncodeText(description);
        // TryInput already accepted only plain digits that fit an int, so Parse succeeds; "90"
        // becomes 1 minute 30 seconds.
        if (text.TryGetValue("DurationSeconds", out var seconds)) item.EstimatedDuration = TimeSpan.FromSeconds(int.Parse(seconds, CultureInfo.InvariantCulture));
        // One Store call covers all case-level fields, and it runs only if one of them was edited.
        if (text.ContainsKey("Title") || text.ContainsKey("Description") || text.ContainsKey("DurationSeconds")) item.Store();
        if (text.ContainsKey("Prerequisites") || text.ContainsKey("Steps") || text.ContainsKey("Expected"))
        {
            // Single throws unless there is exactly one variant. ProjectRow locks these keys
            // unless exactly one variant exists.
            var variant = item.Variants.Single();
            if (text.TryGetValue("Prerequisites", out var prerequisites)) variant.PrerequisitesDescriptionRaw = EncodeText(prerequisites);
            if (text.TryGetValue("Steps", out var steps)) variant.TestStepsDescriptionRaw = EncodeText(steps);
            if (text.TryGetValue("Expected", out var expected)) variant.ExpectedResultsDescriptionRaw = EncodeText(expected);
            variant.Store();
        }
        return SaveAttributes(item, attributes);
    }
    /// <summary>
    /// The text is encoded for HTML only when the project's editor mode is HTML.
    /// </summary>
    string EncodeText(string value) => LibraryTableText.Encode(value, project.Settings.TextEditorMode == SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.TextEditorMode.HTML);
    // Text and choice values arrive as strings.
    static bool TryInput(string key, JToken token, out string value)
    {
        // Accepts an integer or a string token made only of digits: 90 and "90" pass, while "-5",
        // "1.5" and a float token fail.
        if (key == "DurationSeconds")
        {
            value = token?.ToString() ?? "";
            return token?.Type is JTokenType.Integer or JTokenType.String
                && int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out _);
        }
        // Integer, boolean and date tokens for attributes become invariant strings: true becomes
        // "true" and a date becomes "yyyy-MM-dd". Other tokens must be strings.
        if (key.StartsWith("Attr", StringComparison.Ordinal)
            && token is JValue attribute
            && (attribute.Type is JTokenType.Integer or JTokenType.Boolean or JTokenType.Date))
        {
            value = attribute.Type switch
            {
                JTokenType.Boolean => attribute.Value<bool>() ? "true" : "false",
                JTokenType.Date => attribute.Value<DateTime>().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                _ => Convert.ToString(attribute.Value, CultureInfo.InvariantCulture) ?? "",
            };
            return true;
        }
        return TryString(token, out value) && value.Length <= MaxTextLength;
    }
    /// <summary>
    /// A null token or a JSON null reads as "" and succeeds; a string returns its value; any other
    /// token type fails.
    /// </summary>
    static bool TryString(JToken token, out string value)
    {
        value = token is { Type: JTokenType.String } ? token.Value<string>() ?? "" : "";
        return token is null || token.Type is JTokenType.String or JTokenType.Null;
    }

    // Depth and filter-count limits turn malformed DevExtreme descriptors into invalid requests.
    internal LibraryTablePage Page(int unitId, TestUnit scope, bool includeDescendants, DataSourceLoadOptionsBase options)
    {
        // Returns null for a negative Skip, a Take outside 0 to 100, or more than 16 sort entries.
        if (options.Skip < 0 || options.Take is < 0 or > 100 || options.Sort is { Length: > 16 }) return null;
        var columns = new Dictionary<string, LibraryTableColumn>(StringComparer.Ordinal);
        var items = new List<TestCase>();
        // Columns come from the first non-quick case of each unit, and the first definition of a
        // key wins.
        foreach (var unit in EnumerateUnits(unitId, scope, includeDescendants))
        {
            var cases = unit.GetChildTestCasesAC(user);
            items.AddRange(cases);
            var first = cases.FirstOrDefault(item => !item.IsQuick);
            if (first is not null) foreach (var field in GetAttributes(first))
            {
                var key = AttributeKey(field.ID);
                columns.TryAdd(key, CreateColumn(key, field));
            }
        }
        // Allowed fills this set while sort and filter are checked; Index runs later, so it
        // computes only the keys that were named.
        var requested = new HashSet<string>(StringComparer.Ordinal);
        // Builds a light dynamic row with Id and only the requested keys, so DevExtreme can filter
        // and sort without full projections. Taking two variants is enough to tell whether there
        // is exactly one.
        ExpandoObject Index(TestCase item)
        {
            var row = new ExpandoObject();
            var values = (IDictionary<string, object>)row;
            values["Id"] = item.ID;
            var variants = requested.Overlaps(["Prerequisites", "Steps", "Expected"]) && !item.IsQuick
                ? item.Variants.Take(2).ToArray() : [];
            var variant = variants.Length == 1 ? variants[0] : null;
            var lastChange = requested.Overlaps(["ModifiedAt", "ModifiedBy"])
                ? LastTableChange(item) : null;
            var attributes = requested.Any(key => key.StartsWith("Attr", StringComparison.Ordinal))
                ? GetAttributes(item).ToDictionary(field => AttributeKey(field.ID), StringComparer.Ordinal) : null;
            // An attribute key that the case does not have yields null for that row.
            foreach (var key in requested) values[key] = key switch
            {
                "Number" => item.HeadingNumber,
                "Title" => item.Title,
                "Description" => Plain(item.IsQuick ? null : item.GetDescription()),
                "Prerequisites" => Plain(variant?.GetPrerequisitesDescription()),
                "Steps" => Plain(variant is { HasManagedTestSteps: false } ? variant.GetTestStepsDescription() : null),
                "Expected" => Plain(variant is { HasManagedExpectedResults: false } ? variant.GetExpectedResultsDescription() : null),
                "DurationSeconds" => (int)item.EstimatedDuration.TotalSeconds,
                "Unit" => item.TestUnit?.Title ?? "",
                "ModifiedAt" => lastChange is { DateModified.Year: >= 1900 } ? lastChange.DateModified : null,
                "ModifiedBy" => lastChange?.UserModified?.NameIntelli ?? "",
                _ => attributes?.GetValueOrDefault(key) is { } field
                    ? AttributeValue(AttributeKind(field.FieldType.DeclaredName()), ((IAttributeAware)item).GetAttribute(field)?.Value ?? "") : null,
            };
            return row;
        }
        // Takes the newest DateModified across the variants, the attribute values and the case
        // itself, in the same way as the ModifiedAt value in ProjectRow.
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase LastTableChange(TestCase item)
        {
            var changes = (item.IsQuick
                    ? (IEnumerable<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase>)[]
                    : item.Variants.Cast<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase>())
                .Concat(GetAttributes(item).Select(field => ((IAttributeAware)item).GetAttribute(field)).OfType<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase>())
                .Append(item);
            return changes.MaxBy(value => value.DateModified) ?? item;
        }
        // Text that cannot be read as plain text becomes "", so it matches no contains filter.
        static string Plain(string input) => LibraryTableText.TryRead(input, out var text) ? text : "";
        // Accepts a condition [field, op, scalar], a negation ["!", nested] or a group. For
        // example, ["Title","contains","x"] passes, while the short form ["Title","x"] fails. Any
        // depth beyond 8, list with more than 63 elements or total above 65 checked lists is
        // rejected.
        static bool ReadFilter(IList filter, Func<string, bool> selector, ref int count, int depth)
        {
            if (filter is null || filter.Count == 0) return true;
            // The count is shared by ref across the whole recursion, so it limits the total size
            // of the filter and not just one branch.
            if (depth > 8 || filter.Count > 63 || ++count > 65) return false;
            return filter[0] is string f && f != "!"
                ? filter.Count == 3 && selector(f) && filter[1] is string op && op is "=" or "<>" or "<" or ">" or "<=" or ">=" or "contains" or "endswith" or "notcontains" or "startswith"
                    && filter[2] is not IList and not IDictionary
                : filter[0] is string negation && negation == "!" ? filter.Count == 2 && filter[1] is IList nested && ReadFilter(nested, selector, ref count, depth + 1)
                : ReadGroup(filter, selector, ref count, depth);
        }
        // A group alternates expressions and "and" or "or": [[...],"and",[...]] has 3 elements and
        // passes, while any even-length group fails.
        static bool ReadGroup(IList filter, Func<string, bool> selector, ref int count, int depth)
        {
            if (filter.Count % 2 == 0) return false;
            for (var i = 0; i < filter.Count; i++)
            {
                if (i % 2 == 0 && (filter[i] is not IList part || !ReadFilter(part, selector, ref count, depth + 1))) return false;
                if (i % 2 == 1 && filter[i] is not "and" and not "or") return false;
            }
            return true;
        }
        var allowedFilterCount = 0;
        // Sort keys are checked before the filter and register their keys through Allowed. If a
        // sort key fails, the filter is not read.
        if ((options.Sort?.Any(sort => !Allowed(sort.Selector)) ?? false)
            || !ReadFilter(options.Filter, Allowed, ref allowedFilterCount, 0))
            return null;
        // A Take of 0 means the default page size of 50.
        var take = options.Take == 0 ? 50 : options.Take;
        // Without sort or filter keys, paging applies directly to the load order and the total is
        // the number of cases.
        var loadedTotal = items.Count;
        var visible = items.Skip(options.Skip).Take(take);
        bool Allowed(string key)
        {
            if (key is null || (!IndexFields.Contains(key) && !columns.ContainsKey(key))) return false;
            requested.Add(key);
            return true;
        }
        // When keys were named, the loader filters, sorts and pages the index rows with
        // lower-cased string comparisons and reports the filtered total.
        if (requested.Count > 0)
        {
            var indexes = items.Select(Index);
            var page = DataSourceLoader.Load(indexes, new DataSourceLoadOptionsBase
            {
                Skip = options.Skip, Take = take, Sort = options.Sort, Filter = options.Filter,
                RequireTotalCount = true, SortByPrimaryKey = false, StringToLower = true,
            });
            var byId = items.ToDictionary(item => item.ID);
            // The page's Ids map back to the loaded cases, so full rows are projected only for the
            // visible page.
            visible = page.data.Cast<IDictionary<string, object>>().Select(row => byId[(int)row["Id"]]);
            loadedTotal = page.totalCount;
        }
        // Create is offered only when a scope unit is present and the user may create cases in it.
        return new([.. ProjectRows(visible)], [.. columns.Values], scope is not null && CanCreate(scope), loadedTotal, scope?.Title ?? "");
    }

    // Rolls back the exact current head; the wire row must still match before touching fields.
    LibraryTableResult UndoFields(TestCase item, TestCaseRevision head, string previousId)
    {
        using var transaction = new TestLibraryEditTransaction(project);
        using var revision = TestCaseVersionService.BeginChange(item, user, head.ID, null, TableUndoNote);
        var snapshot = TestCaseVersionService.Get(project, user, item.ID, previousId).Snapshot;
        var current = ProjectRow(item, head.ID);
        var values = new Dictionary<string, JToken>(StringComparer.Ordinal);
        var fields = GetAttributes(item).ToDictionary(field => AttributeKey(field.ID), StringComparer.Ordinal);
        // The text after the save prefix is the sorted, comma-joined list of keys written by
        // SaveExisting.
        foreach (var key in head.Note[TableSaveNote.Length..].Split(','))
        {
            if (!current.Editable.Contains(key, StringComparer.Ordinal)
                || !TryUndoValue(head.Snapshot, key, fields.GetValueOrDefault(key), out var from)
                || !TryUndoValue(snapshot, key, fields.GetValueOrDefault(key), out var to)
                || !JToken.DeepEquals(from, CurrentValue(current, key)))
                return LibraryTableResult.Reject(item.ID, "Conflict");
            // Keys whose old and new values are already equal are left out. If none differ, the
            // revision is still completed and committed with no field writes.
            if (!JToken.DeepEquals(from, to)) values.Add(key, to);
        }
        var rejection = Apply(item, current, values);
        if (rejection is not null) return LibraryTableResult.Reject(item.ID, rejection);
        revision.Complete();
        var row = ProjectRow(FindWritable(item.ID) ?? item, revision.Revision?.ID);
        transaction.Commit();
        return LibraryTableResult.Saved(row, null);
    }
    /// <summary>
    /// An attribute uses its value from the snapshot, or the field's expanded default, converted by
    /// kind. Text fields need snapshot content readable as plain text, and variant fields need
    /// exactly one variant in the snapshot. Any other case returns false, which UndoFields treats
    /// as a Conflict.
    /// </summary>
    static bool TryUndoValue(TestCaseVersionSnapshot snapshot, string key, SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field, out JToken value)
    {
        var variant = snapshot.Variants.Length == 1 ? snapshot.Variants[0] : null;
        if (field is not null)
        {
            var saved = snapshot.Attributes.FirstOrDefault(candidate => candidate.ID == field.ID);
            var attributeValue = saved?.Value ?? field.FieldInfo.DefaultValueExpanded;
            // A Number value that cannot be parsed becomes a JSON null, which matches CurrentValue
            // for the same stored text.
            value = JToken.FromObject(AttributeValue(AttributeKind(field.FieldType.DeclaredName()), attributeValue ?? "") ?? JValue.CreateNull());
            return true;
        }
        if (key == "Title") { value = new JValue(snapshot.Title); return true; }
        // The duration is widened to long so that JToken.DeepEquals matches the long that
        // CurrentValue produces.
        if (key == "DurationSeconds") { value = new JValue((long)snapshot.EstimatedDurationSeconds); return true; }
        var raw = key switch
        {
            "Description" => snapshot.DescriptionHtml,
            "Prerequisites" => variant?.PrerequisitesHtml,
            "Steps" => variant?.StepsHtml,
            "Expected" => variant?.ExpectedHtml,
            _ => null,
        };
        if (raw is not null && LibraryTableText.TryRead(raw, out var plain))
        {
            value = new JValue(plain);
            return true;
        }
        value = JValue.CreateNull();
        return false;
    }
    /// <summary>
    /// Produces the same token shapes as TryUndoValue, so the comparison in UndoFields compares
    /// like with like. Attribute values come from the row as an int, a bool, a string or null.
    /// </summary>
    static JToken CurrentValue(LibraryTableRow row, string key) => key switch
    {
        "Title" => new JValue(row.Title),
        "Description" => new JValue(row.Description),
        "Prerequisites" => new JValue(row.Prerequisites),
        "Steps" => new JValue(row.Steps),
        "Expected" => new JValue(row.Expected),
        "DurationSeconds" => new JValue((long)row.DurationSeconds),
        _ => JToken.FromObject(row.Values.GetValueOrDefault(key) ?? JValue.CreateNull()),
    };
}
