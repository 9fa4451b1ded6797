/*
 * A row of QuickStyles: a named style with a UI category and descriptions. Its fields are
 * QuickStyleField rows that point back here by QuickStyleID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("QuickStyles")]
    public sealed class QuickStyle
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public string Name { get; set; }
        public string UICategoryName { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
    }
}
