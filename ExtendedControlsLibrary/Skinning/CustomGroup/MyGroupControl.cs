using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomGroup
{
    public class MyGroupControl : GroupControl
    {
        /// <summary>
        /// Leaves a margin between the group's frame and its content.
        /// </summary>
        public bool HasPadding
        {
            get => Padding != Padding.Empty;
            set => Padding = value ? new Padding(LogicalToDeviceUnits(8)) : Padding.Empty;
        }
    }
}

namespace ExtendedControlsLibrary.Skinning.CustomGroup.ForTabSide
{
    /// <summary>
    /// The group box of a page beside the arrow tabs of the settings dialogs.
    /// </summary>
    public class MyGroupControlForArrowDialogs : GroupControl
    {
    }
}
