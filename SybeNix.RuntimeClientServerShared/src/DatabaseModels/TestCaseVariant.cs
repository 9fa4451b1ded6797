/*
 * A row of TestCaseVariants: a variant of a test case with its own step, prerequisite and
 * expected-result texts in plain and raw form, plus variant value IDs and hierarchy text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCaseVariants")]
    public sealed class TestCaseVariant
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestCaseID { get; set; }

        public string TestStepsDescription { get; set; }
        public string TestStepsDescriptionRaw { get; set; }

        public string PrerequisitesDescription { get; set; }
        public string PrerequisitesDescriptionRaw { get; set; }

        public string ExpectedResultsDescription { get; set; }
        public string ExpectedResultsDescriptionRaw { get; set; }

        public string VariantValueIDs { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
        /// <summary>
        /// IsPrimary is nullable, and nothing here ensures that only one variant per test case has
        /// it set.
        /// </summary>
        public bool? IsPrimary { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }
        public string HeadingNumbers { get; set; }
    }
}
