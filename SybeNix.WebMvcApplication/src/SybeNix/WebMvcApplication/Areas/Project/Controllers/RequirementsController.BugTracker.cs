/*
 * Serves a requirement chapter's bug-tracker section as JSON endpoints: tracker capabilities,
 * issue search, linking found issues, creating an issue, adding a note, removing a link and
 * refreshing the linked issues' states. Every endpoint runs through ChapterBugTrackerCall, which
 * resolves the project, the user, the chapter and its tracker connection before the endpoint's own
 * code runs. The endpoints that change links or issues answer through BugTrackerItemsAnswer. That
 * reply carries a freshly built list of the chapter's linked items, whether or not the change
 * succeeded. Failures come back as JSON with IsSuccess false and a localized message rather than
 * as HTTP errors.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Globalization;
   using System.Linq;
   using BugTrackerApi.Common.Params;
   using Microsoft.AspNetCore.Mvc;
   using Ralvenor.VoyagerLibrary.Core.Logging;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.Runtime.Code.Helper;
   using SybeNix.WebMvcApplication.Localization;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   /// <summary>
   /// A chapter's bug-tracker section: the tracker's search modes, finding and linking issues, a new issue from the
   /// entry fields, notes, removing a link and refreshing the linked issues' states (the defect link and workflow
   /// services with the owner kind "requirement-chapter"; they check that the user may edit the chapter).
   /// </summary>
   public sealed partial class RequirementsController
   {
      /// <summary>
      /// The owner kind passed to every link and workflow service call, so all of them address
      /// chapters by the route id.
      /// </summary>
      private const string ChapterDefectKind = DefectLinkOwnerKinds.RequirementChapter;
      /// <summary>
      /// The most issues a search sends back. TotalCount still reports every match, so the page can
      /// tell the preview was cut.
      /// </summary>
      private const int BugTrackerIssuePreviewLimit = 100;

      [HttpGet("chapter/{id:int}/bugtracker/issues/capabilities")]
      public IActionResult ChapterBugTrackerIssueCapabilities(int id) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // Asks the tracker for its issue types and stored queries, which feed the search modes
         // the page offers. The project id is formatted with the invariant culture so the tracker
         // gets the same digits under any UI culture.
         var capabilities = provider.ProjectProvider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation
         {
            AdvancedSettings = provider.AdvancedSettings,
            ProjectID = provider.ProjectId.ToString(CultureInfo.InvariantCulture),
            WantIssueTypes = true,
            WantStoredQueries = true,
         });
         // Converts the raw capabilities into the view model the search dialog expects.
         return Json(capabilities.ToIssueSearchCapabilitiesViewModel());
      });

      [HttpPost("chapter/{id:int}/bugtracker/issues/search")]
      [ValidateAntiForgeryToken]
      public IActionResult SearchChapterBugTrackerIssues(int id, [FromBody] RequirementBugTrackerIssueSearchRequest request) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // A missing request or mode falls back to searching by issue ids.
         string mode = request?.Mode ?? RequirementBugTrackerIssueSearchRequest.IssueIdsMode;
         // A null query becomes an empty string, so the length check below and the split never see
         // null.
         string query = request?.Query?.Trim() ?? string.Empty;
         // Only free-text search may run with an empty query. The ids, manual-query and
         // stored-query modes answer with a prompt instead of calling the tracker.
         if (mode != RequirementBugTrackerIssueSearchRequest.SearchTextMode && query.Length == 0)
            return Json(new RequirementBugTrackerIssueSearchResponse { Message = WebUiRes.UiEnterIssueIdsOrASearchText_A849F7F9 });
         // Exactly one of IssueIDs, SearchText, ManualQuery and StoredQuery gets the query, chosen
         // by the mode; the others stay null. A null Issues list from the tracker becomes an empty
         // one.
         var issues = provider.ProjectProvider.BugTrackerApi.GetIssuesForProject(new IssuesForProjectInformation
         {
            AdvancedSettings = provider.AdvancedSettings,
            ProjectID = provider.ProjectId,
            IssueIDs = mode == RequirementBugTrackerIssueSearchRequest.IssueIdsMode ? query.Split([',', ';', ' ', '\r', '\n', '\t'], StringSplitOptions.RemoveEmptyEntries) : null,
            SearchText = mode == RequirementBugTrackerIssueSearchRequest.SearchTextMode ? query : null,
            ManualQuery = mode == RequirementBugTrackerIssueSearchRequest.ManualQueryMode ? query : null,
            StoredQuery = mode == RequirementBugTrackerIssueSearchRequest.StoredQueryMode ? query : null,
            IssueType = string.IsNullOrWhiteSpace(request?.IssueType) ? null : request.IssueType.Trim(),
            IncludeAttachments = false,
         }).Issues ?? [];
         // Every field that may be null is mapped to an empty string, so the client always gets
         // strings.
         var found = issues.Select(issue => new RequirementBugTrackerIssueViewModel
         {
            Key = DefectLinkWebSupport.IssueReference(issue.IssueID, issue.IssueID, issue.AlternativeIssueID),
            IssueId = issue.IssueID ?? string.Empty,
            AlternativeIssueId = issue.AlternativeIssueID ?? string.Empty,
            Summary = issue.Summary ?? string.Empty,
            Type = issue.Type ?? string.Empty,
            State = issue.State ?? string.Empty,
            Details = BugTrackerItemViewModelHelper.ToDetailViewModels(issue),
         }).ToList();
         // The full list is built first so TotalCount can report all matches. Only the first
         // BugTrackerIssuePreviewLimit (100) entries are sent; with 250 matches, 100 issues go out
         // and TotalCount is 250.
         return Json(new RequirementBugTrackerIssueSearchResponse
         {
            IsSuccess = true, Issues = found.Take(BugTrackerIssuePreviewLimit).ToList(), TotalCount = found.Count, PreviewLimit = BugTrackerIssuePreviewLimit,
         });
      });

      /// <summary>
      /// Links the selected issues to the chapter and answers with the updated list of linked
      /// items.
      /// </summary>
      [HttpPost("chapter/{id:int}/bugtracker/issues/link")]
      [ValidateAntiForgeryToken]
      public IActionResult LinkChapterBugTrackerIssues(int id, [FromBody] RequirementBugTrackerIssueLinkRequest request) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // Ids that are missing, not integers, zero or negative are dropped silently. From "7",
         // "abc" and "-3", only 7 is linked.
         var ids = (request?.Issues ?? []).Select(issue => int.TryParse(issue?.IssueId, out int issueId) ? issueId : 0).Where(issueId => issueId > 0).ToList();
         // The service gets the filtered list even when it is empty, and its result code picks the
         // failure message.
         var result = new DefectLinkService().LinkIssues(project, user, ChapterDefectKind, id, ids);
         // On failure, an empty id list gets the "no issues selected" text before the service's
         // code is consulted, since the code alone would not show the cause.
         return BugTrackerItemsAnswer(project, user, chapter, result.IsSuccess, result.IsSuccess ? WebUiRes.UiBugTrackerItemLinked_31A759B9
            : ids.Count == 0 ? WebUiRes.UiNoBugTrackerIssuesSelected_6A11FB2D
            : DefectLinkWebSupport.FailureMessage(result.Code, null, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299));
      });

      /// <summary>A new tracker issue from the entry fields (the chapter's detail page lists them), linked to the chapter.</summary>
      [HttpPost("chapter/{id:int}/bugtracker/items")]
      [ValidateAntiForgeryToken]
      public IActionResult CreateChapterBugTrackerItem(int id, [FromBody] TestLibraryBugTrackerItemCreateRequest request) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // The try covers only DefectExternalIssueCreatedException. ChapterBugTrackerCall's
         // handler lets that exception through, so it is caught here.
         try
         {
            // A null request gives null field values and an empty attachment list to the workflow
            // service.
            var result = new DefectWorkflowService().Create(project, user, ChapterDefectKind, id, DefectWorkflowWebSupport.FieldValues(request?.FieldValues), request?.AttachmentIds ?? []);
            return BugTrackerItemsAnswer(project, user, chapter, result.IsSuccess, result.IsSuccess ? WebUiRes.UiBugTrackerItemCreated_68FBDCD5
               : DefectWorkflowWebSupport.FailureMessage(result.Code, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299));
         }
         catch (DefectExternalIssueCreatedException exception)
         {
            // The tracker already holds the new issue at this point; only the link to the chapter
            // failed, so the error is logged.
            LogCentral.Current.Error(exception, "An issue was created for a requirement chapter, but linking it failed.");
            // The reply names the created issue by its display id, so the user can find it in the
            // tracker even though the chapter does not list it.
            return BugTrackerItemsAnswer(project, user, chapter, false, RuntimeWebMain.AI.Actions.AiActionLocalization.ExternalDefectCreatedButLinkFailed(exception.IssueDisplayId));
         }
      });

      /// <summary>
      /// itemId is the linked item's id in the route, passed to the workflow service together with
      /// the chapter id.
      /// </summary>
      [HttpPost("chapter/{id:int}/bugtracker/items/{itemId:int}/note")]
      [ValidateAntiForgeryToken]
      public IActionResult AddChapterBugTrackerItemNote(int id, int itemId, [FromBody] RequirementBugTrackerItemNoteRequest request) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // A missing comment becomes an empty string. Attachment ids are passed as given,
         // including null.
         var result = new DefectWorkflowService().AddComment(project, user, ChapterDefectKind, id, itemId, request?.Comment ?? string.Empty, request?.AttachmentIds);
         return BugTrackerItemsAnswer(project, user, chapter, result.IsSuccess, result.IsSuccess ? WebUiRes.UiBugTrackerCommentAdded_2DBA2DCC
            : DefectWorkflowWebSupport.FailureMessage(result.Code, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299));
      });

      /// <summary>
      /// Removes the link between the chapter and one linked item; the reply lists the remaining
      /// links.
      /// </summary>
      [HttpPost("chapter/{id:int}/bugtracker/items/{itemId:int}/remove")]
      [ValidateAntiForgeryToken]
      public IActionResult RemoveChapterBugTrackerItem(int id, int itemId) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // Unlink is called with the chapter's owner kind and id, so the item is looked up among
         // this chapter's links.
         var result = new DefectLinkService().Unlink(project, user, ChapterDefectKind, id, itemId);
         // Success is read from the result code being Succeeded, and that value picks both
         // IsSuccess and the message.
         bool removed = result.Code == DefectLinkCode.Succeeded;
         return BugTrackerItemsAnswer(project, user, chapter, removed, removed ? WebUiRes.UiBugTrackerLinkRemoved_AF0FC948
            : DefectLinkWebSupport.FailureMessage(result.Code, null, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299));
      });

      /// <summary>Reads the tracker's state of each linked issue; ErrorCount and Errors name the issues it could not read.</summary>
      [HttpPost("chapter/{id:int}/bugtracker/status/refresh")]
      [ValidateAntiForgeryToken]
      public IActionResult RefreshChapterBugTrackerStatus(int id) => ChapterBugTrackerCall(id, (project, user, chapter, provider) =>
      {
         // Refreshes every linked issue in one call. A failure for one issue is collected in
         // result.Errors and does not stop the others.
         var result = new DefectWorkflowService().RefreshAllStatuses(project, user, ChapterDefectKind, id);
         // IsSuccess is always true here. Issues that could not be read are reported through
         // ErrorCount and Errors, each with its display id and a localized message, next to the
         // rebuilt item list.
         return Json(new
         {
            IsSuccess = true,
            Message = WebUiRes.UiRefreshStatus_6D583FA3,
            ErrorCount = result.Errors.Count,
            Errors = result.Errors.Select(error => new { error.DisplayId, Message = DefectWorkflowWebSupport.FailureMessage(error.Code, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299) }),
            BugTrackerItems = new RequirementDetailViewModelHelper(project, user).CreateBugTrackerItemModels(chapter),
         });
      });

      /// <summary>
      /// Builds the shared reply of the changing endpoints. The item list is rebuilt from the
      /// chapter after the change, so the page can replace its list even when the change failed.
      /// </summary>
      private IActionResult BugTrackerItemsAnswer(Project project, User user, ReqChapter chapter, bool isSuccess, string message) => Json(new RequirementBugTrackerItemCreateResponse
      {
         IsSuccess = isSuccess,
         Message = message,
         BugTrackerItems = new RequirementDetailViewModelHelper(project, user).CreateBugTrackerItemModels(chapter),
      });

      /// <summary>
      /// Runs the call for a chapter the user may edit, with the tracker connection of the chapter (its project and
      /// settings); a tracker that is off or not set up answers its message, a tracker's failure its error.
      /// </summary>
      private IActionResult ChapterBugTrackerCall(int id, Func<Project, User, ReqChapter, DefectLinkProviderContext, IActionResult> action) => DoCallExceptionWrapped(() =>
      {
         // Project and user are checked before the chapter. A missing project or user answers the
         // base controller's not-found results, not the JSON failure shape used below.
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         // A null owner means the chapter could not be resolved for this user and kind, and it is
         // answered as "chapter not found".
         var owner = new DefectLinkService().ResolveOwner(project, user, ChapterDefectKind, id);
         if (owner == null) return Json(new { IsSuccess = false, Message = WebUiRes.UiTheRequirementChapterWasNotFound_880548CF });
         // The provider context holds the tracker connection of the chapter's project. Any code
         // other than Succeeded, such as a tracker that is switched off or not configured, is
         // turned into its message here, and the action never runs.
         var code = DefectLinkService.TryCreateProviderContext(owner, DefectLinkService.CreateModule(project, user), out var provider, out _);
         if (code != DefectLinkCode.Succeeded)
            return Json(new { IsSuccess = false, Message = DefectLinkWebSupport.FailureMessage(code, null, WebUiRes.UiTheRequirementChapterWasNotFound_880548CF, WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299) });
         try
         {
            // The owner was resolved with the chapter kind, so its object is cast to ReqChapter.
            // provider is non-null because the code was Succeeded.
            return action(project, user, (ReqChapter)owner.Object, provider!);
         }
         catch (Exception exception) when (exception is not DefectExternalIssueCreatedException)
         {
            // Any other exception from the action or the tracker is logged and answered with the
            // message of its effective exception, falling back to the outer exception's message.
            LogCentral.Current.Error(exception, "A requirement chapter's bug-tracker call failed.");
            return Json(new { IsSuccess = false, Message = exception.GetEffectiveException()?.Message ?? exception.Message });
         }
      });
   }
}
