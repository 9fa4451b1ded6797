/*
 * List of DBObjectBase items of any derived type, offering only the constructors of List<T>.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public class DBObjectBaseCollection : List<DBObjectBase>
{
	public DBObjectBaseCollection()
	{
	}
	public DBObjectBaseCollection(int capacity) : base(capacity)
	{
	}
	public DBObjectBaseCollection(IEnumerable<DBObjectBase> collection)
		: base(collection)
	{
	}
}
