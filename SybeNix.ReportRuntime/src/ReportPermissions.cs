/*
 * Holds which user roles may use a report and moves those flags to and from attributes on an XML
 * node. Each role has a boolean, and GetCan maps a role value to its flag. LoadFromXml and
 * SaveToXml use the same seven attribute names, so a saved node reads back into the same settings.
 */
namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Globalization;
    using System.Xml;
    using Ralvenor.VoyagerLibrary.Core.Common;

    #endregion

    public class ReportPermissions
    {
        /// <summary>
        /// Numbering starts at 1, so Tester is 2 and so on through ReqManager at 5. Zero, or any
        /// value outside 1 to 5, has no case in GetCan.
        /// </summary>
        public enum PermissionUserRole
        {
            Administrator = 1,
            Tester,
            TestManager,
            ProjectManager,
            ReqManager
        }

        /// <summary>
        /// Defaults to true only for a new instance; LoadFromXml overwrites it with whatever
        /// ReadAttribute returns for the attribute.
        /// </summary>
        public bool AllowEveryone { get; set; } = true;

        public bool CanRoleAdministrator { get; set; }
        public bool CanRoleProjectManager { get; set; }
        public bool CanRoleReqManager { get; set; }
        public bool CanRoleTestManager { get; set; }
        public bool CanRoleTester { get; set; }

        public bool NeedDirectPermissions { get; set; }

        /// <summary>
        /// Undefined enum values, such as a cast from 0, fall to the last arm and throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool GetCan(PermissionUserRole userRole) => userRole switch {
            PermissionUserRole.Administrator => CanRoleAdministrator,
            PermissionUserRole.Tester => CanRoleTester,
            PermissionUserRole.TestManager => CanRoleTestManager,
            PermissionUserRole.ProjectManager => CanRoleProjectManager,
            PermissionUserRole.ReqManager => CanRoleReqManager,
            _ => throw new ArgumentOutOfRangeException(nameof(userRole))
        };

        internal void LoadFromXml(XmlNode permissionsNode)
        {
            // Attributes is null for nodes that are not elements, and then every property keeps
            // its current value.
            if (permissionsNode.Attributes != null) {
                // One bool is reused as the out target for all seven reads, and each property is
                // assigned right after its own read.
                XmlHelper.ReadAttribute(out bool b, permissionsNode.Attributes["allowEveryone"]);
                AllowEveryone = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["canRoleAdministrator"]);
                CanRoleAdministrator = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["canRoleProjectManager"]);
                CanRoleProjectManager = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["canRoleTestManager"]);
                CanRoleTestManager = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["canRoleReqManager"]);
                CanRoleReqManager = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["canRoleTester"]);
                CanRoleTester = b;

                XmlHelper.ReadAttribute(out b, permissionsNode.Attributes["needDirectPermissions"]);
                NeedDirectPermissions = b;
            }
        }

        internal void SaveToXml(XmlNode permissionsNode)
        {
            var xDoc = permissionsNode.OwnerDocument;
            // A node with no owner document, or with no attribute collection, is left untouched.
            if ((xDoc != null) && (permissionsNode.Attributes != null)) {
                var xAttr = xDoc.CreateAttribute("allowEveryone");
                // bool.ToString gives "True" or "False" whatever the culture.
                xAttr.Value = AllowEveryone.ToString(CultureInfo.InvariantCulture);
                // Appending an attribute whose name is already on the node replaces the old one,
                // so saving twice to the same node does not duplicate attributes.
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("canRoleAdministrator");
                xAttr.Value = CanRoleAdministrator.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("canRoleProjectManager");
                xAttr.Value = CanRoleProjectManager.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("canRoleTestManager");
                xAttr.Value = CanRoleTestManager.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("canRoleReqManager");
                xAttr.Value = CanRoleReqManager.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("canRoleTester");
                xAttr.Value = CanRoleTester.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);

                xAttr = xDoc.CreateAttribute("needDirectPermissions");
                xAttr.Value = NeedDirectPermissions.ToString(CultureInfo.InvariantCulture);
                permissionsNode.Attributes.Append(xAttr);
            }
        }
    } // class ReportPermissions
} // namespace
