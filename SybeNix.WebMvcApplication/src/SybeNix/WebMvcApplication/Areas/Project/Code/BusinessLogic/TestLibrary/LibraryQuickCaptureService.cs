/*
 * Previews or commits a quick-capture batch under a test library parent unit. Execute parses the
 * input, checks the user and the create permissions, and for checklists picks the first text field
 * of the parent's default quick style. It then hashes the normalized request into a fingerprint.
 * Preview writes nothing and returns counts, case titles and that fingerprint. Commit requires the
 * same fingerprint, so a preview must come first and nothing may change between the calls. It then
 * creates units, cases or checklist rows inside a mutation scope that is completed only when every
 * step succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;

public sealed class LibraryQuickCaptureService {
    private readonly TestLibraryCreateService create = new();

    public LibraryQuickCaptureResult Preview(Project project, User user, LibraryQuickCaptureInput input)
        => Execute(project, user, input, false, null);

    public LibraryQuickCaptureResult Commit(Project project, User user, LibraryQuickCaptureInput input, string fingerprint)
        => Execute(project, user, input, true, fingerprint);

    private LibraryQuickCaptureResult Execute(Project project, User user, LibraryQuickCaptureInput input, bool commit, string fingerprint) {
        var batch = LibraryQuickCaptureBatch.Parse(input);
        if (batch.Error != null) return LibraryQuickCaptureResult.Fail(batch.Error);
        if (input.ParentUnitId <= 0 || user.ID <= 0 || !user.IsActive) return LibraryQuickCaptureResult.Fail("Denied");

        // The scope exists only on commit and also serves as the flag guarding the writes below;
        // an early return leaves it uncompleted.
        using var scope = commit ? new TestCaseMutationScope(project) : null;
        var parent = project.TestUnitManager.GetTestUnitByID(input.ParentUnitId);
        if (
            parent is null || parent.IsEmpty ||
            !create.CanCreateTestCase(project, user, parent, batch.Checklist) ||
            batch.UnitCount > 0 && !create.CanCreateTestUnit(project, user, parent)
        ) return LibraryQuickCaptureResult.Fail("Denied");

        var style = batch.Checklist ? parent.EffectiveDefaultQuickStyleForNewTestCases : null;
        var field = style == null ? null : TestLibraryQuickRowsViewModelHelper.GetInputFields(style)
            .FirstOrDefault(static field => field.FieldType is QuickStyleFieldType.TEXT or QuickStyleFieldType.TEXTAREA);
        if (batch.Checklist && field == null) return LibraryQuickCaptureResult.Fail("MissingTextField");

        // Everything that shapes what gets written is hashed, so a changed parent, style, field,
        // title or line makes Commit fail with StalePreview.
        var fingerprintInput = new {project.UniqueID, UserID = user.ID, ParentUnitId = input.ParentUnitId, batch.Checklist, batch.Title, batch.Lines, StyleID = style?.ID, FieldID = field?.ID};
        var bytes = JsonSerializer.SerializeToUtf8Bytes(fingerprintInput);
        var foundFingerprint = Convert.ToHexString(SHA256.HashData(bytes));
        if (commit && !string.Equals(fingerprint, foundFingerprint, StringComparison.Ordinal)) return LibraryQuickCaptureResult.Fail("StalePreview");

        var firstID = 0;
        string firstKind = null;
        var caseIDs = new List<int>(batch.CaseCount);

        if (scope != null) {
            if (batch.Checklist) {
                var created = create.CreateTestCase(project, user, parent, batch.Title, true).Item;
                if (created == null) return LibraryQuickCaptureResult.Fail("NothingCreated");
                StoreRows(project, created.PrimaryVariant, field, batch.Lines);
                firstID = created.ID;
                firstKind = "case";
                caseIDs.Add(created.ID);
            } else {
                // Stack holds the current ancestor for each depth: index 0 is the parent, and
                // index d+1 is the latest unit at depth d. The parser lets a line go only one
                // level deeper than a unit before it, so stack[line.Depth] always exists.
                var stack = new List<TestUnit>{parent};
                foreach (var line in batch.Lines) {
                    var parentAtDepth = stack[line.Depth];
                    DBObjectBase item;
                    if (line.IsUnit) {
                        var created = create.CreateTestUnit(project, user, parentAtDepth, line.Text).Item;
                        if (created == null) return LibraryQuickCaptureResult.Fail("Denied");
                        // Drops entries from an earlier branch before pushing. For example, with
                        // stack [parent, A, B], a new unit at depth 0 truncates it to [parent] and
                        // leaves [parent, C].
                        stack.RemoveRange(line.Depth + 1, stack.Count - line.Depth - 1);
                        stack.Add(created);
                        item = created;
                    } else {
                        var created = create.CreateTestCase(project, user, parentAtDepth, line.Text, false).Item;
                        if (created == null) return LibraryQuickCaptureResult.Fail("Denied");
                        caseIDs.Add(created.ID);
                        item = created;
                    }
                    // Keeps the first created item, unit or case, for the result.
                    firstID = firstKind == null ? item.ID : firstID;
                    firstKind ??= line.IsUnit ? "unit" : "case";
                }
            }
            scope.Complete();
        }
        // Titles are returned only for a preview.
        var titles = commit ? Array.Empty<string>() : batch.Checklist ? new[]{batch.Title}
            : batch.Lines.Where(static line => !line.IsUnit).Select(static line => line.Text).ToArray();
        return new LibraryQuickCaptureResult(null, batch.UnitCount, batch.CaseCount, batch.RowCount, foundFingerprint, firstID, firstKind, caseIDs.ToArray(), titles);
    }

    /// <summary>
    /// Creates one quick row per line in line order, storing each row before EnsureCells, then
    /// writes the normalized line text into the cell of the chosen text field.
    /// </summary>
    private static void StoreRows(Project project, TestCaseVariant variant, QuickStyleField field, LibraryQuickCaptureLine[] lines) {
        for (var row = 0; row < lines.Length; row++) {
            var quickRow = project.TestCaseManager.CreateNewTestCaseQuickRow();
            quickRow.Variant = variant;
            quickRow.OrderPosition = row;
            quickRow.Store();
            quickRow.EnsureCells();
            // Throws if the style field has no cell on the row; inside the commit this propagates,
            // so Complete is never reached.
            var cell = quickRow.Cells.GetCellForStyleField(field) ?? throw new InvalidOperationException("Quick capture text field no longer exists.");
            var text = TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(field, lines[row].Text);
            cell.Value = text;
            cell.ValueRaw = text;
            cell.Store();
        }
    }
}
