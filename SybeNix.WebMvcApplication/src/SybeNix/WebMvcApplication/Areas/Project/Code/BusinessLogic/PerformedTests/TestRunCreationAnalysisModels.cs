using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    /// <summary>
    /// Liefert die Anzahl der Testeinheiten, Testfälle und Varianten, die eine
    /// Testlauf-Erstellung betrifft.
    /// </summary>
    public sealed record TestRunCreationImpact(
        int UnitCount,
        int SelectedCaseCount,
        int EffectiveCaseCount,
        int SelectedVariantCombinationCount,
        int EffectiveVariantCount)
    {
        /// <summary>
        /// Liefert die Anzahl der ausgewählten Testfälle, die nicht wirksam werden.
        /// </summary>
        public int FilteredOutCaseCount => SelectedCaseCount - EffectiveCaseCount;
    }

    /// <summary>
    /// Holds the selected test cases, units and variant combinations of a test plan
    /// that are prepared for creating a test run.
    /// </summary>
    public sealed record TestRunCreationPreparation(
        TestRunCreationCode Code,
        TestPlan TestPlan,
        TestRunCreationRequest Request,
        IReadOnlyList<PlannedTestCase> SelectedCases,
        IReadOnlyList<PlannedTestUnit> SelectedUnits,
        IReadOnlyList<PlannedTestCaseVariant> SelectedVariantCombinations,
        PlannedTestCaseVariantValueCollectionCollection SelectedVariantValues,
        IReadOnlyList<DBObjectBase> FingerprintObjects,
        TestRunCreationImpact Impact,
        IReadOnlyList<TestDataBindingSnapshot>? DataRows = null);
}
