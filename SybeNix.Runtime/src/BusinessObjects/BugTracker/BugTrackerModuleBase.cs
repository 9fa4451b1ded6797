/*
 * Connects a project's test results to an external bug tracker through a BugTrackerApi client.
 * Settings come from property grid providers built for the project, the current user, a test
 * result and a planned test case result item, and string values pass through a host placeholder
 * expansion before use. To file a bug, ExtractInformation derives the summary, description and
 * attachments; DoAddBugTrackerItem then builds a client with GetBugTrackerApiInstance, adds the
 * issue and stores a local BugTrackerItem linking the issue to the result item. Updates add a note
 * to an existing issue. The URL helpers fill raw templates by replacing {BugID} and {ProjectID},
 * and several members read Host.Current.CurrentProject rather than the Project given to the
 * constructor.
 */
using System.Globalization;
using SybeNix.Runtime.Code.AppHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker
{
	public abstract class BugTrackerModuleBase : IBugTrackerModuleBase
	{
		protected BugTrackerModuleBase(Project project)
		{
			Project = project;
			// The manager is scoped to the constructor's project and is used both to create new
			// local records and to look up records for a result item.
			BugTrackerItemManager = new BugTrackerItemManager(project);
		}

		public bool AllowMultipleBugsPerTestCase
		{
			get
			{
				// For a Project the provider factory returns a ProjectPropertyGridProvider, so the
				// cast succeeds; a null current project makes the factory throw
				// ArgumentNullException.
				var ppgp = GetPropertyGridProvider(Host.Current.CurrentProject) as ProjectPropertyGridProvider;
				return ppgp.AllowMultipleBugsPerTestCase;
			}
		}

        public bool EnableImportFromBugTracker
        {
            get
            {
                ProjectPropertyGridProvider ppgp = GetPropertyGridProvider(Host.Current.CurrentProject) as ProjectPropertyGridProvider;
                return ppgp.EnableImportFromBugTracker;
            }
        }
	
		public global::SybeNix.Runtime.Code.BusinessLogic.BugTracker.BugTrackerItemManager BugTrackerItemManager { get; private set; }
		public global::SybeNix.Runtime.Code.BusinessObjects.Projects.Project Project { get; private set; }

		/// <summary>
		/// The checks run in order and the first match wins, so an object matching more than one
		/// type gets the earlier provider. Any other type throws a general Exception naming the
		/// runtime type.
		/// </summary>
		public virtual BugTrackerPropertyGridProviderBase GetPropertyGridProvider(IDynamicSettingsProvider settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			if (settings is Project) return new ProjectPropertyGridProvider(this, settings);
			if (settings is TestContainer) return new TestContainerPropertyGridProvider(this, settings);
			if (settings is TestPlan) return new TestPlanPropertyGridProvider(this, settings);
			if (settings is PlannedTestCaseResultItem) return new PlannedTestCaseResultItemPropertyGridProvider(this, settings);
			if (settings is TestResult) return new TestResultPropertyGridProvider(this, settings);
			if (settings is TestRun) return new TestRunPropertyGridProvider(this, settings);
			if (settings is User) return new UserPropertyGridProvider(this, settings);
			if (settings is TestUnit) return new TestUnitPropertyGridProvider(this, settings);
			throw new Exception(string.Format("[BugTrackerModule] Check parameter 'settings' (of type '{0}').", settings.GetType()));
		}

		/// <summary>
		/// The summary is the planned test case's title. The description is the item's description
		/// with tags stripped and entities cleaned. The attachments out value is never null: it is
		/// the item's own collection when that is non-empty, otherwise a new empty collection.
		/// </summary>
		public void ExtractInformation(PlannedTestCaseResultItem ptcri, out string summary, out string description, out AttachmentCollection attachments)
		{
			PlannedTestCase tc = ptcri.PlannedTestCase;

			// Summary
			summary = tc.TitleIntelligent;

			// Description
			string clean = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(ptcri.GetDescription(true)));
			// The description is trimmed only when non-empty, so a null result passes through
			// unchanged.
			if (!string.IsNullOrEmpty(clean))
			{
				clean = clean.Trim();
			}
			description = clean;

			// Attachments
			AttachmentCollection attachmentCollection = ptcri.Attachments;
			if ((attachmentCollection == null) || (attachmentCollection.Count == 0))
			{
				attachments = new AttachmentCollection();
			}
			else
			{
				attachments = attachmentCollection;
			}
		}

		/// <summary>
		/// The issue is created remotely first, and the local record is stored only after AddIssue
		/// returns. If the call throws, no BugTrackerItem is written.
		/// </summary>
		public void DoAddBugTrackerItem(PlannedTestCaseResultItem plannedTestCaseResultItem, string summary, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings, IWebProxy proxy)
		{
			BugTrackerApi.Common.BugTrackerApi bt;
			PlannedTestCaseResultItemPropertyGridProvider rtchProvider;
			Dictionary<string, string> ads;
			GetBugTrackerApiInstance(this, plannedTestCaseResultItem, advancedSettings, proxy, out bt, out rtchProvider, out ads);


			// The same expanded advanced settings go both into the client settings and onto the
			// issue. The remote project ID is looked up through the result item's provider.
			IssueAddResult addResult = bt.AddIssue(new IssueAddInformation
			{
				ProjectID = rtchProvider.LookupBugTrackerProjectID(),
				Issue = new DorbevanIssue
				{
					Summary = summary,
					Description = description,
					AdvancedSettings = ads,					
					Attachments = getAttachments(attachments)
				}
			});

			// The stored record keeps both issue IDs returned by the tracker, the result item's ID
			// and the current user's SAM name, which ties the remote issue back to this test
			// result.
			BugTrackerItem bugTrackerItem = BugTrackerItemManager.CreateNewBugTrackerItem();
			bugTrackerItem.IssueID = addResult.IssueID;
			bugTrackerItem.AlternativeIssueID = addResult.AlternativeIssueID;
			bugTrackerItem.PlannedTestCaseResultItemID = plannedTestCaseResultItem.ID;
			bugTrackerItem.UserSamNameCreated = Host.Current.CurrentProject.Settings.CurrentUserSamName;

			bugTrackerItem.Store();
		}

		/// <summary>
		/// Forwards to the overload using the record's own result item and issue ID. No new local
		/// record is created.
		/// </summary>
		public void DoUpdateBugTrackerItem(BugTrackerItem bugTrackerItem, string description, Dictionary<string, string> advancedSettings, IWebProxy proxy)
		{
			DoUpdateBugTrackerItem(bugTrackerItem.PlannedTestCaseResultItem, bugTrackerItem.IssueID, description, advancedSettings, proxy);
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so the IsActive setting is read only when the current
		/// project is loaded. The boxed value from GetDiscreteValue is unboxed to bool.
		/// </summary>
		public bool IsEnabled { get { return Host.Current.CurrentProject.IsLoaded && (bool)GetDiscreteValue(DiscreteBugTrackerItem.IsActive, Host.Current.CurrentProject); } }

		/// <summary>
		/// The scope element is cast to IDynamicSettingsProvider, so any other object throws
		/// InvalidCastException. URL keys return placeholder-expanded strings. BugTrackerItems
		/// requires a PlannedTestCaseResultItem and returns the manager's records for it. An
		/// unknown key throws ArgumentOutOfRangeException, so the initial object is replaced on
		/// every path that returns.
		/// </summary>
		public object GetDiscreteValue(DiscreteBugTrackerItem key, object scopeElement)
		{
			var returnValue = new object();

			IDynamicSettingsProvider dsp = (IDynamicSettingsProvider)scopeElement;

			switch (key)
			{
				case DiscreteBugTrackerItem.IsActive:
					ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this, dsp);
					returnValue = ppgp.BugTrackerIsActive;
					break;
				case DiscreteBugTrackerItem.RootUrl:
					ProjectPropertyGridProvider ppgp2 = new ProjectPropertyGridProvider(this, dsp);
					returnValue = ExpandPlaceHolders(ppgp2.BugTrackerRootUrl);
					break;					
				case DiscreteBugTrackerItem.RawTicketUrl:
					ProjectPropertyGridProvider ppgp4 = new ProjectPropertyGridProvider(this, dsp);
					returnValue = ExpandPlaceHolders(ppgp4.BugTrackerRawTicketUrl);
					break;
				case DiscreteBugTrackerItem.RawProjectUrl:
					ProjectPropertyGridProvider ppgp5 = new ProjectPropertyGridProvider(this, dsp);
					returnValue = ExpandPlaceHolders(ppgp5.BugTrackerRawProjectUrl);
					break;
				case DiscreteBugTrackerItem.BugTrackerItems:
					PlannedTestCaseResultItem ptcri = (PlannedTestCaseResultItem)dsp;
					returnValue = BugTrackerItemManager.GetBugTrackerItemsForObject(ptcri);
					break;
				default:
					throw new ArgumentOutOfRangeException("key");
			}

			return returnValue;
		}

		/// <summary>
		/// Builds a client scoped to one result item. User-level credentials come first, and the
		/// result item's provider is used only when the user value is null. The author credentials,
		/// web service URL, type and token come from the user or project providers alone.
		/// </summary>
		internal static void GetBugTrackerApiInstance(BugTrackerModuleBase bugTrackerModuleBase, global::SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem plannedTestCaseResultItem, Dictionary<string, string> advancedSettings, System.Net.IWebProxy proxy, out BugTrackerApi.Common.BugTrackerApi bt, out PlannedTestCaseResultItemPropertyGridProvider rtchProvider, out Dictionary<string, string> ads)
		{
			rtchProvider = new PlannedTestCaseResultItemPropertyGridProvider(bugTrackerModuleBase, plannedTestCaseResultItem);
			ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(bugTrackerModuleBase, plannedTestCaseResultItem.Project);
			UserPropertyGridProvider upgp = new UserPropertyGridProvider(bugTrackerModuleBase, plannedTestCaseResultItem.Project.Settings.CurrentUser);
			TestResultPropertyGridProvider trgp = new TestResultPropertyGridProvider(bugTrackerModuleBase, plannedTestCaseResultItem.TestResult);

			// The ?? replaces only a null argument, so an explicitly passed empty dictionary is
			// used as is and the stored settings are not looked up. The result is then merged with
			// the test result's advanced settings.
			Dictionary<string, string> tmp = advancedSettings ?? rtchProvider.LookupBugTrackerAdvancedSettings();
			tmp = BugTrackerPropertyGridProviderBase.MergeAdvancedSettings(trgp.BugTrackerAdvancedSettings.AdvancedSettings, tmp);			

			// Only the expanded copy goes to the API settings, and AddIssue in
			// DoAddBugTrackerItem passes the same expanded copy on the issue itself.
			ads = ExpandPlaceHolders(tmp);

			var settings = new BugTrackerApiSettings
							{
								UserName = ExpandPlaceHolders(upgp.LookupBugTrackerUserName() ?? rtchProvider.LookupBugTrackerUserName()),
								Password = ExpandPlaceHolders(upgp.LookupBugTrackerPassword() ?? rtchProvider.LookupBugTrackerPassword()),
								AuthorUserName = ExpandPlaceHolders(upgp.LookupBugTrackerAuthorUserName()),
								AuthorPassword = ExpandPlaceHolders(upgp.LookupBugTrackerAuthorPassword()),
								WebServiceUrl = ExpandPlaceHolders(ppgp.BugTrackerWebServiceUrl),
								Type = ppgp.BugtrackerType,
                                TokenString = ExpandPlaceHolders(ppgp.BugTrackerSecurityToken),
								AdvancedSettings = ads,
								Proxy = proxy,								
							};

			// Every message the API logs is written as info with a "[BT-API]" prefix.
			settings.Logging = (message) =>
			{
				LogCentral.Current.LogInfo(string.Format("[BT-API] {0}", message));
			};

			bt = new BugTrackerApi.Common.BugTrackerApi(settings);
		}

		/// <summary>
		/// Returns null, not an empty array, when there is nothing to attach. Each file is read
		/// fully into memory by ReadAllBytes, and ToArray forces all reads here, so one unreadable
		/// file makes the whole call throw before any issue is sent.
		/// </summary>
		private static DorbevanAttachment[] getAttachments(ICollection<Attachment> attachments)
		{	
			if (attachments == null || attachments.Count <= 0)
			{
				return null;
			}

			return (from attachment in attachments
					 let filePath = attachment.FilePath.FullName
			 		 let userReadableName = attachment.UserReadableName
				     select new DorbevanAttachment
						 	 {	
								FileName = userReadableName,
							 	FileContent = System.IO.File.ReadAllBytes(filePath) })
					.ToArray();
		}

		/// <summary>
		/// Adds the description as a note on the given issue, using the same client setup as adding
		/// an issue. The local BugTrackerItem records are not changed.
		/// </summary>
		public void DoUpdateBugTrackerItem(global::SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem plannedTestCaseResultItem, int issueId, string description, Dictionary<string, string> advancedSettings, System.Net.IWebProxy proxy)
		{			
			BugTrackerApi.Common.BugTrackerApi bt;
			PlannedTestCaseResultItemPropertyGridProvider rtchProvider;
			Dictionary<string, string> ads;
			GetBugTrackerApiInstance(this, plannedTestCaseResultItem, advancedSettings, proxy, out bt, out rtchProvider, out ads);

			bt.AddNote(new NoteAddInformation
			{
				BugID = issueId, Note = description, AdvancedSettings = ads, ProjectID = rtchProvider.LookupBugTrackerProjectID()
			});
		}

		/// <summary>
		/// Returns a new dictionary with the same keys and each value expanded. The input
		/// dictionary is left unmodified.
		/// </summary>
		public static Dictionary<string, string> ExpandPlaceHolders(Dictionary<string, string> advancedSettings)
		{
			return advancedSettings.Keys.ToDictionary(key => key, key => ExpandPlaceHolders(advancedSettings[key]));
		}

		/// <summary>
		/// Null or empty text is returned without calling the host. Otherwise the host method does
		/// the expansion, and a non-string result becomes null through the as cast.
		/// </summary>
		public static string ExpandPlaceHolders(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			return Host.Current.ExecuteMethod("ExpandCommonBugTrackerPlaceHolders", text) as string;
		}

        /// <summary>
        /// Return start page url or empty string if something was invalid.
        /// </summary>
		public string GetProjectStartPageUrl(IDynamicSettingsProvider dsp)
		{
			// The template comes from the current project, and dsp is used only to look up the
			// remote project ID, which is formatted with the invariant culture. For example,
			// "p/{ProjectID}" with ID 42 becomes "p/42".
			string url = GetDiscreteValue(DiscreteBugTrackerItem.RawProjectUrl, Host.Current.CurrentProject) as string;
			if (!string.IsNullOrEmpty(url))
			{
				var bt_ppgp = new PlannedTestCaseResultItemPropertyGridProvider(this, dsp);
				url = url.Replace("{ProjectID}", bt_ppgp.LookupBugTrackerProjectID().ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				url = string.Empty;
			}

			return url;
		}

        /// <summary>
        /// Return url to main page or empty string if something was empty or invalid.
        /// </summary>
        public string GetBugTrackerStartPageUrl()
        {
            // A null value, including one that is not a string after the as cast, is normalized to
            // string.Empty.
            string url = GetDiscreteValue(DiscreteBugTrackerItem.RootUrl, Host.Current.CurrentProject) as string;
			if (string.IsNullOrEmpty(url))
			{
				url = string.Empty;
			}            

            return url;
        }
		
		/// <summary>
		/// Return ticket url or empty string if something was empty or invalid.
		/// </summary>
		public string GetBugTicketUrl(int issueID, IDynamicSettingsProvider dsp)
		{
			// The project-scoped client is used only to translate the issue ID. The translation is
			// requested with ProjectID 0.
			var api = getGeneralBugTrackerApi(null, null);
			string raw = GetDiscreteValue(DiscreteBugTrackerItem.RawTicketUrl, Host.Current.CurrentProject) as string;
			if (!string.IsNullOrEmpty(raw))
			{
				// {BugID} is replaced with whatever TranslateIssueID returns. For example,
				// "t/{BugID}" with a translation of "7" becomes "t/7".
				raw = raw.Replace("{BugID}", api.TranslateIssueID(new IssueIDTranslationInformation { ProjectID = 0, IssueID = issueID }).Translated);

				// The result item provider is built and queried only when the template actually
				// contains {ProjectID}.
				if (raw.Contains("{ProjectID}"))
				{
					var bt_ppgp = new PlannedTestCaseResultItemPropertyGridProvider(this, dsp);
					raw = raw.Replace("{ProjectID}", bt_ppgp.LookupBugTrackerProjectID().ToString(CultureInfo.InvariantCulture));
				}
			}
			else
			{
				raw = string.Empty;
			}

			return raw;
		}		

		/// <summary>
		/// Builds a client that is not tied to a result item. The credential fallback goes to the
		/// project provider instead of a result item provider. The advanced settings are passed
		/// through without any merge or placeholder expansion.
		/// </summary>
		private BugTrackerApi.Common.BugTrackerApi getGeneralBugTrackerApi(Dictionary<string, string> advancedSettings, IWebProxy proxy)
		{
			Project project = Host.Current.CurrentProject;
			ProjectPropertyGridProvider ppgp = new ProjectPropertyGridProvider(this, project);
			UserPropertyGridProvider upgp = new UserPropertyGridProvider(this, project.Settings.CurrentUser);					

			var settings = new BugTrackerApiSettings
							{
								UserName = ExpandPlaceHolders(upgp.LookupBugTrackerUserName() ?? ppgp.LookupBugTrackerUserName()),
								Password = ExpandPlaceHolders(upgp.LookupBugTrackerPassword() ?? ppgp.LookupBugTrackerPassword()),
								AuthorUserName = ExpandPlaceHolders(upgp.LookupBugTrackerAuthorUserName()),
								AuthorPassword = ExpandPlaceHolders(upgp.LookupBugTrackerAuthorPassword()),
								WebServiceUrl = ExpandPlaceHolders(ppgp.BugTrackerWebServiceUrl),
								Type = ppgp.BugtrackerType,
                                TokenString = ExpandPlaceHolders(ppgp.BugTrackerSecurityToken),
								AdvancedSettings = advancedSettings,
								Proxy = proxy,
							};

			settings.Logging = (message) =>
			{
				LogCentral.Current.LogInfo(string.Format("[BT-API] {0}", message));
			};

			var bt = new BugTrackerApi.Common.BugTrackerApi(settings);
			return bt;
		}
	}
}
