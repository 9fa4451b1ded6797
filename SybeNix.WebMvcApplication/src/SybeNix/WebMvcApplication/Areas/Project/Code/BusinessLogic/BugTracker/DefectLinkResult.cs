/*
 * Holds the outcome of executing a defect link plan, with the same shape as the plan, where
 * Changed takes the place of the plan's IsChanged.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;


/// <summary>
/// The outcome of executing a <see cref="DefectLinkPlan"/>.
/// </summary>
public sealed record DefectLinkResult(
  DefectLinkCode                          Code,
  DefectLinkOwner                         Owner,
  Runtime.Code.BusinessLogic.BugTracker.BugTrackerItem Link,
  DefectLinkIssue                         Issue,
  bool                                    Changed)
{
  /// <summary>
  /// Only DefectLinkCode.Succeeded counts as success; any other code yields false.
  /// </summary>
  public bool IsSuccess => this.Code == DefectLinkCode.Succeeded;
}
