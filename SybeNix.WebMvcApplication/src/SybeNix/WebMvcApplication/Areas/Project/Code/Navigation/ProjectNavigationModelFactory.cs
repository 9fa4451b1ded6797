/*
 * Builds the navigation model for the project layout's menus and workspace groups, for a signed-in
 * project user. The public CreateAsync overloads keep one build task per request in
 * HttpContext.Items, so every caller within a request shares the same result. BuildAsync
 * authorizes the user, loads the project and its user, and works out each menu permission. It does
 * this by joining the project's GUI role settings (the local Gui function) with the user-action
 * and root-node controllers. It then hands those flags to BuildPrimaryGroups and
 * BuildAdministrationItems, and hands BuildWorkspaceReports over as a delegate, so the reports for
 * the current page are built only when that member is used.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Terminology;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Resources;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.Navigation;
public static class ProjectNavigationModelFactory
{
    /// <summary>
    /// Builds the administration menu entries from the user's permissions and keeps only the
    /// entries that may be opened. The caller passes its own Gui function as isGuiElementVisible,
    /// so the GUI role rules here match the rest of the navigation. In the public demo, the users
    /// and AI access entries are hidden even for user managers.
    /// </summary>
    private static IReadOnlyList<ProjectAppMenuItemViewModel> BuildAdministrationItems(ProjectUserActionsController userActions, Func<GuiElement, bool> isGuiElementVisible, IAppSettings settings, bool publicDemo, bool canOpenTrash)
    {
        // Project settings, web user tools and Windows user tools all depend on this one flag, so
        // one GUI element and one permission show or hide all three.
        var canOpenProjectSettings = isGuiElementVisible(GuiElement.GuiMenuItemProjectSettings) && userActions.CanEditProjectSettings();
        var canOpenExternalTools = isGuiElementVisible(GuiElement.GuiMenuItemExternalTools) && userActions.CanEditCannedExternalTools();
        // Every entry is built first and then filtered on CanOpen, so the order written here is
        // the display order of whatever remains. For example, a user who may only edit quick
        // styles gets a one-item list.
        return new List<ProjectAppMenuItemViewModel>
        {
            new(canOpenProjectSettings, "ProjectSettings", "bi bi-sliders", WebUiRes.UiProjectSettings_704D5B5D), new(canOpenTrash, "ProjectTrash", "bi bi-trash", ProjectTrashLocalization.Get("Title")),
            new(!publicDemo && userActions.CanEditUserManagement(), "ProjectUsers", "bi bi-people", AdminRes.UsersTitle),
            new(!publicDemo && userActions.CanEditUserManagement(), "ProjectAiAccess", "bi bi-shield-lock", "KI-Berechtigungen"), new(userActions.CanEditAttributeStyles(), "ProjectAttributeStyles", "bi bi-ui-checks-grid", WebUiRes.UiAttributeStyles_Manual),
            new(userActions.CanEditQuickStyles(), "ProjectQuickStyles", "bi bi-ui-checks-grid", WebUiRes.UiQuickStyles_Manual),
            new(ProjectExperimentalWebAreas.IsEnabled(settings, "test-variants") && userActions.CanEditVariants(), "ProjectTestVariants", "bi bi-diagram-3", WebUiRes.UiTestVariants_3C72E5F6), new(canOpenProjectSettings, "ProjectWebUserTools", "bi bi-link-45deg", WebUiRes.UiWebUserTools_Manual),
            new(canOpenProjectSettings, "ProjectUserTools", "bi bi-terminal", WebUiRes.UiWindowsUserTools_Manual),
            new(canOpenExternalTools, "ProjectExternalTools", "bi bi-terminal", WebUiRes.UiExternalPrograms_27C1DAFF)
        }.Where(item => item.CanOpen).ToList();
    }
    /// <summary>
    /// Returns the same task for every call within one HttpContext, so the authorization, project
    /// loading and AI checks run at most once per request. A null result (no access) is also kept
    /// and returned again.
    /// </summary>
    public static Task<ProjectNavigationViewModel?> CreateAsync(HttpContext context, IHttpContextAccessor httpContextAccessor, IAppSettings settings, IAppEnvironment environment, IProjectAppRepositories repositories, ILogger logger, IMemoryCaching memoryCaching, IAuthorizationService authorizationService, ProjectAiChatAvailabilityService projectAiChatAvailabilityService, ServerAdministrationStatusService serverAdministrationStatusService)
    {
        // Any other value found under this key is ignored and a new build is started, which then
        // overwrites that value.
        if (context.Items.TryGetValue(CacheKey, out var cached) && cached is Task<ProjectNavigationViewModel?> task)
        {
            return task;
        }

        var created = BuildAsync(context, httpContextAccessor, settings, environment, repositories, logger, memoryCaching, authorizationService, projectAiChatAvailabilityService, serverAdministrationStatusService);
        // The task is stored before anyone awaits it, so a second caller that arrives while the
        // first build is still running gets the same unfinished task and does not start a parallel
        // build.
        context.Items[CacheKey] = created;
        return created;
    }
    /// <summary>The navigation of the request's project user, with the program's own services (the project layout's menu).</summary>
    public static Task<ProjectNavigationViewModel?> CreateAsync(HttpContext context)
    {
        // Every dependency comes from the request's service provider. GetRequiredService throws if
        // any of them is not registered, so this overload needs all ten services to be registered.
        IServiceProvider services = context.RequestServices;
        return CreateAsync(context, services.GetRequiredService<IHttpContextAccessor>(), services.GetRequiredService<IAppSettings>(),
            services.GetRequiredService<IAppEnvironment>(), services.GetRequiredService<IProjectAppRepositories>(),
            services.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(ProjectNavigationModelFactory)), services.GetRequiredService<IMemoryCaching>(),
            services.GetRequiredService<IAuthorizationService>(), services.GetRequiredService<ProjectAiChatAvailabilityService>(),
            services.GetRequiredService<ServerAdministrationStatusService>());
    }
    /// <summary>
    /// Returns null whenever the request has no usable project user: not authenticated, failing the
    /// "project" policy, no project found for the sign-in's unique id, or no matching project or
    /// user. Otherwise it builds the full model from the permission flags below.
    /// </summary>
    private static async Task<ProjectNavigationViewModel?> BuildAsync(HttpContext context, IHttpContextAccessor httpContextAccessor, IAppSettings settings, IAppEnvironment environment, IProjectAppRepositories repositories, ILogger logger, IMemoryCaching memoryCaching, IAuthorizationService authorizationService, ProjectAiChatAvailabilityService projectAiChatAvailabilityService, ServerAdministrationStatusService serverAdministrationStatusService)
    {
        // The authentication check comes first and short-circuits the rest, so the "project"
        // policy is evaluated only for authenticated users.
        if (context.User.Identity?.IsAuthenticated != true || !(await authorizationService.AuthorizeAsync(context.User, "project")).Succeeded)
        {
            return null;
        }
        var appManager = new ProjectAppManager(httpContextAccessor, settings, repositories, environment, logger, memoryCaching);
        var info = ProjectSignInHelper.GetProjectAndUserInfo(context);
        // The project unique id comes from the sign-in information and may be null when there is
        // none. In that case the lookup result decides whether the method goes on.
        var projectInfo = ServerProjectInfoCentral.GetProjectInfoByUniqueId(info?.ProjectUnique, appManager, true);
        if (projectInfo is null)
        {
            return null;
        }
        var fullProjectInfo = FullProjectLoader.GetFullLoadedProjectInfo(projectInfo, httpContextAccessor);
        var project = fullProjectInfo.Project;
        // A missing user id becomes 0 before the lookup. The null check below then stops the build
        // if no user is found for that id.
        var user = project?.UserManager.GetUserByID(info?.UserId ?? 0);
        if (project is null || user is null)
        {
            return null;
        }
        var projectUserActions = new ProjectUserActionsController(project, user);
        var publicDemo = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(context);
        var serverAdministration = await serverAdministrationStatusService.GetAsync(context, context.RequestAborted);
        var rootNodeActions = new RootNodeTreeController(project, user);
        // Test-execution focus hides most planning areas below (performed tests, search, reports,
        // packages, e-mail). It also feeds the my-work area rules.
        var isTestExecutionFocused = ProjectWebExperienceProfileSettings.IsFocusedFor(project, user);
        var canViewTestPlanRoot = rootNodeActions.CanViewTestPlanRoot();
        var canViewTestUnitRoot = rootNodeActions.CanViewTestUnitRoot();
        var canViewRequirementsRoot = rootNodeActions.CanViewReqRoot();
        // Requirements, test library and reviews each come from this one object, which combines
        // project settings, app settings, focus and root-node visibility.
        var myWorkAreas = MyWorkReviewAreas.For(project.Settings, settings, isTestExecutionFocused, canViewTestUnitRoot, canViewRequirementsRoot);
        var canOpenRequirements = myWorkAreas.Requirements;
        var canOpenTestLibrary = myWorkAreas.TestLibrary;
        // Performed tests need all three: no execution focus, visibility of the test plan root,
        // and the "performed-tests" experimental area.
        var canOpenPerformedTests = !isTestExecutionFocused && canViewTestPlanRoot && ProjectExperimentalWebAreas.IsEnabled(settings, "performed-tests");
        var canOpenSearch = !isTestExecutionFocused && Gui(GuiElement.GuiMenuItemSearch) && projectUserActions.CanSearch();
        var canOpenReviews = myWorkAreas.Reviews;
        // Reports need at least one visible root, either test plan, test unit or requirements,
        // together with the "reports" experimental area and no execution focus.
        var canOpenReports = !isTestExecutionFocused && (canViewTestPlanRoot || canViewTestUnitRoot || canViewRequirementsRoot) && ProjectExperimentalWebAreas.IsEnabled(settings, "reports");
        var canOpenReportDesigner = Gui(GuiElement.GuiMenuItemReport);
        var canOpenProjectSettings = Gui(GuiElement.GuiMenuItemProjectSettings) && projectUserActions.CanEditProjectSettings();
        // The trash entry depends only on the user being active; no GUI element or role setting is
        // checked.
        var canOpenTrash = user.IsActive;
        var projectAiChatAccess = await projectAiChatAvailabilityService.EvaluateAccessAsync(project, user, AiAccessAction.Discover, false, context.RequestAborted);
        var canOpenProjectAiChat = projectAiChatAccess.IsAllowed;
        // Because of the && short-circuit, the chat availability check runs only when the discover
        // check allowed access. So canAskQueryViews can never be true while the chat entry is
        // hidden.
        var canAskQueryViews = canOpenProjectAiChat && await projectAiChatAvailabilityService.IsAvailableAsync(context, project, user, AiAccessAction.Chat, false, context.RequestAborted);
        // Counting review items is skipped (count 0) when the reviews area is hidden, so the badge
        // never shows a count the user cannot open.
        var reviewItemCount = canOpenReviews ? project.ReviewManager.CountItemsToReviewForUser(user) : 0;
        var terminology = ProjectTerminology.Create(project);
        // Exploratory testing is shown only when performed tests can be opened and the project has
        // it enabled. The library label falls back to the generic localized title when the project
        // has no test-unit root name, or only whitespace; otherwise it uses the project
        // terminology.
        var primaryGroups = BuildPrimaryGroups(
            canOpenTestLibrary,
            canOpenRequirements,
            canOpenPerformedTests && project.Settings.ExploratoryTestingEnabled,
            canOpenReports,
            LibraryMaintenanceAccess.For(project, user).Any,
            canOpenProjectSettings,
            canOpenTrash,
            string.IsNullOrWhiteSpace(project.Settings.TestUnitRootNodeName)
                ? ProjectWorkspaceNavigationLocalization.Library
                : terminology.TestLibrary,
            terminology);
        var canOpenProjectLinks = Gui(GuiElement.GuiMenuItemLinks);
        var canOpenPersonalSettings = Gui(GuiElement.GuiMenuItemUserSettingsPersonal) && projectUserActions.CanPersonalSettings();
        var canOpenServerAdministration = serverAdministration.CanShow;
        var canOpenTestPackages = !isTestExecutionFocused && project.Settings.TestContainersEnabled && ProjectExperimentalWebAreas.IsEnabled(settings, "packages");
        // Backup shows when the GUI element is visible and the user may do any one of create,
        // configure or restore, but never in the public demo.
        var canOpenBackup = !publicDemo && Gui(GuiElement.GuiMenuItemBackup) && (projectUserActions.CanCreateBackup() || projectUserActions.CanConfigureBackup() || projectUserActions.CanRestoreBackup());
        var projectData = new ProjectAppMenuProjectDataViewModel(canOpenPersonalSettings, canOpenTestPackages, canOpenBackup, canOpenServerAdministration, serverAdministration.IsSetupRequired);
        // The return URL keeps the whole current address. For example, path base "/app", path
        // "/Project/Home" and query "?tab=1" give "/app/Project/Home?tab=1".
        var currentProjectReturnUrl = context.Request.PathBase + context.Request.Path + context.Request.QueryString;
        var canSwitchProjects = !publicDemo;
        // The "admin" policy is evaluated only outside the public demo. Demo visitors skip it and
        // can never switch projects.
        if (canSwitchProjects)
        {
            canSwitchProjects = (await authorizationService.AuthorizeAsync(context.User, "admin")).Succeeded;
        }
        var canOpenProject = !publicDemo && Gui(GuiElement.GuiMenuItemSendProjectByEmail) && projectUserActions.CanOpenProjectInWeb();
        var canOpenProjectInfo = Gui(GuiElement.GuiMenuItemProjectInfo);
        var canOpenManual = Gui(GuiElement.GuiMenuItemOnlineManual);
        var canOpenSupport = !publicDemo && Gui(GuiElement.GuiMenuItemSupport);
        var canRefreshProject = !publicDemo && projectUserActions.CanRefreshProject();
        var canLeaveProject = !publicDemo && Gui(GuiElement.GuiMenuItemCloseProject) && projectUserActions.CanCloseProject();
        var canOpenAboutInfo = Gui(GuiElement.GuiMenuItemAboutInfo);
        var canOpenUpdateCheck = !publicDemo && Gui(GuiElement.GuiMenuItemUpdateCheck);
        // The start center, open-existing and create-new entries all need the admin result from
        // above plus their own GUI element.
        var session = new ProjectAppMenuSessionViewModel(canOpenProject, canOpenProjectInfo, canOpenManual, canOpenSupport, canRefreshProject, canLeaveProject, OnlineCommandUrlHelper.CreateOnlineCommandUrl("CmdOnlineManual"), OnlineCommandUrlHelper.SupportPageUrl, currentProjectReturnUrl)
        {
            CanOpenAboutInfo = canOpenAboutInfo,
            CanOpenUpdateCheck = canOpenUpdateCheck,
            CanOpenStartCenter = canSwitchProjects && Gui(GuiElement.GuiMenuItemReopenLastProject),
            CanOpenExistingProject = canSwitchProjects && Gui(GuiElement.GuiMenuItemOpenOtherProject),
            CanCreateNewProject = canSwitchProjects && Gui(GuiElement.GuiMenuItemCreateNewProject)
        };
        // The project's web user tools are passed on only when the links menu item is visible;
        // otherwise an empty list is used.
        var webUserTools = canOpenProjectLinks ? project.Settings.WebUserTools : [];

        return new ProjectNavigationViewModel
        {
            ProjectName = project.Name ?? string.Empty,
            ServerAdministration = serverAdministration,
            PrimaryGroups = primaryGroups,
            CanOpenPerformedTests = canOpenPerformedTests,
            CanOpenRunResultOperations = canViewTestPlanRoot,
            CanOpenVendorImports = canOpenTestLibrary && !publicDemo &&
                string.Equals(context.GetRouteValue("controller") as string, "TestLibrary", StringComparison.OrdinalIgnoreCase) && !context.RequestServices.GetRequiredService<SybeNix.WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions>().Enabled &&
                project.TestUnitManager.GetAllTestUnits().Any(unit => VendorMigrationService.CanImport(project, user, unit.ID)),
            CanOpenProjectAiChat = canOpenProjectAiChat,
            CanAskQueryViews = canAskQueryViews,
            PlanningAndExecutionTitle = terminology.PlanningAndExecution,
            CanOpenSearch = canOpenSearch,
            CanSendEmail = !publicDemo && !isTestExecutionFocused && Gui(GuiElement.GuiMenuItemSendProjectMessage) && projectUserActions.CanSendEMail(),
            CanOpenWebAccessInvites = !publicDemo && Gui(GuiElement.GuiMenuItemWebAccess) && projectUserActions.CanInviteWebAccessUsers(),
            CanOpenReviews = canOpenReviews,
            CanOpenReports = canOpenReports,
            WorkspaceReports = canOpenReports ? new(() => BuildWorkspaceReports(context, settings, project, user, rootNodeActions, terminology)) : null,
            CanOpenReportDesigner = canOpenReportDesigner,
            ReviewItemCount = reviewItemCount,
            ProjectData = projectData,
            AdministrationItems = BuildAdministrationItems(projectUserActions, Gui, settings, publicDemo, canOpenTrash),
            WebUserTools = webUserTools,
            LocalBridgeTools = ProjectLocalBridgeUserToolsViewModel.Create(project, user, canOpenProjectLinks),
            Session = session
        };

        // Decides whether a GUI element is visible to this user. The project's GUI settings take
        // priority; if no entry exists for the element, its default role is used. A role of All
        // shows the element to everyone. Otherwise the role must map to a user role that the user
        // has or exceeds. When the mapping gives no value, the element is hidden.
        bool Gui(GuiElement element)
        {
            // If several settings name the same element, only the first one counts.
            var item = project.Settings.GuiSettings.FirstOrDefault(x => x.Element == element);
            var role = item?.Role ?? GuiElementDefaultRoleAttribute.GetDefaultRole(element);
            var userRole = role.MapRole();
            return role == GuiUserRole.All || userRole.HasValue && user.HasRoleOrGreater(userRole.Value);
        }
    }

    /// <summary>
    /// Builds the grouped workspace navigation. The "work" group is always present with overview,
    /// my tests, test runs and releases; exploratory testing and the library are added when
    /// allowed. "analysis" and "administration" are added only when they get at least one item. For
    /// example, when every flag is false, the result is a single "work" group with four items.
    /// </summary>
    internal static IReadOnlyList<ProjectNavigationGroupViewModel> BuildPrimaryGroups(
        bool canOpenTestLibrary,
        bool canOpenRequirements,
        bool exploratoryTestingEnabled,
        bool canOpenReports,
        bool canOpenLibraryMaintenance,
        bool canOpenProjectSettings,
        bool canOpenTrash,
        string libraryTitle,
        ProjectTerminology terminology)
    {
        var work = new List<ProjectNavigationItemViewModel>
        {
            Item("overview", "Project", "Home", "bi bi-grid-1x2", TestRunRes.Overview, "Home", "ProjectAiChat", "ProjectQualityLenses") with
            {
                Action = "Overview"
            },
            Item("my-tests", "Project", "MyTests", "bi bi-clipboard-check", MyTestsLocalization.Get("Title"), "MyTests"),
            Item(
                "test-runs",
                "Project",
                "TestRuns",
                "bi bi-play-circle",
                TestRunRes.TestRuns,
                "TestRuns",
                "TestRun",
                "PerformedTests",
                "Search",
                "Reviews",
                "Packages",
                "AutomationImports",
                "CiIntegration",
                "ResultFeedback"),
            Item(
                "releases",
                "Project",
                "ReleaseReview",
                "bi bi-layers",
                ReleaseWorkspaceRes.Get("Releases"),
                "ReleaseReview",
                "ProjectReleaseContexts") with
            {
                Action = nameof(ReleaseReviewController.Workspace)
            }
        };
        if (exploratoryTestingEnabled)
        {
            work.Add(Item("exploratory-testing", "Project", "ExploratoryTesting", "bi bi-compass", ExploratoryTestingRes.Title, "ExploratoryTesting"));
        }

        if (canOpenTestLibrary)
        {
            // The label is given by the caller (the project's own library name or the fallback).
            // The active set covers the test case, baseline, standards and import controllers,
            // among others.
            work.Add(Item(
                "test-library",
                "Project",
                "TestLibrary",
                "bi bi-collection",
                libraryTitle,
                "TestLibrary",
                "TestCase",
                "LibraryBaselines",
                "Standards",
                "ReusableTestSteps",
                "TestDataMatrix",
                "VendorImports",
                "TestCaseVersions"));
        }

        // The work group is added before the others, so it always comes first, followed by
        // analysis and then administration when they exist.
        var groups = new List<ProjectNavigationGroupViewModel>
        {
            new("work", WebUiRes.UiWork_2956AF14, work)
        };

        var analysis = new List<ProjectNavigationItemViewModel>();
        if (canOpenReports)
        {
            analysis.Add(Item("reports", "Project", "Reports", "bi bi-bar-chart-line", ProjectWorkspaceNavigationLocalization.Reports, "Reports", "RuntimeReport"));
        }
        if (canOpenRequirements)
        {
            // The requirements entry's label joins the project's own word for requirements with
            // the coverage wording, and the entry also stays active on the Coverage controller.
            analysis.Add(Item(
                "requirements",
                "Project",
                "Requirements",
                "bi bi-diagram-3",
                ProjectWorkspaceNavigationLocalization.RequirementsAndCoverage(terminology.Requirements),
                "Requirements",
                "Coverage"));
        }
        if (canOpenLibraryMaintenance)
        {
            analysis.Add(Item("library-maintenance", "Project", "LibraryMaintenance", "bi bi-tools", LibraryMaintenanceLocalization.Get("Title"), "LibraryMaintenance"));
        }
        if (analysis.Count > 0)
        {
            groups.Add(new ProjectNavigationGroupViewModel("analysis", ProjectWorkspaceNavigationLocalization.Analysis, analysis));
        }

        var administration = new List<ProjectNavigationItemViewModel>();
        if (canOpenProjectSettings)
        {
            administration.Add(Item("project-settings", "Project", "ProjectSettings", "bi bi-sliders", WebUiRes.UiProjectSettings_704D5B5D, "ProjectSettings"));
        }
        if (canOpenTrash)
        {
            administration.Add(Item("project-trash", "Project", "ProjectTrash", "bi bi-trash", ProjectTrashLocalization.Get("Title"), "ProjectTrash"));
        }
        if (administration.Count > 0)
        {
            groups.Add(new ProjectNavigationGroupViewModel("administration", WebUiRes.UiAdministration_47496E38, administration));
        }

        return groups;
    }

    /// <summary>
    /// Creates an entry that links to the controller's Index action. Its active-controller set
    /// ignores case and collapses duplicates. The target controller is not added on its own, so
    /// each caller lists it among activeControllers.
    /// </summary>
    private static ProjectNavigationItemViewModel Item(string key, string area, string controller, string iconCssClass, string label, params string[] activeControllers)
    {
        return new(key, area, controller, nameof(HomeController.Index), iconCssClass, label, new HashSet<string>(activeControllers, StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Gives the report options for the root page being viewed, or null when the page has none.
    /// Only the Index and Overview actions of the Home, TestLibrary, PerformedTests, Requirements
    /// and Reviews controllers qualify. Each controller selects a report category and a root path.
    /// These two values then filter the runtime reports, the local bridge action groups and the
    /// HTML template reports.
    /// </summary>
    private static ReportsIndexViewModel? BuildWorkspaceReports(HttpContext context, IAppSettings settings, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, RootNodeTreeController rootNode, ProjectTerminology terminology)
    {
        if (!string.Equals(context.GetRouteValue("action") as string, nameof(HomeController.Index), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(context.GetRouteValue("action") as string, "Overview", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // Unlike the action check above, this switch compares controller names with exact case. A
        // missing route value falls through to the (null, null) case.
        var (category, path) = (context.GetRouteValue("controller") as string) switch
        {
            "Home" => ("Project", "project"),
            "TestLibrary" => ("TestUnitRoot", "test-library-root"),
            "PerformedTests" => ("TestPlanRoot", "performed-tests-root"),
            "Requirements" => ("ReqRoot", "requirements-root"),
            "Reviews" => ("Workbook", "review-workbook"),
            _ => (null, null)
        };
        if (category is null || path is null)
        {
            return null;
        }

        var canOpenReports = ReportsController.CanOpenHtmlTemplateReports(settings, project, user, path);
        // On the review workbook, HTML template reports also need reviews enabled in the project
        // and the "reviews" experimental area.
        if (category == "Workbook")
        {
            canOpenReports &= project.Settings.ReviewSettings.EnableReview && ProjectExperimentalWebAreas.IsEnabled(settings, "reviews");
        }

        var viewModel = new ReportsIndexViewModel
        {
            CanExportTestLibrary = category == "TestUnitRoot" && new TestUnitRootUserActionsController(project, user).CanExportTestCasesToExcel(),
            CanExportRequirements = category == "ReqRoot" && project.Settings.RequirementsEnabled && new ReqRootUserActionsController(project, user).CanImportExport(),
            RuntimeReports = context.RequestServices.GetRequiredService<ProjectReportDesignerStorage>()
                .GetRunnableRootItems(project, user)
                .Where(item => item.Category.Equals(category, StringComparison.OrdinalIgnoreCase))
                .Select(item => new ReportsRuntimeReportViewModel
                {
                    Token = item.Token,
                    Title = item.DisplayName,
                    Category = terminology.ResolveRootCategoryTitle(item.Category, project.Name),
                    IsProjectReport = item.IsProjectReport
                })
                .ToArray(),
            LocalBridgeReportActionGroups = ReportsController.CreateLocalBridgeReportActionGroups(project, user, rootNode)
                .Where(group => group.Category == category)
                .ToArray()
        };
        // Without report permission, the template list is set to empty rather than null, so the
        // view model always has a list here.
        viewModel.ProjectHtmlTemplateReports = canOpenReports
            ? ReportsController.CreateHtmlTemplateReports(project, path)
            : [];
        return viewModel;
    }

    /// <summary>
    /// A private object is used as the request-items key, so the cache entry can be matched only by
    /// this same instance and not by an equal string.
    /// </summary>
    private static readonly object CacheKey = new();
}
