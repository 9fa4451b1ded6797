/*
 * Resolves the description and attachments an item effectively shows, falling back to the nearest
 * ancestor that has some when the project allows inheritance. Both methods recurse up
 * ParentHierarchyItem and stop at an item with content or at a null item, which yields null or an
 * empty collection.
 */
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public static class DescriptionAndAttachmentInheritanceHelper
    {
        public static string GetEffectiveInheritedDescription(IDescriptionAware descriptionAware, ImageExpandMode expandImagePaths)
        {
            if (descriptionAware == null)
                return null;

            if (SybeNixHtmlHelper.IsHtmlEmpty(descriptionAware.GetDescription(expandImagePaths)))
            {
                // A null Project makes this comparison false, so the item's own empty description
                // is returned.
                if (descriptionAware.Project?.Settings.AllowDescriptionInheritance == true)
                {
                    if (!(descriptionAware is IHierarchy instance))
                        return descriptionAware.GetDescription(expandImagePaths);
                    
                    // A parent that is not IDescriptionAware becomes null here, so the recursion
                    // returns null rather than the empty description.
                    IDescriptionAware parent = instance.ParentHierarchyItem as IDescriptionAware;
                    return GetEffectiveInheritedDescription(parent, expandImagePaths);
                }
            }
            return descriptionAware.GetDescription(expandImagePaths);
        }

        public static AttachmentCollection GetEffectiveInheritedEffectiveInheritedAttachments(ISimpleAttachmentAware attachmentAware)
        {
            if (attachmentAware == null)
                return new AttachmentCollection();

            if (attachmentAware is IAttachmentAware)
            {
                AttachmentCollection attachments = ((IAttachmentAware)attachmentAware).Attachments;
                // Only an empty own list is replaced, and only when the setting is on and the item
                // sits in a hierarchy; otherwise the own list is returned even if empty.
                if ((attachments.Count <= 0) && attachmentAware.Project.Settings.AllowAttachmentInheritance && (attachmentAware is IHierarchy))
                {
                    IHierarchy hierarchyItem = (IHierarchy)attachmentAware;
                    IHierarchy parent = hierarchyItem.ParentHierarchyItem;
                
                    return GetEffectiveInheritedEffectiveInheritedAttachments(parent as ISimpleAttachmentAware);
                }

                return attachments;
            }

            // Items that are only ISimpleAttachmentAware have no list of their own and take their
            // parent's effective attachments regardless of the project setting.
            if (!(attachmentAware is IHierarchy instance))
                return new AttachmentCollection();
            IHierarchy parent1 = instance.ParentHierarchyItem;
            if (parent1 is ISimpleAttachmentAware mcase1)
                return GetEffectiveInheritedEffectiveInheritedAttachments(mcase1);
            return new AttachmentCollection();
        }
    }
}
