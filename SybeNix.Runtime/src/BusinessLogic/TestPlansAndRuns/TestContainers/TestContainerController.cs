/*
 * Operations on test containers within one project: moving a container into an archive, checking
 * whether it sits inside one, granting a user tester access, checking for visible children and
 * pushing the package flag down the tree. Archive and the permission methods store their changes
 * immediately. The static helpers work on one container and its descendants through
 * ChildTestContainers and Parent.
 */
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    public class TestContainerController : BusinessLogicControllerBase
    {
        public TestContainerController(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// If the target is not flagged as an archive, it is only set active and stored; its
        /// IsArchive flag is left unchanged.
        /// </summary>
        public void Archive(TestContainer testContainer, TestContainer archive)
        {
            if (!archive.IsArchive)
            {
                archive.IsActive = true;
                archive.Store();
            }

            PermittableObjectController poController = new PermittableObjectController(this.Project);
            // Permissions across the container's subtree are removed before the container is moved
            // under the archive and stored.
            poController.DeleteAllPermissionsRecursive(testContainer, false);

            testContainer.Parent = archive;
            testContainer.Store();
        }

        /// <summary>
        /// Walks up through Parent until it finds a container flagged as an archive or passes the
        /// root. For A under archive B, it checks A, then B, and returns true.
        /// </summary>
        public bool IsInArchive(TestContainer testContainer)
        {
            if (testContainer.IsArchive)
            {
                return true;
            }

            testContainer = testContainer.Parent;

            while (testContainer != null)
            {
                if (testContainer.IsArchive)
                {
                    return true;
                }

                testContainer = testContainer.Parent;
            }
            return false;
        }

        /// <summary>
        /// Gives the user tester access by creating a new group for that user and adding an
        /// entailing full-access permission on each container found. When no IDs match, nothing is created.
        /// </summary>
        public void EnsureTesterUserPermissionsSet(User user, int[] testContainerIDs)
        {
            // Containers are looked up by ID in this project and passed on as a list of
            // permittable objects.
            EnsureTesterUserPermissionsSet(user, this.Project.TestContainerManager.GetTestContainersByIDs(testContainerIDs).Cast<IPermittableObject>().ToList());
        }

        /// <summary>
        /// The same for any permittable objects (test containers, test plans).
        /// </summary>
        internal void EnsureTesterUserPermissionsSet(User user, System.Collections.Generic.IList<IPermittableObject> testContainers)
        {
            if (testContainers.Count > 0)
            {
                UserGroup userGroup = this.Project.UserManager.CreateNewUserGroup();
                // The name combines the user's display name with a new GUID, so each call with
                // objects creates its own group instead of reusing one.
                userGroup.Name = String.Format(Resources.TestContainerController_EnsureTesterUserPermissionsSet_Group_for_user__0____1__, user.NameIntelli, Guid.NewGuid());
                userGroup.Role = UserRole.Tester;
                userGroup.Description = String.Format(Resources.TestContainerController_EnsureTesterUserPermissionsSet_Automatically_generated_at__0_, DateTime.Now);
                userGroup.Store();
                // The group is stored before the user is added and before any permission refers to
                // it.
                userGroup.AddUser(user);

                foreach (IPermittableObject testContainer in testContainers)
                {
                    ObjectPermission objectPermission = this.Project.ObjectPermissionManager.CreateNewObjectPermission();
                    objectPermission.UserGroup = userGroup;
                    objectPermission.Object = testContainer;
                    objectPermission.AllowedPermissions = AllowedObjectPermissions.FullAccess;
                    objectPermission.Entail = true;
                    objectPermission.Store();
                }
            }
        }

        /// <summary>
        /// With showInactiveItems, any child counts. Otherwise a child counts only if it is active
        /// and either not an archive or the host's current user is an administrator. For example, a
        /// single active archive child gives true for an administrator and false for a tester.
        /// </summary>
        public static bool CheckHasChildTestContainers(TestContainer testContainer, bool showInactiveItems)
        {
            TestContainerCollection collection = testContainer.ChildTestContainers;
            if (collection.Count > 0)
            {
                if (showInactiveItems)
                {
                    return true;
                }

                User user = testContainer.Project.Context.Host.CurrentUser;

                return collection.Any(ctc => ctc.IsActive == true
                                             && (ctc.IsArchive == false || UserManager.UserHasRole(user, UserRole.Administrator)));
            }

            return false;
        }

        /// <summary>
        /// Copies this container's IsPackage value to every descendant, storing only those whose
        /// flag differs.
        /// </summary>
        public static void PropagateTestPackageFlagToChildTestContainers(TestContainer testContainer)
        {
            foreach (TestContainer childTestContainer in testContainer.ChildTestContainers)
            {
                doPropagateTestPackageFlagToChildTestContainers(testContainer.IsPackage, childTestContainer);
            }
        }

        private static void doPropagateTestPackageFlagToChildTestContainers(bool isPackage, TestContainer testContainer)
        {
            if (testContainer.IsPackage != isPackage)
            {
                testContainer.IsPackage = isPackage;
                testContainer.Store();
            }

            foreach (TestContainer childTestContainer in testContainer.ChildTestContainers)
            {
                // The child's own flag now equals isPackage, so the same value is carried down
                // each level.
                doPropagateTestPackageFlagToChildTestContainers(testContainer.IsPackage, childTestContainer);
            }
        }
    }
}
