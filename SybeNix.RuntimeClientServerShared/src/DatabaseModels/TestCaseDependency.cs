/*
 * A row of TestCaseDependencies: TestCaseID depends on DependsOnTestCaseID under a numeric Rule,
 * at a given order position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("TestCaseDependencies")]
    public sealed class TestCaseDependency
    {
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// Both IDs, Rule and OrderPosition are non-nullable ints that hold 0 when unassigned.
        /// Nothing here stops a case from depending on itself.
        /// </summary>
        public int TestCaseID { get; set; }
        public int DependsOnTestCaseID { get; set; }
        public int Rule { get; set; }
        public int OrderPosition { get; set; }
        public Guid? UniqueID { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
    }
}
