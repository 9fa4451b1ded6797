namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    /// <summary>
    /// The role a GUI element is shown to.
    /// </summary>
    public class ProjectGuiSettingItem
    {
        public GuiElement Element { get; set; }

        public GuiUserRole Role { get; set; }
    }
}
