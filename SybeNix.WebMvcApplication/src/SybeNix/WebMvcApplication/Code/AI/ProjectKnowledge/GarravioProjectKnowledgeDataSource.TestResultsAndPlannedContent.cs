/*
 * Builds four project knowledge data sets from test execution data: the latest visible test
 * results, planned test units, planned test case variants and test result definitions. Each reader
 * takes a flat list from the project's TestRunManager or TestResultManager and filters it through
 * per-user view checks on tree controllers. It maps each entity with Item to a kind tag, ID,
 * title, link and flat field dictionary, then wraps the list with DataSet under a localized title.
 * The readers share the class's _project, _user, _links and isAdministrator state, and check the
 * cancellation token once per mapped item.
 */
using Microsoft.AspNetCore.Http;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource : RuntimeWebMain.AI.ProjectKnowledge.IProjectKnowledgeDataSource, RuntimeWebMain.AI.ProjectKnowledge.IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Returns one item per test run, planned test case and variant combination, keeping only the
    /// newest result the user may see.
    /// </summary>
    RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeDataSet ReadTestResults(System.Threading.CancellationToken cancellationToken)
    {
        // Both controllers are created once per call and reused by the per-item view checks in the
        // query below.
        var plannedTestCaseController = new PlannedTestCaseTreeController(_project, _user);
        var testRunController = new TestRunTreeController(_project, _user);
        // Results whose planned test case or its test run is null are dropped first, so the later
        // steps never dereference them. The planned test case check applies even to
        // administrators; isAdministrator only skips the test run check. Grouping by run ID,
        // planned test case ID and variant ID, then taking the highest result ID, keeps the latest
        // entry. For example, results 10 and 14 for the same run, case and variant yield only 14.
        // GroupBy reads the whole source before the first cancellation check runs.
        var result_items = _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat()
            .Where( result => result.PlannedTestCase != null && result.PlannedTestCase.TestRun != null )
            .Select( result => new { Result = result, PlannedTestCase = result.PlannedTestCase, TestRun = result.PlannedTestCase.TestRun } )
            .Where( item => plannedTestCaseController.CanViewPlannedTestCase( item.PlannedTestCase ) && ( isAdministrator || testRunController.CanViewTestRun( item.TestRun ) ) )
            .GroupBy( item => new { item.TestRun.ID, item.Result.PlannedTestCaseID, item.Result.PlannedTestCaseVariantID } )
            .Select( group => group.OrderByDescending( item => item.Result.ID ).First() )
            .Select( item => { cancellationToken.ThrowIfCancellationRequested();
            var result = item.Result;
            var plannedTestCase = item.PlannedTestCase;
            var testRun = item.TestRun;
            // TestResult may be null, meaning no outcome definition is attached; the next lines
            // fall back for that case.
            var testResult = result.TestResult;
            // The raw code is the declared enum name, with Unkown used when there is no
            // definition. outcome is that code passed through the localization lookup, and both
            // are emitted.
            var outcomeModeCode = ( testResult?.Mode ?? TestResultMode.Unkown ).DeclaredName();
            var outcome = RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.OutcomeModeValue( outcomeModeCode );
            // A missing or whitespace definition name is replaced by the localized OutcomeNone
            // text, which also becomes the item title.
            var resultDefinitionName = string.IsNullOrWhiteSpace( testResult?.Name ) ? RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.OutcomeNone : testResult.Name;
            // DateFinished is reported only for runs in the Finished state, so unfinished runs
            // give a null testRunCompletedUtc.
            var testRunIsFinished = testRun.State == TestRunState.Finished;
            var guestExecution = result.ActiveGuestExecution;
            // An active guest execution takes precedence over the recorded testing user. Its
            // display name fills both the display and search values, with an empty SAM name and
            // user ID 0.
            var tester = guestExecution != null
                ? new TesterIdentity( guestExecution.DisplayName, string.Empty, 0, guestExecution.DisplayName )
                : ResolveTesterIdentity( result.TestingUser, result.TestingUserSamName );
            // DateTime.MinValue in DateStarted or DateFinished is treated as unset and emitted as
            // null. durationSeconds is always emitted from Duration, even when the start time is
            // missing.
            return Item( "test_result", result.ID, resultDefinitionName, _links.TestRun( testRun.ID ), new Dictionary<string, object?>
            {
                ["id"] = result.ID,
                ["outcome"] = resultDefinitionName,
                ["outcomeMode"] = outcome,
                ["outcomeModeCode"] = outcomeModeCode,
                ["testRunId"] = testRun.ID,
                ["testRunTitle"] = testRun.TitleIntelligent ?? string.Empty,
                ["testRunCompletedUtc"] = testRunIsFinished ? testRun.DateFinished.ToUniversalTime() : null,
                ["testRunIsFinished"] = testRunIsFinished,
                ["testPlanId"] = testRun.TestPlan?.ID ?? 0,
                ["testEnvironmentId"] = testRun.TestEnvironment?.ID ?? 0,
                ["plannedTestCaseId"] = plannedTestCase.ID,
                ["plannedTestCaseVariantId"] = result.PlannedTestCaseVariantID,
                ["testCaseId"] = plannedTestCase.TestCase?.ID ?? 0,
                ["testCaseTitle"] = plannedTestCase.TestCase?.TitleIntelligent ?? plannedTestCase.TitleIntelligent ?? string.Empty,
                ["testCaseVariantId"] = result.PlannedTestCaseVariant?.TestCaseVariantID ?? 0,
                ["testResultDefinitionId"] = result.TestResultID,
                ["tester"] = tester.DisplayName,
                ["testerDisplayName"] = tester.DisplayName,
                ["testerSamName"] = tester.SamName,
                ["testerUserId"] = tester.UserId,
                ["testerIdentity"] = tester.SearchValue,
                ["startedUtc"] = result.DateStarted == DateTime.MinValue ? null : result.DateStarted.ToUniversalTime(),
                ["completedUtc"] = result.DateFinished == DateTime.MinValue ? null : result.DateFinished.ToUniversalTime(),
                ["durationSeconds"] = result.Duration.TotalSeconds,
                ["resultNotes"] = result.ResultNotesDescription ?? string.Empty,
                ["resultsObtained"] = result.ResultsObtainedDescription ?? string.Empty
            } ); } ).ToList();
        // Results are linked to their test run, while the data set as a whole links to the test
        // plans and runs overview.
        return DataSet( "test_result", RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.VisibleTestResults, result_items, _links.TestPlansAndRuns(), null );
    }

    /// <summary>
    /// Lists planned test units the user may view, with their place in the plan or run hierarchy.
    /// </summary>
    RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeDataSet ReadPlannedTestUnits(System.Threading.CancellationToken cancellationToken)
    {
        var controller = new PlannedTestUnitTreeController( _project, _user );
        // Administrators bypass CanViewPlannedTestUnit entirely; for other users each unit is
        // checked on its own.
        var unit_items = _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat().Where( unit => isAdministrator || controller.CanViewPlannedTestUnit( unit ) ).Select( unit => { cancellationToken.ThrowIfCancellationRequested();
            var testRun = unit.TestRun;
            var testPlan = unit.TestPlan;
            // A unit attached to a test run links to that run; otherwise it links to its test
            // plan, using ID 0 when the plan is also null. A missing parent, run or plan is
            // emitted as ID 0.
            return Item( "planned_test_unit", unit.ID, unit.TitleIntelligent ?? string.Empty, testRun == null ? _links.TestPlan( testPlan?.ID ?? 0 ) : _links.TestRun( testRun.ID ), new Dictionary<string, object?>
            {
                ["id"] = unit.ID,
                ["title"] = unit.TitleIntelligent ?? string.Empty,
                ["visualPath"] = unit.VisualPath ?? string.Empty,
                ["description"] = unit.DescriptionRaw ?? string.Empty,
                ["parentPlannedTestUnitId"] = unit.Parent?.ID ?? 0,
                ["testRunId"] = testRun?.ID ?? 0,
                ["testPlanId"] = testPlan?.ID ?? 0,
                ["testUnitId"] = unit.TestUnitID
            } ); } ).ToList();
        // The data set is labelled with the localized PlannedTestUnit title.
        return DataSet( "planned_test_unit", RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.PlannedTestUnit, unit_items, _links.TestPlansAndRuns(), null );
    }

    /// <summary>
    /// Lists planned test case variants with their effective description, prerequisites, steps and
    /// expected results.
    /// </summary>
    RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeDataSet ReadPlannedTestCaseVariants(System.Threading.CancellationToken cancellationToken)
    {
        var controller = new PlannedTestCaseTreeController( _project, _user );
        // Variants without a planned test case are dropped even for administrators, because the
        // projection below dereferences it. Only non-administrators get the view check.
        var variant_items = _project.TestRunManager.GetAllPlannedTestCaseVariants().Where( variant => variant.PlannedTestCase != null && ( isAdministrator || controller.CanViewPlannedTestCase( variant.PlannedTestCase ) ) ).Select( variant => { cancellationToken.ThrowIfCancellationRequested();
            var testCase = variant.PlannedTestCase;
            var testRun = testCase.TestRun;
            // Variants whose planned test case is not in a run link to the general overview rather
            // than to a run page.
            return Item( "planned_test_case_variant", variant.ID, variant.TitleIntelligent ?? string.Empty, testRun == null ? _links.TestPlansAndRuns() : _links.TestRun( testRun.ID ), new Dictionary<string, object?>
            {
                ["id"] = variant.ID,
                ["title"] = variant.TitleIntelligent ?? string.Empty,
                ["plannedTestCaseId"] = testCase.ID,
                ["testRunId"] = testRun?.ID ?? 0,
                ["testCaseId"] = testCase.TestCase?.ID ?? 0,
                ["testCaseVariantId"] = variant.TestCaseVariantID,
                ["visualPath"] = variant.FullVisualPath ?? string.Empty,
                ["isPrimary"] = variant.IsPrimary,
                ["description"] = variant.EffectiveTestCaseDescriptionRaw ?? string.Empty,
                ["prerequisites"] = variant.EffectiveTestCasePrerequisitesDescriptionRaw ?? string.Empty,
                ["testSteps"] = variant.EffectiveTestCaseTestStepsDescriptionRaw ?? string.Empty,
                ["expectedResults"] = variant.EffectiveTestCaseExpectedResultsDescriptionRaw ?? string.Empty
            } ); } ).ToList();
        // The data set uses the localized PlannedTestCaseVariant title and the overview link.
        return DataSet( "planned_test_case_variant", RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.PlannedTestCaseVariant, variant_items, _links.TestPlansAndRuns(), null );
    }

    /// <summary>
    /// Lists the project's configured outcome definitions that test results refer to through
    /// testResultDefinitionId.
    /// </summary>
    RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeDataSet ReadTestResultDefinitions(System.Threading.CancellationToken cancellationToken)
    {
        // No view check is applied here, so every definition returned by GetAllTestResults becomes
        // an item.
        var definition_items = _project.TestResultManager.GetAllTestResults().Select( result => { cancellationToken.ThrowIfCancellationRequested();
            // mode is localized in the same way as outcomeMode in ReadTestResults, so the two data
            // sets can be matched on it.
            return Item( "test_result_definition", result.ID, result.Name ?? string.Empty, _links.TestPlansAndRuns(), new Dictionary<string, object?>
            {
                ["id"] = result.ID,
                ["name"] = result.Name ?? string.Empty,
                ["shortName"] = result.ShortName ?? string.Empty,
                ["mode"] = RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.OutcomeModeValue( result.Mode.DeclaredName() ),
                ["numericValue"] = result.NumericValue,
                ["cumulationMinValue"] = result.CumulationMinValue,
                ["cumulationMaxValue"] = result.CumulationMaxValue,
                ["isSelectable"] = result.IsSelectableByEndUser
            } ); } ).ToList();
        // Wraps the definitions under the localized TestResultDefinition title.
        return DataSet( "test_result_definition", RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.TestResultDefinition, definition_items, _links.TestPlansAndRuns(), null );
    }
}
