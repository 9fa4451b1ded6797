using System;
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
{
    /// <summary>
    /// Which permissions can be assigned to domain permission objects,
    /// for example to an AttributeStylePermission.
    /// </summary>
    [Flags]
    public enum AllowedObjectPermissions
    {
        [Browsable(false)]
        [LocalizableDescription("SR_AllowedObjectPermission_None", typeof(Resources))]
        None = 0,

        [Browsable(true)]
        [LocalizableDescription("SR_AllowedObjectPermission_FullAccess", typeof(Resources))]
        FullAccess = 1,

        [Browsable(true)]
        [LocalizableDescription("SR_AllowedObjectPermission_Read", typeof(Resources))]
        Read = 2,

        /// <summary>
        /// Equals FullAccess | Read, so it covers either grant. Like None it is hidden from
        /// property grids, leaving only the two single grants selectable.
        /// </summary>
        [Browsable(false)]
        Any = 3,
    }
}
