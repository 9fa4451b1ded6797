/*
 * A row of TestCaseVariantValues, linking a test case variant to a test variant value through two
 * nullable integer IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCaseVariantValues")]
    public sealed class TestCaseVariantValue
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestCaseVariantID { get; set; }
        public int? TestVariantValueID { get; set; }
    }
}
