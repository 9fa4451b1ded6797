/*
 * Carries the edited fields of one release context: id, revision, title, kind, status, optional
 * dates, and the linked test plan, test run and requirement ids.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReleaseContextSaveRequest
{
    public Guid Id { get; set; }
    public long Revision { get; set; }
    public string Title { get; set; } = null!;
    public int Kind { get; set; }
    public int Status { get; set; }
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
    public string? ExternalReference { get; set; }
    /// <summary>
    /// The three id arrays default to empty, so an absent list reads as zero links rather than
    /// null.
    /// </summary>
    public int[] TestPlanIds { get; set; } = Array.Empty<int>();
    public int[] TestRunIds { get; set; } = Array.Empty<int>();
    public int[] RequirementIds { get; set; } = Array.Empty<int>();
}
