/*
 * Shows an error message on a page that needs no login. On the first request the text comes from
 * the request value "et" if there is one. Failing that, it comes from the message of the innermost
 * exception kept in session under "TheException". Failing both, a localized unknown-error text is
 * used.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.Helper
{
    public class Error : AnonymousPageBase
    {
        protected Localize Localize1;
        protected HtmlGenericControl LocalErrorTextControl;
        protected Localize Localize2;

        /// <summary>
        /// The getter and setter work on the element's InnerHtml, so the value is shown as markup.
        /// Setting any value also makes the hidden error element visible. Page_Load HTML-encodes
        /// request and exception text before assigning it.
        /// </summary>
        public override string ErrorText
        {
            get { return this.LocalErrorTextControl.InnerHtml; }
            set
            {
                this.LocalErrorTextControl.InnerHtml = value;
                this.LocalErrorTextControl.Visible = true;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // et = error text
                if (this.Request["et"] == null)
                {
                    Exception persistedException = this.Session["TheException"] as Exception;
                    // GetBaseException walks down to the innermost exception, so a wrapped error
                    // shows its root message rather than the outer wrapper's text.
                    this.ErrorText = persistedException == null ? Resources.Resources.UI_Helper_Error_Page_Load_Unknown_error : HttpUtility.HtmlEncode(persistedException.GetBaseException().Message);
                }
                    
                else
                    this.ErrorText = HttpUtility.HtmlEncode(this.Request["et"]);
            }
        }

    }
}
