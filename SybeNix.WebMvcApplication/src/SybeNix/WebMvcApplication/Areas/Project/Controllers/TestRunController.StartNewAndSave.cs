/*
 * Backs the start-run form and the run page's result save. The four GET endpoints each resolve the
 * current project and user, then the plan, and return JSON the form loads as the user picks a
 * plan. GET New builds the form model. POST New parses the JSON id lists, runs
 * TestRunCreationService Prepare, turns its failure code into ModelState errors, and calls Execute
 * only when no error was added; otherwise it redisplays the form through HydrateInvalidStartModel.
 * Save reads the run page's JSON field, updates the run's state and lock, then stores either a
 * quick grid result or the result item and its promoted attributes.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Code;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestRunController : ProjectMvcBaseController {

    /// <summary>
    /// Works in two modes. With dataSetId it returns one data set's rows. Without it, it returns
    /// the plan's variant options plus the names of all data sets. The whole endpoint answers 404
    /// when the project has test variants turned off.
    /// </summary>
    [HttpGet("new/data-rows")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public IActionResult LoadStartDataRows(int testPlanId, string query = null, Guid? dataSetId = null, int? plannedVariantId = null) {
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
        if (currentProject is null)
            return this.ProjectNotFound();

        User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
        if (currentUser is null)
            return this.UserNotFound();
        if (!currentProject.Settings.UseTestVariants)
            return this.NotFound();

        var creationService = new TestRunCreationService();
        TestPlan plan = creationService.ResolvePlan(currentProject, currentUser, testPlanId);
        // A plan that does not resolve for this user gives 404 before any data set or context is
        // read.
        if (plan is null)
            return this.NotFound();
        var dataSetService = new TestDataSetService(currentProject, currentUser);
        try {
            // The data set branch returns before any creation context is built. Rows are numbered
            // from 1 by position, and only the first three columns and values are sent. A
            // 150-character value is cut to its first 120 characters followed by "…".
            if (dataSetId.HasValue) {
                var dataSet = dataSetService.Get(dataSetId.Value);
                return this.Json(new {
                    Revision = dataSet.Revision,
                    Columns = dataSet.Columns.Take(3),
                    Rows = dataSet.Rows.Select((row, index) => new {
                        Id = row.Id,
                        Number = index + 1,
                        Preview = row.Values.Take(3).Select(value => value.Length <= 120
                            ? value
                            : value.Substring(0, 120) + "…")
                    })
                });
            }

            // HasMore from this context is passed through to the client, so it can tell whether
            // the variant list was cut short.
            TestRunCreationContext context = creationService.CreateContext(
                currentProject,
                currentUser,
                testPlanId,
                query,
                0,
                100);
            if (context is null)
                return this.NotFound();
            var options = context.DataRowSources
                .Select(variant => new { Id = variant.PlannedVariantId, Title = variant.Title })
                .ToList();
            // A plannedVariantId the client already chose may be missing from the fetched options,
            // for example when the query filters it out. It is put back at the front, but only if
            // its planned case is among the plan's cases available to this user. Its title falls
            // back to the case title when the variant has none.
            if (plannedVariantId is > 0 && options.All(item => item.Id != plannedVariantId)) {
                PlannedTestCaseVariant selectedVariant = currentProject.TestRunManager.GetPlannedTestCaseVariantByID(plannedVariantId.Value);
                PlannedTestCase selectedCase = selectedVariant?.PlannedTestCase;
                if (selectedCase is not null && creationService.GetAvailableCases(currentProject, currentUser, plan).Any(item => item.ID == selectedCase.ID))
                    options.Insert(0, new { Id = selectedVariant.ID, Title = selectedVariant.TitleIntelligent ?? selectedCase.TitleIntelligent });
            }
            return this.Json(new {
                Variants = options,
                DataSets = dataSetService.ListNames().Select(item => new { Id = item.Item1, Name = item.Item2 }),
                HasMore = context.HasMore
            });
        } catch (TestDataException exception) {
            this._logger.LogWarning(exception, "Could not read run dataset options for plan {TestPlanId}.", testPlanId);
            return this.NotFound();
        }
    }

    /// <summary>
    /// Returns the plan's variant grid as column names plus rows as dictionaries. A null conversion
    /// result is sent as an empty list, so the client always gets an array.
    /// </summary>
    [HttpGet("new/variants")]
    [Produces("application/json")]
    public IActionResult LoadStartVariants(int testPlanId) => this.DoCallExceptionWrapped(() => {
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
        if (currentProject is null)
            return this.ProjectNotFound();

        User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
        if (currentUser is null)
            return this.UserNotFound();

        var helper = new TestRunStartViewModelHelper(currentProject, currentUser);
        // The new StartTestRunViewModel only serves as a fill target. Just the out collection of
        // plans visible to this user is used.
        helper.FillTestPlansAndEnvironments(new StartTestRunViewModel(), out TestPlanCollection testPlans);

        // A plan id outside that collection answers TestPlanNotFound with the requested id.
        TestPlan testPlan = testPlans.FirstOrDefault(x => x.ID == testPlanId);
        if (testPlan is null) {
            return this.TestPlanNotFound(testPlanId);
        }

        DataTable testVariants = helper.GetTestVariants(testPlan);
        return this.Json(new {
            columns = testVariants.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList(),
            rows = PlannedTestCaseVariantViewModelHelper.ConvertToDictionaryList(testVariants) ?? new List<Dictionary<string, object>>()
        });
    });

    /// <summary>
    /// Returns the environment names allowed for the plan, and the default the helper picks from
    /// that same list.
    /// </summary>
    [HttpGet("new/environments")]
    [Produces("application/json")]
    public IActionResult LoadStartEnvironments(int testPlanId) => this.DoCallExceptionWrapped(() => {
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
        if (currentProject is null)
            return this.ProjectNotFound();

        User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
        if (currentUser is null)
            return this.UserNotFound();

        var helper = new TestRunStartViewModelHelper(currentProject, currentUser);
        helper.FillTestPlansAndEnvironments(new StartTestRunViewModel(), out TestPlanCollection testPlans);

        TestPlan testPlan = testPlans.FirstOrDefault(x => x.ID == testPlanId);
        if (testPlan is null) {
            return this.TestPlanNotFound(testPlanId);
        }

        string[] allowedEnvironments = helper.GetAllowedEnvironmentNames(testPlan);
        return this.Json(new {
            environments = allowedEnvironments,
            defaultEnvironment = helper.GetDefaultEnvironmentName(testPlan, allowedEnvironments)
        });
    });

    /// <summary>
    /// Returns the default run name that project settings build for this plan and user.
    /// </summary>
    [HttpGet("new/title")]
    [Produces("application/json")]
    public IActionResult LoadStartTitle(int testPlanId) => this.DoCallExceptionWrapped(() => {
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
        if (currentProject is null)
            return this.ProjectNotFound();

        User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
        if (currentUser is null)
            return this.UserNotFound();

        var helper = new TestRunStartViewModelHelper(currentProject, currentUser);
        helper.FillTestPlansAndEnvironments(new StartTestRunViewModel(), out TestPlanCollection testPlans);

        TestPlan testPlan = testPlans.FirstOrDefault(x => x.ID == testPlanId);
        if (testPlan is null) {
            return this.TestPlanNotFound(testPlanId);
        }

        return this.Json(new {
            title = currentProject.Settings.GetNewTestRunDefaultName(testPlan, currentUser)
        });
    });

    /// <summary>
    /// Parses a JSON array of ids from the form. Null or whitespace input counts as success with an
    /// empty array, so an empty selection is not a parse error, and a JSON null also gives an empty
    /// array. Text that is not JSON throws JsonException, which returns false with ids left empty.
    /// "[3,0]" returns false but leaves ids as [3,0], because any id of 0 or less fails the check.
    /// </summary>
    private static bool TryParseStartSelectionIds(string serializedIds, out int[] ids) {
        ids = Array.Empty<int>();
        if (string.IsNullOrWhiteSpace(serializedIds))
            return true;

        try {
            ids = JsonConvert.DeserializeObject<int[]>(serializedIds) ?? Array.Empty<int>();
            return ids.All(id => id > 0);
        } catch (JsonException) {
            return false;
        }
    }

    /// <summary>
    /// Maps the form flags to selection and execution modes. A null title becomes an empty string,
    /// so the service's required and length checks see a string. A data row selection is built only
    /// when UseDataRows is set, with a null revision turned into an empty string.
    /// </summary>
    private static TestRunCreationRequest CreateTestRunRequest(StartTestRunViewModel model, int[] testCaseIds, int[] variantIds)
        => new(
            model.TestPlanId,
            model.Title ?? string.Empty,
            model.Environment,
            model.AllTestCases ? TestRunCreationSelectionMode.All : TestRunCreationSelectionMode.Selected,
            testCaseIds,
            model.AllVariants ? TestRunCreationSelectionMode.All : TestRunCreationSelectionMode.Selected,
            variantIds,
            model.OnlyCreateTestRun ? TestRunCreationExecutionMode.CreateOnly : TestRunCreationExecutionMode.CreateAndStart,
            model.UseDataRows ? new TestRunDataRowSelection(model.DataRowVariantId, model.DataRowSetId, model.DataRowRevision ?? string.Empty, model.DataRowIds) : null);

    /// <summary>
    /// Adds nothing for Success. Any other code adds one model error on the form field it concerns,
    /// so a single failure shows next to one input.
    /// </summary>
    private void AddTestRunCreationError(TestRunCreationCode code) {
        if (code == TestRunCreationCode.Success)
            return;

        // ActiveRunConflict is attached to Title. Codes not listed here fall back to TestPlanId,
        // and get the generic invalid-selection message below.
        string fieldName = code switch {
            TestRunCreationCode.TargetNotFoundOrDenied => nameof(StartTestRunViewModel.TestPlanId),
            TestRunCreationCode.TitleRequired or TestRunCreationCode.TitleTooLong or TestRunCreationCode.ActiveRunConflict => nameof(StartTestRunViewModel.Title),
            TestRunCreationCode.EnvironmentRequired or TestRunCreationCode.EnvironmentTooLong or TestRunCreationCode.EnvironmentNotAllowed => nameof(StartTestRunViewModel.Environment),
            TestRunCreationCode.CaseSelectionRequired or TestRunCreationCode.CaseBatchLimitExceeded or TestRunCreationCode.CaseNotFoundOrDenied or TestRunCreationCode.EffectiveCaseLimitExceeded or TestRunCreationCode.NoEffectiveCases => nameof(StartTestRunViewModel.TestCaseIds),
            TestRunCreationCode.VariantSelectionRequired or TestRunCreationCode.VariantBatchLimitExceeded or TestRunCreationCode.VariantNotFoundOrDenied => nameof(StartTestRunViewModel.VariantIds),
            TestRunCreationCode.DataRowSelectionInvalid => nameof(StartTestRunViewModel.UseDataRows),
            _ => nameof(StartTestRunViewModel.TestPlanId)
        };
        string message = code switch {
            TestRunCreationCode.TargetNotFoundOrDenied => Resources.TestRunRes.NoTestPlanSelected,
            TestRunCreationCode.TitleRequired => ProjectAiChatLocalization.TestRunCreationTitleRequired,
            TestRunCreationCode.TitleTooLong => ProjectAiChatLocalization.TestRunCreationTitleTooLong,
            TestRunCreationCode.EnvironmentRequired => WebUiRes.UiTheTestEnvironmentIsRequired_D06824FE,
            TestRunCreationCode.EnvironmentTooLong => ProjectAiChatLocalization.TestRunCreationEnvironmentTooLong,
            TestRunCreationCode.EnvironmentNotAllowed => WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8,
            TestRunCreationCode.ActiveRunConflict => Resources.TestRunRes.OnlyOneActiveTestRunAllowed,
            TestRunCreationCode.CaseSelectionRequired => ProjectAiChatLocalization.TestRunCreationCasesRequired,
            TestRunCreationCode.CaseBatchLimitExceeded => ProjectAiChatLocalization.TestRunCreationCaseSelectionLimit,
            TestRunCreationCode.CaseNotFoundOrDenied => ProjectAiChatLocalization.TestRunCreationCaseUnavailable,
            TestRunCreationCode.EffectiveCaseLimitExceeded => ProjectAiChatLocalization.TestRunCreationEffectiveCaseLimit,
            TestRunCreationCode.NoEffectiveCases => ProjectAiChatLocalization.TestRunCreationNoEffectiveCases,
            TestRunCreationCode.VariantSelectionRequired => WebUiRes.UiSelectAtLeastOneVariantCombination_061CCF09,
            TestRunCreationCode.VariantBatchLimitExceeded => ProjectAiChatLocalization.TestRunCreationVariantSelectionLimit,
            TestRunCreationCode.VariantNotFoundOrDenied => ProjectAiChatLocalization.TestRunCreationVariantUnavailable,
            TestRunCreationCode.DataRowSelectionInvalid => TestRunDataRowsText.Get("Invalid"),
            _ => ProjectAiChatLocalization.TestRunCreationInvalidSelection
        };
        // POST New checks ModelState.IsValid after this, so any error added here stops the run
        // from being created.
        this.ModelState.AddModelError(fieldName, message);
    }

    /// <summary>
    /// Fills the display data that a posted form does not carry back: settings flags, the variant
    /// grid and the available cases. GET New uses it as well. With a null plan, both the variant
    /// table and TestCases stay null.
    /// </summary>
    private static StartTestRunViewModel HydrateInvalidStartModel(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestRunStartViewModelHelper helper,
        StartTestRunViewModel model,
        TestPlan plan) {
        model.CreateTestRunsWithWizard = project.Settings.CreateTestRunsWithWizard;
        model.UseTestVariants = project.Settings.UseTestVariants;
        model.TestVariantsDataTable = plan is null ? null : helper.GetTestVariants(plan);
        model.TestVariantsDataAsDictionary = PlannedTestCaseVariantViewModelHelper.ConvertToDictionaryList(model.TestVariantsDataTable);
        // The null-conditional keeps the column list null when there is no variant table, instead
        // of throwing.
        model.TestVariantsDataColumns = model.TestVariantsDataTable?.Columns.Cast<DataColumn>()
            .Select(column => column.ColumnName)
            .ToList();
        // Lists only the cases the creation service reports as available to this user for the
        // plan, so the form offers the same set Prepare accepts.
        model.TestCases = plan is null ? null : new TestRunCreationService().GetAvailableCases(project, user, plan)
            .Select(item => PlannedTestCaseViewModelHelper.ToViewModel(item))
            .ToArray();
        return model;
    }


    #region ActionResult New

    /// <summary>
    /// The form for the plan whose hash is given; caseIds (comma-separated planned test case IDs, as the library's
    /// quick capture and the AI test selection hand them on) preselect those cases instead of all. The library's quick
    /// capture names the plan's hash "hash".
    /// </summary>
    [HttpGet("new")]
    public IActionResult New(int? h, string caseIds = null, int? hash = null) => this.DoCallExceptionWrapped(() => {
        // h wins when both are given; hash is used only when h is missing.
        h ??= hash;
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project currentProject = this.GetCurrentProject();
        if (currentProject is null)
            return this.ProjectNotFound();
        User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
        if (currentUser is null)
            return this.UserNotFound();

        var helper = new TestRunStartViewModelHelper(currentProject, currentUser);
        var model = helper.CreateStartTestRunViewModel(h);
        // Each comma-separated piece is parsed; pieces that are not numbers become 0 and are
        // dropped with negatives, and duplicates are removed. int.TryParse accepts surrounding
        // spaces, so "5, 7,x,5,-2" gives [5,7]. That array is stored as the JSON text "[5,7]",
        // which TryParseStartSelectionIds reads back on post.
        int[] chosenCaseIds = (caseIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(id => int.TryParse(id, out int value) ? value : 0).Where(id => id > 0).Distinct().ToArray();
        // With no valid id left, the TestCaseIds the helper set stay unchanged.
        if (chosenCaseIds.Length > 0)
            model.TestCaseIds = System.Text.Json.JsonSerializer.Serialize(chosenCaseIds);
        // A fresh model is filled so only the plan list is kept, in ViewData for the Start view.
        helper.FillTestPlansAndEnvironments(new StartTestRunViewModel(), out TestPlanCollection testPlans);
        ViewData["TestPlans"] = testPlans;
        // The plan is resolved from the TestPlanId the helper chose from h, not from h directly.
        return View("Start", HydrateInvalidStartModel(currentProject, currentUser, helper, model, new TestRunCreationService().ResolvePlan(currentProject, currentUser, model.TestPlanId)));
    });

    [HttpPost("new")]
    [ValidateAntiForgeryToken]
    public IActionResult New(StartTestRunViewModel model, string dummy) => this.DoCallExceptionWrapped(() => {
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
        if (project is null)
            return this.ProjectNotFound();
        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user is null)
            return this.UserNotFound();
        // A retest token sends the post to the retest flow before any selection is parsed.
        if (!string.IsNullOrEmpty(model.RetestToken))
            return CreateRetestRun(project, user, model);

        var service = new TestRunCreationService();
        // A parse failure is recorded, but Prepare still runs with the empty or partial arrays.
        // Its own code is added too, so the form can show errors on several fields at once.
        if (!TryParseStartSelectionIds(model.TestCaseIds, out int[] testCaseIds))
            AddTestRunCreationError(TestRunCreationCode.CaseNotFoundOrDenied);
        if (!TryParseStartSelectionIds(model.VariantIds, out int[] variantIds))
            AddTestRunCreationError(TestRunCreationCode.VariantNotFoundOrDenied);
        var preparation = service.Prepare(project, user, CreateTestRunRequest(model, testCaseIds, variantIds));
        AddTestRunCreationError(preparation.Code);

        if (ModelState.IsValid)
        {
            // startImmediately is the inverse of OnlyCreateTestRun. Create-only goes to Details,
            // otherwise the user goes to the Run page. A null TestRun falls through to redisplay
            // the form.
            var testRun = service.Execute(project, user, preparation, startImmediately: !model.OnlyCreateTestRun).TestRun;
            if (testRun != null)
                return model.OnlyCreateTestRun
                    ? RedirectToAction("Details", new { id = testRun.ID })
                    : RedirectToAction("Run", new { testRunId = testRun.ID });
        }

        // If we got this far, something failed, redisplay form
        var helper = new TestRunStartViewModelHelper(project, user);
        // Here the posted model itself is the fill target, so its lists are rebuilt before the
        // view is shown again.
        helper.FillTestPlansAndEnvironments(model, out TestPlanCollection testPlans);
        ViewData["TestPlans"] = testPlans;
        return View("Start", HydrateInvalidStartModel(project, user, helper, model, service.ResolvePlan(project, user, model.TestPlanId)));
    });

    #endregion

    #region ActionResult Save

    /// <summary>
    /// The shape of the run page's posted JSON. TestCaseId carries a planned test case variant id.
    /// AttributeList maps attribute style field ids to values. QuickGridView and
    /// QuickCaptionOrigins are only read for quick cases.
    /// </summary>
    private class JsonPostModel
    {
      public int TestRunId { get; set; }
      public int TestCaseId { get; set; }
      public int ResultId { get; set; }
      public string Duration { get; set; }
      public string ResultDescription { get; set; }
      public bool CanEdit { get; set; }
      public bool Unlock { get; set; }
      public Dictionary<int, string> AttributeList { get; set; }
      public DataTable QuickGridView { get; set; }
      public Dictionary<string, string> QuickCaptionOrigins { get; set; }
    }

    // The run page posts its result as one JSON form field.
    private SybeNix.Runtime.Code.BusinessLogic.Projects.Project CurrentProject => this.GetCurrentProject();

    /// <summary>
    /// Always answers with a JSON string. It is "OK" on success, the quick result code's name when
    /// a quick save does not succeed, or the exception message for any failure.
    /// </summary>
    [HttpPost("save")]
    public ActionResult Save(string jsonModel)
    {
      try
      {
        // The same jsonModel text is deserialized again later as RunJsonPostViewModel to find the
        // retest execution, so one field carries both shapes.
        var model = JsonConvert.DeserializeObject<JsonPostModel>(jsonModel);

        // Only results selectable by end users are candidates. A ResultId not among them leaves
        // the item's TestResult null.
        TestResult[] testResultCollection =
          CurrentProject.TestRunManager.GetAllTestResults().Where(t => t.IsSelectableByEndUser).ToArray();

        TestRun testRun =
          CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(model.TestRunId));

        PlannedTestCaseVariantCollection plannedTestCaseVariants =
          testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

        // First throws when the id is not in the run's flattened variants. The catch below turns
        // that into the returned message.
        PlannedTestCaseVariant plannedTestCaseVariant =
          plannedTestCaseVariants.First(x => x.ID == ConvertHelper.ToInt32(model.TestCaseId));

        // Any save on a run that is not finished marks it Running and records the last performed
        // variant. A finished run keeps its state.
        if (testRun.State != TestRunState.Finished)
        {
          testRun.LastPerformedPlannedTestCaseVariant = plannedTestCaseVariant;
          testRun.State = TestRunState.Running;
          testRun.Store();
        }

        // Unlocking comes before the CanEdit check, so a read-only post can still release the
        // variant's lock.
        if (model.Unlock)
        {
          CurrentProject.LockManager.Lock(plannedTestCaseVariant, false).Unlock();
        }

        // Without CanEdit, only the state and unlock steps above take effect; no result is
        // written.
        if (!model.CanEdit)
        {
          return Json("OK");
        }

        // A quick case's grid rows are stored as the details of its result, each under its planned row.
        if (plannedTestCaseVariant.PlannedTestCase?.IsQuick == true)
        {
          var user = CurrentProject.UserManager.GetUserByID(this.GetCurrentUserId());
          var quickResults = new QuickTestResultService();
          var request = QuickTestResultService.CreateTrustedWebRequest(plannedTestCaseVariant,
            PlannedTestCaseVariantViewModelHelper.ConvertToDictionaryList(model.QuickGridView) ?? [],
            model.QuickCaptionOrigins ?? new Dictionary<string, string>(),
            (int)ConvertHelper.ToTimeSpan(model.Duration).TotalSeconds, [], plannedTestCaseVariant.ID);
          // Prepare and Execute run in sequence, with the retest execution resolved from the
          // posted JSON.
          var stored = quickResults.Execute(CurrentProject, user, quickResults.Prepare(CurrentProject, user, request),
            ResolveRetestExecution(CurrentProject, user, JsonConvert.DeserializeObject<RunJsonPostViewModel>(jsonModel)));
          return Json(stored.Code == QuickTestResultCode.Succeeded ? "OK" : stored.Code.ToString());
        }

        PlannedTestCaseResultItem resultItem = plannedTestCaseVariant.ResultItem;

        // The result item is created on the first save for this variant. It is stored, then linked
        // to its planned test case through the chaining manager.
        if (resultItem == null)
        {
          resultItem = plannedTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseResultItem();
          resultItem.PlannedTestCaseVariant = plannedTestCaseVariant;
          resultItem.Store();

          var chainer = new ChainingManager(plannedTestCaseVariant.Project);
          chainer.LinkChainElementToOtherChainElement(resultItem, plannedTestCaseVariant.PlannedTestCase);
        }

        {
          // The description is HTML-decoded, then its image URLs are mapped to placeholders before
          // it is kept.
          resultItem.Description = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(resultItem, HttpUtility.HtmlDecode(model.ResultDescription));
          resultItem.Duration = ConvertHelper.ToTimeSpan(model.Duration);
          resultItem.TestResult =
            testResultCollection.FirstOrDefault(x => x.ID == ConvertHelper.ToInt32(model.ResultId));
          // The execution the page began when it showed the case is the result's retest evidence.
          var evidence = ResolveRetestExecution(CurrentProject, CurrentProject.UserManager.GetUserByID(this.GetCurrentUserId()),
            JsonConvert.DeserializeObject<RunJsonPostViewModel>(jsonModel));
          // The execution is bound only when one was resolved; otherwise the result has no retest
          // evidence.
          if (evidence != null)
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestAnalysisService.BindExecution(resultItem, evidence);

          resultItem.Store();
        }

        // attributes
        IAttributeAware attributeAware = resultItem;
        // Only fields promoted by the item's effective attribute style are written from the post.
        var style = attributeAware.EffectiveDefaulAttributeStyleForThisElement;
        var promotedFields = style?.PromotedFields;

        if (promotedFields != null && promotedFields.Count > 0)
        {
          foreach (AttributeStyleField field in promotedFields)
          {
            // Promoted fields absent from AttributeList keep their stored values, and posted keys
            // that match no promoted field are ignored.
            if (model.AttributeList.Any(x => x.Key == field.ID))
            {
              var pair = model.AttributeList.First(x => x.Key == field.ID);
              SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute = attributeAware.GetAttribute(field);
              attribute.Value = pair.Value;
              attribute.Store();
            }
          }
        }

        return Json("OK");
      }
      catch (Exception ex)
      {
        // Every failure, including a missing run or variant, is logged. The message is then sent
        // back as the JSON string in place of "OK".
        LogCentral.Current.Error(ex, "Error during TestRunController.Save.");

        return Json(ex.Message);
      }

    }

    #endregion
}
