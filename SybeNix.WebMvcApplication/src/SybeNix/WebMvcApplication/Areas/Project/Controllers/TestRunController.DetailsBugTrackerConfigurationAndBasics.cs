/*
 * Serves the test run details page and its JSON endpoints: the page itself, an update of the run's
 * basic fields, and two queries that ask the run's configured bug tracker for its projects and its
 * list values. Each action resolves the current project, then the user, then the run, and returns
 * early if any is missing. It then hands the rest of the work to AuthorizeTestRunAccess as a
 * callback. The two bug tracker queries share TryGetDetailsBugTrackerConfigurationContext, which
 * validates the setup, and CreateDetailsBugTrackerApiAdvancedSettings, which builds the advanced
 * settings sent with each API call. UpdateDetailsBasics validates all input first, then takes a
 * lock, re-reads the run and compares an edit fingerprint before writing, so a concurrent change
 * produces a conflict instead of being overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.ComponentModel.DataAnnotations;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Logging;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Models;
using SybeNix.WebMvcApplication;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
using DevExpress.XtraReports.Parameters;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using BugTrackerApi;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.WebMvcApplication.Controllers;
using System.Buffers;
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Microsoft.AspNetCore.Components.RenderTree;
using DevExpress.XtraReports.UI;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Code;
using System.Xml.Serialization;
using System.Data;
using Microsoft.AspNetCore.Html;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Microsoft.AspNetCore.Routing.Patterns;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using System.Net.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestRunController : ProjectMvcBaseController {

    /// <summary>
    /// Returns the projects that the external bug tracker offers for this run's configuration, as
    /// JSON with isSuccess and a sorted project list. Problems with the configuration or with the
    /// API call come back as JSON errors rather than failed requests.
    /// </summary>
    [HttpPost("details/{id:int}/bugtracker/projects")]
    [Produces("application/json")]
    public async Task<IActionResult> LoadDetailsBugTrackerConfigurationProjects(
        int id,
        [FromBody] TestLibraryBugTrackerConfigurationSaveRequest request) {
        return await DoCallExceptionWrapped(async () => {
            var project = this.GetCurrentProject();
            if (project == null) {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) {
                return UserNotFound();
            }

            var run = project.TestRunManager.GetTestRunByID(id);
            if (run == null) {
                return TestRunNotFound(id);
            }

            // A null request, or a body id of zero or less, means the body names no run, so it is
            // accepted. Only a positive id that differs from the route is rejected; for example,
            // route 7 with body 9 fails, while body 0 passes.
            if (request != null && request.Id > 0 && request.Id != id) {
                return Json(CreateDetailsBugTrackerProjectsError(WebUiRes.UiInvalidId_4D1CE6D5));
            }

            // Update access is required. The callback ignores its run argument and works with the
            // run resolved above.
            var authorization = await this.AuthorizeTestRunAccess(run, Operations.Update, async _ => {
                // Nothing is awaited here; this line only lets the lambda be async to match the
                // callback signature.
                await Task.CompletedTask;
                // A null return means success, and the three out values are then filled. Any
                // non-null result is already the response to send, such as a forbidden result or a
                // JSON error.
                var denied = TryGetDetailsBugTrackerConfigurationContext(
                    project,
                    user,
                    run,
                    out var settings,
                    out var itemProvider,
                    out var projectProvider);
                if (denied != null) {
                    return denied;
                }

                // A provider that exists but is not usable gives an error naming the settings
                // context, and no API call is made.
                if (!projectProvider.IsUsable) {
                    return Json(CreateDetailsBugTrackerProjectsError(
                        string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settings.ProvidingContextInfo)));
                }

                // Every exception from building settings or calling the bug tracker is turned into
                // a JSON error carrying the exception message.
                try {
                    var advancedSettings = CreateDetailsBugTrackerApiAdvancedSettings(projectProvider, itemProvider, request?.AdvancedSettings);
                    var response = projectProvider.BugTrackerApi.GetProjects(new BugTrackerApi.Common.Params.ProjectsInformation {
                        AdvancedSettings = advancedSettings,
                    });

                    // Only entries with a positive integer value become projects. The name falls
                    // back to Value and then to an empty string, and the list is sorted
                    // case-insensitively in the current culture. If Infos is null, the result is
                    // an empty list.
                    var projects = response.Infos?
                        .Where(x => x.ValueAsInt > 0)
                        .Select(x => new TestLibraryBugTrackerImportProjectViewModel {
                            ProjectId = x.ValueAsInt,
                            ProjectName = x.Name ?? x.Value ?? string.Empty,
                        })
                        .OrderBy(x => x.ProjectName, StringComparer.CurrentCultureIgnoreCase)
                        .ToList() ?? [];

                    return Json(new TestLibraryBugTrackerImportProjectsResponseViewModel {
                        IsSuccess = true,
                        Projects = projects,
                    });
                } catch (Exception ex) {
                    return Json(CreateDetailsBugTrackerProjectsError(ex.Message));
                }
            });

            return authorization;
        });
    }

    /// <summary>
    /// Returns the selectable values for one bug tracker field, as JSON options, using the same id
    /// check, authorization and configuration context as the project query.
    /// </summary>
    [HttpPost("details/{id:int}/bugtracker/list-values")]
    [Produces("application/json")]
    public async Task<IActionResult> LoadDetailsBugTrackerConfigurationListValues(
        int id,
        [FromBody] TestLibraryBugTrackerConfigurationListValuesRequest request) {
        return await DoCallExceptionWrapped(async () => {
            var project = this.GetCurrentProject();
            if (project == null) {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) {
                return UserNotFound();
            }

            var run = project.TestRunManager.GetTestRunByID(id);
            if (run == null) {
                return TestRunNotFound(id);
            }

            if (request != null && request.Id > 0 && request.Id != id) {
                return Json(CreateDetailsBugTrackerListValuesError(WebUiRes.UiInvalidId_4D1CE6D5));
            }

            var authorization = await this.AuthorizeTestRunAccess(run, Operations.Update, async _ => {
                await Task.CompletedTask;
                var denied = TryGetDetailsBugTrackerConfigurationContext(
                    project,
                    user,
                    run,
                    out var settings,
                    out var itemProvider,
                    out var projectProvider);
                if (denied != null) {
                    return denied;
                }

                if (!projectProvider.IsUsable) {
                    return Json(CreateDetailsBugTrackerListValuesError(
                        string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settings.ProvidingContextInfo)));
                }

                try {
                    var advancedSettings = CreateDetailsBugTrackerApiAdvancedSettings(projectProvider, itemProvider, request?.AdvancedSettings);
                    // The target is normalized so that " component " becomes "COMPONENT". It
                    // decides both the handling mode sent to the API and which response section is
                    // read below, so the two checks must stay in sync.
                    var target = request?.Target?.Trim().ToUpperInvariant();
                    // If the request or its RecordCount is null, up to 100 records are requested.
                    // A missing name filter becomes an empty array rather than null.
                    var response = projectProvider.BugTrackerApi.GetListValues(new DorbevanListValuesInformation {
                        Name = request?.Name,
                        FieldId = request?.FieldId,
                        Project = request?.Project,
                        Issuetype = request?.Issuetype,
                        RequiredIssueTypeFieldId = request?.RequiredIssueTypeFieldId,
                        ValuesOnlyForAnyOfTheseNames = request?.ValuesOnlyForAnyOfTheseNames?.ToArray() ?? [],
                        HandlingMode = target is "COMPONENTS" or "COMPONENT"
                            ? DorbevanHandlingModes.ListValues
                            : DorbevanHandlingModes.ListValuesAsGenericJsonEncodedFields,
                        SearchFilter = request?.SearchFilter,
                        RecordCount = request?.RecordCount ?? 100,
                        AdvancedSettings = advancedSettings,
                    });

                    IEnumerable<string> values;
                    // Component targets read ListValues, and all other targets read
                    // GenericJsonEncodedFields. Either way, only entries with a positive integer
                    // value are kept, and a null section gives an empty sequence.
                    if (target is "COMPONENTS" or "COMPONENT") {
                        values = response.ListValues?.Infos?
                            .Where(x => x.ValueAsInt > 0)
                            .Select(x => x.Name ?? x.Value ?? string.Empty)
                            ?? [];
                    } else {
                        values = response.GenericJsonEncodedFields?.Infos?
                            .Where(x => x.ValueAsInt > 0)
                            .Select(x => x.Name ?? x.Value ?? string.Empty)
                            ?? [];
                    }

                    // Blank names are dropped and duplicates are removed case-insensitively,
                    // keeping the first one seen; the rest is sorted. For example, "UI", "ui" and
                    // " " give the single option "UI". Value and Label carry the same text.
                    var options = values
                        .Where(x => !string.IsNullOrWhiteSpace(x))
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
                        .Select(x => new TestLibraryBugTrackerConfigurationListValueOption {
                            Value = x,
                            Label = x,
                        })
                        .ToList();

                    return Json(new TestLibraryBugTrackerConfigurationListValuesResponse {
                        IsSuccess = true,
                        Options = options,
                    });
                } catch (Exception ex) {
                    return Json(CreateDetailsBugTrackerListValuesError(ex.Message));
                }
            });

            return authorization;
        });
    }

    /// <summary>
    /// Checks that the run can take bug tracker settings and resolves the objects needed to call
    /// the API. It returns null on success, or the response to send on failure.
    /// </summary>
    private IActionResult? TryGetDetailsBugTrackerConfigurationContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestRun run,
        out Runtime.Code.BusinessLogic.Projects.Settings.IDynamicSettingsProvider? settingsProvider,
        out BugTrackerPropertyGridProviderBase? itemProvider,
        out ProjectPropertyGridProvider? projectProvider)
    {
        // The out values are cleared first, so they are null on every failure path.
        settingsProvider = null;
        itemProvider = null;
        projectProvider = null;

        // This edit check takes no run argument, so it covers the user's edit rights in general,
        // not this particular run.
        var writer = new TestRunUserActionsController(project, user);
        if (!writer.CanEditTestRun()) {
            return HttpForbiddenResult();
        }

        // The run must also act as a dynamic settings provider, because its item-level bug tracker
        // settings are read through that interface.
        if (run is not Runtime.Code.BusinessLogic.Projects.Settings.IDynamicSettingsProvider settings) {
            return Json(CreateDetailsBugTrackerConfigurationError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
        }

        var module = project.Context.Host.BugTrackerModule;
        // The host module must be the configurable bug tracker module type and must also be
        // enabled. Otherwise the caller gets the not-enabled message.
        if (module is not SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules.IBugTrackerModule configurableModule ||
            !module.IsEnabled) {
            return Json(CreateDetailsBugTrackerConfigurationError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
        }

        if (!configurableModule.IsConfigurable(run)) {
            return Json(CreateDetailsBugTrackerConfigurationError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
        }

        // The provider built from the project must be a ProjectPropertyGridProvider. It supplies
        // IsUsable, the BugTrackerApi and the project-level advanced settings.
        if (configurableModule.GetPropertyGridProvider(project) is not ProjectPropertyGridProvider provider) {
            return Json(CreateDetailsBugTrackerConfigurationError(WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual));
        }

        settingsProvider = settings;
        // The item-level provider is built from the run's settings, not from the project.
        itemProvider = configurableModule.GetPropertyGridProvider(settings);
        projectProvider = provider;

        return null;
    }

    /// <summary>
    /// Merges advanced settings in three layers, where later layers overwrite earlier ones and keys
    /// match case-insensitively. The layers are project lookup, then the item's effective settings,
    /// then the settings sent with the request. For example, project "Timeout"=30 and item
    /// "timeout"=60 end as one entry with value 60 under the key "Timeout".
    /// </summary>
    private static Dictionary<string, string> CreateDetailsBugTrackerApiAdvancedSettings(
        ProjectPropertyGridProvider? projectProvider,
        BugTrackerPropertyGridProviderBase? itemProvider,
        IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel>? directSettings)
    {
        var settings = projectProvider.LookupBugTrackerAdvancedSettings()
            .ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);

        foreach (var setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(itemProvider)) {
            settings[setting.Key] = setting.Value;
        }

        foreach (var setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(directSettings)) {
            settings[setting.Key] = setting.Value;
        }

        return settings;
    }

    /// <summary>
    /// Returns an anonymous object so that the context helper's errors can serve both endpoints,
    /// whatever typed response each one uses.
    /// </summary>
    private static object CreateDetailsBugTrackerConfigurationError(string message) {
        return new {
            isSuccess = false,
            message,
        };
    }

    /// <summary>
    /// Uses the same view model as the successful project response, so the client reads one shape
    /// with IsSuccess false and a Message.
    /// </summary>
    private static TestLibraryBugTrackerImportProjectsResponseViewModel CreateDetailsBugTrackerProjectsError(string message) {
        return new TestLibraryBugTrackerImportProjectsResponseViewModel {
            IsSuccess = false,
            Message = message,
        };
    }

    /// <summary>
    /// Uses the same response type as successful list-value results, with IsSuccess false and the
    /// message set.
    /// </summary>
    private static TestLibraryBugTrackerConfigurationListValuesResponse CreateDetailsBugTrackerListValuesError(string message) {
        return new TestLibraryBugTrackerConfigurationListValuesResponse {
            IsSuccess = false,
            Message = message,
        };
    }

    /// <summary>
    /// Write access needs two things: the user can see this specific run in the tree, and the user
    /// has general edit rights. UpdateDetailsBasics uses it under the lock, against the freshly
    /// read run.
    /// </summary>
    private static bool CanWriteRunDetails(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestRun run)
    {
        var treeController = new TestRunTreeController(project, user);
        if (!treeController.CanViewTestRun(run)) {
            return false;
        }

        var controller = new TestRunUserActionsController(project, user);
        return controller.CanEditTestRun();
    }

    /// <summary>
    /// Renders the details page. The resultPage argument only reaches the imported-run view;
    /// regular runs are built with a fixed resultPage of 500.
    /// </summary>
    [HttpGet("details/{id:int}")]
    public async Task<IActionResult> Details(int id, int resultPage = 1) {
        return await DoCallExceptionWrapped(async () => {
            var project = this.GetCurrentProject();
            if (project == null) {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) {
                return UserNotFound();
            }

            // Reads the run together with its edit state. The state's fingerprint is put into the
            // edit model so that a later basics update can detect changes made in between.
            var (run, editState) = PlanningEditState.ReadRun(project, id);

            if (run == null) {
                return TestRunNotFound(id);
            }

            var authorization = await this.AuthorizeTestRunAccess(run, Operations.Read, async _ => {
                await Task.CompletedTask;
                // Runs from a vendor import use a separate view, and none of the ViewData flags
                // below are set for them.
                if (run.VendorImportSource != null) {
                    return ShowImportedResultRun(run, user, resultPage);
                }

                // Targeted retest is offered only if the run's test plan resolves for this user.
                ViewData["CanTargetedRetest"] = new TestRunCreationService().ResolvePlan(project, user, run.TestPlanID) != null;
                ViewData["CanHandover"] = RunHandoverService.CanHandover(project, user, run);
                ViewData["CanPerform"] = new TestRunUserActionsController(project, user).CanContinueTestRun(run);

                ViewData["DashboardRetestChildren"] = DashboardRetestService.GetChildren(project, user, run);
                FillRetestProvenance(project, user, run);

                // Only RegressionSuiteException is caught. It is logged at information level and
                // leaves the receipt entry unset; other exceptions propagate.
                try {
                    ViewData["RegressionSuiteReceipt"] = new RegressionSuiteService().ReadReceipt(project, user, id);
                } catch (RegressionSuiteException ex) {
                    _logger.LogInformation(ex, "Regression suite receipt is unavailable for run {RunId}.", id);
                }

                var result = TestRunsViewModelHelper.ToDetailsViewModel(run, user, resultPage: 500);
                // The fingerprint and the text modules are filled only for editable runs. A null
                // edit state leaves the fingerprint null.
                if (result.Edit.CanEdit) {
                    result.Edit.ExpectedEditFingerprint = editState?.ExpectedEditFingerprint;
                    result.DynamicAttributeTextModules = HtmlEditorTextModuleViewModelHelper.ToTextModuleViewModels(new HtmlEditorTextModuleController(project)
                        .GetHtmlEditorTextModulesByCategory(TextModuleCategory.General), html => project.Settings.ExpandTinyPlaceholders(html));
                }
                // Environment names are set even when the run is not editable.
                result.Edit.Environments = GetDetailsEditEnvironmentNames(project, run);
                // The bug tracker section appears under the same conditions the JSON endpoints
                // above check: the module is enabled and configurable for this run.
                if (project.Context.Host.BugTrackerModule is SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules.IBugTrackerModule { IsEnabled: true } trackers
                    && trackers.IsConfigurable(run)) {
                    result.BugTracker = TestRunsViewModelHelper.CreateDetailsBugTrackerViewModel(run, user);
                    result.BugTrackerSupportedAdvancedSettingNames = PerformedTestsController.CreatePerformedTestsBugTrackerSupportedAdvancedSettingNames(trackers.GetPropertyGridProvider(run));
                }

                return View("Details", result);
            });

            return authorization;
        });
    }

    /// <summary>
    /// Saves name, state, dates and environment for a run and answers with JSON. It runs inside
    /// DoProjectEdit rather than DoCallExceptionWrapped.
    /// </summary>
    [HttpPost("details/{id:int}/basics")]
    [Produces("application/json")]
    public async Task<IActionResult> UpdateDetailsBasics(
        int id,
        [FromBody] TestRunDetailsBasicsUpdateRequest? request)
    {
        return await DoProjectEdit(async () => {
            var project = this.GetCurrentProject();
            if (project == null) {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) {
                return UserNotFound();
            }

            var run = project.TestRunManager.GetTestRunByID(id);
            if (run == null) {
                return TestRunNotFound(id);
            }

            // Unlike the bug tracker endpoints, this callback uses its testRun argument until the
            // locked re-read replaces it.
            var authorization = await this.AuthorizeTestRunAccess(run, Operations.Update, async testRun => {
                var controller = new TestRunUserActionsController(project, user);
                if (!controller.CanEditTestRun()) {
                    return HttpForbiddenResult();
                }

                // A missing body is rejected here, after the permission check. A TestRunId of zero
                // or less is accepted, just like the id check in the bug tracker endpoints.
                if (request == null || (request.TestRunId > 0 && request.TestRunId != id)) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiInvalidId_4D1CE6D5 });
                }

                // Title and environment are trimmed, so input made only of whitespace counts as
                // missing.
                var title = (request.Title ?? string.Empty).Trim();
                if (title.Length == 0) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheDesignationIsRequired_C94070AB });
                }

                var environmentName = (request.Environment ?? string.Empty).Trim();
                if (environmentName.Length == 0) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheTestEnvironmentIsRequired_D06824FE });
                }

                // The state arrives as a number and must be a defined TestRunState member; any
                // other integer is rejected before anything changes.
                if (!Enum.IsDefined(typeof(TestRunState), request.State)) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheStatusIsInvalid_FCD195A2 });
                }

                // Both dates must pass TryParseDetailsClientDate before the lock is taken, so a
                // bad date leaves the run untouched.
                if (!TryParseDetailsClientDate(request.DateStarted, out var started)) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheStartDateIsInvalid_102EBD24 });
                }

                if (!TryParseDetailsClientDate(request.DateFinished, out var finished)) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheFinishDateIsInvalid_E2468B6C });
                }

                // An empty list of environment names allows any non-empty name. Otherwise the name
                // must match one entry, ignoring case; for example, "staging" matches "Staging".
                var environmentNames = GetDetailsEditEnvironmentNames(project, testRun);
                if (environmentNames.Length > 0 &&
                    environmentNames.All(name => !string.Equals(
                        name,
                        environmentName,
                        StringComparison.OrdinalIgnoreCase))) {
                    return Json(new { isSuccess = false, message = WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8 });
                }

                // The cast follows the IsDefined check, so the state is always one of the named
                // members.
                var state = (TestRunState)request.State;
                // The re-read, permission check, fingerprint check, field writes and Store all
                // happen inside this lock.
                using (project.LockManager.LockForStatelessOperation(testRun)) {
                    var (currentRun, currentState) = PlanningEditState.ReadRun(project, id);
                    // The run may have been removed since the first lookup, and a missing edit
                    // state is also reported as not found.
                    if (currentRun is null || currentState is null) {
                        return TestRunNotFound(id);
                    }
                    // Permissions are checked again against the fresh run, this time including
                    // whether the user can view it.
                    if (!CanWriteRunDetails(project, user, currentRun)) {
                        return HttpForbiddenResult();
                    }
                    // If the client's fingerprint no longer matches, a 409 with the current state
                    // is returned and no field is changed.
                    if (!currentState.Matches(request.ExpectedEditFingerprint)) {
                        return Conflict(currentState.AsConflictResponse());
                    }

                    // From here on, the freshly read instance is the one that gets modified and
                    // stored.
                    testRun = currentRun;
                    var previousState = testRun.State;
                    testRun.Name = title;
                    testRun.DateStarted = started;
                    testRun.State = state;
                    testRun.DateFinished = finished;
                    testRun.CheckSetEnvironment(environmentName);

                    // When the run moves into Finished, the finish date from the client is
                    // replaced with the server's local time. A run that was already Finished keeps
                    // the date the client sent.
                    if (previousState != TestRunState.Finished && state == TestRunState.Finished) {
                        testRun.DateFinished = DateTime.Now;
                    }

                    testRun.Store();
                    // The completion notification goes out only after Store, and only on the
                    // transition into Finished, so saving a finished run again does not notify
                    // twice.
                    if (previousState != TestRunState.Finished && state == TestRunState.Finished) {
                        SybeNix.WebMvcApplication.Code.NotificationChannels.NotificationChannelPublisher.RunCompleted(testRun);
                    }
                }

                await Task.CompletedTask;
                // The reply carries an edit model rebuilt from the stored run, so the client can
                // refresh its form.
                return Json(new {
                    isSuccess = true,
                    message = WebUiRes.UiTheTestRunWasSaved_3B8C748D,
                    edit = TestRunsViewModelHelper.ToDetailsViewModel(testRun, user, 500).Edit,
                });
            });

            return authorization;
        });
    }
}
