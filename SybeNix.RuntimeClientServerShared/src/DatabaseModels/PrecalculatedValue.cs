/*
 * A row of PrecalculatedValues: a named entry with three string key columns, a category, a type, a
 * date, several typed value columns and an optional reference to another object.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("PrecalculatedValues")]
    public sealed class PrecalculatedValue
    {
        [Key]
        public int ID { get; set; }

        public string Name { get; set; }
        public string UserReadableName { get; set; }

        public string Key1 { get; set; }
        public string Key2 { get; set; }

        public string Key3 { get; set; }

        public string Category { get; set; }

        public string Type { get; set; }

        public DateTime? Date { get; set; }

        /// <summary>
        /// Value, ValueInt, ValueDateTime, ValueDecimal and ValueMemo sit side by side. The class
        /// doesn't say which one a row uses, and it doesn't stop several from being set.
        /// </summary>
        public string Value { get; set; }

        public int? ValueInt { get; set; }

        public DateTime? ValueDateTime { get; set; }

        public decimal? ValueDecimal { get; set; }

        public string ValueMemo { get; set; }

        public int? RefersToObjectID { get; set; }

        public string RefersToObjectType { get; set; }

        public string ParentHierarchyIDs { get; set; }

        public string HierarchyIDs { get; set; }
        
    }
}
