/*
 * Handles three JSON POST endpoints that update parts of a test run's details page: the bug
 * tracker configuration, the run's object attributes and its promoted (dynamic) attribute values.
 * All three take the same path: resolve the current project, user and test run; authorize an
 * Update through AuthorizeTestRunAccess; check CanEditTestRun; and validate the body's run id.
 * Then, under the project's stateless-operation lock, each re-reads the run and its planning
 * snapshot, re-checks write rights and compares the client's edit fingerprint. Only after that
 * does it apply the change and read the snapshot again, so the response carries the fingerprint
 * for the next edit. The private helpers validate, create, clone, delete and store attributes for
 * the object- and dynamic-attribute endpoints.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Localization;

using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	#region Using directives

	#endregion

	#pragma warning disable CS1591

	[Area("Project")]
	[Route("project/TestRun")]
	[Authorize(Policy = "project")]
	public sealed partial class TestRunController : ProjectMvcBaseController
	{
		[HttpPost("details/{id:int}/bugtracker")]
		[Produces("application/json")]
		public async Task<IActionResult> UpdateDetailsBugTrackerConfiguration(int id, [FromBody] TestRunDetailsBugTrackerConfigurationUpdateRequest request)
		{
			return await this.DoProjectEdit(async delegate
			{
				Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
				if (project == null)
				{
					return this.ProjectNotFound();
				}
				User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (user == null)
				{
					return this.UserNotFound();
				}
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun = project.TestRunManager.GetTestRunByID(id);
				if (testRun == null)
				{
					return this.TestRunNotFound(id);
				}
				// The run fetched above is used only for authorization, early checks and as the
				// lock target; the state that is written is re-read inside the lock below.
				return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async delegate
				{
					if (!new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunUserActionsController(project, user).CanEditTestRun())
					{
						return HttpForbiddenResult();
					}
					// A TestRunId of zero or less in the body counts as not given, so only a
					// positive mismatch is rejected: with route id 7, a body id of 0 passes but 8
					// returns the invalid-id message.
					if (request == null || (request.TestRunId > 0 && request.TestRunId != id))
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiInvalidId_4D1CE6D5
						});
					}
					// The pattern match fails when the host's module is null or does not implement
					// IBugTrackerModule, so both cases give the not-enabled message, as does a
					// disabled module.
					if (!(project.Context.Host.BugTrackerModule is Code.BusinessLogic.Modules.IBugTrackerModule iBugTrackerModule) || !project.Context.Host.BugTrackerModule.IsEnabled)
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F
						});
					}
					// Checked here against the run read before the lock, and again at the write
					// step against the freshly read run, since the run may change in between.
					if (!iBugTrackerModule.IsConfigurable(testRun))
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiTheBugTrackerSettingsCouldNotBeSaved_Manual
						});
					}
					string editFingerprint;
					// The lock spans re-read, permission check, fingerprint check, store and
					// second read, so the returned fingerprint reflects exactly this write.
					using (project.LockManager.LockForStatelessOperation(testRun))
					{
						var (latestTestRun, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						if (latestTestRun == null || planningSnapshot == null)
						{
							return TestRunNotFound(id);
						}
						if (!CanWriteRunDetails(project, user, latestTestRun) || !iBugTrackerModule.IsConfigurable(latestTestRun))
						{
							return HttpForbiddenResult();
						}
						// If the client's fingerprint no longer matches the current snapshot,
						// nothing is stored and a 409 carries the snapshot's conflict payload back
						// to the client.
						if (!planningSnapshot.Matches(request.ExpectedEditFingerprint))
						{
							return Conflict(planningSnapshot.AsConflictResponse());
						}
						// The fresh instance replaces the earlier one so the stored values and the
						// returned bug tracker view model come from the same object.
						testRun = latestTestRun;
						TestLibraryBugTrackerSettingsHelper.StoreConfiguration(testRun, request.ProjectId, request.AdvancedSettings);
						testRun.Store();
						(var _, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						// The snapshot is read again after storing; if that read gives no
						// snapshot, the response's editFingerprint is null.
						editFingerprint = planningSnapshot?.ExpectedEditFingerprint;
					}
					// Nothing is awaited here; this only lets the delegate stay async while all
					// work runs synchronously.
					await Task.CompletedTask;
					return Json(new
					{
						success = true,
						editFingerprint,
						message = WebUiRes.UiBugTrackerSettingsSaved_50138422,
						bugTracker = TestRunsViewModelHelper.CreateDetailsBugTrackerViewModel(testRun, user)
					});
				});
			});
		}

		[HttpPost("details/{id:int}/object-attributes")]
		[Produces("application/json")]
		public async Task<IActionResult> UpdateDetailsObjectAttributes(int id, [FromBody] TestRunDetailsObjectAttributesUpdateRequest request)
		{
			return await this.DoProjectEdit(async delegate
			{
				Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
				if (project == null)
				{
					return this.ProjectNotFound();
				}
				User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (user == null)
				{
					return this.UserNotFound();
				}
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun = project.TestRunManager.GetTestRunByID(id);
				if (testRun == null)
				{
					return this.TestRunNotFound(id);
				}
				return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async delegate
				{
					await Task.CompletedTask;
					if (!new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunUserActionsController(project, user).CanEditTestRun())
					{
						return HttpForbiddenResult();
					}
					if (request == null || (request.TestRunId > 0 && request.TestRunId != id))
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiInvalidId_4D1CE6D5
						});
					}
					// The whole object-attributes section can be switched off for the project, in
					// which case no change is attempted.
					if (!TestRunsViewModelHelper.HasDetailsObjectAttributesSection(project))
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiObjectAttributesAreDisabled_Manual
						});
					}
					string error;
					IAttributeAware attributeAware;
					string editFingerprint;
					using (project.LockManager.LockForStatelessOperation(testRun))
					{
						var (latestTestRun, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						if (latestTestRun == null || planningSnapshot == null)
						{
							return TestRunNotFound(id);
						}
						if (!CanWriteRunDetails(project, user, latestTestRun))
						{
							return HttpForbiddenResult();
						}
						if (!planningSnapshot.Matches(request.ExpectedEditFingerprint))
						{
							return Conflict(planningSnapshot.AsConflictResponse());
						}
						attributeAware = latestTestRun;
						// Deletions run before saves, and the save loop stops at the first item
						// that returns a message; that message becomes the response after the lock
						// is released, while the fingerprint is still re-read.
						error = DeleteDetailsObjectAttributes(project, attributeAware, request.DeletedAttributeIds);
						if (string.IsNullOrEmpty(error))
						{
							foreach (TestRunDetailsObjectAttributeSaveItem attribute in request.Attributes)
							{
								error = SaveDetailsObjectAttribute(project, attributeAware, attribute);
								if (!string.IsNullOrEmpty(error))
								{
									break;
								}
							}
						}
						(var _, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						editFingerprint = planningSnapshot?.ExpectedEditFingerprint;
					}
					if (!string.IsNullOrEmpty(error))
					{
						return Json(new
						{
							success = false,
							message = error
						});
					}
					// Both models are built from the run read inside the lock, so the client
					// receives its attribute list after the deletes and saves.
					return Json(new
					{
						success = true,
						message = WebUiRes.UiObjectAttributesSaved_Manual,
						editFingerprint,
						objectAttributes = TestRunsViewModelHelper.CreateDetailsObjectAttributeModels(attributeAware),
						objectAttributeStyleFields = TestRunsViewModelHelper.CreateDetailsObjectAttributeStyleFieldModels(attributeAware)
					});
				});
			});
		}

		/// <summary>
		/// Returns an empty string on success or the not-found message for the first id that is not
		/// a direct attribute of the run. A null list is treated as empty, and ids of zero or less
		/// and duplicates are dropped, so [3, 0, 3, -1] deletes only attribute 3. Ids earlier in
		/// the list are deleted before a later one fails.
		/// </summary>
		private static string DeleteDetailsObjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, IAttributeAware attributeAware, IReadOnlyCollection<int> deletedAttributeIds)
		{
			foreach (int attributeId in (deletedAttributeIds ?? Array.Empty<int>()).Where((int id) => id > 0).Distinct())
			{
				Attribute attribute = project.AttributeManager.GetAttributeByID(attributeId);
				if (!TestRunsViewModelHelper.IsDirectDetailsObjectAttribute(attributeAware, attribute))
				{
					return WebUiRes.UiObjectAttributeWasNotFound_Manual;
				}
				attribute.Delete();
			}
			return string.Empty;
		}

		/// <summary>
		/// Validates one save item and stores it, returning an empty string on success or a
		/// user-facing message. A positive Id edits an attribute already visible on the run;
		/// otherwise a new one is created, possibly bound to a style field.
		/// </summary>
		private static string SaveDetailsObjectAttribute(Runtime.Code.BusinessLogic.Projects.Project project, IAttributeAware attributeAware, TestRunDetailsObjectAttributeSaveItem item)
		{
			string name = item.Name?.Trim() ?? string.Empty;
			if (string.IsNullOrWhiteSpace(name))
			{
				return WebUiRes.UiTheNameIsRequired_727D7228;
			}
			// A positive Id is looked up among the run's cumulated effective attributes; zero or
			// less creates a new attribute.
			Attribute attribute = ((item.Id > 0) ? FindDetailsObjectAttribute(attributeAware, item.Id) : CreateDetailsObjectAttribute(project, attributeAware, item));
			if (attribute == null)
			{
				// Creation only yields null when a style field was requested but is unavailable,
				// which gets its own message; any other null means the given Id was not found.
				if (item.Id <= 0 && item.AttributeStyleFieldId > 0)
				{
					return WebUiRes.UiObjectAttributeStyleFieldIsNotAvailable_Manual;
				}
				return WebUiRes.UiObjectAttributeWasNotFound_Manual;
			}
			// Names are compared trimmed and ordinal, so "Owner " matches "Owner" but "owner" is
			// rejected as a rename.
			if (item.Id > 0 && !string.Equals(attribute.Name?.Trim(), name, StringComparison.Ordinal))
			{
				return WebUiRes.UiObjectAttributeNameCannotBeChanged_Manual;
			}
			// An attribute that is visible on the run but not directly its own is left untouched
			// when the content is equal; otherwise it is cloned with fresh IDs, and the copy is
			// stored on the run instead of editing the source.
			if (!TestRunsViewModelHelper.IsDirectDetailsObjectAttribute(attributeAware, attribute))
			{
				if (HasSameDetailsObjectAttributeContent(attribute, item))
				{
					return string.Empty;
				}
				attribute = (Attribute)attribute.Clone();
				attribute.ResetID();
				attribute.ResetUniqueID();
			}
			// Setting Parent attaches a new or cloned attribute to the run before it is stored.
			attribute.Parent = attributeAware;
			attribute.UICategoryName = NormalizeDetailsObjectAttributeCategoryName(item.CategoryName);
			attribute.Name = name;
			attribute.Value = item.Value?.Trim() ?? string.Empty;
			attribute.Entail = item.Entail;
			attribute.Store();
			return string.Empty;
		}

		/// <summary>
		/// Returns a plain new attribute when no style field id is given, null when the requested
		/// field is not available for the run, and otherwise one bound to that field. Value is
		/// seeded with the field's expanded default, and the caller then assigns the request value
		/// before storing.
		/// </summary>
		private static Attribute CreateDetailsObjectAttribute(Runtime.Code.BusinessLogic.Projects.Project project, IAttributeAware attributeAware, TestRunDetailsObjectAttributeSaveItem item)
		{
			Attribute attribute = project.AttributeManager.CreateNewAttribute();
			if (item.AttributeStyleFieldId <= 0)
			{
				return attribute;
			}
			AttributeStyleField attributeStyleField = FindAvailableDetailsObjectAttributeStyleField(attributeAware, item.AttributeStyleFieldId);
			if (attributeStyleField == null)
			{
				return null;
			}
			attribute.AttributeStyleField = attributeStyleField;
			attribute.Value = attributeStyleField.FieldInfo.DefaultValueExpanded;
			return attribute;
		}

		/// <summary>
		/// Only fields of the run's effective default attribute style qualify, and only if the
		/// helper reports them available for this run; with no style or no fields the result is
		/// null.
		/// </summary>
		private static AttributeStyleField FindAvailableDetailsObjectAttributeStyleField(IAttributeAware attributeAware, int attributeStyleFieldId)
		{
			AttributeStyle effectiveDefaultAttributeStyleForThisElement = attributeAware.EffectiveDefaultAttributeStyleForThisElement;
			AttributeStyleFieldCollection fields = effectiveDefaultAttributeStyleForThisElement?.Fields;
			if (fields == null || fields.Count <= 0)
			{
				return null;
			}
			return fields.Cast<AttributeStyleField>().FirstOrDefault((AttributeStyleField field) => field.ID == attributeStyleFieldId && TestRunsViewModelHelper.IsDetailsObjectAttributeStyleFieldAvailable(attributeAware, field));
		}

		/// <summary>
		/// Returns the first attribute with the given ID, or null when none of the run's cumulated
		/// effective attributes has it.
		/// </summary>
		private static Attribute FindDetailsObjectAttribute(IAttributeAware attributeAware, int id)
		{
			return attributeAware.CumulatedEffectiveAttributes.Cast<Attribute>().FirstOrDefault((Attribute attribute) => attribute.ID == id);
		}

		/// <summary>
		/// Compares the category after normalizing, the values after trimming with null as empty,
		/// and Entail; a stored value "abc" equals a requested " abc ", so no copy is made.
		/// </summary>
		private static bool HasSameDetailsObjectAttributeContent(Attribute attribute, TestRunDetailsObjectAttributeSaveItem item)
		{
			if (string.Equals(attribute.UICategoryName, NormalizeDetailsObjectAttributeCategoryName(item.CategoryName), StringComparison.Ordinal) && string.Equals(attribute.Value?.Trim() ?? string.Empty, item.Value?.Trim() ?? string.Empty, StringComparison.Ordinal))
			{
				return attribute.Entail == item.Entail;
			}
			return false;
		}

		/// <summary>
		/// Trims the category name and falls back to Attribute.DefaultUICategoryName for null or
		/// blank input, so "  " and null both map to the default.
		/// </summary>
		private static string NormalizeDetailsObjectAttributeCategoryName(string value)
		{
			string text = value?.Trim() ?? string.Empty;
			if (!string.IsNullOrWhiteSpace(text))
			{
				return text;
			}
			return Attribute.DefaultUICategoryName;
		}

		[HttpPost("details/{id:int}/dynamic-attributes")]
		[Produces("application/json")]
		public async Task<IActionResult> UpdateDetailsDynamicAttributes(int id, [FromBody] TestRunDetailsDynamicAttributesUpdateRequest request)
		{
			return await this.DoProjectEdit(async delegate
			{
				Runtime.Code.BusinessLogic.Projects.Project project = this.GetCurrentProject();
				if (project == null)
				{
					return this.ProjectNotFound();
				}
				User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (user == null)
				{
					return this.UserNotFound();
				}
				Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun testRun = project.TestRunManager.GetTestRunByID(id);
				if (testRun == null)
				{
					return this.TestRunNotFound(id);
				}
				return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async delegate
				{
					if (!new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunUserActionsController(project, user).CanEditTestRun())
					{
						return HttpForbiddenResult();
					}
					if (request == null || (request.TestRunId > 0 && request.TestRunId != id))
					{
						return Json(new
						{
							success = false,
							message = WebUiRes.UiInvalidId_4D1CE6D5
						});
					}
					IAttributeAware attributeAware;
					string editFingerprint;
					using (project.LockManager.LockForStatelessOperation(testRun))
					{
						var (latestTestRun, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						if (latestTestRun == null || planningSnapshot == null)
						{
							return TestRunNotFound(id);
						}
						if (!CanWriteRunDetails(project, user, latestTestRun))
						{
							return HttpForbiddenResult();
						}
						if (!planningSnapshot.Matches(request.ExpectedEditFingerprint))
						{
							return Conflict(planningSnapshot.AsConflictResponse());
						}
						attributeAware = latestTestRun;
						// Only promoted fields present in the request are written; the response
						// then rebuilds the promoted attributes from the same run.
						SaveDetailsDynamicAttributes(attributeAware, request.Attributes);
						(var _, planningSnapshot) = PlanningEditState.ReadRun(project, id);
						editFingerprint = planningSnapshot?.ExpectedEditFingerprint;
					}
					await Task.CompletedTask;
					return Json(new
					{
						success = true,
						message = WebUiRes.UiTheTestRunWasSaved_3B8C748D,
						editFingerprint,
						promotedAttributes = AttributeViewModelHelper.CreatePromotedAttributes(project, attributeAware)
					});
				});
			});
		}

		/// <summary>
		/// Walks the promoted fields of the run's effective default style and writes values only
		/// for fields whose type is editable, which have a matching request value and an existing
		/// attribute. Request values whose Id matches no promoted field are ignored, and for
		/// duplicate Ids the first wins. Each value is converted for its field before storing.
		/// </summary>
		private static void SaveDetailsDynamicAttributes(IAttributeAware attributeAware, IReadOnlyCollection<TestRunDetailsDynamicAttributeSaveValue> values)
		{
			AttributeStyleFieldCollection promotedFields = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.PromotedFields;
			// With no promoted fields or no values there is nothing to match, so the method
			// returns without storing anything.
			if (promotedFields == null || promotedFields.Count <= 0 || values == null || values.Count <= 0)
			{
				return;
			}
			foreach (AttributeStyleField field in promotedFields)
			{
				if (!CanEditDetailsDynamicAttribute(field.FieldType))
				{
					continue;
				}
				TestRunDetailsDynamicAttributeSaveValue value = values.FirstOrDefault((TestRunDetailsDynamicAttributeSaveValue x) => x.Id == field.ID);
				if (value == null)
				{
					continue;
				}
				Attribute attribute = attributeAware.GetAttribute(field);
				if (attribute != null)
				{
					attribute.Value = AttributeViewModelHelper.PrepareEditableValueForStorage(field, value.Value);
					attribute.Store();
				}
			}
		}

		/// <summary>
		/// Accepts field type values 0 to 5 and 9 to 12. The unsigned casts turn each range into
		/// one comparison: type 10 gives 10 - 9 = 1 ≤ 3, while type 7 fails both since 7 &gt; 5 and
		/// 7 - 9 wraps to a huge unsigned number.
		/// </summary>
		private static bool CanEditDetailsDynamicAttribute(AttributeStyleFieldType type)
		{
			if ((uint)type <= 5u || (uint)(type - 9) <= 3u)
			{
				return true;
			}
			return false;
		}
	}

	#pragma warning restore CS1591
}
