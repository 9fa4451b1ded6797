/*
 * Deep-copies a test environment into a destination project under a new parent plan. A fresh
 * environment is created through the destination's manager, filled from the source, attached to
 * the new plan and stored, and then each source run is cloned beneath it.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    public static class TestEnvironmentCloneController
    {
        public static TestEnvironment DeepClone(TestEnvironment testEnvironment, Project destinationProject, TestPlan newParentTestPlan, TestEnvironmentCopyOptions copyOptions, User user)
        {
            var newEnv = destinationProject.TestEnvironmentManager.CreateNewTestEnvironment();
            newEnv.CopyFrom(testEnvironment, AttributeMaterialization.Leave);
            // ResetID follows CopyFrom, so any ID taken over from the source is cleared before
            // Store.
            newEnv.ResetID();
            newEnv.TestPlan = newParentTestPlan;
            newEnv.Store();

            // The environment is already stored when this loop runs, and each run receives its own
            // TestRunCopyOptions built from copyOptions.
            foreach (var tr in testEnvironment.TestRuns)
            {
                TestRunCloneController.DeepClone(tr, destinationProject, newParentTestPlan, newEnv, new TestRunCopyOptions(copyOptions), user);
            }

            return newEnv;
        }
    }
}
