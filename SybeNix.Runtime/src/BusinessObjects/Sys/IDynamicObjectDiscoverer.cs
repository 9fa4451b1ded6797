namespace SybeNix.Runtime.Code.BusinessObjects.Sys
{
	/// <summary>
	/// Defines interface for a DynamicObjectDiscoverer.
	/// </summary>
    public interface IDynamicObjectDiscoverer
    {
        /// <summary>
        /// Loads a properties of a certain type, based on the
        /// tablename.
        /// </summary>
        /// <param name="id">ID of the instance.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>DBObject.</returns>
        Base.DBObjectBase LoadDynamicDBObject(int id, string tableName);
    }
}
