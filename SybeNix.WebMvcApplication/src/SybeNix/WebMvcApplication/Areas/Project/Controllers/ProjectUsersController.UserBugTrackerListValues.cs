/*
 * Answers a JSON POST with the selectable values for one advanced bug tracker setting in a user's
 * bug tracker configuration. It resolves the project and the caller and checks the setting key.
 * TryGetUserBugTrackerConfigurationContext then supplies the target user and two grid providers:
 * one user-level and one project-level. The project provider's bug tracker API is queried with a
 * chosen tracker project id and the advanced settings, and the result is mapped into sorted view
 * models. Failures come back as JSON built by CreateUserBugTrackerListValuesError rather than as
 * error status codes.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed partial class ProjectUsersController : ProjectMvcBaseController {
	[HttpPost]
	[Route("user-bug-tracker/list-values", Name = "ProjectRouteUserBugTrackerListValues"), SetProjectUserNavigationItem(ProjectUserNavigationSelection.UserOverview)]
		[Produces("application/json")]
	public IActionResult UserBugTrackerListValues([FromBody] ProjectUserBugTrackerConfigurationListValuesRequest request) => DoCallExceptionWrapped(() => {
		Project? currentProject = this.GetCurrentProject();
		if (currentProject is null) {
			return ProjectNotFound();
		}

		User? currentProjectUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
		if (currentProjectUser is null) {
			return UserNotFound();
		}

		// A null request and a blank or whitespace-only key both produce the same "setting not
		// found" error.
		string settingKey = request?.SettingKey?.Trim() ?? string.Empty;
		if (request is null || settingKey.Length == 0) {
			return Json(CreateUserBugTrackerListValuesError(WebUiRes.UiTheAdvancedSettingWasNotFound_8E7B3D90));
		}

		// A non-null result is a ready-made error response and is returned unchanged. When it is
		// null, the out values below are used with ! on the assumption that they were set.
		IActionResult? errorResult = TryGetUserBugTrackerConfigurationContext(
			currentProject,
			currentProjectUser,
			request.UserId,
			out User? targetUser,
			out BugTrackerPropertyGridProviderBase? gridProvider,
			out ProjectPropertyGridProvider? projectGridProvider);

		if (errorResult is not null) {
			return errorResult;
		}

		if (!projectGridProvider!.IsUsable) {
			return Json(CreateUserBugTrackerListValuesError(string.Format(WebUiRes.UiTheBugTrackerIsNotFullyConfiguredFor_C89EA4CB, targetUser!.ProvidingContextInfo)));
		}

		// Any exception while building the advanced settings or calling the tracker API is caught
		// and returned as JSON with IsSuccess false and the exception message.
		try {
			Dictionary<string, string>? advancedSettings = CreateUserBugTrackerAdvancedSettings(projectGridProvider, gridProvider!, request.BugTrackerAdvancedSettings);

			// The id is chosen in order: request, then user provider, then project provider. For
			// example, a request id of 0, a user lookup of 0 and a project lookup of 12 give 12,
			// while a request id of 5 is used directly.
			int overrideBugTrackerProjectId = request.BugTrackerProjectId > 0 ? request.BugTrackerProjectId : gridProvider!.LookupBugTrackerProjectID();
			if (overrideBugTrackerProjectId <= 0) {
				overrideBugTrackerProjectId = projectGridProvider.LookupBugTrackerProjectID();
			}

			var resultBtListValues = projectGridProvider.BugTrackerApi.GetListValues(new FieldListValuesInformation {
				ProjectID = overrideBugTrackerProjectId,
				SettingKey = settingKey,
				AdvancedSettings = advancedSettings,
			});

			// An entry is dropped only when both Value and Name are blank; otherwise each falls
			// back to the other. For example, Value "" and Name "High" give value and name "High".
			// Value and Text both hold the combined string, and the list is sorted by Text using
			// the current culture, ignoring case. A null result or null Values gives an empty
			// list.
			List<TestLibraryBugTrackerConfigurationListValueViewModel> values = resultBtListValues?.Values?
				.Where(x => !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name))
				.Select(x => {
					string value = !string.IsNullOrWhiteSpace(x.Value) ? x.Value : x.Name ?? string.Empty;
					string name = !string.IsNullOrWhiteSpace(x.Name) ? x.Name : value;
					string text = BugTrackerHelper.CombineAdvancedSettingValue(name, value);
					return new TestLibraryBugTrackerConfigurationListValueViewModel {
						Name = name,
						Value = text,
						Text = text,
					};
				})
				.OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase)
				.ToList() ?? [];

			return Json(new TestLibraryBugTrackerConfigurationListValuesResponse {
				IsSuccess = true,
				Values = values,
			});
		} catch (Exception ex) {
			return Json(CreateUserBugTrackerListValuesError(ex.Message));
		}
	});
}
