/*
 * Serves the linked-items dialog of a planned test case: listing the items chained to it and
 * removing one of those links. Both actions resolve the planned case through PlannedContent.
 * Listing needs the view right and the show-linked-items right. Removing needs the update right
 * and refuses the case itself. Only chained items the user may view are listed or removed.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// The linked items dialog of a planned test case: the items chained to it, and removing one of those links.
    /// </summary>
    public sealed partial class PerformedTestsController
    {
        [HttpGet("planned-case/{id:int}/linked-items")]
        [Produces("application/json")]
        public IActionResult PlannedCaseLinkedItems([FromRoute] int id) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            var plannedCase = PlannedContent.ResolveCase(project, id);
            if (DBObjectBase.IsNullOrEmpty(plannedCase)) return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
            // The view right on the planned case is not enough; the user must also be allowed to
            // show its linked items.
            if (!PlannedContent.CanView(project, user, plannedCase!)
                || !new PlannedTestCaseUserActionsController(project, user).CanShowLinkedItems(plannedCase!))
                return JsonForbidden();

            var source = (IChainElement)plannedCase!;
            // Worked out once for the whole list; each row then also refuses removal of the case
            // itself.
            bool canRemove = PlannedContent.CanUpdate(project, user, plannedCase!);
            // Chained items the user cannot view are left out. The rest are ordered by their type
            // caption, then by name.
            var items = source.GetChainedItems(true, false)
                .Where(item => CanViewChainElement(project, user, item))
                .OrderBy(item => item.ChainItemUserReadableType)
                .ThenBy(item => item.ChainItemName)
                .Select(item =>
                {
                    // The planned case can appear among its own chained items. It is recognised by
                    // a table name compared without regard to case plus the same id.
                    bool isCurrentItem = string.Equals(source.ChainItemTableName, item.ChainItemTableName, StringComparison.OrdinalIgnoreCase)
                        && source.ChainItemID == item.ChainItemID;
                    // An item's own alternative URL comes first. Without one, only test cases and
                    // requirement chapters get an address built here; any other item gets none and
                    // cannot be opened.
                    string openUrl = item.GetAlternativeOpenUrl(project) ?? string.Empty;
                    if (openUrl.Length == 0)
                        openUrl = item switch
                        {
                            TestCase testCase => Url.Content($"~/project/test-library/case/{testCase.ID}"),
                            ReqChapter chapter => Url.Content($"~/project/requirements/chapter/{chapter.ID}"),
                            _ => string.Empty
                        };
                    // The key joins the table name and the id, so table T with id 12 gives "T:12";
                    // it stays unique across tables that share ids.
                    return new TestLibraryLinkedItemViewModel
                    {
                        Key = $"{item.ChainItemTableName}:{item.ChainItemID}",
                        ItemId = item.ChainItemID,
                        ItemTableName = item.ChainItemTableName ?? string.Empty,
                        Title = item.ChainItemName ?? string.Empty,
                        TypeCaption = item.ChainItemUserReadableType ?? string.Empty,
                        ParentPath = item.ChainItemVisualParentPath ?? string.Empty,
                        Status = item.ChainItemCustomStatus ?? string.Empty,
                        IsCurrentItem = isCurrentItem,
                        CanOpen = openUrl.Length > 0,
                        OpenUrl = openUrl,
                        CanRemove = canRemove && !isCurrentItem
                    };
                })
                .ToList();
            return Json(new { IsSuccess = true, Title = plannedCase!.TitleIntelligent, Items = items });
        });

        [HttpPost("planned-case/linked-items/delete")]
        [Produces("application/json")]
        public IActionResult DeletePlannedCaseLinkedItem([FromBody] PerformedTestsLinkedItemActionRequest request) => DoCallExceptionWrapped(() =>
        {
            var project = GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user == null) return UserNotFound();
            // A missing body, a non-positive item id or a blank table name answers "not found"
            // before the planned case is even looked up.
            if (request == null || request.ItemId <= 0 || string.IsNullOrWhiteSpace(request.ItemTableName))
                return JsonError(WebUiRes.UiTheLinkedItemWasNotFound_DA4D2579);
            var plannedCase = PlannedContent.ResolveCase(project, request.PlannedCaseId);
            if (DBObjectBase.IsNullOrEmpty(plannedCase)) return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
            // Removing a link needs the update right on the planned case.
            if (!PlannedContent.CanUpdate(project, user, plannedCase!)) return JsonForbidden();

            var source = (IChainElement)plannedCase!;
            // The planned case cannot be unlinked from itself; it is matched the same way as in
            // the listing.
            if (string.Equals(source.ChainItemTableName, request.ItemTableName, StringComparison.OrdinalIgnoreCase) && source.ChainItemID == request.ItemId)
                return JsonError(WebUiRes.UiTheCurrentItemCannotBeRemovedFromItself_2A814D64);
            // The item must be one of the case's chained items and visible to the user. Otherwise
            // the answer is the same "not found", so a hidden item cannot be told apart from a
            // missing one.
            var item = source.GetChainedItems(true, false).FirstOrDefault(x =>
                x.ChainItemID == request.ItemId && string.Equals(x.ChainItemTableName, request.ItemTableName, StringComparison.OrdinalIgnoreCase));
            if (item == null || !CanViewChainElement(project, user, item))
                return JsonError(WebUiRes.UiTheLinkedItemWasNotFound_DA4D2579);

            source.RemoveElementFromChainUniqueID(item, null);
            return Json(new { IsSuccess = true, Message = WebUiRes.UiTheLinkWasRemoved_4E170402 });
        });
    }
}
