/*
 * A row of RunnableTestSuits: a suit placed in a test run and plan, carrying its title,
 * descriptions and order positions alongside the source suit ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("RunnableTestSuits")]
    public sealed class PlannedTestSuit
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public int? TestRunID { get; set; }
        public int? TestSuitID { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        /// <summary>
        /// ParentID refers to another suit by integer only. Nothing here checks that it exists or
        /// that the chain has no loops.
        /// </summary>
        public int? ParentID { get; set; }

        public string TestSuitTitle { get; set; }
        public string TestSuitDescription { get; set; }
        public string TestSuitDescriptionRaw { get; set; }
        public int? TestSuitOrderPosition { get; set; }
        public int? OrderPosition { get; set; }
        public int? TestPlanID { get; set; }

        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }

        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }

        /// <summary>
        /// The hierarchy columns are free text. This class neither parses them nor keeps them in
        /// step with ParentID.
        /// </summary>
        public string ParentHierarchyIDs { get; set; }
        public string ParentHierarchyOrderPositions { get; set; }

        public string HeadingNumbers { get; set; }
    }
}
