/*
 * A row of RunnableTestCaseResultItemDetailCells: one field value and its raw form, under a result
 * item detail and a planned quick cell.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseResultItemDetailCells")]
    public sealed class PlannedTestCaseResultItemDetailCell
    {
        public int? ExecutionRevision { get; set; }

        [Key]
        public int ID { get; set; }

        /// <summary>
        /// UniqueID is a non-nullable Guid here, unlike most of these models, so it is never null.
        /// If it is never assigned, it keeps the Guid default.
        /// </summary>
        public Guid UniqueID { get; set; }

        [Column("RunnableTestCaseQuickCellID")]
        public int? PlannedTestCaseQuickCellID { get; set; }

        [Column("RunnableTestCaseResultItemDetailID")]
        public int? PlannedTestCaseResultItemDetailID { get; set; }

        public int? QuickStyleFieldID { get; set; }
        public string Value { get; set; }
        public string ValueRaw { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
    }
}
