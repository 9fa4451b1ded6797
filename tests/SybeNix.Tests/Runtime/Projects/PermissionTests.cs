/*
 * Builds a test plan, a user in a Tester group and an object permission that grants that group
 * only Read on the plan, then queries the permission manager for both Read and FullAccess. Read
 * must be granted and FullAccess refused, so a partial grant on an object does not count as full
 * access.
 */
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class PermissionTests
{
    [Fact]
    public void A_user_whose_group_may_only_read_a_test_plan_is_refused_full_access()
    {
        using var p = new TemporaryProject();
        var container = p.Project.TestContainerManager.CreateNewTestContainer();
        container.Name = "Release 1";
        container.Store();
        var plan = p.Project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Regression";
        plan.TestContainer = container;
        plan.Store();
        var user = p.Project.UserManager.CreateNewUser();
        user.SamName = "tina";
        user.Store();
        var group = p.Project.UserManager.CreateNewUserGroup();
        group.Name = "Testers";
        group.Role = UserRole.Tester;
        group.Store();
        group.AddUser(user);
        var permission = p.Project.ObjectPermissionManager.CreateNewObjectPermission();
        permission.UserGroup = group;
        permission.Object = plan;
        permission.AllowedPermissions = AllowedObjectPermissions.Read;
        permission.Store();

        var permissions = p.Project.ObjectPermissionManager;
        // The user holds no permission of its own, so both answers come through the group
        // membership added above.
        Assert.True(permissions.HasUserPermissionOnObject(user, plan, AllowedObjectPermissions.Read));
        Assert.False(permissions.HasUserPermissionOnObject(user, plan, AllowedObjectPermissions.FullAccess));
    }
}
