/*
 * A row of RunnableTestCaseVariants: a variant of a planned test case with its own step,
 * prerequisite and expected-result texts, each in a plain and a raw column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseVariants")]
    public sealed class PlannedTestCaseVariant
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        [Column("RunnableTestCaseID")]
        public int? PlannedTestCaseID { get; set; }

        public int? TestCaseVariantID { get; set; }

        /// <summary>
        /// These six texts match TestCaseVariant's fields by name, with a TestCase prefix. This
        /// class doesn't keep them in step with that table.
        /// </summary>
        public string TestCaseTestStepsDescription { get; set; }
        public string TestCaseTestStepsDescriptionRaw { get; set; }

        public string TestCasePrerequisitesDescription { get; set; }
        public string TestCasePrerequisitesDescriptionRaw { get; set; }

        public string TestCaseExpectedResultsDescription { get; set; }
        public string TestCaseExpectedResultsDescriptionRaw { get; set; }

        public string ParentHierarchyIDs { get; set; }
        public string VariantValueIDs { get; set; }
        public int? OrderPosition { get; set; }
        /// <summary>
        /// IsPrimary is a nullable bool, so readers must handle null separately from false.
        /// </summary>
        public bool? IsPrimary { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }

        public string HeadingNumbers { get; set; }
    }
}
