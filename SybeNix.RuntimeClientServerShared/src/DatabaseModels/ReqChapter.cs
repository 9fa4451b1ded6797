/*
 * A row of ReqChapters: a chapter of a ReqDocument that may nest under a parent chapter. It
 * carries external ticket data, hierarchy text, review state and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("ReqChapters")]
    public sealed class ReqChapter
    {
        [Key]
        public int ID { get; set; }

        public Guid UniqueID { get; set; }

        /// <summary>
        /// DocumentID is a non-nullable int, while ParentChapterID is nullable. Nothing here checks
        /// that the parent belongs to the same document.
        /// </summary>
        public int DocumentID { get; set; }
        public int? ParentChapterID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        public string OriginUnique { get; set; }

        /// <summary>
        /// The external ticket columns are plain stored values. Nothing in this class fetches,
        /// hashes or compares them.
        /// </summary>
        public string ExternalTicketSystem { get; set; }
        public string ExternalTicketSource { get; set; }
        public string ExternalTicketId { get; set; }
        public string ExternalTicketUrl { get; set; }
        public DateTime? ExternalTicketUpdatedUtc { get; set; }
        public bool? ExternalTicketMissing { get; set; }
        public string ExternalTicketAppliedHash { get; set; }

        
        public string ParentHierarchyIDs { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }
        public string HeadingNumbers { get; set; }
        public int? OrderPosition { get; set; }

        /// <summary>
        /// Review state and user references are plain integers, and their meanings aren't defined
        /// in this class.
        /// </summary>
        public int? ReviewEditState { get; set; }
        public int? ReviewStarterUserID { get; set; }
        public int? ReviewUserID { get; set; }
        public int? ReviewUserGroupID { get; set; }
        public string ReviewMostRecentComment { get; set; }

        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
    }
}
