/*
 * Searches the current project's names and contents for test cases and groups the hits by test
 * run. It also serves search-context partial views for one case variant's content and run
 * controls. WindowsClientServiceController offers two anonymous POST endpoints, both gated by the
 * serviceApiKey app setting: one turns a custom-scheme link into a full ~/garravio/ URL, the other
 * mails each receiver over SMTP. Any exception in either endpoint, including a wrong key, is
 * logged and returned as a 404 carrying the exception message. GarravioLinkRedirectController goes
 * the other way, putting the scheme back in front of a path and rendering the Redirect view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Tools;
using System.Web.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Common;
using SybeNix.Runtime.Code.BusinessLogic.Configuration.DatabaseConnections;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.TestApi;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestGroups;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Boot.Context;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Controllers.Test;
using SybeNix.WebMvcApplication.ViewModels.TestCase;
using SybeNix.WebMvcApplication.ViewModels.TestRun;
using SybeNix.Runtime.Code.BusinessLogic.ProjectVariables.Variables;
using System.Web.UI.WebControls;
using SybeNix.WebMvcApplication.Code.AppHost;
using System.Net.Http;
using MoreLinq;
using Ralvenor.VoyagerLibrary.WebForms;
using ZetaLongPaths;
using System.Net.Mail;
using System.Text;
using System.Net;
using System.Net.Http.Formatting;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.RuntimeBase.BootRuntime;
using SybeNix.Runtime.Code.BusinessLogic.Groups;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.CodeTools.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.ProjectVariables;
using SybeNix.Runtime.Code.BusinessLogic.ProjectVariables.CriticalData;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Base.DynamicProperties;
using SybeNix.Runtime.Code.BusinessLogic.Dialogs.CriticalDataView;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCaseDocuments.HistoryAndChanges;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCaseDocuments.TestCaseDataSources;
using SybeNix.Runtime.Code.BusinessLogic.TestLogic.TestCaseDataSources.SqlHandling;
using SybeNix.Runtime.Code.BusinessLogic.Exceptions;
using SybeNix.Runtime.Code.Exceptions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.ViewModels.TestSuite;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestLogs;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestInformationRepository;
using SybeNix.WebMvcApplication.CodeTools.Utils;
using SybeNix.WebMvcApplication.Filters;
using SybeNix.Runtime.Code.Runner;
using SybeNix.Runtime.Code.Runner.Client.Remote;
using SybeNix.Runtime.Code.Runner.Client;
using SybeNix.Runtime.Code.Runner.Client.Remote.ProtocolForGui;
using SybeNix.Runtime.Code.Runner.Messages;
using SybeNix.WebMvcApplication.Code.TestRun;
using SybeNix.Runtime.Code.BusinessLogic.TestLogic.TestCaseGenerator;
using SybeNix.WebMvcApplication.CodeTools.Notifications;
using System.Net.Http.Headers;
using System.Net.Http.Handlers;
using SybeNix.Runtime.Code.BusinessLogic.WebApi;
using Resources;
using System.IO;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestLogs.TestTextProtocol;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.Runtime.Code.BusinessLogic.WebApi.Marshalling;
using SybeNix.RuntimeBase.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Browsers;
using SybeNix.Runtime.Code.BusinessLogic.Autocompletion.TestCasesAutocompletion;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.IntegrationActions.Setup.Actions.ReadBugs.Generic;
using System.Web.Security;

namespace SybeNix.WebMvcApplication.Controllers
{ 
	public class SearchController : Code.Base.GarravioControllerBase 
    {
        /// <summary>
        /// eid and cid only reach the view through ViewData and do not affect the search. A null or
        /// empty q skips the search and yields an empty list.
        /// </summary>
        public ActionResult Result(string q, int? eid, int? cid)
        {
            ViewData["Query"] = q;
            ViewData["ElementId"] = eid;
            ViewData["CaseId"] = cid;
            var testCasesFound = new List<TestCaseListModel>();
            if (!string.IsNullOrEmpty(q))
            {
                SearchForAllInfo searchInformation = new SearchForAllInfo { SearchFor = q, SearchIn = SearchForAllInWhat.NamesAndContents };
                // Searches both names and contents in the current project, passing null as the
                // first argument.
                var searchResult = SearchForAllController.PerformSearch(null, searchInformation, WebHost.Current.CurrentProject);
                // Template test cases are dropped here and for test cases reached through result
                // items below, and each test case is added only once.
                var testCases = searchResult.Select(x => x.FactoredObject).OfType<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase>().Where(x => !x.IsTemplateContext).ToList();
                // Some hits are result items that wrap a planned test case rather than the case
                // itself, so they are unwrapped here and merged into the first list.
                var testCases2 = searchResult.Select(x => x.FactoredObject).OfType<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem>().ToList();
                foreach (var tc in testCases2)
                {
                    // The ID check is a linear scan per item, so the merge grows quadratically
                    // with the number of hits.
                    if (!tc.PlannedTestCase.IsTemplateContext && !testCases.Any(x => x.ID == tc.PlannedTestCase.ID))
                    {
                        testCases.Add(tc.PlannedTestCase);
                    }
                }
                // DistinctBy keeps the first run seen for each ID, so groups come out in the order
                // their runs first appear among the found cases.
                var testRuns = testCases.Select(x => x.TestRun).DistinctBy(x => x.ID);
                foreach (TestRun testRun in testRuns)
                {
                    var tcasesWithinTestRun = testCases.Where(x => x.TestRunID == testRun.ID).ToList();
                    if (tcasesWithinTestRun.Any())
                    {
                        // TestCases is a deferred Select, so each case's PrimaryVariant model is
                        // only built when the view enumerates it.
                        testCasesFound.Add(new TestCaseListModel()
                        {
                            ElementId = testRun.ID,
                            Name = testRun.Name,
                            TestCases = tcasesWithinTestRun.Select(x => ViewModels.TestCase.TestCaseModelCreator.GetTestCaseModel(x.PrimaryVariant, testRun))
                        });
                    }
                }
            }
            if (this.Request.IsAjaxRequest())
            {
                // Take(100) caps the number of test-run groups, not test cases. With 150 matching
                // runs, AJAX callers get the first 100 runs, each still holding all of its matched
                // cases.
                return PartialView("ListPartial", ((IEnumerable<TestCaseListModel>)testCasesFound).Take(100).ToList());
            }
            else
            {
                return View(testCasesFound);
            }
        }
        /// <summary>
        /// Flags the view as search context, looks up the run and searches all its nested variants
        /// flattened. First throws InvalidOperationException if no variant has
        /// plannedTestCaseVariantId.
        /// </summary>
        public ActionResult TestRunContent(int testRunId, int plannedTestCaseVariantId)
        {
            ViewData["IsSearchContext"] = true;
            var testRun = CurrentProject.TestRunManager.GetTestRunByID(testRunId);
            var allplannedTestCaseVariants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
            var runStartModel = ViewModels.TestCase.TestCaseModelCreator.GetTestCaseModel(
                                    allplannedTestCaseVariants
                                        .First(x => x.ID == plannedTestCaseVariantId),
                                        testRun); ;
            return PartialView("../Testrun/Partials/TestRunContent", runStartModel);
        }
        /// <summary>
        /// Resolves the variant the same way as TestRunContent, then wraps it in a RunStartModel
        /// with the data the run controls need.
        /// </summary>
        public ActionResult TestRunControls(int testRunId, int plannedTestCaseVariantId)
        {
            ViewData["IsSearchContext"] = true;
            var testRun = CurrentProject.TestRunManager.GetTestRunByID(testRunId);
            var allplannedTestCaseVariants = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());
            var runStartModel = ViewModels.TestCase.TestCaseModelCreator.GetTestCaseModel(
                                    allplannedTestCaseVariants
                                        .First(x => x.ID == plannedTestCaseVariantId),
                                        testRun);
            var testResults = CurrentProject.TestRunManager.GetAllTestResults().Where(t => t.IsSelectableByEndUser).ToList();
            // Puts a null entry at the front, so with 3 user-selectable results the view gets 4
            // TestResultModel items, the first built from null.
            testResults.Insert(0, null);
            // The direct cast throws InvalidCastException if the bug tracker module returns a
            // provider of another type.
            var bugTrackerSettingsGrid = (ProjectPropertyGridProvider)WebHost.Current.BugTrackerModule.GetPropertyGridProvider((IDynamicSettingsProvider)WebHost.Current.CurrentProject);
            // KeepAliveInterval is passed in milliseconds, and Case repeats the ID of the resolved
            // variant model.
            RunStartModel m = new RunStartModel()
            {
                TestCaseVariant = runStartModel,
                ID = testRunId,
                TestResultCollection = testResults.Select(x => new TestResultModel(x)),
                UseMarkdownEditors = WebHost.Current.CurrentProject.Settings.TextEditorMode == TextEditorMode.MarkdownOnline,
                KeepAliveInterval = WebHost.Current.CurrentProject.LockManager.KeepAliveInterval.TotalMilliseconds,
                BugTrackerEnabled = bugTrackerSettingsGrid.BugTrackerIsActive,
                Case = runStartModel.ID
            };
            return PartialView("../Testrun/Partials/TestRunControls", m);
        }
    }

	/// <summary>
	/// API call to the back-end of a Windows client.
	/// </summary>
	[System.Web.Http.AllowAnonymous]
	public class WindowsClientServiceController : System.Web.Http.ApiController
	{
		/// <summary>
		/// API for generating the GARRAVIO redirection link.
		/// </summary>
		/// <param name="information">Required call information.</param>
		/// <returns>Resulting redirection information.</returns>
		[System.Web.Http.HttpPost]
        public GarravioRedirectResultModel GenerateGarravioRedirectLink(GarravioRedirectInputModel information)
		{
			try
			{
				// The key check runs before the link is touched. A mismatch throws and ends up as
				// the 404 below.
				checkApiKey(information.ApiKey);
				// Strips the custom scheme from the link, leaving the path to place under ~/garravio/.
				// Replace removes every occurrence, not only a leading one.
				string to = information.GarravioLink.Replace(UrlScheme.Scheme, string.Empty);
				// Places the scheme-free remainder under the ~/garravio/ virtual folder.
				string redirToUrl = ZlpPathHelper.CombineVirtual("~/garravio/", to);
				// The tilde path goes through ReplaceTildeComplete and is wrapped in a
				// QueryString, whose AllUrl becomes the returned link.
				var qstr = new QueryString(Ralvenor.VoyagerLibrary.WebForms.Base.PageBase.ReplaceTildeComplete(redirToUrl), false);
				string redirToFullUrl = qstr.AllUrl;
                return new GarravioRedirectResultModel() { RedirectLink = redirToFullUrl };
			}
			catch (Exception x)
			{
				LogCentral.Current.LogError("Error during Web API call.", x);
				// Every failure, whether a bad key, a null link or a path error, maps to 404 with
				// the exception text as the body.
				HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.NotFound)
				{
					Content = new StringContent(x.Message)
				};
				throw new System.Web.Http.HttpResponseException(response);
			}
		}

		/// <summary>
		/// Sends an E-mail using an SMTP host.
		/// </summary>
		/// <param name="information">Required information for the call.</param>
		[System.Web.Http.HttpPost]
		public void SendEMail(EMailSendInputModel information)
		{
			// Builds and sends one message per receiver, so receivers do not see each other's
			// addresses. If a send fails, the loop stops; receivers earlier in the list have
			// already been mailed and later ones are not.
			try
			{
				checkApiKey(information.ApiKey);
				foreach (string strEMail in information.ReceiverEMailAddresses)
				{
					// Disposing the message also disposes its attachments and the streams behind
					// them.
					using (var message = new MailMessage()
					{
						From = new MailAddress(information.EMailDefaultSenderAddress, information.EMailDefaultSenderDisplayName)
					})
					{
					// The receiver's address is also used as its display name.
					message.To.Add(new MailAddress(strEMail, strEMail));
					message.Subject = information.MessageSubject;
					message.Body = information.MessageBody;
					message.BodyEncoding = System.Text.Encoding.UTF8;
					message.SubjectEncoding = System.Text.Encoding.UTF8;
					// A null or empty attachment list sends the mail without attachments.
					if (information.Attachments != null && information.Attachments.Any())
					{
						foreach (var attachment in information.Attachments)
						{
							// A fresh MemoryStream is built from the byte content for each
							// receiver's message, because the previous message's streams were
							// disposed with it.
							message.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(attachment.AttachmentContent), attachment.AttachmentFileName));
						}
					}
					// A new SMTP client is created and disposed for every receiver.
					using (var smtpClient = getSmtpClient(information.SmtpServerInformation))
					{
					// Logs the connection settings and message header fields before sending; the
					// password and body are not written.
					LogCentral.Current.Info("--");
					LogCentral.Current.Info("Sending SMTP mail:");
					LogCentral.Current.Info("    Server = '" + smtpClient.Host + "'");
					LogCentral.Current.Info("    Delivery format = '" + smtpClient.DeliveryFormat.ToString() + "'");
					LogCentral.Current.Info("    Delivery method = '" + smtpClient.DeliveryMethod.ToString() + "'");
					LogCentral.Current.Info("    Enable SSL = '" + smtpClient.EnableSsl + "'");
					LogCentral.Current.Info("    Port = '" + smtpClient.Port + "'");
					LogCentral.Current.Info("    Use default credentials = '" + smtpClient.UseDefaultCredentials + "'");
					LogCentral.Current.Info("    Timeout = '" + smtpClient.Timeout + "'");
					LogCentral.Current.Info("    User name = '" + information.SmtpServerInformation.SmtpUserName + "'");
					LogCentral.Current.Info("    User domain = '" + information.SmtpServerInformation.SmtpUserDomain + "'");
					LogCentral.Current.Info("Message:");
					LogCentral.Current.Info("    Receivers = '" + message.To.ToString() + "'");
					LogCentral.Current.Info("    From = '" + message.From.ToString() + "'");
					LogCentral.Current.Info("    Sender = '" + message.Sender + "'");
					LogCentral.Current.Info("    Subject = '" + message.Subject + "'");
					LogCentral.Current.Info("--");
					// Sends synchronously, so an SMTP error propagates to the catch and becomes
					// the 404 response.
					smtpClient.Send(message);
					}
					}
				}
			}
			catch (Exception x)
			{
				LogCentral.Current.LogError("Error during Web API call.", x);
				HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.NotFound)
				{
					Content = new StringContent(x.Message)
				};
				throw new System.Web.Http.HttpResponseException(response);
			}
		}

		/// <summary>
		/// Rejects the call when either the supplied key or the configured key is null or empty. An
		/// unset serviceApiKey therefore rejects every call. Otherwise the keys are compared with
		/// EqualsNoCase.
		/// </summary>
		private static void checkApiKey(string apiKey)
		{
			string configuredApiKey = ApiKey;
			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(configuredApiKey) || !configuredApiKey.EqualsNoCase(apiKey))
			{
				LogCentral.Current.Info("Wrong API key received.");
				throw new Exception(GlobalRes.ApiKeyWrong);
			}
		}
		/// <summary>
		/// Read from configuration on each access rather than cached in a field.
		/// </summary>
		private static string ApiKey
		{
			get
			{
                string apiKey = SybeNix.RuntimeBase.Code.Config.FlexibleConfigurationManager.AppSettings["serviceApiKey"];
				return apiKey;
			}
		}

		/// <summary>
		/// Only fills in settings that were actually supplied, so the SmtpClient defaults stay in
		/// place otherwise. The caller owns and disposes the returned client.
		/// </summary>
		private static System.Net.Mail.SmtpClient getSmtpClient(EMailSmtpServerModel information)
		{
			var client = new System.Net.Mail.SmtpClient()
			{
				Host = information.SmtpServer,
				UseDefaultCredentials = information.SmtpUseDefaultCredentials
			};
			// A port of 0 means none was given; the client keeps its default, which is 25 in .NET.
			if (information.SmtpPort != 0)
			{
				client.Port = information.SmtpPort;
			}
			if (information.SmtpEnableSsl)
			{
				client.EnableSsl = true;
			}
			// Credentials are attached only when a user name is present, and the domain only when
			// one is given. With no user name, only UseDefaultCredentials decides authentication.
			if (!string.IsNullOrEmpty(information.SmtpUserName))
			{
				var credential = new NetworkCredential()
				{
					UserName = information.SmtpUserName,
					Password = information.SmtpUserPassword
				};
				if (!string.IsNullOrEmpty(information.SmtpUserDomain))
				{
					credential.Domain = information.SmtpUserDomain;
				}
				client.Credentials = credential;
			}
			return client;
		}
    }

    /// <summary>
    /// Performs the reverse of GenerateGarravioRedirectLink: it takes a plain path and renders a
    /// page that points back at the custom scheme.
    /// </summary>
    [AllowAnonymous]
    public class GarravioLinkRedirectController : Controller
    {
        [AllowAnonymous]
        [HttpGet]
        // GET: GarravioLinkRedirect
        public ActionResult Index(string to)
        {
            // Trim('/') removes leading and trailing slashes, so "/run/5/" becomes the scheme
            // followed by "run/5". A null to throws NullReferenceException.
            string redirToUrl = UrlScheme.Scheme + to.Trim('/');
            LogCentral.Current.Info("GARRAVIO://-redirecting to '" + redirToUrl + "'.");
            var m = new SybeNix.WebMvcApplication.ViewModels.GarravioLinkRedirect.GarravioLinkRedirectModel()
            {
                RedirectToUrl = redirToUrl
            };
            return View("Redirect", m);
        }
    }
}
