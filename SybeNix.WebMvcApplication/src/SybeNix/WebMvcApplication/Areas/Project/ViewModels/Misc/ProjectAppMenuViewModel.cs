/*
 * Immutable records that describe an application menu: one per menu entry, one for project-level
 * permissions and one for session-level actions with their target URLs.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc {

  public sealed record ProjectAppMenuItemViewModel(
    bool CanOpen,
    string Controller,
    string IconCssClass,
    string Label
  );

  public sealed record ProjectAppMenuProjectDataViewModel(
    bool CanOpenPersonalProjectSettings,
    bool CanOpenPackages,
    bool CanOpenBackup,
    bool CanOpenServerAdminDashboard,
    bool IsServerAdministrationSetupRequired
  );

  public sealed record ProjectAppMenuSessionViewModel(
    bool CanOpenWindowsClient,
    bool CanOpenOnlineManual,
    bool CanOpenRemoteSupport,
    bool CanOpenLicensing,
    bool CanRefreshProject,
    bool CanCloseProject,
    string OnlineManualUrl,
    string RemoteSupportUrl,
    string ReturnUrl
  ) {

    /// <summary>
    /// These five flags are init-only properties rather than constructor parameters, so each stays
    /// false unless set in an object initializer.
    /// </summary>
    public bool CanOpenAboutInfo { get; init; }
    public bool CanOpenUpdateCheck { get; init; }
    public bool CanOpenStartCenter { get; init; }
    public bool CanOpenExistingProject { get; init; }
    public bool CanCreateNewProject { get; init; }

  }

}
