/*
 * Carries the id and revision number that identify one release context to delete.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReleaseContextDeleteRequest
{
    public Guid Id { get; set; }
    public long Revision { get; set; }
}
