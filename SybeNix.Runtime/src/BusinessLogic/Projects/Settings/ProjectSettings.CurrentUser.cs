using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    /// <summary>
    /// The user working with the project.
    /// </summary>
    public partial class ProjectSettings
    {
        /// <summary>
        /// The name of the user who signed in to this project; hosts whose user comes with each request leave it
        /// unset.
        /// </summary>
        public string CurrentUserSamName { get; set; }

        /// <summary>
        /// The host's current user.
        /// </summary>
        public User CurrentUser => Project.Context.Host.CurrentUser;
    }
}
