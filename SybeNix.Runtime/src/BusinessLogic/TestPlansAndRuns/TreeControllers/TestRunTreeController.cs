/*
 * Derives test run visibility from test plan access. A run is visible when the user may start a
 * new run on its plan, or holds full access on the run itself.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers
{
    public sealed class TestRunTreeController : BusinessLogicTreeControllerBase
    {
        public TestRunTreeController(Project project, User user)
            : base(project, user)
        {
        }

        public bool CanViewNewTestRun(TestPlan plan)
        {
            // Unlike plan viewing, the object permission path here demands FullAccess rather than
            // Any.
            return UserManager.UserHasRole(User, UserRole.ProjectManager, UserRole.TestManager)
                || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, plan, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }

        public bool CanViewTestRun(TestRun run)
        {
            // Uses the run's own TestPlan, so no project or ID consistency check is made.
            return CanViewTestRunCore(run, run.TestPlan);
        }

        public bool CanViewTestRun(TestRun run, TestPlan plan)
        {
            // The && order matters: a plan from another project, or with an ID other than
            // run.TestPlanID, yields false before any permission lookup runs.
            return plan.Project == Project && plan.ID == run.TestPlanID && CanViewTestRunCore(run, plan);
        }

        private bool CanViewTestRunCore(TestRun run, TestPlan plan)
        {
            // Full access on the run alone is enough even when the plan check fails.
            return CanViewNewTestRun(plan)
                || Project.ObjectPermissionManager.HasUserPermissionOnObject(User, run, AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow);
        }
    }
}
