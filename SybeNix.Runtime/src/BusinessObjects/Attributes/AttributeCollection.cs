namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
    using System;
    using System.Collections.Generic;
    using Base;

    /// <summary>
    /// A collection of <see cref="Attribute"/> objects.
    /// </summary>
    public class AttributeCollection : DBObjectCollectionBase<Attribute>
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public AttributeCollection()
        {
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="collection">The collection (may be null).</param>
        public AttributeCollection(IEnumerable<Attribute> collection)
            : base(collection)
        {
            // We want the same order as the databse, thus, ordering by ID.
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets all distinct name/value pairs.
        /// </summary>
        /// <value>All distinct name/value pairs.</value>
        public AttributeCollection DistinctCollection
        {
            // Duplicates are found by comparing Name and Value together, ignoring case. The first
            // occurrence in ID order is kept. Each item is compared against every item already
            // kept, so the work grows with the square of the count. A null Name or Value throws.
            get
            {
                AttributeCollection result = new AttributeCollection();
                foreach (Attribute a in this)
                {
                    bool found = false;
                    foreach (Attribute b in result)
                    {
                        if (a.Name.Equals(
                            b.Name,
                            StringComparison.InvariantCultureIgnoreCase)
                            && a.Value.Equals(
                                    b.Value,
                                    StringComparison.InvariantCultureIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        result.Add(a);
                }
                return result;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Adds the specified attribute if the type is supported by the web application (e. g. date pickers, 
        /// single line text and multi line text boxes, check boxes, numeric integer up downs and dropdown lists).
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public void AddWebSupportedOnly(Attribute attribute)
        {
            // Reads AttributeStyleField, which falls back to the default field, so an attribute
            // without a field is filtered by the default field's type. Any type not listed here is
            // silently dropped.
            switch (attribute.AttributeStyleField.FieldType)
            {
                case AttributeStyleFieldType.TextBoxSingleLine:
                case AttributeStyleFieldType.NumericIntegerUpDown:
                case AttributeStyleFieldType.TextBoxMultiLine:
                case AttributeStyleFieldType.DatePicker:
                case AttributeStyleFieldType.CheckBox:
                case AttributeStyleFieldType.DropDownList:
                case AttributeStyleFieldType.HyperLink:
                case AttributeStyleFieldType.Menu:
                case AttributeStyleFieldType.Button:
                case AttributeStyleFieldType.TextBoxSingleLinePassword:
                    Add(attribute);
                    break;
            }
        }

        #endregion
    }
}
