/*
 * View model for an attribute, plus an enum of attribute kinds. The converting constructor copies
 * a business attribute's ID, its name as Key, and its value.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMvcApplication.ViewModels.Attribute
{
    public enum AttributeType
    {
        Text,
        Number,
        Date
    }

    public class AttributeModell
    {
        /// <summary>
        /// pa must not be null. Type stays Text, ValueInt 0, ValueDate DateTime.MinValue and
        /// ValueString null.
        /// </summary>
        public AttributeModell(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute pa)
        {
            ID = pa.ID;
            Key = pa.Name;
            Value = pa.Value;
        }

        public AttributeModell()
        {
        }

        public AttributeType Type { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
        public int ValueInt { get; set; }
        public DateTime ValueDate { get; set; }
        public int ID { get; set; }
        public string ValueString { get; set; }
    }
}
