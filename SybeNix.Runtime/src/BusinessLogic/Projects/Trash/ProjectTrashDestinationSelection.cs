using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

/// <summary>Carries one restore preview and its explicit recovery choices.</summary>
public sealed record ProjectTrashDestinationSelection(
    ProjectTrashEntrySummary Entry,
    IReadOnlyList<ProjectTrashDestinationOption> Options,
    bool LimitReached
);

/// <summary>Identifies a visible project for restoring trash.</summary>
public sealed record ProjectTrashDestinationOption(string Kind, int Id, Guid? UniqueId, string Title);

/// <summary>Carries the confirmed restore owner in the client/server API.</summary>
public sealed record ProjectTrashRestorePreview(
    ProjectTrashEntrySummary Entry,
    ProjectTrashDestinationOption Destination
);
