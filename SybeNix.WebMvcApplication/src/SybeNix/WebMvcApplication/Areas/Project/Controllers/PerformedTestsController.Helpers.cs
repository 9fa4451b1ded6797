/*
 * Holds the shared pieces of the performed-tests controller: four static structure and attachment
 * services, small result carriers, and the steps the actions reuse for attachments, bug-tracker
 * settings, ordering, moving planned trees, reports, mail-merge export and paste. Web reports pass
 * through ResolveWebReport, which checks project, user, the root view right, the item and the
 * report key. CreateRequest then reads the posted form, ValidateRequest checks it against the
 * report's descriptor, and CreateReportResponse sends the file. Pasting goes through
 * PastePerformedTestsItem: it parses the operation, resolves the target by source kind with the
 * TryResolve helpers, and turns the services' result codes into JSON answers.
 */
using System.Data;
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The services and small helpers the other pieces of the controller share.
/// </summary>
public sealed partial class PerformedTestsController : ProjectMvcBaseController
{
    /// <summary>
    /// These services are created once per process in static fields, so every controller instance
    /// and every request uses the same four objects.
    /// </summary>
    private static readonly PlanningAttachmentService PlanningAttachments = new();
    private static readonly PlannedTestCaseSynchronizationService SynchronizationService = new();
    private static readonly TestPlanningStructureService PlanningStructureService = new();
    private static readonly PlannedTestContentStructureService PlannedContent = new();

    /// <summary>
    /// The target of a bug-tracker comment import with the user's two rights on it, or the error
    /// result that replaces it.
    /// </summary>
    private sealed class BugTrackerCommentContext
    {
        /// <summary>
        /// Success form: Error stays null, and callers test Error to tell this form from the error
        /// form.
        /// </summary>
        public BugTrackerCommentContext(DBObjectBase item, bool canImport, bool canShowLastResult)
        {
            Item = item;
            CanImport = canImport;
            CanShowLastResult = canShowLastResult;
        }

        /// <summary>
        /// Error form, reachable only through WithError; Item is then null despite its non-nullable
        /// type, so read Item, CanImport and CanShowLastResult only when Error is null.
        /// </summary>
        private BugTrackerCommentContext(IActionResult error)
        {
            Error = error;
        }

        public DBObjectBase Item { get; } = null!;
        public bool CanImport { get; }
        public bool CanShowLastResult { get; }
        public IActionResult? Error { get; }

        public static BugTrackerCommentContext WithError(IActionResult error) => new(error);
    }

    /// <summary>
    /// A web request runs the import to its end.
    /// </summary>
    private sealed class NeverCancel : IAsynchronousCancel
    {
        /// <summary>
        /// The type holds no state, so one shared instance serves every import.
        /// </summary>
        public static readonly NeverCancel Instance = new();

        /// <summary>
        /// Always false, so an import that polls this flag never stops early.
        /// </summary>
        public bool WantCancel => false;
    }

    /// <summary>
    /// Rebuilds the attachment overview of one planning element after a change.
    /// </summary>
    private IActionResult CreateAttachmentsResponse(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string itemKind,
        int id)
    {
        // CreateAttachmentSources either gives an error result, which is returned as it is, or a
        // title and attachment list, which are wrapped in a success JSON.
        var sources = CreateAttachmentSources(project, user, itemKind, id);
        return sources.Result ?? Json(new
        {
            IsSuccess = true,
            Title = sources.Title,
            Attachments = CreateAttachmentModels(sources.Attachments)
        });
    }

    /// <summary>
    /// Both factories give the bug-tracker dialogs a failed response that carries only the message
    /// text.
    /// </summary>
    private static TestLibraryBugTrackerConfigurationListValuesResponse CreatePerformedTestsBugTrackerListValuesError(string message) =>
        new() { IsSuccess = false, Message = message };

    private static TestLibraryBugTrackerImportProjectsResponseViewModel CreatePerformedTestsBugTrackerProjectsError(string message) =>
        new() { IsSuccess = false, Message = message };

