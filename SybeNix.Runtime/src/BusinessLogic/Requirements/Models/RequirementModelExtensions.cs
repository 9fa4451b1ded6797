/*
 * Exposes members that the requirement types implement explicitly through interfaces as C#
 * extension members, so callers can use them without casting to the interface first. Each block
 * targets one interface, and each member forwards to the same-named interface member on the
 * receiver.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.Sys;
using VelbeLio;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models
{
    /// <summary>
    /// Calls of the members that the requirement folders, documents and chapters implement explicitly.
    /// </summary>
    public static class RequirementModelExtensions
    {
        extension(IAttachmentAware item)
        {
            // Inside the block, item.Attachments binds to the interface member, not back to this
            // extension, because instance members take precedence over extensions.
            public AttachmentCollection Attachments => item.Attachments;
        }

        extension(IVisualPathProvider item)
        {
            public string FullVisualPath => item.FullVisualPath;
        }

        extension(IDescriptionAware item)
        {
            public string EffectiveInheritedDescription => item.EffectiveInheritedDescription;
        }

        extension(IPermittableObject item)
        {
            public bool AllowEntail => item.AllowEntail;
        }

        extension(IOrderPositionExtended item)
        {
            // Omitting the mode runs synchronously; any given mode is passed through unchanged.
            public void StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode = AsynchronousMode.Synchronous) =>
                item.StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
        }
    }
}
