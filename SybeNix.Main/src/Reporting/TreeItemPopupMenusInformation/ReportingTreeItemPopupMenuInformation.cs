/*
 * Describes a reporting tree popup menu entry together with the roles and object permissions it
 * requires. The role list starts empty and is filled through its getter.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraBars;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public class ReportingTreeItemPopupMenuInformation : IReportingTreeItemPopupMenuInformation
    {
        public List<UserRole> RequiredRoles { get; } = new List<UserRole>();

        public AllowedObjectPermissions RequiredPermissions { get; set; }

        public Image MenuImage { get; set; }
        public string MenuText { get; set; }

        public ItemClickEventHandler Handler { get; set; }
    }
}
