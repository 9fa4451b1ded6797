/*
 * Exposes a project's two test-variant combination limits as int properties with localized grid
 * labels; getters read the project's Settings directly and setters write and store at once, so
 * this wrapper keeps no copy.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties
{
    public class TestVariantSettingsPropertyGridProvider
    {
        #region Fields

        /// <summary>
        /// Not null-checked in the constructor, so a null project fails only on the first property
        /// access.
        /// </summary>
        private readonly Project _project;

        #endregion Fields

        #region Constructors

        public TestVariantSettingsPropertyGridProvider(Project project)
        {
            _project = project;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// DefaultValue only marks 20 as the grid's reset and non-bold value; it does not set the
        /// stored setting.
        /// </summary>
        [LocalizableDescription("SR_TestVariantCombinationsAddWarningThreshold_Description", typeof(Resources))]
        [LocalizableCategory("SR_TestVariantsCommon_Category", typeof(Resources))]
        [DefaultValue(20)]
        [LocalizableDisplayName("SR_TestVariantCombinationsAddWarningThreshold_DisplayName", typeof(Resources))]
        public int TestVariantCombinationsAddWarningThreshold
        {
            get { return _project.Settings.TestVariantCombinationsAddWarningThreshold; }
            set
            {
                _project.Settings.TestVariantCombinationsAddWarningThreshold = value;
                // Storing after every assignment saves each grid edit at once; no range check is
                // made, so zero or negative values are saved as given.
                _project.Settings.Store();
            }
        }

        [LocalizableCategory("SR_TestVariantsCommon_Category", typeof(Resources))]
        [LocalizableDescription("SR_TestVariantCombinationsAddMaximumAmount_Description", typeof(Resources))]
        [DefaultValue(1000)]
        [LocalizableDisplayName("SR_TestVariantCombinationsAddMaximumAmount_DisplayName", typeof(Resources))]
        public int TestVariantCombinationsAddMaximumAmount
        {
            get { return _project.Settings.TestVariantCombinationsAddMaximumAmount; }
            set
            {
                _project.Settings.TestVariantCombinationsAddMaximumAmount = value;
                _project.Settings.Store();
            }
        }

        #endregion Properties
    }
}
