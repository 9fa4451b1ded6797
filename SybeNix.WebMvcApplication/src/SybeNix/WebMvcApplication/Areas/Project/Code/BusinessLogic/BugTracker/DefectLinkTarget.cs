namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;


/// <summary>
/// A pure-data record carrying just the presentation-relevant fields of a
/// <see cref="DefectLinkOwner"/> — kind, id, title, path, and the existing
/// link count — without the live object references.
/// </summary>
public sealed record DefectLinkTarget(
  string Kind,
  int    Id,
  string Title,
  string Path,
  int    LinkCount);
