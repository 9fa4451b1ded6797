/*
 * Reads and writes a project's quick-style options in the "QuickStyles" settings group: a flag
 * allowing quick test cases, and the quick style for new test cases, which is stored by its ID.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    public class ProjectSettingsQuickStyles(ProjectSettings owner) : ProjectSettings.SettingsGroup(owner, "QuickStyles")
    {
        public bool AllowQuickTestCases
        {
            get => ConvertHelper.ToBoolean(this[nameof(AllowQuickTestCases)], false);
            set => this[nameof(AllowQuickTestCases)] = value;
        }

        public QuickStyle QuickStyleForNewTestCases
        {
            get
            {
                // A missing or unreadable value gives 0, and any ID not above 0 reads back as
                // null. Storing null writes 0, so it round-trips to null.
                var id = ConvertHelper.ToInt32(this[nameof(QuickStyleForNewTestCases)], 0);
                return id > 0 ? Project.QuickManager.GetQuickStyleByID(id) : null;
            }
            set => this[nameof(QuickStyleForNewTestCases)] = value?.ID ?? 0;
        }
    }
}
