namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    using System.Collections.Generic;
    using Base;

    /// <summary>
    /// A collection of <see cref="Attachment"/> objects.
    /// </summary>
    public class AttachmentCollection : DBObjectCollectionBase<Attachment>
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public AttachmentCollection()
        {
        }
        
        /// <summary>
        /// The incoming sequence is re-sorted by ID, so any ORDER BY in the query that produced it
        /// does not survive in this collection.
        /// </summary>
        public AttachmentCollection(IEnumerable<Attachment> collection)
            : base(collection)
        {
            // We want the same order as the databse, thus, ordering by ID.
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }
        
        #endregion
    }
}
