using System;
using BugTrackerApi.Internals;
using RestSharp;

namespace BugTrackerApi.Common
{
    /// <summary>
    /// Storage Backend Interface
    /// </summary>
    public interface IBugTrackerApiSettingsBackendStorage
    {
        /// <summary>
        /// Store a value
        /// </summary>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value (can be null)</param>
        void PersistValue(string name, object value);

        /// <summary>
        /// Retrieve a value.
        /// </summary>
        /// <param name="name">The name of the value</param>
        /// <param name="fallBackValue">The fallback value in case it's not set</param>
        /// <returns>The stored value or the fallback value.</returns>
		object RetrieveValue(string name, object fallBackValue);
    }

    /// <summary>
    /// BugTracker type.
    /// </summary>
    public enum BugTrackerType
    {
        // The aliases below are names callers use as constants (case labels, patterns), so they stay members;
        // the names used only as values are static members in EnumNames.cs. On Mono, ToString() may return an alias.
        /// <summary>MantisBT.</summary>
        [System.ComponentModel.Description("Mantis")]
        MantisBugTracker = 0,
        [System.ComponentModel.Browsable(false)]
        Mantis = MantisBugTracker,
        /// <summary>Redmine.</summary>
        [System.ComponentModel.Description("Redmine")]
        Redmine = 6,
        /// <summary>FogBugz.</summary>
        [System.ComponentModel.Description("FogBugz")]
        FogBugz = 7,
        /// <summary>Request Tracker.</summary>
        [System.ComponentModel.Description("Request Tracker")]
        RequestTracker = 8,
        /// <summary>Pivotal Tracker.</summary>
        [System.ComponentModel.Description("Pivotal Tracker")]
        PivotalTracker = 10,
        /// <summary>JIRA.</summary>
        [System.ComponentModel.Description("JIRA")]
        JiraRest = 12,
        [System.ComponentModel.Browsable(false)]
        Jira = JiraRest,
        /// <summary>Azure DevOps.</summary>
        [System.ComponentModel.Description("Azure DevOps")]
        AzureDevOps = 13,
        [System.ComponentModel.Browsable(false)]
        TfsConnector = AzureDevOps,
        /// <summary>GitLab.</summary>
        [System.ComponentModel.Description("GitLab")]
        GitLab = 14,
        [System.ComponentModel.Browsable(false)]
        GitLabIssueConnector = GitLab,
        /// <summary>GitHub.</summary>
        [System.ComponentModel.Description("GitHub")]
        GitHub = 15,
        [System.ComponentModel.Browsable(false)]
        GitHubIssueConnector = GitHub,
        // Trackers that take retest notes but have no connector in this build.
        [System.ComponentModel.Browsable(false)]
        Bugla = 16,
        [System.ComponentModel.Browsable(false)]
        YouTrack = 17,
        [System.ComponentModel.Browsable(false)]
        Jiff = 18,
        [System.ComponentModel.Browsable(false)]
        Linear = 19,
        [System.ComponentModel.Browsable(false)]
        TestCollab = 20,
        [System.ComponentModel.Browsable(false)]
        OpenProject = 21
    }

    /// <summary>
    /// Delegate for logging.
    /// </summary>
	public delegate void LoggingDelegate(string text, string kind);

    /// <summary>
    /// Different kinds of logging.
    /// </summary>
	public static class LoggingKind
    {
        /// <summary>
        /// Generic log message.
        /// </summary>
	    public const string Generic = "generic";
        /// <summary>
        /// SOAP read message.
        /// </summary>
		public const string SoapRead = "soap-read";
        /// <summary>
        /// SOAP write message.
        /// </summary>
		public const string SoapWrite = "soap-write";
	}
}
