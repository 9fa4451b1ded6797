/*
 * Three POST endpoints of the test library controller: deleting attachments from a test case,
 * turning selected library cases into a new plan ready for a test run, and fetching bug tracker
 * list values for one advanced setting of a library item. Each starts by resolving the current
 * project and then the user. It then checks the target item and the user's permissions before
 * calling business services. Failures come back as JSON error bodies or forbidden results, while
 * quick capture keeps its writes inside a mutation scope that it completes only on success.
 */
using System;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Deletes a batch of attachments from the test case given by id. Every check on the whole
        /// batch runs before the first deletion, so a bad id or a foreign attachment rejects the
        /// request with nothing removed.
        /// </summary>
        [HttpPost("attachments/delete")]
        public IActionResult DeleteAttachments(int id, [FromBody] AttachmentIdsRequest request)
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return this.ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return this.UserNotFound();
            }

            var testCase = project.TestCaseManager.GetTestCaseByID(id);
            if (testCase == null)
            {
                return this.TestCaseNotFound(id);
            }

            // Both view rights through the tree controller and edit rights on the case basics are
            // required.
            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
            {
                return this.HttpForbiddenResult();
            }

            if (!CanEditBasics(project, user, testCase))
            {
                return this.HttpForbiddenResult();
            }

            // Drops zero, negative and repeated ids, so [5, 0, 5, -2, 7] becomes [5, 7]. A null
            // request or null list yields an empty list, which is reported as attachment not
            // found.
            var attachmentIds = request?.AttachmentIds?
                .Where(attachmentId => attachmentId > 0)
                .Distinct()
                .ToList() ?? [];
            if (attachmentIds.Count == 0)
            {
                return this.JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
            }

            var attachments = attachmentIds
                .Select(project.AttachmentManager.GetAttachmentByID)
                .ToList();

            if (attachments.Any(attachment => attachment == null))
            {
                return this.JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
            }

            // Each attachment must resolve, with edit access, to this same test case. A null
            // access result or an attachment belonging to another case gives forbidden, so ids
            // from other cases cannot be deleted through this route.
            if (attachments.Any(attachment =>
                GetAttachmentTestCaseAccess(project, user, attachment, editable: true)?.ID != testCase.ID))
            {
                return this.HttpForbiddenResult();
            }

            // A failed delete stops the loop and returns forbidden. Attachments deleted before it
            // in the loop stay deleted.
            foreach (var attachment in attachments)
            {
                var validation = AttachmentMutationService.Delete(project, user, testCase.ID, attachment.ID);
                if (!validation.IsSuccess)
                {
                    return this.HttpForbiddenResult();
                }
            }

            // testCase.Attachments is read after the deletions, so the client receives the
            // remaining list to redraw.
            return this.Json(new
            {
                isSuccess = true,
                attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(testCase.Attachments)
            });
        }

        /// <summary>
        /// Creates a new test plan named after the first selected case and adds all selected cases
        /// to it. It then returns a URL that opens a new test run for the planned cases.
        /// </summary>
        [HttpPost("quick-capture/run")]
        public IActionResult PrepareLibraryQuickCaptureRun([FromBody] LibraryQuickCaptureRunRequest request)
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return this.ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            // Besides existing, the user must have a positive ID and be active; otherwise the
            // result is forbidden rather than user not found.
            if (user == null || user.ID <= 0 || !user.IsActive)
            {
                return this.HttpForbiddenResult();
            }

            // Accepts 1 to 200 ids, counting duplicates. A null request, an empty array or 201 ids
            // all return the generic preparation failure.
            if (request?.CaseIds is not { Length: > 0 and <= 200 })
            {
                return this.JsonError(QuickCaptureLocalization.Get("RunPreparationFailed"));
            }

            // Every return before Complete disposes the scope without completing it.
            using var auditScope = new TestCaseMutationScope(project);
            var permission = new TestCaseTreeController(project, user);
            // Duplicates are removed here, so testCases.Length counts distinct cases; the success
            // check below compares against it. A missing case, an empty case or a case the user
            // cannot view makes the whole request forbidden.
            var testCases = request.CaseIds
                .Distinct()
                .Select(project.TestCaseManager.GetTestCaseByID)
                .ToArray();
            if (testCases.Any(item => item == null || item.IsEmpty || !permission.CanViewTestCase(item)))
            {
                return this.HttpForbiddenResult();
            }

            var planningService = new TestPlanningStructureService();
            if (!planningService.CanCreatePlan(project, user, null))
            {
                return this.HttpForbiddenResult();
            }

            // The same null arguments given to CanCreatePlan are passed here. The title comes from
            // the first distinct case.
            var plan = planningService.CreatePlan(project, user, null, testCases[0].Title, null).Item;
            if (plan == null)
            {
                return this.JsonError(QuickCaptureLocalization.Get("RunPreparationFailed"));
            }

            // With test variants enabled, each distinct project variant is kept if its values
            // match any variant of the selected cases; null values only match null. Without
            // variants the list is empty.
            var sourceVariants = testCases
                .SelectMany(item => item.Variants)
                .ToArray();
            var variantIds = project.Settings.UseTestVariants
                ? project.TestCaseManager.GetAllDistinctTestCaseVariants()
                    .Where(candidate => sourceVariants.Any(variant =>
                        candidate.TestCaseVariantValues == null
                            ? variant.TestCaseVariantValues == null
                            : candidate.TestCaseVariantValues.HasSameVariantContent(variant.TestCaseVariantValues)))
                    .Select(variant => variant.ID)
                    .ToArray()
                : [];
            var addService = new PlannedTestLibraryAddService();
            // request.CaseIds is passed as received, duplicates included, while the checks below
            // count distinct cases.
            var preparation = addService.Prepare(project, user, new PlannedTestLibraryAddRequest(
                "test-plan-template",
                plan.ID,
                "tree",
                false,
                [],
                request.CaseIds,
                variantIds));
            var result = addService.Execute(preparation);
            var plannedCases = new TestRunCreationService().GetAvailableCases(project, user, plan);
            // Success needs three things: the add service to succeed, its added count to match,
            // and the plan's available cases to equal the distinct selection. For example, 3
            // distinct cases with only 2 added returns the failure message.
            if (result.Code != PlannedTestLibraryAddCode.Succeeded
                || result.AddedCaseCount != testCases.Length
                || plannedCases.Length != testCases.Length)
            {
                return this.JsonError(QuickCaptureLocalization.Get("RunPreparationFailed"));
            }

            auditScope.Complete();
            return this.Json(new
            {
                isSuccess = true,
                redirectUrl = Url.Action("New", "TestRun", new
                {
                    hash = plan.Hash,
                    caseIds = string.Join(",", plannedCases.Select(item => item.ID))
                })
            });
        }

        /// <summary>
        /// Lists the selectable values of one bug tracker advanced setting for a library item. The
        /// settings sent with the request are merged with those already stored, so values can
        /// depend on unsaved edits.
        /// </summary>
        [HttpPost("bug-tracker/configuration/list-values")]
        public IActionResult GetBugTrackerConfigurationListValues([FromBody] TestLibraryBugTrackerConfigurationListValuesRequest request)
        {
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return this.ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return this.UserNotFound();
            }

            // The key is trimmed, so a whitespace-only key counts as missing. These errors are
            // returned as JSON with a message, not as HTTP errors.
            var settingKey = request?.SettingKey?.Trim() ?? string.Empty;
            if (request == null || request.Id <= 0 || settingKey.Length == 0)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
            }

            var item = GetPermittableTestLibraryItem(project, user, request.ItemKind, request.Id);
            if (item == null)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410));
            }

            // The item must be a DBObjectBase for the edit check and an IDynamicSettingsProvider
            // for the bug tracker calls.
            if (item is not DBObjectBase baseObject || item is not IDynamicSettingsProvider itemSettings)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheTestLibraryItemTypeIsInvalid_DE8D2006));
            }

            if (!CanEditBasics(project, user, baseObject))
            {
                return this.JsonForbidden();
            }

            if (project.Context.Host.BugTrackerModule is not IBugTrackerModule bugTrackerModule
                || !project.Context.Host.BugTrackerModule.IsEnabled)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            // An item the module does not treat as configurable ends here with an error message.
            if (!bugTrackerModule.IsConfigurable(itemSettings))
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
            }

            // The project-level provider must be a usable ProjectPropertyGridProvider, because its
            // BugTrackerApi performs the lookup.
            var projectSettings = bugTrackerModule.GetPropertyGridProvider(project);
            if (projectSettings is not ProjectPropertyGridProvider projectProvider || !projectProvider.IsUsable)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, itemSettings.ProvidingContextInfo)));
            }

            var itemProvider = bugTrackerModule.GetPropertyGridProvider(itemSettings);
            try
            {
                // Settings are layered: project values first, then the item's effective values,
                // then the request's values. A later layer overwrites the same key, so project
                // A=1, item A=2 and request A=3 gives A=3.
                var advancedSettings = CreateBugTrackerAdvancedSettings(projectProvider);
                foreach (var setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(itemProvider))
                {
                    advancedSettings[setting.Key] = setting.Value;
                }

                foreach (var setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(request.AdvancedSettings))
                {
                    advancedSettings[setting.Key] = setting.Value;
                }

                // A positive ProjectId from the request wins; otherwise the item provider's lookup
                // is used.
                var bugTrackerProjectId = request.ProjectId > 0
                    ? request.ProjectId
                    : itemProvider.LookupBugTrackerProjectID();
                var listValues = projectProvider.BugTrackerApi.GetListValues(new FieldListValuesInformation
                {
                    ProjectID = bugTrackerProjectId,
                    SettingKey = settingKey,
                    AdvancedSettings = advancedSettings
                });

                // Entries whose value and name are both blank are dropped, and each field falls
                // back to the other. Value and Text both hold the combined string, and the list is
                // sorted case-insensitively in the current culture. A null result or null Values
                // gives an empty list.
                var values = listValues?.Values?
                    .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
                    .Select(x =>
                    {
                        var value = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty;
                        var name = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : value;
                        var text = BugTrackerHelper.CombineAdvancedSettingValue(name, value);
                        return new TestLibraryBugTrackerConfigurationListValueViewModel
                        {
                            Name = name,
                            Value = text,
                            Text = text
                        };
                    })
                    .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
                    .ToList()
                    ?? [];

                return this.Json(new TestLibraryBugTrackerConfigurationListValuesResponse
                {
                    IsSuccess = true,
                    Values = values
                });
            }
            catch (Exception ex)
            {
                return this.Json(CreateBugTrackerConfigurationListValuesError(ex.Message));
            }
        }
    }
}
