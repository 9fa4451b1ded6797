/*
 * Holds Attribute objects. Building it from a sequence sorts the items by ascending ID.
 * DistinctCollection returns a new collection that keeps the first attribute for each name/value
 * pair, compared case-insensitively with the invariant culture, using a nested scan whose cost
 * grows with the square of the count. AddWebSupportedOnly adds an attribute only when its resolved
 * style field type is in a fixed list and silently ignores every other type.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    /// <summary>
    /// Collection of <see cref="Attribute">Attributes</see> objects. The attributes are usually stored in a joint
    /// database table. Please provide always a reference to the responsible attribute manager.
    /// </summary>
    public class AttributeCollection : DBObjectCollectionBase<Attribute>
    {
        public AttributeCollection()
        {
        }

        /// <summary>
        /// After the base copies the items, they are sorted by ID, so IDs 7, 3, 5 end up in the
        /// order 3, 5, 7.
        /// </summary>
        public AttributeCollection(IEnumerable<Attribute> collection)
            : base(collection, true)
        {
            this.Sort(
                (a, b) => a.ID.CompareTo(b.ID));
        }

        /// <summary> Returns the attributes of this collection without doublets -- no properties or lists are modified. </summary>
        public AttributeCollection DistinctCollection
        {
            get
            {
                // Items keep their order, so the first occurrence wins; after the sorting
                // constructor that is the lowest ID. Example: ("Prio","High"), ("prio","HIGH"),
                // ("Prio","Low") keeps the first and the third.
                AttributeCollection distinctCollection = [];

                foreach (Attribute att in this)
                {
                    bool found = false;
                    foreach (Attribute att2 in distinctCollection)
                    {
                        // Name and Value of the outer attribute must be non-null here, because
                        // Equals is called on them.
                        if (att.Name.Equals(att2.Name, StringComparison.InvariantCultureIgnoreCase) &&
                            att.Value.Equals(att2.Value, StringComparison.InvariantCultureIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        distinctCollection.Add(att);
                    }
                }

                return distinctCollection;
            }
        }

        /// <summary>
        /// The type comes from the AttributeStyleField getter, so an attribute with no assigned
        /// field is judged by the default field's type. The switch has no default branch.
        /// </summary>
        public void AddWebSupportedOnly(Attribute attribute)
        {
            switch (attribute.AttributeStyleField.FieldType)
            {
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.String:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Number:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Boolean:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.UserList:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.UserDefinedList:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.DateOrDateTime:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Time:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Markup:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.VersionNumber:
                // The field types the web front end's attribute editor creates an input for.
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.TextBoxSingleLine:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.NumericIntegerUpDown:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.TextBoxMultiLine:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.DatePicker:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.CheckBox:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.DropDownList:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.HyperLink:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Menu:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.Button:
                case Code.BusinessLogic.Attributes.AttributeStyleFieldType.TextBoxSingleLinePassword:
                    this.Add(attribute);
                    break;
            }
        }
    }
}
