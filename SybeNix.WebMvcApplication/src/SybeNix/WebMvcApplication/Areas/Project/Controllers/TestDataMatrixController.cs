/*
 * Serves two related features for a project: a matrix that previews and applies combinations of
 * test data values to one test case, and test data sets that can be exported or imported as xlsx
 * workbooks, saved, deleted and bound to a test case variant. Each action rebuilds its view model
 * from the current project and user, through Load or LoadDataSets, and hands the business work to
 * TestDataMatrixService or TestDataSetService. Successful mutations redirect and pass a message
 * through TempData, which Index and DataSets read back. Data-set failures travel as
 * TestDataException, whose Code either picks an HTTP status in LogDataSetFailure or becomes an
 * error shown on the re-rendered view.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestDataMatrix;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using TestDataMatrixApplyCode = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestDataMatrixCode;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Every action requires the "project" policy, and responses are marked no-store, so a page is
/// never served from a cache.
/// </summary>
[Authorize(Policy = "project")]
[Area("Project")]
[Route("project/test-data-matrix")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public sealed class TestDataMatrixController(
    IHttpContextAccessor httpContextAccessor,
    IAppEnvironment environment,
    IAppSettings settings,
    IProjectAppRepositories repositories,
    IAuthorizationService authorizationService,
    ILogger<TestDataMatrixController> logger,
    IToastNotification toastNotification,
    IViewRenderService viewRenderer,
    IWebHostEnvironment webHostEnvironment,
    IMemoryCaching memoryCaching,
    IAnonymousIdFeature anonymousIdFeature)
    : ProjectMvcBaseController(httpContextAccessor, environment, settings, repositories, authorizationService, logger,
        toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
{
    private const string ViewPath = "~/Areas/Project/Views/TestDataMatrix/Index.cshtml";
    private const string DataSetsView = "~/Areas/Project/Views/TestDataMatrix/DataSets.cshtml";
    /// <summary>
    /// One matrix service instance per controller instance, used by Load, Preview, Apply and
    /// FillPreview.
    /// </summary>
    private readonly TestDataMatrixService _matrix = new();

    [HttpGet("")]
    public async Task<IActionResult> Index(int testCaseId = 0)
    {
        // With testCaseId 0, Load returns an empty model with no Context, so the page renders
        // without a matrix instead of returning 404.
        var model = await Load(testCaseId);
        if (model == null) return NotFound();
        // Picks up the message that Apply stores in TempData just before it redirects here.
        model.Success = TempData["MatrixSuccess"] as string;
        return View(ViewPath, model);
    }

    [HttpPost("preview")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(64 * 1024)]
    public async Task<IActionResult> Preview(TestDataMatrixRequest request)
    {
        var model = await Load(request.TestCaseId);
        // A null Context also covers testCaseId 0, so posting without a test case gives 404.
        if (model?.Context == null) return NotFound();
        // More than 200 value ids shows an error and skips the preview entirely, which matches the
        // cap FillPreview enforces itself.
        if (!ModelState.IsValid || request.ValueIds.Length > 200)
            model.Error = TestDataMatrixLocalization.Get("Error_InvalidValues");
        else FillPreview(model, request.ValueIds);
        return View(ViewPath, model);
    }

    [HttpPost("apply")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(64 * 1024)]
    public async Task<IActionResult> Apply(TestDataMatrixRequest request)
    {
        var model = await Load(request.TestCaseId);
        if (model?.Context == null) return NotFound();
        // Shared visitors and users without edit rights are refused before any combination is
        // parsed.
        if (model.SharedVisitor || !model.Context.CanEdit) return HttpForbiddenResult();
        if (!ModelState.IsValid || !TryCombinations(request.Combinations, out var combinations))
            model.Error = TestDataMatrixLocalization.Get("Error_InvalidValues");
        else
        {
            var project = this.GetCurrentProject();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            var testCase = project.TestCaseManager.GetTestCaseByID(request.TestCaseId);
            // The client's ExpectedFingerprint goes to the service along with the parsed
            // combinations; any result code other than Ok is shown using the localization key
            // "Error_" plus that code.
            var result = _matrix.Apply(project, user, testCase, combinations, request.ExpectedFingerprint);
            if (result.Code == TestDataMatrixApplyCode.Ok)
            {
                // The added and existing counts fill the localized "Applied" text in that argument
                // order.
                TempData["MatrixSuccess"] = string.Format(
                    TestDataMatrixLocalization.Get("Applied"), result.AddedCount, result.ExistingCount);
                // Post-redirect-get: on success the browser returns to Index for the same test
                // case, with route values built by ExploratoryTestingNavigation.
                return RedirectToAction("Index",
                    ExploratoryTestingNavigation.RouteValues(AppSettings, new { testCaseId = request.TestCaseId }));
            }
            else model.Error = TestDataMatrixLocalization.Get("Error_" + result.Code);
        }
        // Combinations are parsed again so the re-rendered view can keep the user's selection;
        // each row becomes a key with sorted ids, so "7,3" and "3,7" both give "3,7". If parsing
        // fails, nothing is selected.
        model.SelectedCombinationKeys = TryCombinations(request.Combinations, out var selected)
            ? selected.Select(ids => string.Join(",", ids.OrderBy(id => id))).ToHashSet()
            : [];
        // preserveError keeps Apply's error, so the preview's own result code does not replace it.
        FillPreview(model, request.ValueIds, preserveError: true);
        return View(ViewPath, model);
    }

    /// <summary>
    /// Returns null when there is no current project, when the user is unknown or inactive, when
    /// the test case is not found, or when the service gives no context; callers turn null into
    /// 404.
    /// </summary>
    private async Task<TestDataMatrixViewModel?> Load(int testCaseId)
    {
        var project = this.GetCurrentProject();
        if (project == null) return null;
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null || !user.IsActive) return null;
        if (testCaseId == 0) return new TestDataMatrixViewModel();
        var testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
        if (testCase.IsNullOrEmpty()) return null;
        var context = _matrix.GetContext(project, user, testCase);
        if (context == null) return null;
        var model = new TestDataMatrixViewModel
        {
            TestCaseId = testCaseId,
            TestCaseTitle = testCase.Title ?? string.Empty,
            Context = context,
            SharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)
        };
        return model;
    }

    /// <summary>
    /// Silently does nothing above 200 values, so a caller that skipped the check gets no preview
    /// instead of an oversized request.
    /// </summary>
    private void FillPreview(TestDataMatrixViewModel model, int[] values, bool preserveError = false)
    {
        if (values.Length > 200) return;
        var project = this.GetCurrentProject();
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        var testCase = project.TestCaseManager.GetTestCaseByID(model.TestCaseId);
        model.ValueIds = values;
        model.Preview = _matrix.Preview(project, user, testCase, values);
        // The preview carries its own context, which replaces the one Load built, so the view
        // shows what the preview was computed against.
        model.Context = model.Preview.Context;
        if (!preserveError && model.Preview.Code != TestDataMatrixApplyCode.Ok)
            model.Error = TestDataMatrixLocalization.Get("Error_" + model.Preview.Code);
    }

    /// <summary>
    /// Parses each posted row of comma-separated ids into an int array. The whole call fails if
    /// there are no rows or more than 200, or if any row is blank, longer than 4096 chars, has more
    /// than 200 parts, or has a part that is not a positive int. For example, ["3,7","12"] gives
    /// [[3,7],[12]], while "3,,7" fails on the empty part and "0" fails because it is not positive.
    /// </summary>
    internal static bool TryCombinations(string[] rows, out int[][] combinations)
    {
        // Assigned first so the out value is an empty array on every false return.
        combinations = [];
        if (rows.Length > 200 || rows.Length == 0) return false;
        var result = new List<int[]>();
        foreach (var row in rows)
        {
            if (string.IsNullOrWhiteSpace(row) || row.Length > 4096) return false;
            var parts = row.Split(',');
            if (parts.Length > 200) return false;
            var ids = new List<int>();
            foreach (var part in parts)
            {
                // int.TryParse uses the default integer style, which allows surrounding
                // whitespace, so "3, 7" is accepted. Duplicate ids within a row are kept.
                if (!int.TryParse(part, out var id) || id <= 0) return false;
                ids.Add(id);
            }
            result.Add(ids.ToArray());
        }
        combinations = result.ToArray();
        return true;
    }

    [HttpGet("data-sets/xlsx")]
    public IActionResult ExportDataSet(Guid id)
    {
        try
        {
            var (project, user) = DataSetContext();
            // An empty id exports a blank template with one "Value" column and no rows; any other
            // id loads the stored set, which can throw TestDataException.
            var dataSet = id == Guid.Empty
                ? new TestDataSet { Columns = ["Value"], Rows = [] }
                : new TestDataSetService(project, user).Get(id);
            var bytes = TestDataWorkbook.Export(dataSet);
            return File(bytes,
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "test-data.xlsx");
        }
        catch (TestDataException exception)
        {
            return LogDataSetFailure(exception);
        }
    }

    [HttpPost("data-sets/import-preview")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(5L * 1024 * 1024)]
    public async Task<IActionResult> PreviewDataSetImport(Guid id, string revision, IFormFile? workbook, int variantId = 0)
    {
        // Shared visitors are refused before any data is loaded.
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return HttpForbiddenResult();
        TestDataSetsViewModel model;
        try { model = await LoadDataSets(id, variantId); }
        catch (TestDataException exception) { return LogDataSetFailure(exception); }
        if (!model.CanEdit) return HttpForbiddenResult();
        try
        {
            // Import only targets an existing set whose revision still matches the one the form
            // was rendered with; a new set or a stale revision is reported as Conflict.
            if (id == Guid.Empty || model.Data.Revision != revision) throw new TestDataException("Conflict");
            // The file must be between 1 byte and 4 MiB and have an .xlsx extension, checked
            // case-insensitively; the 5 MiB request limit leaves room for the rest of the form.
            if (workbook == null || workbook.Length is <= 0 or > 4L * 1024 * 1024 ||
                !string.Equals(Path.GetExtension(workbook.FileName), ".xlsx", StringComparison.OrdinalIgnoreCase))
                throw new TestDataWorkbookException("File");
            await using var stream = new MemoryStream();
            await workbook.CopyToAsync(stream, HttpContext.RequestAborted);
            // The workbook is merged into the loaded set and the result replaces model.Data; this
            // action never calls Save, so the view only shows it as an import preview.
            model.Data = TestDataWorkbook.Import(stream.ToArray(), model.Data);
            model.ImportPreview = true;
            model.Message = TestDataSetLocalization.Get("ImportPreviewHint");
        }
        catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested) { throw; }
        catch (TestDataException exception)
        {
            Logger.LogInformation(exception, "Test data import preview rejected: {Code}", exception.Code);
            model.Error = exception.Message;
        }
        catch (Exception exception)
        {
            // Any other failure while reading the workbook becomes "Workbook_" plus the code for
            // TestDataWorkbookException, or "Workbook_Invalid" for anything else.
            Logger.LogInformation(exception, "Test data workbook rejected.");
            model.Error = TestDataSetLocalization.Get(exception is TestDataWorkbookException
                ? "Workbook_" + ((TestDataWorkbookException)exception).Code : "Workbook_Invalid");
        }
        return View(DataSetsView, model);
    }

    [HttpPost("data-sets/binding")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DataSetBinding(int variantId, Guid id, Guid rowId, string operation = "preview", string? fingerprint = null)
    {
        TestDataSetsViewModel model;
        try { model = await LoadDataSets(id, variantId); }
        catch (TestDataException exception) { return LogDataSetFailure(exception); }
        // "preview" mutates no business data, so it stays available to viewers.
        if (operation != "preview" && !model.CanBind) return HttpForbiddenResult();
        try
        {
            var (project, user) = DataSetContext();
            var service = new TestDataSetService(project, user);
            // operation picks the action: "preview" computes a proposed binding, "apply" binds a
            // row using the posted fingerprint, "unbind" removes the binding, and any other value
            // raises Invalid.
            switch (operation)
            {
                case "preview":
                    model.Binding = service.Preview(variantId, id, rowId);
                    break;
                case "apply":
                    // A missing fingerprint is passed on as an empty string rather than null.
                    model.Binding = service.Apply(variantId, id, rowId, fingerprint ?? string.Empty);
                    model.Message = TestDataSetLocalization.Get("Applied");
                    break;
                case "unbind":
                    service.Unbind(variantId, fingerprint ?? string.Empty);
                    model.Message = TestDataSetLocalization.Get("Unbound");
                    break;
                default:
                    throw new TestDataException("Invalid");
            }
            if (operation != "preview")
            {
                // PRG: mutations redirect to the DataSets route with the selected variant.
                TempData["DataSetMessage"] = model.Message;
                return RedirectToAction(nameof(DataSets), new { id, variantId });
            }
            // Only a preview reaches this point; it shows the variant's current binding next to
            // the proposed one, with both prepared for display.
            model.CurrentBinding = service.GetBinding(variantId);
            if (model.CurrentBinding != null) PrepareDataBindingPreview(model.CurrentBinding);
            if (model.Binding != null) PrepareDataBindingPreview(model.Binding);
        }
        catch (TestDataException exception)
        {
            Logger.LogInformation(exception, "Test data binding rejected: {Code}", exception.Code);
            // Forbidden and NotFound end in a status response instead of re-rendering the page
            // with the error.
            if (exception.Code is "Forbidden" or "NotFound") return LogDataSetFailure(exception);
            model.Error = exception.Message;
        }
        return View(DataSetsView, model);
    }

    private void PrepareDataBindingPreview(TestDataBindingPreview preview)
    {
        var project = DataSetContext().Item1;
        var baseFolderPath = Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "TestCase");
        var inlineImageFolderTempRandomId = new ViewModelHelpers.Attachment.InlineImageFolderSessionHelper(this)
            .PutToInlineImageFolderSession(baseFolderPath);
        foreach (var text in preview.Texts)
            text.Html = SanitizeHelper.SanitizeHtml(
                text.Html.Replace("http://pseudo-image-folder-path/",
                    Url.Content("~/project/Attachment/GetInlineImage?id=") + inlineImageFolderTempRandomId + "/",
                    StringComparison.OrdinalIgnoreCase),
                SanitizeAllows.Default);
    }

    [HttpGet("data-sets")]
    public async Task<IActionResult> DataSets(Guid id = default, int variantId = 0)
    {
        try
        {
            // The default id (Guid.Empty) loads the form for a new set.
            var model = await LoadDataSets(id, variantId);
            // Shows the message left by a redirect from the save or binding actions.
            model.Message = TempData["DataSetMessage"] as string;
            return View(DataSetsView, model);
        }
        catch (TestDataException exception) { return LogDataSetFailure(exception); }
    }

    [HttpPost("data-sets/save")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(4L * 1024 * 1024)]
    public async Task<IActionResult> SaveDataSet(string payload, int variantId = 0)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return HttpForbiddenResult();
        TestDataSet? data = null;
        try
        {
            // Rejects a missing payload or one longer than 2 Mi characters before any JSON
            // parsing.
            if (payload == null || payload.Length > 2 * 1024 * 1024) throw new TestDataException("Invalid");
            data = JsonConvert.DeserializeObject<TestDataSet>(payload) ?? throw new TestDataException("Invalid");
            var (project, user) = DataSetContext();
            // The revision sent inside the payload is the one passed to Save.
            var saved = new TestDataSetService(project, user).Save(data, data.Revision);
            TempData["DataSetMessage"] = TestDataSetLocalization.Get("Saved");
            // Redirects to the saved set's id, which also covers a newly created set.
            return RedirectToAction(nameof(DataSets), new { id = saved.Id, variantId });
        }
        catch (JsonException exception)
        {
            Logger.LogInformation(exception, "Invalid test data set payload.");
            return BadRequest(TestDataSetLocalization.Get("Invalid"));
        }
        catch (TestDataException exception)
        {
            Logger.LogInformation(exception, "Test data save rejected: {Code}", exception.Code);
            // Forbidden/NotFound must not reveal or allow against an arbitrary (out-of-scope)
            // test-unit id – reject like the other data-set actions instead of re-rendering
            // the posted TestUnitId.
            if (exception.Code is "Forbidden" or "NotFound" || data == null) return LogDataSetFailure(exception);
            // The posted data is kept on the re-rendered page, so the user's edits are not lost.
            var model = await LoadDataSets(data.Id, variantId);
            model.Data = data;
            model.Error = exception.Message;
            return View(DataSetsView, model);
        }
    }

    [HttpPost("data-sets/delete")]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteDataSet(Guid id, string revision, int variantId = 0)
    {
        if (await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext)) return HttpForbiddenResult();
        try
        {
            var (project, user) = DataSetContext();
            new TestDataSetService(project, user).Delete(id, revision);
            // The redirect carries no id, so the page opens on a new set while keeping the
            // selected variant.
            return RedirectToAction(nameof(DataSets), new { variantId });
        }
        catch (TestDataException exception)
        {
            Logger.LogInformation(exception, "Test data delete rejected: {Code}", exception.Code);
            if (exception.Code is "Forbidden" or "NotFound") return LogDataSetFailure(exception);
            var model = await LoadDataSets(id, variantId);
            model.Error = exception.Message;
            return View(DataSetsView, model);
        }
    }

    /// <summary>
    /// A missing project becomes NotFound and an unknown user becomes Forbidden, which
    /// LogDataSetFailure maps to 404 and 403.
    /// </summary>
    private (Runtime.Code.BusinessLogic.Projects.Project Project, User User) DataSetContext()
    {
        var project = this.GetCurrentProject() ?? throw new TestDataException("NotFound");
        var user = project.UserManager.GetUserByID(this.GetCurrentUserId()) ?? throw new TestDataException("Forbidden");
        return (project, user);
    }

    private async Task<TestDataSetsViewModel> LoadDataSets(Guid id, int variantId)
    {
        var (project, user) = DataSetContext();
        var service = new TestDataSetService(project, user);
        // Owners are the test units this user can read, where restrictions on child objects deny
        // access.
        var owners = project.TestUnitManager.GetAllTestUnits()
            .Where(unit => project.ObjectPermissionManager.HasUserPermissionOnObject(
                user, unit, Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Read,
                Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.RestrictionsCauseNoAccess))
            .Select(unit => new TestDataOwner(unit.ID, unit.Title)).ToArray();
        // A new set defaults to the first readable test unit, or 0 if there is none.
        var data = id == Guid.Empty
            ? new TestDataSet { TestUnitId = owners.FirstOrDefault()?.Id ?? 0, Columns = ["Value"], Rows = [] }
            : service.Get(id);
        var isSharedVisitor = await PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
        // CanCreate needs at least one readable unit; CanEdit needs the set's own unit to be among
        // them. Shared visitors get neither.
        var model = new TestDataSetsViewModel
        {
            Data = data, Items = service.List(), Owners = owners, VariantId = variantId,
            CanCreate = !isSharedVisitor && owners.Length > 0,
            CanEdit = !isSharedVisitor && owners.Any(owner => owner.Id == data.TestUnitId),
            OwnerTitle = project.TestUnitManager.GetTestUnitByID(data.TestUnitId)?.Title ?? ""
        };
        // A selected variant requires Write permission on its test case, otherwise the whole load
        // fails as Forbidden.
        if (variantId > 0)
        {
            var variant = project.TestCaseManager.GetTestCaseVariantByID(variantId);
            if (variant?.TestCase == null ||
                !project.ObjectPermissionManager.HasUserPermissionOnObject(
                    user, variant.TestCase, Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Write,
                    Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.RestrictionsCauseNoAccess))
                throw new TestDataException("Forbidden");
            model.CurrentBinding = service.GetBinding(variantId);
            // The current binding's Value/ExpectedResult are editor-inline-image html –
            // prepare it for the editor view (re-points the pseudo image folder).
            model.TestCaseId = variant.TestCase.ID;
            // The variant title is appended after " · " only when present, for example "Login ·
            // Admin user".
            model.VariantTitle = variant.TestCase.Title +
                (string.IsNullOrWhiteSpace(variant.TitleIntelligent) ? "" : " · " + variant.TitleIntelligent);
            if (model.CurrentBinding != null) PrepareDataBindingPreview(model.CurrentBinding);
            // Binding needs Read permission on the variant's test case and is never granted to
            // shared visitors.
            model.CanBind = !isSharedVisitor && project.ObjectPermissionManager.HasUserPermissionOnObject(
                user, variant.TestCase, Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Read,
                Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.RestrictionsCauseNoAccess);
        }
        return model;
    }

    /// <summary>
    /// Maps the exception code to 403 for "Forbidden", 404 for "NotFound" and 400 for anything
    /// else, and returns the exception message as the response body.
    /// </summary>
    private IActionResult LogDataSetFailure(TestDataException exception)
    {
        Logger.LogInformation(exception, "Test data operation rejected: {Code}", exception.Code);
        return StatusCode(
            exception.Code == "Forbidden" ? StatusCodes.Status403Forbidden :
            exception.Code == "NotFound" ? StatusCodes.Status404NotFound : StatusCodes.Status400BadRequest,
            exception.Message);
    }
}
