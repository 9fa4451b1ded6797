using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ralvenor.VoyagerLibrary.WebForms.Base
{
    /// <summary>
    /// How <see cref="PageBase.FindControlExtended(Control, string, FindControlMode)"/> searches.
    /// </summary>
    public enum FindControlMode
    {
        /// <summary>The control and all controls below it.</summary>
        Current,

        /// <summary>Below the control, then below each of its parents up to the page.</summary>
        FindControlAllRecurseAscending
    }

    /// <summary>
    /// Base of the pages: an error text shown in a control of the page, control lookup across naming
    /// containers, and the current URL.
    /// </summary>
    public class PageBase : Page
    {
        /// <summary>
        /// Separates the messages that are added to <see cref="ErrorText"/> one after another.
        /// </summary>
        public const string ErrorTextSeparator = "<br />";

        /// <summary>
        /// The control that shows <see cref="ErrorText"/>; null when the page has none.
        /// </summary>
        public virtual HtmlGenericControl ErrorTextControl => FindControlExtended("ErrorTextControl") as HtmlGenericControl;

        /// <summary>
        /// The error text shown in <see cref="ErrorTextControl"/>, which is visible only while there is one. It belongs to
        /// the response it is set for: the control keeps no view state, so a page posted back starts without errors.
        /// </summary>
        public virtual string ErrorText
        {
            get => ErrorTextControl?.InnerHtml;
            set
            {
                var control = ErrorTextControl;
                if (control == null)
                    return;

                control.EnableViewState = false;
                control.InnerHtml = value;
                control.Visible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// The current URL as an application-relative path with its parameters, e.g. "~/testrun/run?run=3".
        /// </summary>
        public string MyselfCompleteTilde => "~" + Request.RawUrl.Substring(Math.Min(Request.RawUrl.Length, Request.ApplicationPath.TrimEnd('/').Length));

        /// <summary>
        /// Resolves a leading "~" to the application's path.
        /// </summary>
        public string ReplaceTilde(string url) => ResolveUrl(url);

        public Control FindControlExtended(string id) => FindControlExtended(this, id);

        public Control FindControlExtended(Control parent, string id) => FindControlExtended(parent, id, FindControlMode.Current);

        public Control FindControlExtended(Control parent, string id, FindControlMode mode)
        {
            for (var current = parent; current != null; current = current.Parent)
            {
                var found = findRecursive(current, id);
                if (found != null || mode == FindControlMode.Current)
                    return found;
            }

            return null;
        }

        private static Control findRecursive(Control parent, string id)
        {
            if (parent == null)
                return null;
            if (parent.ID == id)
                return parent;

            foreach (Control child in parent.Controls)
            {
                var found = findRecursive(child, id);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
