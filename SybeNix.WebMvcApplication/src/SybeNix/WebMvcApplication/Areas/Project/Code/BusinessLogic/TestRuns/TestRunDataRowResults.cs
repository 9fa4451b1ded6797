/*
 * Answers paged queries over a test run's data-driven variants: Read validates the parameter
 * filter and paging arguments, checks that the user may view both the run and its plan, and then
 * filters the variants returned by VisibleVariants. It keeps variants that have an execution data
 * row and match the name/value filter and the result filter. IsValid and Matches treat an empty
 * name as "no parameter filter". DataParameterNames and ReadValues read the data-row values of the
 * same variants, for listing parameter names and row contents.
 */
#nullable enable

using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns
{
    /// <summary>
    /// Reads data-row results from visible, materialized repeat variants.
    /// </summary>
    internal static class TestRunDataRowResults
    {
        /// <summary>
        /// Limits checked by IsValid and by the paging checks in Read.
        /// </summary>
        public const int MaximumParameterNameLength = 64;
        public const int MaximumParameterValueLength = 1000;
        public const int MaximumPageSize = 100;

        /// <summary>
        /// Validates the optional data parameter filter.
        /// </summary>
        internal static bool IsValid(string name, string? value)
        {
            // An empty name means no filter, so a value without a name is rejected.
            if (string.IsNullOrEmpty(name))
            {
                return string.IsNullOrEmpty(value);
            }

            // Null values count as length 0; "row_1" passes the pattern, while "1row" and "row-1"
            // fail.
            return name.Length <= MaximumParameterNameLength &&
                (value?.Length ?? 0) <= MaximumParameterValueLength &&
                Regex.IsMatch(name, @"\A[A-Za-z][A-Za-z0-9_]*\z");
        }

        /// <summary>
        /// The result is deferred, so the visibility check runs on each enumeration. Variants
        /// without an execution data row always pass; the others need a planned test case the user
        /// can view.
        /// </summary>
        internal static IEnumerable<PlannedTestCaseVariant> VisibleVariants(
            Runtime.Code.BusinessLogic.Projects.Project project,
            TestRun run,
            User user)
        {
            PlannedTestCaseTreeController cases = new(project, user);
            return run
                .GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { ItemGetMethod = ItemGetMethod.Normal })
                .Where(variant => !variant.HasExecutionDataRow ||
                    (variant.PlannedTestCase is { } variantCase && cases.CanViewPlannedTestCase(variantCase)));
        }

        /// <summary>
        /// Returns all data-row parameter names visible through materialized variants.
        /// </summary>
        internal static string[] DataParameterNames(IEnumerable<PlannedTestCaseVariant> visibleVariants)
        {
            // The Length check is needed because IsValid accepts an empty name with a null value.
            // Names differing only in case collapse to the first one seen.
            return visibleVariants
                .SelectMany(variant => variant.ReadExecutionDataValues().Select(value => value.Name))
                .Where(name => IsValid(name, null) && name.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Pairs are copied in the order ReadExecutionDataValues returns them, and no name
        /// validation is applied.
        /// </summary>
        internal static TestRunDataRowValue[] ReadValues(PlannedTestCaseVariant variant)
        {
            return variant.ReadExecutionDataValues()
                .Select(value => new TestRunDataRowValue(value.Name, value.Value))
                .ToArray();
        }

        internal static bool Matches(
            PlannedTestCaseVariant variant,
            string name,
            string? value)
        {
            // An empty name is no filter, and a null value is compared as an empty string.
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            return variant.MatchesExecutionDataParameter(name, value ?? string.Empty);
        }

        internal static TestRunDataRowResultsPage Read(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            int runId,
            string name,
            string? value,
            string? resultFilter,
            int offset,
            int limit)
        {
            // Bad input raises ArgumentException, so callers can tell it apart from the
            // UnauthorizedAccessException thrown below.
            if (!IsValid(name, value) || runId <= 0 || offset < 0 || limit is < 1 or > MaximumPageSize)
            {
                throw new ArgumentException("Invalid run data row filter.");
            }

            TestRun? run = project.TestRunManager.GetTestRunByID(runId);
            TestPlan? plan = run?.TestPlan;
            // Both the run-level and the plan-level view checks must pass. A missing run or plan
            // is reported the same way as a refused view.
            if (run is null ||
                plan is null ||
                !new TestRunTreeController(project, user).CanViewTestRun(run, plan) ||
                !new TestPlanTreeController(project, user).CanViewTestPlan(plan))
            {
                throw new UnauthorizedAccessException();
            }

            // A result id of zero or below is stored as null, which gives a null mode for the
            // result filter.
            TestRunDataRowResult[] matches = VisibleVariants(project, run, user)
                .Where(variant => variant.HasExecutionDataRow && Matches(variant, name, value))
                .Select(variant => new TestRunDataRowResult(
                    variant.ID,
                    variant.TitleIntelligent,
                    variant.ResultItem?.TestResultID is > 0 and var resultId ? resultId : null))
                .Where(row =>
                {
                    // Each surviving row costs one result lookup, and the lookup happens before
                    // Skip, so skipped rows are looked up too.
                    TestResultMode? mode = row.ResultDefinitionId is > 0 and var resultDefinitionId
                        ? project.TestRunManager.GetTestResultByID(resultDefinitionId)?.Mode
                        : null;
                    return TestCaseListResultFilterHelper.Matches(resultFilter, mode);
                })
                .Skip(offset)
                .Take(limit + 1)
                .ToArray();

            // One extra row is fetched to detect more pages; with limit 20, 21 matches return 20
            // rows and a true flag.
            return new TestRunDataRowResultsPage(matches.Take(limit).ToArray(), matches.Length > limit);
        }
    }
}
