/*
 * Holds the form for the login page: the available projects, the chosen project, the credentials
 * and flags for LDAP login and disabled user management. ProjectsDropDownSourceModel describes one
 * project entry in that list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SybeNix.WebMvcApplication.ViewModels.Login
{
    public class LoginModel
    {
        public ProjectsDropDownSourceModel CurrentProject { get; set; }
        public List<ProjectsDropDownSourceModel> Projects { get; set; }

        [Display(Name = "Project", ResourceType = typeof(Resources.AccountRes))]
        public string SelectedProjectBaseFolderPath { get; set; }

        [Display(Name = "UserName", ResourceType = typeof(Resources.AccountRes))]
        public string UserName { get; set; }

        /// <summary>
        /// No property here has [Required], so data-annotation validation will not reject empty
        /// credentials.
        /// </summary>
        [Display(Name = "Password", ResourceType = typeof(Resources.AccountRes))]
        public string Password { get; set; }

        [Display(Name = "LdapAuth", ResourceType = typeof(Resources.AccountRes))]
        public bool LdapAuth { get; set; }

        public bool UserManagementDisabled { get; set; }

        /// <summary>
        /// This property and SelectedProjectBaseFolderPath both use the "Project" label, so a
        /// project can be chosen either by path or by number.
        /// </summary>
        [Display(Name = "Project", ResourceType = typeof(Resources.AccountRes))]
        public int SelectedProjectHash { get; set; }
    }

    /// <summary>
    /// One selectable project, with its folder path, a number, and flags for disabled user
    /// management and whether it needs an upgrade.
    /// </summary>
    public class ProjectsDropDownSourceModel
    {
        public string ProjectName { get; set; }
        public string ProjectBaseFolderPath { get; set; }
        public bool IsUserManagementDisabled { get; set; }
        public int Hash { get; set; }
        public bool NeedUpgrade { get; set; }
    }
}
