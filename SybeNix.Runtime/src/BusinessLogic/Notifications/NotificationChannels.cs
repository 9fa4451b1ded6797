/*
 * Channel flags; the hidden All is Web | Email, which is 3.
 */
using System.ComponentModel;
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications
{
    [Flags]
    public enum NotificationChannels
    {
        None = 0,
        Web = 1,
        Email = 2,

        [Browsable(false)]
        All = Web | Email
    }
}
