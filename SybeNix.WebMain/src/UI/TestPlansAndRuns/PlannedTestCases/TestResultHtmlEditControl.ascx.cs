/*
 * Shows either a markdown memo or an HTML editor, depending on the current project's text editor
 * mode setting. The md flag is read again on each access. ClientInstanceName, Html and ReadOnly
 * all route to whichever editor that flag selects at the time. On load, the memo and its child web
 * controls get a placeholder and a keypress handler that stops the event from bubbling.
 */
using DevExpress.Web;
using MoreLinq;
using System;
using System.Linq;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class TestResultHtmlEditControl : SybeNixUserControlBase
	{
		/// <summary>
		/// If the host, project or settings is null the comparison is false, so the HTML editor is
		/// used.
		/// </summary>
		private static bool md => WebFormsHost.Current?.CurrentProject?.Settings?.TextEditorMode == Runtime.Code.BusinessLogic.Projects.Settings.TextEditorMode.Markdown;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			adjustMarkdownEditor(this.TextMarkdownTextBox);
			this.TextMarkdownTextBox.Visible = md;
			this.TextHtmlTextBox.Visible = !md;
		}

		private static void adjustMarkdownEditor(System.Web.UI.WebControls.WebControl c)
		{
			if (c != null)
			{
				c.Attributes["placeholder"] = Resources.Resources.MarkdownCue;
				// Stops the keypress from reaching enclosing elements but returns true, so the
				// character is still typed.
				c.Attributes["onkeypress"] = "if(event.stopPropagation){event.stopPropagation();}event.cancelBubble=true; return true;";
				// Applies the same attributes recursively to every nested web control.
				c.Controls.OfType<System.Web.UI.WebControls.WebControl>().ForEach(adjustMarkdownEditor);
			}
		}

		public string ClientInstanceName
		{
			get
			{
				if (!md)
				{
					return this.TextHtmlTextBox.ClientInstanceName;
				}

				return this.TextMarkdownTextBox.ClientInstanceName;
			}

			set
			{
				if (md)
				{
					this.TextMarkdownTextBox.ClientInstanceName = value;
				}
				else
				{
					this.TextHtmlTextBox.ClientInstanceName = value;
				}
			}
		}

		public string Html
		{
			get
			{
				if (!md)
				{
					return this.TextHtmlTextBox.Html;
				}

				return this.TextMarkdownTextBox.Text;
			}

			set
			{
				if (md)
				{
					this.TextMarkdownTextBox.Text = value;
				}
				else
				{
					this.TextHtmlTextBox.Html = value;
				}
			}
		}

		public bool ReadOnly
		{
			get
			{
				if (!md)
				{
					// In HTML mode, read-only means preview allowed; the setter turns preview on
					// and design view off together.
					return this.TextHtmlTextBox.Settings.AllowPreview;
				}

				return this.TextMarkdownTextBox.ReadOnly;
			}

			set
			{
				if (md)
				{
					this.TextMarkdownTextBox.ReadOnly = value;
				}
				else
				{
					this.TextHtmlTextBox.Settings.AllowPreview = value;
					this.TextHtmlTextBox.Settings.AllowDesignView = !value;
				}
			}
		}
	}

}
