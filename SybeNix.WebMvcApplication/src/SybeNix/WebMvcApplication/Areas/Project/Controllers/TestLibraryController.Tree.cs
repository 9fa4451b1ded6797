/*
 * The tree endpoints find items by a kind string and an id through FindLibraryItem, hand them to
 * StructureService, and turn the TestLibraryStructureCode that comes back into JSON through
 * StructureResult. Succeeded and Unchanged both answer IsSuccess. Delete and paste work through a
 * list and stop at the first failing item, and nothing here undoes the items already handled.
 * WithLibraryUser only resolves the project and the user, so refusals come back from the services
 * as codes such as Denied.
 */
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The library page's tree (IndexTreePartial) and what its keys, menus and dragging do: move up and down, delete,
/// copy or cut and paste, drop, the quick capture dialog's preview and commit; and the case page's dependency picker.
/// </summary>
public sealed partial class TestLibraryController
{
    /// <summary>
    /// Case variants are included as tree items as well as units and cases.
    /// </summary>
    [HttpGet("tree")]
    [Produces("application/json")]
    public IActionResult Tree() => WithLibraryUser((project, user) =>
        Json(new TestLibraryTreeViewModelHelper(project, user).CreateTreeItems(includeCaseVariants: true)));

    /// <summary>
    /// The direction is parsed before any reorder, so a value that cannot be parsed answers 400 and
    /// changes nothing. Any item that is not a TestUnit is cast to TestCase.
    /// </summary>
    [HttpPost("item/move")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult MoveItem([FromBody] TestLibraryItemMoveRequest request) =>
        WithEditorItem(request?.ItemKind, request?.Id ?? 0, (project, user, item) =>
            !TestLibraryStructureService.TryParseDirection(request!.Direction, out var direction)
                ? BadRequest()
                : StructureResult(item is TestUnit unit
                    ? StructureService.ReorderTestUnit(project, user, unit, direction).Code
                    : StructureService.ReorderTestCase(project, user, (TestCase)item, direction).Code, item));

    /// <summary>
    /// The items go to the trash one after the other; the first refusal ends the request.
    /// </summary>
    [HttpPost("items/delete")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult DeleteItems([FromBody] TestLibraryItemsActionRequest request) => WithLibraryUser((project, user) =>
    {
        // A null request or a null Items list gives an empty loop, and the answer is IsSuccess
        // true.
        foreach (var entry in request?.Items ?? [])
        {
            object? item = FindLibraryItem(project, entry.ItemKind, entry.Id);
            // An unknown kind or id ends the request here, leaving earlier deletions in place.
            if (item is null) return JsonError(WebUiRes.UiTheTargetItemWasNotFound_E228575C);
            // FindLibraryItem returns only units or cases, so the cast in the else branch holds.
            var code = item is TestUnit unit ? StructureService.DeleteTestUnit(project, user, unit).Code : StructureService.DeleteTestCase(project, user, (TestCase)item).Code;
            // Unchanged counts as success. Any other code stops the loop and is answered through
            // StructureResult.
            if (code is not (TestLibraryStructureCode.Succeeded or TestLibraryStructureCode.Unchanged)) return StructureResult(code, item);
        }
        return Json(new { IsSuccess = true });
    });

    /// <summary>
    /// Copies ("copy") or moves ("cut") units and cases into a unit; units also to the library's top level (0).
    /// </summary>
    [HttpPost("items/paste")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult PasteItems([FromBody] TestLibraryPasteManyRequest request) => WithLibraryUser((project, user) =>
    {
        // A null request makes the lifted comparison false, and so does an id of 0 or less. In
        // both cases target stays null, which means the top level.
        TestUnit? target = request?.TargetUnitId > 0 ? project.TestUnitManager.GetTestUnitByID(request.TargetUnitId) : null;
        // Because && binds tighter than ||, this rejects a missing request, or a positive target
        // id that matches no unit.
        if (request is null || request.TargetUnitId > 0 && target is null) return JsonError(WebUiRes.UiTheTargetItemWasNotFound_E228575C);
        // The match is exact and case-sensitive. Any other value, null included, copies.
        bool cut = request.Operation == "cut";
        foreach (var entry in request.Items)
        {
            object? item = FindLibraryItem(project, entry.SourceItemKind, entry.SourceId);
            if (item is null) return JsonError(WebUiRes.UiTheTargetItemWasNotFound_E228575C);
            // A case cannot go to the top level. Rejecting it here is what makes the target! in
            // the case arms below hold.
            if (item is TestCase && target is null) return StructureResult(TestLibraryStructureCode.InvalidTarget, item);
            // The discard arm covers the remaining (TestCase, false) pair, which is a copy.
            var code = (item, cut) switch
            {
                (TestUnit unit, true) => StructureService.MoveTestUnit(project, user, unit, target).Code,
                (TestUnit unit, false) => StructureService.CopyTestUnit(project, user, unit, target).Code,
                (TestCase testCase, true) => StructureService.MoveTestCase(project, user, testCase, target!).Code,
                _ => StructureService.CopyTestCase(project, user, (TestCase)item, target!).Code
            };
            // Same rule as in delete: the first code that is not a success ends the request.
            if (code is not (TestLibraryStructureCode.Succeeded or TestLibraryStructureCode.Unchanged)) return StructureResult(code, item);
        }
        return Json(new { IsSuccess = true });
    });

    /// <summary>
    /// A dragged row dropped into a unit, or before or after a row of its own kind.
    /// </summary>
    [HttpPost("item/drop")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult DropItem([FromBody] TestLibraryDragDropRequest request) => WithLibraryUser((project, user) =>
    {
        // A missing request gives a null kind and id 0, so both lookups fail and the answer is not
        // found.
        object? source = FindLibraryItem(project, request?.SourceItemKind, request?.SourceId ?? 0);
        object? target = FindLibraryItem(project, request?.TargetItemKind, request?.TargetId ?? 0);
        if (source is null || target is null) return JsonError(WebUiRes.UiTheTargetItemWasNotFound_E228575C);
        // Only four combinations are accepted. For example, a case dropped inside a case, or a
        // unit placed beside a case, falls to InvalidTarget.
        var code = (source, target, request!.DropInsideItem) switch
        {
            (TestUnit unit, TestUnit into, true) => StructureService.MoveTestUnit(project, user, unit, into).Code,
            (TestCase testCase, TestUnit into, true) => StructureService.MoveTestCase(project, user, testCase, into).Code,
            (TestUnit unit, TestUnit beside, false) => StructureService.DropTestUnitAroundTarget(project, user, unit, beside, request.InsertAfter).Code,
            (TestCase testCase, TestCase beside, false) => StructureService.DropTestCaseAroundTarget(project, user, testCase, beside, request.InsertAfter).Code,
            _ => TestLibraryStructureCode.InvalidTarget
        };
        // The source is passed so that a Referenced refusal names the kind of the dragged item.
        return StructureResult(code, source);
    });

    /// <summary>
    /// The quick capture dialog: a preview answers the counts and the fingerprint, which the commit sends back; a
    /// refusal answers its code and text.
    /// </summary>
    [HttpPost("quick-capture")]
    [ValidateAntiForgeryToken]
    [Produces("application/json")]
    public IActionResult QuickCapture([FromBody] LibraryQuickCaptureRequest request) => WithLibraryUser((project, user) =>
    {
        // Missing fields become 0 or empty strings, so the service never receives null text.
        var input = new LibraryQuickCaptureInput(request?.ParentUnitId ?? 0, request?.Mode ?? string.Empty, request?.Text ?? string.Empty, request?.Title ?? string.Empty);
        var service = new LibraryQuickCaptureService();
        // Only Preview == true previews. A null request or a null or false flag commits, with an
        // empty fingerprint when none is sent.
        var result = request?.Preview == true ? service.Preview(project, user, input) : service.Commit(project, user, input, request?.Fingerprint ?? string.Empty);
        // Message is null on success and otherwise holds the localized text for the error code.
        return Json(new { Result = result, Message = result.Error == null ? null : QuickCaptureErrorText(result.Error) });
    });

    /// <summary>
    /// The cases a case's dependency may name (its page's dependency picker), found by their title.
    /// </summary>
    [HttpGet("case/{id:int}/dependency/candidates")]
    [Produces("application/json")]
    public IActionResult DependencyCandidates([FromRoute] int id, [FromQuery] string? query = null) => WithLibraryUser((project, user) =>
        Json(DependencyService.FindTargets(project, user, id, TestCaseDependencyOperation.Create, query ?? string.Empty, 50)
            .Select(item => new TestLibraryDependencyCandidateViewModel { Value = item.ID, Text = item.TitleIntelligent ?? string.Empty, Path = item.VisualParentPath ?? string.Empty })));

    /// <summary>
    /// Turns a quick capture error code into text, and falls back to the text for RequestFailed
    /// when the code has no resource.
    /// </summary>
    private static string QuickCaptureErrorText(string code)
    {
        try
        {
            return QuickCaptureLocalization.Get(code);
        }
        catch (System.Resources.MissingManifestResourceException)
        {
            // Only a missing resource is caught. Other exceptions pass to the caller.
            return QuickCaptureLocalization.Get("RequestFailed");
        }
    }

    /// <summary>
    /// Any kind other than the two tree constants, null included, gives null, and every caller
    /// answers that as not found. The result is typed object so callers can tell a unit from a case
    /// with pattern tests.
    /// </summary>
    private static object? FindLibraryItem(Project project, string? itemKind, int id) => itemKind switch
    {
        TestLibraryTreeItemViewModel.UnitKind => project.TestUnitManager.GetTestUnitByID(id),
        TestLibraryTreeItemViewModel.CaseKind => project.TestCaseManager.GetTestCaseByID(id),
        _ => null
    };

    /// <summary>
    /// Referenced picks its message by the item's type. Codes not listed here get the generic
    /// failure text.
    /// </summary>
    private IActionResult StructureResult(TestLibraryStructureCode code, object item) => code switch
    {
        TestLibraryStructureCode.Succeeded or TestLibraryStructureCode.Unchanged => Json(new { IsSuccess = true }),
        TestLibraryStructureCode.Denied => JsonForbidden(),
        TestLibraryStructureCode.Referenced => JsonError(item is TestUnit ? WebUiRes.UiTheTestUnitIsUsedInTestPlans_B63939B8 : WebUiRes.UiTheTestCaseIsUsedInTestPlans_2CE105C2),
        TestLibraryStructureCode.InvalidTarget => JsonError(WebUiRes.UiTheTargetItemTypeIsInvalid_AA872B1F),
        _ => JsonError(LibraryTableLocalization.Get("Failed"))
    };

    /// <summary>
    /// Project and user are resolved in that order, and each missing one answers at once without
    /// running the action.
    /// </summary>
    private IActionResult WithLibraryUser(Func<Project, User, IActionResult> action) => DoCallExceptionWrapped(() =>
    {
        Project project = GetCurrentProject();
        if (project is null) return ProjectNotFound();
        User user = project.UserManager.GetUserByID(GetCurrentUserId());
        return user is null ? UserNotFound() : action(project, user);
    });
}
