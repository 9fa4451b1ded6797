/*
 * Serves the project's test result list page and the JSON endpoints behind it: listing, creating
 * and updating, deleting, reordering, toggling end-user selectability, saving editor heights, and
 * reading or saving bug tracker settings per result. Every action runs its body through
 * DoCallExceptionWrapped and resolves the current project and then the user. It then checks the
 * view role, and for changes also CanManageProjectTestResults. Results are fetched fresh from
 * TestResultManager.GetAllTestResults on each call, with null entries skipped, and changes are
 * persisted by calling Store on each changed result. The bug tracker endpoints share
 * TryGetBugTrackerConfigurationContext, which supplies the result, its provider and the project
 * provider, and they layer advanced settings before calling the tracker API. LoadResults and
 * MoveResult sort the same way, so a row index seen by the client means the same row in both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    /// <summary>
    /// Every action route below is relative to the "project/results" prefix, and every request must
    /// pass the "project" authorization policy before any action-level role check runs.
    /// </summary>
    [Area("Project")]
    [Authorize(Policy = "project")]
    [Route("project/results")]
    public sealed class ProjectTestResultsController : ProjectMvcBaseController
    {
        /// <summary>
        /// The constructor only forwards its dependencies to ProjectMvcBaseController; the
        /// controller keeps no state of its own between requests.
        /// </summary>
        public ProjectTestResultsController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings, IProjectAppRepositories repositories, IAuthorizationService authorizationService, ILogger<ProjectTestResultsController> logger, IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature)
            : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// Renders the page for anyone with the view role. Management rights are not required here
        /// and only feed the CanManageProjectSettings flag in the model.
        /// </summary>
        [HttpGet("")]
        public IActionResult Index()
        {
            return DoCallExceptionWrapped(() =>
            {
                // The guard order is the same in every action: a missing project gives
                // ProjectNotFound, then a missing user gives UserNotFound, then a failed role
                // check gives a forbidden result. Each stops the request before any data is read.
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                // The editor height is loaded under the "projectTestResults" scope, the same scope
                // SaveEditorHeight writes to, so a saved height shows up on the next page load.
                var result = new ProjectTestResultsIndexViewModel()
                {
                    CanManageProjectSettings = CanManageProjectTestResults(project, user),
                    DescriptionEditorHeight = ProjectSettingsEditorHeightPreferences.LoadHeight(project, user, "projectTestResults", "description"),
                    DefaultCreateOrderPosition = ProjectTestResultBasicsHelper.GetNextOrderPosition(
                    project.TestResultManager.GetAllTestResults()
                               .Where(testResult => testResult != null)
                               .Select(testResult => testResult.OrderPosition))
                };
                // Bug tracker fields are filled after the base model, and the page still renders
                // when the module is absent or disabled.
                PopulateBugTrackerConfiguration(project, result);

                // The view is addressed by full path, so it does not depend on the area's view
                // lookup conventions.
                return View("~/Areas/Project/Views/ProjectTestResults/Index.cshtml", result);
            });
        }

        /// <summary>
        /// Needs only the view role, not management rights, because the height is a per-user
        /// display preference and not a project setting.
        /// </summary>
        [HttpPost("editor-height")]
        [Produces("application/json")]
        public IActionResult SaveEditorHeight([FromBody] ProjectSettingsEditorHeightSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                string editorKey;
                // A null request or an unknown editor key returns an error before anything is
                // saved.
                if (request == null || !ProjectSettingsEditorHeightPreferences.TryNormalizeEditorKey(
                        request.EditorKey,
                        out editorKey))
                {
                    return JsonError(WebUiRes.UiTheEditorHeightCouldNotBeSaved_74F2C077);
                }

                // The normalized key from TryNormalizeEditorKey is stored, not the raw request
                // value, so differently written keys for the same editor map to one stored
                // preference.
                var height = ProjectSettingsEditorHeightPreferences.SaveHeight(
                    project,
                    user,
                    "projectTestResults",
                    editorKey,
                    request.Height);

                // Returns the normalized key and the height SaveHeight hands back, which may
                // differ from what was requested.
                return Json(new
                {
                    IsSuccess = true,
                    EditorKey = editorKey,
                    Height = height
                });
            });
        }

        /// <summary>
        /// Viewing requires the Administrator or SuperUser role. Changes also need
        /// CanManageProjectTestResults, which is checked separately.
        /// </summary>
        internal static bool CanViewProjectTestResults(User user)
        {
            // A null user returns false before HasRole is ever called.
            return user != null && user.HasRole(UserRole.Administrator, UserRole.SuperUser);
        }

        /// <summary>
        /// A new ProjectUserActionsController is built for each call, and the answer comes from its
        /// CanEditProjectSettings. Managing test results therefore depends on the right to edit
        /// project settings.
        /// </summary>
        internal static bool CanManageProjectTestResults(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
        {
            // Index uses this only as a display flag, while the mutating actions and the bug
            // tracker guard use it as a hard check.
            var userActionsController = new ProjectUserActionsController(project, user);

            return userActionsController.CanEditProjectSettings();
        }

        /// <summary>
        /// Failures built here go through Json with no status code set, so they arrive with the
        /// normal success status. Clients must read IsSuccess and not the HTTP status.
        /// </summary>
        private IActionResult JsonError(string message)
        {
            return Json(new
            {
                IsSuccess = false,
                Message = message
            });
        }

        /// <summary>
        /// Accepts both GET and POST so the DevExtreme data source can send its load options either
        /// way. DataSourceLoadOptions carries the grid's sort, filter and paging requests.
        /// </summary>
        [HttpGet("load")]
        [HttpPost("load")]
        [Produces("application/json")]
        public IActionResult LoadResults(DataSourceLoadOptions loadOption)
        {
            // Example of the sort and flags: IDs 5, 3 and 7 with positions 10, 10 and 20 come out
            // as 3, 5, 7. ID 3 gets false and true, ID 5 gets true and true, and ID 7 gets true
            // and false.
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                // ThenBy on ID gives a stable order when positions tie. MoveResult sorts the same
                // way, so the indexes it computes match the rows shown here.
                var allResults = project.TestResultManager.GetAllTestResults()
                                .Where(result => result != null)
                                .OrderBy(result => result.OrderPosition)
                                .ThenBy(result => result.ID)
                                .ToList();
                // Neighbour flags are computed from the full sorted list before DataSourceLoader
                // filters or pages it. The first row gets false for the first flag and the last
                // row false for the second, so the edges of the list cannot be moved past.
                var rows = allResults
                               .Select((result, index) => ProjectTestResultViewModelHelper.ToInListViewModel(
                                    result,
                                    user,
                                    CultureInfo.CurrentUICulture,
                                    index > 0,
                                    index < allResults.Count - 1))
                               .ToList();

                // DataSourceLoader works on the in-memory row list, so every result is loaded and
                // converted on each request before filtering and paging.
                return Json(DataSourceLoader.Load(rows, loadOption));
            });
        }

        /// <summary>
        /// No role check appears before the guard call because TryGetBugTrackerConfigurationContext
        /// performs both the view and the manage checks itself.
        /// </summary>
        [HttpPost("bugtracker/configuration/save")]
        [Produces("application/json")]
        public IActionResult SaveBugTrackerConfiguration([FromBody] ProjectTestResultBugTrackerConfigurationSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                BugTrackerPropertyGridProviderBase provider;
                // With a null request, Id 0 fails the persisted-ID check inside the guard, so the
                // guard's error is returned before the null check below is reached.
                var errorResult = TryGetBugTrackerConfigurationContext(
                    project,
                    user,
                    request?.Id ?? 0,
                    out var result,
                    out provider,
                    out var projectProvider);

                if (errorResult != null)
                {
                    return errorResult;
                }

                // This check is still needed because request members are read after it.
                if (request == null)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The request's tracker project ID and advanced settings are handed to
                // StoreConfiguration for this result. Nothing is persisted until the Store call
                // below.
                TestLibraryBugTrackerSettingsHelper.StoreConfiguration(
                    result,
                    request.ProjectId,
                    request.AdvancedSettings);

                // The default-checked flag only exists on the result-specific provider type; for
                // other providers it is ignored.
                if (provider is TestResultPropertyGridProvider resultProvider)
                {
                    resultProvider.IsAddToBugTrackingCheckBoxCheckedByDefault = request.AddToBugTrackingByDefault;
                }

                // A single Store persists both the stored configuration and the provider flag.
                result.Store();

                // The response carries the rebuilt grid row so the client can refresh that one row
                // from the stored state.
                return Json(new
                {
                    IsSuccess = true,
                    Message = WebUiRes.UiBugTrackerSettingsSaved_50138422,
                    Row = ProjectTestResultViewModelHelper.ToInListViewModel(
                        result,
                        user,
                        CultureInfo.CurrentUICulture)
                });
            });
        }

        /// <summary>
        /// Reuses the save request type but only reads Id and AdvancedSettings from it. It stores
        /// nothing and only queries the tracker for the projects it offers.
        /// </summary>
        [HttpPost("bugtracker/configuration/projects")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationProjects([FromBody] ProjectTestResultBugTrackerConfigurationSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                BugTrackerPropertyGridProviderBase resultProvider;
                var errorResult = TryGetBugTrackerConfigurationContext(
                    project,
                    user,
                    request?.Id ?? 0,
                    out var result,
                    out resultProvider,
                    out var projectProvider);

                if (errorResult != null)
                {
                    return errorResult;
                }

                if (request == null)
                {
                    // The error here uses the import-projects response shape and not JsonError, so
                    // the client parses the same type on success and on failure.
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheTestResultWasNotFound_823C83B8));
                }

                // IsUsable is checked before any tracker API call. The message names the result's
                // ProvidingContextInfo so the user can see which configuration is incomplete.
                if (!projectProvider.IsUsable)
                {
                    return Json(CreateBugTrackerImportProjectsError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, result.ProvidingContextInfo)));
                }

                try
                {
                    // Settings are layered and later writes win: project-level values first, then
                    // the result's effective settings, then the unsaved values from the request.
                    // This lets the project list reflect edits that have not been saved yet. Keys
                    // are compared case-insensitively.
                    var advancedSettings = CreateBugTrackerAdvancedSettings(projectProvider);

                    // Example of the layering: the project sets "Host" to a and the result's
                    // effective settings set "host" to b, so the key holds b. A request value for
                    // "HOST" then replaces it again, because the dictionary ignores case.
                    foreach (var setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(resultProvider))
                    {
                        advancedSettings[setting.Key] = setting.Value;
                    }

                    foreach (var setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(request.AdvancedSettings))
                    {
                        advancedSettings[setting.Key] = setting.Value;
                    }

                    // A null Infos list gives an empty list and not an error. Entries with
                    // ValueAsInt of 0 or less are dropped. The display name falls back from Name
                    // to Value to an empty string, and the list is sorted by that name ignoring
                    // case in the current culture.
                    var projects = projectProvider
                        .BugTrackerApi
                        .GetProjects(new ProjectsInformation
                        {
                            AdvancedSettings = advancedSettings
                        })
                        .Infos
                        ?.Where(bugTrackerProject => bugTrackerProject.ValueAsInt > 0)
                        .Select(bugTrackerProject => new TestLibraryBugTrackerImportProjectViewModel
                        {
                            ProjectId = bugTrackerProject.ValueAsInt,
                            ProjectName = bugTrackerProject.Name ?? bugTrackerProject.Value ?? string.Empty
                        })
                        .OrderBy(bugTrackerProject => bugTrackerProject.ProjectName,
                            StringComparer.CurrentCultureIgnoreCase)
                        .ToList()
                        ?? new List<TestLibraryBugTrackerImportProjectViewModel>();

                    return Json(new TestLibraryBugTrackerImportProjectsResponseViewModel
                    {
                        IsSuccess = true,
                        Projects = projects
                    });
                }
                catch (Exception ex)
                {
                    // Any exception from building the settings or from the tracker call becomes a
                    // JSON error carrying the exception message, so it never reaches
                    // DoCallExceptionWrapped.
                    return Json(CreateBugTrackerImportProjectsError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Returns the selectable values for one advanced setting, identified by SettingKey, for
        /// the tracker project that applies to this result. Nothing is stored.
        /// </summary>
        [HttpPost("bugtracker/configuration/list-values")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationListValues([FromBody] ProjectTestResultBugTrackerConfigurationListValuesRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                // The key is trimmed before use. A missing request or an all-whitespace key is
                // rejected before any lookup.
                var settingKey = request?.SettingKey?.Trim() ?? string.Empty;

                if (request == null || settingKey.Length == 0)
                {
                    // Key validation runs before the guard, so an empty key returns this error
                    // before permissions or the result are checked.
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
                }

                BugTrackerPropertyGridProviderBase resultProvider;
                // Unlike the other bug tracker endpoints, request is known to be non-null here, so
                // request.Id is passed directly.
                var errorResult = TryGetBugTrackerConfigurationContext(
                    project,
                    user,
                    request.Id,
                    out var result,
                    out resultProvider,
                    out var projectProvider);

                if (errorResult != null)
                {
                    return errorResult;
                }

                // Example of the fallback below: request.ProjectId is 0 and the result provider's
                // lookup returns 0, so the project provider's tracker project ID is the one sent
                // to GetListValues.
                if (!projectProvider.IsUsable)
                {
                    return Json(CreateBugTrackerConfigurationListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, result.ProvidingContextInfo)));
                }

                try
                {
                    // Same layering as the project lookup: project settings, then the result's
                    // stored settings, then the request overrides.
                    var advancedSettings = CreateBugTrackerAdvancedSettings(projectProvider);

                    foreach (var setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(resultProvider))
                    {
                        advancedSettings[setting.Key] = setting.Value;
                    }

                    foreach (var setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(request.AdvancedSettings))
                    {
                        advancedSettings[setting.Key] = setting.Value;
                    }

                    // The project ID falls back in order: the request, then the result's stored
                    // tracker project, then the project-level tracker project. A value of 0 or
                    // less means unset at each step.
                    var bugTrackerProjectId = request.ProjectId > 0
                        ? request.ProjectId
                        : resultProvider.LookupBugTrackerProjectID();

                    // The project-level lookup is used only when both earlier sources gave 0 or
                    // less. If it also gives 0 or less, that value is still sent as is.
                    if (bugTrackerProjectId <= 0)
                    {
                        bugTrackerProjectId = projectProvider.LookupBugTrackerProjectID();
                    }

                    // A null response or null Values gives an empty list. Entries whose Value and
                    // Name are both blank or whitespace are dropped before mapping.
                    var listValues = projectProvider
                        .BugTrackerApi
                        .GetListValues(new FieldListValuesInformation
                        {
                            ProjectID = bugTrackerProjectId,
                            SettingKey = settingKey,
                            AdvancedSettings = advancedSettings
                        })
                        ?.Values
                        ?.Where(value => !string.IsNullOrWhiteSpace(value.Value)
                                          || !string.IsNullOrWhiteSpace(value.Name))
                        .Select(value =>
                        {
                            // Value wins when it is not blank, otherwise Name is used. Example:
                            // Value "" and Name "High" give "High"; Value "3" and Name null give
                            // "3".
                            var itemValue = !string.IsNullOrWhiteSpace(value.Value) ? value.Value : value.Name ?? string.Empty;
                            // Name wins when it is not blank, otherwise the value chosen above is
                            // reused, so neither field ends up blank for a kept entry. Example:
                            // Value "3" and Name null give itemName "3".
                            var itemName = !string.IsNullOrWhiteSpace(value.Name) ? value.Name : itemValue;
                            // Both Value and Text receive the combined string from
                            // CombineAdvancedSettingValue, so the client shows and sends back the
                            // same combined form. Name keeps only the display part.
                            var combinedValue = BugTrackerHelper.CombineAdvancedSettingValue(itemName, itemValue);

                            return new TestLibraryBugTrackerConfigurationListValueViewModel
                            {
                                Name = itemName,
                                Value = combinedValue,
                                Text = combinedValue
                            };
                        })
                        .OrderBy(value => value.Text, StringComparer.CurrentCultureIgnoreCase)
                        .ToList()
                        ?? new List<TestLibraryBugTrackerConfigurationListValueViewModel>();

                    // The success response uses the same type as
                    // CreateBugTrackerConfigurationListValuesError, so the client reads one shape.
                    return Json(new TestLibraryBugTrackerConfigurationListValuesResponse
                    {
                        IsSuccess = true,
                        Values = listValues
                    });
                }
                catch (Exception ex)
                {
                    // Errors from the tracker call or from building the settings dictionary come
                    // back as JSON carrying the exception message.
                    return Json(CreateBugTrackerConfigurationListValuesError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Changes only the end-user selectability flag and requires both the view role and
        /// management rights.
        /// </summary>
        [HttpPost("set-selectable")]
        [Produces("application/json")]
        public IActionResult SetSelectable([FromBody] ProjectTestResultSelectableUpdateRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                if (!CanManageProjectTestResults(project, user))
                {
                    return this.HttpForbiddenResult();
                }

                // IsPersistedResultId filters out IDs that cannot belong to a stored result before
                // the full list is scanned.
                if (request == null || !ProjectTestResultBasicsHelper.IsPersistedResultId(request.Id))
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The lookup scans every result by ID; there is no direct fetch by ID here.
                var result = project.TestResultManager.GetAllTestResults()
                                .Where(testResult => testResult != null)
                                .FirstOrDefault(testResult => testResult.ID == request.Id);

                if (result == null)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // Only the flag is changed on the loaded result, and Store persists it.
                result.IsSelectableByEndUser = request.IsSelectableByEndUser;
                result.Store();

                return Json(new
                {
                    IsSuccess = true
                });
            });
        }

        /// <summary>
        /// A partial update. The name is always required and always written, while most other
        /// fields change only when the request supplies them.
        /// </summary>
        [HttpPost("update-basics")]
        [Produces("application/json")]
        public IActionResult UpdateBasics([FromBody] ProjectTestResultBasicsUpdateRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                if (!CanManageProjectTestResults(project, user))
                {
                    return this.HttpForbiddenResult();
                }

                if (request == null || !ProjectTestResultBasicsHelper.IsPersistedResultId(request.Id))
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The list is built once and used both to find the result and for the name
                // uniqueness check.
                var allResults = project.TestResultManager.GetAllTestResults()
                                .Where(testResult => testResult != null)
                                .ToList();
                var result = allResults.FirstOrDefault(testResult => testResult.ID == request.Id);

                if (result == null)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The name is normalized first; HasName judges the normalized value, and that same
                // value is what gets stored.
                var normalizedName = ProjectTestResultBasicsHelper.NormalizeName(request.Name);

                if (!ProjectTestResultBasicsHelper.HasName(normalizedName))
                {
                    return JsonError(WebUiRes.UiTheTestResultNameIsRequired_19DB5229);
                }

                // The availability check sees every result's ID and name together with the ID
                // being edited. It runs before any field on the result is touched.
                if (!ProjectTestResultBasicsHelper.IsNameAvailable(
                        normalizedName,
                        allResults.Select(testResult => (testResult.ID, testResult.Name)),
                        request.Id))
                {
                    return JsonError(WebUiRes.UiATestResultWithThisNameAlreadyExists_4ADE42A6);
                }

                // For update-basics, a null field means leave it unchanged. Only fields that are
                // present are validated and applied.
                var hasTextColor = request.TextColor != null;
                var hasChartColor = request.ChartColor != null;
                var hasMode = request.Mode.HasValue;
                var hasDescriptionHtml = request.DescriptionHtml != null;
                var hasImageData = request.ImageDataUrl != null;
                // These normalized values are only read when the matching has-flag is true, so the
                // empty defaults are never stored.
                var normalizedTextColor = string.Empty;
                var normalizedChartColor = string.Empty;
                Image image = null;

                // The validation order decides which error is reported when several fields are
                // bad: mode, then text color, then chart color, then image.
                if (hasMode && !ProjectTestResultBasicsHelper.IsEditableMode(request.Mode.Value))
                {
                    return JsonError(WebUiRes.UiTheTestResultTypeIsRequired_9D0D1C54);
                }

                if (hasTextColor && !ProjectTestResultBasicsHelper.TryNormalizeColorCode(
                        request.TextColor,
                        out normalizedTextColor))
                {
                    return JsonError(WebUiRes.UiAColorValueIsInvalid_2EB9F3D8);
                }

                if (hasChartColor && !ProjectTestResultBasicsHelper.TryNormalizeColorCode(
                        request.ChartColor,
                        out normalizedChartColor))
                {
                    return JsonError(WebUiRes.UiAColorValueIsInvalid_2EB9F3D8);
                }

                // The image is decoded before any mutation, so an invalid image aborts with
                // nothing changed. Every return after this point is covered by the finally below.
                if (hasImageData && !ProjectTestResultBasicsHelper.TryCreateImageFromDataUrl(
                        request.ImageDataUrl,
                        out image))
                {
                    return JsonError(WebUiRes.UiTheSelectedImageFileIsInvalid_Manual);
                }

                try
                {
                    result.Name = normalizedName;

                    // ShortName follows the same null-means-unchanged rule but is checked on the
                    // request directly; a non-null value goes through NormalizeShortName.
                    if (request.ShortName != null)
                    {
                        result.ShortName = ProjectTestResultBasicsHelper.NormalizeShortName(request.ShortName);
                    }

                    if (hasMode)
                    {
                        result.Mode = request.Mode.Value;
                        // ImageKey is derived from the mode and written together with it, so the
                        // two stay in step.
                        result.ImageKey = ProjectTestResultBasicsHelper.GetModeImageKey(request.Mode.Value);
                    }

                    if (hasDescriptionHtml)
                    {
                        // The submitted HTML is decoded first, a null decode result becomes an
                        // empty string, and MapImageUrlsToPlaceHolder then rewrites image URLs
                        // with the result as context before the text goes into DescriptionRaw.
                        result.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(result, WebUtility.HtmlDecode(request.DescriptionHtml) ?? string.Empty);
                    }

                    if (request.OrderPosition.HasValue)
                    {
                        // NormalizeOrderPosition gets the result's current position as its
                        // fallback value.
                        result.OrderPosition = ProjectTestResultBasicsHelper.NormalizeOrderPosition(
                            request.OrderPosition,
                            result.OrderPosition);
                    }

                    // IsSelectableByEndUser is a nullable flag here; only a present value is
                    // applied.
                    if (request.IsSelectableByEndUser.HasValue)
                    {
                        result.IsSelectableByEndUser = request.IsSelectableByEndUser.Value;
                    }

                    // ClearImage runs before new image data is applied, so sending both replaces
                    // the image.
                    if (request.ClearImage)
                    {
                        result.Image = null;
                    }

                    if (hasImageData)
                    {
                        result.Image = image;
                    }

                    if (hasTextColor)
                    {
                        // ApplyColor changes the result's existing TextColorInfo object in place
                        // instead of replacing it.
                        ProjectTestResultBasicsHelper.ApplyColor(result.TextColorInfo, normalizedTextColor);
                    }

                    if (hasChartColor)
                    {
                        ProjectTestResultBasicsHelper.ApplyColor(result.ChartColorInfo, normalizedChartColor);
                    }

                    // One Store call persists every field set above together.
                    result.Store();
                }
                finally
                {
                    // The decoded image is disposed after Store. This assumes Store has already
                    // persisted whatever it needs from the image by then.
                    image?.Dispose();
                }

                // The returned row is built from the updated result so the grid can replace its
                // row.
                return Json(new
                {
                    IsSuccess = true,
                    Row = ProjectTestResultViewModelHelper.ToInListViewModel(
                        result,
                        user,
                        CultureInfo.CurrentUICulture)
                });
            });
        }

        /// <summary>
        /// Creates a result when Id is 0 or fully updates an existing one. ShortName and Mode are
        /// always overwritten here, while description, image and colors stay optional.
        /// </summary>
        [HttpPost("save")]
        [Produces("application/json")]
        public IActionResult SaveResult([FromBody] ProjectTestResultSaveRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                if (!CanManageProjectTestResults(project, user))
                {
                    return this.HttpForbiddenResult();
                }

                // An Id of 0 means create; a negative Id is rejected. A positive Id must match an
                // existing result.
                if (request == null || request.Id < 0)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The same name normalization and HasName rule as UpdateBasics applies to both
                // create and update.
                var normalizedName = ProjectTestResultBasicsHelper.NormalizeName(request.Name);

                if (!ProjectTestResultBasicsHelper.HasName(normalizedName))
                {
                    return JsonError(WebUiRes.UiTheTestResultNameIsRequired_19DB5229);
                }

                // Unlike UpdateBasics, Mode is required here because a new result needs a type.
                if (!request.Mode.HasValue || !ProjectTestResultBasicsHelper.IsEditableMode(request.Mode.Value))
                {
                    return JsonError(WebUiRes.UiTheTestResultTypeIsRequired_9D0D1C54);
                }

                // The list is captured before any new result exists, so the uniqueness check and
                // the default position below only see results that already existed.
                var allResults = project.TestResultManager.GetAllTestResults()
                                .Where(result => result != null)
                                .ToList();

                // For a create, request.Id is 0 and is passed to IsNameAvailable together with
                // every existing (ID, Name) pair.
                if (!ProjectTestResultBasicsHelper.IsNameAvailable(
                        normalizedName,
                        allResults.Select(result => (result.ID, result.Name)),
                        request.Id))
                {
                    return JsonError(WebUiRes.UiATestResultWithThisNameAlreadyExists_4ADE42A6);
                }

                // Null means absent for these fields, as in UpdateBasics. Here the image is
                // validated first, then the colors.
                var hasImageData = request.ImageDataUrl != null;
                var hasTextColor = request.TextColor != null;
                var hasChartColor = request.ChartColor != null;
                var hasDescriptionHtml = request.DescriptionHtml != null;
                var normalizedTextColor = string.Empty;
                var normalizedChartColor = string.Empty;
                Image image = null;

                // Validation that can fail runs before CreateNewTestResult, so rejected requests
                // never create a result.
                if (hasImageData && !ProjectTestResultBasicsHelper.TryCreateImageFromDataUrl(
                        request.ImageDataUrl,
                        out image))
                {
                    // No image was decoded on this path, so there is nothing to dispose before
                    // returning.
                    return JsonError(WebUiRes.UiTheSelectedImageFileIsInvalid_Manual);
                }

                if (hasTextColor && !ProjectTestResultBasicsHelper.TryNormalizeColorCode(
                        request.TextColor,
                        out normalizedTextColor))
                {
                    // An early return here is outside the later try/finally, so the decoded image
                    // has to be disposed by hand.
                    image?.Dispose();

                    return JsonError(WebUiRes.UiAColorValueIsInvalid_2EB9F3D8);
                }

                if (hasChartColor && !ProjectTestResultBasicsHelper.TryNormalizeColorCode(
                        request.ChartColor,
                        out normalizedChartColor))
                {
                    image?.Dispose();

                    return JsonError(WebUiRes.UiAColorValueIsInvalid_2EB9F3D8);
                }

                // A positive Id is looked up only in the list captured above; an Id of 0 skips the
                // lookup and leads to a create.
                var existingResult = request.Id > 0
                    ? allResults.FirstOrDefault(result => result.ID == request.Id)
                    : null;

                // A positive Id with no match is rejected here, so an update never turns into a
                // create.
                if (request.Id > 0 && existingResult == null)
                {
                    image?.Dispose();

                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // CreateNewTestResult is reached only after every validation has passed, and all
                // fields below are set on the new object before the single Store.
                var result = existingResult ?? project.TestResultManager.CreateNewTestResult();
                // isNewResult drives both defaults below: selectability and the fallback order
                // position.
                var isNewResult = existingResult == null;

                try
                {
                    if (isNewResult)
                    {
                        // Only new results default to selectable. Existing results keep their flag
                        // unless the request sets one elsewhere.
                        result.IsSelectableByEndUser = request.IsSelectableByEndUser ?? true;
                    }

                    // A new result defaults to the next position after existing ones, and an
                    // existing result keeps its own position, when the request gives none.
                    result.OrderPosition = ProjectTestResultBasicsHelper.NormalizeOrderPosition(
                        request.OrderPosition,
                        isNewResult
                            ? ProjectTestResultBasicsHelper.GetNextOrderPosition(allResults.Select(testResult => testResult.OrderPosition))
                            : result.OrderPosition);
                    result.Name = normalizedName;
                    // Unlike UpdateBasics, ShortName is written even when the request sends null;
                    // NormalizeShortName receives the null.
                    result.ShortName = ProjectTestResultBasicsHelper.NormalizeShortName(request.ShortName);
                    result.Mode = request.Mode.Value;
                    // ImageKey is recomputed from the mode on every save, as in UpdateBasics.
                    result.ImageKey = ProjectTestResultBasicsHelper.GetModeImageKey(request.Mode.Value);

                    // ClearImage is applied before the new image data further down, so sending
                    // both leaves the new image in place.
                    if (request.ClearImage)
                    {
                        result.Image = null;
                    }

                    if (hasDescriptionHtml)
                    {
                        // The description uses the same decode and placeholder mapping as
                        // UpdateBasics, and only when DescriptionHtml is present.
                        result.DescriptionRaw = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(result, WebUtility.HtmlDecode(request.DescriptionHtml) ?? string.Empty);
                    }

                    if (hasImageData)
                    {
                        result.Image = image;
                    }

                    if (hasTextColor)
                    {
                        ProjectTestResultBasicsHelper.ApplyColor(result.TextColorInfo, normalizedTextColor);
                    }

                    if (hasChartColor)
                    {
                        ProjectTestResultBasicsHelper.ApplyColor(result.ChartColorInfo, normalizedChartColor);
                    }

                    // For a new result this Store is the one call that persists it with all of its
                    // fields.
                    result.Store();
                }
                finally
                {
                    // The decoded image is disposed after Store, on success and on exception
                    // alike.
                    image?.Dispose();
                }

                // The returned row lets the client add the new row or replace the existing one.
                return Json(new
                {
                    IsSuccess = true,
                    Row = ProjectTestResultViewModelHelper.ToInListViewModel(
                        result,
                        user,
                        CultureInfo.CurrentUICulture)
                });
            });
        }

        /// <summary>
        /// Accepts a single Id, an Ids array, or both. IDs that fail IsPersistedResultId are
        /// dropped silently instead of causing an error.
        /// </summary>
        [HttpPost("delete")]
        [Produces("application/json")]
        public IActionResult DeleteResult([FromBody] ProjectTestResultDeleteRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                if (!CanManageProjectTestResults(project, user))
                {
                    return this.HttpForbiddenResult();
                }

                // Example: Id 4 and Ids [4, 7, 0] give [4, 4, 7] after filtering and [4, 7] after
                // Distinct. If ID 7 no longer exists, one match against two requested IDs fails
                // the count check.
                var requestedIds = new List<int>();

                if (request != null)
                {
                    if (ProjectTestResultBasicsHelper.IsPersistedResultId(request.Id))
                    {
                        requestedIds.Add(request.Id);
                    }

                    requestedIds.AddRange(
                        (request.Ids ?? Array.Empty<int>()).Where(ProjectTestResultBasicsHelper.IsPersistedResultId));
                }

                // Id and Ids can overlap; duplicates are removed so the count check below compares
                // unique IDs.
                requestedIds = requestedIds.Distinct().ToList();

                // A request whose IDs were all filtered out or missing ends here with the
                // not-found error.
                if (requestedIds.Count <= 0)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // Matching uses the unique ID list against a full scan of all results.
                var resultsToDelete = project.TestResultManager.GetAllTestResults()
                                             .Where(result => result != null && requestedIds.Contains(result.ID))
                                             .ToList();

                // The request fails as a whole if any requested ID no longer exists, so nothing is
                // deleted in part.
                if (resultsToDelete.Count != requestedIds.Count)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // Deletes happen one by one; a failure partway through leaves the earlier
                // deletions in effect.
                foreach (var result in resultsToDelete)
                {
                    // Each result deletes itself through its own Delete call; there is no single
                    // batch call.
                    result.Delete();
                }

                return Json(new
                {
                    IsSuccess = true
                });
            });
        }

        /// <summary>
        /// Moves one result up or down by one step in the displayed order, by rewriting
        /// OrderPosition values.
        /// </summary>
        [HttpPost("move")]
        [Produces("application/json")]
        public IActionResult MoveResult([FromBody] ProjectTestResultMoveRequest request)
        {
            return DoCallExceptionWrapped(() =>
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

                if (!CanViewProjectTestResults(user))
                {
                    return this.HttpForbiddenResult();
                }

                if (!CanManageProjectTestResults(project, user))
                {
                    return this.HttpForbiddenResult();
                }

                // IDs that cannot belong to a stored result are rejected before the list is
                // loaded.
                if (request == null || !ProjectTestResultBasicsHelper.IsPersistedResultId(request.Id))
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // Must use the same ordering as LoadResults; otherwise the target index would
                // point at a different row than the one the user saw.
                var orderedResults = project.TestResultManager.GetAllTestResults()
                                .Where(testResult => testResult != null)
                                .OrderBy(testResult => testResult.OrderPosition)
                                .ThenBy(testResult => testResult.ID)
                                .ToList();
                // The result is looked up in the sorted list that is later passed to
                // ApplyProjectTestResultOrderMove, so both work on the same objects.
                var result = orderedResults.FirstOrDefault(testResult => testResult.ID == request.Id);

                if (result == null)
                {
                    return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
                }

                // The helper gets the ID, a direction string and the (ID, position) pairs in
                // display order. When it returns false, for example for the first row moved up,
                // nothing is written.
                if (!ProjectTestResultBasicsHelper.TryGetMoveTargetIndex(
                        request.Id,
                        GetProjectTestResultMoveDirection(request),
                        orderedResults.Select(testResult => (testResult.ID, testResult.OrderPosition)),
                        out var targetIndex))
                {
                    return JsonError(WebUiRes.UiTheTestResultCannotBeMovedAnyFurther_AD17A7EF);
                }

                // Only the positions of the affected results are rewritten and stored, one Store
                // per row, with no enclosing transaction.
                ApplyProjectTestResultOrderMove(orderedResults, result, targetIndex);

                // The success reply has no rows, so the client has to reload the grid to see the
                // new order.
                return Json(new
                {
                    IsSuccess = true
                });
            });
        }

        /// <summary>
        /// An explicit Direction takes precedence. Without one, the MoveUp flag picks between up
        /// and down.
        /// </summary>
        private static string GetProjectTestResultMoveDirection(ProjectTestResultMoveRequest request)
        {
            // Direction is returned as sent, without trimming or lower-casing;
            // TryGetMoveTargetIndex interprets the string.
            if (!string.IsNullOrWhiteSpace(request.Direction))
            {
                return request.Direction;
            }

            // The fallback produces only the lower-case strings "up" and "down".
            return request.MoveUp
                ? "up"
                : "down";
        }

        /// <summary>
        /// Moves one result to targetIndex while keeping the set of OrderPosition values unchanged:
        /// the old positions are reassigned by slot after the reorder. Example: positions
        /// [10,20,30] for A,B,C, moving C to index 0 gives C=10, A=20, B=30. Only rows whose
        /// position changed are stored.
        /// </summary>
        private static void ApplyProjectTestResultOrderMove(
            List<TestResult> orderedResults,
            TestResult result,
            int targetIndex)
        {
            // Snapshot taken before the list is mutated; the loop below hands these values back
            // out by index, so they must reflect the original order.
            var originalOrderPositions = orderedResults
                                         .Select(testResult => testResult.OrderPosition)
                                         .ToArray();

            // Matching is by ID, so the index is found even if the passed result is a different
            // object with the same ID.
            var currentIndex = orderedResults.FindIndex(testResult => testResult.ID == result.ID);

            // Out-of-range or unknown input leaves the order untouched instead of throwing from
            // RemoveAt or Insert.
            if (currentIndex < 0 || targetIndex < 0 || targetIndex >= orderedResults.Count)
            {
                return;
            }

            // Removing first and then inserting means targetIndex refers to the final position in
            // the list, not the position before removal.
            orderedResults.RemoveAt(currentIndex);
            orderedResults.Insert(targetIndex, result);

            // Example with positions [10, 10, 20] for A, B, C, moving C to index 0: the list
            // becomes C, A, B. C changes from 20 to 10 and A from 10 to 10 stays, while B changes
            // from 10 to 20, so only C and B are stored.
            for (var index = 0; index < orderedResults.Count; index++)
            {
                var testResult = orderedResults[index];

                // Skips Store for rows that end up at the same position, so a move between
                // neighbours writes only the two swapped rows.
                if (testResult.OrderPosition == originalOrderPositions[index])
                {
                    continue;
                }

                testResult.OrderPosition = originalOrderPositions[index];
                // Each changed row is stored right away, one Store per row.
                testResult.Store();
            }
        }

        /// <summary>
        /// Leaves HasBugTrackerConfiguration at its default when the module is missing, disabled or
        /// does not return a project provider.
        /// </summary>
        private static void PopulateBugTrackerConfiguration(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            ProjectTestResultsIndexViewModel model)
        {
            // The module comes from the project's host context and may be null; that case returns
            // early below.
            var bugTrackerModule = project.Context.Host.BugTrackerModule;

            if (bugTrackerModule == null || !bugTrackerModule.IsEnabled)
            {
                return;
            }

            // Only a ProjectPropertyGridProvider counts as configured; any other provider type, or
            // null, leaves the page without bug tracker settings.
            if (!(bugTrackerModule.GetPropertyGridProvider(project) is ProjectPropertyGridProvider projectPropertyGridProvider))
            {
                return;
            }

            model.HasBugTrackerConfiguration = true;
            // This read sits outside the try block below, so an exception from it is not caught
            // here and propagates to the caller.
            model.BugTrackerProjectAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(project);

            // If reading provider metadata fails, the page still renders with empty setting names
            // and help text.
            try
            {
                var advancedSettingsInformation = projectPropertyGridProvider.BugTrackerAdvancedSettings;
                // Blank names are dropped and case-insensitive duplicates are merged before a
                // culture-aware sort.
                model.BugTrackerSupportedAdvancedSettingNames = (advancedSettingsInformation.SupportedAdvancedSettingNames ?? Array.Empty<string>())
                                                                .Where(value => !string.IsNullOrWhiteSpace(value))
                                                                .Distinct(StringComparer.OrdinalIgnoreCase)
                                                                .OrderBy(value => value, StringComparer.CurrentCultureIgnoreCase)
                                                                .ToList();
                // A null help text becomes an empty string, so the view always gets a string.
                model.BugTrackerAdvancedSettingsHelpText = projectPropertyGridProvider.BugTrackerInformation.Text ?? string.Empty;
            }
            catch
            {
                // The bare catch handles every exception, including one from a null
                // BugTrackerAdvancedSettings or BugTrackerInformation, and resets both fields
                // together.
                model.BugTrackerSupportedAdvancedSettingNames = new List<string>();
                model.BugTrackerAdvancedSettingsHelpText = string.Empty;
            }
        }

        /// <summary>
        /// Shared guard for the bug tracker endpoints. It returns an error result, or null once all
        /// three out values are set. Callers must check for a non-null return before using the
        /// outs, which stay null on failure.
        /// </summary>
        private IActionResult TryGetBugTrackerConfigurationContext(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int resultId,
            out TestResult result,
            out BugTrackerPropertyGridProviderBase resultProvider,
            out ProjectPropertyGridProvider projectProvider)
        {
            // C# requires every out parameter to be assigned before any return, so all three start
            // as null and only the success path fills them.
            result = null;
            resultProvider = null;
            projectProvider = null;

            // The guard repeats both permission checks, which is why the bug tracker actions
            // perform none of their own.
            if (!CanViewProjectTestResults(user))
            {
                return this.HttpForbiddenResult();
            }

            if (!CanManageProjectTestResults(project, user))
            {
                return this.HttpForbiddenResult();
            }

            // A resultId that cannot belong to a stored result, including the 0 used for a null
            // request, stops here before the full scan.
            if (!ProjectTestResultBasicsHelper.IsPersistedResultId(resultId))
            {
                return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
            }

            // Same full-scan lookup by ID as the other actions, with null entries skipped.
            result = project.TestResultManager.GetAllTestResults()
                          .Where(r => r != null)
                          .FirstOrDefault(r => r.ID == resultId);

            if (result == null)
            {
                return JsonError(WebUiRes.UiTheTestResultWasNotFound_823C83B8);
            }

            var bugTrackerModule = project.Context.Host.BugTrackerModule;

            // The type test also rejects a null module, so IsEnabled is never read on null.
            if (!(bugTrackerModule is IBugTrackerModule concreteBugTrackerModule)
                || !bugTrackerModule.IsEnabled)
            {
                return JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
            }

            // IsConfigurable is decided per result by the module, so one result may accept bug
            // tracker settings while another does not.
            if (!concreteBugTrackerModule.IsConfigurable(result))
            {
                return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            // The project-level provider must be a ProjectPropertyGridProvider, because callers
            // need its IsUsable flag, its BugTrackerApi and its settings lookups.
            if (!(concreteBugTrackerModule.GetPropertyGridProvider(project) is ProjectPropertyGridProvider concreteProjectProvider))
            {
                return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
            }

            // projectProvider is assigned only after every check has passed, so callers never see
            // a partly filled set of out values.
            projectProvider = concreteProjectProvider;
            // The result-level provider is not type-checked here and is used as returned by the
            // module.
            resultProvider = concreteBugTrackerModule.GetPropertyGridProvider(result);

            return null;
        }

        /// <summary>
        /// The dictionary ignores case, so later layers replace earlier values whatever the case of
        /// the key. If the provider returns two keys differing only in case, ToDictionary throws
        /// ArgumentException, which the callers' catch turns into a JSON error.
        /// </summary>
        private static Dictionary<string, string> CreateBugTrackerAdvancedSettings(ProjectPropertyGridProvider provider)
        {
            return provider.LookupBugTrackerAdvancedSettings()
                           .ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the same response type as a successful project lookup, with IsSuccess false and
        /// only a message.
        /// </summary>
        private static TestLibraryBugTrackerImportProjectsResponseViewModel CreateBugTrackerImportProjectsError(string message)
        {
            return new TestLibraryBugTrackerImportProjectsResponseViewModel
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Uses the same response type as a successful list-values lookup, so the client reads one
        /// shape for both outcomes.
        /// </summary>
        private static TestLibraryBugTrackerConfigurationListValuesResponse CreateBugTrackerConfigurationListValuesError(string message)
        {
            return new TestLibraryBugTrackerConfigurationListValuesResponse
            {
                IsSuccess = false,
                Message = message
            };
        }
    }
}
