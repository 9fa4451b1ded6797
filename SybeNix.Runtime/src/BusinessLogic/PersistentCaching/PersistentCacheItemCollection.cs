/*
 * Holds PersistentCacheItem objects, and the copying constructor orders them by ascending ID.
 */
using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.PersistentCaching
{
	public class PersistentCacheItemCollection : DBObjectCollectionBase<PersistentCacheItem>
	{
		public PersistentCacheItemCollection()
		{
		}

		public PersistentCacheItemCollection(IEnumerable<PersistentCacheItem> collection)
			: base(collection, true)
		{
			// Sorting makes the order independent of the input's order.
			this.Sort((a, b) => a.ID.CompareTo(b.ID));
		}
	}
}
