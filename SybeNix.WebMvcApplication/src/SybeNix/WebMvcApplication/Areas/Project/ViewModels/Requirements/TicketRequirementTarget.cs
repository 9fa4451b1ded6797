/*
 * Names one import target by integer id and title.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed record TicketRequirementTarget(
    int Id,
    string Title);
