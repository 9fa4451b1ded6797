using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    public class TestPlanController : BusinessLogicControllerBase
    {
        public TestPlanController(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// A project manager sees every test plan; anyone else a plan on which, or below which, they hold a permission.
        /// </summary>
        public bool CanUserSeeTestPlan(User user, TestPlan testPlan)
        {
            return UserManager.UserHasRole(user, UserRole.ProjectManager)
                || this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testPlan, AllowedObjectPermissions.Any, ChildCheckMode.Deep);
        }

        public TestPlanCollection GetAllTestPlansForUser(User user)
        {
            var result = new TestPlanCollection();
            result.AddRange(this.Project.TestPlanManager.GetAllTestPlansDeepFlat().Where(testPlan => CanUserSeeTestPlan(user, testPlan)));
            return result;
        }

        /// <summary>
        /// Gives the user, through a group of their own with the tester role, access to the given test plans.
        /// </summary>
        public void EnsureTesterUserPermissionsSet(User user, int[] testPlanIDs)
        {
            new TestContainers.TestContainerController(this.Project).EnsureTesterUserPermissionsSet(user,
                this.Project.TestPlanManager.GetTestPlansByIDs(testPlanIDs).Cast<IPermittableObject>().ToList());
        }

        /// <summary>
        /// Moves a plan into an archive folder; like an archived folder, it loses its permissions.
        /// </summary>
        public void Archive(TestPlan testPlan, TestContainers.TestContainer archive)
        {
            new PermittableObjectController(this.Project).DeleteAllPermissionsRecursive(testPlan, false);
            testPlan.TestContainer = archive;
            testPlan.Store();
        }

        /// <summary>
        /// A plan is archived when its folder is in an archive.
        /// </summary>
        public bool IsInArchive(TestPlan testPlan)
        {
            return !DBObjectBase.IsNullOrEmpty(testPlan.TestContainer)
                && new TestContainers.TestContainerController(this.Project).IsInArchive(testPlan.TestContainer);
        }

        public static bool HasAnyTemplateRunnableTestCases(TestPlan testPlan)
        {
            return testPlan.TemplateAllPlannedTestCasesDeepFlat.Count > 0;
        }
    }
}
