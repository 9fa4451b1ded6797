using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.DynamicScripting.Code.TemplateScripting
{
    /// <summary>
    /// Can be used to extend a RenderScope on-the-fly with additional information that
    /// came after constructing an instance of this.
    /// </summary>
    public interface IRenderScopeContextProvider
    {
        /// <summary>
        /// Objects selected when rendering; may be null when none are available.
        /// </summary>
        DBObjectBaseCollection? SelectedObjects { get; }
    }
}
