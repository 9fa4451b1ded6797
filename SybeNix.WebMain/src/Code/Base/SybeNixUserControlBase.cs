using System.Web.UI;

namespace SybeNix.WebMain.Code.Base
{
    /// <summary>
    /// Base of the user controls: the page as the site's page base and an ID of the control that is the same on
    /// every request of the page.
    /// </summary>
    public class SybeNixUserControlBase : UserControl
    {
        public new SybeNixPageBase Page => (SybeNixPageBase)base.Page;

        /// <summary>
        /// The page's unique ID and the control's client ID: a key for values the control keeps in the session.
        /// </summary>
        public string UniqueControlID => Page.UniquePageID + "." + ClientID;

        /// <summary>
        /// A text of the control's local resources (App_LocalResources); the key itself when there is none.
        /// </summary>
        protected string SafeGetLocalResourceObject(string resourceKey)
        {
            try
            {
                return GetLocalResourceObject(resourceKey) as string ?? resourceKey;
            }
            catch (System.Exception)
            {
                return resourceKey;
            }
        }
    }
}
