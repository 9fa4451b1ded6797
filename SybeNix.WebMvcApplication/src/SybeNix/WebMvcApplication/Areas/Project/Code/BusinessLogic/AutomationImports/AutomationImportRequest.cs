/*
 * Carries one import of automation XML into a test run, with optional source and build ids and the
 * case mappings to apply.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

public sealed record AutomationImportRequest(
    Guid ImportId,
    int TestRunId,
    string Xml,
    string? Source,
    string? BuildId,
    IReadOnlyList<AutomationImportMapping> Mappings)
{
    public bool UseProjectMappings { get; init; }
}
