using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    /// <summary>
    /// The default attribute style of one kind of object.
    /// </summary>
    public sealed class ProjectSettingsAttributeStyle
    {
        public AttributeStyleFor StyleFor { get; set; }
        public AttributeStyle StyleValue { get; set; }
    }
}
