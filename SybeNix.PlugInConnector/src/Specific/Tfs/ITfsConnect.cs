using System.Windows.Forms;
using SybeNix.PlugInConnector.Common;

namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Connect to a TFS.
    /// </summary>
    public interface ITfsConnect : IPlugInModule
    {
        /// <summary>
        /// Is the TFS enabled?
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Is the our Test Wizard integration enabled?
        /// </summary>
        bool IsTestWizardIntegrationEnabled { get; }

        /// <summary>
        /// Get the communication interface to the TFS plugin.
        /// </summary>
        /// <returns>Return the implementation if available.</returns>
        ITfsPlannedTestCaseResultItemCommunication GetPlannedTestCaseResultItemCommunication ();

        /// <summary>
        /// Is the object for scope is configurable?
        /// </summary>
        /// <remarks>
        /// Return <c>false</c> if you don't know the object.
        /// </remarks>
        /// <param name="scopeElement">The scope object.</param>
        /// <returns>Return <c>true</c> if the object is configurable.</returns>
        bool IsConfigurable (object scopeElement);

        /// <summary>
        /// Get a scope specific configuration summary.
        /// </summary>
        /// <param name="scopeElement">The scope to get the summary for.</param>
        /// <returns>Return the summary or an empty string if nothing is available.</returns>
        string GetUserFriendlyConfigurationSummary (object scopeElement);

        /// <summary>
        /// Is the given scope element already configured?
        /// </summary>
        /// <param name="scopeElement">The scope element.</param>
        /// <returns>Return <c>true</c> if the element is configured otherwise the method returns false.</returns>
        bool IsConfigured (object scopeElement);

        /// <summary>
        /// Configure the plugin for a given element.
        /// </summary>
        /// <param name="owner">Owner UI element.</param>
        /// <param name="scopeElement">Scope element to configure.</param>
        void Configure (IWin32Window owner, object scopeElement);

        /// <summary>
        /// Get a discrete value for a key.
        /// </summary>
        /// <param name="key">The key for this value.</param>
        /// <param name="scopeElement">
        /// Depending on connector implementation: The <see cref="DiscreteTfsItem.IsActive"/> may have
        /// a ScopeElement. If it's not known it should be <c>null</c>.
        /// </param>
        /// <returns>Return the discrete value.</returns>
        object GetDiscreteValue (DiscreteTfsItem key, object scopeElement);

        /// <summary>
        /// Get a list of available projects.
        /// </summary>
        /// <returns>Return all available projects.</returns>
        ITfsProject[] GetProjects ();

        /// <summary>
        /// Get a single project by its name. This turns a project name into the ITfsProject object
        /// that the stored query, work item type and work item lookups need. The contract does not
        /// say what comes back when no project has that name, or how names are matched, so callers
        /// should not rely on either.
        /// </summary>
        ITfsProject GetProject (string projectName);

        /// <summary>
        /// Get a list of available stored queries.
        /// </summary>
        /// <param name="project">
        /// Return stored queries for a given <see cref="ITfsProject"/>. If <c>null</c>
        /// it returns all stored queries.
        /// </param>
        /// <returns>Return list of available stored queries for the given project.</returns>
        ITfsStoredQuery[] GetStoredQueries (ITfsProject project);

        /// <summary>
        /// Get a list of available work item types.
        /// </summary>
        /// <param name="project">
        /// Return work item types for a given <see cref="ITfsProject"/>. If <c>null</c>
        /// it returns all work item types.
        /// </param>
        /// <returns>Return list of available work item types for the given project.</returns>
        ITfsWorkItemType[] GetWorkItemTypes (ITfsProject project);

        /// <summary>
        /// Get all work items by stored query.
        /// </summary>
        /// <param name="project">The project to fetch the query data from.</param>
        /// <param name="storedQuery">The stored query to execute.</param>
        /// <returns>Return all work items for the given query.</returns>
        ITfsWorkItem[] GetWorkItemsByStoredQuery (ITfsProject project, ITfsStoredQuery storedQuery);

        /// <summary>
        /// Get all work items by IDs.
        /// </summary>
        /// <param name="project">The project to fetch the work items from.</param>
        /// <param name="ids">The ids to use.</param>
        /// <returns>Return all work items by the given IDs.</returns>
        ITfsWorkItem[] GetWorkItemsByIDs (ITfsProject project, int[] ids);

        /// <summary>
        /// Get all work items by IDs without a project.
        /// </summary>
        /// <param name="ids">The ids to use.</param>
        /// <returns>Return all work items by the given IDs.</returns>
        ITfsWorkItem[] GetWorkItemsByIDs (int[] ids);

        /// <summary>
        /// Get a single work item by ID.
        /// </summary>
        /// <param name="project">The project to fetch the work item from.</param>
        /// <param name="id">The id to fetch the work item for.</param>
        /// <returns>Return the work item by ID or <c>null</c> if not found.</returns>
        ITfsWorkItem GetWorkItemByID (ITfsProject project, int id);

        /// <summary>
        /// Get a single work item by ID without a project.
        /// </summary>
        /// <param name="id">The id to fetch the work item for.</param>
        /// <returns>Return the work item by ID or <c>null</c> if not found.</returns>
        ITfsWorkItem GetWorkItemByID (int id);

        /// <summary>
        /// Get all work items by title.
        /// </summary>
        /// <param name="project">The project to fetch the work items from.</param>
        /// <param name="title">The title to lookup the work item. Contains-query.</param>
        /// <returns>Return a list of found work items.</returns>
        ITfsWorkItem[] GetWorkItemsByTitle (ITfsProject project, string title);

        /// <summary>
        /// Get all work items by title and type.
        /// </summary>
        /// <param name="project">The project to fetch the work items from.</param>
        /// <param name="title">The title (or part of the title) to use.</param>
        /// <param name="type">The type to use.</param>
        /// <returns>Return a list of work items matching the criteria.</returns>
        ITfsWorkItem[] GetWorkItemsByTitle (ITfsProject project, string title, string type);
    }
}
