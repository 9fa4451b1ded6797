/*
 * A row of RunnableTestCaseResultItemDetails: a per-quick-row result line under a result item,
 * with its own times, tester, result ID and value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseResultItemDetails")]
    public sealed class PlannedTestCaseResultItemDetail
    {
        public string PrerequisiteEvidence { get; set; }
        public int? ExecutionRevision { get; set; }

        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        /// <summary>
        /// The planned test case, result item and quick row links are non-nullable ints, each
        /// mapped to a Runnable-prefixed column, so they hold 0 when unassigned. The variant link
        /// below is nullable.
        /// </summary>
        [Column("RunnableTestCaseID")]
        public int PlannedTestCaseID { get; set; }

        [Column("RunnableTestCaseResultItemID")]
        public int PlannedTestCaseResultItemID { get; set; }

        [Column("RunnableTestCaseQuickRowID")]
        public int PlannedTestCaseQuickRowID { get; set; }

        public int? OrderPosition { get; set; }
        /// <summary>
        /// These times are stored apart from the parent result item's times, and nothing here keeps
        /// the two consistent.
        /// </summary>
        public DateTime? DateStarted { get; set; }
        public DateTime? DateFinished { get; set; }
        public string TestingUserSamName { get; set; }
        public string BugTrackerNumber { get; set; }
        public int? TestResultID { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }

        [Column("RunnableTestCaseVariantID")]
        public int? PlannedTestCaseVariantID { get; set; }

        public string ParentHierarchyIDs { get; set; }
        public string Value { get; set; }
    }
}
