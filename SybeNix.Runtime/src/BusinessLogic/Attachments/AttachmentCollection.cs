/*
 * A list of attachments; when built from a sequence it is sorted by ascending ID, whatever the
 * input order.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;


namespace SybeNix.Runtime.Code.BusinessLogic.Attachments;

public class AttachmentCollection : DBObjectCollectionBase<Attachment>
{
    public AttachmentCollection()
    {
    }

    public AttachmentCollection(IEnumerable<Attachment> collection):base(collection, true)
    {
        Sort((a, b) => a.ID.CompareTo(b.ID));
    }
}
