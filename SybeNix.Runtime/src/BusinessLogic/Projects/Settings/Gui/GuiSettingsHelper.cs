using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    public static class GuiSettingsHelper
    {
        /// <summary>
        /// Every GUI element with its default role; each enumeration gives new items.
        /// </summary>
        public static IEnumerable<ProjectGuiSettingItem> DefaultSettings =>
            Enum.GetValues(typeof(GuiElement)).Cast<GuiElement>()
                .Select(element => new ProjectGuiSettingItem { Element = element, Role = GuiElementDefaultRoleAttribute.GetDefaultRole(element) });

        /// <summary>
        /// The role whose readable description is given; All when none matches.
        /// </summary>
        public static GuiUserRole GetRoleByDescription(string description) =>
            Enum.GetValues(typeof(GuiUserRole)).Cast<GuiUserRole>()
                .FirstOrDefault(role => role.GetEnumDescription(true) == description);
    }
}
