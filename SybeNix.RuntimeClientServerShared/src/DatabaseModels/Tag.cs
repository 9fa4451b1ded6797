/*
 * A row of Tags: tag text attached to an owner given by OwningID and OwningType.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("Tags")]
    public sealed class Tag
    {
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// C# forbids a member named like its class, so the Tag column maps to TagName.
        /// </summary>
        [Column("Tag")]
        public string TagName { get; set; }

        public int? OwningID { get; set; }
        public string OwningType { get; set; }
    }
}
