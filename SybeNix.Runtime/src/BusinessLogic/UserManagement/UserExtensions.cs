namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    // For resolution of non-concrete types with static types.
    public static class UserExtensions
    {
        public static bool CanChangePassword(this User user)
        {
            return user != null && !user.IsLdapUser;
        }

        public static bool HasRoleOrGreater(this User user, UserRole userRole)
        {
            return UserManager.UserHasRoleOrGreater(user, userRole);
        }

        public static bool HasRoleGreaterThan(this User user, UserRole userRole)
        {
            return UserManager.UserHasRole(user, UserManager.GetGreaterRoles(userRole));
        }

        public static bool HasRole(this User user, UserRole userRole, params UserRole[] additionalRoles)
        {
            return UserManager.UserHasRole(user, userRole, additionalRoles);
        }

        /// <summary>
        /// The user's own configuration in the project: their dynamic settings, read from and written to the
        /// database directly.
        /// </summary>
        public static Projects.Settings.PersistentDynamicSettings GetUserConfiguration(Projects.Project project, User user)
        {
            return new Projects.Settings.PersistentDynamicSettings(project, user);
        }
    }
}
