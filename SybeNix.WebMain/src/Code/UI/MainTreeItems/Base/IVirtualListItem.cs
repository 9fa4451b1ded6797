using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeItems.Base
{
    /// <summary>
    /// An item of the virtual trees: configures its node, creates its children and fills the content panel that
    /// shows it.
    /// </summary>
    public interface IVirtualListItem
    {
        void ConfigureNode(TreeListVirtualModeNodeCreatingEventArgs args);

        void PopulateChildren(TreeListVirtualModeCreateChildrenEventArgs args);

        void PopulateContent(ASPxCallbackPanel panel);

        DBObjectBase GetRelatedDbObject();

        /// <summary>
        /// The node key: the object's ID and unique ID joined by '_'.
        /// </summary>
        string GetNodeKeyValue();

        string GetVisualParentPath();
    }
}
