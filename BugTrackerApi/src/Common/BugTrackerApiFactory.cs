/*
 * Maps each supported tracker type to its implementation class and constructs it with the caller's
 * settings. A new instance is made on every call, and nothing is cached.
 */
using System;
using BugTrackerApi.Implementations;
using BugTrackerApi.Implementations.AzureDevOps;
using BugTrackerApi.Implementations.FogBugz;
using BugTrackerApi.Implementations.GitHub;
using BugTrackerApi.Implementations.GitLab;
using BugTrackerApi.Implementations.Jira;
using BugTrackerApi.Implementations.MantisBT;
using BugTrackerApi.Implementations.PivotalTracker;
using BugTrackerApi.Implementations.Redmine;
using BugTrackerApi.Implementations.RequestTracker;

namespace BugTrackerApi.Common
{
    internal static class BugTrackerApiFactory
    {
        /// <summary>
        /// settings must not be null, because reading Type on null throws NullReferenceException
        /// before any tracker is chosen.
        /// </summary>
        public static IBugTrackerApiImplementation Create(BugTrackerApiSettings settings)
        {
            switch (settings.Type)
            {
                case BugTrackerType.MantisBugTracker:
                    return new MantisBtApi(settings);
                case BugTrackerType.JiraRest:
                    return new JiraRestApi(settings);
                case BugTrackerType.Redmine:
                    return new RedmineApi(settings);
                case BugTrackerType.FogBugz:
                    return new FogBugzApi(settings);
                case BugTrackerType.RequestTracker:
                    return new RequestTrackerApi(settings);
                case BugTrackerType.PivotalTracker:
                    return new PivotalTrackerApi(settings);
                case BugTrackerType.AzureDevOps:
                    return new AzureDevOpsApi(settings);
                case BugTrackerType.GitLab:
                    return new GitLabApi(settings);
                case BugTrackerType.GitHub:
                    return new GitHubApi(settings);
            }

            // Reached for any type without a case above. nameof(settings.Type) yields just "Type",
            // so that is the parameter name the exception reports.
            throw new ArgumentOutOfRangeException(nameof(settings.Type), settings.Type, null);
        }
    }
}
