/*
 * Request and result records for paging through change-impact sources and results: requests carry
 * Skip and Take, defaulting to 0 and 50, and a returned page echoes both along with a HasMore
 * flag.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeImpact
{
	public sealed record ChangeImpactSourceOptionsRequest(
		string SourceType,
		string? Query = null,
		int Skip = 0,
		int Take = 50);

	public sealed record ChangeImpactSourceOption(
		string SourceType,
		string SourceID,
		string Title,
		bool Archived);

	public sealed record ChangeImpactSourceOptionsPage(
		ChangeImpactSourceOption[] Items,
		int Skip,
		int Take,
		bool HasMore);

	public sealed record ChangeImpactRequest(
		string SourceType,
		string SourceID,
		Guid? BaselineID = null,
		string? Query = null,
		string? Context = null,
		int Skip = 0,
		int Take = 50);
}
