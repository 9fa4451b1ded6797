/*
 * A row of RunnableTestCaseQuickCells: one value and its raw form, placed under a planned quick
 * row and a quick style field through nullable integer IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseQuickCells")]
    public sealed class PlannedTestCaseQuickCell
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestCaseQuickCellID { get; set; }
        
        /// <summary>
        /// Mapped to the RunnableTestCaseQuickRowID column. LINQ queries use the property name
        /// instead.
        /// </summary>
        [Column("RunnableTestCaseQuickRowID")]
        public int? PlannedTestCaseQuickRowID { get; set; }
       
        public int? QuickStyleFieldID { get; set; }
        public string Value { get; set; }
        public string ValueRaw { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
    }
}
