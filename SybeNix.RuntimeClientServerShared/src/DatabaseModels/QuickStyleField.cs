/*
 * A row of QuickStyleFields, one field of a quick style.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("QuickStyleFields")]
    public sealed class QuickStyleField
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        /// <summary>
        /// QuickStyleID and OrderPosition are non-nullable, so every field has both, each 0 when
        /// unassigned. IsForInput is nullable.
        /// </summary>
        public int QuickStyleID { get; set; }

        public string Name { get; set; }
        public int OrderPosition { get; set; }
        public bool? IsForInput { get; set; }
        public string FieldType { get; set; }
        public string FieldMainType { get; set; }
    }
}
