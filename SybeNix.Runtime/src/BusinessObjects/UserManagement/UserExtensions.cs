namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
    /// <summary>
    /// Thin extension wrappers so role checks read as calls on the user; every decision is
    /// delegated to UserManager.
    /// </summary>
    public static class UserExtensions
    {
        /// <summary>
        /// Prüft, ob der angegebene User (das Objekt, für das diese Extension-Method
        /// aufgerufen wurde) eine bestimmte Rolle oder eine höherwertigere Rolle hat.
        /// </summary>
        /// <param name="user">Der User, für den geprüft werden soll.</param>
        /// <param name="userRole">Die benötigte Rolle.</param>
        /// <returns>true, wenn der User die Rolle oder eine höherwertigere Rolle hat.</returns>
        public static bool HasRoleOrGreater(this User user, UserRole userRole)
        {
            // Passes the role through unchanged, so the rule for what counts as greater lives in
            // UserManager, not here.
            return UserManager.UserHasRoleOrGreater(user, userRole);
        }

        /// <summary>
        /// Prüft, ob der User eine Rolle hat, die höherwertiger als die angegebene Rolle ist.
        /// </summary>
        /// <param name="user">Der User, für den geprüft werden soll.</param>
        /// <param name="userRole">Die Rolle, über der die Rolle des Users liegen muss.</param>
        /// <returns>true, wenn der User eine höherwertigere Rolle als die angegebene hat.</returns>
        public static bool HasRoleGreaterThan(this User user, UserRole userRole)
        {
            // Unlike HasRoleOrGreater, the given role itself does not satisfy this check; only
            // roles returned by GetGreaterRoles do.
            return UserManager.UserHasRole(user, UserManager.GetGreaterRoles(userRole));
        }

        /// <summary>
        /// Prüft, ob der angegebene User (das Objekt, für das diese Extension-Method
        /// aufgerufen wurde) eine bestimmte Rolle (oder alternativ
        /// eine der optional angegebenen zusätzlichen Rollen) hat.
        /// </summary>
        /// <param name="user">Der User, für den geprüft werden soll.</param>
        /// <param name="userRole">Die benötigte Rolle.</param>
        /// <param name="additionalRoles">(optional) Zusätzliche Rollen, von denen der User
        /// eine haben muss.</param>
        /// <returns>true, wenn der User eine der Rollen hat.</returns>
        public static bool HasRole(this User user, UserRole userRole, params UserRole[] additionalRoles)
        {
            // The check passes when the user holds userRole or any one of additionalRoles; with no
            // extra roles given, only userRole is tested.
            return UserManager.UserHasRole(user, userRole, additionalRoles);
        }
    }
}
