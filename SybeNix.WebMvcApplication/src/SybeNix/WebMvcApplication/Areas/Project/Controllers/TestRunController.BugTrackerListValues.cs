/*
 * Answers a POST from the Test Run Variables editor with the bug tracker's list values for one
 * advanced setting. The action resolves the current project, user and test run in turn and returns
 * the matching not-found result at the first one that is missing. It then checks the request and
 * requires update access to the test run. Inside the authorization callback it resolves the bug
 * tracker providers, calls the bug tracker API for the setting's values and maps them into a
 * sorted JSON list.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Returns the current Test Run details configured BugTracker field-list values for the Test Run Variables editor.
    /// </summary>
    /// <param name="id">Current Test Run ID sent in the URL and validated inside the action.</param>
    /// <param name="request">Advanced setting name and JSON-editor/designer form values needed for lookup.</param>
    [HttpPost("BugTrackerListValues/{id:int}", Name = "TestRun_BugTrackerListValues")]
    public async Task<IActionResult> BugTrackerListValues(int id, [FromBody] TestLibraryBugTrackerConfigurationListValuesRequest request)
    {
        Project project = this.GetCurrentProject();
        if (project is null)
        {
            return this.ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user is null)
        {
            return this.UserNotFound();
        }

        TestRun testRun = project.TestRunManager.GetTestRunByID(id);
        if (testRun is null)
        {
            return this.TestRunNotFound(id);
        }

        // Trimming makes a null request, a null key and a blank key all end in the same JSON
        // error, and a key such as " Priority " is sent as "Priority".
        string settingKey = request?.SettingKey?.Trim() ?? string.Empty;
        if (request is null || settingKey.Length == 0)
        {
            return this.Json(CreateDetailsBugTrackerListValuesError(WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
        }

        // A body Id of zero or less is ignored, so only a positive, differing Id is rejected. For
        // example, URL 7 with body 9 returns the invalid-ID error, while URL 7 with body 0 passes.
        if (request.Id > 0 && request.Id != id)
        {
            return this.Json(CreateDetailsBugTrackerListValuesError(WebUiRes.UiInvalidId_4D1CE6D5));
        }

        // Authorization is checked only after the lookups and input checks succeed, and the
        // callback's result becomes the action's response.
        return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
        {
            await Task.CompletedTask;

            // A non-null error result ends the request here. Otherwise the three out values are
            // the providers used below.
            IActionResult errorResult = this.TryGetDetailsBugTrackerConfigurationContext(
                project,
                user,
                testRun,
                out IDynamicSettingsProvider dynamicProvider,
                out BugTrackerPropertyGridProviderBase propertyGridProvider,
                out ProjectPropertyGridProvider projectPropertyGridProvider);

            if (errorResult is not null)
            {
                return errorResult;
            }

            // The error names the providing context, so the user can see where bug tracker
            // configuration is incomplete.
            if (!projectPropertyGridProvider.IsUsable)
            {
                return this.Json(CreateDetailsBugTrackerListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, dynamicProvider.ProvidingContextInfo)));
            }

            // Any exception thrown while building settings, calling the API or mapping values
            // still yields IsSuccess true with an empty list. The client then cannot tell a failed
            // lookup from a setting that has no values.
            try
            {
                Dictionary<string, string> advancedSettings =
                    CreateDetailsBugTrackerApiAdvancedSettings(
                        projectPropertyGridProvider,
                        propertyGridProvider,
                        request.AdvancedSettings);

                // The bug tracker project ID is chosen in this order: a positive request value,
                // then the first provider's lookup, then the project provider's lookup. For
                // example, a request value of 0 and a first lookup of -1 fall through to the
                // project provider.
                int bugTrackerProjectId =
                    request.ProjectId > 0
                        ? request.ProjectId
                        : propertyGridProvider.LookupBugTrackerProjectID();

                if (bugTrackerProjectId <= 0)
                {
                    bugTrackerProjectId = projectPropertyGridProvider.LookupBugTrackerProjectID();
                }

                BugTrackerApi.Common.Params.FieldListValuesResult result =
                    projectPropertyGridProvider.BugTrackerApi.GetListValues(
                        new BugTrackerApi.Common.Params.FieldListValuesInformation
                        {
                            ProjectID = bugTrackerProjectId,
                            SettingKey = settingKey,
                            AdvancedSettings = advancedSettings
                        });

                // Entries whose Value and Name are both blank are dropped. Otherwise each field
                // falls back to the other, so Name "High" with an empty Value gives "High" for
                // both. The combined string fills both Value and Text, Name keeps the display
                // name, and the list is sorted by Text ignoring case under the current culture.
                List<TestLibraryBugTrackerConfigurationListValueViewModel> values =
                    result?.Values?
                        .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
                        .Select(x =>
                        {
                            string rawValue = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty;
                            string rawDisplayName = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : rawValue;

                            string combinedSettingValue =
                                BugTrackerApi.Common.BugTrackerHelper.CombineAdvancedSettingValue(
                                    rawDisplayName,
                                    rawValue);

                            return new TestLibraryBugTrackerConfigurationListValueViewModel
                            {
                                Name = rawDisplayName,
                                Value = combinedSettingValue,
                                Text = combinedSettingValue
                            };
                        })
                        .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
                        .ToList();

                // A null result or null Values collection makes the chain above null, so this line
                // turns it into an empty list and the client always receives an array.
                values ??= new List<TestLibraryBugTrackerConfigurationListValueViewModel>();

                return this.Json(new TestLibraryBugTrackerConfigurationListValuesResponse
                {
                    IsSuccess = true,
                    Values = values
                });
            }
            catch
            {
                // Test Run Variables intentionally keep a safe empty autocomplete-result contract when BugTracker lookup cannot provide values.
                return this.Json(new TestLibraryBugTrackerConfigurationListValuesResponse
                {
                    IsSuccess = true,
                    Values = new List<TestLibraryBugTrackerConfigurationListValueViewModel>()
                });
            }
        });
    }
}
