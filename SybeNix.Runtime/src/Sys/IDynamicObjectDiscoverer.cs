/*
 * Loads a DBObjectBase given its ID and table name.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.Sys
{
	public interface IDynamicObjectDiscoverer
	{
		DBObjectBase LoadDynamicDBObject(int id, string tableName);
	}
}
