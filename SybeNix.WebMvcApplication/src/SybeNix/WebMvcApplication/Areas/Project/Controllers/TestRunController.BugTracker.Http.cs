/*
 * Serves the test-run preview's bug tracker endpoints: reading the issue-search capabilities of
 * the configured bug tracker, searching issues for one planned test case result item, and
 * refreshing the status of items already attached to that result item. Each endpoint resolves the
 * current project, the user and the test run in the same order, then does its work inside a
 * callback handed to AuthorizeContinuableTestRunUpdateAccess and returns whatever that call
 * yields. Failures inside the callback come back as JSON with IsSuccess false and a message, not
 * as HTTP errors. The private helpers normalize the search mode, expand issue ID input, build
 * provider settings and shape issues into view models.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Localization;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	public partial class TestRunController
	{
		/// <summary>
		/// Reads provider-driven search capabilities for the test-run preview UI.
		/// </summary>
		[HttpGet("bugtracker/issues/capabilities")]
		[Produces("application/json")]
		public async Task<IActionResult> GetBugTrackerIssueSearchCapabilities(int testRunId, int testCaseId)
		{
			// Every early return below comes before any bug tracker call, so a missing project,
			// user or test run never reaches the provider.
			return await DoCallExceptionWrapped(async () =>
											  {
												  Project project = this.GetCurrentProject();
												  if (project == null)
													  return ProjectNotFound();

												  User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
												  if (user == null)
													  return UserNotFound();

												  TestRun? testRun = project.TestRunManager.GetTestRunByID(testRunId);
												  if (testRun == null)
													  return TestRunNotFound(testRunId);

												  // The lookups and provider calls run only inside
												  // this callback, and its result, or the
												  // authorization outcome, is returned unchanged.
												  IActionResult authResult = await AuthorizeContinuableTestRunUpdateAccess(project,
																															user,
																															testRun,
																															async () =>
																															{
																																// Keeps the callback an async lambda, although all
																																// the work below is synchronous.
																																await Task.CompletedTask;

																																// The test case is looked up by variant ID across
																																// the whole flattened run, so testCaseId is a
																																// planned variant ID, and a variant without a result
																																// item is treated the same as an unknown one.
																																var variants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
																																PlannedTestCaseVariant? variant = variants.FirstOrDefault(x => x.ID == testCaseId);
																																PlannedTestCaseResultItem? resultItem = variant?.ResultItem;
																																if (resultItem == null)
																																	return Json(CreateTestRunBugTrackerIssueCapabilitiesError(WebResources.ResultItemNotFound));

																																// A fresh module is built for this request with the
																																// resolved user captured in the closure, unlike the
																																// refresh endpoint, which uses the host's shared
																																// module.
																																var module = new Code.BusinessLogic.Modules.BugTrackerModule(project, () => user);
																																if (module == null || !module.IsEnabled)
																																	return Json(CreateTestRunBugTrackerIssueCapabilitiesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));

																																var projectProvider = module.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;
																																if (projectProvider == null || !projectProvider.IsUsable)
																																	return Json(CreateTestRunBugTrackerIssueCapabilitiesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));

																																// Settings specific to the result item come from a
																																// provider created from the result item itself,
																																// while the project provider supplies the API and
																																// tracker type.
																																BugTrackerPropertyGridProviderBase resultProvider = resultItem.CreatePropertyGridProvider(module);
																																int bugTrackerProjectId = resultProvider.LookupBugTrackerProjectID();
																																// Azure DevOps needs a stored AzureDevOps project
																																// ID, and every other tracker needs a positive
																																// looked-up project ID. For Azure DevOps the
																																// looked-up ID is still what gets sent, even when it
																																// is 0.
																																if (projectProvider.BugtrackerType == BugTrackerType.AzureDevOps
																																	? !projectProvider.AzureDevOpsProjectId.HasValue
																																	: bugTrackerProjectId <= 0)
																																{
																																	return Json(CreateTestRunBugTrackerIssueCapabilitiesError(WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE));
																																}

																																try
																																{
																																	// Asks for issue types and stored queries, so the UI
																																	// can offer type filtering and the stored-query
																																	// mode.
																																	CapabilitiesResult result = projectProvider.BugTrackerApi.GetCapabilities(new CapabilitiesInformation
																																	{
																																		AdvancedSettings = CreateTestRunBugTrackerApiAdvancedSettings(resultProvider),
																																		ProjectID = bugTrackerProjectId.ToString(CultureInfo.InvariantCulture),
																																		WantIssueTypes = true,
																																		WantStoredQueries = true,
																																	});

																																	return Json(BugTrackerIssueSearchCapabilitiesViewModelHelper.ToIssueSearchCapabilitiesViewModel(result));
																																}
																																catch (Exception ex)
																																{
																																	LogCentral.Current.Error(ex, "Error during TestRunController.GetBugTrackerIssueSearchCapabilities.");
																																	// Prefers the message of the effective inner
																																	// exception and falls back to the outer message when
																																	// that yields null.
																																	return Json(CreateTestRunBugTrackerIssueCapabilitiesError(ex.GetEffectiveException()?.Message ?? ex.Message));
																																}
																															})
												  ;

												  return authResult;
											  });
		}

		/// <summary>
		/// Searches provider-backed issue candidates for the selected test-run result item.
		/// </summary>
		[HttpPost("bugtracker/issues/search")]
		[Produces("application/json")]
		public async Task<IActionResult> SearchBugTrackerIssues(
			int testRunId,
			int testCaseId,
			[FromBody] BugTrackerIssueSearchRequest request)
		{
			// Follows the same resolve, authorize and configuration checks as the capabilities
			// endpoint, but answers with BugTrackerIssueSearchResponse errors.
			return await DoCallExceptionWrapped(async () =>
											  {
												  Project project = this.GetCurrentProject();
												  if (project == null)
													  return ProjectNotFound();

												  User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
												  if (user == null)
													  return UserNotFound();

												  TestRun? testRun = project.TestRunManager.GetTestRunByID(testRunId);
												  if (testRun == null)
													  return TestRunNotFound(testRunId);

												  IActionResult authResult = await AuthorizeContinuableTestRunUpdateAccess(project,
																															user,
																															testRun,
																															async () =>
																															{
																																await Task.CompletedTask;

																																var variants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
																																PlannedTestCaseVariant? variant = variants.FirstOrDefault(x => x.ID == testCaseId);
																																PlannedTestCaseResultItem? resultItem = variant?.ResultItem;
																																if (resultItem == null)
																																	return Json(CreateTestRunBugTrackerIssueSearchError(WebResources.ResultItemNotFound));

																																var module = new Code.BusinessLogic.Modules.BugTrackerModule(project, () => user);
																																if (module == null || !module.IsEnabled)
																																	return Json(CreateTestRunBugTrackerIssueSearchError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));

																																var projectProvider = module.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;
																																if (projectProvider == null || !projectProvider.IsUsable)
																																	return Json(CreateTestRunBugTrackerIssueSearchError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));

																																// The request body is checked only after the tracker
																																// configuration, so a missing configuration is
																																// reported before a missing query.
																																if (request == null || IsTestRunBugTrackerIssueSearchQueryMissing(request))
																																	return Json(CreateTestRunBugTrackerIssueSearchError(WebUiRes.UiEnterIssueIdsOrASearchText_A849F7F9));

																																BugTrackerPropertyGridProviderBase resultProvider = resultItem.CreatePropertyGridProvider(module);
																																int bugTrackerProjectId = resultProvider.LookupBugTrackerProjectID();
																																if (projectProvider.BugtrackerType == BugTrackerType.AzureDevOps
																																	? !projectProvider.AzureDevOpsProjectId.HasValue
																																	: bugTrackerProjectId <= 0)
																																{
																																	return Json(CreateTestRunBugTrackerIssueSearchError(WebUiRes.UiNoBugTrackerProjectIsConfiguredForThis_62A309FE));
																																}

																																try
																																{
																																	// All matching issues are mapped before truncation,
																																	// so TotalCount reports the full number while Issues
																																	// holds at most TestRunBugTrackerIssuePreviewLimit
																																	// entries.
																																	var issues = LoadTestRunBugTrackerIssues(projectProvider, resultProvider, request, bugTrackerProjectId)
																																		.Select(CreateTestRunBugTrackerIssueViewModel)
																																		.ToList();

																																	return Json(new BugTrackerIssueSearchResponse
																																	{
																																		IsSuccess = true,
																																		Issues = issues.Take(TestRunBugTrackerIssuePreviewLimit).ToList(),
																																		TotalCount = issues.Count,
																																		PreviewLimit = TestRunBugTrackerIssuePreviewLimit,
																																	});
																																}
																																catch (Exception ex)
																																{
																																	LogCentral.Current.Error(ex, "Error during TestRunController.SearchBugTrackerIssues.");
																																	return Json(CreateTestRunBugTrackerIssueSearchError(ex.GetEffectiveException()?.Message ?? ex.Message));
																																}
																															})
												  ;

												  return authResult;
											  });
		}

		/// <summary>
		/// Builds one provider query from the request. Because the mode is normalized to one of
		/// four values, exactly one of IssueIDs, SearchText, ManualQuery or StoredQuery is set and
		/// the other three stay null. A blank IssueType means no type filter, attachments are never
		/// requested, and a null Issues list becomes an empty array.
		/// </summary>
		private static IReadOnlyList<DorbevanIssue> LoadTestRunBugTrackerIssues(
			ProjectPropertyGridProvider projectProvider,
			BugTrackerPropertyGridProviderBase resultProvider,
			BugTrackerIssueSearchRequest request,
			int bugTrackerProjectId)
		{
			// Any unknown or missing mode falls back to "ids", so the query is then read as a list
			// of issue IDs.
			string mode = NormalizeTestRunBugTrackerIssueSearchMode(request.Mode);
			string query = request.Query?.Trim() ?? string.Empty;

			IssuesForProjectResult result = projectProvider.BugTrackerApi.GetIssuesForProject(new IssuesForProjectInformation
			{
				AdvancedSettings = CreateTestRunBugTrackerApiAdvancedSettings(resultProvider),
				ProjectID = bugTrackerProjectId,
				IssueIDs = string.Equals(mode, "ids", StringComparison.OrdinalIgnoreCase)
							? SplitTestRunBugTrackerIssueIds(query)
							: null,
				SearchText = string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase)
							? query
							: null,
				ManualQuery = string.Equals(mode, "manual", StringComparison.OrdinalIgnoreCase)
							? query
							: null,
				StoredQuery = string.Equals(mode, "stored", StringComparison.OrdinalIgnoreCase)
							? query
							: null,
				IssueType = string.IsNullOrWhiteSpace(request.IssueType)
							? null
							: request.IssueType.Trim(),
				IncludeAttachments = false,
			});

			return result.Issues ?? Array.Empty<DorbevanIssue>();
		}

		/// <summary>
		/// Only "search" mode may run with a blank query. Every other mode, including the "ids"
		/// fallback, needs non-whitespace text. For example, Mode "manual" with Query "  " is
		/// rejected, while Mode "search" with an empty Query passes.
		/// </summary>
		private static bool IsTestRunBugTrackerIssueSearchQueryMissing(BugTrackerIssueSearchRequest request)
		{
			string mode = NormalizeTestRunBugTrackerIssueSearchMode(request.Mode);
			return !string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase)
				   && string.IsNullOrWhiteSpace(request.Query);
		}

		/// <summary>
		/// Matching ignores case, so "Search" and "SEARCH" both give "search", while null, empty or
		/// unrecognized values such as "keys" give "ids".
		/// </summary>
		private static string NormalizeTestRunBugTrackerIssueSearchMode(string? mode)
		{
			return mode switch
			{
				_ when string.Equals(mode, "search", StringComparison.OrdinalIgnoreCase) => "search",
				_ when string.Equals(mode, "manual", StringComparison.OrdinalIgnoreCase) => "manual",
				_ when string.Equals(mode, "stored", StringComparison.OrdinalIgnoreCase) => "stored",
				_ => "ids",
			};
		}

		/// <summary>
		/// Copies the advanced settings into a dictionary whose keys ignore case. Two settings
		/// whose keys differ only in case make ToDictionary throw, and the callers' catch blocks
		/// turn that into an error response.
		/// </summary>
		private static Dictionary<string, string> CreateTestRunBugTrackerApiAdvancedSettings(BugTrackerPropertyGridProviderBase provider)
		{
			return provider.LookupBugTrackerAdvancedSettings()
						   .ToDictionary(x => x.Key,
										 x => x.Value,
										 StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Splits on commas, semicolons, whitespace and line breaks, then expands "a-b" ranges of
		/// integers into single IDs. Everything else is kept verbatim, and duplicates are removed
		/// without regard to case, keeping the first occurrence. Example: "3-5, 4;ABC-7" gives
		/// "3","4","5","4" and then "ABC-7", which is left as is because "ABC" is not an integer,
		/// and the result is 3,4,5,ABC-7.
		/// </summary>
		private static string[] SplitTestRunBugTrackerIssueIds(string raw)
		{
			var values = new List<string>();
			foreach (string part in (raw ?? string.Empty).Split(new[] { ",", ";", "\r", "\n", "\t", " " }, StringSplitOptions.RemoveEmptyEntries)
														 .Select(x => x.Trim())
														 .Where(x => x.Length > 0))
			{
				// Empty pieces are dropped, so "-5" splits to a single part and is kept as the
				// literal "-5". A reversed range such as "12-10" fails end > start and is also
				// kept literally.
				string[] rangeParts = part.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
				if (rangeParts.Length == 2
					&& int.TryParse(rangeParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int start)
					&& int.TryParse(rangeParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int end)
					&& start != 0
					&& end > start)
				{
					// Caps a range at TestRunBugTrackerIssuePreviewLimit IDs counted from start,
					// so a huge range like "1-2000000000" cannot flood the request. The arithmetic
					// is done in long so start plus the limit cannot overflow int.
					long last = Math.Min(end, (long)start + TestRunBugTrackerIssuePreviewLimit - 1);
					for (long i = start; i <= last; i++)
					{
						values.Add(i.ToString(CultureInfo.InvariantCulture));
					}
				}
				else
				{
					values.Add(part);
				}
			}

			return values.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		}

		/// <summary>
		/// Chooses the display key by preferring the alternative ID and falling back to the
		/// numeric-style IssueID. Example: IssueID "42" with AlternativeIssueID "ABC-42" gives key
		/// "ABC-42", and a blank alternative gives "42". A missing Summary shows the key instead,
		/// and null type and state become empty strings.
		/// </summary>
		private static BugTrackerIssueViewModel CreateTestRunBugTrackerIssueViewModel(DorbevanIssue issue)
		{
			string issueId = issue.IssueID ?? string.Empty;
			string alternativeIssueId = issue.AlternativeIssueID ?? string.Empty;
			string key = string.IsNullOrWhiteSpace(alternativeIssueId) ? issueId : alternativeIssueId;
			if (string.IsNullOrWhiteSpace(key))
				key = issueId;

			return new BugTrackerIssueViewModel
			{
				Key = key,
				IssueId = issueId,
				AlternativeIssueId = alternativeIssueId,
				Summary = issue.Summary ?? key,
				Type = issue.Type ?? string.Empty,
				State = issue.State ?? string.Empty,
				Details = BugTrackerItemViewModelHelper.ToDetailViewModels(issue),
			};
		}

		/// <summary>
		/// Returns 0 for any text that is not a plain invariant-culture integer, for example
		/// "ABC-42" or "".
		/// </summary>
		private static int ParseTestRunBugTrackerIssueId(string raw)
		{
			return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
					   ? value
					   : 0;
		}

		/// <summary>
		/// An existing item counts as a match by numeric ID, by alternative ID ignoring case, or
		/// when its AlternativeIssueIDIntelligent equals the view-model key. Blank alternative IDs
		/// and keys are skipped, so empty strings never match every item.
		/// </summary>
		private static bool HasTestRunBugTrackerIssue(
			IEnumerable<BugTrackerItem> existingItems,
			BugTrackerIssueViewModel issue,
			int issueId)
		{
			string alternativeIssueId = issue.AlternativeIssueId ?? string.Empty;
			string key = issue.Key ?? string.Empty;
			return existingItems.Any(existing =>
								   existing.IssueID == issueId
								   || (!string.IsNullOrWhiteSpace(alternativeIssueId)
										   && string.Equals(existing.AlternativeIssueID, alternativeIssueId, StringComparison.OrdinalIgnoreCase))
								   || (!string.IsNullOrWhiteSpace(key)
										   && string.Equals(existing.AlternativeIssueIDIntelligent, key, StringComparison.OrdinalIgnoreCase)));
		}

		/// <summary>
		/// Error shape for the search endpoint. Issues, TotalCount and PreviewLimit keep their
		/// default values.
		/// </summary>
		private static BugTrackerIssueSearchResponse CreateTestRunBugTrackerIssueSearchError(string message)
		{
			return new BugTrackerIssueSearchResponse
			{
				IsSuccess = false,
				Message = message,
			};
		}

		/// <summary>
		/// Error shape for the capabilities endpoint, carrying only the failure flag and the
		/// message.
		/// </summary>
		private static BugTrackerIssueSearchCapabilitiesResponse CreateTestRunBugTrackerIssueCapabilitiesError(string message)
		{
			return new BugTrackerIssueSearchCapabilitiesResponse
			{
				IsSuccess = false,
				Message = message,
			};
		}

		/// <summary>
		/// Refreshes the live status shown for the bug tracker items already attached to a planned test
		/// case result item. It intentionally does not create or attach new bug tracker items.
		/// </summary>
		[HttpPost("bugtracker/status/refresh")]
		[Produces("application/json")]
		public async Task<IActionResult> RefreshBugTrackerStatus(int testRunId, int testCaseId)
		{
			// Only re-reads the status of linked items. Permission is checked twice after the item
			// is found: edit rights on the variant and the right to refresh through the module.
			// Either failure gives HTTP 403, not a JSON error.
			return await DoCallExceptionWrapped(async () =>
											  {
												  Project project = this.GetCurrentProject();
												  if (project == null)
													  return ProjectNotFound();

												  User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
												  if (user == null)
													  return UserNotFound();

												  TestRun? testRun = project.TestRunManager.GetTestRunByID(testRunId);
												  if (testRun == null)
													  return TestRunNotFound(testRunId);

												  IActionResult authResult = await AuthorizeContinuableTestRunUpdateAccess(project,
																															user,
																															testRun,
																															async () =>
																															{
																																await Task.CompletedTask;

																																var variants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
																																var variant = variants.FirstOrDefault(x => x.ID == testCaseId);
																																var resultItem = variant?.ResultItem;
																																if (resultItem == null)
																																	return Json(BugTrackerStatusSyncResponseFactory.CreateError(WebResources.ResultItemNotFound));

																																// variant is non-null here because a null variant
																																// already left through the resultItem check above.
																																if (!CanEditTestRunBugTrackerItems(project, user, variant!))
																																	return HttpForbiddenResult();

																																// Uses the host's shared module, so a missing or
																																// disabled module gets its own "not enabled"
																																// message, unlike the search endpoints.
																																var module = project.Context.Host.BugTrackerModule;
																																if (module == null || !module.IsEnabled)
																																	return Json(BugTrackerStatusSyncResponseFactory.CreateError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));

																																var projectProvider = module.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;
																																if (projectProvider == null || !projectProvider.IsUsable)
																																	return Json(BugTrackerStatusSyncResponseFactory.CreateError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, project.ProvidingContextInfo)));

																																// The refresh permission is checked against the
																																// module, after the configuration checks, so a
																																// misconfigured tracker is reported before a missing
																																// permission.
																																if (!TestRunsController.CanRefreshBugTrackerStatus(user, module))
																																	return HttpForbiddenResult();

																																// The refresh is limited to items linked to this one
																																// result item, selected by the "test-result" scope
																																// and the result item's ID.
																																var refreshResult = new Code.BusinessLogic.BugTracker.DefectWorkflowService().RefreshAllStatuses(project,
																																																										user,
																																																										"test-result",
																																																										resultItem.ID);
																																// Status messages are built with the current
																																// thread's UI culture.
																																var response = BugTrackerStatusSyncResponseFactory.CreateSuccess(refreshResult,
																																																				 Thread.CurrentThread.CurrentUICulture);
																																// The item list is rebuilt after the refresh, so the
																																// response shows the updated statuses and not the
																																// state from before the call.
																																response.BugTrackerItems = CreateTestRunResultBugTrackerItemModels(project,
																																																				  user,
																																																				  resultItem);
																																return Json(response);
																															})
												 ;

												 // Returns the outcome of the authorization wrapper,
												 // which is the callback's result when the callback
												 // ran.
												 return authResult;
						 });
		}
	}
}
