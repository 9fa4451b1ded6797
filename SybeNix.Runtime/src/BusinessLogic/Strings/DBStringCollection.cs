/*
 * Holds DBString objects. The enumerable constructor passes true to the base, then sorts the items
 * by ascending ID.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Strings;

public class DBStringCollection : DBObjectCollectionBase<DBString>
{
	public DBStringCollection()
	{
	}

	public DBStringCollection(IEnumerable<DBString> collection)
		: base(collection, true)
	{
		Sort((a, b) => a.ID.CompareTo(b.ID));
	}
}
