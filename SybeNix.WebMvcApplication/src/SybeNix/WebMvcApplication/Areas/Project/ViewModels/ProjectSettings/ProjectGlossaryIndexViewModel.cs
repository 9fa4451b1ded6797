/*
 * Carries what a glossary settings page renders: permission and validity flags, a revision number,
 * the entry list, an optional editor and any conflicting aliases. Both lists start as empty arrays
 * rather than null.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectGlossaryIndexViewModel
{
    public bool CanManage { get; init; }

    public bool StoredDocumentIsValid { get; init; }

    public bool RequestedEditorNotFound { get; init; }

    public long Revision { get; init; }

    public IReadOnlyList<ProjectGlossaryListItemViewModel> Entries { get; init; } =
        Array.Empty<ProjectGlossaryListItemViewModel>();

    public ProjectGlossaryEditViewModel? Editor { get; init; }

    public IReadOnlyList<string> ConflictAliases { get; init; } = Array.Empty<string>();
}
