/*
 * Carries the data for the ticket import page: the source name, the possible targets, and which
 * document and filter options are offered.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed record TicketRequirementImportPage(
    string SourceName,
    IReadOnlyList<TicketRequirementTarget> Targets,
    bool CanCreateDocument,
    bool CanFilterIssueType,
    bool CanFilterSprint,
    bool CanFilterIterationPath);
