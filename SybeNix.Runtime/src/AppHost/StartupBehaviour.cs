/*
 * Choices for what the host does at start, each with a localized description: DoNothing 0,
 * LoadLastProject 1, ShowStartupCenter 2, ShowProjectOpenForm 3. The options persist the int
 * value, so reordering members changes what saved settings mean.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.AppHost
{
    public enum StartupBehaviour
    {
        #region DoNothing

        [LocalizableDescription("SR_StartupBehaviour_DoNothing", typeof(Resources))]
        DoNothing,

        #endregion

        #region LoadLastProject

        [LocalizableDescription("SR_StartupBehaviour_LoadLastProject", typeof(Resources))]
        LoadLastProject,

        #endregion

        #region ShowStartupCenter

        [LocalizableDescription("SR_StartupBehaviour_ShowStartupCenter", typeof(Resources))]
        ShowStartupCenter,

        #endregion

        #region ShowProjectOpenForm

        [LocalizableDescription("SR_StartupBehaviour_ShowProjectOpenForm", typeof(Resources))]
        ShowProjectOpenForm,
        #endregion

        // The names the main window's start switches over; hidden from lists of the options.
        [System.ComponentModel.Browsable(false)]
        StartupCenter = ShowStartupCenter,
        /// <summary>
        /// With two names per value, ToString on 2 or 3 may return either name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        ShowOpenDialog = ShowProjectOpenForm
    }
}
