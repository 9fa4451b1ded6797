/*
 * Permission flags; only FullAccess (1) and Read (2) appear in lists, and None (0) is the default.
 */
using System;
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
    [Flags]
    public enum AllowedObjectPermissions
    {
        [LocalizableDescription("SR_AllowedObjectPermission_None", typeof(Resources))]
        [Browsable(false)]
        None = 0,

        [LocalizableDescription("SR_AllowedObjectPermission_FullAccess", typeof(Resources))]
        [Browsable(true)]
        FullAccess = 1,

        [LocalizableDescription("SR_AllowedObjectPermission_Read", typeof(Resources))]
        [Browsable(true)]
        Read = 2,

        /// <summary>
        /// Any is FullAccess | Read, so a HasFlag(Any) test needs both bits set.
        /// </summary>
        [Browsable(false)]
        Any = 3
}
}
