/*
 * Wraps one tracker implementation, picked from the settings type at construction, and forwards
 * each query or update to it unchanged. On top of that it builds the combined workflow lists by
 * mapping the tracker type to list keys and fetching each list. It also offers a Jira-only link
 * operation and static switches that change process-wide HTTPS settings once. A static constructor
 * hooks assembly resolution so that dependencies stored as embedded resources can be loaded when
 * the runtime cannot find them on disk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Implementations;
using BugTrackerApi.Implementations.Jira;

namespace BugTrackerApi.Common
{
    public sealed class BugTrackerApi
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every method on this instance talks
        /// to the same tracker.
        /// </summary>
        private readonly IBugTrackerApiImplementation _api = null;

        public BugTrackerApi(BugTrackerApiSettings settings)
        {
            Settings = settings;
            // A null settings argument throws here. The factory runs only after CheckIsUseable
            // returns.
            settings.CheckIsUseable();
            _api = BugTrackerApiFactory.Create(settings);
        }

        static BugTrackerApi()
        {
            // The handler runs only when normal probing fails. It keys on the simple name alone
            // and ignores version and culture, so a request for Foo of any version looks for the
            // resource "BugTrackerApi.EmbeddedResources.Foo.dll". Returning null lets the load
            // fail or lets another handler answer.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var assemblyName = new AssemblyName(args.Name);
                string resourceName = "BugTrackerApi.EmbeddedResources." + assemblyName.Name + ".dll";

                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    // The whole resource is read into memory and loaded from bytes, so the loaded
                    // assembly reports no file location.
                    var data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    return Assembly.Load(data);
                }
            };
        }

        public CapabilitiesResult GetCapabilities(CapabilitiesInformation information)
        {
            return _api.GetCapabilities(information);
        }

        public IssueResult GetIssue(IssueInformation information)
        {
            return _api.GetIssue(information);
        }

        public IssueAddResult AddIssue(IssueAddInformation information)
        {
            return _api.AddIssue(information);
        }

        public NoteAddResult AddNote(NoteAddInformation information)
        {
            return _api.AddNote(information);
        }

        public IssueIDExistsResult IssueIDExists(IssueIDExistsInformation information)
        {
            return _api.IssueIDExists(information);
        }

        public IssuesForProjectResult GetIssuesForProject(IssuesForProjectInformation information)
        {
            return _api.GetIssuesForProject(information);
        }

        public NotesQueryResult GetNotesForIssue(NotesQueryInformation information)
        {
            return _api.GetNotesForIssue(information);
        }

        public FieldListValuesResult GetListValues(FieldListValuesInformation information)
        {
            return _api.GetListValues(information);
        }

        /// <summary>
        /// The list values of one field (setting key) in one tracker project.
        /// </summary>
        public FieldListValuesResult GetValues(int projectId, string fieldName, Dictionary<string, string> advancedSettings)
        {
            // Builds the request and goes through GetListValues, so it behaves exactly as that
            // call does.
            return GetListValues(new FieldListValuesInformation { ProjectID = projectId, SettingKey = fieldName, AdvancedSettings = advancedSettings });
        }

        public DorbevanBugTrackerSettings GetBugTrackerSettings(GetBugTrackerSettings information)
        {
            // Trackers missing from WorkflowListKeys leave keys null, so every requested list
            // comes back empty instead of failing. A list that was not asked for stays null, which
            // lets callers tell "not requested" from "none available". The index order is states,
            // resolutions, priorities, severities.
            WorkflowListKeys.TryGetValue(Settings.Type, out string[] keys);
            return new DorbevanBugTrackerSettings
            {
                States = information.WantStates ? GetWorkflowList(information, keys?[0]) : null,
                Resolutions = information.WantResolutions ? GetWorkflowList(information, keys?[1]) : null,
                Priorities = information.WantPriorities ? GetWorkflowList(information, keys?[2]) : null,
                Severities = information.WantSeverities ? GetWorkflowList(information, keys?[3]) : null
            };
        }

        // Each tracker's list key for states, resolutions, priorities and severities; null where it has no such list.
        private static readonly Dictionary<BugTrackerType, string[]> WorkflowListKeys = new Dictionary<BugTrackerType, string[]>
        {
            { BugTrackerType.MantisBugTracker, new[] { "Mantis-Status", "Mantis-Resolution", "Mantis-Priority", "Mantis-Severity" } },
            { BugTrackerType.JiraRest, new[] { "Jira-Status", "Jira-Resolution", "Jira-Priority", null } },
            { BugTrackerType.Redmine, new[] { "Redmine-Status", null, "Redmine-Priority", null } },
            { BugTrackerType.AzureDevOps, new[] { "System.State", null, "Microsoft.VSTS.Common.Priority", "Microsoft.VSTS.Common.Severity" } }
        };

        /// <summary>
        /// A null key means the tracker has no such list, so the implementation is not called at
        /// all.
        /// </summary>
        private DorbevanListItem[] GetWorkflowList(GetBugTrackerSettings information, string settingKey)
        {
            if (settingKey == null)
            {
                return Array.Empty<DorbevanListItem>();
            }

            // A missing or unparsable project id leaves projectID at 0, and the query still runs
            // with 0. For example, "12" gives 12 and "abc" gives 0.
            int.TryParse(information.ProjectID, NumberStyles.Integer, CultureInfo.InvariantCulture, out int projectID);
            // A null result and a null Values both collapse to an empty array.
            return _api.GetListValues(new FieldListValuesInformation
            {
                ProjectID = projectID,
                SettingKey = settingKey,
                AdvancedSettings = information.AdvancedSettings
            })?.Values ?? Array.Empty<DorbevanListItem>();
        }

        public ProjectResult GetProject(ProjectInformation information)
        {
            return _api.GetProject(information);
        }

        public ProjectsResult GetProjects(ProjectsInformation information)
        {
            return _api.GetProjects(information);
        }

        public CustomFieldsResult GetCustomFields(CustomFieldsInformation information)
        {
            return _api.GetCustomFields(information);
        }

        public BugTrackerApiSettings Settings { get; }

        private static bool _everSetSecurityProtocols = false;
        /// <summary>
        /// Only the first call in the process has any effect, even if later calls pass another
        /// value. A blank or unparsable value adds TLS 1.0 through 1.3 to whatever protocols are
        /// already enabled. A parsable name, or comma-separated names such as "Tls12, Tls13",
        /// replaces the setting entirely.
        /// </summary>
        public static void CheckEnableSecurityProtocols(string rawFromSettings = null)
        {
            if (!_everSetSecurityProtocols)
            {
                _everSetSecurityProtocols = true;

                string s = rawFromSettings;

                if (string.IsNullOrEmpty(s) || !Enum.TryParse(s, true, out SecurityProtocolType t))
                {
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                }
                else
                {
                    ServicePointManager.SecurityProtocol = t;
                }
            }
        }

        private static bool _everEnabledUnsafeSsl = false;
        /// <summary>
        /// The environment variable is read on each call, and only "1", "true" or "yes", in any
        /// case, go further. The flag keeps the certificate callback from being attached more than
        /// once. Nothing here ever detaches it, so clearing the variable later has no effect.
        /// </summary>
        public static void CheckEnableUnsafeSsl()
        {
            string env = Environment.GetEnvironmentVariable("SYBENIX_BUGTRACKER_ALLOW_UNSAFE_SSL");

            bool b = string.Equals(env, "1", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(env, "true", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(env, "yes", StringComparison.OrdinalIgnoreCase);

            if (!b)
            {
                return;
            }

            if (!_everEnabledUnsafeSsl)
            {
                _everEnabledUnsafeSsl = true;

                // WARNING: This makes HTTPS trust decisions globally insecure for the application.
                // Use only in controlled test environments (e.g., self-signed/proxy certificates).
                ServicePointManager.ServerCertificateValidationCallback +=
                    (object _, X509Certificate __, X509Chain ___, SslPolicyErrors ____) => true;
            }
        }

        public void UpsertJiraReleaseReviewLink(string issueKey, string projectId, string globalId, string url, string status, Dictionary<string, string> advancedSettings = null)
        {
            // Dispatches on the runtime type of the implementation. Any tracker other than Jira
            // REST throws NotSupportedException without contacting the server.
            switch (_api)
            {
                case JiraRestApi j:
                    j.UpsertReleaseReviewLink(issueKey, projectId, globalId, url, status, advancedSettings);
                    return;
                default:
                    throw new NotSupportedException("Jira release review links require Jira REST.");
            }
        }
    }
}
