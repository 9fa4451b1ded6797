using System.Reflection;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    /// <summary>
    /// The role a GUI element is shown to when the project has no setting of its own for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GuiElementDefaultRoleAttribute : Attribute
    {
        public GuiElementDefaultRoleAttribute(GuiUserRole role)
        {
            Role = role;
        }

        public GuiUserRole Role { get; }

        public static GuiUserRole GetDefaultRole(GuiElement element)
        {
            var field = typeof(GuiElement).GetField(element.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field?.GetCustomAttribute<GuiElementDefaultRoleAttribute>()?.Role ?? GuiUserRole.All;
        }
    }
}
