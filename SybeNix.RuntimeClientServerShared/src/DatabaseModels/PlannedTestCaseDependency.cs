/*
 * A row of RunnableTestCaseDependencies, pairing two planned test case IDs with a Rule value and
 * an order position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestCaseDependencies")]
    public sealed class PlannedTestCaseDependency
    {
        // Primary key
        [Key]
        public int ID { get; set; }

        // Runnable test case that depends on another
        [Column("RunnableTestCaseID")]
        public int PlannedTestCaseID { get; set; }

        // The runnable test case it depends on
        public int DependsOnRunnableTestCaseID { get; set; }

        /// <summary>
        /// Like both ID columns, Rule is a non-nullable int, so it holds 0 when never assigned. Its
        /// values aren't defined in this class.
        /// </summary>
        public int Rule { get; set; }

        public int OrderPosition { get; set; }

        public Guid? UniqueID { get; set; }

        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }

        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
    }
}
