namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;


/// <summary>
/// A pure-data record capturing what would be created or changed by a
/// "link defect" action.
/// </summary>
public sealed record DefectLinkPlan(
  DefectLinkCode            Code,
  DefectLinkOwner           Owner,
  Runtime.Code.BusinessLogic.BugTracker.BugTrackerItem Link,
  DefectLinkIssue           Issue,
  bool                      IsChanged)
{
  /// <summary>
  /// Only the Succeeded code counts as success, so IsChanged may still be true or false on a failed
  /// plan; callers must check this first.
  /// </summary>
  public bool IsSuccess => this.Code == DefectLinkCode.Succeeded;
}
