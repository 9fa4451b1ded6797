/*
 * Fills attribute placeholders in bug-tracker advanced settings with attribute values taken from
 * the issue owner. The dictionary overload rewrites each value in place through the string
 * overload, copying the keys first so the dictionary can be changed while looping. Attributes are
 * looked up with inherited values resolved, and a null owner makes every lookup return null.
 */
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties
{
    public static class AdvancedSettingsHelper
    {
        public static void ReplaceAttributePlaceholders(Dictionary<string, string> advancedSettings, IBugTrackerAware bugTrackerAware)
        {
            if (advancedSettings is not null)
            {
                foreach (var key in advancedSettings.Keys.ToArray())
                {
                    var oldValue = advancedSettings[key];
                    var newValue = ReplaceAttributePlaceholders(oldValue, bugTrackerAware);
                    advancedSettings[key] = newValue;
                }
            }
        }

        public static string ReplaceAttributePlaceholders(string text, IBugTrackerAware bugTrackerAware)
        {
            return AttributeReplacementHelper.ReplaceAttributePlaceholders(text, attributeName =>
            {
                var attribute = bugTrackerAware?.AssociatedAttributeAware.GetAttribute(attributeName, resolveInherited: true);
                return attribute?.Value;
            });
        }
    }
}
