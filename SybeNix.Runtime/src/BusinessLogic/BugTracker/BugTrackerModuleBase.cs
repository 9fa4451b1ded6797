/*
 * Builds configured bug-tracker API clients for project objects and uses them to create issues,
 * add notes, and build ticket and project URLs. GetBugTrackerApiInstance is the shared entry
 * point: it resolves credentials and advanced settings from property-grid providers and expands
 * placeholders before any add or update call talks to the tracker. GitLab and GitHub issues are
 * treated as scoped to a tracker project, so creation, state reads, backlinks and URLs take
 * separate paths that tolerate some HTTP failures. Project web addresses for those trackers are
 * cached per Project in a static table that holds hashed tokens and short expiry times.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;
using BugTrackerPropertiesBugTrackerType = BugTrackerApi.Common.BugTrackerType;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{

    public abstract class BugTrackerModuleBase : IBugTrackerModuleBase
    {
        /// <summary>
        /// Cache of tracker project web URLs. ConditionalWeakTable ties each inner dictionary to
        /// its Project instance without keeping the Project alive. The key holds a SHA-256 hex hash
        /// of the token rather than the token, so a changed token gives a new key. Each value
        /// carries its own expiry time.
        /// </summary>
        private static readonly ConditionalWeakTable<Project, ConcurrentDictionary<(BugTrackerApi.Common.BugTrackerType Type, string ApiUrl, int ProjectId, string TokenHash), (string Url, DateTimeOffset ValidUntil)>> TrackerProjectUrls = new();
        /// <summary>
        /// Credentials come from the user's provider first and fall back to the owner's provider.
        /// In scheduled maintenance there is no user, so they come from the project provider
        /// instead, and the call fails unless either a token or both a user name and a password are
        /// set. Author credentials only come from the user provider, so they stay null in
        /// maintenance. Passed advancedSettings replace the owner's settings, and the child
        /// provider's local settings are merged in before placeholder expansion.
        /// </summary>
        public static void GetBugTrackerApiInstance(BugTrackerModuleBase bugTrackerModuleBase, IBugTrackerAware bugTrackerAware, Dictionary<string, string> advancedSettings, Func<IWebProxy?>? proxy, Action<Action>? doProxyProtect, out BugTrackerApi.Common.BugTrackerApi bt, out BugTrackerPropertyGridProviderBase? btaProvider, out Dictionary<string, string> ads)
        {
            btaProvider = bugTrackerAware?.CreatePropertyGridProvider(bugTrackerModuleBase);
            var projectProvider = new ProjectPropertyGridProvider(bugTrackerModuleBase, bugTrackerAware?.Project)                               ;
            var scheduledMaintenance = bugTrackerAware.Project.Context.IsScheduledMaintenance;
            if (scheduledMaintenance)
                bugTrackerAware.Project.Context.EnsureScheduledMaintenance();
            var userProvider = scheduledMaintenance ? null : new UserPropertyGridProvider(bugTrackerModuleBase, bugTrackerModuleBase.GetUser());
            var userName = ExpandPlaceHolders(bugTrackerAware.Project,
                (scheduledMaintenance ? null : userProvider?.LookupBugTrackerUserName()) ?? (scheduledMaintenance ? projectProvider.BugTrackerUserName : btaProvider.LookupBugTrackerUserName()));
            var password = ExpandPlaceHolders(bugTrackerAware.Project,
                (scheduledMaintenance ? null : userProvider?.LookupBugTrackerPassword()) ?? (scheduledMaintenance ? projectProvider.BugTrackerPassword : btaProvider.LookupBugTrackerPassword()));
            var tokenString = ExpandPlaceHolders(bugTrackerAware.Project, projectProvider.BugTrackerSecurityToken);
            if (scheduledMaintenance && string.IsNullOrWhiteSpace(tokenString) && (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password)))
                throw new InvalidOperationException(Resources.ResourceManager.GetString("ScheduledBugTrackerProjectCredentialsRequired"));
            var childProvider = bugTrackerAware.CreateChildPropertyGridProvider(bugTrackerModuleBase);
            var mergedAdvancedSettings = advancedSettings ?? btaProvider.LookupBugTrackerAdvancedSettings();
            if (childProvider != null)
                mergedAdvancedSettings = BugTrackerPropertyGridProviderBase.MergeAdvancedSettings(
                    childProvider.ReadLocalBugTrackerAdvancedSettings(), mergedAdvancedSettings);
            ads = ExpandPlaceHolders(bugTrackerAware.Project, mergedAdvancedSettings);
            if (projectProvider.BugtrackerType == BugTrackerPropertiesBugTrackerType.AzureDevOps)
            {
                // The ToDictionary copy compares keys case-sensitively, so every case variant of
                // this key is removed first. Only the project's own value is left, for example
                // dropping "azuredevops.projectid" before the canonical key is set.
                foreach (var adsKey in ads.Keys.Where(key =>
                    string.Equals(key, "AzureDevOps.ProjectId", StringComparison.OrdinalIgnoreCase)).ToArray())
                    ads.Remove(adsKey);
                // The project's Azure DevOps project ID, formatted with "D", or an empty string
                // when the project has none.
                ads["AzureDevOps.ProjectId"] = projectProvider.AzureDevOpsProjectId?.ToString("D") ?? string.Empty;
            }

            var apiSettings = new BugTrackerApiSettings
            {
                UserName = userName,
                Password = password,

                AuthorUserName = ExpandPlaceHolders(bugTrackerAware.Project, userProvider?.LookupBugTrackerAuthorUserName()),
                AuthorPassword = ExpandPlaceHolders(bugTrackerAware.Project, userProvider?.LookupBugTrackerAuthorPassword()),

                WebServiceUrl = ExpandPlaceHolders(bugTrackerAware.Project, projectProvider.BugTrackerWebServiceUrl),

                Type = projectProvider.BugtrackerType,
                TokenString = tokenString,
                AdvancedSettings = ads,

                BugTrackerHttpProxyProtector = new BugTrackerHttpProxyProtector
                {
                    Proxy = proxy,
                    DoProxyProtect = doProxyProtect
                },

                Logging = (x, s) => Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo(string.Format("[BT-API - {1}] {0}", x, s)),
                BackendStorage = bugTrackerAware!.Project.Settings.DynamicSettings
            };

            bt = new BugTrackerApi.Common.BugTrackerApi(apiSettings);
        }

        /// <summary>
        /// Returns a new dictionary with the same keys and every value expanded. The input
        /// dictionary is left as it is.
        /// </summary>
        public static Dictionary<string, string> ExpandPlaceHolders(Project project,
            Dictionary<string, string> advancedSettings)
        {
            return advancedSettings.Keys.ToDictionary(key => key,
            key => ExpandPlaceHolders(project, advancedSettings[key]));
        }
        /// <summary>
        /// Null or empty text is returned unchanged. In scheduled maintenance the expansion runs
        /// directly through a ProjectController. Otherwise it goes through the host's method by
        /// name, and any result that is not a string becomes null.
        /// </summary>
        public static string ExpandPlaceHolders(Project project, string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (project.Context.IsScheduledMaintenance)
                return new ProjectController(project).ExpandCommonBugTrackerPlaceHolders(text);
            return project.Context.Host.ExecuteMethod("ExpandCommonBugTrackerPlaceHolders",
                    text) as string;
        }

        /// <summary>
        /// A module whose user is the project host's current user.
        /// </summary>
        protected BugTrackerModuleBase(Func<IWebProxy?>? proxy, Action<Action>? doProxyProtect, Project project)
            : this(proxy, () => project?.Context.Host.CurrentUser, doProxyProtect, project)
        {
        }

        /// <summary>
        /// Stores the proxy callbacks, the project and the user accessor. The user is read lazily
        /// through getUser each time it is needed.
        /// </summary>
        protected BugTrackerModuleBase(Func<IWebProxy?>? proxy, Func<User> getUser, Action<Action>? doProxyProtect, Project project)
        {
            this.Proxy = proxy;
            this.DoProxyProtect = doProxyProtect;

            this.Project = project;
            this.GetUser = getUser;
        }

        /// <summary>
        /// These three flags build a fresh ProjectPropertyGridProvider on every read, so they
        /// always reflect the project's current settings.
        /// </summary>
        public bool AllowMultipleBugsPerTestCase => ((ProjectPropertyGridProvider)GetPropertyGridProvider(Project)).AllowMultipleBugsPerTestCase;

        public bool EnableImportTestRunCommentsFromBugTracker => ((ProjectPropertyGridProvider)GetPropertyGridProvider(Project)).EnableImportTestRunCommentsFromBugTracker;

        public bool EnableTestCaseImportFromBugTracker => ((ProjectPropertyGridProvider)GetPropertyGridProvider(Project)).EnableTestCaseImportFromBugTracker;

        /// <summary>
        /// A new manager is created on each access, bound to the current Project.
        /// </summary>
        public BugTrackerItemManager BugTrackerItemManager => new(Project);

        public Func<IWebProxy?>? Proxy { get; private set; }
        public Action<Action>? DoProxyProtect { get; }

        public Project Project { get; set; }

        public Func<User> GetUser { get; }

        /// <summary>
        /// Maps a settings owner to its provider by testing its runtime type in the order shown and
        /// taking the first match. An unsupported type throws a general Exception that names the
        /// type. The method is virtual, so derived modules can change the mapping.
        /// </summary>
        public virtual BugTrackerPropertyGridProviderBase GetPropertyGridProvider(IDynamicSettingsProvider settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            BugTrackerPropertyGridProviderBase result;

            if (settings is Project)
                result = new ProjectPropertyGridProvider(this, settings);

            else if (settings is TestContainer)
                result = new TestContainerPropertyGridProvider(this, settings);

            else if (settings is TestPlan)
                result = new TestPlanPropertyGridProvider(this, settings);

            else if (settings is PlannedTestCaseResultItem)
                result = new PlannedTestCaseResultItemPropertyGridProvider(this, settings);

            else if (settings is TestResult)
                result = new TestResultPropertyGridProvider(this, settings);

            else if (settings is TestRun)
                result = new TestRunPropertyGridProvider(this, settings);

            else if (settings is User)
                result = new UserPropertyGridProvider(this, settings);

            else if (settings is TestUnit)
                result = new TestUnitPropertyGridProvider(this, settings);

            else if (settings is TestCase)
                result = new TestCasePropertyGridProvider(this, settings);

            else throw new Exception($"[BugTrackerModule] Check parameter 'settings' (of type '{settings.GetType()}').");

            return result;
        }

        /// <summary>
        /// The summary and description come from the object and are blanked when the project turns
        /// off using the test case's title or description. Objects that do not hold attachments
        /// yield an empty collection rather than null.
        /// </summary>
        public void ExtractInformation(IBugTrackerAware bugTrackerAware, out string summary, out string description,
            out AttachmentCollection attachments)
        {
            bugTrackerAware.GetInformation(out summary, out description);

            var projectProvider = (ProjectPropertyGridProvider)GetPropertyGridProvider(Project);
            if (!projectProvider.UseTitleFromTestCase)
                summary = string.Empty;
            if (!projectProvider.UseDescriptionFromTestCase)
                description = string.Empty;

            var attachmentAware = bugTrackerAware as IAttachmentAware;
            attachments = attachmentAware == null ? new AttachmentCollection() : attachmentAware.Attachments;
        }

        /// <summary>
        /// The order matters: the metadata owner is made writable, the client is built, the issue
        /// is created, its initial state is read, the item is stored and chained to its owner, and
        /// finally a backlink note is posted to the tracker. The request carries advancedSettings
        /// after attribute placeholders are replaced, not the ads returned by
        /// GetBugTrackerApiInstance.
        /// </summary>
        public void DoAddBugTrackerItem(IBugTrackerAware bugTrackerAware, string summary, string description,
            AttachmentCollection attachments, Dictionary<string, string> advancedSettings, LinkToDBObjectGenerator linkGenerator)
        {
            if (bugTrackerAware != null)
                TestRun.EnsureMetadataOwnerWritable(bugTrackerAware.Project, bugTrackerAware.ID, bugTrackerAware.Type);
            
            GetBugTrackerApiInstance(this, bugTrackerAware, advancedSettings, Proxy, DoProxyProtect,
                out BugTrackerApi.Common.BugTrackerApi bt, out BugTrackerPropertyGridProviderBase btaProvider,
                out var ads);

            // Despite its name, this value is the tracker project ID found for the owner, and it
            // is used as the project for both the request and the backlink.
            var plannedTestCaseResultItemProvider = btaProvider.LookupBugTrackerProjectID();
            
            AdvancedSettingsHelper.ReplaceAttributePlaceholders(advancedSettings, bugTrackerAware);

            var type = new ProjectPropertyGridProvider(this, Project).BugtrackerType;
            // GitLab and GitHub issues belong to one tracker project. For them, reading the state
            // and adding the backlink use the failure-tolerant helpers below.
            bool hasProjectScopedIssues = type is BugTrackerPropertiesBugTrackerType.GitLab or BugTrackerPropertiesBugTrackerType.GitHub;

            var request = new IssueAddInformation
            {
                ProjectID = plannedTestCaseResultItemProvider,
                Issue = new DorbevanIssue
                {
                    Summary = summary,
                    Description = description,
                    AdvancedSettings = advancedSettings,
                    Attachments = type == BugTrackerPropertiesBugTrackerType.GitHub ? [] : getAttachments(attachments)
                }
            };

            // GitLab creation goes through CreateGitLabIssue so an issue that was created but then
            // failed is still recorded.
            var issue = type == BugTrackerPropertiesBugTrackerType.GitLab
                ? CreateGitLabIssue(bt, request)
                : bt.AddIssue(request);

            var bugTrackerItem = BugTrackerItemManager.CreateNewBugTrackerItem();
            bugTrackerItem.IssueID = issue.IssueID;
            bugTrackerItem.AlternativeIssueID = issue.AlternativeIssueID;
            bugTrackerItem.OwnerObject = bugTrackerAware;
            // For scoped trackers the state is read without attachments, and an HTTP failure
            // yields an empty state. For other trackers GetIssue fetches attachments too, and any
            // failure ends the add before the item is stored. Either way the lookup ID is the
            // alternative ID when present, else the numeric ID in invariant culture.
            bugTrackerItem.State = hasProjectScopedIssues
                ? ReadCreatedIssueState(bt, new IssueInformation
                {
                    AdvancedSettings = advancedSettings,
                    IssueID = issue.AlternativeIssueID ?? issue.IssueID.ToString(CultureInfo.InvariantCulture),
                    ProjectID = plannedTestCaseResultItemProvider.ToString(CultureInfo.InvariantCulture),
                    IncludeAttachments = false
                })
                : bt.GetIssue(new IssueInformation
                {
                    AdvancedSettings = advancedSettings,
                    IssueID = issue.AlternativeIssueID ?? issue.IssueID.ToString(CultureInfo.InvariantCulture),
                    ProjectID = plannedTestCaseResultItemProvider.ToString(CultureInfo.InvariantCulture),
                    IncludeAttachments = true
                }).Issue.State;
            bugTrackerItem.Store();

            // Chaining uses the stored item, so it must come after Store.
            new ChainingManager(this.BugTrackerItemManager.Project).LinkChainElementToOtherChainElement(bugTrackerItem, bugTrackerAware);
            // The backlink is posted through the host's bug-tracker module provider and its
            // BugTrackerApi, not through the bt client built above.
            var btAddedProvider = (ProjectPropertyGridProvider)Project.Context.Host.BugTrackerModule.GetPropertyGridProvider(Project);
            var backlink = new NoteAddInformation
            {
                ProjectID = plannedTestCaseResultItemProvider,
                BugID = bugTrackerItem.IssueID,
                Note = MakeNote(bugTrackerAware, linkGenerator)
            };
            if (hasProjectScopedIssues) AddTrackerBacklink(btAddedProvider.BugTrackerApi, backlink);
            else btAddedProvider.BugTrackerApi.AddNote(backlink);
        }

        /// <summary>
        /// The object must be a DBObjectBase or the cast throws. Without a link generator the link
        /// argument is null. The resource format receives local time, the readable object type and
        /// the link, in that order.
        /// </summary>
        public static string MakeNote(IBugTrackerAware bugTrackerAware, LinkToDBObjectGenerator linkGenerator)
        {
            var dbObject = (DBObjectBase)bugTrackerAware;
            string linkToTestRun = linkGenerator?.Invoke(dbObject);
            string typeName = dbObject.UserReadableObjectType;
            return string.Format(
                Resources.BugTrackerBacklinkNote,
                DateTime.Now,
                typeName,
                linkToTestRun);
        }

        /// <summary>
        /// Passes the item's stored numeric and alternative IDs, so scoped trackers can resolve a
        /// linked project from the alternative reference.
        /// </summary>
        public void DoUpdateBugTrackerItem(BugTrackerItem bugTrackerItem, string description,
            AttachmentCollection attachments, Dictionary<string, string> advancedSettings)
        {
            UpdateBugTrackerItem(bugTrackerItem.OwnerObject, bugTrackerItem.IssueID, description, attachments, advancedSettings, bugTrackerItem.AlternativeIssueID);
        }

        public bool IsEnabled
        {
            get
            {
                // True only when the project exists, is loaded, and its IsActive setting is true.
                // The boxed value is unboxed with a cast.
                return Project is {IsLoaded: true}
                       && (bool) GetDiscreteValue(DiscreteBugTrackerItem.IsActive, Project);
            }
        }

        /// <summary>
        /// scopeElement must be an IDynamicSettingsProvider, and for BugTrackerItems also an
        /// IBugTrackerAware, or the cast throws. The URL entries read the raw template from the
        /// scope element but expand placeholders against this module's Project. Any other key
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public object GetDiscreteValue(DiscreteBugTrackerItem key, object scopeElement)
        {
            var idsp = (IDynamicSettingsProvider) scopeElement;

            switch (key)
            {
                case DiscreteBugTrackerItem.IsActive:
                    var prov0 = new ProjectPropertyGridProvider(this, idsp);
                    return prov0.BugTrackerIsActive;
                case DiscreteBugTrackerItem.RootUrl:
                    var prov = new ProjectPropertyGridProvider(this, idsp);
                    return ExpandPlaceHolders(Project, prov.BugTrackerRootUrl);
                case DiscreteBugTrackerItem.RawTicketUrl:
                    var prov2 = new ProjectPropertyGridProvider(this, idsp);
                    return ExpandPlaceHolders(Project, prov2.BugTrackerRawTicketUrl);
                case DiscreteBugTrackerItem.RawProjectUrl:
                    var prov3 = new ProjectPropertyGridProvider(this, idsp);
                    return ExpandPlaceHolders(Project, prov3.BugTrackerRawProjectUrl);
                case DiscreteBugTrackerItem.BugTrackerItems:
                    IBugTrackerAware bta = (IBugTrackerAware)idsp;
                    return BugTrackerItemManager.GetBugTrackerItemsForObject(bta);
                default:
                    throw new ArgumentOutOfRangeException(nameof(key));
            }
        }

        /// <summary>
        /// Returns null, not an empty array, for a null or empty collection. Each file is read
        /// whole into memory, so read errors propagate to the caller.
        /// </summary>
        private static DorbevanAttachment[] getAttachments(ICollection<Attachment> attachments)
        {
            DorbevanAttachment[] btAttachments = null;
            if (attachments is {Count: > 0})
                btAttachments = attachments.Select(attachment => new DorbevanAttachment
                {
                    FileName = attachment.UserReadableName,
                    FileContent = File.ReadAllBytes(attachment.FilePath.FullName)
                }).ToArray();

            return btAttachments;
        }

        /// <summary>
        /// Updates through a numeric ID only, so no alternative reference is used to pick a linked
        /// project.
        /// </summary>
        public void DoUpdateBugTrackerItem(IBugTrackerAware plannedTestCaseResultItem, int issueId, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings)
        {
            UpdateBugTrackerItem(plannedTestCaseResultItem, issueId, description, attachments, advancedSettings, null);
        }

        /// <summary>
        /// The update is posted as a note whose text is the description. Unlike the add path, the
        /// note carries the expanded ads. The project ID is the linked project when the alternative
        /// reference matches issueId, else the owner's configured one.
        /// </summary>
        private void UpdateBugTrackerItem(IBugTrackerAware plannedTestCaseResultItem, int issueId, string description,
            AttachmentCollection attachments, Dictionary<string, string> advancedSettings, string alternativeId)
        {
            GetBugTrackerApiInstance(this, plannedTestCaseResultItem, advancedSettings, Proxy = Proxy, DoProxyProtect, out BugTrackerApi.Common.BugTrackerApi bt, out BugTrackerPropertyGridProviderBase btaProvider, out Dictionary<string, string> ads);
            var type = new ProjectPropertyGridProvider(this, Project).BugtrackerType;
            bt.AddNote(new NoteAddInformation
            {
                BugID = issueId,
                Note = description,
                AdvancedSettings = ads,
                Attachments = type == BugTrackerPropertiesBugTrackerType.GitHub ? [] : getAttachments(attachments),
                ProjectID = GetLinkedTrackerProjectId(
                    type, alternativeId, issueId,
                    btaProvider.LookupBugTrackerProjectID())
            });
        }

        /// <summary>
        /// The IssueCreated callback records the issue as soon as the tracker reports it. If a
        /// GitLabApiException follows after an issue with a positive ID was reported, the warning
        /// is logged and that issue is returned, so the caller still stores an item for it. With no
        /// reported issue the filter is false and the exception propagates.
        /// </summary>
        private static IssueAddResult CreateGitLabIssue(BugTrackerApi.Common.BugTrackerApi api, IssueAddInformation request)
        {
            IssueAddResult known = null;
            request.IssueCreated = issue => known = issue;
            try { return api.AddIssue(request); }
            catch (GitLabApiException error) when (known?.IssueID > 0)
            {
                LogCentral.Current.Warn(error, "GitLab created the issue but did not finish transferring its attachments.");
                return known;
            }
        }

        /// <summary>
        /// A missing issue or state becomes an empty string. Only HttpRequestException is caught
        /// and logged; other errors propagate.
        /// </summary>
        private static string ReadCreatedIssueState(BugTrackerApi.Common.BugTrackerApi api, IssueInformation request)
        {
            try { return api.GetIssue(request).Issue?.State ?? string.Empty; }
            catch (HttpRequestException error) { LogCentral.Current.Warn(error, "Could not read the initial state of the created issue."); return string.Empty; }
        }

        /// <summary>
        /// Only an HttpRequestException is logged and swallowed, so the item stays stored and
        /// linked even when the note fails.
        /// </summary>
        private static void AddTrackerBacklink(BugTrackerApi.Common.BugTrackerApi api, NoteAddInformation backlink)
        {
            try { api.AddNote(backlink); }
            catch (HttpRequestException error) { LogCentral.Current.Warn(error, "The external issue was linked, but its backlink could not be added."); }
        }

        /// <summary>
        /// The owner's configured tracker project ID is the baseline. When alternativeId parses as
        /// a qualified reference for the configured tracker, the result is empty. A non-positive
        /// project ID also gives an empty result.
        /// </summary>
        private string GetScopedTrackerTicketUrl(ProjectPropertyGridProvider provider, int issueId, string alternativeId, IDynamicSettingsProvider owner, string template)
        {
            int projectId = new PlannedTestCaseResultItemPropertyGridProvider(this, owner).LookupBugTrackerProjectID();
            bool gitLab = provider.BugtrackerType == BugTrackerPropertiesBugTrackerType.GitLab;
            if (gitLab && GitLabSettings.TryParseQualifiedIssueReference(alternativeId, out _, out _)
                || !gitLab && GitHubSettings.TryParseQualifiedIssueReference(alternativeId, out _, out _))
                return string.Empty;
            int linkedProjectId = GetLinkedTrackerProjectId(
                provider.BugtrackerType, alternativeId, issueId, projectId);
            if (linkedProjectId <= 0)
                return string.Empty;

            var issue = issueId.ToString(CultureInfo.InvariantCulture);
            // The configured template is only used when the ticket stays in the owner's own
            // project. For example, project 5 with template "{ProjectID}/issues/{BugID}" and issue
            // 12 gives "5/issues/12".
            if (linkedProjectId == projectId && !string.IsNullOrEmpty(template))
                return template.Replace("{ProjectID}", linkedProjectId.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal)
                    .Replace("{BugID}", issue, StringComparison.Ordinal);

            // In other cases the tracker's project web URL is used, with "/-/issues/" for GitLab
            // or "/issues/" for other trackers. For example, web URL W and issue 12 on GitLab give
            // W + "/-/issues/12". An unreadable project URL gives an empty result.
            string projectUrl = GetTrackerProjectUrl(provider, linkedProjectId);
            return string.IsNullOrEmpty(projectUrl) ? string.Empty
                : projectUrl + (gitLab ? "/-/issues/" : "/issues/") + issue;
        }

        /// <summary>
        /// Trackers other than GitLab and GitHub always get defaultProjectId. For those two, the
        /// reference must parse with the tracker's parser and its issue number must equal issueId.
        /// For example, a reference parsed as project 7 and issue 15 gives 7 for issueId 15, but
        /// defaultProjectId for issueId 16.
        /// </summary>
        public static int GetLinkedTrackerProjectId(BugTrackerApi.Common.BugTrackerType type,
            string reference, int issueId, int defaultProjectId)
        {
            if (type is not (BugTrackerApi.Common.BugTrackerType.GitLab or BugTrackerApi.Common.BugTrackerType.GitHub))
                return defaultProjectId;
            if (!(type == BugTrackerApi.Common.BugTrackerType.GitHub
                    ? GitHubSettings.TryParseQualifiedIssueReference(reference, out int gitHubProjectId, out int gitHubIssueId)
                    : GitLabSettings.TryParseQualifiedIssueReference(reference, out gitHubProjectId, out gitHubIssueId))
                || gitHubIssueId != issueId)
                return defaultProjectId;
            return gitHubProjectId;
        }

        /// <summary>
        /// The web service URL and token are used as stored, without placeholder expansion, and an
        /// invalid base URL or a blank token gives an empty result without any request. Any tracker
        /// other than GitHub is checked with the GitLab rules.
        /// </summary>
        private string GetTrackerProjectUrl(ProjectPropertyGridProvider provider, int projectId)
        {
            string api = provider.BugTrackerWebServiceUrl;
            string token = provider.BugTrackerSecurityToken;
            bool validApi = provider.BugtrackerType == BugTrackerApi.Common.BugTrackerType.GitHub
                ? GitHubSettings.IsValidBaseUrl(api) : GitLabSettings.IsValidBaseUrl(api);
            if (!validApi || string.IsNullOrWhiteSpace(token)) return string.Empty;

            // A hit is returned only while its expiry time is later than now. Concurrent callers
            // may both miss and both query, and the last write wins.
            var cache = TrackerProjectUrls.GetOrCreateValue(Project);
            var cacheKey = (provider.BugtrackerType, api, projectId,
                Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token))));
            var now = DateTimeOffset.UtcNow;
            if (cache.TryGetValue(cacheKey, out var entry) && entry.ValidUntil > now) return entry.Url;

            try
            {
                string url = provider.BugTrackerApi.GetProject(new ProjectInformation
                {
                    ProjectID = projectId.ToString(CultureInfo.InvariantCulture)
                }).Info?.WebUrl?.TrimEnd('/') ?? string.Empty;
                // Once the cache holds 32 entries it is cleared entirely before the insert, which
                // bounds the memory used per Project. Successful lookups stay valid for three
                // minutes.
                if (cache.Count >= 32) cache.Clear();
                cache[cacheKey] = (url, now.AddMinutes(3));
                return url;
            }
            catch (HttpRequestException error)
            {
                LogCentral.Current.Warn(error, "The tracker project address could not be read.");
                // An HTTP failure caches an empty URL for 15 seconds, so repeated ticket-URL
                // requests do not query the tracker on every call. Other exception types propagate
                // and are not cached.
                if (cache.Count >= 32) cache.Clear();
                cache[cacheKey] = (string.Empty, now.AddSeconds(15));
                return string.Empty;
            }
        }

        /// <summary>
        /// The raw project URL template comes from the module's Project. Its {ProjectID} token is
        /// replaced, ordinally, with the tracker project ID found for dsp. A null or empty template
        /// gives an empty string.
        /// </summary>
        public string GetProjectStartPageUrl(IDynamicSettingsProvider dsp)
        {
            string text = GetDiscreteValue(DiscreteBugTrackerItem.RawProjectUrl, Project) as string;
            if (!string.IsNullOrEmpty(text))
            {
                var prov2 = new PlannedTestCaseResultItemPropertyGridProvider(this, dsp);
                text = text.Replace("{ProjectID}",
                    prov2.LookupBugTrackerProjectID()
                        .ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                text = string.Empty;
            }

            return text;
        }

        /// <summary>
        /// Returns the expanded root URL, with null normalized to an empty string.
        /// </summary>
        public string GetBugTrackerStartPageUrl()
        {
            string text = GetDiscreteValue(DiscreteBugTrackerItem.RootUrl, Project) as string;

            if (string.IsNullOrEmpty(text))
                text = string.Empty;

            return text;
        }

        /// <summary>
        /// GitLab and GitHub tickets with a positive ID go to the scoped builder. Otherwise the
        /// template is filled in. Non-positive GitLab or GitHub IDs fall through to template
        /// filling.
        /// </summary>
        public string GetBugTicketUrl(int issueID, string alternativeIssueID, IDynamicSettingsProvider dsp)
        {
            string text = GetDiscreteValue(DiscreteBugTrackerItem.RawTicketUrl, Project) as string;
            var prov = new ProjectPropertyGridProvider(this, Project);
            if (prov.BugtrackerType is BugTrackerPropertiesBugTrackerType.GitLab or BugTrackerPropertiesBugTrackerType.GitHub
                && issueID > 0)
                return GetScopedTrackerTicketUrl(prov, issueID, alternativeIssueID, dsp, text);
            // For Azure DevOps with a project ID and no template, the work-item URL is built from
            // the expanded web service URL. With a template, {ProjectID} is filled from the Azure
            // project ID first, so the later dsp-based replacement only sees leftovers.
            if (prov.BugtrackerType == BugTrackerPropertiesBugTrackerType.AzureDevOps
                && prov.AzureDevOpsProjectId is {} projectId)
            {
                if (string.IsNullOrEmpty(text))
                    return AzureDevOpsSettings.GetWorkItemUrl(ExpandPlaceHolders(Project, prov.BugTrackerWebServiceUrl),
                        projectId.ToString("D"),
                        issueID.ToString(CultureInfo.InvariantCulture)) ?? string.Empty;
                text = text.Replace("{ProjectID}", projectId.ToString("D"), StringComparison.Ordinal);
            }
            if (!string.IsNullOrEmpty(text))
            {
                // The alternative issue ID wins over the numeric one. For example, template
                // "{ProjectID}/issues/{BugID}" with issue 12, no alternative ID and a looked-up
                // project ID of 5 gives "5/issues/12".
                if (text.Contains("{BugID}"))
                {
                    text = text.Replace("{BugID}",
                        string.IsNullOrEmpty(alternativeIssueID)
                            ? issueID.ToString(CultureInfo.InvariantCulture)
                            : alternativeIssueID);
                }

                if (text.Contains("{ProjectID}"))
                {
                    var prov2 = new PlannedTestCaseResultItemPropertyGridProvider(this, dsp);
                    text = text.Replace("{ProjectID}",
                        prov2.LookupBugTrackerProjectID()
                            .ToString(CultureInfo.InvariantCulture));
                }
            }
            else
            {
                text = string.Empty;
            }

            return text;
        }
    }
}
