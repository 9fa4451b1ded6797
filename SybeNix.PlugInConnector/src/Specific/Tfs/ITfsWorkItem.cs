using System;

namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Describe a project work item inside TFS.
    /// </summary>
    public interface ITfsWorkItem
    {
        /// <summary>
        /// Get the ID of this work item.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The title of the work item.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// The state of the item.
        /// </summary>
        string State { get; }

        /// <summary>
        /// Get the type.
        /// </summary>
        ITfsWorkItemType Type { get; }

        /// <summary>
        /// Get all work item fields.
        /// </summary>
        ITfsField[] Fields { get; }

        /// <summary>
        /// Get a field by name.
        /// </summary>
        /// <param name="name">The field name.</param>
        /// <returns>Return a field or <c>null</c> if not found.</returns>
        ITfsField GetFieldByName (string name);
    }
}
