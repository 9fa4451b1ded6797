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

    /// <summary>
    /// An action by its callers' names: one that requests live data is sent back as a new provider request, and
    /// one that would write waits for the user's approval, so it requires the user's confirmation. Internal, so
    /// that JSON reads an action through the record's own constructor.
    /// </summary>
    internal ProjectAiChatSuggestedAction(string ActionId, string CapabilityId, ProjectAiChatSuggestedActionMode Mode,
        string Label, string? Description, IEnumerable<KeyValuePair<string, string>> Arguments, bool RequestsLiveData,
        bool RequiresWriteApproval)
        : this(ActionId, CapabilityId, Mode, Label, Description, new Dictionary<string, string>(Arguments), RequestsLiveData,
            RequiresWriteApproval)
    {
    }
}
