/*
 * Holds the outcome of one planning attachment stage and translates its service code into a public
 * bus error code.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Ergebnis einer der drei Planungs-Anhang-Stufen (ORD-27).</summary>
public sealed record AiActionPlanningAttachmentStageResult(
    PlanningAttachmentCode Code,
    string Message,
    AiActionAttachmentTicket? Ticket)
{
    /// <summary>
    /// A Success code without a ticket still counts as a failure.
    /// </summary>
    public bool IsSuccess => Code == PlanningAttachmentCode.Success && Ticket is not null;

    /// <summary>
    /// Denied maps to TargetDenied and either not-found code maps to TargetNotFound; every other
    /// code, Success included, maps to Unknown.
    /// </summary>
    public RuntimeWebMain.AI.Actions.AiActionErrorCode ActionErrorCode => Code switch
    {
        PlanningAttachmentCode.Denied => RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetDenied,
        PlanningAttachmentCode.TargetNotFound or PlanningAttachmentCode.AttachmentNotFound =>
            RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound,
        _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.Unknown,
    };
}
