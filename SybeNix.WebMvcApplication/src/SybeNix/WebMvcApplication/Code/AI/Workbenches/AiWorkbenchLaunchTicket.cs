using RuntimeWebMain.AI.Context;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

/// <summary>
/// Payload carried inside a launch ticket; it is serialized to JSON as a whole, so renaming members
/// changes the ticket format.
/// </summary>
public sealed record AiWorkbenchLaunchTicket(
    string CapabilityId,
    string ProjectReference,
    string UserReference,
    ProjectAiContextEnvelope Context,
    string ScopeCaption,
    AiDataZone DataZone,
    Guid? SourceChatId,
    Guid? SourceTurnId)
{
    /// <summary>
    /// A ticket not launched from a chat turn (internal, so the serializers keep the one public
    /// constructor).
    /// </summary>
    internal AiWorkbenchLaunchTicket(string CapabilityId, string ProjectReference, string UserReference,
        ProjectAiContextEnvelope Context, string ScopeCaption, AiDataZone DataZone)
        : this(CapabilityId, ProjectReference, UserReference, Context, ScopeCaption, DataZone, null, null)
    {
    }
}
