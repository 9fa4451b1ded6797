namespace SybeNix.WebMvcApplication.Localization;

public class CiIntegrationRes
{
    public static System.Globalization.CultureInfo? Culture { get; set; }

    public static string Title => ResourceManager.GetString("Title", Culture)!;
    public static string Back => ResourceManager.GetString("Back", Culture)!;
    public static string Lead => ResourceManager.GetString("Lead", Culture)!;
    public static string Operation => ResourceManager.GetString("Operation", Culture)!;
    public static string OperationId => ResourceManager.GetString("OperationId", Culture)!;
    public static string BuildNumber => ResourceManager.GetString("BuildNumber", Culture)!;
    public static string Refresh => ResourceManager.GetString("Refresh", Culture)!;
    public static string Permalink => ResourceManager.GetString("Permalink", Culture)!;
    public static string UnknownHelp => ResourceManager.GetString("UnknownHelp", Culture)!;
    public static string Start => ResourceManager.GetString("Start", Culture)!;
    public static string StartHelp => ResourceManager.GetString("StartHelp", Culture)!;
    public static string StartConfirm => ResourceManager.GetString("StartConfirm", Culture)!;
    public static string Cancel => ResourceManager.GetString("Cancel", Culture)!;
    public static string Connection => ResourceManager.GetString("Connection", Culture)!;
    public static string Fetch => ResourceManager.GetString("Fetch", Culture)!;
    public static string FetchHelp => ResourceManager.GetString("FetchHelp", Culture)!;
    public static string Discard => ResourceManager.GetString("Discard", Culture)!;
    public static string NoConnections => ResourceManager.GetString("NoConnections", Culture)!;
    public static string AdminTitle => ResourceManager.GetString("AdminTitle", Culture)!;
    public static string AdminLead => ResourceManager.GetString("AdminLead", Culture)!;
    public static string NewConnection => ResourceManager.GetString("NewConnection", Culture)!;
    public static string Name => ResourceManager.GetString("Name", Culture)!;
    public static string BaseUrl => ResourceManager.GetString("BaseUrl", Culture)!;
    public static string JobPath => ResourceManager.GetString("JobPath", Culture)!;
    public static string ArtifactPath => ResourceManager.GetString("ArtifactPath", Culture)!;
    public static string UserName => ResourceManager.GetString("UserName", Culture)!;
    public static string Secret => ResourceManager.GetString("Secret", Culture)!;
    public static string SecretHelp => ResourceManager.GetString("SecretHelp", Culture)!;
    public static string PathHelp => ResourceManager.GetString("PathHelp", Culture)!;
    public static string Projects => ResourceManager.GetString("Projects", Culture)!;
    public static string ProjectsHelp => ResourceManager.GetString("ProjectsHelp", Culture)!;
    public static string Enabled => ResourceManager.GetString("Enabled", Culture)!;
    public static string Save => ResourceManager.GetString("Save", Culture)!;
    public static string Rejected => ResourceManager.GetString("Rejected", Culture)!;
    public static string InvalidInput => ResourceManager.GetString("InvalidInput", Culture)!;
    public static string Conflict => ResourceManager.GetString("Conflict", Culture)!;
    public static string ConnectionChanged => ResourceManager.GetString("ConnectionChanged", Culture)!;
    public static string ArtifactExpired => ResourceManager.GetString("ArtifactExpired", Culture)!;
    public static string IdempotencyConflict => ResourceManager.GetString("IdempotencyConflict", Culture)!;
    public static string InvalidConnection => ResourceManager.GetString("InvalidConnection", Culture)!;
    public static string SecretRequired => ResourceManager.GetString("SecretRequired", Culture)!;
    public static string InvalidPath => ResourceManager.GetString("InvalidPath", Culture)!;
    public static string InvalidJobPath => ResourceManager.GetString("InvalidJobPath", Culture)!;
    public static string PayloadSize => ResourceManager.GetString("PayloadSize", Culture)!;
    public static string BuildNotFinished => ResourceManager.GetString("BuildNotFinished", Culture)!;
    public static string DemoRestricted => ResourceManager.GetString("DemoRestricted", Culture)!;
    public static string StateSending => ResourceManager.GetString("StateSending", Culture)!;
    public static string StateUnknownNoRetry => ResourceManager.GetString("StateUnknownNoRetry", Culture)!;
    public static string StateQueued => ResourceManager.GetString("StateQueued", Culture)!;
    public static string StateRunning => ResourceManager.GetString("StateRunning", Culture)!;
    public static string StateSucceeded => ResourceManager.GetString("StateSucceeded", Culture)!;
    public static string StateFailed => ResourceManager.GetString("StateFailed", Culture)!;
    public static string StateCancelled => ResourceManager.GetString("StateCancelled", Culture)!;
    public static string Saved => ResourceManager.GetString("Saved", Culture)!;
    public static string Discarded => ResourceManager.GetString("Discarded", Culture)!;
    public static string ChooseRun => ResourceManager.GetString("ChooseRun", Culture)!;
    public static string ArtifactNotFound => ResourceManager.GetString("ArtifactNotFound", Culture)!;
    public static string ArtifactFileMissing => ResourceManager.GetString("ArtifactFileMissing", Culture)!;
    public static string RetryPreview => ResourceManager.GetString("RetryPreview", Culture)!;
    public static string EditConnection => ResourceManager.GetString("EditConnection", Culture)!;
    public static string AdminEmpty => ResourceManager.GetString("AdminEmpty", Culture)!;
    public static string Disabled => ResourceManager.GetString("Disabled", Culture)!;

    public static global::System.Resources.ResourceManager ResourceManager { get; } = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.CiIntegrationRes", typeof(CiIntegrationRes).Assembly);
}
