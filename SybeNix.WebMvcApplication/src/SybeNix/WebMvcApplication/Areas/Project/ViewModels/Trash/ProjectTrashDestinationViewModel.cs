using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;

/// <summary>Provides destination choices for one Trash restore action.</summary>
/// <param name="Id">Trash row identifier.</param>
/// <param name="Title">Trash row title.</param>
/// <param name="Search">Current destination search text.</param>
/// <param name="Options">Matching destination folders.</param>
/// <param name="Error">Optional user-facing request error.</param>
/// <param name="LimitReached">Whether additional matches were not loaded.</param>
public sealed record ProjectTrashDestinationViewModel(
    Guid Id,
    string Title,
    string Search,
    IReadOnlyList<ProjectTrashDestinationOption> Options,
    string Error,
    bool LimitReached);
