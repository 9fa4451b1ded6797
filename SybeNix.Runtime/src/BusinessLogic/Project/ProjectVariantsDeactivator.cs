/*
 * Switches off test variants for a project and strips each test case and planned test case down to
 * its primary variant. NeedDeactivate reports whether the project still has variants switched on
 * while the host does not allow them. DeactivateVariants turns off the project's dependency
 * manager, clears the variant setting and the global default preset, stores the settings and then
 * deletes the non-primary variants. It restores the dependency manager's previous state
 * afterwards, even when a step throws.
 */
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed class ProjectVariantsDeactivator
    {
        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public ProjectVariantsDeactivator(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project)
        {
            _project = project;
        }

        public bool NeedDeactivate
        {
            get
            {
                return _project.Settings.RawUseTestVariants && !Host.AllowVariants;
            }
        }

        public void DeactivateVariants()
        {
            // The prior state is saved rather than assumed to be true, so a manager that was
            // already off stays off afterwards.
            bool old = _project.DependencyManager.IsEnabled;
            _project.DependencyManager.IsEnabled = false;

            try
            {
                doDeactivate();
            }
            finally
            {
                _project.DependencyManager.IsEnabled = old;
            }
        }

        private void doDeactivate()
        {
            doDeactivateSwitch();
            doDeactivateRemoveNonPrimaryVariants();
        }

        /// <summary>
        /// The setting flag and the default preset are changed, and the settings stored, before any
        /// variant is deleted.
        /// </summary>
        private void doDeactivateSwitch()
        {
            _project.Settings.RawUseTestVariants = false;
            _project.TestVariantManager.GlobalDefaultTestVariantPreset = null;
            _project.Settings.Store();
        }

        private void doDeactivateRemoveNonPrimaryVariants()
        {
            foreach (PlannedTestCase item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                doRemoveNonPrimaryVariants(item);
            }

            foreach (TestCase item in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                doRemoveNonPrimaryVariants(item);
            }
        }

        /// <summary>
        /// PrimaryVariant and VariantsExcludingPrimary are both read before any Delete runs. If a
        /// primary variant exists and its IsPrimary flag is false, the flag is set and stored. With
        /// no primary variant, only the deletions happen.
        /// </summary>
        private static void doRemoveNonPrimaryVariants(PlannedTestCase item)
        {
            PlannedTestCaseVariant primaryVariant = item.PrimaryVariant;
            PlannedTestCaseVariantCollection variantsExcludingPrimary = item.VariantsExcludingPrimary;
            foreach (PlannedTestCaseVariant pitem in variantsExcludingPrimary)
            {
                pitem.Delete();
            }

            if (primaryVariant != null)
            {
                if (!primaryVariant.IsPrimary)
                {
                    primaryVariant.IsPrimary = true;
                    primaryVariant.Store();
                }
            }
        }

        /// <summary>
        /// Same steps as the planned overload, applied to test case variants.
        /// </summary>
        private static void doRemoveNonPrimaryVariants(TestCase item)
        {
            TestCaseVariant primaryVariant = item.PrimaryVariant;
            TestCaseVariantCollection variantsExcludingPrimary = item.VariantsExcludingPrimary;
            foreach (TestCaseVariant pitem in variantsExcludingPrimary)
            {
                pitem.Delete();
            }

            if (primaryVariant != null)
            {
                if (!primaryVariant.IsPrimary)
                {
                    primaryVariant.IsPrimary = true;
                    primaryVariant.Store();
                }
            }
        }
    }
}
