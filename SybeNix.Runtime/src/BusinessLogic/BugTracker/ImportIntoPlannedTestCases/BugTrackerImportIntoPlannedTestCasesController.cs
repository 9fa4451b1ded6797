/*
 * Pulls new bug-tracker notes into the descriptions of the objects that own bug-tracker issues,
 * and remembers what the last pull found. CheckForModifiedBugTrackerIssues reads the stored
 * last-check date and runs doCheckForModifiedBugTrackerIssues over every BugTrackerItem row. It
 * then stores the result as a serialized string in the project's dynamic settings. Each issue
 * owner is reduced to a PlannedTestCase and tested against the context item by
 * isBugTrackerAwareInContext, which both the check and the later filtering in GetLastCheckResult
 * use. Owners that received notes get an import flag and date, which narrows what the next check
 * appends to them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Params;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases
{
	/// <summary>
	/// Keeps only the project; all lasting state lives in the dynamic settings of the project and
	/// of the issue owners, under the keys below.
	/// </summary>
	public sealed class BugTrackerImportIntoPlannedTestCasesController
	{
		private Project project;
		
		/// <summary>
		/// The first two keys are written on each imported owner by MarkAsImported; the last two
		/// are stored in the project settings.
		/// </summary>
		private const string SettingsKeyImportedFromBugTracker = "imported-from-bugtracker";
		private const string SettingsKeyBugTrackerImportDate = "bugtracker-import-date";
		private const string SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues = "bugtracker-last-check-for-modified-bug-tracker-issues";
		private const string SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult = "bugtracker-last-check-for-modified-bug-tracker-issues-result";

		/// <summary>
		/// Builds a new result holding only the items whose owner lies in the context, with
		/// ImportedNoteCount recounted from the kept items; e.g. a stored result of 5 notes, 2 of
		/// them on cases under the context container, yields a count of 2. A null context returns
		/// the stored result unfiltered, and a null result stays null.
		/// </summary>
		private BugTrackerModificationResult filterResultToContext(BugTrackerModificationResult result, DBObjectBase contextItem)
		{
			if (result is null || contextItem is null)
			{
				return result;
			}

			var items = result.Items is null ? Array.Empty<BugTrackerModificationResultItem>() : result.Items.Where(item => isResultItemInContext(item, contextItem)).ToArray();
			return new BugTrackerModificationResult { ImportedNoteCount = items.Length, Items = items };
		}

		/// <summary>
		/// Reloads the owner from its stored ID and type name, so an item whose owner no longer
		/// loads as IBugTrackerAware drops out; items without a positive ID or a type name are
		/// rejected before any load.
		/// </summary>
		private bool isResultItemInContext(BugTrackerModificationResultItem item, DBObjectBase contextItem)
		{
			if (item is null || item.ObjectID <= 0 || string.IsNullOrWhiteSpace(item.ObjectType))
			{
				return false;
			}

			var bugTrackerAware = project.LoadDynamicDBObject(item.ObjectID, item.ObjectType) as IBugTrackerAware;
			return isBugTrackerAwareInContext(bugTrackerAware, contextItem);
		}

		/// <summary>
		/// Reduces the owner to its planned test case first; an owner that resolves to no case is
		/// in no context at all, not even the project.
		/// </summary>
		private static bool isBugTrackerAwareInContext(IBugTrackerAware bugTrackerAware, DBObjectBase contextItem)
		{
			if (bugTrackerAware is null || contextItem is null)
			{
				return false;
			}

			var plannedTestCase = resolvePlannedTestCase(bugTrackerAware);
			if (DBObjectBase.IsNullOrEmpty(plannedTestCase))
			{
				return false;
			}

			// Hierarchy contexts compare IDs along the case's links; a case with no test plan or
			// test run gives a null ID, which never equals the context's ID. Context types not
			// listed here never match.
			return contextItem switch
			{
				Project => true,
				TestContainer container => isPlannedTestCaseInContainer(plannedTestCase, container),
				TestPlan testPlan => plannedTestCase.TestPlan?.ID == testPlan.ID,
				TestEnvironment testEnvironment => plannedTestCase.TestRun?.TestEnvironmentID == testEnvironment.ID,
				TestRun testRun => plannedTestCase.TestRunID == testRun.ID,
				PlannedTestUnit plannedTestUnit => isPlannedTestCaseInUnit(plannedTestCase, plannedTestUnit),
				PlannedTestCase contextPlannedTestCase => plannedTestCase.ID == contextPlannedTestCase.ID,
				PlannedTestCaseVariant variant => isBugTrackerAwareInVariantContext(bugTrackerAware, plannedTestCase, variant),
				PlannedTestCaseResultItem contextResultItem => bugTrackerAware is PlannedTestCaseResultItem resultItem && resultItem.ID == contextResultItem.ID,
				_ => false
			};
		}

		/// <summary>
		/// Result items map to their parent case; any other owner counts only if its description
		/// holder is itself a planned test case.
		/// </summary>
		private static PlannedTestCase resolvePlannedTestCase(IBugTrackerAware bugTrackerAware)
		{
			return bugTrackerAware switch
			{
				PlannedTestCase plannedTestCase => plannedTestCase,
				PlannedTestCaseResultItem resultItem => resultItem.PlannedTestCase,
				_ => bugTrackerAware.AssociatedDescriptionAware as PlannedTestCase,
			};
		}

		/// <summary>
		/// A result item must belong to exactly this variant; any other owner matches when its case
		/// owns the variant, so a case-level issue shows up under each of that case's variants.
		/// </summary>
		private static bool isBugTrackerAwareInVariantContext(IBugTrackerAware bugTrackerAware, PlannedTestCase plannedTestCase, PlannedTestCaseVariant variant)
		{
			if (DBObjectBase.IsNullOrEmpty(variant))
			{
				return false;
			}

			if (bugTrackerAware is PlannedTestCaseResultItem resultItem)
			{
				return resultItem.PlannedTestCaseVariantID == variant.ID;
			}

			return plannedTestCase.ID == variant.PlannedTestCaseID;
		}

		/// <summary>
		/// Walks up from the case's own unit through its parents, so a case in unit C under B under
		/// A matches the contexts C, B and A; the walk stops at the first null or empty unit.
		/// </summary>
		private static bool isPlannedTestCaseInUnit(PlannedTestCase plannedTestCase, PlannedTestUnit contextUnit)
		{
			var plannedTestUnit = plannedTestCase.PlannedTestUnit;
			while (!DBObjectBase.IsNullOrEmpty(plannedTestUnit))
			{
				if (plannedTestUnit.ID == contextUnit.ID)
				{
					return true;
				}

				plannedTestUnit = plannedTestUnit.Parent;
			}

			return false;
		}

		/// <summary>
		/// Same upward walk as isPlannedTestCaseInUnit, over the chain of test containers.
		/// </summary>
		private static bool isPlannedTestCaseInContainer(PlannedTestCase plannedTestCase, TestContainer contextContainer)
		{
			var container = plannedTestCase.TestContainer;
			while (!DBObjectBase.IsNullOrEmpty(container))
			{
				if (container.ID == contextContainer.ID)
				{
					return true;
				}

				container = container.Parent;
			}

			return false;
		}

		public BugTrackerImportIntoPlannedTestCasesController(Project project)
		{
			this.project = project;
		}

		/// <summary>
		/// True whenever any result is stored, even if none of its items fall in this context,
		/// because filtering still returns a non-null result with an empty item list.
		/// </summary>
		public bool GetHasLastCheckResult(DBObjectBase contextItem)
		{
			return GetLastCheckResult(contextItem) is not null;
		}

		/// <summary>
		/// Each read deserializes a fresh instance, so changes to a returned object are not saved
		/// unless it is assigned back; assigning null clears the entry.
		/// </summary>
		private BugTrackerModificationResult lastCheckResult
		{
			get
			{
				var json = project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult] as string;
				if (string.IsNullOrEmpty(json))
				{
					return null;
				}

				var result = new BugTrackerModificationResult();
				result.DeserializeFromString(json);
				return result;
			}
			set
			{
				project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssuesResult] = value?.SerializeToString();
			}
		}

		/// <summary>
		/// Advanced only by project-wide checks; narrower checks rely on the import date stored on
		/// each owner.
		/// </summary>
		protected DateTime lastCheckDateForModifiedBugTrackerIssues
		{
			get => ConvertHelper.ToDateTime(project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues]);
			set { project.Settings.DynamicSettings[SettingsKeyBugTrackerLastCheckForModifiedBugTrackerIssues] = value; }
		}

		/// <summary>
		/// The context item must not be null, because the check reads its OwningManager. If
		/// cancellation throws, neither the stored result nor the last-check date is updated,
		/// although descriptions already changed and owners already stored stay that way.
		/// </summary>
		public BugTrackerModificationResult CheckForModifiedBugTrackerIssues(DBObjectBase contextItem, BugTrackerModuleBase bugTrackerModule, Func<IWebProxy> proxy, Action<Action> doProxyProtect, IAsynchronousCancel cancel)
		{
			var result = new BugTrackerModificationResult();

			// check for new notes made to the bug
			var lastCheckDateOfIssue = lastCheckDateForModifiedBugTrackerIssues;
			// Taken before the check runs, so notes added while it runs fall after the saved date
			// and are read by the next project-wide check.
			var checkStartDate = DateTime.Now;

			doCheckForModifiedBugTrackerIssues(contextItem, bugTrackerModule, proxy, doProxyProtect, cancel, result, lastCheckDateOfIssue);

			// Replaces the stored result whatever the context, so a narrower check overwrites an
			// earlier project-wide result.
			lastCheckResult = result;
			if (contextItem is Project)
			{
				lastCheckDateForModifiedBugTrackerIssues = checkStartDate;
			}

			return result;
		}

		public BugTrackerModificationResult GetLastCheckResult(DBObjectBase contextItem)
		{
			return filterResultToContext(lastCheckResult, contextItem);
		}

		/// <summary>
		/// Appends each qualifying note to its owner's description and records one result item per
		/// note; result.Items is set only when at least one BugTrackerItem row exists.
		/// </summary>
		private void doCheckForModifiedBugTrackerIssues(DBObjectBase contextItem, BugTrackerModuleBase bugTrackerModule, Func<IWebProxy> proxy, Action<Action> doProxyProtect, IAsynchronousCancel cancel, BugTrackerModificationResult result, DateTime lastCheckDate)
		{
			// Get state objects
			var bugTrackerItems = new BugTrackerItemCollection(DBObjectsManagerBase.LoadArrayFromTable<BugTrackerItem>(contextItem.OwningManager ?? new BugTrackerItemManager(project), project.DataQuerier.ExecuteTable(@"SELECT *
FROM [BugTrackerItems]", new DataCacheInformation("BugTrackerItems"))));

			// Every row of the table is loaded through the data cache; the context filter is
			// applied per owner inside the loop.
			if (bugTrackerItems.Count > 0)
			{
				var newResultItems = new List<BugTrackerModificationResultItem>();
				// A check in a narrower context leaves the project-wide date alone, so notes up to
				// an owner's last import (read once, before this check marks it) are skipped.
				var noteDatesFrom = new Dictionary<string, DateTime>();
				// Taken before any notes are read, so a note added during the check is read again later.
				var notesQueryDate = DateTime.Now;

				// Loop through all bug tracker issues, and check if there's new notes
				foreach (var bugTrackerItem in bugTrackerItems)
				{
					AsynchronousCancelHelper.CheckThrowCancel(cancel);

					var bugTrackerAware = bugTrackerItem.OwnerObject;

					// Owners outside the context are skipped before any bug-tracker call is made.
					if (!isBugTrackerAwareInContext(bugTrackerAware, contextItem))
					{
						continue;
					}

					var description = bugTrackerAware?.AssociatedDescriptionAware;

					if ((bugTrackerAware is null) || (description is null))
					{
						continue;
					}

					// Several issues can share one owner, so the start date is cached per owner
					// key; e.g. type X with ID 42 gives X:42.
					var ownerKey = bugTrackerAware.Type + ":" + bugTrackerAware.ID;
					if (!noteDatesFrom.TryGetValue(ownerKey, out var noteDateFrom))
					{
						var importDate = ConvertHelper.ToDateTime(bugTrackerAware.DynamicSettings[SettingsKeyBugTrackerImportDate]);
						// Uses the later of the owner's import date and the last project-wide
						// check: with a check at T1 and an import at a later T2, only notes dated
						// T2 or later are appended.
						noteDateFrom = noteDatesFrom[ownerKey] = importDate > lastCheckDate ? importDate : lastCheckDate;
					}

					// The API instance and provider are resolved anew for each owner, and the
					// tracker project ID is looked up again for every issue.
					BugTrackerModuleBase.GetBugTrackerApiInstance(bugTrackerModule, bugTrackerAware, null, proxy, doProxyProtect, out var bugTrackerApi, out var bugTrackerPropertyGridProvider, out _);

					var notesQueryResult = bugTrackerApi.GetNotesForIssue(new NotesQueryInformation
					{
						ProjectID = bugTrackerPropertyGridProvider.LookupBugTrackerProjectID(),
						BugID = bugTrackerItem.IssueID
					});

					var isModified = false;

					if (notesQueryResult?.Notes is not null)
					{
						foreach (var bugTrackerNote in notesQueryResult.Notes)
						{
							AsynchronousCancelHelper.CheckThrowCancel(cancel);

							// Inclusive comparison: a note dated exactly at the start date is
							// appended.
							if (bugTrackerNote.Date >= noteDateFrom)
							{
								// Wir fügen es am Ende der Beschreibung hinzu.
								var descriptionTextWithNote = formatOneOneForDescription(bugTrackerNote);
								description.Description = description.Description + descriptionTextWithNote;

								var newResultItem = new BugTrackerModificationResultItem
								{
									BugTrackerDate = bugTrackerNote.Date,
									BugTrackerReporter = bugTrackerNote.ReporterRealName,
									BugTrackerText = bugTrackerNote.NoteText,
									ObjectID = bugTrackerAware.ID,
									ObjectType = bugTrackerAware.Type,
									BugID = bugTrackerNote.BugID,
									AlternativeBugID = bugTrackerItem.AlternativeIssueID,
								};

								newResultItems.Add(newResultItem);
								isModified = true;
								++result.ImportedNoteCount;
							}
						}
					}

					// Update import state if something was modified
					if (isModified)
					{
						// The description holder is marked only when it is itself
						// IBugTrackerAware; otherwise the cast gives null and MarkAsImported
						// returns without storing. Both objects get notesQueryDate as their import
						// date.
						MarkAsImported(description as IBugTrackerAware, notesQueryDate);
						MarkAsImported(bugTrackerAware, notesQueryDate);
					}
				}

				result.Items = newResultItems.ToArray();
			}
		}

		/// <summary>
		/// Sets the import flag and date, then stores the object; the provider must be a
		/// DBObjectBase, since it is cast to one before Store. A null date means the current time.
		/// </summary>
		internal static void MarkAsImported(IDynamicSettingsProvider bugTrackerAware, DateTime? importDate = null)
		{
			if (bugTrackerAware is null)
			{
				return;
			}

			bugTrackerAware.DynamicSettings[SettingsKeyImportedFromBugTracker] = true;
			bugTrackerAware.DynamicSettings[SettingsKeyBugTrackerImportDate] = importDate ?? DateTime.Now;
			
			((DBObjectBase)bugTrackerAware).Store();
		}

		/// <summary>
		/// Builds an HTML block: a bold heading with the note date in the current culture's short
		/// date-time form ("g") and the HTML-encoded reporter name, then the note text passed
		/// through HtmlHelper.FormatMultiLine.
		/// </summary>
		private static string formatOneOneForDescription(BugTrackerApi.Common.Objects.DorbevanNote note)
		{
			var text = new StringBuilder();
			text.AppendLine("<p><b>" + note.Date.ToString("g") + ", " + WebUtility.HtmlEncode(note.ReporterRealName) + ":</b></p>");

			text.AppendLine(HtmlHelper.FormatMultiLine(note.NoteText));

			return text.ToString();
		}
	}
}
