/*
 * Extends the read-only attachment view with the object's own attachments, a storability check and
 * bulk deletion.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Attachments
{
    public interface IAttachmentAware : ISimpleAttachmentAware
    {
        AttachmentCollection Attachments { get; }
        bool CanStore { get; }
        void StoreIfEmpty(DBObjectStoreOptions storeOptions = null);
        void DeleteAllAttachments();
    }
}
