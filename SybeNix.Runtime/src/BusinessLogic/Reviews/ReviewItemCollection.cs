/*
 * A collection of review items. Building it from a sequence makes it read-only and sorts it by
 * object, newest first.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews;

public class ReviewItemCollection : DBObjectCollectionBase<ReviewItem>
{
	public ReviewItemCollection()
	{
	}

	public ReviewItemCollection(IEnumerable<ReviewItem> collection)
		: base(collection, readOnly: true)
	{
		Sort();
	}
}
