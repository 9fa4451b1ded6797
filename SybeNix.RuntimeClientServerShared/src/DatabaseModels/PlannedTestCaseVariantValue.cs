/*
 * A row of RunnableTestCaseVariantValues, linking a planned variant to a test case variant value
 * and a test variant value through nullable integer IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseVariantValues")]
    public sealed class PlannedTestCaseVariantValue
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        [Column("RunnableTestCaseVariantID")]
        public int? PlannedTestCaseVariantID { get; set; }

        public int? TestCaseVariantValueID { get; set; }
        public int? TestVariantValueID { get; set; }
    }
}
