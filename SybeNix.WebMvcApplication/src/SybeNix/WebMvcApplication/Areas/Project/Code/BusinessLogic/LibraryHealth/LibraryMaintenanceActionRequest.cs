using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth
{
    /// <summary>
    /// Every id defaults to 0, so a finding can set only the ids that apply to its kind and leave
    /// the rest at 0.
    /// </summary>
    public sealed record LibraryMaintenanceFinding(
        int CaseId = 0,
        int VariantId = 0,
        int ResultId = 0,
        int PlannedCaseId = 0,
        int PlanId = 0,
        int RunId = 0);

    public sealed record LibraryMaintenanceActionRequest
    {
        public string Action { get; init; } = "";
        public string Tab { get; init; }
        /// <summary>
        /// Defaults to an empty array, so an omitted list gives zero findings instead of null.
        /// </summary>
        public LibraryMaintenanceFinding[] Findings { get; init; } = Array.Empty<LibraryMaintenanceFinding>();
        public int PlanId { get; init; }
        public int RunId { get; init; }
        public string Environment { get; init; }
        public int TesterId { get; init; }
        public bool AcceptOldTemplate { get; init; }
        public string Fingerprint { get; init; }
        public Guid RequestId { get; init; }
    }

    public sealed record LibraryMaintenanceContext(int PlanId, int RunId, string Title);

    public sealed record LibraryMaintenancePerson(int Id, string Title);

    public sealed record LibraryMaintenanceOptions(
        LibraryMaintenanceContext[] Contexts,
        LibraryMaintenancePerson[] Testers,
        string[] Environments,
        string Environment,
        int TesterId,
        int PlanId,
        int RunId);

    /// <summary>
    /// Index gives the position of the skipped item within the findings the request sent.
    /// </summary>
    public sealed record LibraryMaintenanceSkipped(int Index, string Reason);
}
