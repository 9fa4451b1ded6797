/*
 * Handles a POST that loads the selectable values of one advanced bug tracker setting for the
 * performed tests area and returns them as JSON. It first resolves the current project and user,
 * then checks the setting key. Next, TryGetPerformedTestsBugTrackerConfigurationContext supplies
 * the settings provider, definition and bug tracker provider, and the request is refused if that
 * provider is not usable. After that it builds advanced settings from the request, chooses a bug
 * tracker project ID, asks the bug tracker API for the list values, and tidies and sorts them for
 * the view.
 */
using System;
using System.Linq;
using System.Security.Claims;
using BugTrackerApi;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using VelbeLio;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlanning;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	public sealed partial class PerformedTestsController : ProjectMvcBaseController
	{
		[HttpPost]
		[Route("bugtracker-configuration/listvalues")]
		public IActionResult PerformedTestsBugTrackerConfigurationListValues(
			TestLibraryBugTrackerConfigurationListValuesRequest request)
		{
			var project = this.GetCurrentProject();
			if (project == null)
			{
				return this.ProjectNotFound();
			}

			var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
			if (user == null)
			{
				return this.UserNotFound();
			}

			// A null request or a blank or whitespace-only key both end here with the same
			// not-found error, because trimming turns whitespace into an empty key.
			string settingKey = request?.SettingKey?.Trim() ?? string.Empty;
			if (request == null || settingKey.Length == 0)
			{
				return this.Json(CreatePerformedTestsBugTrackerListValuesError(
					WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
			}

			// The helper reports failure by returning a non-null result. Only when it returns null
			// are the three out values used below.
			var failureResult = this.TryGetPerformedTestsBugTrackerConfigurationContext(
				project,
				user,
				request.ItemKind,
				request.Id,
				out var settingsProvider,
				out var definition,
				out var provider);
			if (failureResult != null)
			{
				return failureResult;
			}

			if (!provider.IsUsable)
			{
				return this.Json(CreatePerformedTestsBugTrackerListValuesError(
					string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, settingsProvider.ProvidingContextInfo)));
			}

			try
			{
				var advancedSettings = CreatePerformedTestsBugTrackerApiAdvancedSettings(
					provider,
					definition,
					request.AdvancedSettings);
				// The ID is chosen in order: the request's ID, then the definition's, then the
				// provider's. For example, request 0 and definition -1 fall through to the
				// provider's lookup. A request ID of 7 is used as is.
				int bugTrackerProjectID =
					request.ProjectId > 0
						? request.ProjectId
						: definition.LookupBugTrackerProjectID();
				if (bugTrackerProjectID <= 0)
				{
					bugTrackerProjectID = provider.LookupBugTrackerProjectID();
				}

				var information =
					new FieldListValuesInformation
					{
						ProjectID = bugTrackerProjectID,
						SettingKey = settingKey,
						AdvancedSettings = advancedSettings
					};
				var result = provider.BugTrackerApi.GetListValues(information);
				// A null result or a null value list gives an empty list. Entries whose value and
				// name are both blank are dropped, so every kept entry has at least one non-blank
				// field.
				var values = result?.Values?
					.Where(x => !string.IsNullOrWhiteSpace(x.Value) ||
					            !string.IsNullOrWhiteSpace(x.Name))
					.Select(x =>
					{
						// A missing or blank value takes the name and a missing or blank name takes
						// the value, so each kept entry has both.
						var resolvedValue = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty;
						var resolvedName = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : resolvedValue;
						// Value and Text both carry the combined string, while Name keeps the
						// resolved name alone.
						var resolvedText = BugTrackerHelper.CombineAdvancedSettingValue(
							resolvedName,
							resolvedValue);
						return new TestLibraryBugTrackerConfigurationListValueViewModel
						{
							Name = resolvedName,
							Value = resolvedText,
							Text = resolvedText
						};
					})
					.OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
					.ToList() ?? [];
				var response = new TestLibraryBugTrackerConfigurationListValuesResponse
				{
					IsSuccess = true,
					Values = values
				};
				return this.Json(response);
			}
			catch
			{
				// Any exception from building the settings or from the API call is swallowed here,
				// and the response carries an empty value list.
				var response = new TestLibraryBugTrackerConfigurationListValuesResponse
				{
					IsSuccess = true,
					Values = []
				};
				return this.Json(response);
			}
		}
	}
}
