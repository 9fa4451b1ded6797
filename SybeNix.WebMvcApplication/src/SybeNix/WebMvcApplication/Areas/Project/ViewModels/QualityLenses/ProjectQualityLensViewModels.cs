/*
 * Data carriers for project quality lens pages: an index model listing lenses with a chat link, a
 * detail model bundling a lens definition, the viewer's snapshot, edit and publish flags and the
 * URLs its actions post to, and two request bodies for capturing a flight milestone and creating a
 * lens from a chat turn.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.QualityLenses;

public sealed class ProjectQualityLensIndexViewModel {
    public string ProjectName { get; init; } = string.Empty;
    public IReadOnlyList<QualityLensListItem> Lenses { get; init; } = Array.Empty<QualityLensListItem>();
    public string ChatUrl { get; init; } = string.Empty;
}

public sealed class ProjectQualityLensDetailViewModel {
    /// <summary>
    /// No default is given, so whoever builds the model must set this and the snapshot.
    /// </summary>
    public QualityLensDefinition Definition { get; init; }
    public string RefreshUrl { get; init; } = string.Empty;
    public QualityLensSnapshot ViewerSnapshot { get; init; }
    public bool CanEdit { get; init; }
    public string ActionPrepareUrl { get; init; } = string.Empty;
    public string ActionCommitUrl { get; init; } = string.Empty;
    public bool CanPublishProjectLens { get; init; }
    public string FlightTimelineUrl { get; init; } = string.Empty;
    public string FlightCaptureUrl { get; init; } = string.Empty;
}

public sealed class ProjectQualityFlightCaptureRequest {
    public QualityFlightMilestone Milestone { get; init; }
    public string Name { get; init; } = string.Empty;
    public string IdempotencyKey { get; init; } = string.Empty;
}

public sealed class ProjectQualityLensFromTurnRequest {
    public Guid ChatId { get; init; }
    public Guid TurnId { get; init; }
    /// <summary>The source turn by its number in the chat store (prepare-from-turn).</summary>
    public int SourceTurnId { get; init; }
    public string Title { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to project visibility when the request omits it.
    /// </summary>
    public QualityLensVisibility Visibility { get; init; } = QualityLensVisibility.Project;
    public string IdempotencyKey { get; init; } = string.Empty;
}
