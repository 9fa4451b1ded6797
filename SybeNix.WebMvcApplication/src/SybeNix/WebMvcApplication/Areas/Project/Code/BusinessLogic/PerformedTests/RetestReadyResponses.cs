/*
 * Response records for results ready for retest, each tied to its plan, run, planned case, variant
 * and linked tickets.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record RetestReadyTicket(int LinkId, string DisplayId, string State);

public sealed record RetestReadyItem(
    int PlanId,
    int RunId,
    string RunName,
    int PlannedCaseId,
    int VariantId,
    int ResultId,
    string Title,
    bool CanCreate,
    IReadOnlyList<RetestReadyTicket> TicketLinks);
