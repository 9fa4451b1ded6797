using BugTrackerApi.Common.Objects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;


/// <summary>
/// A snapshot of the <see cref="DorbevanIssue"/> a defect link refers to.
/// </summary>
public sealed record DefectLinkIssue(
  int      IssueId,
  string   AlternativeIssueId,
  string   DisplayId,
  string   State,
  DorbevanIssue Source);
