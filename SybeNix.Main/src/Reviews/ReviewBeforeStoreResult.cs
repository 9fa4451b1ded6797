/*
 * Carries an item's review state captured before storing, for later comparison.
 */
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.Main.Reviews;

public sealed class ReviewBeforeStoreResult
{
	public ReviewItemState? BeforeState { get; set; }
}
