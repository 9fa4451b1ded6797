/*
 * Three check states with implicit values; Checked is 0 and so the default.
 */
using BugTrackerApi.Internals.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    public enum MyCheckState
    {
        Checked,
        Unchecked,
        Indeterminate
    }
}
