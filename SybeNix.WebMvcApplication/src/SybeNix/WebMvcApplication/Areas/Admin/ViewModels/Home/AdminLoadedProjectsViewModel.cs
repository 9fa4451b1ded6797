/*
 * Defines the admin loaded-projects page model and the requests it posts: a list of loaded
 * projects, an error text, and nested create and open-existing forms that start as new instances
 * so form helpers can bind to them.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    /// <summary>
    /// Rendering contract for the Admin subpage that lists loaded projects and exposes
    /// project creation/open-existing actions.
    /// </summary>
    public sealed class AdminLoadedProjectsViewModel
    {
        public IReadOnlyList<AdminLoadedProjectInListViewModel> Projects { get; set; } = Array.Empty<AdminLoadedProjectInListViewModel>();
        public string CreateProjectError { get; set; }
        public AdminCreateProjectRequest CreateProject { get; set; } = new AdminCreateProjectRequest();
        public AdminOpenExistingProjectRequest OpenExistingProject { get; set; } = new AdminOpenExistingProjectRequest();
        public string ProjectsFolderPath { get; set; }
        public AdminProjectCreationDefaultsModel ProjectCreationDefaults { get; set; } = new AdminProjectCreationDefaultsModel();
    }

    public sealed class AdminLoadedProjectInListViewModel
    {
        public string ProjectName { get; set; }
        /// <summary>
        /// ProjectUnique defaults to empty while the other strings here default to null.
        /// </summary>
        public string ProjectUnique { get; set; } = string.Empty;
        public string FolderPath { get; set; }
        public DateTime? TimeStamp { get; set; }
        public string ClientMachineUnique { get; set; }
        public string UserUnique { get; set; }
        public bool IsKnownOnServer { get; set; }
    }

    public sealed class AdminCreateProjectRequest
    {
        public string ProjectName { get; set; }
        public bool FillWithExampleValues { get; set; }
        /// <summary>
        /// UseOverrides is a plain flag; nothing here ties the database and folder fields that
        /// follow to it.
        /// </summary>
        public bool UseOverrides { get; set; }
        public string DatabaseKind { get; set; }
        public string FolderPath { get; set; }
        public string SqlServer { get; set; }
        public string SqlDatabase { get; set; }
        /// <summary>
        /// UseIntegratedSecurity and CreateDatabaseIfMissing are nullable, so an unset choice stays
        /// distinct from false.
        /// </summary>
        public bool? UseIntegratedSecurity { get; set; }
        public string SqlUserName { get; set; }
        public string SqlPassword { get; set; }
        public bool? CreateDatabaseIfMissing { get; set; }
        /// <summary>
        /// A flag separate from SqlPassword; nothing in this class decides which of the two is
        /// used.
        /// </summary>
        public bool UseStoredSqlPassword { get; set; }
    }

    public sealed class AdminOpenExistingProjectRequest
    {
        public string ProjectFolderPath { get; set; }
    }
}
