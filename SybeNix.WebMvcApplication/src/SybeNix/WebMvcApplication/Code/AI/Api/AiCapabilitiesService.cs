using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;

namespace SybeNix.WebMvcApplication.Code.AI.Api;

/// <summary>
/// Describes what the AI foundation offers a caller for one scenario: the configured limits and,
/// when the scenario resolves to a usable profile, that profile's kind, data zone and capabilities.
/// </summary>
public sealed class AiCapabilitiesService(IAiSettings settings, IAiScenarioResolver scenarioResolver)
{
    public async Task<AiFoundationCapabilitiesModel> GetAsync(string scenarioId, AiRequestContext context, CancellationToken cancellationToken)
    {
        var model = new AiFoundationCapabilitiesModel
        {
            IsEnabled = settings.Enabled,
            MaximumMessages = settings.MaximumMessages,
            MaximumContentPartsPerMessage = settings.MaximumContentPartsPerMessage,
            MaximumAttachmentBytes = settings.MaximumAttachmentBytes,
            MaximumOutputTokens = settings.MaximumOutputTokens,
            ScenarioId = scenarioId
        };
        if (!settings.Enabled || string.IsNullOrWhiteSpace(scenarioId))
            return model;

        AiScenarioResolution? resolution = await scenarioResolver.ResolveAsync(scenarioId, null, context, cancellationToken);
        if (resolution is null)
            return model;
        model.IsScenarioAvailable = true;
        model.ProfileId = resolution.Profile.ProfileId;
        model.ProviderKind = resolution.Profile.ProviderKind;
        model.DataZone = resolution.Profile.DataZone;
        model.ProviderCapabilities = resolution.Profile.ConfiguredCapabilities;
        return model;
    }
}
