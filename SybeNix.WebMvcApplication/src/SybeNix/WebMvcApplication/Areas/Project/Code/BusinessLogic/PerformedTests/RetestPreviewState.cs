/*
 * Per-user preview state for building a retest run, tying a project and user to an analysis plus
 * the selected and required items and any run created from it.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed class RetestPreviewState(Guid projectId, int userId, RetestAnalysis analysis)
{
    public Guid ProjectId { get; } = projectId;
    public int UserId { get; } = userId;
    public RetestAnalysis Analysis { get; private set; } = analysis;
    public Guid? ReleaseReportId { get; init; }
    /// <summary>
    /// No default is assigned, so this stays null unless an object initializer sets it.
    /// </summary>
    public IReadOnlyDictionary<int, int> ReadyResultsByTemplate { get; init; }
    public Guid CreationId { get; init; } = Guid.NewGuid();
    public int[] Selected { get; set; } = [];
    public int[] Required { get; set; } = [];
    public bool AcceptOldTemplate { get; set; }
    public int? CreatedRunId { get; set; }
    public string? Environment { get; set; }

    public bool BelongsTo(Guid projectId, int userId) => ProjectId == projectId && UserId == userId;

    public bool Refresh(RetestAnalysis current)
    {
        // On a token mismatch the stored analysis is kept and false is returned.
        if (current.ComparisonToken != Analysis.ComparisonToken) return false;
        Analysis = current;
        return true;
    }
}
