/*
 * A row of PredefinedTestEnvironments: a named environment with a plain and a raw description and
 * an optional order position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("PredefinedTestEnvironments")]
    public sealed class PredefinedTestEnvironment
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionRaw { get; set; }
        public int? OrderPosition { get; set; }
    }
}
