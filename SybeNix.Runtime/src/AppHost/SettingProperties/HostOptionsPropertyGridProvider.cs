/*
 * Presents the host options to a property grid, giving each property localized category, name and
 * description resources, a default value and a type converter. Every get and set forwards to the
 * wrapped options, so an edit in the grid is persisted at once.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.AppHost.SettingProperties
{
    public class HostOptionsPropertyGridProvider
    {
        private RuntimeAppBaseHostOptions hostOptions;

        public HostOptionsPropertyGridProvider(RuntimeAppBaseHostOptions hostOptions)
        {
            this.hostOptions = hostOptions;
        }

        #region OpenExportDocumentsAfterExporting

        /// <summary>
        /// DefaultValue(true) matches the fallback in the options getter, so the grid shows true as
        /// the default value.
        /// </summary>
        [LocalizableCategory("SR_OpenExportDocumentsAfterExporting_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_OpenExportDocumentsAfterExporting_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_OpenExportDocumentsAfterExporting_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool OpenExportDocumentsAfterExporting
        {
            get
            {
                return hostOptions.OpenExportDocumentsAfterExporting;
            }

            set
            {
                hostOptions.OpenExportDocumentsAfterExporting = value;
            }
        }

        #endregion

        #region StartupBehaviour

        /// <summary>
        /// Reuses the export option's category key, so both properties appear in one category.
        /// </summary>
        [LocalizableCategory("SR_OpenExportDocumentsAfterExporting_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_StartupBehaviour_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_StartupBehaviour_Description", typeof(Resources))]
        [DefaultValue(StartupBehaviour.ShowStartupCenter)]
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public StartupBehaviour StartupBehaviour
        {
            get
            {
                return hostOptions.StartupBehaviour;
            }

            set
            {
                hostOptions.StartupBehaviour = value;
            }
        }

        #endregion
    }
}