    /// <summary>
    /// Later layers override earlier ones for the same key: the project's settings, then the item's
    /// effective settings, then the unsaved values of the request.
    /// </summary>
    private static Dictionary<string, string> CreatePerformedTestsBugTrackerApiAdvancedSettings(
        ProjectPropertyGridProvider projectProvider,
        BugTrackerPropertyGridProviderBase? itemProvider,
        IEnumerable<TestLibraryBugTrackerAdvancedSettingViewModel>? requestSettings)
    {
        // Keys compare without regard to case, so a request value for "Timeout" replaces a project
        // value for "timeout".
        var result = projectProvider.LookupBugTrackerAdvancedSettings()
            .ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
        // Without an item provider only the project layer and the request layer apply.
        if (itemProvider != null)
        {
            foreach (var setting in TestLibraryBugTrackerSettingsHelper.ReadEffectiveAdvancedSettings(itemProvider))
                result[setting.Key] = setting.Value;
        }
        // The request layer is applied last, so values edited but not yet saved in the dialog win
        // over every stored layer.
        foreach (var setting in TestLibraryBugTrackerSettingsHelper.NormalizeAdvancedSettings(requestSettings!))
            result[setting.Key] = setting.Value;
        return result;
    }

    private static string CreatePerformedTestsPermissionPasteMessage(int createdCount, int skippedCount)
    {
        // With nothing created only the skipped count is shown; otherwise the skipped count is
        // added only when above zero. For example, 5 created and 0 skipped picks the created-only
        // text, and 5 and 2 picks the text with both numbers; numbers format in the current
        // culture.
        if (createdCount == 0)
            return string.Format(CultureInfo.CurrentCulture, WebUiRes.UiNoPermissionsPasted0PermissionsWereSkipped_9DC7C3FA, skippedCount);
        return skippedCount > 0
            ? string.Format(CultureInfo.CurrentCulture, WebUiRes.UiText0PermissionsPasted1PermissionsWereSkipped_82EA2CBE, createdCount, skippedCount)
            : string.Format(CultureInfo.CurrentCulture, WebUiRes.UiText0PermissionsPasted_FC1EF065, createdCount);
    }

    /// <summary>
    /// Positions follow the list index; only items whose position changes are stored.
    /// </summary>
    private static void StoreOrderPositions(IEnumerable<VelbeLio.IOrderPosition> items)
    {
        // The sequence is read into a list once, so index i matches the list order and the
        // sequence is not enumerated again.
        var indexedItems = items.ToList();
        for (int i = 0; i < indexedItems.Count; i++)
        {
            var item = indexedItems[i];
            // Example: three items with positions 0, 2, 3 keep the first as it is, and set and
            // store 1 and 2 for the other two, so an already ordered list causes no stores.
            if (item.OrderPosition != i)
            {
                item.OrderPosition = i;
                item.StoreOrderPosition(new VelbeLio.OrderPositionStoreInformation
                {
                    AsynchronousMode = VelbeLio.AsynchronousMode.None
                });
            }
        }
    }

    /// <summary>
    /// Unit siblings come from the same list the drag-and-drop code uses, so paste and drop agree
    /// on the order.
    /// </summary>
    private static List<PlannedTestUnit> GetSiblingPlannedTestUnits(PlannedTestUnit unit) =>
        GetDropSiblingPlannedTestUnits(unit);

    /// <summary>
    /// The case's siblings are all the cases of its unit, the case itself included.
    /// </summary>
    private static List<PlannedTestCase> GetSiblingPlannedTestCases(PlannedTestCase plannedCase) =>
        GetSiblingPlannedTestCases(plannedCase.PlannedTestUnit);

    /// <summary>
    /// Sorting uses the default comparer of PlannedTestCase, so this order depends on how that type
    /// compares itself.
    /// </summary>
    private static List<PlannedTestCase> GetSiblingPlannedTestCases(PlannedTestUnit unit) =>
        unit.GetChildPlannedTestCases(false).OrderBy(x => x).ToList();

