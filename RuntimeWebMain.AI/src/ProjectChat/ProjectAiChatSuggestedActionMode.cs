namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Execution mode of one UI-only suggested action.</summary>
public enum ProjectAiChatSuggestedActionMode
{
    /// <summary>Pure client-local drill-down of already validated source data. No HTTP request, no provider call, and no audit record.</summary>
    Local = 1,
    /// <summary>Bounded read-only WebServer/WMS query as a NEW question, declaring its qualified intent and optional validated filters. The answering intent may be GARRAVIO-own for navigation toward a workbench; that intent renders a navigation card and carries no clickable answer fields.</summary>
    Navigation = 2,
    /// <summary>Full semantic interpretation through the existing project chat service. The result remains a review artifact.</summary>
    ProviderQuestion = 3,
    /// <summary>The follow-up question sent as a provider request: the same mode as ProviderQuestion.</summary>
    ProviderRequest = ProviderQuestion,
    WorkbenchAction = 5
}
