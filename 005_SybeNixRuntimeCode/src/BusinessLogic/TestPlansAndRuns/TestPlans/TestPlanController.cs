using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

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
            TestPlanCollection testPlans = this.Project.TestPlanManager.GetTestPlansByIDs(testPlanIDs);
            if (testPlans.Count > 0)
            {
                UserGroup userGroup = this.Project.UserManager.CreateNewUserGroup();
                userGroup.Name = String.Format(Resources.TestContainerController_EnsureTesterUserPermissionsSet_Group_for_user__0____1__, user.NameIntelli, Guid.NewGuid());
                userGroup.Role = UserRole.Tester;
                userGroup.Description = String.Format(Resources.TestContainerController_EnsureTesterUserPermissionsSet_Automatically_generated_at__0_, DateTime.Now);
                userGroup.Store();
                userGroup.AddUser(user);

                foreach (TestPlan testPlan in testPlans)
                {
                    ObjectPermission objectPermission = this.Project.ObjectPermissionManager.CreateNewObjectPermission();
                    objectPermission.UserGroup = userGroup;
                    objectPermission.Object = testPlan;
                    objectPermission.Entail = true;
                    objectPermission.Store();
                }
            }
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
