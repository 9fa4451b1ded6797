namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
  /// <summary>Clickable work item attached to a retest result.</summary>
  public sealed record RetestReferenceTicket(string DisplayId, string Url);
}
