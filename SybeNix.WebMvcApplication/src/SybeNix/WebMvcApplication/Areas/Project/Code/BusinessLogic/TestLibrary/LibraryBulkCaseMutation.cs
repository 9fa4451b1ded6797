/*
 * Runs one test case through a bulk job in three calls. Inspect reads the case and reports a
 * status ("unavailable", "denied", "invalid", "unchanged" or "ready") along with the head revision
 * and a state string. Apply takes that inspection, passes its revision to a version change scope
 * and performs a move, an attribute write, a variant addition or a review start. Undo takes the
 * entry returned by Apply and restores the move or attribute value. Failures surface as
 * LibraryBulkException with a short code. The three service instances are static and shared by
 * every call.
 */
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// One case of a bulk job: its current state, the change itself and the undo of a move or an
/// attribute value. Variant and review changes have no undo.
/// </summary>
internal static class LibraryBulkCaseMutation
{
    /// <summary>
    /// Each service is built with its default constructor, so Reviews takes dates from the system
    /// time provider.
    /// </summary>
    private static readonly TestLibraryStructureService Structure = new();
    private static readonly TestLibraryVariantService Variants = new();
    private static readonly ReviewWorkflowService Reviews = new();

    /// <summary>
    /// Status "ready" when the change would alter the case; State describes what the action looks
    /// at, so a later inspection tells whether the case changed in between.
    /// </summary>
    internal static LibraryBulkInspection Inspect(Project project, User user, int caseId, LibraryBulkRequest request)
    {
        // A missing case and a hidden case both report "unavailable" with an empty title, so they
        // cannot be told apart.
        var item = project.TestCaseManager.GetTestCaseByID(caseId);
        if (item is null || !new TestCaseTreeController(project, user).CanViewTestCase(item))
            return new LibraryBulkInspection(caseId, string.Empty, "unavailable");
        var title = item.Title ?? string.Empty;
        // Write access is checked only after visibility, so a case the user cannot see never
        // reports "denied".
        if (!TestCaseVersionService.CanWrite(project, user, item))
            return new LibraryBulkInspection(caseId, title, "denied");

        string state;
        string status;
        switch (request.Action)
        {
            case "move":
            case "archive":
                // Move and archive share one check. The state is the current unit ID, such as
                // "17". With the case in unit 17, target 17 gives "unchanged" and target 23 gives
                // "ready".
                var target = project.TestUnitManager.GetTestUnitByID(request.TargetUnitId);
                state = item.TestUnitID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                status = target is null || !new TestUnitTreeController(project, user).CanViewTestUnit(target) ? "invalid"
                    : target.ID == item.TestUnitID ? "unchanged" : "ready";
                break;
            case "attribute":
                // The state is the current value, or empty when the attribute is absent. An absent
                // attribute reports "ready" even for an empty requested value, because Apply would
                // create it.
                state = item.GetAttribute(request.AttributeName, false)?.Value ?? string.Empty;
                status = string.IsNullOrWhiteSpace(request.AttributeName) ? "invalid"
                    : item.GetAttribute(request.AttributeName, false) != null && state == request.AttributeValue ? "unchanged" : "ready";
                break;
            case "variant":
                // Each variant's sorted value IDs are joined with ",", and the keys are then
                // sorted ordinally and joined with ";". For example, variants {3,1} and {5} give
                // "1,3;5", and a request for [1,3] is "unchanged".
                state = string.Join(";", item.Variants.Select(VariantKey).Order(StringComparer.Ordinal));
                status = request.VariantValueIds.Length == 0 ? "invalid"
                    : item.Variants.Any(x => VariantKey(x) == string.Join(",", request.VariantValueIds.Order())) ? "unchanged" : "ready";
                break;
            default:
                // Any action not named above is treated as the review action.
                state = item.ReviewState.DeclaredName();
                status = !project.Settings.ReviewSettings.EnableReview ? "invalid"
                    : item.ReviewState == ReviewItemState.ForReview ? "unchanged" : "ready";
                break;
        }

        return new LibraryBulkInspection(caseId, title, status, TestCaseVersionService.Head(project, user, caseId), state);
    }

