/*
 * A row of ReqFolders: a titled folder that can nest under another through ParentFolderID, with
 * descriptions, hierarchy text and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("ReqFolders")]
    public sealed class ReqFolder
    {
        [Key]
        public int ID { get; set; }

        public Guid UniqueID { get; set; }

        /// <summary>
        /// Nesting is by integer only. Nothing here stops a folder from naming itself or a
        /// descendant as its parent.
        /// </summary>
        public int? ParentFolderID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
    }
}
