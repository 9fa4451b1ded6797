/*
 * Keeps the tenant's AI chat memory configuration as one JSON document under a fixed admin setting
 * key. GetConfiguration reads and deserializes it, then checks it against the memory policy. An
 * empty value, invalid JSON or values the policy rejects all produce a default configuration, and
 * the last two also log a warning. GetEffectiveLimits passes the loaded configuration and the
 * provider's context-token maximum to the policy's Resolve. StoreConfiguration validates before
 * serializing, so if validation throws, nothing is written.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>Persists tenant AI chat memory and context-composition settings.</summary>
public sealed class ProjectAiChatMemorySettingsService
{
    /// <summary>Stable key for the serialized configuration document.</summary>
    public const string SettingsKey = "AiProjectChatMemoryConfigurationV1";

    /// <summary>
    /// With no naming policy set, JSON property names are written exactly as the C# names and must
    /// match them case-sensitively on read.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = false
    };

    private readonly ILogger<ProjectAiChatMemorySettingsService> logger;

    /// <summary>Creates the settings service.</summary>
    public ProjectAiChatMemorySettingsService(ILogger<ProjectAiChatMemorySettingsService> logger)
        => this.logger = logger;

    /// <summary>Returns valid persisted settings or conservative automatic bounds after recoverable invalidity.</summary>
    public ProjectAiChatMemoryConfiguration GetConfiguration()
    {
        var raw = AdminDatabaseSettingsManager.GetValue(SettingsKey);
        if (string.IsNullOrWhiteSpace(raw))
        {
            // A missing or whitespace-only setting is not an error and gives the
            // default-constructed configuration.
            return new();
        }

        try
        {
            // The JSON literal null deserializes to null, which is replaced by a default
            // configuration before validation.
            var configuration = JsonSerializer.Deserialize<ProjectAiChatMemoryConfiguration>(raw, JsonOptions)
                ?? new ProjectAiChatMemoryConfiguration();
            ProjectAiChatMemoryPolicy.Validate(configuration);
            return configuration;
        }
        catch (JsonException exception)
        {
            // The exception is logged and defaults are returned instead of propagating the error.
            logger.LogWarning(exception,
                "Die gespeicherte KI-Chat-Kontextkonfiguration ist kein gültiges JSON. Automatische Standardwerte werden verwendet.");
            return new();
        }
        catch (ArgumentException exception)
        {
            logger.LogWarning(exception,
                "Die gespeicherte KI-Chat-Kontextkonfiguration enthält ungültige Werte. Automatische Standardwerte werden verwendet.");
            return new();
        }
    }

    /// <summary>Resolves exactly the persisted settings relative to the selected runtime provider.</summary>
    public ProjectAiChatMemoryLimits GetEffectiveLimits(int? providerMaximumContextTokens)
        => ProjectAiChatMemoryPolicy.Resolve(GetConfiguration(), providerMaximumContextTokens);

    /// <summary>Validates and stores the whole configuration as one transactional document.</summary>
    public void StoreConfiguration(ProjectAiChatMemoryConfiguration configuration)
    {
        // Validation runs before the write, so a rejected configuration leaves the stored value
        // unchanged.
        ProjectAiChatMemoryPolicy.Validate(configuration);
        AdminDatabaseSettingsManager.SetValue(
            SettingsKey,
            JsonSerializer.Serialize(configuration, JsonOptions));
    }
}
