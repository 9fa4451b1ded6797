/*
 * Immutable value linking an external case ID to a planned variant ID and result definition ID.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

public sealed record AutomationImportMapping(
    string ExternalCaseId,
    int PlannedVariantId,
    int ResultDefinitionId);
