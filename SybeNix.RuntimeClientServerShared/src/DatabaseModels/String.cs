/*
 * A row of Strings: a Name with ValueEN and ValueDE text columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    /// <summary>
    /// Inside this namespace the name String refers to this class, not System.String. The string
    /// keyword still means System.String.
    /// </summary>
    [Table("Strings")]
    public sealed class String
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public string Name { get; set; }
        public string ValueEN { get; set; }
        public string ValueDE { get; set; }
    }
}
