/*
 * Immutable records describe a parent with its title, path and link flag, plus the list of items
 * attached to it.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker
{
   /// <summary>
   /// Record equality compares Links by reference, so two contexts holding equal but separate lists
   /// are unequal.
   /// </summary>
   public sealed record DefectLinkContext(
      string ParentKind,
      int ParentId,
      string ParentTitle,
      string ParentPath,
      bool CanLink,
      IReadOnlyList<DefectLinkContextItem> Links);

   public sealed record DefectLinkContextItem(
      int Id,
      int IssueId,
      string DisplayId,
      string State,
      string Url);
}
