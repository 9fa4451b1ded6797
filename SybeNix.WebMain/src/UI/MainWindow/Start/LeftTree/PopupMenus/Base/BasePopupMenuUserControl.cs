/*
 * Base class for left-tree popup menu controls. Each subclass supplies a key, a menu and a client
 * fill function name. On load, the base class emits a startup script that passes them to
 * registerMenuInfo. The fill name is written unquoted, so it must name a client function.
 */
using System;
using System.Web.UI;
using DevExpress.Web;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.Base
{
    public abstract class BasePopupMenuUserControl : SybeNixUserControlBase
    {
        public abstract string FillFunctionName { get; }
        public abstract TreePopupMenu Menu { get; }
        public abstract string Key { get; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Deduplicated by this control's runtime type and key, so repeated instances of one
            // control register once.
            Page.ClientScript.RegisterStartupScript(GetType(), "JS." + Key, String.Format("registerMenuInfo('{0}', '{1}', {2});", Key, Menu.ClientInstanceName, FillFunctionName), true);
        }
    }
}
