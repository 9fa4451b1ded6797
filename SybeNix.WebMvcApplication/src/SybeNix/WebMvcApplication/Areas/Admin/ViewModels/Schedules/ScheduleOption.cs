namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Schedules;

/// <summary>
/// An id and a name for a selector.
/// </summary>
internal sealed record ScheduleOption(string Id, string Name);
