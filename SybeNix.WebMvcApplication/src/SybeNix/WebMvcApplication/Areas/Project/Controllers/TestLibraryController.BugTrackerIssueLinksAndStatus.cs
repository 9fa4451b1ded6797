/*
 * Provides JSON endpoints that link, create, comment on, unlink and refresh the bug tracker items
 * of a single test case, plus one project-wide status refresh. Each per-case action runs the same
 * guard chain: resolve the project, the current user and the test case, then check view rights and
 * edit (or update-from-tracker) rights. Most actions also require the bug tracker module to be
 * enabled and usable before any defect service is called. Successful mutations return the test
 * case's rebuilt bug tracker item list so the client can redraw it from the same response.
 * Failures come back as error payloads from small factory helpers, and unexpected exceptions are
 * logged and turned into a localized message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using BugTrackerApi.Common.Objects;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Variants;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using NToastNotify;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Links existing tracker issues to the test case. The issues arrive as view models whose
        /// IssueId is a string, so they are reduced to numeric IDs before DefectLinkService sees
        /// them.
        /// </summary>
        [HttpPost("case/{testCaseId:int}/bugtracker/issues/link")]
        [Produces("application/json")]
        public IActionResult LinkCaseBugTrackerIssues([FromRoute] int testCaseId, [FromBody] TestLibraryBugTrackerIssueLinkRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
                if (testCase is null) return JsonError(Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                // Viewing is checked before editing, and either failure returns a forbidden JSON
                // result without saying which check failed.
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return JsonForbidden();
                if (!CanEditBasics(project, user, testCase)) return JsonForbidden();

                // A fresh module is built for this request, and the lambda hands it the user
                // resolved above. The enabled check must come before the usability check, because
                // the second one uses this module.
                BugTrackerModule bugTrackerModule = new(project, () => user);
                if (!bugTrackerModule.IsEnabled)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                // The test case is passed so the usability check can take this case's context into
                // account; the message names the project's ProvidingContextInfo.
                if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
                {
                    return Json(CreateBugTrackerItemCreateError(string.Format(Localization.WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                // A missing body or missing Issues list is treated as empty and rejected here. The
                // count covers the raw entries, not the IDs that survive parsing below.
                List<TestLibraryBugTrackerIssueViewModel> issues = request?.Issues ?? [];
                if (issues.Count == 0)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiNoBugTrackerIssuesSelected_6A11FB2D));
                }

                try
                {
                    // Null entries are skipped, and IDs that do not parse as an int or are zero or
                    // negative are dropped. For example, "12", "ABC-3" and "-5" become the list
                    // [12]. If every entry is dropped, LinkIssues still runs with an empty list.
                    DefectLinkBatchResult result = new DefectLinkService().LinkIssues(
                        project,
                        user,
                        "test-case",
                        testCaseId,
                        issues
                            .Where(issue => issue is not null)
                            .Select(issue => int.TryParse(issue.IssueId, out int issueId) ? issueId : 0)
                            .Where(issueId => issueId > 0)
                            .ToList());
                    // IsSuccess comes straight from the batch result. On failure the result code
                    // is mapped to a message, with the test-case-not-found and item-not-found
                    // texts as the candidates. The item list is rebuilt in both cases, so the
                    // client always gets the current links.
                    return Json(new TestLibraryBugTrackerItemCreateResponse
                    {
                        IsSuccess = result.IsSuccess,
                        Message = result.IsSuccess
                            ? Localization.WebUiRes.UiBugTrackerItemLinked_31A759B9
                            : DefectLinkWebSupport.FailureMessage(result.Code, null, Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394, Localization.WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299),
                        BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase)
                    });
                }
                catch (Exception ex)
                {
                    // Any exception from linking or from rebuilding the item list ends up here.
                    // The client gets a generic linking error and the details go to the log only.
                    LogCentral.Current.Error(ex, "Error during TestLibraryController.LinkCaseBugTrackerIssues.");
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiErrorWhileLinkingIssue_DB512712));
                }
            });
        }

        /// <summary>
        /// Maps a tracker issue to the view model used by the client. Key prefers the alternative
        /// ID when it is not blank and otherwise uses the numeric issue ID. For example, IssueID
        /// "4711" with alternative "PRJ-12" gives key "PRJ-12", while an alternative of "  " gives
        /// key "4711". Summary falls back to the key only when it is null, not when it is empty.
        /// </summary>
        private static TestLibraryBugTrackerIssueViewModel CreateBugTrackerIssueViewModel(DorbevanIssue issue)
        {
            string issueId = issue.IssueID ?? string.Empty;
            string alternativeIssueId = issue.AlternativeIssueID ?? string.Empty;
            string key = string.IsNullOrWhiteSpace(alternativeIssueId) ? issueId : alternativeIssueId;
            if (string.IsNullOrWhiteSpace(key)) key = issueId;

            return new TestLibraryBugTrackerIssueViewModel
            {
                Key = key,
                IssueId = issueId,
                AlternativeIssueId = alternativeIssueId,
                Summary = issue.Summary ?? key,
                Type = issue.Type ?? string.Empty,
                State = issue.State ?? string.Empty,
                Details = BugTrackerItemViewModelHelper.ToDetailViewModels(issue)
            };
        }

        /// <summary>
        /// Reports whether an issue is already linked, checking three ways in order: equal numeric
        /// ID, alternative ID equal ignoring case, or Key equal to the existing item's
        /// AlternativeIssueIDIntelligent ignoring case. Blank alternative IDs and keys are
        /// excluded, so an empty value never matches an item that has no alternative ID.
        /// </summary>
        private static bool HasBugTrackerIssue(IEnumerable<BugTrackerItem> existingItems, TestLibraryBugTrackerIssueViewModel issue, int issueId)
        {
            string alternativeIssueId = issue.AlternativeIssueId ?? string.Empty;
            string key = issue.Key ?? string.Empty;

            return existingItems.Any(existing =>
                existing.IssueID == issueId
                || (!string.IsNullOrWhiteSpace(alternativeIssueId)
                    && string.Equals(existing.AlternativeIssueID, alternativeIssueId, StringComparison.OrdinalIgnoreCase))
                || (!string.IsNullOrWhiteSpace(key)
                    && string.Equals(existing.AlternativeIssueIDIntelligent, key, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Builds a failed search response that carries only the message; the other fields keep
        /// their defaults.
        /// </summary>
        private static TestLibraryBugTrackerIssueSearchResponse CreateBugTrackerIssueSearchError(string message)
        {
            return new TestLibraryBugTrackerIssueSearchResponse
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Same pattern as the search error factory, but for the capabilities response type.
        /// </summary>
        private static BugTrackerIssueSearchCapabilitiesResponse CreateBugTrackerIssueCapabilitiesError(string message)
        {
            return new BugTrackerIssueSearchCapabilitiesResponse
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Creates a new issue in the tracker from the submitted field values and links it to the
        /// test case, after the same guard chain as linking.
        /// </summary>
        [HttpPost("case/{testCaseId:int}/bugtracker/items")]
        [Produces("application/json")]
        public IActionResult CreateCaseBugTrackerItem([FromRoute] int testCaseId, [FromBody] TestLibraryBugTrackerItemCreateRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
                if (testCase is null) return JsonError(Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return JsonForbidden();
                if (!CanEditBasics(project, user, testCase)) return JsonForbidden();

                BugTrackerModule bugTrackerModule = new(project, () => user);
                if (!bugTrackerModule.IsEnabled)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
                {
                    return Json(CreateBugTrackerItemCreateError(string.Format(Localization.WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                // When the module allows only one bug per test case, any existing item for this
                // case blocks creation. An item count of 1 is rejected, and a count of 0 passes.
                if (!bugTrackerModule.AllowMultipleBugsPerTestCase && bugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(testCase).Count > 0)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF));
                }

                try
                {
                    // Field values are converted by DefectWorkflowWebSupport, and a missing
                    // attachment list becomes empty. The service receives the object kind
                    // "test-case" together with the numeric ID.
                    DefectCreateResult result = new DefectWorkflowService().Create(
                        project,
                        user,
                        "test-case",
                        testCaseId,
                        DefectWorkflowWebSupport.FieldValues(request?.FieldValues),
                        request?.AttachmentIds ?? []);
                    // A failed result maps its code to a localized message. No item list is
                    // returned on this path.
                    if (!result.IsSuccess)
                    {
                        return Json(CreateBugTrackerItemCreateError(DefectWorkflowWebSupport.FailureMessage(result.Code, Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394, Localization.WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));
                    }

                    return Json(new TestLibraryBugTrackerItemCreateResponse
                    {
                        IsSuccess = true,
                        Message = Localization.WebUiRes.UiBugTrackerItemCreated_68FBDCD5,
                        BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase)
                    });
                }
                catch (DefectExternalIssueCreatedException ex)
                {
                    // This catch must stay ahead of the general one. It covers the case where the
                    // external issue exists but the local link was not stored, and the message
                    // includes the external display ID so the user can find that issue.
                    LogCentral.Current.Error(ex, "External issue was created during TestLibraryController.CreateCaseBugTrackerItem, but local linking failed.");
                    return Json(CreateBugTrackerItemCreateError(RuntimeWebMain.AI.Actions.AiActionLocalization.ExternalDefectCreatedButLinkFailed(ex.IssueDisplayId)));
                }
                catch (Exception ex)
                {
                    // Other failures are logged with their details, and the client receives only a
                    // generic internal-server-error text.
                    LogCentral.Current.Error(ex, "Error during TestLibraryController.CreateCaseBugTrackerItem.");
                    return Json(CreateBugTrackerItemCreateError(RuntimeWebMain.AI.Actions.AiActionLocalization.Error(RuntimeWebMain.AI.Actions.AiActionErrorCode.InternalServerError)));
                }
            });
        }

        /// <summary>
        /// Adds a comment and/or attachments to one bug tracker item that is already linked to this
        /// test case.
        /// </summary>
        [HttpPost("case/{testCaseId:int}/bugtracker/items/{bugTrackerItemId:int}/note")]
        [Produces("application/json")]
        public IActionResult AddCaseBugTrackerItemNote([FromRoute] int testCaseId, [FromRoute] int bugTrackerItemId, [FromBody] TestLibraryBugTrackerItemNoteRequest request)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
                if (testCase is null) return JsonError(Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return JsonForbidden();
                if (!CanEditBasics(project, user, testCase)) return JsonForbidden();

                BugTrackerModule bugTrackerModule = new(project, () => user);
                if (!bugTrackerModule.IsEnabled)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
                {
                    return Json(CreateBugTrackerItemCreateError(string.Format(Localization.WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                // The item must belong to this exact test case: the owner ID must match and the
                // owner type must match ordinally. Otherwise it is reported as not found, so an
                // item linked to another object cannot be commented through this route.
                BugTrackerItem item = bugTrackerModule.BugTrackerItemManager.GetBugTrackerItemByID(bugTrackerItemId);
                if (item is null || item.ObjectID != testCase.ID || !string.Equals(item.ObjectType, testCase.Type, StringComparison.Ordinal))
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299));
                }

                // The comment is trimmed, and a request is valid if it has non-blank text or at
                // least one attachment ID. For example, a comment of "   " with attachments [7]
                // passes and is sent as an empty string.
                string comment = request?.Comment?.Trim() ?? string.Empty;
                List<int> attachmentIds = request?.AttachmentIds ?? [];
                if (string.IsNullOrWhiteSpace(comment) && attachmentIds.Count == 0)
                {
                    return Json(CreateBugTrackerItemCreateError(Localization.WebUiRes.UiEnterACommentOrSelectAtLeastOne_EEDDF514));
                }

                try
                {
                    // The service receives the test case ID and the item ID again, together with
                    // the raw attachment IDs as sent by the client.
                    DefectCommentResult result = new DefectWorkflowService().AddComment(
                        project,
                        user,
                        "test-case",
                        testCaseId,
                        bugTrackerItemId,
                        comment,
                        attachmentIds);
                    // On failure the code is mapped to a message using the same two fallback texts
                    // as creation.
                    if (!result.IsSuccess)
                    {
                        return Json(CreateBugTrackerItemCreateError(DefectWorkflowWebSupport.FailureMessage(result.Code, Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394, Localization.WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));
                    }

                    return Json(new TestLibraryBugTrackerItemCreateResponse
                    {
                        IsSuccess = true,
                        Message = Localization.WebUiRes.UiBugTrackerCommentAdded_2DBA2DCC,
                        BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase)
                    });
                }
                catch (Exception ex)
                {
                    // Logged with details, answered with the generic internal-server-error text.
                    LogCentral.Current.Error(ex, "Error during TestLibraryController.AddCaseBugTrackerItemNote.");
                    return Json(CreateBugTrackerItemCreateError(RuntimeWebMain.AI.Actions.AiActionLocalization.Error(RuntimeWebMain.AI.Actions.AiActionErrorCode.InternalServerError)));
                }
            });
        }

        /// <summary>
        /// Removes the link between the test case and one bug tracker item. Unlike the other case
        /// actions, there is no enabled or usable check on the module here, so Unlink runs even
        /// when the tracker is off.
        /// </summary>
        [HttpPost("case/{testCaseId:int}/bugtracker/items/{bugTrackerItemId:int}/remove")]
        [Produces("application/json")]
        public IActionResult RemoveCaseBugTrackerItem([FromRoute] int testCaseId, [FromRoute] int bugTrackerItemId)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
                if (testCase is null) return JsonError(Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return JsonForbidden();
                if (!CanEditBasics(project, user, testCase)) return JsonForbidden();

                try
                {
                    // DefectLinkService decides whether the item belongs to the test case, and its
                    // result code is mapped to a message the same way as for linking.
                    DefectLinkResult result = new DefectLinkService().Unlink(project, user, "test-case", testCaseId, bugTrackerItemId);
                    if (!result.IsSuccess)
                    {
                        return Json(CreateBugTrackerItemCreateError(DefectLinkWebSupport.FailureMessage(result.Code, null, Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394, Localization.WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));
                    }

                    return Json(new TestLibraryBugTrackerItemCreateResponse
                    {
                        IsSuccess = true,
                        Message = Localization.WebUiRes.UiBugTrackerLinkRemoved_AF0FC948,
                        BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase)
                    });
                }
                catch (Exception ex)
                {
                    LogCentral.Current.Error(ex, "Error during TestLibraryController.RemoveCaseBugTrackerItem.");
                    // Unlike the other actions, the message of the effective exception is shown to
                    // the client, falling back to the outer exception's own message.
                    return Json(CreateBugTrackerItemCreateError(ex.GetEffectiveException()?.Message ?? ex.Message));
                }
            });
        }

        /// <summary>
        /// Resolves requested attachment IDs to attachments, keeping only those already attached to
        /// the test case. Duplicates are removed first, and IDs the manager cannot resolve are
        /// skipped. For example, [5, 5, 9] with only 5 owned by the case yields one attachment.
        /// </summary>
        private static AttachmentCollection CreateBugTrackerItemAttachments(
            Runtime.Code.BusinessLogic.Projects.Project project,
            TestCase testCase,
            IEnumerable<int> attachmentIds)
        {
            AttachmentCollection result = [];
            HashSet<int> ownedAttachmentIds = testCase.Attachments.Select(x => x.ID).ToHashSet();
            foreach (int attachmentId in attachmentIds.Distinct())
            {
                if (!ownedAttachmentIds.Contains(attachmentId)) continue;
                Attachment attachment = project.AttachmentManager.GetAttachmentByID(attachmentId);
                if (attachment is not null)
                {
                    result.Add(attachment);
                }
            }

            return result;
        }

        /// <summary>
        /// Refreshes tracker status for every linked item in the project, not just one test case.
        /// </summary>
        [HttpPost("bugtracker/status/refresh")]
        [Produces("application/json")]
        public IActionResult RefreshAllBugTrackerStatus()
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();

                // Uses the host's shared module instead of building a new one, so it can be null
                // and is checked for that first. Passing null as the test case below makes the
                // usability check run at project level.
                var bugTrackerModule = project.Context.Host.BugTrackerModule;
                if (bugTrackerModule is null || !bugTrackerModule.IsEnabled)
                {
                    return Json(BugTrackerStatusSyncResponseFactory.CreateError(Localization.WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                if (!IsBugTrackerUsable(project, bugTrackerModule, null))
                {
                    return Json(BugTrackerStatusSyncResponseFactory.CreateError(string.Format(Localization.WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                // Permission is checked at the test-unit-root level, after the configuration
                // checks have passed.
                var controller = new TestUnitRootUserActionsController(project, user);
                if (!controller.CanUpdateTestCasesFromBugTracker()) return JsonForbidden();

                // Runs synchronously inside the request. If the module has no DoProxyProtect
                // wrapper, the action is invoked directly; the Cancelable never cancels and
                // progress reports are discarded.
                var result = new BugTrackerStatusController(project).RefreshAllStatusFromBugTracker(
                    bugTrackerModule,
                    bugTrackerModule.Proxy,
                    bugTrackerModule.DoProxyProtect ?? ((Action action) => action()),
                    new Cancelable(_ => CancelMode.NoCancel),
                    _ => { });

                // Localized parts of the response are formatted with the current UI culture.
                return Json(BugTrackerStatusSyncResponseFactory.CreateSuccess(result, System.Globalization.CultureInfo.CurrentUICulture));
            });
        }

        /// <summary>
        /// Refreshes status for the items linked to one test case. It needs view rights and the
        /// case-level update-from-tracker permission, but not CanEditBasics.
        /// </summary>
        [HttpPost("case/{testCaseId:int}/bugtracker/status/refresh")]
        [Produces("application/json")]
        public IActionResult RefreshCaseBugTrackerStatus([FromRoute] int testCaseId)
        {
            return DoCallExceptionWrapped(() =>
            {
                Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
                if (project is null) return ProjectNotFound();
                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null) return UserNotFound();
                TestCase testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
                if (testCase is null) return JsonError(Localization.WebUiRes.UiTheTestCaseWasNotFound_003D5394);
                if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return JsonForbidden();

                var bugTrackerModule = project.Context.Host.BugTrackerModule;
                if (bugTrackerModule is null || !bugTrackerModule.IsEnabled)
                {
                    return Json(BugTrackerStatusSyncResponseFactory.CreateError(Localization.WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                if (!IsBugTrackerUsable(project, bugTrackerModule, testCase))
                {
                    return Json(BugTrackerStatusSyncResponseFactory.CreateError(string.Format(Localization.WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
                }

                var controller = new TestCaseUserActionsController(project, user);
                if (!controller.CanUpdateTestCasesFromBugTracker(testCase)) return JsonForbidden();

                // The refresh goes through the workflow service for this case only, and the
                // rebuilt item list is added to the success response afterwards.
                var result = new DefectWorkflowService().RefreshAllStatuses(project, user, "test-case", testCaseId);
                var response = BugTrackerStatusSyncResponseFactory.CreateSuccess(result, System.Globalization.CultureInfo.CurrentUICulture);
                response.BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase);
                return Json(response);
            });
        }
    }
}
