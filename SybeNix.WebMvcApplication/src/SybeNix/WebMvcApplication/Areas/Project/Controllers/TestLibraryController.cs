/*
 * Serves the JSON endpoints behind a test library item's bug tracker configuration dialog and
 * behind importing test cases from the bug tracker into a test unit. Each endpoint resolves the
 * current project and user, then checks the target item or unit, the bug tracker module and the
 * project-level property grid provider before it calls the bug tracker API. The dialog endpoints
 * build one case-insensitive advanced-settings dictionary in layers: the project's settings, then
 * the item's effective settings, then the unsaved request values, with later layers winning per
 * key. Most failures come back as JSON objects with IsSuccess false rather than as HTTP errors,
 * while permission failures go through JsonForbidden. The save endpoint writes the settings,
 * stores the item and then builds a fresh property grid provider so the response reflects the
 * saved values.
 */
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers {
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class TestLibraryController : ProjectMvcBaseController {

        /// <summary>
        /// Loads the bug tracker projects for the configuration dialog using the values
        /// currently being edited.
        /// </summary>
        /// <param name="request">The unsaved configuration values from the detail page.</param>
        /// <returns>A JSON response containing the bug tracker projects.</returns>
        [HttpPost("bugtracker/configuration/projects")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationProjects([FromBody] TestLibraryBugTrackerConfigurationSaveRequest request) {
            return DoCallExceptionWrapped(() => {
                // The checks run in a fixed order (project, user, request, item, item type, edit
                // permission, module, configurability, project provider), and the first one that
                // fails produces the response.
                Project project = this.GetCurrentProject();
                if (project == null) {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) {
                    return UserNotFound();
                }

                // A missing body and a non-positive id both count as a missing item, and the error
                // goes out as JSON through the projects-response error helper rather than as an
                // HTTP status.
                if (request == null || request.Id <= 0) {
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410));
                }

                // A null result, whether the item does not exist or this user may not reach it,
                // gets the same not-found message as a bad id.
                IPermittableObject permittableObject = GetPermittableTestLibraryItem(project, user, request.ItemKind, request.Id);
                if (permittableObject == null) {
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410));
                }

                // The item must be both a DBObjectBase, for the edit-permission check, and an
                // IDynamicSettingsProvider, for its settings; if either cast fails the item type
                // is reported as invalid.
                DBObjectBase editableItem = permittableObject as DBObjectBase;
                IDynamicSettingsProvider settingsProvider = permittableObject as IDynamicSettingsProvider;
                if (editableItem == null || settingsProvider == null) {
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheTestLibraryItemTypeIsInvalid_DE8D2006));
                }

                // Listing projects needs the same edit permission as saving, and this failure
                // returns JsonForbidden instead of the IsSuccess false shape.
                if (!CanEditBasics(project, user, editableItem)) {
                    return JsonForbidden();
                }

                BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
                // The host module must also implement IBugTrackerModule, which supplies
                // IsConfigurable and the per-item property grid, and it must be enabled; a null
                // module fails the cast and takes this branch too.
                IBugTrackerModule webBugTrackerModule = bugTrackerModule as IBugTrackerModule;
                if (webBugTrackerModule == null || !bugTrackerModule.IsEnabled) {
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                // An item the module says is not configurable gets the same message that the save
                // endpoint uses.
                if (!webBugTrackerModule.IsConfigurable(settingsProvider)) {
                    return Json(CreateBugTrackerImportProjectsError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
                }

                // The project-level provider supplies the API connection and the base advanced
                // settings, and it must be a usable ProjectPropertyGridProvider.
                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase effectivePropertyGridProvider = webBugTrackerModule.GetPropertyGridProvider(project);
                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider bugTrackerProvider =
                    effectivePropertyGridProvider as SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider;
                if (bugTrackerProvider == null || !bugTrackerProvider.IsUsable) {
                    // The message is formatted with the item's ProvidingContextInfo, so it names
                    // the item rather than the project.
                    return Json(CreateBugTrackerImportProjectsError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider.ProvidingContextInfo)));
                }

                // The item's own provider is the middle settings layer. Its effective advanced
                // settings override the project's before the request values are applied.
                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase sourcePropertyGridProvider = webBugTrackerModule.GetPropertyGridProvider(settingsProvider);

                // Any exception from the settings helpers or the bug tracker API becomes an
                // IsSuccess false response that carries the exception message.
                try {
                    // Merge example: project {"Url":"a","Token":"x"}, item effective {"url":"b"},
                    // request {"Token":"y"}. Because the dictionary ignores case, "url" updates
                    // the existing "Url" entry and keeps the key, which gives
                    // {"Url":"b","Token":"y"}.
                    Dictionary<string, string> advancedSettings = CreateBugTrackerAdvancedSettings(bugTrackerProvider);
                    foreach (TestLibraryBugTrackerAdvancedSettingViewModel item in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(sourcePropertyGridProvider)) {
                        advancedSettings[item.Key] = item.Value;
                    }

                    foreach (KeyValuePair<string, string> item in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(request.AdvancedSettings)) {
                        advancedSettings[item.Key] = item.Value;
                    }

                    // The unsaved request values take part in this call, so the dialog can list
                    // projects for settings that have not been stored yet.
                    DorbevanProject[] projects = bugTrackerProvider.BugTrackerApi.GetProjects(new ProjectsInformation() {
                        AdvancedSettings = advancedSettings
                    }).Infos;

                    // A null Infos array yields an empty list. Entries whose ValueAsInt is zero or
                    // negative are dropped, the name falls back to Value and then to an empty
                    // string, and sorting uses the current culture ignoring case; for example,
                    // ValueAsInt 7 with Name null and Value "7" becomes project 7 named "7".
                    List<TestLibraryBugTrackerImportProjectViewModel> result = projects?
                        .Where(x => x.ValueAsInt > 0)
                        .Select(x => new TestLibraryBugTrackerImportProjectViewModel {
                            ProjectId = x.ValueAsInt,
                            ProjectName = x.Name ?? x.Value ?? string.Empty
                        })
                        .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                        .ToList() ?? new List<TestLibraryBugTrackerImportProjectViewModel>();

                    // Unlike the import endpoint, this response carries no capabilities, only the
                    // sorted project list.
                    return Json(new TestLibraryBugTrackerImportProjectsResponseViewModel() {
                        IsSuccess = true,
                        Projects = result
                    });
                }
                catch (Exception ex) {
                    return Json(CreateBugTrackerImportProjectsError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Loads stored bug tracker list values for the configuration dialog using the values
        /// currently being edited.
        /// </summary>
        /// <param name="request">The unsaved configuration values from the detail page.</param>
        /// <returns>A JSON response containing stored workflow lists.</returns>
        [HttpPost("bugtracker/configuration/list-values")]
        [Produces("application/json")]
        public IActionResult LoadBugTrackerConfigurationListValues([FromBody] TestLibraryBugTrackerConfigurationListValuesRequest request) {
            // Runs the same check sequence as LoadBugTrackerConfigurationProjects, but every error
            // uses the list-values response shape.
            return DoCallExceptionWrapped(() => {
                Project project = this.GetCurrentProject();
                if (project == null) {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) {
                    return UserNotFound();
                }

                if (request == null || request.Id <= 0) {
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410));
                }

                // The item is looked up by its kind and id for this user, and a null result is
                // reported the same as a non-positive id.
                IPermittableObject permittableObject = GetPermittableTestLibraryItem(project, user, request.ItemKind, request.Id);
                if (permittableObject == null) {
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410));
                }

                DBObjectBase editableItem = permittableObject as DBObjectBase;
                IDynamicSettingsProvider settingsProvider = permittableObject as IDynamicSettingsProvider;
                if (editableItem == null || settingsProvider == null) {
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheTestLibraryItemTypeIsInvalid_DE8D2006));
                }

                if (!CanEditBasics(project, user, editableItem)) {
                    return JsonForbidden();
                }

                // As in the projects endpoint, a module that is null, disabled or does not
                // implement IBugTrackerModule is reported as not enabled.
                BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
                IBugTrackerModule webBugTrackerModule = bugTrackerModule as IBugTrackerModule;
                if (webBugTrackerModule == null || !bugTrackerModule.IsEnabled) {
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
                }

                if (!webBugTrackerModule.IsConfigurable(settingsProvider)) {
                    return Json(CreateBugTrackerConfigurationListValuesError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
                }

                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase effectivePropertyGridProvider = webBugTrackerModule.GetPropertyGridProvider(project);
                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider bugTrackerProvider =
                    effectivePropertyGridProvider as SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider;
                if (bugTrackerProvider == null || !bugTrackerProvider.IsUsable) {
                    return Json(CreateBugTrackerConfigurationListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider.ProvidingContextInfo)));
                }

                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase sourcePropertyGridProvider = webBugTrackerModule.GetPropertyGridProvider(settingsProvider);

                try {
                    // Builds the same three settings layers as the projects endpoint, so the list
                    // values reflect the unsaved dialog values.
                    Dictionary<string, string> advancedSettings = CreateBugTrackerAdvancedSettings(bugTrackerProvider);
                    foreach (TestLibraryBugTrackerAdvancedSettingViewModel item in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(sourcePropertyGridProvider)) {
                        advancedSettings[item.Key] = item.Value;
                    }

                    foreach (KeyValuePair<string, string> item in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(request.AdvancedSettings)) {
                        advancedSettings[item.Key] = item.Value;
                    }

                    // ProjectID is null when request.ProjectId is zero or negative. Otherwise it
                    // is formatted with the invariant culture, so 1234 becomes "1234" with no
                    // group separator, and all four workflow lists are requested in one call.
                    BugTrackerApi.Common.Objects.DorbevanBugTrackerSettings settings = bugTrackerProvider.BugTrackerApi.GetBugTrackerSettings(new GetBugTrackerSettings() {
                        AdvancedSettings = advancedSettings,
                        ProjectID = request.ProjectId <= 0 ? null : request.ProjectId.ToString(CultureInfo.InvariantCulture),
                        WantStates = true,
                        WantResolutions = true,
                        WantPriorities = true,
                        WantSeverities = true
                    });

                    // Each tracker list becomes a list of value and text options, and a null list
                    // from the tracker gives an empty list.
                    List<BugTrackerIssueSearchOptionViewModel> states = CreateBugTrackerImportOptions(settings.States);
                    List<BugTrackerIssueSearchOptionViewModel> resolutions = CreateBugTrackerImportOptions(settings.Resolutions);
                    List<BugTrackerIssueSearchOptionViewModel> priorities = CreateBugTrackerImportOptions(settings.Priorities);
                    List<BugTrackerIssueSearchOptionViewModel> severities = CreateBugTrackerImportOptions(settings.Severities);

                    // Each status field is the JSON text of a value-to-text object. The override
                    // lists come from the project-level provider, not from the request, and each
                    // is matched against the options the tracker just returned.
                    return Json(new TestLibraryBugTrackerConfigurationListValuesResponse() {
                        IsSuccess = true,
                        StatesStatus = CreateBugTrackerConfigurationListLookup(bugTrackerProvider.OverrideStates, states).ToJsonString(),
                        ResolutionsStatus = CreateBugTrackerConfigurationListLookup(bugTrackerProvider.OverrideResolutions, resolutions).ToJsonString(),
                        PrioritiesStatus = CreateBugTrackerConfigurationListLookup(bugTrackerProvider.OverridePriorities, priorities).ToJsonString(),
                        SeveritiesStatus = CreateBugTrackerConfigurationListLookup(bugTrackerProvider.OverrideSeverities, severities).ToJsonString()
                    });
                }
                catch (Exception ex) {
                    return Json(CreateBugTrackerConfigurationListValuesError(ex.Message));
                }
            });
        }

        /// <summary>
        /// This is the error shape for the list-values endpoint, so the client always gets the same
        /// response type with IsSuccess false.
        /// </summary>
        /// <summary>
        /// Value to text of one workflow list. A stored override list replaces the tracker's list; its
        /// values keep the tracker's text where the tracker knows them (by value or text, ignoring case).
        /// </summary>
        private static System.Text.Json.Nodes.JsonObject CreateBugTrackerConfigurationListLookup(string[] overrides, List<BugTrackerIssueSearchOptionViewModel> options) {
            // Example: overrides ["open","Done"] and options
            // [{Value:"1",Text:"Open"},{Value:"done",Text:"Finished"}] give
            // {"open":"Open","Done":"Finished"}, because "open" matches a Text and "Done" matches
            // a Value.
            System.Text.Json.Nodes.JsonObject lookup = new System.Text.Json.Nodes.JsonObject();
            // A null override list falls back to every option value, so each value maps to its own
            // text. A non-null empty array gives an empty object.
            foreach (string value in overrides ?? options.Select(x => x.Value).ToArray()) {
                // The first option that matches by value or by text wins, and an override the
                // tracker does not know keeps its own value as its text. A value repeated exactly
                // overwrites the earlier entry.
                lookup[value] = options.FirstOrDefault(x => string.Equals(x.Value, value, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(x.Text, value, StringComparison.OrdinalIgnoreCase))?.Text ?? value;
            }
            return lookup;
        }

        /// <summary>
        /// Message carries either a localized text or an exception message. The four status fields
        /// are not set, so the client must check IsSuccess before it reads them.
        /// </summary>
        private static TestLibraryBugTrackerConfigurationListValuesResponse CreateBugTrackerConfigurationListValuesError(string message) {
            return new TestLibraryBugTrackerConfigurationListValuesResponse() {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// Saves the bug tracker configuration for a test library item.
        /// </summary>
        /// <param name="request">The bug tracker configuration values.</param>
        /// <returns>A JSON response indicating the result of the operation.</returns>
        [HttpPost("bugtracker/configuration/save")]
        [Produces("application/json")]
        public IActionResult SaveBugTrackerConfiguration([FromBody] TestLibraryBugTrackerConfigurationSaveRequest request) {
            // Runs the same checks as the dialog endpoints, but errors go through JsonError
            // instead of a dedicated response type.
            return DoCallExceptionWrapped(() => {
                Project project = this.GetCurrentProject();
                if (project == null) {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) {
                    return UserNotFound();
                }

                if (request == null || request.Id <= 0) {
                    return JsonError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410);
                }

                IPermittableObject permittableObject = GetPermittableTestLibraryItem(project, user, request.ItemKind, request.Id);
                if (permittableObject == null) {
                    return JsonError(WebUiRes.UiTheTestLibraryItemWasNotFound_04A3D410);
                }

                DBObjectBase editableItem = permittableObject as DBObjectBase;
                IDynamicSettingsProvider settingsProvider = permittableObject as IDynamicSettingsProvider;
                if (editableItem == null || settingsProvider == null) {
                    return JsonError(WebUiRes.UiTheTestLibraryItemTypeIsInvalid_DE8D2006);
                }

                if (!CanEditBasics(project, user, editableItem)) {
                    return JsonForbidden();
                }

                BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
                IBugTrackerModule webBugTrackerModule = bugTrackerModule as IBugTrackerModule;
                if (webBugTrackerModule == null || !bugTrackerModule.IsEnabled) {
                    return JsonError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F);
                }

                if (!webBugTrackerModule.IsConfigurable(settingsProvider)) {
                    return JsonError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual);
                }

                // The inherited layer is the parent provider's effective settings; an item with no
                // parent inherits nothing and starts from an empty list.
                List<TestLibraryBugTrackerAdvancedSettingViewModel> inheritedSettings =
                    settingsProvider.ParentDynamicSettingsProvider == null
                        ? new List<TestLibraryBugTrackerAdvancedSettingViewModel>()
                        : TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(
                            webBugTrackerModule.GetPropertyGridProvider(settingsProvider.ParentDynamicSettingsProvider));
                // This is computed from the parent's settings and the request before anything is
                // stored, and it is returned as effectiveAdvancedSettings.
                List<TestLibraryBugTrackerAdvancedSettingViewModel> effectiveSettings =
                    TestLibraryBugTrackerSettingsHelper.MergeEffectiveAdvancedSettings(inheritedSettings, request.AdvancedSettings);

                // The settings are written to the provider before the item's Store call, and the
                // property grid for the response is created only after both.
                TestLibraryBugTrackerSettingsHelper.StoreConfiguration(settingsProvider, request.ProjectId, request.AdvancedSettings);
                editableItem.Store();

                // A fresh provider is created after storing, so the summary and the effective
                // project id reflect the values just saved.
                SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.BugTrackerPropertyGridProviderBase propertyGridProvider =
                    webBugTrackerModule.GetPropertyGridProvider(settingsProvider);

                // The anonymous object serializes with these camelCase names. The direct values
                // are the item's own settings, while the effective values include what it
                // inherits.
                return Json(new {
                    isSuccess = true,
                    summary = TestLibraryDetailViewModelHelper.CreateBugTrackerSummaryText(propertyGridProvider),
                    directProjectId = TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settingsProvider),
                    effectiveProjectId = propertyGridProvider.LookupBugTrackerProjectID(),
                    directAdvancedSettings = TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settingsProvider),
                    effectiveAdvancedSettings = effectiveSettings
                });
            });
        }

        /// <summary>
        /// Loads the bug tracker projects for a test unit import.
        /// </summary>
        /// <param name="testUnitId">The ID of the target test unit. Use 0 for root-level import.</param>
        /// <returns>A JSON response containing the bug tracker projects.</returns>
        [HttpGet("unit/{testUnitId:int}/bugtracker-import/projects")]
        [Produces("application/json")]
        public IActionResult BugTrackerImportProjects([FromRoute] int testUnitId) {
            // A testUnitId of 0 targets the root of the test library, and any other value must
            // name an existing test unit.
            return DoCallExceptionWrapped(() => {
                Project project = this.GetCurrentProject();
                if (project == null) {
                    return ProjectNotFound();
                }

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null) {
                    return UserNotFound();
                }

                // The helper returns a non-null result on failure, and the createError callback
                // keeps its errors in this endpoint's response shape. On success it outputs the
                // target unit, which is null for root, and the usable project provider.
                IActionResult contextResult = TryGetBugTrackerImportContext(
                    project,
                    user,
                    testUnitId,
                    message => CreateBugTrackerImportProjectsError(message),
                    out TestUnit targetUnit,
                    out SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider provider);
                if (contextResult != null) {
                    return contextResult;
                }

                try {
                    // Only the project-level settings are used here, with no item or request
                    // layers as in the dialog endpoints.
                    Dictionary<string, string> advancedSettings = CreateBugTrackerAdvancedSettings(provider);
                    // These general capabilities are requested without a project id, so issue
                    // types and stored queries are not asked for.
                    TestLibraryBugTrackerImportCapabilitiesViewModel capabilities = CreateBugTrackerImportCapabilities(provider);
                    DorbevanProject[] projects = provider.BugTrackerApi.GetProjects(new ProjectsInformation() {
                        AdvancedSettings = advancedSettings
                    }).Infos;

                    // Each positive-id project gets its own capabilities call with its id. Listing
                    // N projects therefore costs one GetProjects call plus N + 1 GetCapabilities
                    // calls.
                    List<TestLibraryBugTrackerImportProjectViewModel> result = projects?
                        .Where(x => x.ValueAsInt > 0)
                        .Select(x => new TestLibraryBugTrackerImportProjectViewModel {
                            ProjectId = x.ValueAsInt,
                            ProjectName = x.Name ?? x.Value ?? string.Empty,
                            Capabilities = CreateBugTrackerImportCapabilities(provider, x.ValueAsInt)
                        })
                        .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                        .ToList() ?? new List<TestLibraryBugTrackerImportProjectViewModel>();

                    return Json(new TestLibraryBugTrackerImportProjectsResponseViewModel() {
                        IsSuccess = true,
                        Projects = result,
                        Capabilities = capabilities
                    });
                }
                catch (Exception ex) {
                    return Json(CreateBugTrackerImportProjectsError(ex.Message));
                }
            });
        }

        /// <summary>
        /// Returns null when every check passes, or otherwise the ready JSON result. Both out
        /// values are cleared first, so every failing path leaves them null.
        /// </summary>
        private IActionResult TryGetBugTrackerImportContext(Project project, User user, int testUnitId, Func<string, object> createError, out TestUnit targetUnit, out SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider provider) {
            targetUnit = null;
            provider = null;

            // Negative ids are rejected, 0 means root and skips the unit lookup, and a positive id
            // must resolve to a unit this user can view.
            if (testUnitId < 0) {
                return Json(createError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE));
            }

            TestUnit testUnit = null;
            if (testUnitId > 0) {
                testUnit = project.TestUnitManager.GetTestUnitByID(testUnitId);
                if (testUnit == null) {
                    return Json(createError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE));
                }

                // The view check runs before any bug tracker check, and the root has no view check
                // at all.
                TestUnitTreeController treeController = new TestUnitTreeController(project, user);
                if (!treeController.CanViewTestUnit(testUnit)) {
                    return JsonForbidden();
                }
            }

            // This path uses the module's GetPropertyGridProvider directly, without the
            // IBugTrackerModule cast that the dialog endpoints require.
            BugTrackerModuleBase bugTrackerModule = project.Context.Host.BugTrackerModule;
            if (bugTrackerModule == null || !bugTrackerModule.IsEnabled) {
                return Json(createError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider bugTrackerProvider =
                bugTrackerModule.GetPropertyGridProvider(project) as SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider;
            if (bugTrackerProvider == null || !bugTrackerProvider.IsUsable) {
                // The message is formatted with the project's ProvidingContextInfo, because no
                // item-level settings are involved here.
                return Json(createError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));
            }

            // A root import needs three rights: import/export, adding a test unit, and importing
            // test cases from the bug tracker. A unit import needs bug tracker import and
            // add-test-case rights on that unit.
            if (testUnitId == 0) {
                TestUnitRootUserActionsController rootActions = new TestUnitRootUserActionsController(project, user);
                if (!rootActions.CanImportExport() || !rootActions.CanAddNewTestUnit() || !rootActions.CanImportTestCasesFromBugTracker()) {
                    return JsonForbidden();
                }
            } else {
                TestUnitUserActionsController actions = new TestUnitUserActionsController(project, user);
                if (testUnit == null || !actions.CanImportTestCasesFromBugTracker(testUnit) || !actions.CanAddTestCase(testUnit)) {
                    return JsonForbidden();
                }
            }

            // The out values are assigned only after all checks pass, so callers can rely on the
            // provider not being null when the result is null.
            targetUnit = testUnit;
            provider = bugTrackerProvider;
            return null;
        }

        private static Dictionary<string, string> CreateBugTrackerAdvancedSettings(SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider provider) {
            // Keys are compared ignoring case, so later layers can override entries regardless of
            // casing. Two source keys that differ only in case would make ToDictionary throw.
            return provider.LookupBugTrackerAdvancedSettings().ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
        }

        private static TestLibraryBugTrackerImportCapabilitiesViewModel CreateBugTrackerImportCapabilities(SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider provider, int? bugTrackerProjectId = default(int?)) {
            // A project id counts only when it has a value and is positive. For null or 0,
            // ProjectID is null and neither issue types nor stored queries are requested; for 42
            // it is "42" and both are requested.
            CapabilitiesResult capabilities = provider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation() {
                AdvancedSettings = CreateBugTrackerAdvancedSettings(provider),
                ProjectID = bugTrackerProjectId.HasValue && bugTrackerProjectId.Value > 0 ? bugTrackerProjectId.Value.ToString(CultureInfo.InvariantCulture) : null,
                WantIssueTypes = bugTrackerProjectId.HasValue && bugTrackerProjectId.Value > 0,
                WantStoredQueries = bugTrackerProjectId.HasValue && bugTrackerProjectId.Value > 0
            });

            // A null IssueTypesLabel becomes an empty string, and null issue type or stored query
            // lists become empty lists.
            return new TestLibraryBugTrackerImportCapabilitiesViewModel {
                CanGetIssuesByIds = capabilities.CanGetIssuesByIDs,
                CanGetIssuesBySearchText = capabilities.CanGetIssuesSearchString,
                CanGetIssuesByManualQuery = capabilities.CanGetIssuesByFreeQuery,
                CanGetIssuesByStoredQuery = capabilities.CanGetIssuesByStoredQuery,
                CanGetIssuesByType = capabilities.CanGetIssuesByType,
                IssueTypesLabel = capabilities.IssueTypesLabel ?? string.Empty,
                IssueTypes = CreateBugTrackerImportOptions(capabilities.IssueTypes),
                StoredQueries = CreateBugTrackerImportOptions(capabilities.StoredQueries)
            };
        }

        private static List<BugTrackerIssueSearchOptionViewModel> CreateBugTrackerImportOptions(IEnumerable<DorbevanListItem> items) {
            // Items where both Value and Name are blank are dropped, and each side falls back to
            // the other. {Value:"",Name:"Bug"} becomes Value "Bug" and Text "Bug",
            // {Value:"3",Name:" "} becomes Value "3" and Text "3", and a null input gives an empty
            // list.
            return items?
                .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
                .Select(x => new BugTrackerIssueSearchOptionViewModel {
                    Value = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty,
                    Text = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : x.Value ?? string.Empty
                })
                .Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Text))
                .ToList() ?? new List<BugTrackerIssueSearchOptionViewModel>();
        }
    }
}