    internal static LibraryBulkChange Apply(Project project, User user, LibraryBulkRequest request, LibraryBulkInspection prior)
    {
        // Apply uses only CaseId and Revision from the inspection and does not repeat its
        // permission or status checks.
        var item = project.TestCaseManager.GetTestCaseByID(prior.CaseId) ?? throw new LibraryBulkException("unavailable");
        LibraryBulkUndo? undo = null;
        // Complete(true) is reached only when every step succeeds. A throw skips it and goes
        // straight to disposal.
        using (var scope = TestCaseVersionService.BeginChange(item, user, prior.Revision))
        {
            switch (request.Action)
            {
                case "move":
                case "archive":
                    var previousUnit = item.TestUnit;
                    // The old position is read before the move changes the children. It is -1 when
                    // the case is not found among them, and the undo clamps that to 0.
                    var previousIndex = previousUnit.ChildTestCases.Select(x => x.ID).ToList().IndexOf(item.ID);
                    var target = project.TestUnitManager.GetTestUnitByID(request.TargetUnitId) ?? throw new LibraryBulkException("invalid");
                    Expect(Structure.MoveTestCase(project, user, item, target).Code == TestLibraryStructureCode.Succeeded);
                    // A positive AppliedUnitId is what Undo uses to recognise a move entry.
                    undo = new LibraryBulkUndo(item.ID, string.Empty, previousUnit.ID, target.ID, null!, 0, string.Empty, Math.Max(previousIndex, 0));
                    break;
                case "attribute":
                    var attribute = item.GetAttribute(request.AttributeName, false);
                    // The snapshot is taken before the value is overwritten. It stays null when
                    // the attribute did not exist, which tells Undo to delete it.
                    var previous = attribute is null ? null
                        : new TestLibraryObjectAttributeInput(attribute.ID, (int)attribute.AttributeStyleFieldID, attribute.UICategoryName ?? string.Empty, attribute.Name ?? string.Empty, attribute.Value ?? string.Empty, attribute.Entail);
                    if (attribute is null)
                    {
                        attribute = project.AttributeManager.CreateNewAttribute();
                        attribute.ObjectID = item.ID;
                        attribute.ObjectType = item.TableName;
                        attribute.Name = request.AttributeName.Trim();
                    }

                    attribute.Value = request.AttributeValue;
                    attribute.Store();
                    // AppliedUnitId 0 marks this as an attribute entry, and attribute.ID is read
                    // after Store.
                    undo = new LibraryBulkUndo(item.ID, string.Empty, 0, 0, previous!, attribute.ID, request.AttributeValue);
                    break;
                case "variant":
                    // Existing variants are passed back as they are, and the new one is added with
                    // no ID and not primary, while the current primary ID (or 0) is kept. This
                    // change has no undo.
                    var inputs = item.Variants.Select(x => new TestLibraryVariantInput(x.ID, x.IsPrimary, x.TestVariantValueIDs)).ToList();
                    inputs.Add(new TestLibraryVariantInput(null, false, request.VariantValueIds));
                    Expect(Variants.Replace(project, user, item, inputs, item.PrimaryVariant?.ID ?? 0).Code == TestLibraryVariantCode.Succeeded);
                    break;
                default:
                    // A group ID of 0 or less is passed as null, so Start uses the item's stored
                    // positive group or the project default.
                    Expect(Reviews.Start(project, user, "case", item.ID, request.ReviewGroupId > 0 ? request.ReviewGroupId : null).Code == ReviewWorkflowCode.Succeeded);
                    break;
            }

            scope.Complete(true);
        }

        // The revision read after the scope closes is stamped into the undo entry, so Undo opens
        // its scope at the revision this change produced. Variant and review changes return no
        // undo.
        var revision = TestCaseVersionService.Head(project, user, item.ID);
        return new LibraryBulkChange(revision, undo is null ? null : undo with { Revision = revision });
    }

    /// <summary>
    /// Restores the unit and position or the attribute value from before the change; refused when
    /// the case no longer shows what the change left.
    /// </summary>
    internal static string Undo(Project project, User user, LibraryBulkUndo entry)
    {
        var item = project.TestCaseManager.GetTestCaseByID(entry.CaseId) ?? throw new LibraryBulkException("unavailable");
        using (var scope = TestCaseVersionService.BeginChange(item, user, entry.Revision))
        {
            if (entry.AppliedUnitId > 0)
            {
                var unit = project.TestUnitManager.GetTestUnitByID(entry.PreviousUnitId) ?? throw new LibraryBulkException("unavailable");
                // The undo is refused as "conflict" when the case has left the unit the change
                // moved it to.
                Expect(item.TestUnitID == entry.AppliedUnitId);
                Expect(Structure.MoveTestCase(project, user, item, unit, entry.PreviousSiblingIndex).Code == TestLibraryStructureCode.Succeeded);
            }
            else
            {
                var attribute = project.AttributeManager.GetAttributeByID(entry.AppliedAttributeId);
                // The attribute must still hold exactly the value the change wrote; otherwise the
                // undo is refused.
                Expect(attribute != null && attribute.Value == entry.AppliedValue);
                if (entry.PreviousAttribute is null)
                {
                    // Expect has already ensured the attribute is not null here.
                    attribute!.Delete();
                }
                else
                {
                    attribute!.Value = entry.PreviousAttribute.Value;
                    attribute.Store();
                }
            }

            scope.Complete(true);
        }

        return TestCaseVersionService.Head(project, user, item.ID);
    }

    /// <summary>
    /// Sorting makes the key independent of ID order, so IDs 3 and 1 give "1,3".
    /// </summary>
    private static string VariantKey(TestCaseVariant variant) => string.Join(",", variant.TestVariantValueIDs.Order());

    private static void Expect(bool condition)
    {
        // Every failed expectation reports the same code, "conflict".
        if (!condition) throw new LibraryBulkException("conflict");
    }
}
