using System.Collections.Generic;
using System.Net;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker
{
	/// <summary>
	/// Base interface for bug tracker modules.
	/// </summary>
	public interface IBugTrackerModuleBase
	{
		#region Properties (2)

		/// <summary>
		/// Link to the project.
		/// </summary>
		Project Project { get; }

		/// <summary>
		/// Whether or not the module is enabled.
		/// </summary>
		bool IsEnabled { get; }
		#endregion Properties

		#region Methods (5)

		/// <summary>
		/// Returns the property grid provider for the given settings.
		/// </summary>
		BugTrackerPropertyGridProviderBase GetPropertyGridProvider(IDynamicSettingsProvider settings);

		/// <summary>
		/// Returns a discrete value.
		/// </summary>
		object GetDiscreteValue(DiscreteBugTrackerItem key, object scopeElement);

		/// <summary>
		/// Extracts the information to report from a result item.
		/// </summary>
		void ExtractInformation(PlannedTestCaseResultItem plannedTestCaseResultItem, out string summary, out string description, out AttachmentCollection attachments);

		/// <summary>
		/// Adds an item to the bug tracker.
		/// </summary>
		void DoAddBugTrackerItem(PlannedTestCaseResultItem plannedTestCaseResultItem, string summary, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings, IWebProxy proxy);

		/// <summary>
		/// Updates an item in the bug tracker.
		/// </summary>
		void DoUpdateBugTrackerItem(BugTrackerItem bugTrackerItem, string description, Dictionary<string, string> advancedSettings, IWebProxy proxy);
		#endregion Methods
	}
}
