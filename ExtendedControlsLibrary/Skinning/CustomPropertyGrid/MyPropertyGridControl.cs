/*
 * A property grid that can filter the selected object's rows by text. Filter first removes any
 * earlier filter provider, then registers a TypeDescriptor provider for the selected instance
 * alone, whose descriptor drops each property whose display name and category both lack the text,
 * and finally makes the grid reread its fields. The provider and the object it was added for are
 * kept so that the next call removes exactly that registration.
 */
using System.ComponentModel;
using DevExpress.XtraVerticalGrid;

namespace ExtendedControlsLibrary.Skinning.CustomPropertyGrid;

public class MyPropertyGridControl : PropertyGridControl
{
    private TypeDescriptionProvider _filterProvider;
    private object _filteredObject;

    /// <summary>
    /// Shows only the properties of the selected object whose caption or category contains the text;
    /// an empty text shows all of them again.
    /// </summary>
    public void Filter(string text)
    {
        if (_filterProvider != null)
        {
            // The remembered object is used rather than SelectedObject, because the selection may
            // have changed since the filter was added.
            TypeDescriptor.RemoveProvider(_filterProvider, _filteredObject);
            _filterProvider = null;
        }

        if (!string.IsNullOrEmpty(text) && SelectedObject != null)
        {
            _filteredObject = SelectedObject;
            _filterProvider = new FilterProvider(TypeDescriptor.GetProvider(_filteredObject), text);
            TypeDescriptor.AddProvider(_filterProvider, _filteredObject);
        }

        RetrieveFields(true);
    }

    private sealed class FilterProvider(TypeDescriptionProvider parent, string text) : TypeDescriptionProvider(parent)
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) =>
            new FilteredDescriptor(base.GetTypeDescriptor(objectType, instance), text);
    }

    private sealed class FilteredDescriptor(ICustomTypeDescriptor parent, string text) : CustomTypeDescriptor(parent)
    {
        public override PropertyDescriptorCollection GetProperties() => filter(base.GetProperties());

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => filter(base.GetProperties(attributes));

        private PropertyDescriptorCollection filter(PropertyDescriptorCollection properties) =>
            new(properties.Cast<PropertyDescriptor>().Where(property => contains(property.DisplayName) || contains(property.Category)).ToArray());

        /// <summary>
        /// A null name or category counts as no match; case is ignored, so "col" matches
        /// "BackColor".
        /// </summary>
        private bool contains(string value) => value?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}

public class MyPropertyDescriptionControl : PropertyDescriptionControl
{
}
