namespace SybeNix.WebMain.Code
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Hyperlink, bei dem nur ein Teil des Textes verlinkt ist.
    /// </summary>
    /// <seealso cref="System.Web.UI.WebControls.WebControl" />
    [DefaultProperty("Text"), ToolboxData("<{0}:PartialHyperLink runat=\"server\"> </{0}:PartialHyperLink>")]
    public class PartialHyperLink : WebControl
    {
        /// <summary>
        /// Gets or sets the name of the navigate URL.
        /// </summary>
        /// <value>
        /// The name of the navigate URL.
        /// </value>
        [Bindable(true), DefaultValue(""), Localizable(true), UrlProperty]
        public string NavigateUrl
        {
            get
            {
                string str = (string)this.ViewState["NavigateUrl"];
                return ((str == null) ? string.Empty : str);
            }

            set
            {
                this.ViewState["NavigateUrl"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        [Bindable(true), DefaultValue(""), Localizable(true)]
        public string Text
        {
            get
            {
                string str = (string)this.ViewState["Text"];
                return ((str == null) ? string.Empty : str);
            }

            set
            {
                this.ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL of the image to display for the hyperlink control.
        /// </summary>
        /// <value>
        /// The URL of the image to display on this control.
        /// </value>
        [Bindable(true), DefaultValue(""), UrlProperty]
        public virtual string ImageUrl
        {
            get
            {
                string str = (string)this.ViewState["ImageUrl"];
                return ((str == null) ? string.Empty : str);
            }

            set
            {
                this.ViewState["ImageUrl"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the target window or frame to display the Web page content linked to when the <see cref="P:System.Web.UI.WebControls.HyperLink.NavigateUrl" /> property is set.
        /// </summary>
        /// <value>
        /// The target window or frame to load the Web page linked to when the <see cref="P:System.Web.UI.WebControls.HyperLink.NavigateUrl" /> property is clicked. The default is an empty string ("").
        /// </value>
        [Bindable(true), DefaultValue("")]
        public string Target
        {
            get
            {
                string str = (string)this.ViewState["Target"];
                return ((str == null) ? string.Empty : str);
            }

            set
            {
                this.ViewState["Target"] = value;
            }
        }

        /// <summary>
        /// When overridden by a derived class, this method is called to render the contents of the control to the specified output writer.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="T:System.Web.UI.HtmlTextWriter" /> that receives the rendered content.
        /// </param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string txt = this.Text;

            if (!string.IsNullOrEmpty(txt))
            {
                string textBefore;
                string linkText;
                string textAfter;

                if (txt.Contains("{0}") && txt.Contains("{1}"))
                {
                    textBefore = txt.Substring(0, txt.IndexOf("{0}", System.StringComparison.Ordinal));
                    linkText = txt.Substring(txt.IndexOf("{0}", System.StringComparison.Ordinal) + "{0}".Length, txt.IndexOf("{1}", System.StringComparison.Ordinal) - (txt.IndexOf("{0}", System.StringComparison.Ordinal) + "{0}".Length));
                    textAfter = txt.Substring(txt.IndexOf("{1}", System.StringComparison.Ordinal) + "{1}".Length);
                }
                else if (txt.Contains("{0}"))
                {
                    textBefore = txt.Substring(0, txt.IndexOf("{0}", System.StringComparison.Ordinal));
                    linkText = txt.Substring(txt.IndexOf("{0}", System.StringComparison.Ordinal) + "{0}".Length);
                    textAfter = null;
                }
                else if (txt.Contains("{1}"))
                {
                    textBefore = null;
                    linkText = txt.Substring(0, txt.IndexOf("{1}", System.StringComparison.Ordinal));
                    textAfter = txt.Substring(txt.IndexOf("{1}", System.StringComparison.Ordinal) + "{1}".Length);
                }
                else
                {
                    textBefore = txt;
                    linkText = null;
                    textAfter = null;
                }

                if (!string.IsNullOrEmpty(textBefore))
                {
                    writer.WriteEncodedText(textBefore);
                }

                if (!string.IsNullOrEmpty(linkText))
                {
                    HyperLink link = new HyperLink()
                    {
                        Text = linkText,
                        NavigateUrl = this.NavigateUrl,
                        Target = this.Target,
                        ToolTip = this.ToolTip,
                        CssClass = this.CssClass,
                        ImageUrl = this.ImageUrl,
                        SkinID = this.SkinID
                    };

                    link.RenderControl(writer);
                }

                if (!string.IsNullOrEmpty(textAfter))
                {
                    writer.WriteEncodedText(textAfter);
                }
            }
        }
    }
}
