/*
 * Holds a project and exposes feature switches. CheckForNonSupportedWebFeatures reaches the
 * quick-test setting only when a project is set and loaded. Each static Allow property rereads its
 * app setting on every access and converts it with ConvertHelper.ToBoolean, so a change to the
 * setting is picked up on the next read.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Common;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public sealed class ProjectFeatureChecker
    {

        private readonly Project _project;

        public ProjectFeatureChecker(Project project)
        {
            _project = project;
        }

        public void CheckForNonSupportedWebFeatures()
        {
            // The guard keeps settings from being read on a null or not-yet-loaded project.
            if (_project != null && _project.IsLoaded)
            {
                checkForQuickTests();
            }
        }

        private void checkForQuickTests()
        {
            bool _ = _project.Settings.SettingsQuickStyles.AllowQuickTestCases;
        }


        public static bool AllowEditingTestCases => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["feature.AllowEditingTestCases"]);

        public static bool AllowEditingTestUnits => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["feature.AllowEditingTestUnits"]);

        public static bool AllowPackages => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["feature.AllowPackages"]);

        public static bool AllowReview => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["feature.AllowReview"]);

        public static bool AllowFilters => ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["feature.AllowFilters"]);
    }
}
