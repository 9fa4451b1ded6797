/*
 * Pairs a field main type with a field type as one selectable choice, gives it a display label,
 * and tests whether a style field matches it. For the check box and drop-down list result main
 * types, the field type plays no part in either the label or the match.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders
{
  using System;
  using Ralvenor.VoyagerLibrary.Tools;

  public class SelectableCombination
  {
    public QuickStyleFieldMainType FieldMainType { get; private set; }

    public QuickStyleFieldType FieldType { get; private set; }

    public SelectableCombination(QuickStyleField field)
    {
      FieldMainType = field.FieldMainType;
      FieldType = field.FieldType;
    }

    public SelectableCombination(QuickStyleFieldMainType fieldMainType, QuickStyleFieldType fieldType)
    {
      FieldMainType = fieldMainType;
      FieldType = fieldType;
    }

    public override string ToString()
    {
      switch (FieldMainType)
      {
        case QuickStyleFieldMainType.ResultAsCheckBox:
        case QuickStyleFieldMainType.ResultAsDropDownList:
          // FieldType is left out of the label here, so any FieldType gives the same text for
          // these two main types.
          return FieldMainType.GetEnumDescription();
        case QuickStyleFieldMainType.ResultGeneric:
        case QuickStyleFieldMainType.InputGeneric:
          return string.Format("{0} - {1}",
            FieldMainType.GetEnumDescription(), FieldType.GetEnumDescription());
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public bool IsEqualTo(QuickStyleField styleField)
    {
      // The switch is on the given field's main type, not on this instance's. For the two
      // result-as types only the main types are compared, so a field with FieldType CheckBox still
      // matches a combination stored with None.
      switch (styleField.FieldMainType)
      {
        case QuickStyleFieldMainType.ResultAsCheckBox:
        case QuickStyleFieldMainType.ResultAsDropDownList:
          return (styleField.FieldMainType == FieldMainType);
        case QuickStyleFieldMainType.ResultGeneric:
        case QuickStyleFieldMainType.InputGeneric:
          return ((styleField.FieldMainType == FieldMainType) &&
                  (styleField.FieldType == FieldType));

        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
