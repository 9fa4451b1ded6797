using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
  /// <summary>One page of retest readiness plus whether provider refresh is incomplete.</summary>
  internal sealed record RetestReadinessPage(IReadOnlyList<RetestReadyItem> Items, bool RefreshIncomplete);
}
