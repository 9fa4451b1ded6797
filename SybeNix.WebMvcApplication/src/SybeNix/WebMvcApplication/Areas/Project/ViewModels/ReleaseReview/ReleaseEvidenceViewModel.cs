/*
 * Mutable models for capturing release evidence. ReleaseEvidenceViewModel holds a report's
 * identity and revision, age limits, defect state, criticality and comment, and can nest a
 * ReleaseOverviewViewModel. The nested model carries the overview report, its risk assessment,
 * snapshot references, the review selection and the acceptance decision. Each level has its own
 * error text.
 */
using System.Text.Json.Serialization;
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

// ViewModel: report identity and Overview inputs, not HTTP snapshot/comparison requests.
public sealed class ReleaseEvidenceViewModel
{
    public Guid ReportId { get; set; }
    public long Revision { get; set; }
    public int ReferenceId { get; set; }
    /// <summary>
    /// Defaults to 30 days unless set, while DefectMaximumAgeDays below defaults to 7.
    /// </summary>
    public int TestMaximumAgeDays { get; set; } = 30;
    public int DefectMaximumAgeDays { get; set; } = 7;
    public string SourceFingerprint { get; set; } = "";
    /// <summary>
    /// Read from the clock when the instance is created, so an unset value holds construction time
    /// rather than a fixed constant.
    /// </summary>
    public DateTime ObservedUtc { get; set; } = DateTime.UtcNow;
    public ProjectReleaseDefectState State { get; set; }
    public ProjectReleaseDefectCriticality Criticality { get; set; }
    public string Comment { get; set; } = "";
    public ReleaseOverviewViewModel? Overview { get; set; }
    public string? Error { get; set; }
}

// ViewModel: optional current or historical Overview context for evidence capture.
public sealed class ReleaseOverviewViewModel
{
    public bool CanManageEvidence { get; set; }
    public Guid ReportId { get; set; }
    /// <summary>
    /// System.Text.Json skips this property both when writing and when reading, so the plan ids
    /// never travel with the serialized model.
    /// </summary>
    [JsonIgnore]
    public int[] ReplanPlanIds { get; set; } = [];
    public DateTime ExpiresUtc { get; set; }
    public ProjectReleaseOverviewReport? Report { get; set; }
    public ProjectReleaseOverviewRiskAssessment? RiskAssessment { get; set; }
    public Guid? BaselineSnapshotId { get; set; }
    public Guid? SnapshotId { get; set; }
    public string ProjectTitle { get; set; } = string.Empty;
    /// <summary>
    /// Starts as a fresh instance, so it is not null unless null is assigned.
    /// </summary>
    public ReleaseReviewViewModel Selection { get; set; } = new();
    public ReleaseAcceptanceDecision? Decision { get; set; }
    public long DecisionRevision { get; set; }
    public bool DecisionChanged { get; set; }
    public bool HistoricalCopy { get; set; }
    public string? Error { get; set; }
}
