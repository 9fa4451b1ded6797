namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>Pairs the result code of a quick-test row with its row plan.</summary>
internal sealed record QuickTestRowPreparation(
    QuickTestResultCode Code,
    QuickTestRowPlan Plan);
