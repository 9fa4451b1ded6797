/*
 * Runs a browser-driven test execution page for one test run: each client callback carries a JSON
 * command and data, and the controller stores the current result, moves between planned test case
 * variants and replies with a JSON command. The controller keeps state between callbacks: the
 * current variant, its result item, the variant's position in the flat variant list, the list's
 * count, and an edit lock on the current variant. Initialize must run before the store and
 * navigation paths, because they use the lock and result item it sets up. Each move unlocks the
 * old variant before locking the new one. Close and Finish dispose the controller, which releases
 * the lock and removes the session entry named by the session key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using System.Web.Script.Serialization;
using SybeNix.WebMain.Code.AppHost;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;


namespace SybeNix.WebMain.Code.BusinessLogic
{
	public class PerformTestController : TestRunController, IDisposable
	{
		/// <summary>
		/// Loaded once in the constructor, so every callback works against the same run object.
		/// </summary>
		private readonly TestRun _currentTestRun;
		private readonly string _sessionKey;
		private PlannedTestCaseResultItem _currentTestCaseResultItem;
		private PlannedTestCaseVariant _currentTestCaseVariant;
		/// <summary>
		/// Null means the position is unknown; checkFillCountAndIndex then computes it. GoToItem
		/// sets it back to null to force a recount.
		/// </summary>
		private int? _currentVariantIndex;

		private LockGuard _lock;
		/// <summary>
		/// Counted together with the index; Next and Previous do not recount it.
		/// </summary>
		private int? _variantItemCount;

		public PerformTestController(Project project, int trId, string sessionKey)
			: base(project)
		{
			_sessionKey = sessionKey;
			_currentTestRun = project.TestRunManager.GetTestRunByID(trId);

		}

		/// <summary>
		/// True when the run is closed, or when the local time is before ValidFrom or after
		/// ValidTo. A read-only run skips all storing in doCoreStore and never offers the finish
		/// dialog on Close.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				if (CurrentTestRun.State == TestRunState.Closed)
					return true;

				if (CurrentTestRun.ValidFrom > DateTime.Now)
					return true;

				if (CurrentTestRun.ValidTo < DateTime.Now)
					return true;

				return false;
			}
		}

		public TestRun CurrentTestRun
		{
			get { return _currentTestRun; }
		}

		private bool? _bugTrackerUseFormToEnterBug = null;

		public PlannedTestCaseResultItem CurrentTestCaseResultItem
		{
			get { return _currentTestCaseResultItem; }
		}


		public int CurrentVariantIndex
		{
			get { return _currentVariantIndex ?? 0; }
		}


		public PlannedTestCaseVariant CurrentVariant
		{
			get { return _currentTestCaseVariant; }
		}

		public int VariantItemCount
		{
			get
			{
				return _variantItemCount ?? 0;
			}
		}

		public LockGuard CurrentItemLockInfo
		{
			get { return _lock; }
		}

		/// <summary>
		/// Passes true so the session entry is removed as well. The finalizer passes false, which
		/// only releases the lock.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		~PerformTestController()
		{
			Dispose(false);
		}

		public void Initialize()
		{
			// Resumes at the variant stored by the last persisting save. If there is none, it
			// starts at the first variant of the run.
			_currentTestCaseVariant = CurrentTestRun.LastPerformedPlannedTestCaseVariant;

			if (DBObjectBase.IsNullOrEmpty(_currentTestCaseVariant))
				_currentTestCaseVariant = TestRunManager.GetFirstPlannedTestCaseVariant(CurrentTestRun, null, TestRunContentFilter.AllPlannedTestCaseVariants);

			// The lock is taken before the result item is fetched or created, so CanEdit is known
			// for the first reply.
			getLockItem(_currentTestCaseVariant);

			_currentTestCaseResultItem = checkGetResultItem(_currentTestCaseVariant);

			checkFillCountAndIndex(_currentTestCaseVariant);

			doKeepSessionAlive();
		}

		/// <summary>
		/// The parameter is JSON that JavaScriptSerializer turns into nested dictionaries.
		/// "command" holds the enum's numeric value, for example 0 for Next or 11 for Initialize.
		/// </summary>
		public void HandleCallback(CallbackEventArgs args)
		{
			dynamic input = new JavaScriptSerializer().DeserializeObject(args.Parameter);
			ClientCommand command = (ClientCommand)input["command"];

			// Every handled command does its work and then jumps to the Initialize case to build
			// the reply. getResult reads the original command again, so Next gets a Load reply,
			// not an Initialize one.
			switch (command)
			{
				case ClientCommand.Next:
					doCoreStore(input, true);
					GoToNextItem();
					goto case ClientCommand.Initialize;

				case ClientCommand.Previous:
					doCoreStore(input, true);
					GoToPreviousItem();
					goto case ClientCommand.Initialize;

				case ClientCommand.Direct:
					doCoreStore(input, true);
					GoToItem(input);
					goto case ClientCommand.Initialize;

				case ClientCommand.Update:
					// Applies the client's values to the in-memory result item without persisting
					// them, then replies with the current navigation flags and lock state.
					doCoreStore(input, false);
					goto case ClientCommand.Initialize;

				case ClientCommand.Finish:
					finishTestRun();
					goto case ClientCommand.Initialize;

				case ClientCommand.Close:
				case ClientCommand.Store:
					doCoreStore(input, true);
					goto case ClientCommand.Initialize;

				case ClientCommand.KeepAlive:
					doKeepSessionAlive();
					goto case ClientCommand.Initialize;

				case ClientCommand.Initialize:
					string outputString = getResult(input);

					args.Result = outputString;

					// Disposal happens only after the reply is built, because getResult still
					// needs the lock and the current items.
					if (command == ClientCommand.Close || command == ClientCommand.Finish)
						Dispose(true);

					return;
			}

			// Reached for command values the switch does not handle, such as Load or Alert.
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Returns the reply JSON for a command, or null when the command needs no reply, as Store
		/// and KeepAlive do.
		/// </summary>
		private string getResult(dynamic input)
		{
			ClientCommand command = (ClientCommand)input["command"];

			switch (command)
			{
				case ClientCommand.Alert:
					break;

				case ClientCommand.ShowFinishDialog:
					break;

				case ClientCommand.Close:
					// When every variant has a closable result and the run is editable, the client
					// is asked to show the finish dialog. Otherwise it is told to redirect.
					if (getAllItemsFilled() && !IsReadOnly)
						return new JavaScriptSerializer().Serialize(new
						{
							command = (int)ClientCommand.ShowFinishDialog,
						});

					return new JavaScriptSerializer().Serialize(new
					{
						command = (int)ClientCommand.Redirect,
					});

				case ClientCommand.Direct:
				case ClientCommand.Next:
				case ClientCommand.Previous:
					JavaScriptSerializer serializer = new JavaScriptSerializer();

					// Navigation replies with a full Load payload for the variant that is now
					// current.
					int cmd = (int)ClientCommand.Load;
					int resultID = getResultID();
					int testCaseVariantID = getVariantID();

					string description = getDescription();

					return serializer.Serialize(new
					{
						command = cmd,
						data = new
						{
							ResultID = resultID,
							VariantID = testCaseVariantID,

							Description = description,
							PromotedAttributeCollection = getPromotedAttributeCollection(input),
							HasNext = getHasNextItem(),
							HasPrevious = getHasPreviousItem(),
							TestCaseTitle = getTestCaseTitle(),
							TestUnitPath = getTestUnitPath(),
							BugTrackerIssueID = getBugTrackerIssueID(),
							BugTrackerIssueUrl = getBugTrackerIssueUrl(),

							AutomaticallyAddToBugTracker = getAutomaticallyAddToBugTracker(),
							Lock = getLockInfo(),
						}
					});

				case ClientCommand.Update:
					return new JavaScriptSerializer().Serialize(new
					{
						command = (int)ClientCommand.Update,
						data = new
						{
							HasNext = getHasNextItem(),
							HasPrevious = getHasPreviousItem(),

							TestCaseTitle = getTestCaseTitle(),

							AutomaticallyAddToBugTracker = getAutomaticallyAddToBugTracker(),

							Lock = getLockInfo(),
						}
					});

				case ClientCommand.Store:
					break;

				case ClientCommand.Redirect:
					break;

				case ClientCommand.Finish:
					return new JavaScriptSerializer().Serialize(new
					{
						command = (int)ClientCommand.Redirect,
					});

				case ClientCommand.Load:
					break;

				case ClientCommand.Initialize:
					return new JavaScriptSerializer().Serialize(new
					{
						command = (int)ClientCommand.Initialize,
						data = new
						{
							IsReadOnly = IsReadOnly,
							BugTrackerURL = getBugTrackerUrl(),
							BugTrackerProjectURL = getBugTrackerProjectUrl(),
							BugTrackerIssueTicketURL = getBugTrackerIssueUrl(),
							BugTrackerMode = getBugTrackerMode(),
							UseBugTrackerItemDialog = getUseBugTrackerItemDialog(),
							KeepAliveInterval = getKeepAliveInterval(),
							BeforeUnloadMessage = Resources.Resources.UI_TestPlansAndRuns_TestRuns_PreformTestsWizard_UnBeforeUnload_Message,
						},
					});

				case ClientCommand.KeepAlive:
					break;

				// Reached only for numeric values outside the enum.
				default:
					return new JavaScriptSerializer().Serialize(new
					{
						command = (int)ClientCommand.Alert,
						message = Resources.Resources.PerformTestController_getResult_Unknown_client_command,
					});
			}
			return null;
		}

		private object getLockInfo()
		{
			// Locked is true when this controller holds the edit lock. Otherwise the lock's error
			// message is passed to the client.
			return _lock.CanEdit ? (object)new
			{
				Locked = true,
			}
			:
			(object)new
			{
				Locked = false,
				ErrorMessage = _lock.ErrorMessage,
			};
		}

		/// <summary>
		/// Returns false for an empty run, or as soon as one variant has no result item, no chosen
		/// result (ID 0 or less), or a result that is not closable.
		/// </summary>
		private bool getAllItemsFilled()
		{
			var trcvs = CurrentTestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
			{
				AdHocCache = null,
				IgnoreTestRunCumulationSettings = false,
				ItemGetMethod = ItemGetMethod.OnlyGetTestCaseFolderContent,
			});

			if (null == trcvs || 0 == trcvs.Count)
				return false;

			foreach (PlannedTestCaseVariant trcv in trcvs)
			{
				PlannedTestCaseResultItem result = trcv.ResultItem;

				if (DBObjectBase.IsNullOrEmpty(result) || result.TestResultID <= 0)
					return false;

				if (!result.TestResult.IsClosable)
					return false;
			}

			return true;
		}

		public void GoToNextItem()
		{
			// Releases the old variant's lock before moving on.
			_lock.Unlock();

			// Steps the index and takes that entry from a freshly loaded flat list, for example
			// from index 2 to trcvs[3]. A null index stays null, and the ?? 0 then selects the
			// first entry.
			_currentVariantIndex++;

			var trcvs = CurrentTestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
			{
				AdHocCache = null,
				IgnoreTestRunCumulationSettings = false,
				ItemGetMethod = ItemGetMethod.OnlyGetTestCaseFolderContent,
			});

			_currentTestCaseVariant = trcvs[_currentVariantIndex ?? 0];

			getLockItem(_currentTestCaseVariant);

			_currentTestCaseResultItem = checkGetResultItem(_currentTestCaseVariant);

		}

		public void GoToPreviousItem()
		{
			_lock.Unlock();

			// Mirrors GoToNextItem with the index one lower.
			_currentVariantIndex--;

			var trcvs = CurrentTestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
			{
				AdHocCache = null,
				IgnoreTestRunCumulationSettings = false,
				ItemGetMethod = ItemGetMethod.OnlyGetTestCaseFolderContent,
			});

			_currentTestCaseVariant = trcvs[_currentVariantIndex ?? 0];

			getLockItem(_currentTestCaseVariant);

			_currentTestCaseResultItem = checkGetResultItem(_currentTestCaseVariant);
		}

		public void GoToItem(dynamic input)
		{
			// The target variant ID comes from the client's data object.
			int variantID = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(input["data"]["VariantID"]);

			GoToItem(variantID);
		}

		public void GoToItem(int testCaseVariantID)
		{
			_lock.Unlock();

			// Clearing the index makes checkFillCountAndIndex recount the list and find the new
			// variant's position.
			_currentVariantIndex = null;
			_currentTestCaseVariant = null;

			// Loaded through this controller's Project, not through the test run's list.
			_currentTestCaseVariant = Project.TestRunManager.GetPlannedTestCaseVariantByID(testCaseVariantID);

			getLockItem(_currentTestCaseVariant);

			checkFillCountAndIndex(_currentTestCaseVariant);

			_currentTestCaseResultItem = checkGetResultItem(_currentTestCaseVariant);
		}

		private void doCoreStore(dynamic input, bool persist)
		{
			// Nothing is written when the run is read-only or when this controller does not hold
			// the lock.
			if (IsReadOnly || !_lock.CanEdit)
				return;

			int ritemID = ConvertHelper.ToInt32(input["data"]["ResultID"]);

			// Reloads the stored state first, so only the client's result ID and description
			// override it.
			CurrentTestCaseResultItem.ClearRelatedDatabaseCaches();
			CurrentTestCaseResultItem.Reload();

			// A negative ID from the client is stored as 0, for example -1 becomes 0.
			CurrentTestCaseResultItem.TestResultID = ritemID < 0 ? 0 : ritemID;

			CurrentTestCaseResultItem.DescriptionRaw = input["data"]["Description"];

			// Persisting also saves the promoted attributes and records the current variant on the
			// run, so the next Initialize resumes there.
			if (persist)
			{
				CurrentTestCaseResultItem.Store();

				doStorePromotedAttributes(input);

				CurrentTestRun.LastPerformedPlannedTestCaseVariant = CurrentVariant;

				CurrentTestRun.Store();
			}
		}

		private void doStorePromotedAttributes(dynamic input)
		{
			// Each client entry names an attribute style field by FieldID and carries the new
			// Value, which is stored on the current result item.
			foreach (var pa in input["data"]["PromotedAttributeCollection"])
			{
				int fieldID = ConvertHelper.ToInt32(pa["FieldID"]);
				string value = ConvertHelper.ToString(pa["Value"]);

				SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute att = Project.AttributeManager.GetAttribute(
					CurrentTestCaseResultItem,
					Project.AttributeManager.GetAttributeStyleFieldByID(fieldID));

				att.Value = value;

				att.Store();
			}
		}

		private void doKeepSessionAlive()
		{
			Project.LockManager.ProcessKeepAlive();
		}

		private void finishTestRun()
		{
			_currentTestRun.State = TestRunState.Closed;

			_currentTestRun.DateFinished = DateTime.Now;

			_currentTestRun.Store();
		}

		private void getLockItem(ILockable item)
		{
			// Uses the host's current project lock manager, not this controller's Project.
			_lock = WebFormsHost.Current.CurrentProject.LockManager.Lock(item, false);
		}

		private void checkFillCountAndIndex(PlannedTestCaseVariant rtcv)
		{
			// Runs only when the count or the index is missing. It does a linear search by ID: a
			// match at position 4 gives index 4. A variant that is not found leaves the index
			// equal to the count.
			if (!_variantItemCount.HasValue || !_currentVariantIndex.HasValue)
			{
				var trcvs = CurrentTestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
				{
					AdHocCache = null,
					IgnoreTestRunCumulationSettings = false,
					ItemGetMethod = ItemGetMethod.OnlyGetTestCaseFolderContent,
				});

				_variantItemCount = trcvs.Count;

				_currentVariantIndex = 0;

				foreach (PlannedTestCaseVariant trcv in trcvs)
				{
					if (trcv.ID == rtcv.ID)
						break;

					_currentVariantIndex++;
				}
			}
		}

		private PlannedTestCaseResultItem checkGetResultItem(PlannedTestCaseVariant variant)
		{
			// Creates and stores a result item for a variant that has none, so every variant that
			// is visited has a persisted result item.
			var result = variant.ResultItem;

			if (DBObjectBase.IsNullOrEmpty(result))
			{
				result = Project.TestRunManager.CreateNewPlannedTestCaseResultItem();
				result.PlannedTestCaseVariant = variant;
				result.Store();
			}

			return result;
		}

		private int getVariantID()
		{
			return _currentTestCaseVariant.ID;
		}

		private int getResultID()
		{
			return _currentTestCaseResultItem.TestResultID;
		}

		private bool getAutomaticallyAddToBugTracker()
		{
			// Returns the bug tracker's default for the "add to bug tracking" checkbox for the
			// current test result. When the host has no current project, it logs an error and
			// returns false.
			if (WebFormsHost.Current.CurrentProject != null)
			{
				var pgp = (TestResultPropertyGridProvider)(WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(_currentTestCaseResultItem.TestResult));

				return pgp.IsAddToBugTrackingCheckBoxCheckedByDefault;
			}

			LogCentral.Current.LogError("PerfromTestController.cs - getAutomaticallyAddToBugTracker() - Host.Current.CurrentProject is null");

			return false;
		}

		private string getTestCaseTitle()
		{
			return _currentTestCaseResultItem.PlannedTestCase.TitleIntelligent;
		}

		/// <summary>
		/// The unit of the current test case, as the page's header shows it.
		/// </summary>
		private string getTestUnitPath()
		{
			return _currentTestCaseResultItem.PlannedTestCase.PlannedTestUnit.VisualPathIntelli;
		}

		private object getPromotedAttributeCollection(dynamic input)
		{
			// Echoes the client's promoted attribute list, adding each attribute's ID and stored
			// value for the current result item.
			var promotedAttributes = new List<dynamic>();

			foreach (dynamic pa in input["data"]["PromotedAttributeCollection"])
			{
				var attID = ConvertHelper.ToInt32(pa["FieldID"]);

				SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute att = Project.AttributeManager.GetAttribute(
					CurrentTestCaseResultItem,
					Project.AttributeManager.GetAttributeStyleFieldByID(attID));

				// An empty attribute is stored so it gets an ID the client can refer to.
				if (att.IsEmpty)
					att.Store();

				promotedAttributes.Add(new
				{
					Type = pa["Type"],
					FieldID = pa["FieldID"],
					ClientID = pa["ClientID"],

					AttributeID = att.ID,
					Value = att.Value,
				});
			}

			return promotedAttributes.ToArray();
		}

		private bool getHasPreviousItem()
		{
			int newIndex = CurrentVariantIndex;

			// True for any position after the first.
			bool hasPrevious = newIndex > 0;

			return hasPrevious;
		}

		private bool getHasNextItem()
		{
			int? newIndex = _currentVariantIndex;

			int keyCount = VariantItemCount;

			// With a count of 5, index 3 gives true and index 4 gives false. A null index makes
			// the lifted comparison false.
			bool hasNext = newIndex < keyCount - 1;
			
			return hasNext;
		}

		private string getDescription()
		{
			// A description that is only whitespace is sent as an empty string.
			if (!string.IsNullOrWhiteSpace(_currentTestCaseResultItem.DescriptionRaw))
				return _currentTestCaseResultItem.DescriptionRaw;

			return string.Empty;
		}

		private string getBugTrackerUrl()
		{
			if (!WebFormsHost.Current.BugTrackerModule.IsEnabled)
				return string.Empty;

			return WebFormsHost.Current.BugTrackerModule.GetBugTrackerStartPageUrl();
		}

		private string getBugTrackerProjectUrl()
		{
			if (WebFormsHost.Current.BugTrackerModule.IsEnabled)
				return WebFormsHost.Current.BugTrackerModule.GetProjectStartPageUrl(CurrentTestCaseResultItem);

			return String.Empty;
		}

		private string getBugTrackerIssueUrl()
		{
			if (WebFormsHost.Current.BugTrackerModule.IsEnabled)
			{
				var bugTrackerItems = WebFormsHost.Current.BugTrackerModule.BugTrackerItemManager
					.GetBugTrackerItemsForObject(CurrentTestCaseResultItem).GetFirstOrDefault();

				if (bugTrackerItems != null && !bugTrackerItems.IsEmpty)
					return WebFormsHost.Current.BugTrackerModule.GetBugTicketUrl(bugTrackerItems.IssueID, bugTrackerItems.AlternativeIssueID, 
						CurrentTestCaseResultItem);
			}

			return string.Empty;
		}

		private bool getUseBugTrackerItemDialog()
		{
			if (WebFormsHost.Current.BugTrackerModule.IsEnabled)
			{
				// Read from the project's bug tracker settings once, then cached for the
				// controller's lifetime.
				if (!_bugTrackerUseFormToEnterBug.HasValue)
				{
					var pgp = (ProjectPropertyGridProvider)(WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(Project));
					_bugTrackerUseFormToEnterBug = pgp.BugTrackerUseFormToEnterBug;
				}

				return _bugTrackerUseFormToEnterBug.Value;
			}

			return false;
		}

		private int getKeepAliveInterval()
		{
			// The lock manager's keep-alive interval is sent to the client in milliseconds.
			int milliseconds = ConvertHelper.ToInt32(Project.LockManager.KeepAliveInterval.TotalMilliseconds);
			return milliseconds;
		}

		private int getBugTrackerMode()
		{
			// Decides from the project's bug tracker settings, not from the module's IsEnabled
			// flag.
			var pgp = (ProjectPropertyGridProvider)(WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(Project));

			if (pgp.BugTrackerIsActive)
			{
				if (pgp.AllowMultipleBugsPerTestCase)
					return 1; // Multiple Bugs per TestCase;

				return 0; // Single Bug per TestCase;
			}

			return 2; // Disabled BugTracker integration;

		}

		private int getBugTrackerIssueID()
		{
			if (WebFormsHost.Current.BugTrackerModule.IsEnabled)
			{
				// Only the first linked bug tracker item is used. The method returns 0 when none
				// is linked or when the module is disabled.
				var bugTrackerItems = WebFormsHost.Current.BugTrackerModule.BugTrackerItemManager
					.GetBugTrackerItemsForObject(CurrentTestCaseResultItem).GetFirstOrDefault();

				if (bugTrackerItems != null && !bugTrackerItems.IsEmpty)
					return bugTrackerItems.IssueID;
			}

			return 0;
		}

		#region Dispose-Pattern

		private void Dispose(bool explicitCall)
		{
			// Releases the edit lock in both the explicit and the finalizer path.
			if (_lock != null)
				_lock.Dispose();

			// The session is touched only on an explicit call, and only when an HTTP context with
			// a session exists.
			if (explicitCall)
				if (HttpContext.Current != null && HttpContext.Current.Session != null)
					HttpContext.Current.Session.Remove(_sessionKey);
		}

		#endregion

		/// <summary>
		/// The client sends and receives these values as numbers, from Next = 0 to KeepAlive = 12.
		/// Reordering or inserting members changes what each number means.
		/// </summary>
		private enum ClientCommand
		{
			Next,
			Previous,
			Direct,
			Update,
			Close,
			Finish,
			Store,
			Redirect,
			ShowFinishDialog,
			Alert,
			Load,
			Initialize,
			KeepAlive,
		}
	}
}
