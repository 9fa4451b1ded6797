/*
 * Runs the login page: on a first request it tries three automatic logins in order (switch to
 * another project as the user already logged in, a configured auto-login, then a user named by
 * GUIDs in the URL), and only if all fail does it prepare the form for manual entry. Every
 * successful path, including the button handler, does the same steps: recreate the host's current
 * project, load it from the chosen project's folder, set the current user's SamName, then call
 * continueOnSuccess. That method checks the project version and features before redirecting.
 * Candidate projects come either from the host's available-project list or from a throwaway
 * Project loaded from a folder path.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.Entrance;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMain.UI.Entrance
{
  /// <summary>
  /// Provides a page for the login.
  /// </summary>
  public partial class LogIn : AnonymousPageBase
  {
    /// <summary>
    /// Handles the load event of the page.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void Page_Load(object sender, EventArgs e)
    {
      // The logoff flag goes through ConvertHelper.ToBoolean. The host's current project is closed
      // first, then the browser is sent to the bare login URL, which no longer carries the flag.
      if (ConvertHelper.ToBoolean(Request["logoff"]))
      {
        WebFormsHost.Current.CloseCurrentProject();
        new QueryString("~/login").RedirectIntelligent();
      }
      else if (!IsPostBack
      &&
      !checkChangeProjectLogin() &&
      !checkAutoLogIn() &&
      !checkProjectUserLogIn())
      {
        // Reached only on a non-postback request where none of the three login checks succeeded.
        // The && chain stops at the first check that returns true, and each successful check has
        // already redirected.
        var autoLogInProjectFolderPath = WebFormsHost.Current.ExpandPlaceHolders(FlexibleConfigurationManager.AppSettings["autoLogInProjectFolderPath"]);

        Project currentControlProject;
        // A configured auto-login folder pins the project: the combo is hidden and the label shows
        // its name. logInButton_Click reads the same setting again, so the hidden combo's value is
        // not used.
        if (!string.IsNullOrEmpty(autoLogInProjectFolderPath) && new ProjectHelper().IsValidFileOrFolderPath(autoLogInProjectFolderPath))
        {
          projectComboBox.Visible = false;

          currentControlProject = getProjectByBaseFolderPath(autoLogInProjectFolderPath);

          // The null-conditional is needed because getProjectByBaseFolderPath returns null when
          // the folder is missing or is not a valid project folder.
          projectLabel.Text = currentControlProject?.Name;

          userNameTextBox.Focus();
        }
        else
        {
          projectLabel.Visible = false;

          var possibleProjects = WebFormsHost.Current.AllAvailableProjects;

          projectComboBox.DataSource = possibleProjects;
          projectComboBox.DataBind();

          // With exactly one project, index 0 is selected and the combo is hidden. The selection
          // is not lost: logInButton_Click skips its "select a project" check for a hidden combo
          // and still reads the combo's Value as the folder path.
          if (possibleProjects.Length == 1)
          {
            projectComboBox.SelectedIndex = 0;
            projectComboBox.Visible = false;

            projectLabel.Text = possibleProjects[0].Name;

            userNameTextBox.Focus();
          }
          else
          {
            projectComboBox.Focus();

            // Only a positive ProjectHash preselects a combo entry. For example, ProjectHash=0 or
            // a missing value leaves the selection unchanged.
            var searchedProjectHash = ConvertHelper.ToInt32(Request["ProjectHash"]);

            if (searchedProjectHash > 0)
            {
              projectComboBox.Value = searchedProjectHash;
            }

            // Focus moves to the user name only when the selection lies past the first item.
            if (projectComboBox.SelectedIndex > 0)
            {
              userNameTextBox.Focus();
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns false unless a project is already open and the "p" parameter parses as the GUID of
    /// an available project. On a false return, Page_Load goes on to the other checks and its form
    /// setup.
    /// </summary>
    private bool checkChangeProjectLogin()
    {
      if (WebFormsHost.Current.CurrentProject == null)
      {
        return false;
      }

      var urlProjectUniqueID = HttpUtility.UrlDecode(Request["p"]);
      var currentUser = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;

      if (string.IsNullOrWhiteSpace(urlProjectUniqueID))
      {
        return false;
      }

      System.Guid currentProjectID;
      if (!System.Guid.TryParse(urlProjectUniqueID, out currentProjectID))
      {
        return false;
      }

      var project = getProjectByUniqueID(currentProjectID);

      if (project == null)
      {
        return false;
      }

      // The match is by the current user's SamName first, then by email, so the same person can
      // switch even when the SamName differs between projects.
      var wantedUser = project.UserManager.GetUserBySamName(currentUser.SamName) ?? project.UserManager.GetUserByEMail(currentUser.EMail);
      string errorText;

      // The current user's stored password is checked against the target user. CanUserLogin fills
      // errorText, but that text is not shown on this path.
      if (wantedUser != null && !DBObjectBase.IsNullOrEmpty(wantedUser) && wantedUser.IsActive
        && 
        UserController.CanUserLogin(wantedUser, currentUser.Password, out errorText))
      {
        // RecreateProject runs before Load, and the user name is set only after Load, matching the
        // order used by every other login path here.
        WebFormsHost.Current.RecreateProject();

        WebFormsHost.Current.CurrentProject.Load(project.BaseFolderPath);
        WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = wantedUser.SamName;

        continueOnSuccess();

        return true;
      }
      else
      {
        // On failure the form is prefilled for the target project. The "sp" flag decides whether
        // the combo stays visible, and the combo value is the project's flat folder path.
        projectComboBox.Visible = ConvertHelper.ToBoolean(Request["sp"]);
        projectComboBox.Value = project.BaseFolderPathFlat;

        projectLabel.Text = project.Name;

        userNameTextBox.Focus();
      }

      return false;
    }

    /// <summary>
    /// Needs both "p" and "u" to parse as GUIDs. The user is found by unique ID, and only the null,
    /// empty and IsActive checks are applied before logging in.
    /// </summary>
    private bool checkProjectUserLogIn()
    {
      var urlProjectUniqueID = Request["p"];
      var urlUserUniqueID = Request["u"];

      if (string.IsNullOrWhiteSpace(urlProjectUniqueID)
        || string.IsNullOrWhiteSpace(urlUserUniqueID))
      {
        return false;
      }

      System.Guid currentProjectID;
      System.Guid currentUserID;
      if (!System.Guid.TryParse(urlProjectUniqueID, out currentProjectID) || !System.Guid.TryParse(urlUserUniqueID, out currentUserID))
      {
        return false;
      }

      var project = getProjectByUniqueID(currentProjectID);

      if (project == null)
      {
        return false;
      }

      var wantedUser = project.UserManager.GetUserByUniqueID(currentUserID);

      if (wantedUser != null && !DBObjectBase.IsNullOrEmpty(wantedUser) && wantedUser.IsActive)
      {
        WebFormsHost.Current.RecreateProject();

        WebFormsHost.Current.CurrentProject.Load(project.BaseFolderPath);
        WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = wantedUser.SamName;

        continueOnSuccess();

        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns null when no available project has this ID; if several match, the first one wins.
    /// </summary>
    private static Project getProjectByUniqueID(System.Guid projectUniqueID)
    {
      var possibleProjects = WebFormsHost.Current.AllAvailableProjects;
      var currentControlProject =
      possibleProjects.FirstOrDefault(project => project.UniqueID == projectUniqueID);

      return currentControlProject;
    }

    private bool checkAutoLogIn()
    {
      var autoLogInProjectFolderPath =
                            WebFormsHost.Current.ExpandPlaceHolders(FlexibleConfigurationManager.AppSettings["autoLogInProjectFolderPath"]);
      var autoLogInUserName =
                            WebFormsHost.Current.ExpandPlaceHolders(FlexibleConfigurationManager.AppSettings["autoLogInUserName"]);

      // Auto-login needs both the folder path and the user name setting, each after placeholder
      // expansion.
      if (string.IsNullOrEmpty(autoLogInProjectFolderPath) || string.IsNullOrEmpty(autoLogInUserName))
      {
        return false;
      }

      autoLogInProjectFolderPath =
        autoLogInProjectFolderPath.Trim();
      autoLogInUserName =
        autoLogInUserName.Trim();

      // The second test catches values made only of whitespace. For example, "  " passes the first
      // test, trims to "", and is rejected here.
      if (string.IsNullOrEmpty(autoLogInProjectFolderPath) ||
          string.IsNullOrEmpty(autoLogInUserName))
      {
        return false;
      }

      // IsValidFileOrFolderPath may accept a file path, but getProjectByBaseFolderPath requires an
      // existing directory. A file path therefore ends at the null check below.
      if (new ProjectHelper().IsValidFileOrFolderPath(autoLogInProjectFolderPath))
      {
        var targetProject = getProjectByBaseFolderPath(autoLogInProjectFolderPath);
        if (targetProject == null)
        {
          return false;
        }
        // The configured name may be either a SamName or an email address.
        var user = targetProject.UserManager.GetUserBySamName(autoLogInUserName) ?? targetProject.UserManager.GetUserByEMail(autoLogInUserName);
        if (user != null && !DBObjectBase.IsNullOrEmpty(user) && user.IsActive)
        {
          WebFormsHost.Current.RecreateProject();
          WebFormsHost.Current.CurrentProject.Load(targetProject.BaseFolderPath);
          WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = user.SamName;

          continueOnSuccess();

          return true;
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Handles the click event of the 'log in' button.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void logInButton_Click(object sender, EventArgs e)
    {
      // A project selection is required only while the combo is visible. When it is hidden, the
      // project comes from the auto-login setting or the preselected single entry.
      if (projectComboBox.Visible && projectComboBox.Value == null)
      {
        base.ErrorText += Resources.Resources.SR_SelectAProject + PageBase.ErrorTextSeparator;
        projectComboBox.Focus();
        return;
      }

      string selectedBaseFolderPath;
      var autoLogInProjectFolderPath = WebFormsHost.Current.ExpandPlaceHolders(FlexibleConfigurationManager.AppSettings["autoLogInProjectFolderPath"]);
      // A valid configured auto-login folder always overrides whatever the combo holds.
      if (!string.IsNullOrEmpty(autoLogInProjectFolderPath) && new ProjectHelper().IsValidFileOrFolderPath(autoLogInProjectFolderPath))
      {
        selectedBaseFolderPath = autoLogInProjectFolderPath;
      }
      else
      {
        selectedBaseFolderPath = projectComboBox.Value as string;
      }

      var currentControlProject = getProjectByBaseFolderPath(selectedBaseFolderPath);
      if (currentControlProject == null)
      {
        base.ErrorText += Resources.Resources.UI_Main_LogIn_logInButton_Click_The_selected_project_was_not_found_ + PageBase.ErrorTextSeparator;

        projectComboBox.Focus();

        return;
      }

      // With user management disabled, no name or password is asked for. The session logs in as
      // the project's AutoLoginUserName.
      if (currentControlProject.Settings.IsUserManagementDisabled)
      {
        WebFormsHost.Current.RecreateProject();
        WebFormsHost.Current.CurrentProject.Load(currentControlProject.BaseFolderPath);
        WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = currentControlProject.Settings.AutoLoginUserName;

        continueOnSuccess();

        return;
      }

      // A name made only of whitespace counts as empty.
      if (string.IsNullOrEmpty(userNameTextBox.Text.Trim()))
      {
        base.ErrorText += Resources.Resources.UI_Main_LogIn_logInButton_Click_Please_enter_a_user_name + PageBase.ErrorTextSeparator;

        userNameTextBox.Focus();

        return;
      }

      // Lookup order is SamName first, then email, both using the trimmed input.
      var user = currentControlProject.UserManager.GetUserBySamName(userNameTextBox.Text.Trim()) ?? currentControlProject.UserManager.GetUserByEMail(userNameTextBox.Text.Trim());

      // error stays empty unless CanUserLogin runs. CanUserLogin is only reached for an existing,
      // non-empty, active user, so an unknown or inactive user gets the generic message while a
      // rejected password can get a specific one.
      string error = string.Empty;

      // The password is trimmed too, so leading and trailing spaces typed into it are dropped
      // before the check.
      if (user != null && !DBObjectBase.IsNullOrEmpty(user) && user.IsActive
        &&
        UserController.CanUserLogin(user, passwordTextBox.Text.Trim(), out error))
      {
        WebFormsHost.Current.RecreateProject();

        WebFormsHost.Current.CurrentProject.Load(currentControlProject.BaseFolderPath);
        WebFormsHost.Current.CurrentProject.Settings.CurrentUserSamName = user.SamName;

        continueOnSuccess();
      }
      else
      {
        if (string.IsNullOrEmpty(error))
        {
          base.ErrorText += Resources.Resources.UI_Main_LogIn_logInButton_Click_Cannot_log_in_user__Please_check_the_entered_user_name_and_password_ + PageBase.ErrorTextSeparator;
        }
        else
        {
          base.ErrorText += string.Format(Resources.Resources.UI_Main_LogIn_logInButton_Click_Cannot_log_in_user___0_, error) + PageBase.ErrorTextSeparator;
        }

        passwordTextBox.Focus();
      }
    }

    /// <summary>
    /// Returns null when the directory does not exist or fails IsValidFolderPath. Otherwise it
    /// builds a new Project bound to the host's context and loads it, separate from the host's
    /// current project.
    /// </summary>
    private static Project getProjectByBaseFolderPath(string folderPath)
    {
      if (Directory.Exists(folderPath))
      {
        var projectHelper = new ProjectHelper();
        if (projectHelper.IsValidFolderPath(folderPath))
        {
          var project = new Project(ProjectContext.Create(WebFormsHost.Current));

          // The handler is attached before Load so it is already in place while the project loads.
          project.CheckOpen.Add(
            new EventHandler<ProjectCheckOpenEventArgs>(project_CheckOpen));
          project.Load(new ZlpDirectoryInfo(folderPath));

          return project;
        }
        else
        {
          return null;
        }
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Sets Success to true on every CheckOpen event.
    /// </summary>
    private static void project_CheckOpen(object sender, ProjectCheckOpenEventArgs e)
    {
      e.Success = true;
    }

    /// <summary>
    /// Continues the on success.
    /// </summary>
    private void continueOnSuccess()
    {
      // The version check runs first and throws when an upgrade is needed, which stops the
      // redirect. By then the host's project is already loaded and the user name set.
      checkProjectVersion();
      checkProjectUnsupportedFeatures();

      // A non-empty "goto" parameter is used as the redirect target as given; otherwise the target
      // is ~/start.
      if (!string.IsNullOrEmpty(Request["goto"]))
      {
        new QueryString(Request["goto"]).RedirectIntelligent();
      }
      else
      {
        new QueryString { BeforeUrl = "~/start" }.RedirectIntelligent();
      }
    }

    private static void checkProjectVersion()
    {
      // The converter is disposed by the using block whether or not the check throws.
      using (
        var upgradeConverter = new ProjectUpgradeConverter(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.BugTrackerModule, false))
      {
        if (upgradeConverter.NeedUpgradeDatabase)
        {
          LogCentral.Current.Warn(
              "The project '{0}' cannot be opened, because it has to be upgraded first. Please open the project in the latest Windows client to upgrade.", WebFormsHost.Current?.CurrentProject?.BaseFolderPath);
          throw new Exception(Resources.Resources.UI_Main_LogIn_checkProjectVersion_NeedUpgrade);
        }
      }
    }

    private static void checkProjectUnsupportedFeatures()
    {
      var featureChecker = new ProjectFeatureChecker(WebFormsHost.Current.CurrentProject);
      featureChecker.CheckForNonSupportedWebFeatures();
    }
  }
}
