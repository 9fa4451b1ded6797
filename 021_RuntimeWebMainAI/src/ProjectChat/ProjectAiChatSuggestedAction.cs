namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// Arguments map argument names to string values; the two flags mark whether a provider request or
/// user confirmation is required.
/// </summary>
public sealed record ProjectAiChatSuggestedAction(
    string ActionId,
    string CapabilityId,
    ProjectAiChatSuggestedActionMode Mode,
    string Label,
    string? Description,
    IReadOnlyDictionary<string, string> Arguments,
    bool RequiresProviderRequest,
    bool RequiresConfirmation)
{
    public string Id => ActionId;
}
