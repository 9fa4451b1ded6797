/*
 * Describes one release-context link selector: a label, an id and name, its options, and whether
 * the user may manage them.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed record ProjectReleaseContextLinkSelectViewModel(
    string Label,
    string Id,
    string Name,
    IReadOnlyList<ProjectReleaseContextOptionViewModel> Options,
    bool CanManage)
{
    /// <summary>
    /// Redeclaring the positional properties with init accessors replaces the generated ones, and
    /// each is initialised from the matching constructor parameter.
    /// </summary>
    public string Label { get; init; } = Label;
    public string Id { get; init; } = Id;
    public string Name { get; init; } = Name;
    public IReadOnlyList<ProjectReleaseContextOptionViewModel> Options { get; init; } = Options;
    public bool CanManage { get; init; } = CanManage;
}
