/*
 * Lists the user roles that GUI elements default to. The description keys come from nameof, so
 * renaming a member renames its resource key.
 */
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    public enum GuiUserRole
    {
        /// <summary>
        /// All is 0; AllUsers repeats it.
        /// </summary>
        [LocalizableDescription(nameof(All), typeof(GuiSettingsResources))]
        All,

        /// <summary>The desktop client's name for <see cref="All"/>.</summary>
        [System.ComponentModel.Browsable(false)]
        AllUsers = All,

        /// <summary>
        /// None takes 1 because it follows AllUsers, which is 0. The roles after it are Tester 2,
        /// TestManager 3, ReqManager 4, ProjectManager 5 and Administrator 6.
        /// </summary>
        [LocalizableDescription(nameof(None), typeof(GuiSettingsResources))]
        None,

        [LocalizableDescription(nameof(Tester), typeof(GuiSettingsResources))]
        Tester,

        [LocalizableDescription(nameof(TestManager), typeof(GuiSettingsResources))]
        TestManager,

        [LocalizableDescription(nameof(ReqManager), typeof(GuiSettingsResources))]
        ReqManager,

        [LocalizableDescription(nameof(ProjectManager), typeof(GuiSettingsResources))]
        ProjectManager,

        [LocalizableDescription(nameof(Administrator), typeof(GuiSettingsResources))]
        Administrator
    }
}
