/*
 * Holds one row of the RunnableTestCases table as plain auto-properties with no logic of their
 * own, read and written through the data-annotation mapping. Most columns are nullable, so a
 * missing database value arrives as null rather than a default. The links to run, plan, suite,
 * test case and quick style are bare integer IDs with no navigation properties declared here, so
 * related rows are found by matching IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCases")]
    public sealed class PlannedTestCase
    {
        public string PrerequisiteSnapshot { get; set; }

        [Key]
		public int ID { get; set; }
		
		public Guid? UniqueID { get; set; }
		
		public bool? IsQuick { get; set; }
		
		public int? QuickStyleID { get; set; }
       
		public int? TestRunID { get; set; }
		
		public int? TestCaseID { get; set; }
		
		public string Description { get; set; }
		
		public string DescriptionRaw { get; set; }
		
        /// <summary>
        /// The names differ here: LINQ queries use PlannedTestSuitID, while raw SQL must use
        /// RunnableTestSuitID.
        /// </summary>
        [Column("RunnableTestSuitID")]
        public int? PlannedTestSuitID { get; set; }
		
		public string TestCaseTitle { get; set; }
		
		public string TestCaseDescription { get; set; }
		
		public string TestCaseDescriptionRaw { get; set; }
		
		public string TestCaseTestStepsDescription { get; set; }
		
		public string TestCaseTestStepsDescriptionRaw { get; set; }
		
		public string TestCasePrerequisitesDescription { get; set; }
		
		public string TestCasePrerequisitesDescriptionRaw { get; set; }
		
		public string TestCaseExpectedResultsDescription { get; set; }
		
		public string TestCaseExpectedResultsDescriptionRaw { get; set; }
		
		/// <summary>
		/// Minutes and seconds are separate columns. A reader who combines them turns 2 and 30 into
		/// 150 seconds, and nothing here keeps seconds below 60.
		/// </summary>
		public int? TestCaseEstimatedDurationMinutes { get; set; }
		
		public int? TestCaseEstimatedDurationSeconds { get; set; }
		
		public int? TestCaseOrderPosition { get; set; }
		
		public int? OrderPosition { get; set; }
		
		public int? TestPlanID { get; set; }
		
		public DateTime? DateCreated { get; set; }
		
		public DateTime? DateModified { get; set; }
		
		public string UserSamNameCreated { get; set; }
		
		public string UserSamNameModified { get; set; }
		
		public string ParentHierarchyIDs { get; set; }
		
		public bool? IgnoreMyselfAsVariant { get; set; }
		
		public string ParentHierarchyOrderPositions { get; set; }

		public string HeadingNumbers { get; set; }
	}
}
