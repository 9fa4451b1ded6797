/*
 * A row of TestCaseQuickCells: one value and its raw form, placed under a quick row and a quick
 * style field through nullable IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCaseQuickCells")]
    public sealed class TestCaseQuickCell
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestCaseQuickRowID { get; set; }
        public int? QuickStyleFieldID { get; set; }
        public string Value { get; set; }
        public string ValueRaw { get; set; }
        public string ParentHierarchyIDs { get; set; }
        public int? OrderPosition { get; set; }
    }
}