    /// <summary>
    /// True when the new parent is the unit itself or one of its descendants.
    /// </summary>
    private static bool WouldMovePlannedUnitIntoItself(PlannedTestUnit source, PlannedTestUnit? newParent)
    {
        // Walks upward from the new parent through Parent until IsNullOrEmpty is true. With no new
        // parent the loop does not run and the answer is false. Example: source ID 5 and the chain
        // 9, 7, 5 return true at the third step.
        for (var unit = newParent; !DBObjectBase.IsNullOrEmpty(unit); unit = unit!.Parent)
        {
            // Units are compared by ID, not by reference, so a separately loaded copy of the
            // source still matches.
            if (unit!.ID == source.ID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Moves a planned unit with all its child units and cases to another plan and run.
    /// </summary>
    private static void StorePlannedTestUnitTreeContext(PlannedTestUnit unit, TestPlan testPlan, TestRun? testRun)
    {
        // The unit gets its plan and run before its children are visited, because each case reads
        // its plan from the unit; in the end every unit and case in the subtree carries testPlan
        // and testRun.
        unit.TestPlan = testPlan;
        unit.TestRun = testRun!;
        unit.Store();
        // Cases are stored before child units, and each child unit repeats the same steps
        // recursively, so recursion depth equals the depth of the unit tree.
        foreach (PlannedTestCase plannedCase in unit.GetChildPlannedTestCases(false))
            StorePlannedTestCaseContext(plannedCase, unit, testRun);
        foreach (PlannedTestUnit child in unit.GetChildPlannedTestUnits(false))
            StorePlannedTestUnitTreeContext(child, testPlan, testRun);
    }

    /// <summary>
    /// Puts a planned case below a unit; without an explicit run it takes the unit's run.
    /// </summary>
    private static void StorePlannedTestCaseContext(PlannedTestCase plannedCase, PlannedTestUnit unit, TestRun? testRun)
    {
        // The unit is set first and the plan is copied from it, so the case's plan always matches
        // its unit's plan.
        plannedCase.PlannedTestUnit = unit;
        plannedCase.TestPlan = unit.TestPlan;
        // Example: with no run given and the unit in run R, the case joins R.
        plannedCase.TestRun = testRun ?? unit.TestRun;
        plannedCase.Store();
    }

    /// <summary>
    /// Renders the template with the one object in its scope; inline images get absolute URLs of
    /// this request's application root.
    /// </summary>
    private string RenderHtmlTemplateReport(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        DBObjectBase scopeObject,
        HtmlTemplateReportFile report)
    {
        // The host's converter gets this request's application root before rendering, so image
        // URLs made during QuickRender are absolute for this site. With another converter type the
        // base URL is not set.
        var host = project.Context.Host;
        var inlineImageUrlConverter = host.InlineImageUrlConverter as FastWebApiHostInlineImageUrlConverter;
        if (inlineImageUrlConverter != null)
            inlineImageUrlConverter.ServerBaseUrl = HttpContext.ReplaceTildeAbsolute("~/");
        // The render scope holds only the given object; the extra info passes the host's resources
        // folder and its UI language.
        var html = RenderInterpreter.QuickRender(project, user, report.FilePath, new MyRenderScopeContextProvider(new[] { scopeObject }),
            new MyRenderAdditionalInfoProvider(host.FolderStorageManager.ResourcesBaseFolder, host.UsedUILanguage2));
        // Without that converter the rendered HTML is returned as it is; with it, the converter's
        // final pass runs over the whole output.
        return inlineImageUrlConverter?.FinalizeInlineImageUrls(html) ?? html;
    }

    /// <summary>
    /// The run and planned-item kinds of the HTML template reports; null for an unknown kind, a
    /// missing item or one the user cannot view.
    /// </summary>
    private static PerformedTestsHtmlTemplateReportContext? CreateRunOrPlannedItemHtmlTemplateReportContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string? itemKind,
        int itemId)
    {
        // The kind is matched without regard to case, so "Run" picks the run branch; a null kind
        // falls to the default and yields null.
        switch (itemKind?.ToLowerInvariant())
        {
            case "run":
                var run = project.TestRunManager.GetTestRunByID(itemId);
                return DBObjectBase.IsNullOrEmpty(run) || !CanViewTestRun(project, user, run)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(run, PerformedTestsHtmlTemplateReportKinds.TestRun);
            case "planned-unit":
                var unit = project.TestRunManager.GetPlannedTestUnitByID(itemId);
                return DBObjectBase.IsNullOrEmpty(unit) || !CanViewPlannedTestUnit(project, user, unit)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(unit, PerformedTestsHtmlTemplateReportKinds.PlannedTestUnit);
            case "planned-case":
                var plannedCase = project.TestRunManager.GetPlannedTestCaseByID(itemId);
                return DBObjectBase.IsNullOrEmpty(plannedCase) || !CanViewPlannedTestCase(project, user, plannedCase)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(plannedCase, PerformedTestsHtmlTemplateReportKinds.PlannedTestCase);
            case "planned-variant":
                var variant = project.TestRunManager.GetPlannedTestCaseVariantByID(itemId);
                // A variant has no view check of its own; the user must be able to view its
                // planned case.
                return DBObjectBase.IsNullOrEmpty(variant) || !CanViewPlannedTestCase(project, user, variant!.PlannedTestCase)
                    ? null
                    : new PerformedTestsHtmlTemplateReportContext(variant, PerformedTestsHtmlTemplateReportKinds.PlannedTestCaseVariant);
            default:
                return null;
        }
    }

    /// <summary>
    /// The object a runtime (web) report is made for, its report category and its display name.
    /// </summary>
    private sealed record PerformedTestsRuntimeReportContext(IPermittableObject ScopeObject, string Category, string ContextTitle);

    /// <summary>
    /// A web report found for an item, or the error result that replaces it.
    /// </summary>
    private sealed record WebReportResolution(
        IActionResult? Error,
        Runtime.Code.BusinessLogic.Projects.Project? Project = null,
        IWebReportProvider Provider = null!,
        IWebReportContext Context = null!);

    private WebReportResolution ResolveWebReport(string? itemKind, int itemId, string? report)
    {
        // Each failure returns a resolution with only Error set. Callers must check Error before
        // they read Provider and Context, which are null then.
        var project = this.GetCurrentProject();
        if (project == null)
            return new WebReportResolution(ProjectNotFound());
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
            return new WebReportResolution(UserNotFound());
        // The right to view the test plan root gates every web report, before the item itself is
        // looked up.
        if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
            return new WebReportResolution(HttpForbiddenResult());
        // A missing item, one the user may not view and an unknown report all answer 404.
        var context = CreateRuntimeReportContext(project, user, itemKind ?? string.Empty, itemId);
        // The report is looked up by key within the context's category, so a key that exists only
        // in another category also answers 404.
        var provider = context == null || string.IsNullOrWhiteSpace(report)
            ? null
            : WebReportProviderCentral.Create(project).Find(report, context.Category);
        if (provider == null)
            return new WebReportResolution(NotFound());
        // The report context gets the absolute application root URL and the item as its scope
        // object.
        return new WebReportResolution(null, project, provider,
            WebReportContext.Create(project, user, context!.Category, context.ContextTitle,
                HttpContext.ReplaceTildeAbsolute("~/"), context.ScopeObject));
    }

    private static ReportsWebReportConfigureViewModel CreateConfigureModel(
        WebReportResolution resolution,
        string? itemKind,
        int itemId,
        IReadOnlyDictionary<string, IReadOnlyList<string>>? selectedValues,
        string? format)
    {
        // Requires a resolution without Error, because Provider and Context are read directly.
        var descriptor = resolution.Provider.Descriptor;
        // The selected format falls back to the report's first offered format, then to "html" when
        // the report lists none.
        return new ReportsWebReportConfigureViewModel
        {
            ItemId = itemId,
            ItemKind = itemKind ?? string.Empty,
            ProjectName = resolution.Project?.Name ?? string.Empty,
            ReportKey = descriptor.Key,
            Title = descriptor.Title,
            ContextTitle = resolution.Context.ContextTitle ?? string.Empty,
            Formats = descriptor.Formats,
            Parameters = resolution.Provider.GetParameters(resolution.Context),
            SelectedValues = selectedValues ?? new Dictionary<string, IReadOnlyList<string>>(),
            SelectedFormat = format ?? descriptor.Formats.FirstOrDefault() ?? "html"
        };
    }

    /// <summary>
    /// Takes from the posted form only the parameters the report declares, under their keys.
    /// </summary>
    private WebReportRequest CreateRequest(IReadOnlyList<WebReportParameterDefinition> parameters, string? format)
    {
        // Parameter keys compare ordinally, so case must match the declared key exactly.
        var values = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);
        foreach (var parameter in parameters)
        {
            // Example: posted values " a ", "" and "b" become ["a", "b"]. Without form content or
            // without the key the parameter gets an empty array, so every declared parameter has
            // an entry, and posted fields no parameter declares are ignored.
            values[parameter.Key] = Request.HasFormContentType && Request.Form.TryGetValue(parameter.Key, out var posted)
                ? posted.Where(value => !string.IsNullOrWhiteSpace(value)).Select(value => value!.Trim()).ToArray()
                : Array.Empty<string>();
        }
        // A null format becomes an empty string, which ValidateRequest rejects unless the report
        // offers an empty format.
        return new WebReportRequest(format?.Trim() ?? string.Empty, values);
    }

    /// <summary>
    /// Throws an ArgumentException for a format the report does not offer, a missing required
    /// value, a value outside a parameter's choices or a boolean that is no true/false.
    /// </summary>
    private static void ValidateRequest(
        IReadOnlyList<WebReportParameterDefinition> parameters,
        WebReportRequest request,
        WebReportDescriptor descriptor)
    {
        // Formats compare without regard to case, so "PDF" passes when the report offers "pdf".
        if (!descriptor.Formats.Contains(request.Format, StringComparer.OrdinalIgnoreCase))
            throw new ArgumentException($"The format '{request.Format}' is not offered by this report.", nameof(request));
        foreach (var parameter in parameters)
        {
            // Parameters and rules are checked in order, and the first breach throws, so only that
            // one message reaches the caller.
            var values = request.GetValues(parameter.Key);
            if (parameter.IsRequired && values.Count == 0)
                throw new ArgumentException($"'{parameter.Title}' is required.", parameter.Key);
            // Only MultiSelect parameters accept more than one value; an empty optional parameter
            // passes this and the later checks.
            if (parameter.Type != WebReportParameterType.MultiSelect && values.Count > 1)
                throw new ArgumentException($"'{parameter.Title}' takes one value only.", parameter.Key);
            // bool.TryParse accepts "true" and "false" in any casing.
            if (parameter.Type == WebReportParameterType.Boolean && values.Any(value => !bool.TryParse(value, out _)))
                throw new ArgumentException($"'{parameter.Title}' must be true or false.", parameter.Key);
            // Choice values compare ordinally, unlike the format check, so "A" does not match a
            // choice "a"; a parameter with null Choices accepts any value.
            if (parameter.Type is WebReportParameterType.Select or WebReportParameterType.MultiSelect
                && parameter.Choices != null
                && values.Any(value => !parameter.Choices.Any(choice => string.Equals(choice.Value, value, StringComparison.Ordinal))))
                throw new ArgumentException($"'{parameter.Title}' has a value that is not offered.", parameter.Key);
        }
    }

    /// <summary>
    /// With DisplayInline the file goes out without a download name, so the browser may show it in
    /// place; with the name it is sent as an attachment.
    /// </summary>
    private IActionResult CreateReportResponse(WebReportResult result) =>
        result.DisplayInline
            ? File(result.Content, result.ContentType)
            : File(result.Content, result.ContentType, result.FileName);

    /// <summary>
    /// The mail-merge data of an item: its execution row and the result rows of the variants below
    /// it that the user may view.
    /// </summary>
    private sealed record ReportDataExport(string Title, DataTable MainTable, DataTable DetailsTable);

    /// <summary>
    /// Null for an unknown kind, a missing item, one the user may not view, or a scope that lacks
    /// any of the three interfaces below.
    /// </summary>
    private static ReportDataExport? CreateReportDataExport(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string itemKind,
        int itemId)
    {
        // The root's data is the project's.
        object? scope = itemKind == PerformedTestsTreeItemViewModel.RootKind ? project : CreateRuntimeReportContext(project, user, itemKind, itemId)?.ScopeObject;
        // The scope must implement all three interfaces at once: variants, result container and
        // visual path.
        if (scope is not IPlannedTestCaseVariantsDeepProvider variantsProvider
            || scope is not IReportingResultContainerAware container
            || scope is not IVisualPathProvider pathProvider)
            return null;
        // Variants without a planned case, or whose case the user may not view, are left out. The
        // filter is deferred and runs when the reporting controller enumerates the sequence.
        var variants = variantsProvider
            .GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = false })
            .Where(variant => !DBObjectBase.IsNullOrEmpty(variant?.PlannedTestCase)
                && CanViewPlannedTestCase(project, user, variant!.PlannedTestCase));
        // The main table is built from the container alone; the details table is built from the
        // filtered variants and the scope's paths.
        var reporting = new ReportingResultController(project);
        return new ReportDataExport(
            container.ElementName,
            reporting.CoreGetMailMergeExecuteTable(container),
            reporting.CoreGetMailMergeExecuteWithRegionsTable(variants, pathProvider));
    }

    /// <summary>
    /// Pastes (operation "copy" or "cut") one tree item into a parent: folders into a folder or the
    /// root, plans into a folder, planned units into a plan's template or a planned unit, planned
    /// cases into a planned unit. The structure services check the rights on source and target.
    /// </summary>
    private IActionResult PastePerformedTestsItem(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        int sourceId,
        string? sourceKind,
        int targetId,
        string? targetKind,
        string? operation)
    {
        // The operation matches without regard to case; anything other than "copy" or "cut", null
        // included, is rejected before any item is loaded.
        bool cut = string.Equals(operation, "cut", StringComparison.OrdinalIgnoreCase);
        if (!cut && !string.Equals(operation, "copy", StringComparison.OrdinalIgnoreCase))
            return JsonError(WebUiRes.UiTheActionCouldNotBeCompleted_51910132);

        switch (sourceKind?.ToLowerInvariant())
        {
            case "container":
            case "plan":
            {
                TestContainer? target = null;
                // For folders and plans alike, "root" leaves target null and the null goes to the
                // service as the top level; "container" needs an existing folder; every other
                // target kind is rejected.
                if (!string.Equals(targetKind, "root", StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.Equals(targetKind, "container", StringComparison.OrdinalIgnoreCase))
                        return JsonError(WebUiRes.UiItemsCanOnlyBePastedIntoTheRoot_770CA588);
                    target = project.TestContainerManager.GetTestContainerByID(targetId);
                    if (DBObjectBase.IsNullOrEmpty(target))
                        return JsonError(WebUiRes.UiTheTargetTestFolderWasNotFound_68343EC4);
                }
                TestPlanningStructureCode code;
                if (string.Equals(sourceKind, "container", StringComparison.OrdinalIgnoreCase))
                {
                    var source = project.TestContainerManager.GetTestContainerByID(sourceId);
                    if (DBObjectBase.IsNullOrEmpty(source))
                        return JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04);
                    // Only a folder source can end in SameBranch, and that code gets its own
                    // message; other failed codes go through PlanningStructureFailure.
                    code = (cut ? PlanningStructureService.Move(project, user, source, target!) : PlanningStructureService.Copy(project, user, source, target!)).Code;
                    if (code == TestPlanningStructureCode.SameBranch)
                        return JsonError(WebUiRes.UiATestFolderCannotBeMovedBelowItself_02B6A1FD);
                }
                else
                {
                    var source = project.TestPlanManager.GetTestPlanByID(sourceId);
                    if (DBObjectBase.IsNullOrEmpty(source))
                        return JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852);
                    code = (cut ? PlanningStructureService.Move(project, user, source, target!) : PlanningStructureService.Copy(project, user, source, target!)).Code;
                }
                // Unchanged counts as a success, as does Succeeded.
                return code is TestPlanningStructureCode.Succeeded or TestPlanningStructureCode.Unchanged
                    ? JsonSuccess(WebUiRes.UiTheSelectedItemsWerePasted_Manual)
                    : PlanningStructureFailure(code);
            }
            case "planned-unit":
            {
                var source = project.TestRunManager.GetPlannedTestUnitByID(sourceId);
                if (DBObjectBase.IsNullOrEmpty(source))
                    return JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD);
                // On success testPlan is set; parent stays null for a template target, and then
                // the unit goes to the plan's top level.
                var error = TryResolvePlannedUnitPasteParent(project, user, targetKind, targetId, out var testPlan, out var parent);
                if (error != null)
                    return error;
                var target = new PlannedTestUnitTarget(testPlan!, parent);
                return PlannedContentResponse(cut ? PlannedContent.Move(project, user, source, target).Code : PlannedContent.Copy(project, user, source, target).Code);
            }
            case "planned-case":
            {
                var source = project.TestRunManager.GetPlannedTestCaseByID(sourceId);
                if (DBObjectBase.IsNullOrEmpty(source))
                    return JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E);
                var error = TryResolvePlannedCasePasteParent(project, user, targetKind, targetId, out var parent);
                if (error != null)
                    return error;
                // For a planned case the target is the resolved unit itself.
                return PlannedContentResponse(cut ? PlannedContent.Move(project, user, source, parent!).Code : PlannedContent.Copy(project, user, source, parent!).Code);
            }
            default:
                return JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48);
        }
    }

    /// <summary>
    /// Codes not listed here fall to the generic message.
    /// </summary>
    private IActionResult PlannedContentResponse(PlannedTestContentCode code) => code switch
    {
        PlannedTestContentCode.Succeeded or PlannedTestContentCode.Unchanged => JsonSuccess(WebUiRes.UiTheSelectedItemsWerePasted_Manual),
        PlannedTestContentCode.Denied => JsonForbidden(),
        PlannedTestContentCode.InvalidTarget => JsonError(WebUiRes.UiAPlannedTestUnitCannotBeMovedBelow_EDB86EB4),
        PlannedTestContentCode.TargetNotFound => JsonError(WebUiRes.UiTheItemWasNotFound_F120834D),
        _ => JsonError(WebUiRes.UiTheActionCouldNotBeCompleted_51910132)
    };

    /// <summary>
    /// A planned unit goes into a plan's template ("template") or below a planned unit
    /// ("planned-unit"). Null means the user may paste there; otherwise the error response.
    /// </summary>
    private IActionResult? TryResolvePlannedUnitPasteParent(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string? kind,
        int id,
        out TestPlan? testPlan,
        out PlannedTestUnit? parent)
    {
        // Both outputs are cleared first, so every return leaves them defined.
        testPlan = null;
        parent = null;
        if (string.Equals(kind, "template", StringComparison.OrdinalIgnoreCase))
        {
            testPlan = project.TestPlanManager.GetTestPlanByID(id);
            if (DBObjectBase.IsNullOrEmpty(testPlan))
                return JsonError(WebUiRes.UiTheTargetTestPlanWasNotFound_AC1626E1);
            // A template target needs both the view right on the plan's template and the right to
            // add units and cases to the plan.
            return CanViewTestTemplate(project, user, testPlan!)
                && new TestPlanUserActionsController(project, user).CanAddTestUnitsAndTestCasesToTestPlan(testPlan!)
                ? null
                : JsonForbidden();
        }
        if (!string.Equals(kind, "planned-unit", StringComparison.OrdinalIgnoreCase))
            return JsonError(WebUiRes.UiPlannedTestUnitsCanOnlyBePastedInto_7E20FEDA);
        // A planned-unit target gets the same checks as a case target: the unit exists, has a
        // plan, and the user may view it and paste into it. testPlan is read from the parent even
        // when an error comes back, so callers must check the error first.
        var error = TryResolvePlannedCasePasteParent(project, user, kind, id, out parent);
        testPlan = parent?.TestPlan;
        return error;
    }

    /// <summary>
    /// A planned case goes below a planned unit only.
    /// </summary>
    private IActionResult? TryResolvePlannedCasePasteParent(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string? kind,
        int id,
        out PlannedTestUnit? parent)
    {
        parent = null;
        if (!string.Equals(kind, "planned-unit", StringComparison.OrdinalIgnoreCase))
            return JsonError(WebUiRes.UiPlannedTestCasesCanOnlyBePastedInto_0E5D481A);
        parent = project.TestRunManager.GetPlannedTestUnitByID(id);
        // A unit that has no plan counts as not found.
        if (DBObjectBase.IsNullOrEmpty(parent) || DBObjectBase.IsNullOrEmpty(parent!.TestPlan))
            return JsonError(WebUiRes.UiTheTargetPlannedTestUnitWasNotFound_F607DA54);
        return CanViewPlannedTestUnit(project, user, parent)
            && new PlannedTestUnitUserActionsController(project, user).CanPastePlannedTestUnit(parent)
            ? null
            : JsonForbidden();
    }
}
