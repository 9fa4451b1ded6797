using System;

namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a TFS stored query.
    /// </summary>
    public interface ITfsStoredQuery
    {
        /// <summary>
        /// Get name of the query.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get the query GUID.
        /// </summary>
        Guid QueryGuid { get; }

        /// <summary>
        /// Get the query text.
        /// </summary>
        string QueryText { get; }
    }
}
