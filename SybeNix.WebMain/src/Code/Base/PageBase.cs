using System;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using Ralvenor.VoyagerLibrary.WebForms;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.Code.UI.Common;

namespace SybeNix.WebMain.Code.Base
{
	public class SybeNixMasterPageBase : System.Web.UI.MasterPage
	{
		protected new SybeNixPageBase Page
		{
			get
			{
				return ((SybeNixPageBase)base.Page);
			}
		}

		protected static void CheckHideSplitterPanes(ASPxSplitter splitter)
		{
			if (!SybeNix.WebMain.UI.Entrance.ProjectFeatureChecker.AllowPackages)
				hidePane(splitter, "PackagesSplitterPane");

			if (!SybeNix.WebMain.UI.Entrance.ProjectFeatureChecker.AllowReview)
				hidePane(splitter, "ReviewSplitterPane");
		}

		static private void hidePane(ASPxSplitter splitter, string paneName)
		{
			var pane = splitter.GetPaneByName(paneName);
			if (pane != null)
				pane.Visible = false;
		}
	}

	public class SybeNixPageBase : PageBase
	{
		public override HtmlGenericControl ErrorTextControl
		{
			get
			{
				return this.FindControlExtended(Master, "MyErrorTextControl", Ralvenor.VoyagerLibrary.WebForms.Base.FindControlMode.Current) as HtmlGenericControl;
			}
		}

		public override string ErrorText
		{
			get
			{
				if (ErrorTextControl != null)
					return base.ErrorText;
				else
					return (string)ViewState["ErrorText"];
			}
			set
			{
				if (ErrorTextControl == null)
				{
					ViewState["ErrorText"] = value;

					if (!string.IsNullOrWhiteSpace(ErrorText) && ErrorTextControl == null)
					{
						ClientScript.RegisterStartupScript(this.GetType(), "ErrorText",
							$"$(function () {{\r\n\t\t\t\t\t\t\t\t$.notifyBar({{\r\n\t\t\t\t\t\t\t\thtml: \"{HttpUtility.HtmlEncode(cleanBreaks(ErrorText))}\",\r\n\t\t\t\t\t\t\t\tdelay: 5000,\r\n\t\t\t\t\t\t\t\tcls: \"nfb-error\"\r\n\t\t\t\t\t\t\t\t}});\r\n\t\t\t\t\t\t\t}});",
							addScriptTags: true
						);
						ErrorText = null;
					}
				}
				else
				{
					base.ErrorText = value;
				}
			}
		}

		private static string cleanBreaks(string s)
		{
			if (!string.IsNullOrWhiteSpace(s))
			{
				return s.Replace(PageBase.ErrorTextSeparator, "\\n").Trim();
			}
			return s;
		}

		public bool HasLoadInfoMessage
		{
			get
			{
				return !string.IsNullOrEmpty(Session["LogInfoMessage.Message"] as string);
			}
		}

		private PseudoViewStateBag _pseudoViewState;
		public PseudoViewStateBag PseudoViewState
		{
			get
			{
				if (_pseudoViewState == null)
					_pseudoViewState = new PseudoViewStateBag(this);
				return _pseudoViewState;
			}
		}

		public new SybeNixMasterPageBase Master
		{
			get
			{
				return (SybeNixMasterPageBase)base.Master;
			}
		}

		public ASPxHiddenField MainStateBag
		{
			get
			{
				return (ASPxHiddenField)this.FindControlExtended("MainStateBag");
			}
		}

		public string UniquePageID
		{
			get
			{
				object result;
				MainStateBag.TryGet("UniqueId", out result);
				return (string)result;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			ASPxWebControl.RegisterBaseScript(this);
		}

		public void ClearLoadInfoMessage()
		{
			this.Session["LogInfoMessage.Message"] = null;
			this.Session["LogInfoMessage.Type"] = null;
		}

		public void SetLoadInfoMessage(string message)
		{
			SetLoadInfoMessage(message, LogType.Information);
		}

		public void SetLoadErrorMessage(string message)
		{
			SetLoadInfoMessage(message, LogType.Error);
		}

		public void SetLoadInfoMessage(string message, LogType type)
		{
			this.Session["LogInfoMessage.Message"] = message;
			this.Session["LogInfoMessage.Type"] = type;
		}

		public void GetLoadInfoMessage(out string message, out LogType type)
		{
			message = ConvertHelper.ToString(this.Session["LogInfoMessage.Message"]);
			type = ConvertHelper.ToEnum<LogType>(this.Session["LogInfoMessage.Type"], LogType.Information);
		}

		public void HandleLoadInfoMessage(HtmlGenericControl control)
		{
			if (this.HasLoadInfoMessage)
			{
				string message;
				LogType type;
				this.GetLoadInfoMessage(out message, out type);
				this.ClearLoadInfoMessage();

				if (control == null)
				{
					ClientScript.RegisterStartupScript(this.GetType(), "LoadInfoMessage",
						$"$(function () {{\r\n\t\t\t\t\t\t$.notifyBar({{\r\n\t\t\t\t\t\thtml: \"{HttpUtility.HtmlEncode(cleanBreaks(message))}\",\r\n\t\t\t\t\t\tdelay: 8000,\r\n\t\t\t\t\t\tcls: \"{(type == LogType.Error ? "nfb-error" : "nfb-info")}\"\r\n\t\t\t\t\t\t}});\r\n\t\t\t\t\t}});",
						addScriptTags: true);
				}
				else
				{
					control.Visible = !string.IsNullOrEmpty(message) && message.Length > 0;
					if (control.Visible)
						control.InnerHtml = message;
				}
			}
		}
	}

	public class AuthenticatedPageBase : SybeNixPageBase
	{
		protected override void OnPreLoad(EventArgs e)
		{
			base.OnPreLoad(e);

			CheckPageState();

			checkLoggedIn();
		}

		private void checkLoggedIn()
		{
			var project = WebFormsHost.Current.CurrentProject;
			if (project == null || !project.IsLoaded)
			{
				RedirectToLogInPage();
				return;
			}

			var user = project.Settings.CurrentUser;
			if (user == null)
				RedirectToLogInPage();
		}

		protected virtual void CheckPageState()
		{
			var project = WebFormsHost.Current.CurrentProject;
			if (project == null || !project.IsLoaded)
			{
				this.SetLoadInfoMessage(Resources.Resources.AuthenticatedPageBase_CheckPageState_No_project_found__Probably_you_have_been_logged_off_
					);

				RedirectToLogInPage();
			}
		}

		public void RedirectToLogInPage()
		{
			var qs = new QueryString
			{
				BeforeUrl = "~/login"
			}.SetParameter("goto", this.MyselfCompleteTilde);
			qs.RedirectIntelligent();
		}
	}

	public class AnonymousPageBase : SybeNixPageBase
	{
	}

	public class AuthenticatedHttpHandlerBase : IHttpHandler, IRequiresSessionState
	{
		public HttpContext Context { get; private set; }

		public HttpRequest Request
		{
			get
			{
				return Context.Request;
			}
		}

		public HttpResponse Response
		{
			get
			{
				return Context.Response;
			}
		}

		public void ProcessRequest(HttpContext context)
		{
			Context = context;

			var project = WebFormsHost.Current.CurrentProject;
			if (project == null || !project.IsLoaded || project.Settings.CurrentUser == null)
				return;

			ProcessRequest();
		}

		public bool IsReusable
		{
			get
			{
				return true;
			}
		}

		public virtual void ProcessRequest()
		{
		}
	}
}
