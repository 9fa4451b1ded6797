/*
 * A row of Settings: a Category and Name with a string Value, stored alongside user name, computer
 * name, Scope and ScopeElementID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("Settings")]
    public sealed class Setting
    {
        [Key]
        public int ID { get; set; }

        public Guid? UniqueID { get; set; }

        public string UserName { get; set; }
        public string ComputerName { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Value is stored as text whatever it represents, and this class does no conversion.
        /// </summary>
        public string Value { get; set; }
        public string Scope { get; set; }
        public int? ScopeElementID { get; set; }

        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public string UserSamNameCreated { get; set; }
        public string UserSamNameModified { get; set; }
    }
}
