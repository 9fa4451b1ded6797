/*
 * A row of TestCaseQuickRows: a row under a test case variant, whose cells are TestCaseQuickCell
 * rows pointing back by TestCaseQuickRowID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCaseQuickRows")]
    public sealed class TestCaseQuickRow
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestCaseVariantID { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
    }
}
