/*
 * A row of ReqDocuments: a titled document that may sit in a ReqFolder, with descriptions, an
 * import path, hierarchy text and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("ReqDocuments")]
    public sealed class ReqDocument
    {
        [Key]
        public int ID { get; set; }

        public Guid UniqueID { get; set; }

        /// <summary>
        /// FolderID is nullable, so a document may have no folder. No navigation property is
        /// declared, so the folder is found by matching IDs.
        /// </summary>
        public int? FolderID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        public string ImportedFromFilePath { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }

        public string HeadingNumbers { get; set; }
    }
}
