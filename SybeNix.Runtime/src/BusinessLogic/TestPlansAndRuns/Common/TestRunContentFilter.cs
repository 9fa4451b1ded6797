/*
 * Flags for filtering test run content. All is 0, meaning no bit is set, and None is another name
 * for it.
 */
using System.ComponentModel;
using System;
using BugTrackerApi.Internals.Localization;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common
{
    [Flags]
    public enum TestRunContentFilter
    {
        [LocalizableDescription("TestRunContentFilterAll", typeof(Resources))]
        All = 0,

        /// <summary>
        /// Bits combine, so Filled | Successful is 1 | 4 = 5. HasFlag(All) is true for every value
        /// because All is 0.
        /// </summary>
        [LocalizableDescription("TestRunContentFilterFilled", typeof(Resources))]
        Filled = 1 << 0,

        [LocalizableDescription("TestRunContentFilterUnflled", typeof(Resources))]
        Unfilled = 1 << 1,

        [LocalizableDescription("TestRunContentFilterSuccessful", typeof(Resources))]
        Successful = 1 << 2,

        [LocalizableDescription("TestRunContentFilterErroneous", typeof(Resources))]
        Erroneous = 1 << 3,

        [Browsable(false)]
        None = All,
    }
}
