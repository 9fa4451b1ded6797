/*
 * Uses the project's bug tracker module to search and read tickets for requirement import, limited
 * to the one tracker project the settings point to. Each public member except Link resolves the
 * configuration through TryConfiguration, which gives the provider and the project id as a number
 * and a string. Failures surface as TicketRequirementImportException with a short code. Identity
 * hashes the tracker type, service URL and project id so a sync source can be recognized again.
 * Search and Read keep only tickets that InScope accepts, and Link returns a checked absolute web
 * link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SystemDiagnostics = System.Diagnostics;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
{
	/// <summary>
	/// Describes a ticket synchronization that can be repeated for a user and a requirement document.
	/// </summary>
	internal sealed record RequirementTicketSyncDefinition(
		int UserId,
		Guid UserUniqueId,
		Guid DocumentUniqueId,
		string SourceIdentity,
		TicketRequirementImportRequest Filter);

	/// <summary>
	/// Adapts the configured BugTracker connection while keeping requirement management independent from a concrete BTO/TFS/ADO event type.
	/// </summary>
	internal sealed class TicketRequirementImportSource
	{
		private readonly Runtime.Code.BusinessLogic.Projects.Project project;
		private readonly BugTrackerModule module;

		public TicketRequirementImportSource(Runtime.Code.BusinessLogic.Projects.Project project, User user)
		{
			this.project = project;
			// The module always receives the user given to this constructor.
			module = new BugTrackerModule(this.project, () => user);
		}

		/// <summary>
		/// Evaluated again on each access; null when the module's provider is not a
		/// ProjectPropertyGridProvider.
		/// </summary>
		private ProjectPropertyGridProvider Provider => module.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;

		public string Name =>
			TryConfiguration(out var provider, out _, out _)
				? provider.BugtrackerType.DeclaredName()
				: null;

		public string Identity
		{
			get
			{
				if (!TryConfiguration(out var provider, out _, out var projectId))
					throw new TicketRequirementImportException("NotAvailable");

				string serviceUrl = BugTrackerModuleBase
					.ExpandPlaceHolders(project, provider.BugTrackerWebServiceUrl)
					.TrimEnd('/');
				// The three parts are joined by newlines before hashing; Convert.ToHexString turns
				// the 32-byte digest into 64 uppercase hex characters.
				byte[] value = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(
					$"{provider.BugtrackerType}\n{serviceUrl}\n{projectId}"
				));

				return Convert.ToHexString(value);
			}
		}

		public DorbevanIssue[] Search(TicketRequirementImportRequest request)
		{
			int projectNumber;
			string projectId;
			ProjectPropertyGridProvider provider;

			if (!TryConfiguration(out provider, out projectNumber, out projectId))
				throw new TicketRequirementImportException("NotAvailable");

			BugTrackerType type = provider.BugtrackerType;

			// && binds tighter than ||, so each line is one rule: IssueType is refused only for
			// GitHub, Sprint for all but TFS, and IterationPath for all but Azure DevOps. For
			// example, GitLab with Sprint "S1" throws UnsupportedFilter.
			if (type == BugTrackerType.GitHubIssueConnector && !string.IsNullOrWhiteSpace(request.IssueType) ||
				type != BugTrackerType.TfsConnector && !string.IsNullOrWhiteSpace(request.Sprint) ||
				type != BugTrackerType.AzureDevOpsConnector && !string.IsNullOrWhiteSpace(request.IterationPath))
				throw new TicketRequirementImportException("UnsupportedFilter");

			// A comma in the label is refused for GitHub and GitLab, a semicolon for Azure DevOps.
			if ((IsGitConnector(type) && request.Label?.Contains(',') == true) ||
				(type == BugTrackerType.AzureDevOpsConnector && request.Label?.Contains(';') == true))
				throw new TicketRequirementImportException("InvalidFilter");

			// ProjectID stays 0 for Azure DevOps, because TryConfiguration returns only the GUID
			// string on that path.
			var parameters = new IssuesForProjectInformation
			{
				ProjectID = projectNumber,
				AdvancedSettings = Settings(provider),
				IssueIDs = request.IssueIds,
				SearchText = request.SearchText,
				IssueType = request.IssueType,
				Sprint = request.Sprint,
				IterationPath = request.IterationPath,
				Label = request.Label,
				IncludeAttachments = false
			};

			var proxy = provider.CreateProjectConnection() ??
				throw new TicketRequirementImportException("NotAvailable");
			// A null issue list from the tracker is treated as no results.
			DorbevanIssue[] issues = proxy.GetIssuesForProject(parameters).Issues ?? Array.Empty<DorbevanIssue>();

			// Besides the scope check, GitLab issues are filtered here by type, comparing the
			// trimmed request value without regard to case.
			return issues.Where(issue =>
				InScope(provider, projectId, issue) &&
				(provider.BugtrackerType != BugTrackerType.GitLabIssueConnector ||
					string.IsNullOrWhiteSpace(request.IssueType) ||
					string.Equals(issue.Type, request.IssueType.Trim(), StringComparison.OrdinalIgnoreCase))).ToArray();
		}

		/// <summary>
		/// One ticket by its id; null when the tracker no longer has it (HTTP 404) or it belongs
		/// to another project.
		/// </summary>
		public DorbevanIssue Read(string issueId)
		{
			if (!TryConfiguration(out var provider, out _, out var projectId))
				throw new TicketRequirementImportException("NotAvailable");

			var proxy = provider.CreateProjectConnection() ??
				throw new TicketRequirementImportException("NotAvailable");
			try
			{
				DorbevanIssue issue = proxy.GetIssue(new IssueInformation
				{
					ProjectID = projectId,
					IssueID = issueId,
					IncludeAttachments = false,
					AdvancedSettings = Settings(provider)
				}).Issue;
				// A ticket from another project is reported as missing, the same as a 404.
				return issue != null && InScope(provider, projectId, issue) ? issue : null;
			}
			catch (System.Net.Http.HttpRequestException exception) when (exception.StatusCode == System.Net.HttpStatusCode.NotFound)
			{
				// Only a 404 is turned into null; any other failure propagates to the caller.
				LogMissingTicket(exception);
				return null;
			}
		}

		private static void LogMissingTicket(Exception exception)
		{
			// Logs the exception type and a stack trace without file information, but not the
			// message.
			LogCentral.Current.LogInfo(
				$"An imported source ticket was not found (HTTP 404, {exception.GetType().Name}). {new SystemDiagnostics.StackTrace(exception, fNeedFileInfo: false)}"
			);
		}

		// Only an absolute, credential-free http(s) result is accepted as interface metadata.
		public string Link(DorbevanIssue issue)
		{
			// Only numeric issue ids get a link, parsed with the invariant culture; any other id
			// yields null.
			if (!int.TryParse(issue.IssueID, System.Globalization.CultureInfo.InvariantCulture, out int wcfId))
				return null;

			string result = module.GetBugTicketUrl(wcfId, issue.AlternativeIssueID, project);
			// A URL that cannot be parsed, that is relative, that uses another scheme or that
			// carries user info gives null.
			return Uri.TryCreate(result, UriKind.Absolute, out var link) &&
				link.Scheme is "http" or "https" &&
				string.IsNullOrEmpty(link.UserInfo) ?
					link.AbsoluteUri :
					null;
		}

		private bool TryConfiguration(out ProjectPropertyGridProvider provider, out int numeric, out string projectId)
		{
			provider = Provider;
			numeric = 0;
			projectId = string.Empty;

			// Disabled modules, a missing provider and a provider without a connection all count
			// as not configured.
			if (!module.IsEnabled || provider?.CreateProjectConnection() == null)
				return false;

			// Azure DevOps needs a project GUID. Without one it falls through to the type check
			// below and is reported as not configured.
			if (provider.BugtrackerType == BugTrackerType.AzureDevOpsConnector && provider.AzureDevOpsProjectId is Guid ado)
			{
				projectId = ado.ToString("D");
				return true;
			}

			// Only TFS, GitHub and GitLab continue and need a numeric tracker project id.
			if (provider.BugtrackerType is not (BugTrackerType.TfsConnector or BugTrackerType.GitHubIssueConnector or BugTrackerType.GitLabIssueConnector))
				return false;

			numeric = provider.LookupBugTrackerProjectID();
			projectId = numeric.ToString(System.Globalization.CultureInfo.InvariantCulture);

			// A lookup of 0 or less counts as not configured, even though projectId has already
			// been set.
			return numeric > 0;
		}

		/// <summary>
		/// Keys are matched without regard to case, so two settings whose keys differ only in case
		/// make ToDictionary throw.
		/// </summary>
		private static Dictionary<string, string> Settings(ProjectPropertyGridProvider provider)
			=> provider.LookupBugTrackerAdvancedSettings().ToDictionary(
				item => item.Key,
				item => item.Value,
				StringComparer.OrdinalIgnoreCase);

		private static bool IsGitConnector(BugTrackerType type)
			=> type is BugTrackerType.GitHubIssueConnector or BugTrackerType.GitLabIssueConnector;

		/// <summary>
		/// TFS compares SourceProjectID; GitHub and GitLab parse the qualified reference in
		/// AlternativeIssueID and compare its project number. Other types, such as Azure DevOps,
		/// accept every issue.
		/// </summary>
		private static bool InScope(ProjectPropertyGridProvider provider, string projectId, DorbevanIssue issue)
		{
			switch (provider.BugtrackerType)
			{
				case BugTrackerType.TfsConnector:
					return issue.SourceProjectID == projectId;

				case BugTrackerType.GitHubIssueConnector:
					return GitHubSettings.TryParseQualifiedIssueReference(
						   issue.AlternativeIssueID,
						   out int repository,
						   out _) &&
						repository.ToString(System.Globalization.CultureInfo.InvariantCulture) == projectId;

				case BugTrackerType.GitLabIssueConnector:
					return GitLabSettings.TryParseQualifiedIssueReference(
						   issue.AlternativeIssueID,
						   out int gitLabProjectID,
						   out _) &&
						gitLabProjectID.ToString(System.Globalization.CultureInfo.InvariantCulture) == projectId;

				default:
					return true;
			}
		}
	}
}
