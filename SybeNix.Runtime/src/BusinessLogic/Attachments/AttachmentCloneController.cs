/*
 * Copies the attachments of a source object onto a target object in a destination project, calling
 * StoreIfEmpty on the target first, and throws InvalidCastException when the target is not
 * IAttachmentAware.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.Attachments;

public static class AttachmentCloneController
{
    public static void CopyAttachmentsFrom(DBObjectBase dbObjectBase, Project destinationProject, IAttachmentAware source)
    {
        if (dbObjectBase is IAttachmentAware attachmentAware)
        {
            dbObjectBase.StoreIfEmpty();
            source.Project.AttachmentManager.CopyAttachmentsFromTo(destinationProject, source, attachmentAware);
        }
        else
        {
            throw new InvalidCastException(Resources.NoAttachmentAwareInterface);
        }
    }
}
