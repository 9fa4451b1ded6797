/*
 * Decides when to ask the update web service whether a newer client exists, sends that request
 * with version, environment and persisted notification data, and acts on the answer. Automatic
 * checks enter through CheckPerformAsyncUpdateCheck, which is gated by configuration and a one-day
 * interval stored through PersistanceHelper. Manual checks enter through CoreCheckForUpdates. Both
 * go through requestUpdateCheck and then processUpdateCheckResult. When an update is offered and
 * the notification policy allows it, the main form is told. The user's later answer comes back
 * through HandleUpdatePresentManualClick, which either downloads and starts the setup and exits
 * the application, or records the refusal.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using ExtendedControlsLibrary.Specialized.MessageBox;

using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

using SybeNix.AppVersion;
using SybeNix.BackendRuntime;
using SybeNix.Main.AppHost;
using SybeNix.Main.Licensing;
using SybeNix.Main.Properties;
using SybeNix.Main.UriSchemeHandling;
using SybeNix.Main.WebAccess;
using SybeNix.Main.WebAccess.BackendClients;
using SybeNix.Main.WebAccess.BackendContracts;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.Runtime.Code.FolderStorages;


namespace SybeNix.Main.Updating.Program;

//// ===========================================================================
/// <summary>
/// This class checks for program updates for the client.
/// </summary>
/// <remarks>
/// It is implemented following the uniform singleton pattern.
///</remarks>
internal sealed class ProgramUpdateChecker
{
    /// <summary>
    /// Guards creation of the single instance in Current.
    /// </summary>
    private static readonly Lock TypeLock = new();

    /// <summary>
    /// Minimum number of days between two automatic checks, compared against the persisted last
    /// check date in needCheckForUpdates.
    /// </summary>
    private const int AutomaticUpdateCheckIntervalDays = 1;

    [AllowNull, MaybeNull]
    private static ProgramUpdateChecker _instance = null;

    /// <summary>
    /// Singleton property.
    /// </summary>
    public static ProgramUpdateChecker Current
    {
        // Creates the instance lazily on first access, and later calls return that same object.
        get
        {
            if (ProgramUpdateChecker._instance == null) {
                using Lock.Scope _ = TypeLock.EnterScope();

                ProgramUpdateChecker._instance = new ProgramUpdateChecker();
            }
            return ProgramUpdateChecker._instance;
        }
    }

    private static bool UseAutomaticUpdateCheck
    {
        get
        {
            // appSetting "updateCheck.client.enabled" might be set to false or "false" by the administrator,
            // therefore check it first
            bool useAutomaticUpdateCheckAdm = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["updateCheck.client.enabled"], true);
            bool useAutomaticUpdateCheckUsd = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("UseAutomaticUpdateCheck"), true);
            bool useAutomaticUpdateCheckApp = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["useAutomaticUpdateCheck"], true);

            // A missing or unparsable value counts as true for each of the three switches.
            // Automatic checking is therefore on unless the administrator setting, the persisted
            // user choice or the application setting turns it off.
            bool useAutomaticUpdateCheck = useAutomaticUpdateCheckAdm && useAutomaticUpdateCheckUsd && useAutomaticUpdateCheckApp;
            LogCentral.Current.Info($"[Update checking] {nameof(UseAutomaticUpdateCheck)} is about to return '{useAutomaticUpdateCheck}'.");

            return useAutomaticUpdateCheck;
        }
    }

    private static bool ForceAutomaticUpdateCheck
    {
        get
        {
            // Defaults to false. When true it skips only the interval test, not the three switches
            // of UseAutomaticUpdateCheck.
            return ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["ForceAutomaticUpdateCheck"], false);
        }
    }

    private static bool needCheckForUpdates
    {
        get
        {
            if (UseAutomaticUpdateCheck) {
                if (ForceAutomaticUpdateCheck) {
                    return true;
                }

                // With the one-day interval, a last check stored at 10:00 yesterday makes this
                // true from 10:00 today. If no date was ever stored, DateTime.MinValue plus one
                // day lies in the past, so the first run checks.
                bool result = lastUpdateCheckDate.AddDays(AutomaticUpdateCheckIntervalDays) <= DateTime.Now;
                LogCentral.Current.Info($"[Update checking] {nameof(needCheckForUpdates)} is about to return '{result}'.");

                return result;
            } else {
                LogCentral.Current.Info($"[Update checking] {nameof(needCheckForUpdates)} is about to return 'FALSE'.");
                return false;
            }
        }
    }

    private static DateTime lastUpdateCheckDate
    {
        get
        {
            // Falls back to DateTime.MinValue when nothing is stored or the stored value cannot be
            // converted.
            DateTime result = ConvertHelper.ToDateTime(PersistanceHelper.RestoreValue("LastUpdateCheckDate"), DateTime.MinValue);
            LogCentral.Current.Info($"[Update checking] {nameof(lastUpdateCheckDate)} is about to return '{result}'.");

            return result;
        }

        set
        {
            LogCentral.Current.Info($"[Update checking] Setting {nameof(lastUpdateCheckDate)} to '{value}'.");
            // Persisted so the interval survives restarts of the client.
            PersistanceHelper.SaveValue("LastUpdateCheckDate", value);
        }
    }

    //// ---------------------------------------------------------------------------
    /// <summary>
    /// Performs an automatic update check, if the client is not in a restricted/closed
    /// network and if the last update check was far enough in the past.
    /// </summary>
    public void CheckPerformAsyncUpdateCheck()
    {
        if (needCheckForUpdates) {
            LogCentral.Current.Info($"[Update checking] About perform '{nameof(CheckPerformAsyncUpdateCheck)}'.");
            // The date is saved before the request. A request that fails or throws therefore still
            // counts, and the next automatic attempt waits a full interval;
            // coreCheckForUpdatesAsync logs such exceptions instead of passing them on.
            lastUpdateCheckDate = DateTime.Now;
            // Quiet mode, so no message box appears when no update is found.
            this.coreCheckForUpdatesAsync(true);
        } else {
            LogCentral.Current.Info($"[Update checking] Not performing '{nameof(CheckPerformAsyncUpdateCheck)}'.");
        }
    }

    //// ---------------------------------------------------------------------------
    private Version getUpdateCheckVersion()
    {
        // compute version number
        Version assemblyVersion = this.GetType().Assembly.GetName().Version ?? new Version();

        int major = assemblyVersion.Major;
        int minor = assemblyVersion.Minor;
        int build = assemblyVersion.Build;
        int revision = assemblyVersion.Revision;

        // if necessary, adjust version number by appSetting updateCheckAddVersion, e.g. "0.0.0.1"
        List<string>? add1
            = FlexibleConfigurationManager.AppSettings["updateCheckAddVersion"]?.Split(['.'], StringSplitOptions.RemoveEmptyEntries).ToList();
        // A missing setting yields an empty list, and RemoveEmptyEntries drops empty parts such as
        // those from "1..2". The list is then padded with "0" to four parts so the four indexes
        // below always exist.
        List<string> add2 = add1 ?? [];

        while (add2.Count < 4) {
            add2.Add("0");
        }

        // Each part must parse as an integer or int.Parse throws; parts after the fourth are
        // ignored.
        List<int> add = add2.Select(int.Parse).ToList();

        major += add[0];
        minor += add[1];
        build += add[2];
        revision += add[3];

        return new Version(major, minor, build, revision);
    }

    private static SafeApplicationEnvironmentInformation getUpdateCheckInfo()
    {
        // Collects license key, runtime, operating system, culture and build data of the running
        // client into the object sent with each request.
        var iAppInfo = new SafeApplicationEnvironmentInformation();

        iAppInfo.LicenseKey = LicensingManager.Current.GetLicenseKey();

        iAppInfo.NetVersion = Environment.Version.ToString();
        iAppInfo.UsedUILanguage3 = MainHost.Current.UsedUILanguage2;

        iAppInfo.VersionDate = MainHost.Current.ApplicationBuildDate;
        iAppInfo.VersionNo = MainHost.Current.ApplicationBuildVersion.ToString();
        iAppInfo.CurrentCultureLCID = CultureInfo.CurrentCulture.LCID;
        iAppInfo.CurrentUICultureLCID = CultureInfo.CurrentUICulture.LCID;
        iAppInfo.OS = Environment.OSVersion.VersionString;
        iAppInfo.NetVersion = Environment.Version.ToString();

        return iAppInfo;
    }

    private UpdatePresentCheckInformation getUpdateCheckInfoAll(
        bool quietIfNoUpdatePresent,
        UpdateCheckRequestKind requestKind = UpdateCheckRequestKind.Automatic,
        string? acceptedVersion = null)
    {
        // The version from getUpdateCheckVersion, including any configured offset, is what the
        // server compares against.
        Version version = this.getUpdateCheckVersion();
        SafeApplicationEnvironmentInformation appInfo = getUpdateCheckInfo();

        var result = new UpdatePresentCheckInformation
        {
            CurrentVersionStringToCheckAgainst = version.ToString(),
            EnvironmentInfo = appInfo,
            CustomValues =
            [
                new InfoValue
                {
                    // These values tell the server about quiet mode, the working directory and the
                    // entry assembly location, and whether the current Windows user can write to
                    // each of those folders.
                    Key = "quiet-check",
                    Value = quietIfNoUpdatePresent.ToString()
                },

                new InfoValue
                {
                    Key = "program-currentdirectory",
                    Value = Environment.CurrentDirectory
                },

                new InfoValue
                {
                    Key = "program-entryassembly-location",
                    Value = Assembly.GetEntryAssembly()?.Location ?? string.Empty
                },

				// we're coding for windows only for now
				new InfoValue
                {
                    Key = "program-currentdirectory-currentuserhaswritepermissions",
                    Value = FolderStorageImplementation.HasCurrentWindowsUserWritePermissions(new DirectoryInfo(Environment.CurrentDirectory)).ToString()
                },

                new InfoValue
                {
                    Key = "program-entryassembly-location-currentuserhaswritepermissions",
                    Value = FolderStorageImplementation.HasCurrentWindowsUserWritePermissions(new FileInfo(Assembly.GetEntryAssembly()?.Location!).Directory!).ToString()
                },
            ]
        };

        // Appends the values UpdateNotificationPolicy builds from persisted strings, the request
        // kind and, for accepted downloads, the accepted version. The spread builds a new
        // collection, which replaces the first one.
        result.CustomValues = [.. result.CustomValues, .. UpdateNotificationPolicy.CreateRequestValues(
            static key => PersistanceHelper.RestoreValue(key) as string,
            requestKind,
            acceptedVersion).Select(static value => new InfoValue { Key = value.Key, Value = value.Value })];

        return result;
    }

    public void CoreCheckForUpdates(bool quietIfNoUpdatePresent)
    {
        using WaitCursor tmpWaitCursor = new(MainHost.GetIntelligentActiveForm());

        // Manual kind, with forceDialog passed as true below to both the policy check and the main
        // form notification. There is no catch here, so exceptions reach the caller; the using
        // statement still restores the cursor.
        UpdatePresentCheckResult? result = this.requestUpdateCheck(
            quietIfNoUpdatePresent,
            UpdateCheckRequestKind.Manual);

        this.processUpdateCheckResult(result, quietIfNoUpdatePresent, true);
    }

    private UpdatePresentCheckResult? requestUpdateCheck(
        bool quietIfNoUpdatePresent,
        UpdateCheckRequestKind requestKind = UpdateCheckRequestKind.Automatic)
    {
        // The request body is built inside the delegate, so it is created only when
        // UpdateCheckConnection.Execute invokes it. Resource strings are looked up in the current
        // UI culture.
        CheckUpdateRestClient client = WebServiceManager.Current.CheckUpdateClient;

        return UpdateCheckConnection.Execute(
            ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["simulateOffline"]),
            client.UpdateCheckEndpoint,
            () => client.IsUpdatePresent(this.getUpdateCheckInfoAll(quietIfNoUpdatePresent, requestKind)),
            static key => Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture));
    }

    private void coreCheckForUpdatesAsync(bool quietIfNoUpdatePresent)
    {
        // Any exception from the request or from handling the result is logged and swallowed, so
        // an automatic check does not fail its caller.
        try {
            UpdatePresentCheckResult? result = this.requestUpdateCheck(
                quietIfNoUpdatePresent,
                UpdateCheckRequestKind.Automatic);

            this.processUpdateCheckResult(result, quietIfNoUpdatePresent);
        } catch (Exception ex) {
            LogCentral.Current.LogError("[Update checking] Automatic update check failed.", ex);
        }
    }

    private void processUpdateCheckResult(UpdatePresentCheckResult? result, bool quietIfNoUpdatePresent, bool forceDialog = false)
    {
        LogCentral.Current.Info($"[Update checking] About to enter function {nameof(processUpdateCheckResult)}.");

        if (result?.CustomValues is { } customValues) {
            foreach (InfoValue? kvp in customValues) {
                string? key = kvp.Key;

                if (string.IsNullOrEmpty(key)) {
                    continue;
                }

                if (!string.Equals(key, "deactivate-license")) {
                    continue;
                }

                _ = ConvertHelper.ToBoolean(kvp.Value);
            }
        }

        // A null result takes the same branch as a result reporting no update.
        if (result is not null && result.IsPresent) {
            LogCentral.Current.Info(
                $"[Update checking] There IS an update available for client with " +
                $"version '{this.getUpdateCheckVersion()}'.");

            // ShouldNotify reads persisted values through the delegate to decide whether this
            // version is still announced; forceDialog is true only for manual checks.
            if (UpdateNotificationPolicy.ShouldNotify(
                result.NewVersionNumber,
                static key => PersistanceHelper.RestoreValue(key) as string,
                forceDialog)) {
                MainHost.Current.MainForm.NotifyUpdateAvailable(result, forceDialog);
            } else {
                LogCentral.Current.Info(
                    $"[Update checking] Already checked for update, user did NOT want to download the available " +
                    $"update for client with version '{this.getUpdateCheckVersion()}'. Not notifying for this version again.");
            }
        } else {
            LogCentral.Current.Info(
                $"[Update checking] There are NO updates for client with version '{this.getUpdateCheckVersion()}'.");

            // Only non-quiet checks confirm that the client is current; automatic checks stay
            // silent.
            if (!quietIfNoUpdatePresent) {
                _ = MyMessageBox.Show(new()
                {
                    Owner = MainHost.GetIntelligentActiveForm(),
                    Text = Resources.Str_ProgramUpdateChecker_HavingLatestVersion,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                    DefaultButton = MessageBoxDefaultButton.Button1
                });
            }
        }
    }

    //// ---------------------------------------------------------------------------

    public void HandleUpdatePresentManualClick(UpdatePresentCheckResult result, bool quietIfNoUpdatePresent)
    {
        // ask the user if we want to download and install the update
        if (UpdateAvailableMessageBoxForm.ShowAsMessageBox(MainHost.GetIntelligentActiveForm(), result) == DialogResult.Yes) {
            // Uses the same web client as the check, with request info rebuilt as AcceptedDownload
            // for the offered version number.
            SetupDownloadController controller = new(WebServiceManager.Current.CheckUpdateClient);

            // user said yes, so download the file
            if (!controller.DownloadAndRunSetup(
                MainHost.GetIntelligentActiveForm(),
                this.getUpdateCheckInfoAll(quietIfNoUpdatePresent, UpdateCheckRequestKind.AcceptedDownload, result.NewVersionNumber),
                result.DirectDownloadUrl)) {
                // When DownloadAndRunSetup returns false, the application keeps running unchanged.
                return;
            }

            // the downloaded setup was started so we have to update our solution now
            MainHost.Current.ForcedApplicationExit = true;
            // ForcedApplicationExit is set before Application.Exit, so it is already true while
            // the forms close.
            Application.Exit();
        } else {
            // user said no, so do nothing except logging
            LogCentral.Current.Info(
                $"[Update checking] User did NOT want to download the available " +
                $"update for client with version '{this.getUpdateCheckVersion()}'.");

            // Stores the declined version through read and write delegates over PersistanceHelper.
            // Later ShouldNotify calls read these same persisted values through their own
            // delegate.
            UpdateNotificationPolicy.RememberRefusal(
                result.NewVersionNumber,
                static key => PersistanceHelper.RestoreValue(key) as string,
                static (key, value) => PersistanceHelper.SaveValue(key, value));
        }
    }
}
