/*
 * Supplies the property grid for Jira REST settings by passing the settings object to the shared
 * base provider, adding no behavior of its own.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel;

namespace BugTrackerApi.Implementations.Jira
{
	internal sealed class JiraRestCustomSettingsPropertyGridProvider : CustomSettingsPropertyGridProviderBase
	{
		public JiraRestCustomSettingsPropertyGridProvider(BugTrackerApiSettings settings)
			: base(settings)
		{
		}
	}
}
