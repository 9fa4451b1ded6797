/*
 * Resolves a runtime report scope from an item kind and id, serves the JSON endpoints that list
 * and run test case synchronization for a test plan, stores a user's tree filter choice, and
 * renders and generates web reports. Every public action runs inside DoCallExceptionWrapped and
 * first loads the current project and then its user, returning ProjectNotFound or UserNotFound
 * before any other work. Business services report outcomes as codes, and the private switch
 * helpers turn those codes into either JsonForbidden or JsonError with a localized message. The
 * two report actions share one resolution step whose Error, when set, is returned unchanged.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Localization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.PlugInConnector.Specific.Reporting.Web;

public sealed partial class PerformedTestsController : ProjectMvcBaseController
{
    /// <summary>
    /// Compares itemKind without regard to case against container, plan, template and environment,
    /// and hands any other kind to CreateRunOrPlannedRuntimeReportContext. Each branch looks the
    /// item up by id and then checks view permission. Null means the item is missing or empty, or
    /// the user may not view it, so callers cannot tell those cases apart. For example, "PLAN" with
    /// id 7 loads test plan 7 and, if it is viewable, returns a context with category "TestPlan".
    /// </summary>
    private static PerformedTestsRuntimeReportContext CreateRuntimeReportContext(
        Project project,
        User user,
        string itemKind,
        int itemId)
    {
        if (string.Equals(
            itemKind,
            "container",
            StringComparison.OrdinalIgnoreCase))
        {
            TestContainer container =
                project.TestContainerManager.GetTestContainerByID(itemId);

            // The && short-circuits, so the permission check never sees a null or empty container.
            return !container.IsNullOrEmpty()
                && CanViewTestContainer(project, user, container)
                    ? CreateRuntimeReportContext(
                        container,
                        "TestContainer")
                    : null;
        }

        if (string.Equals(
            itemKind,
            "plan",
            StringComparison.OrdinalIgnoreCase))
        {
            TestPlan plan = project.TestPlanManager.GetTestPlanByID(itemId);

            return !plan.IsNullOrEmpty()
                && CanViewTestPlan(project, user, plan)
                    ? CreateRuntimeReportContext(plan, "TestPlan")
                    : null;
        }

        // Templates are loaded through the same GetTestPlanByID as plans, so one id can resolve
        // under either kind; only the permission check and the "TestTemplate" category differ.
        if (string.Equals(
            itemKind,
            "template",
            StringComparison.OrdinalIgnoreCase))
        {
            TestPlan template =
                project.TestPlanManager.GetTestPlanByID(itemId);

            return !template.IsNullOrEmpty()
                && CanViewTestTemplate(project, user, template)
                    ? CreateRuntimeReportContext(template, "TestTemplate")
                    : null;
        }

        if (string.Equals(
            itemKind,
            "environment",
            StringComparison.OrdinalIgnoreCase))
        {
            TestEnvironment environment =
                project.TestEnvironmentManager
                    .GetTestEnvironmentByID(itemId);

            return !environment.IsNullOrEmpty()
                && CanViewTestEnvironment(project, user, environment)
                    ? CreateRuntimeReportContext(
                        environment,
                        "TestEnvironment")
                    : null;
        }

        return CreateRunOrPlannedRuntimeReportContext(
            project,
            user,
            itemKind,
            itemId);
    }

    /// <summary>
    /// Handles run, planned-unit, planned-case and planned-variant. Any other kind returns null,
    /// and so does a null itemKind, because string.Equals with a null argument is false.
    /// </summary>
    private static PerformedTestsRuntimeReportContext
        CreateRunOrPlannedRuntimeReportContext(
            Project project,
            User user,
            string itemKind,
            int itemId)
    {
        if (string.Equals(itemKind, "run", StringComparison.OrdinalIgnoreCase))
        {
            TestRun run = project.TestRunManager.GetTestRunByID(itemId);

            return !run.IsNullOrEmpty() && CanViewTestRun(project, user, run)
                ? CreateRuntimeReportContext(run, "TestRun")
                : null;
        }

        if (string.Equals(
            itemKind,
            "planned-unit",
            StringComparison.OrdinalIgnoreCase))
        {
            PlannedTestUnit unit =
                project.TestRunManager.GetPlannedTestUnitByID(itemId);

            return !unit.IsNullOrEmpty()
                && CanViewPlannedTestUnit(project, user, unit)
                    ? CreateRuntimeReportContext(unit, "PlannedTestUnit")
                    : null;
        }

        if (string.Equals(
            itemKind,
            "planned-case",
            StringComparison.OrdinalIgnoreCase))
        {
            PlannedTestCase plannedCase =
                project.TestRunManager.GetPlannedTestCaseByID(itemId);

            return !plannedCase.IsNullOrEmpty()
                && CanViewPlannedTestCase(
                    project,
                    user,
                    plannedCase)
                    ? CreateRuntimeReportContext(
                        plannedCase,
                        "PlannedTestCase")
                    : null;
        }

        if (string.Equals(
            itemKind,
            "planned-variant",
            StringComparison.OrdinalIgnoreCase))
        {
            PlannedTestCaseVariant variant =
                project.TestRunManager
                    .GetPlannedTestCaseVariantByID(itemId);

            // The variant is checked first because its PlannedTestCase is read on the next step.
            if (variant.IsNullOrEmpty())
            {
                return null;
            }

            // Permission for a variant comes from its owning planned case, which has to exist; a
            // variant with no owner yields null even though the variant itself was found.
            PlannedTestCase owner = variant.PlannedTestCase;

            return !owner.IsNullOrEmpty()
                && CanViewPlannedTestCase(project, user, owner)
                    ? CreateRuntimeReportContext(
                        variant,
                        "PlannedTestCaseVariant")
                    : null;
        }

        return null;
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException if scopeObject does not implement
    /// IReportingResultContainerAware, so every caller passes one of the looked-up items. The
    /// item's ElementName is stored with the category label.
    /// </summary>
    private static PerformedTestsRuntimeReportContext CreateRuntimeReportContext(
        IPermittableObject scopeObject,
        string category)
    {
        var container = (IReportingResultContainerAware)scopeObject;

        return new PerformedTestsRuntimeReportContext(
            scopeObject,
            category,
            container.ElementName);
    }

    /// <summary>
    /// ContainersDisabled and Denied both become a forbidden response. The numbers 10000 and
    /// 1000000 only feed the message text, so changing them here changes the wording and not any
    /// check. A code with no arm of its own, including one added later, gets the generic "could not
    /// be completed" message.
    /// </summary>
    private IActionResult PlanningStructureFailure(
        TestPlanningStructureCode code)
        =>
        code switch
        {
            TestPlanningStructureCode.ContainersDisabled
                or TestPlanningStructureCode.Denied => JsonForbidden(),
            TestPlanningStructureCode.TitleRequired =>
                JsonError(
                    WebUiRes.UiTheDesignationIsRequired_C94070AB),
            TestPlanningStructureCode.TitleTooLong =>
                JsonError(
                    AiWebLocalization.FieldMaximumLength(
                        10000)),
            TestPlanningStructureCode.DescriptionTooLong =>
                JsonError(
                    AiWebLocalization.FieldMaximumLength(
                        1000000)),
            TestPlanningStructureCode.ParentNotFound
                or TestPlanningStructureCode.TargetNotFound =>
                JsonError(
                    WebUiRes.UiTheItemWasNotFound_F120834D),
            _ =>
                JsonError(
                    WebUiRes.UiTheActionCouldNotBeCompleted_51910132)
        };

    /// <summary>
    /// A null context from CreateContext is answered with forbidden, so a missing plan and a denied
    /// plan give the same response.
    /// </summary>
    [HttpGet("test-plan/{testPlanId:int}/synchronizable-test-cases")]
    [Produces("application/json")]
    public IActionResult SynchronizableTestCases(
        int testPlanId)
        =>
        DoCallExceptionWrapped<IActionResult>(
            () =>
            {
                var project = this.GetCurrentProject();

                if (project is null)
                {
                    return ProjectNotFound();
                }

                var user =
                    project.UserManager
                        .GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return UserNotFound();
                }

                var context =
                    SynchronizationService.CreateContext(
                        project,
                        user,
                        testPlanId);

                if (context is null)
                {
                    return JsonForbidden();
                }

                // DefaultSyncKind and each SyncKinds Value are both built with DeclaredName, so
                // the default matches one of the listed values exactly.
                return Json(new PerformedTestsSynchronizeTestCasesInfoViewModel
                {
                    IsSuccess = true,
                    Title = context.Title,
                    Items = context.Candidates
                        .Select(CreateSynchronizableCaseItem)
                        .ToList(),
                    SyncKinds = CreateSynchronizeKindItems(),
                    DefaultSyncKind =
                        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns
                            .PlannedTestCases.Synchronizing
                            .TestCaseSynchronizeKind
                                .OnlyManualTestCaseChanges
                            .DeclaredName()
                });
            });

    /// <summary>
    /// The checks run in this order: project, user, request shape, sync kind parse, service call,
    /// error mapping and message assembly. The service is called only after the request has passed
    /// the local checks.
    /// </summary>
    [HttpPost("synchronize-test-cases")]
    [Produces("application/json")]
    public IActionResult SynchronizeTestCases(
        [FromBody]
        PerformedTestsSynchronizeTestCasesRequest? request)
        =>
        DoCallExceptionWrapped<IActionResult>(
            () =>
            {
                var project = this.GetCurrentProject();

                if (project is null)
                {
                    return ProjectNotFound();
                }

                var user =
                    project.UserManager
                        .GetUserByID(this.GetCurrentUserId());

                if (user is null)
                {
                    return UserNotFound();
                }

                // A missing body or a plan id of zero or less is rejected here with "plan not
                // found", before the service runs.
                if (request == null || request.TestPlanId <= 0)
                {
                    return JsonError(
                        WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                }

                // The parse ignores case, so "onlymanualtestcasechanges" is accepted.
                // Enum.TryParse also accepts numeric strings, even ones that match no declared
                // member. A null or unrecognised SyncKind yields the "synchronize what" message.
                if (!Enum.TryParse(
                        request.SyncKind,
                        true,
                        out SybeNix.Runtime.Code.BusinessLogic
                            .TestPlansAndRuns.PlannedTestCases
                            .Synchronizing
                            .TestCaseSynchronizeKind syncKind))
                {
                    return JsonError(
                        WebUiRes.UiSynchronizeWhat_A48D6289);
                }

                // A null id list is replaced with an empty one so the service always gets a list;
                // an empty selection is then reported by the service as a code, not handled here.
                var result =
                    SynchronizationService.Execute(
                        project,
                        user,
                        new PlannedTestCaseSynchronizationRequest(
                            request.TestPlanId,
                            request.PlannedTestCaseIds
                                ?? new List<int>(),
                                syncKind));

                // Success never reaches MapSynchronizationError, because every other code returns
                // here.
                if (result.Code !=
                    PlannedTestCaseSynchronizationCode.Success)
                {
                    return MapSynchronizationError(result.Code);
                }

                // Template and run case counts are added into one number before formatting with
                // the current culture; 3 template cases and 5 run cases give a message with 8.
                var message =
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        WebUiRes
                            .UiTheSelectedTestCasesWereSynchronized_2E30FA82,
                        result.SynchronizedTemplateCaseCount
                        + result.SynchronizedTestRunCaseCount);

                // The sentence about frozen runs is appended only when at least one run case was
                // skipped.
                if (result.SkippedFrozenRunCaseCount > 0)
                {
                    message += " " + SybeNix.Runtime.Code.BusinessLogic
                        .TestPlansAndRuns.PlannedTestCases.Synchronizing
                        .TestCaseSynchronizer.FrozenRunSkipMessage(
                            result.SkippedFrozenRunCaseCount);
                }

                // Impact may be null. Falling back to an empty array keeps the Length check safe
                // and means the JSON always carries an array.
                PlannedManagedContentSkip[] skippedManagedContent =
                    result.Impact?.SkippedManagedContent
                    ?? System.Array.Empty<PlannedManagedContentSkip>();

                if (skippedManagedContent.Length > 0)
                {
                    message += " "
                        + SybeNix.WebMvcApplication.Localization
                            .WebUiRes.ReusableStepsSyncSkipped;
                }

                // The anonymous object's property names are written in camel case here, so they
                // appear in the JSON exactly as spelled.
                return Json(new
                {
                    isSuccess = true,
                    message,
                    skippedManagedContent,
                    skippedFrozenRunCaseCount =
                        result.SkippedFrozenRunCaseCount
                });
            });

    /// <summary>
    /// The candidate's SourceTitle goes into TestCaseTitle, while its own Title stays in Title.
    /// </summary>
    private static PerformedTestsSynchronizeTestCaseViewModel
        CreateSynchronizableCaseItem(
            PlannedTestCaseSynchronizationCandidate candidate)
        =>
        new()
        {
            Id = candidate.Id,
            Title = candidate.Title,
            Path = candidate.Path,
            TestCaseTitle = candidate.SourceTitle
        };

    /// <summary>
    /// Codes meaning not found or denied become forbidden. SelectionRequired and NoTargets share
    /// the "select at least one" message. Every other failure code gets the generic "synchronize
    /// what" prompt.
    /// </summary>
    private IActionResult MapSynchronizationError(
        PlannedTestCaseSynchronizationCode code)
        =>
        code switch
        {
            PlannedTestCaseSynchronizationCode.PlanNotFoundOrDenied
                or PlannedTestCaseSynchronizationCode.CandidateNotFoundOrDenied
                => JsonForbidden(),
            PlannedTestCaseSynchronizationCode.SelectionRequired
                or PlannedTestCaseSynchronizationCode.NoTargets
                => JsonError(
                    WebUiRes
                        .UiSelectAtLeastOneTestCaseToSynchronize_C6E750B9),
            _ => JsonError(
                WebUiRes
                    .UiSynchronizeWhat_A48D6289)
        };

    /// <summary>
    /// Enum.GetValues returns one entry per declared name. Distinct then drops entries whose
    /// numeric value repeats an earlier one, so two names sharing a value give a single item. Text
    /// is the enum description, or the declared name when the description is null.
    /// </summary>
    private static List<PerformedTestsSynchronizeKindViewModel>
        CreateSynchronizeKindItems()
        =>
        Enum.GetValues<
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns
                .PlannedTestCases.Synchronizing.TestCaseSynchronizeKind>().Distinct()
            .Select(
                kind =>
                    new PerformedTestsSynchronizeKindViewModel
                    {
                        Value = kind.DeclaredName(),
                        Text = StringHelper.GetEnumDescription(kind, true)
                            ?? kind.DeclaredName()
                    })
            .ToList();

    /// <summary>
    /// TitleTooLong reuses the "designation is required" message, and EnvironmentTooLong reuses the
    /// "environment is required" message. Missing or denied targets and refused lifecycle
    /// transitions become forbidden. Any unlisted code falls to the generic message.
    /// </summary>
    private IActionResult TestRunLifecycleFailure(
        TestRunLifecycleCode code)
        =>
        code switch
        {
            TestRunLifecycleCode.TitleRequired
                or TestRunLifecycleCode.TitleTooLong =>
                JsonError(
                    WebUiRes.UiTheDesignationIsRequired_C94070AB),
            TestRunLifecycleCode.EnvironmentRequired
                or TestRunLifecycleCode.EnvironmentTooLong =>
                JsonError(
                    WebUiRes.UiTheTestEnvironmentIsRequired_D06824FE),
            TestRunLifecycleCode.EnvironmentNotAllowed =>
                JsonError(
                    WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8),
            TestRunLifecycleCode.InvalidDateRange =>
                JsonError(
                    WebUiRes.UiTheValidUntilDateMustBeAfterThe_C46DA256),
            TestRunLifecycleCode.ActiveRunConflict =>
                JsonError(
                    Resources.TestRunRes.OnlyOneActiveTestRunAllowed),
            TestRunLifecycleCode.TargetNotFoundOrDenied
                or TestRunLifecycleCode.LifecycleTransitionDenied
                => JsonForbidden(),
            _ => JsonError(
                WebUiRes.UiTheActionCouldNotBeCompleted_51910132)
        };

    /// <summary>
    /// The user needs two things: permission to view the test plan root, and permission to use tree
    /// filters. Failing either gives forbidden, and the user's settings are left untouched.
    /// </summary>
    [HttpPost("tree-filter")]
    [Produces("application/json")]
    public IActionResult UpdateTreeFilter(
        [FromBody]
        PerformedTestsUpdateTreeFilterRequest? request)
        => DoCallExceptionWrapped<IActionResult>(
            () =>
            {
                Project? project =
                    this.GetCurrentProject();

                if (project is null)
                {
                    return ProjectNotFound();
                }

                User user =
                    project.UserManager.GetUserByID(
                        this.GetCurrentUserId());

                if (user is null)
                {
                    return UserNotFound();
                }

                if (!new SybeNix.Runtime.Code.BusinessLogic.Base.RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return JsonForbidden();
                }

                if (!PerformedTestsTreeViewModelHelper
                    .CanUseTreeFilters(project, user))
                {
                    return JsonForbidden();
                }

                // A null request or a null id becomes an empty string. Surrounding whitespace is
                // trimmed, so "  " counts as empty.
                string filterObjectId =
                    request?.FilterObjectId?.Trim()
                    ?? string.Empty;

                // An empty id, or an id equal (ignoring case) to the NoFilter object, clears the
                // setting to an empty string. "No filter" is therefore stored as empty and never
                // as NoFilter's own ObjectID.
                if (filterObjectId.Length == 0
                    || string.Equals(
                        filterObjectId,
                        project.FilterManager.NoFilter.ObjectID,
                        StringComparison.OrdinalIgnoreCase))
                {
                    user.ProjectSettings.TreeFilterInformationObjectID =
                        string.Empty;

                    return JsonSuccess(
                        WebUiRes
                            .UiTheTreeFilterWasSaved_Manual);
                }

                TreeFilterInformation filter =
                    project.FilterManager.GetFilterByObjectID(
                        filterObjectId);

                // An unknown id is reported as an error, and the filter the user had before stays
                // in place.
                if (filter == null)
                {
                    return JsonError(
                        WebUiRes
                            .UiTheSelectedTreeFilterWasNotFound_Manual);
                }

                // The filter's ObjectID is stored as the manager returns it, not as typed, so a
                // request that differs only in case still saves the filter's own spelling.
                user.ProjectSettings.TreeFilterInformationObjectID =
                    filter.ObjectID;

                return JsonSuccess(
                    WebUiRes
                        .UiTheTreeFilterWasSaved_Manual);
            });

    /// <summary>
    /// Renders the configure form with no parameter values and no format, which is why both
    /// trailing arguments are null.
    /// </summary>
    [HttpGet("runtime-report/configure")]
    public IActionResult ConfigureWebReport(
        [FromQuery]
        string? itemKind,
        [FromQuery]
        int itemId,
        [FromQuery]
        string? report)
        => DoCallExceptionWrapped<IActionResult>(
            () =>
            {
                PerformedTestsController.WebReportResolution resolution =
                    ResolveWebReport(
                        itemKind,
                        itemId,
                        report);

                if (resolution.Error != null)
                {
                    return resolution.Error;
                }

                return View(
                    "~/Areas/Project/Views/Reports/WebReportConfigure.cshtml",
                    CreateConfigureModel(
                        resolution,
                        itemKind,
                        itemId,
                        null,
                        null));
            });

    /// <summary>
    /// Requires an anti-forgery token. Parameter definitions come from the provider for the
    /// resolved context, and the request is built from them plus the posted format. The request is
    /// validated before Generate is called.
    /// </summary>
    [HttpPost("runtime-report/generate")]
    [ValidateAntiForgeryToken]
    public IActionResult GenerateWebReport(
        [FromForm]
        string? itemKind,
        [FromForm]
        int itemId,
        [FromForm]
        string? report,
        [FromForm]
        string? format)
        => DoCallExceptionWrapped<IActionResult>(
            () =>
            {
                PerformedTestsController.WebReportResolution resolution =
                    ResolveWebReport(
                        itemKind,
                        itemId,
                        report);

                if (resolution.Error != null)
                {
                    return resolution.Error;
                }

                IReadOnlyList<WebReportParameterDefinition> parameters =
                    resolution.Provider.GetParameters(
                        resolution.Context);

                WebReportRequest webRequest =
                    CreateRequest(parameters, format);

                // An ArgumentException from validation or generation re-renders the form with the
                // values and format that were submitted. Any other exception is left to
                // DoCallExceptionWrapped.
                try
                {
                    ValidateRequest(
                        parameters,
                        webRequest,
                        resolution.Provider.Descriptor);

                    WebReportResult result =
                        resolution.Provider.Generate(
                            resolution.Context,
                            webRequest);

                    return CreateReportResponse(result);
                }
                catch (ArgumentException exception)
                {
                    ReportsWebReportConfigureViewModel model =
                        CreateConfigureModel(
                            resolution,
                            itemKind,
                            itemId,
                            webRequest.Parameters,
                            webRequest.Format);

                    // The message alone: an ArgumentException's Message ends with its parameter's name
                    // (" (Parameter 'columns')"), which is what an empty message with that name gives.
                    string suffix = new ArgumentException(string.Empty, exception.ParamName).Message;
                    // When ParamName is null, the suffix is empty, EndsWith is true, and slicing
                    // off zero characters keeps the whole message.
                    model.ErrorMessage = exception.Message.EndsWith(suffix, StringComparison.Ordinal)
                        ? exception.Message[..^suffix.Length]
                        : exception.Message;
                    // Setting 400 while still returning the view lets the client see the failure
                    // and also get back the form with its error message.
                    Response.StatusCode = StatusCodes.Status400BadRequest;

                    return View(
                        "~/Areas/Project/Views/Reports/WebReportConfigure.cshtml",
                        model);
                }
            });
}
