/*
 * A row of TestCases: a test case in a suit. It carries a title, plus description, step,
 * prerequisite and expected-result texts in plain and raw form, along with estimated duration,
 * hierarchy text, dependency IDs and review state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCases")]
    public sealed class TestCase
    {
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// Non-nullable here, so UniqueID can never be null.
        /// </summary>
        public Guid UniqueID { get; set; }

        public bool? IsQuick { get; set; }
        public int? QuickStyleID { get; set; }
        public int? TestSuitID { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }

        public string TestStepsDescription { get; set; }
        public string TestStepsDescriptionRaw { get; set; }

        public string PrerequisitesDescription { get; set; }
        public string PrerequisitesDescriptionRaw { get; set; }

        public string ExpectedResultsDescription { get; set; }
        public string ExpectedResultsDescriptionRaw { get; set; }

        /// <summary>
        /// Estimated duration is split across two columns. A reader combining 1 minute and 90
        /// seconds gets 150 seconds, since nothing here keeps seconds below 60.
        /// </summary>
        public int? EstimatedDurationMinutes { get; set; }
        public int? EstimatedDurationSeconds { get; set; }
        public int? OrderPosition { get; set; }

        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }

        public bool? IgnoreMyselfAsVariant { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }
        public string HeadingNumbers { get; set; }
        /// <summary>
        /// A single string. Nothing in this class parses it or keeps it in step with
        /// TestCaseDependency rows.
        /// </summary>
        public string DependsUponTestCaseIDs { get; set; }

        public int? ReviewEditState { get; set; }
        public int? ReviewStarterUserID { get; set; }
        public int? ReviewUserID { get; set; }
        public int? ReviewUserGroupID { get; set; }
        public string ReviewMostRecentComment { get; set; }
    }
}
