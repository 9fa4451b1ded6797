/*
 * Reads, validates and saves a project's presentation settings: tree labels, editor and feature
 * switches, trash retention and dashboard defaults. Update, UpdateUi and UpdateDashboard all lead
 * to UpdateCore. It checks permission, takes the project lock, rereads the current state and can
 * compare a SHA-256 fingerprint taken earlier. It then merges the request with the current state,
 * normalizes and validates it, and writes only on a real difference. GetState and Apply map the
 * same fields in opposite directions between the state records and project.Settings, so a new
 * field belongs in both and in Fingerprint. A failed save reapplies the earlier state before the
 * exception propagates.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using ProjectSettings = SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.ProjectSettings;

/// <summary>
/// With isDemo set, requirement switching, trash retention and the optional feature switches cannot
/// be changed through this service.
/// </summary>
public sealed class ProjectPresentationSettingsService(bool isDemo = false, bool persistsLegacySaveToast = true)
{
    /// <summary>
    /// Applies to the four tree labels only. It is checked in Validate, which UpdateCore calls
    /// after Normalize has trimmed them, so surrounding whitespace does not count toward the limit.
    /// </summary>
    public const int MaximumLabelLength = 500;

    /// <summary>
    /// Replaces both halves of the state. When expectedFingerprint is given, the save is refused
    /// with ChangedSincePreview unless the stored settings still hash to that exact string.
    /// </summary>
    public ProjectPresentationSettingsResult Update(
        Project project,
        User user,
        ProjectPresentationSettingsState requested,
        string? expectedFingerprint = null) =>
        UpdateCore(project, user, requested.Ui, requested.Dashboard, expectedFingerprint);

    /// <summary>
    /// Passes null for the dashboard, so UpdateCore keeps the current dashboard settings unchanged.
    /// </summary>
    public ProjectPresentationSettingsResult UpdateUi(
        Project project,
        User user,
        ProjectPresentationUiSettings requested) =>
        UpdateCore(project, user, requested, null);

    /// <summary>
    /// The default for the UI record is null, which UpdateCore takes as "keep the current UI
    /// settings".
    /// </summary>
    public ProjectPresentationSettingsResult UpdateDashboard(
        Project project,
        User user,
        ProjectPresentationDashboardSettings requested) =>
        UpdateCore(project, user, default, requested);

    /// <summary>
    /// A null switch or retention value in the request means "keep what is stored". For example,
    /// requested CommentsEnabled null with current true yields true, while requested false yields
    /// false. All other fields come from the request as given.
    /// </summary>
    internal static ProjectPresentationUiSettings ResolveFeatures(
        ProjectPresentationUiSettings requested,
        ProjectPresentationUiSettings current) =>
        requested with
        {
            RequirementsEnabled = requested.RequirementsEnabled ?? current.RequirementsEnabled,
            ExploratoryTestingEnabled =
                requested.ExploratoryTestingEnabled ?? current.ExploratoryTestingEnabled,
            ReferenceBaselinesEnabled =
                requested.ReferenceBaselinesEnabled ?? current.ReferenceBaselinesEnabled,
            ReusableTestStepsEnabled =
                requested.ReusableTestStepsEnabled ?? current.ReusableTestStepsEnabled,
            LibraryHealthEnabled = requested.LibraryHealthEnabled ?? current.LibraryHealthEnabled,
            CommentsEnabled = requested.CommentsEnabled ?? current.CommentsEnabled,
            TrashRetentionDays = requested.TrashRetentionDays ?? current.TrashRetentionDays
        };

    /// <summary>
    /// Only changed values are checked, so a request that repeats the current switches passes even
    /// for users without feature rights.
    /// </summary>
    internal bool CanApplyFeatures(
        User user,
        ProjectPresentationUiSettings requested,
        ProjectPresentationUiSettings current)
    {
        // In demo mode any change to RequirementsEnabled is refused, whoever the user is.
        if (isDemo &&
            requested.RequirementsEnabled != current.RequirementsEnabled)
        {
            return false;
        }

        // Changing any of these five switches needs CanManageFeatures, which demands an active
        // SuperUser outside demo mode.
        if ((requested.ExploratoryTestingEnabled != current.ExploratoryTestingEnabled ||
             requested.ReferenceBaselinesEnabled != current.ReferenceBaselinesEnabled ||
             requested.ReusableTestStepsEnabled != current.ReusableTestStepsEnabled ||
             requested.LibraryHealthEnabled != current.LibraryHealthEnabled ||
             requested.CommentsEnabled != current.CommentsEnabled) &&
            !CanManageFeatures(user))
        {
            return false;
        }

        return true;
    }

    private ProjectPresentationSettingsResult UpdateCore(
        Project project,
        User user,
        ProjectPresentationUiSettings requestedUi,
        ProjectPresentationDashboardSettings? requestedDashboard,
        string? expectedFingerprint = null)
    {
        // This read happens before the lock, so the state returned with an early Denied may
        // already be stale.
        var previous = GetState(project);
        // Checked once before locking so a denied user never takes the project lock.
        if (!CanUpdate(project, user))
        {
            return new(ProjectPresentationSettingsCode.Denied, previous, false);
        }

        // The guard is disposed when the method returns, so everything below, including the
        // rollback, runs while the project is locked.
        using var guard = project.LockManager.Lock(project);
        guard.CheckCanEdit(true);
        guard.SetUserName(user.NameIntelli);

        // Reread under the lock, because another save may have changed the settings or the user's
        // rights since the first read.
        var current = GetState(project);
        if (!CanUpdate(project, user))
        {
            return new(ProjectPresentationSettingsCode.Denied, current, false);
        }
        // A plain ordinal string comparison, so the caller must send the uppercase hex produced by
        // Fingerprint.
        if (expectedFingerprint is not null &&
            Fingerprint(current) != expectedFingerprint)
        {
            return new(
                ProjectPresentationSettingsCode.ChangedSincePreview,
                current,
                false);
        }
        // Merging comes before Normalize, so kept values are trimmed too, and the permission and
        // validation checks below see the final state.
        var normalized = Normalize(new ProjectPresentationSettingsState(
            requestedUi is null
                ? current.Ui
                : ResolveFeatures(requestedUi, current.Ui),
            requestedDashboard ?? current.Dashboard));
        // Permission checks run before Validate, so a denied user sending invalid values gets
        // Denied, not InvalidValue. Retention is compared after merging, so a null request never
        // counts as a change.
        if (!CanApplyFeatures(user, normalized.Ui, current.Ui) ||
            (normalized.Ui.TrashRetentionDays != current.Ui.TrashRetentionDays &&
             !CanManageTrashRetention(project, user)))
        {
            return new(ProjectPresentationSettingsCode.Denied, current, false);
        }
        var validation = Validate(normalized);
        if (validation != ProjectPresentationSettingsCode.Succeeded)
        {
            return new(validation, current, false);
        }

        // Compares the two state values field by field, so an identical request returns Succeeded
        // with false and touches no storage.
        var changed = normalized != current;
        if (!changed)
        {
            return new(
                ProjectPresentationSettingsCode.Succeeded,
                current,
                false);
        }
        // Recorded before Apply may write the toolbar entry, so a rollback can remove it again
        // rather than leave a value that was never stored before.
        var toolbarSettingWasMissing =
            project.Settings.DynamicSettings[nameof(
                project.Settings.IsHtmlEditorToolbarVisible)] is null;
        try
        {
            Apply(project, normalized);
            // Store is followed by a synchronous flush of the dynamic settings. Both must succeed,
            // or the catch below restores the previous state.
            project.Settings.Store();
            project.Settings.DynamicSettings.FlushSynchron();
        }
        catch (Exception ex)
        {
            RestoreAfterFailure(
                project,
                current,
                toolbarSettingWasMissing,
                ex);
            // Rethrown with its original stack once the rollback has worked. A failed rollback
            // throws its own AggregateException instead.
            throw;
        }

        // The state is read back from the project, so the caller sees what the setters stored, not
        // the request.
        return new(
            ProjectPresentationSettingsCode.Succeeded,
            GetState(project),
            true);
    }

    /// <summary>
    /// Writes every field of the state to project.Settings. Feature switches are written only when
    /// they differ. The forced Value reads expect each such switch to be resolved, so a null switch
    /// that differs from the stored value throws InvalidOperationException.
    /// </summary>
    private static void Apply(
        Project project,
        ProjectPresentationSettingsState state)
    {
        var ui = state.Ui;
        ProjectWebExperienceProfileSettings.Set(project, ui.WebClientExperienceProfile);
        project.Settings.ShowNumbersInTree = ui.ShowNumbersInTree;
        project.Settings.ShowWindowsWebLinks = ui.ShowWindowsWebLinks;
        project.Settings.TestPlanRootNodeName = ui.TestPlanRootNodeName;
        project.Settings.TestUnitRootNodeName = ui.TestUnitRootNodeName;
        project.Settings.ReqRootNodeName = ui.RequirementRootNodeName;
        project.Settings.WorkbookNodeName = ui.WorkbookNodeName;
        project.Settings.PrefixCopyText = ui.PrefixCopyText;
        project.Settings.ShowTestCaseIDs = ui.ShowTestCaseIds;
        project.Settings.TestContainersEnabled = ui.TestContainersEnabled;
        if (project.Settings.RequirementsEnabled != ui.RequirementsEnabled)
        {
            project.Settings.RequirementsEnabled = ui.RequirementsEnabled!.Value;
        }
        if (project.Settings.ExploratoryTestingEnabled != ui.ExploratoryTestingEnabled)
            project.Settings.ExploratoryTestingEnabled = ui.ExploratoryTestingEnabled!.Value;
        if (project.Settings.ReferenceBaselinesEnabled != ui.ReferenceBaselinesEnabled)
            project.Settings.ReferenceBaselinesEnabled = ui.ReferenceBaselinesEnabled!.Value;
        if (project.Settings.ReusableTestStepsEnabled != ui.ReusableTestStepsEnabled)
            project.Settings.ReusableTestStepsEnabled = ui.ReusableTestStepsEnabled!.Value;
        if (project.Settings.LibraryHealthEnabled != ui.LibraryHealthEnabled)
            project.Settings.LibraryHealthEnabled = ui.LibraryHealthEnabled!.Value;
        if (project.Settings.CommentsEnabled != ui.CommentsEnabled)
            project.Settings.CommentsEnabled = ui.CommentsEnabled!.Value;
        // A null retention value leaves the stored number untouched, whatever it is.
        if (ui.TrashRetentionDays is { } trashRetentionDays &&
            project.Settings.TrashRetentionDays != trashRetentionDays)
        {
            project.Settings.TrashRetentionDays = trashRetentionDays;
        }
        project.Settings.ReqFoldersEnabled = ui.RequirementFoldersEnabled;
        project.Settings.ShowAdditionalColumns = ui.ShowAdditionalColumns;
        project.Settings.EnableTestCaseDependencies = ui.EnableTestCaseDependencies;
        project.Settings.ShowChainedItems = ui.ShowChainedItems;
        project.Settings.ShowDetailTabs = ui.ShowDetailTabs;
        project.Settings.ShowTestCaseAdvancedFields = ui.ShowTestCaseAdvancedFields;
        project.Settings.ShowTestCasePrerequisitesInputBox = ui.ShowTestCasePrerequisites;
        project.Settings.ShowTestCaseStepsInputBox = ui.ShowTestCaseSteps;
        project.Settings.ShowTestCaseExpectedResultsInputBox = ui.ShowTestCaseExpectedResults;
        project.Settings.TextEditorMode = ui.TextEditorMode;
        project.Settings.UseSpellcheckingInRichEditor = ui.UseSpellchecking;
        // The comparison reads the web-specific value that GetState reports, while the write goes
        // to the general setting, so that setting is only written when the visible value would
        // change.
        if (project.Settings.IsHtmlEditorToolbarVisibleInWeb !=
            ui.IsHtmlEditorToolbarVisible)
        {
            project.Settings.IsHtmlEditorToolbarVisible =
                ui.IsHtmlEditorToolbarVisible;
        }
        project.Settings.AllowHtmlEditorToolbarFontChange =
            ui.AllowHtmlEditorToolbarFontChange;
        var dashboard = state.Dashboard;
        project.Settings.ShowDashboard = dashboard.ShowDashboard;
        project.Settings.DefaultDashboardUsageForProject = dashboard.DefaultForProject;
        project.Settings.DefaultDashboardUsageForTestContainers =
            dashboard.DefaultForTestContainers;
        project.Settings.DefaultDashboardUsageForTestEnvironments =
            dashboard.DefaultForTestEnvironments;
        project.Settings.DefaultDashboardUsageForTestPlans = dashboard.DefaultForTestPlans;
        project.Settings.DefaultDashboardUsageForTestRuns = dashboard.DefaultForTestRuns;
    }

    /// <summary>
    /// Reapplies the state read under the lock, deletes the toolbar entry if it did not exist
    /// before, then stores and flushes again. If any of that throws, both errors are reported
    /// together.
    /// </summary>
    private static void RestoreAfterFailure(
        Project project,
        ProjectPresentationSettingsState previous,
        bool toolbarSettingWasMissing,
        Exception primary)
    {
        try
        {
            Apply(project, previous);
            if (toolbarSettingWasMissing)
            {
                project.Settings.DynamicSettings.DeleteValue(
                    nameof(
                        project.Settings.IsHtmlEditorToolbarVisible));
            }
            project.Settings.Store();
            project.Settings.DynamicSettings.FlushSynchron();
        }
        catch (Exception rollback)
        {
            // Carries the original save error first and wraps the rollback error in an
            // InvalidOperationException, so both stack traces survive.
            throw new AggregateException(
                "Saving project presentation settings and restoring the previous state both failed.",
                primary,
                new InvalidOperationException(
                    "Could not restore the previous project presentation settings.",
                    rollback));
        }
    }

    /// <summary>
    /// All four conditions must hold. The project needs a non-empty id, and the user must belong to
    /// that same project; a user with no project gets null, which never equals the id. The user
    /// must also be active and pass the project's settings-edit rule.
    /// </summary>
    public bool CanUpdate(Project project, User user) =>
        project.UniqueID != Guid.Empty &&
        user.Project?.UniqueID == project.UniqueID &&
        user.IsActive &&
        new ProjectUserActionsController(project, user).CanEditProjectSettings();

    /// <summary>
    /// Same as CanUpdate but always false in demo mode.
    /// </summary>
    public bool CanManageRequirements(Project project, User user) =>
        !isDemo &&
        CanUpdate(project, user);

    public bool CanManageTrashRetention(Project project, User user) =>
        !isDemo &&
        CanUpdate(project, user);

    /// <summary>
    /// Does not look at the project: only demo mode, whether the user is active and the SuperUser
    /// role decide.
    /// </summary>
    public bool CanManageFeatures(User user) =>
        !isDemo &&
        user.IsActive && user.HasRole(UserRole.SuperUser);

    /// <summary>
    /// Null tree labels come back as empty strings, so states read here compare equal to normalized
    /// requests. PrefixCopyText is passed through unchanged.
    /// </summary>
    public ProjectPresentationSettingsState GetState(Project project) =>
        new(
            new(
                WebClientExperienceProfile:
                    ProjectWebExperienceProfileSettings.Get(project),
                ShowNumbersInTree: project.Settings.ShowNumbersInTree,
                TestPlanRootNodeName: project.Settings.TestPlanRootNodeName ?? string.Empty,
                TestUnitRootNodeName: project.Settings.TestUnitRootNodeName ?? string.Empty,
                RequirementRootNodeName: project.Settings.ReqRootNodeName ?? string.Empty,
                WorkbookNodeName: project.Settings.WorkbookNodeName ?? string.Empty,
                PrefixCopyText: project.Settings.PrefixCopyText,
                ShowTestCaseIds: project.Settings.ShowTestCaseIDs,
                TestContainersEnabled: project.Settings.TestContainersEnabled,
                RequirementsEnabled: project.Settings.RequirementsEnabled,
                RequirementFoldersEnabled: project.Settings.ReqFoldersEnabled,
                ShowAdditionalColumns: project.Settings.ShowAdditionalColumns,
                EnableTestCaseDependencies: project.Settings.EnableTestCaseDependencies,
                ShowChainedItems: project.Settings.ShowChainedItems,
                ShowDetailTabs: project.Settings.ShowDetailTabs,
                ShowTestCaseAdvancedFields: project.Settings.ShowTestCaseAdvancedFields,
                ShowTestCasePrerequisites: project.Settings.ShowTestCasePrerequisitesInputBox,
                ShowTestCaseSteps: project.Settings.ShowTestCaseStepsInputBox,
                ShowTestCaseExpectedResults: project.Settings.ShowTestCaseExpectedResultsInputBox,
                TextEditorMode: project.Settings.TextEditorMode,
                UseSpellchecking: project.Settings.UseSpellcheckingInRichEditor,
                IsHtmlEditorToolbarVisible:
                    project.Settings.IsHtmlEditorToolbarVisibleInWeb,
                AllowHtmlEditorToolbarFontChange:
                    project.Settings.AllowHtmlEditorToolbarFontChange,
                ShowWindowsWebLinks: project.Settings.ShowWindowsWebLinks,
                ExploratoryTestingEnabled: project.Settings.ExploratoryTestingEnabled,
                ReferenceBaselinesEnabled:
                    project.Settings.ReferenceBaselinesEnabled,
                ReusableTestStepsEnabled:
                    project.Settings.ReusableTestStepsEnabled,
                LibraryHealthEnabled: project.Settings.LibraryHealthEnabled,
                CommentsEnabled: project.Settings.CommentsEnabled,
                TrashRetentionDays: project.Settings.TrashRetentionDays),
            new(project.Settings.ShowDashboard,
                project.Settings.DefaultDashboardUsageForProject,
                project.Settings.DefaultDashboardUsageForTestContainers,
                project.Settings.DefaultDashboardUsageForTestEnvironments,
                project.Settings.DefaultDashboardUsageForTestPlans,
                project.Settings.DefaultDashboardUsageForTestRuns));

    /// <summary>
    /// Returns the first failing category as InvalidValue, or Succeeded. It does not trim labels
    /// itself, so a caller outside UpdateCore should pass a normalized state.
    /// </summary>
    public ProjectPresentationSettingsCode Validate(ProjectPresentationSettingsState requested)
    {
        ArgumentNullException.ThrowIfNull(requested);

        // A null retention value is valid, because merging keeps the stored value in that case.
        var retentionDaysAreValid = requested.Ui.TrashRetentionDays is not { } days ||
            ProjectSettings.IsValidTrashRetentionDays(days);

        // Enum.IsDefined also rejects integers cast to the enum type that match no named member.
        var profileIsValid = Enum.IsDefined(
            requested.Ui.WebClientExperienceProfile);

        // Only the two listed editor modes are accepted, even if TextEditorMode has other members.
        if (!retentionDaysAreValid || !profileIsValid ||
            requested.Ui.TextEditorMode is
                not (TextEditorMode.OlderHtmlEditor or TextEditorMode.RadEditor) ||
            !IsDashboardUsage(requested.Dashboard.DefaultForProject) ||
            !IsDashboardUsage(requested.Dashboard.DefaultForTestContainers) ||
            !IsDashboardUsage(requested.Dashboard.DefaultForTestEnvironments) ||
            !IsDashboardUsage(requested.Dashboard.DefaultForTestPlans) ||
            !IsDashboardUsage(requested.Dashboard.DefaultForTestRuns))
        {
            return ProjectPresentationSettingsCode.InvalidValue;
        }
        if (Labels(requested.Ui).Any(value => value.Length > MaximumLabelLength))
        {
            return ProjectPresentationSettingsCode.InvalidValue;
        }
        return ProjectPresentationSettingsCode.Succeeded;
    }

    /// <summary>
    /// Trims the four tree labels and turns null into an empty string. For example, "  Plans  "
    /// becomes "Plans". Other text fields, such as PrefixCopyText, are left as they are.
    /// </summary>
    public ProjectPresentationSettingsState Normalize(
        ProjectPresentationSettingsState requested) =>
        requested with
        {
            Ui = requested.Ui with
            {
                TestPlanRootNodeName = NormalizeLabel(requested.Ui.TestPlanRootNodeName),
                TestUnitRootNodeName = NormalizeLabel(requested.Ui.TestUnitRootNodeName),
                RequirementRootNodeName = NormalizeLabel(requested.Ui.RequirementRootNodeName),
                WorkbookNodeName = NormalizeLabel(requested.Ui.WorkbookNodeName)
            }
        };

    /// <summary>
    /// Reads the current state without taking the project lock, so the hash describes the settings
    /// at the moment of the call.
    /// </summary>
    public string Fingerprint(Project project) =>
        Fingerprint(GetState(project));
    
    /// <summary>
    /// Joins every field in a fixed order with the U+001F unit separator, writing null as empty
    /// text. It then hashes the UTF-8 bytes with SHA-256 and returns 64 uppercase hex characters.
    /// Reordering or adding fields changes every fingerprint, so previews taken before the change
    /// would be refused.
    /// </summary>
    public static string Fingerprint(ProjectPresentationSettingsState state)
    {
        var ui = state.Ui;
        var dashboard = state.Dashboard;
        var value = string.Join('\u001F', new object?[]
        {
            ui.TrashRetentionDays, ui.ShowWindowsWebLinks,
            ui.WebClientExperienceProfile, ui.ShowNumbersInTree,
            ui.TestPlanRootNodeName, ui.TestUnitRootNodeName,
            ui.RequirementRootNodeName, ui.WorkbookNodeName,
            ui.PrefixCopyText, ui.ShowTestCaseIds, ui.TestContainersEnabled,
            ui.RequirementsEnabled, ui.ExploratoryTestingEnabled,
            ui.ReferenceBaselinesEnabled, ui.ReusableTestStepsEnabled,
            ui.LibraryHealthEnabled, ui.CommentsEnabled, ui.RequirementFoldersEnabled,
            ui.ShowAdditionalColumns, ui.EnableTestCaseDependencies,
            ui.ShowChainedItems, ui.ShowDetailTabs, ui.ShowTestCaseAdvancedFields,
            ui.ShowTestCasePrerequisites, ui.ShowTestCaseSteps,
            ui.ShowTestCaseExpectedResults, ui.TextEditorMode,
            ui.UseSpellchecking, ui.IsHtmlEditorToolbarVisible,
            ui.AllowHtmlEditorToolbarFontChange,
            dashboard.ShowDashboard, dashboard.DefaultForProject,
            dashboard.DefaultForTestContainers,
            dashboard.DefaultForTestEnvironments,
            dashboard.DefaultForTestPlans, dashboard.DefaultForTestRuns
        }.Select(item => item?.ToString() ?? string.Empty));
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(value));
        return Convert.ToHexString(bytes);
    }
    /// <summary>
    /// Every dashboard default must be a named DashboardUsage value.
    /// </summary>
    private static bool IsDashboardUsage(DashboardUsage value) =>
        Enum.IsDefined(value);

    /// <summary>
    /// Lists the four labels that share the MaximumLabelLength limit and that Normalize trims.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<string> Labels(
        ProjectPresentationUiSettings settings)
    {
        yield return settings.TestPlanRootNodeName;
        yield return settings.TestUnitRootNodeName;
        yield return settings.RequirementRootNodeName;
        yield return settings.WorkbookNodeName;
    }

    private static string NormalizeLabel(string? value) => (value ?? string.Empty).Trim();
}
