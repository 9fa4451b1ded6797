/*
 * Bundles the editor form with project choices, mail availability and an optional error.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

internal sealed record ScheduleEditorPage(
    ScheduleEditorInput Form,
    IReadOnlyList<ScheduleOption> Projects,
    bool MailAvailable,
    string? Error);
