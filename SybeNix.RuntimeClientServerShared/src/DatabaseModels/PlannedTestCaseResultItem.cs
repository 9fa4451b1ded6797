/*
 * A row of RunnableTestCaseResultItems for a planned test case. It holds start and finish times, a
 * duration, tester names, a result ID and free-text notes, with optional links to a variant and a
 * guest invitation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseResultItems")]
    public sealed class PlannedTestCaseResultItem
    {
        public string PrerequisiteEvidence { get; set; }
        public int? ExecutionRevision { get; set; }

        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        /// <summary>
        /// Unlike most links in these models, this one is a non-nullable int mapped to
        /// RunnableTestCaseID, so every row carries a value, which is 0 if never set.
        /// </summary>
        [Column("RunnableTestCaseID")]
        public int PlannedTestCaseID { get; set; }

        public DateTime? DateStarted { get; set; }
        public DateTime? DateFinished { get; set; }
        /// <summary>
        /// Duration has its own minutes and seconds columns. Nothing in this class derives them
        /// from DateStarted and DateFinished, so the two can disagree.
        /// </summary>
        public int? DurationMinutes { get; set; }
        public int? DurationSeconds { get; set; }
        public string TestingUserSamName { get; set; }
        public string GuestTesterName { get; set; }
        public Guid? GuestTesterInvitationId { get; set; }
        public string BugTrackerNumber { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        public string ResultsObtainedDescription { get; set; }
        public string ResultNotesDescription { get; set; }
        public int? TestResultID { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }

        [Column("RunnableTestCaseVariantID")]
        public int? PlannedTestCaseVariantID { get; set; }

        public string ParentHierarchyIDs { get; set; }

        public string PlainTextDescription { get; set; }
    }
}
