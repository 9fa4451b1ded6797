/*
 * Switches a project's test-variant feature off and reduces every test case and planned test case
 * to its primary variant. DeactivateVariants turns the dependency manager off for the whole run
 * and afterwards restores its previous state. The settings are stored first, then planned test
 * cases are processed, then test cases. Planned-test-case variants that carry execution data are
 * kept, while non-primary test-case variants are deleted unconditionally.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    ///     Temporarily disables the dependency manager, switches off the variants feature and
    ///     removes all non-primary variants of test cases and planned test cases.
    /// </summary>

    public sealed class ProjectVariantsDeactivator
    {
        private Project _project;

        public ProjectVariantsDeactivator(Project project)
        {
            _project = project;
        }

        /// <summary>
        ///     Deactivates the variants feature, removes all non-primary variants.
        /// </summary>
        public void DeactivateVariants()
        {
            bool isEnabled = _project.DependencyManager.IsEnabled;
            _project.DependencyManager.IsEnabled = false;
            // The finally block restores the saved IsEnabled value even when a deletion throws, so
            // a failure leaves the dependency manager as it was found.
            try
            {
                doDeactivate();
            }
            finally
            {
                _project.DependencyManager.IsEnabled = isEnabled;
            }
        }

        private void doDeactivate()
        {
            doDeactivateSwitch();
            doDeactivateRemoveNonPrimaryVariants();
        }

        private void doDeactivateSwitch()
        {
            _project.Settings.RawUseTestVariants = false;
            _project.TestVariantManager.GlobalDefaultTestVariantPreset = null;
            // Stores the cleared flag and preset before any variant is deleted, so the settings
            // change persists even if a later deletion fails.
            _project.Settings.Store();
        }

        private void doDeactivateRemoveNonPrimaryVariants()
        {
            foreach (var plannedTestCase in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                doRemoveNonPrimaryVariants(plannedTestCase);
            }

            foreach (var testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                doRemoveNonPrimaryVariants(testCase);
            }
        }

        private static void doRemoveNonPrimaryVariants(PlannedTestCase item)
        {
            PlannedTestCaseVariant primaryVariant = item.PrimaryVariant;
            foreach (PlannedTestCaseVariant v in item.VariantsExcludingPrimary)
            {
                // Variants with an execution data row survive, so a planned test case can keep
                // non-primary variants after this runs.
                if (v.HasExecutionDataRow == false)
                {
                    v.Delete();
                }
            }

            // If the variant returned as primary lacks the IsPrimary flag, it gets the flag and is
            // stored, so each item with a primary variant ends with it flagged.
            if (primaryVariant != null && primaryVariant.IsPrimary == false)
            {
                primaryVariant.IsPrimary = true;
                primaryVariant.Store();
            }
        }

        private static void doRemoveNonPrimaryVariants(TestCase item)
        {
            TestCaseVariant primaryVariant = item.PrimaryVariant;
            {
                foreach (TestCaseVariant v in item.VariantsExcludingPrimary)
                {
                    v.Delete();
                }

                if (primaryVariant != null && primaryVariant.IsPrimary == false)
                {
                    primaryVariant.IsPrimary = true;
                    primaryVariant.Store();
                }
            }
        }
    }
}
