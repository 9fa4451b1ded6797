/*
 * Maps a long list of alternative role names onto the few UserRole values that the rest of the
 * code uses. Each name is a static extension property on UserRole, so it reads like an enum member
 * where it is used, but it returns an existing value. Many names share one target: Admin,
 * SuperUser and TechnologyLead all give UserRole.Administrator. The properties hold no state and
 * can be read in any order.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    // Role names other parts of the program use. They are static members, not enum aliases: with
    // more than 16 enum names UserRole.ToString() may return an alias, and the [Role] column holds
    // that text.
    public static class UserRoleNames
    {
        /// <summary>
        /// Members in this block extend the UserRole type itself, not an instance, so they are
        /// written as UserRole.Admin with no receiver value.
        /// </summary>
        extension(UserRole)
        {
            // Every name from here through TechnologyLead resolves to Administrator, so comparing
            // any of them with UserRole.Administrator gives true.
            public static UserRole ADMIN => UserRole.Administrator;
            public static UserRole ProjectAdministrator => UserRole.Administrator;
            public static UserRole Admin => UserRole.Administrator;
            public static UserRole AdministratorRole => UserRole.Administrator;
            public static UserRole ProjectAdmin => UserRole.Administrator;
            public static UserRole SuperAdmin => UserRole.Administrator;
            public static UserRole SuperUser => UserRole.Administrator;
            public static UserRole SystemManager => UserRole.Administrator;
            public static UserRole TechnologyLead => UserRole.Administrator;
            // Viewer, further down, is the only other name that gives ReadOnlyAdministrator.
            public static UserRole ProjectRead => UserRole.ReadOnlyAdministrator;
            // Supervisor and ReleaseManager, further down, also give ProjectManager.
            public static UserRole Manager => UserRole.ProjectManager;
            public static UserRole ProjectMaster => UserRole.ProjectManager;
            public static UserRole ProjectManagerRole => UserRole.ProjectManager;
            public static UserRole Project_Manager => UserRole.ProjectManager;
            public static UserRole ProjectOwner => UserRole.ProjectManager;
            // From here on the list is not grouped by target, so check the right-hand side of each
            // line rather than the position of a name.
            public static UserRole Keyuser => UserRole.TestManager;
            public static UserRole ProjectEditor => UserRole.TestManager;
            public static UserRole Test_Designer => UserRole.TestManager;
            // Both requirement names give the single ReqManager value, so once assigned, a role
            // set through either one cannot be told apart.
            public static UserRole Requirement_Author => UserRole.ReqManager;
            public static UserRole Requirement_Reviewer => UserRole.ReqManager;
            // ApiUser, TestUser, ProjectMember, BugTrackerTester and Executor, further down, also
            // give Tester.
            public static UserRole User => UserRole.Tester;
            public static UserRole ProjectUser => UserRole.Tester;
            public static UserRole Supervisor => UserRole.ProjectManager;
            public static UserRole TesManagementRole => UserRole.TestManager;
            public static UserRole Editor => UserRole.TestManager;
            public static UserRole Planer => UserRole.TestManager;
            public static UserRole ApiUser => UserRole.Tester;
            public static UserRole TestUser => UserRole.Tester;
            public static UserRole ProjectMember => UserRole.Tester;
            public static UserRole BugTrackerTester => UserRole.Tester;
            public static UserRole Viewer => UserRole.ReadOnlyAdministrator;
            public static UserRole OrganizationAdministrator => UserRole.Administrator;
            public static UserRole TestLead => UserRole.TestManager;
            public static UserRole EditorEverything => UserRole.TestManager;
            public static UserRole ReleaseManager => UserRole.ProjectManager;
            public static UserRole Executor => UserRole.Tester;
            public static UserRole TechnicalAdmin => UserRole.Administrator;
            public static UserRole SystemAdministrator => UserRole.Administrator;
            public static UserRole SuperAdministrator => UserRole.Administrator;
            // Both of the last two names give TestManager.
            public static UserRole DeveloperOrLead => UserRole.TestManager;
            public static UserRole InternalUser => UserRole.TestManager;
        }
    }
}
