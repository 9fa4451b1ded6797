/*
 * Wraps the outcome of one requirement attachment stage and translates the service code into the
 * bus error code for failed stages. A disabled requirements feature is reported the same way as a
 * denial, so callers see TargetDenied for both.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Ergebnis einer der drei Requirement-Anhang-Stufen (ORD-27).</summary>
/// <param name="Code">Erstelle-Code des jeweiligen BusinessLogic-Services.</param>
/// <param name="Message">Klartext-Antwort.</param>
/// <param name="Ticket">Download-Ticket — nur bei Erfolg gesetzt.</param>
public sealed record AiActionRequirementAttachmentStageResult(
    RequirementAttachmentCode Code,
    string Message,
    AiActionAttachmentTicket? Ticket)
{
    /// <summary>
    /// Both conditions must hold, so a Success code with a null ticket is still treated as a
    /// failure.
    /// </summary>
    public bool IsSuccess => Code == RequirementAttachmentCode.Success && Ticket is not null;

    /// <summary>Bus-Fehlercode fuer fehlgeschlagene Stufen.</summary>
    public RuntimeWebMain.AI.Actions.AiActionErrorCode ActionErrorCode => Code switch
    {
        RequirementAttachmentCode.RequirementsDisabled or RequirementAttachmentCode.Denied =>
            RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetDenied,
        RequirementAttachmentCode.OwnerNotFound or RequirementAttachmentCode.AttachmentNotFound =>
            RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound,
        _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.Unknown,
    };
}
