/*
 * Saves four AI feature flags as text through AdminDatabaseSettingsManager and reads them back
 * into an AiSettings object. Load starts from a new AiSettings and sets only the flags whose
 * stored text parses as a bool. Store writes every flag and then calls ApplyTo, so the runtime
 * target gets the values read back from storage.
 */
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed class AiFeatureSettingsStore : IAiFeatureSettingsStore
    {
    /// <summary>
    /// Stored keys are this prefix plus the flag name, for example "AI.Enabled".
    /// </summary>
    private const string Prefix = "AI.";

    public AiSettings Load()
        {
        AiSettings settings = new();
        ApplyStoredValue("Enabled", value => settings.Enabled = value);
        ApplyStoredValue("ExternalEgressEnabled", value => settings.ExternalEgressEnabled = value);
        ApplyStoredValue("ContentLoggingEnabled", value => settings.ContentLoggingEnabled = value);
        ApplyStoredValue("PerRequestProfileOverrideEnabled", value => settings.PerRequestProfileOverrideEnabled = value);
        return settings;
        }

    public void ApplyTo( IAiSettings target )
        {
        ArgumentNullException.ThrowIfNull(target);
        AiSettings settings = Load();
        target.Enabled = settings.Enabled;
        target.ExternalEgressEnabled = settings.ExternalEgressEnabled;
        target.ContentLoggingEnabled = settings.ContentLoggingEnabled;
        target.PerRequestProfileOverrideEnabled = settings.PerRequestProfileOverrideEnabled;
        }

    public void Store( AiSettings source, IAiSettings runtimeTarget )
        {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(runtimeTarget);

        AdminDatabaseSettingsManager.SetValue(Prefix + "Enabled", source.Enabled.ToString());
        AdminDatabaseSettingsManager.SetValue(Prefix + "ExternalEgressEnabled", source.ExternalEgressEnabled.ToString());
        AdminDatabaseSettingsManager.SetValue(Prefix + "ContentLoggingEnabled", source.ContentLoggingEnabled.ToString());
        AdminDatabaseSettingsManager.SetValue(Prefix + "PerRequestProfileOverrideEnabled", source.PerRequestProfileOverrideEnabled.ToString());
        // Reloads from storage instead of copying source, so the runtime target matches what was
        // persisted.
        ApplyTo(runtimeTarget);
        }

    private static void ApplyStoredValue( string name, Action<bool> apply )
        {
        string stored = AdminDatabaseSettingsManager.GetValue(Prefix + name);
        // bool.TryParse reads the "True"/"False" text written by Store, ignoring case; a missing
        // or invalid value keeps the default.
        if(bool.TryParse(stored, out bool value))
            apply(value);
        }
    }
