/*
 * Works out which test environments a hierarchy item allows, using two dynamic settings,
 * AllowAllEnvironments and AllowedEnvironmentNames. When a setting is unset, the getters walk up
 * ParentHierarchyItem until they find one. At the root they fall back to allowing all, or to every
 * predefined environment name. Setters write the setting and call Store(null) at once. Names are
 * stored as one separator-joined string and filtered against the project's predefined
 * environments.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    using System.Collections.Generic;
    using System.Linq;
    using Ralvenor.VoyagerLibrary.Core.Common;
    using ZetaShortPaths;
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
    using SybeNix.Runtime.Code.Helper;

    internal static class AllowedTestEnvironmentHelper
    {
        #region methods

        /// <summary>
        /// Returns true without checking names when either argument is null or the project does not
        /// enable AllowDisablingTestEnvironments. Otherwise both sides are trimmed before
        /// comparing, so " Staging " matches "Staging".
        /// </summary>
        public static bool IsAllowedEnvironment(TestEnvironment environment, IAllowedEnvironmentsProvider provider)
        {
            if (environment != null && provider != null &&
                environment.Project.Settings.AllowDisablingTestEnvironments)
            {
                if (provider.AllowAll) return true;
                var names = provider.AllowedEnvironmentNames;
                var environmentName = environment.Name.Trim();
                return names.Any(n => environmentName.EqualsNoCase(n.Trim()));
            }
            return true;
        }

        public static void RevertAllowedEnvironmentSettingsToParent(IAllowedEnvironmentsProvider provider)
        {
            // Clearing both values leaves them empty, and the getters below treat empty as inherit
            // from the parent item.
            provider.AllowedEnvironmentNames = null;
            ((IDynamicSettingsProvider)provider).DynamicSettings["AllowAllEnvironments"] = null;
            ((DBObjectBase)provider).Store(null);
        }

        public static bool GetAllowAll(IAllowedEnvironmentsProvider provider)
        {
            var value = ((IDynamicSettingsProvider)provider).DynamicSettings["AllowAllEnvironments"];
            // Null and the empty string both mean unset and defer to the parent; at the root of
            // the hierarchy the result defaults to true.
            if (value == null || value is string && ((string)value).Length == 0)
            {
                var lParent = (DBObjectBase)(provider as SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy).ParentHierarchyItem;
                if (!DBObjectBase.IsNullOrEmpty(lParent))
                {
                    return GetAllowAll((IAllowedEnvironmentsProvider)lParent);
                }
                return true;
            }
            return value.ToBoolean();
        }

        public static void SetAllowAll(IAllowedEnvironmentsProvider provider, bool value)
        {
            ((IDynamicSettingsProvider)provider).DynamicSettings["AllowAllEnvironments"] = value;
            ((DBObjectBase)provider).Store(null);
        }

        public static string[] GetAllowedEnvironmentNames(IAllowedEnvironmentsProvider provider)
        {
            var allowedNames = GetConfiguredEnvironmentNames(provider);
            // Explicit names are returned as they are, and so is any list when AllowAll is false.
            if (allowedNames.Any(name => !string.IsNullOrWhiteSpace(TestEnvironment.CleanupName(name))) || !provider.AllowAll)
                return allowedNames;
            // With AllowAll on and no usable names, a project whose predefined environments all
            // have blank names yields just the standard environment name.
            if (!((DBObjectBase)provider).Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Any(environment => !string.IsNullOrWhiteSpace(environment.Name)))
                return new[]{ TestEnvironment.StandardName };
            return allowedNames;
        }

        private static string[] GetConfiguredEnvironmentNames(IAllowedEnvironmentsProvider provider)
        {
            var names = ((IDynamicSettingsProvider)provider).DynamicSettings["AllowedEnvironmentNames"] as string;
            // An unset value is inherited from the parent; at the root, every predefined
            // environment name is allowed.
            if (string.IsNullOrEmpty(names))
            {
                var lParent = (DBObjectBase)(provider as SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy).ParentHierarchyItem;
                if (!DBObjectBase.IsNullOrEmpty(lParent))
                {
                    return GetConfiguredEnvironmentNames((IAllowedEnvironmentsProvider)lParent);
                }
                return SybeNixStringHelper.Trim(((DBObjectBase)provider).Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Select(e => e.Name).ToList()).ToArray();
            }
            var lValid = new List<string>(SybeNixStringHelper.Trim(((DBObjectBase)provider).Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Select(e => e.Name).ToList()));
            // Splits on the separator, drops empty pieces and trims the rest. Each name is kept
            // only if List.Contains finds it among the current predefined names, so "A---###---
            // B---###---C" with predefined A and B gives [A, B].
            return SybeNixStringHelper.Trim(names.Split(new[] { "---###---" }, System.StringSplitOptions.RemoveEmptyEntries)).Where(lValid.Contains).ToArray();
        }

        public static void SetAllowedEnvironmentNames(IAllowedEnvironmentsProvider provider, string[] value)
        {
            // A null or empty array clears the setting so the names are inherited again.
            if (value == null || value.Length <= 0)
            {
                ((IDynamicSettingsProvider)provider).DynamicSettings["AllowedEnvironmentNames"] = null;
            }
            else
            {
                // Names outside the predefined environments are dropped. If none remain, the
                // joined value is the empty string, which the getter also treats as unset and
                // inherits.
                var lValid = new List<string>(((DBObjectBase)provider).Project.TestEnvironmentManager.GetAllPredefinedEnvironments().Select(e => e.Name));
                ((IDynamicSettingsProvider)provider).DynamicSettings["AllowedEnvironmentNames"] = string.Join("---###---", value.Where(lValid.Contains).ToArray());
            }
            ((DBObjectBase)provider).Store(null);
        }

        #endregion
    }
}
