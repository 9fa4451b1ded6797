/*
 * A row of RunnableTestCaseQuickRows, tying a planned quick row to its source quick row and to a
 * planned variant through nullable integer IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseQuickRows")]
    public sealed class PlannedTestCaseQuickRow
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }
        public int? TestCaseQuickRowID { get; set; }
        
        /// <summary>
        /// SQL sees this as RunnableTestCaseVariantID.
        /// </summary>
        [Column("RunnableTestCaseVariantID")]
        public int? PlannedTestCaseVariantID { get; set; }
        
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
    }
}
