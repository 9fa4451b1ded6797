/*
 * Wraps one ObjectPermission as a display item. The constructor stores the group name, category
 * and settings and builds once a comma-separated text of the granted permission flags that may be
 * shown. Image and Entail are worked out on each read from the permission and the stored values.
 */
using System;
using System.ComponentModel;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.Main.Permissions;

// "Main" means the program's namespace here, not its SybeNix.Main.Main part.
using Main = global::SybeNix.Main;

class ObjectPermissionWrapper
{
    private readonly bool _allowEntail;
    private readonly int _elementToEditID;

    /// <summary>
    /// Takes the display name and category from the permission's own user group fields.
    /// </summary>
    public ObjectPermissionWrapper(ObjectPermission permission,
        bool allowEntail, int elementToEditID) : this(permission, allowEntail, elementToEditID, permission.UserGroupName, permission.UserGroupUICategoryName)
    {
    }

    public ObjectPermissionWrapper(ObjectPermission permission,
        bool allowEntail, int elementToEditID, string groupName, string category)
    {
        Name = groupName;
        Category = category;
        Permission = permission;
        _allowEntail = allowEntail;
        _elementToEditID = elementToEditID;
        var gp = new StringBuilder();
        // Each enum value is tested as a bit flag against the allowed mask. A zero-valued member
        // never matches. For example, two set flags that may be shown add two description lines.
        foreach (AllowedObjectPermissions p in Enum.GetValues(typeof(AllowedObjectPermissions)))
        {
            if (ObjectPermissionEditForm.IsBrowsable(p) &&
                (permission.AllowedPermissions & p) != 0)
            {
                gp.AppendLine(StringHelper.GetEnumDescription(p, true));
            }
        }

        // When no flag that may be shown is granted, a dash appears instead of empty text.
        if (gp.Length <= 0)
        {
            gp.AppendLine("–");
        }

        // The lines are joined with ", ". For example, two lines become "A, B" once the trailing
        // break is trimmed.
        GrantedPermissions = gp.ToString().Trim().Replace(Environment.NewLine, ", ");
    }

    [Browsable(false)] public ObjectPermission Permission { get; }

    public string Category { get; }
    /// <summary>
    /// True only when this permission belongs to the element being edited.
    /// </summary>
    public bool Image => Permission.ObjectID == _elementToEditID;
    public string Name { get; }

    /// <summary>
    /// Shows the Yes text only when this wrapper allows entailing and the permission entails.
    /// Otherwise it stays empty.
    /// </summary>
    public string Entail => _allowEntail && Permission.Entail
                                ? Main.Properties.Resources.SR___Yes
                                : string.Empty;

    public string GrantedPermissions { get; }
}
