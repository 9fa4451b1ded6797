using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Staging-Ergebnis des Requirement-Word-Imports: Ticket auf den staged Baum oder Bus-Fehlercode.</summary>
/// <param name="ErrorCode">Oeffentlicher Fehlercode fuer fehlgeschlagene Stufen oder null bei Erfolg.</param>
/// <param name="Ticket">Staging-Ticket — nur bei Erfolg gesetzt.</param>
public sealed record AiActionRequirementWordImportStageResult(
    RuntimeWebMain.AI.Actions.AiActionErrorCode? ErrorCode,
    AiActionAttachmentTicket? Ticket)
{
    /// <summary>True wenn der Import gestaget wurde.</summary>
    public bool IsSuccess => ErrorCode is null && Ticket is not null;
}
