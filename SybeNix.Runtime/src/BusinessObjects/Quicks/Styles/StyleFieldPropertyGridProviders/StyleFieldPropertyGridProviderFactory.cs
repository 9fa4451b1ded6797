/*
 * Holds the fixed lists of main-type and field-type choices offered for a style field, and turns a
 * style field into the property grid provider for its combination. GetSelectableCombinations
 * returns nine result choices or seven input choices. CreateByFieldType picks the provider class
 * first by main type and then, for the two generic main types, by field type. The generic
 * providers are shared between result and input fields, so a ResultGeneric field and an
 * InputGeneric field with the same field type get the same provider class.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders
{
  using System;

  public static class StyleFieldPropertyGridProviderFactory
  {
    /// <summary>
    /// Each call builds a new array, so a caller may change it without affecting later results. The
    /// result list starts with the two result-as types, which carry FieldType None because their
    /// labels and matching ignore it; the input list has no counterpart for them.
    /// </summary>
    public static SelectableCombination[] GetSelectableCombinations(bool forInput)
    {
      if (!forInput)
      {
        return new[]
        {
          new SelectableCombination(QuickStyleFieldMainType.ResultAsCheckBox, QuickStyleFieldType.None),
          new SelectableCombination(QuickStyleFieldMainType.ResultAsDropDownList, QuickStyleFieldType.None),
          new SelectableCombination(QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.CheckBox),
          new SelectableCombination(QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.DatePicker),
          new SelectableCombination(QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.DropDownList),
          new SelectableCombination(QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.EditableHyperLink),
          new SelectableCombination(
            QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.NumericIntegerUpDown),
          new SelectableCombination(
            QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.TextBoxMultiLine),
          new SelectableCombination(
            QuickStyleFieldMainType.ResultGeneric, QuickStyleFieldType.TextBoxSingleLine)
        };
      }

      return new[]
      {
        new SelectableCombination(QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.CheckBox),
        new SelectableCombination(QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.DatePicker),
        new SelectableCombination(QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.DropDownList),
        new SelectableCombination(QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.EditableHyperLink),
        new SelectableCombination(
          QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.NumericIntegerUpDown),
        new SelectableCombination(
          QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.TextBoxMultiLine),
        new SelectableCombination(
          QuickStyleFieldMainType.InputGeneric, QuickStyleFieldType.TextBoxSingleLine)
      };
    }

    public static QuickStyleFieldPropertyGridProviderBase CreateByFieldType(QuickStyleField quickStyleField)
    {
      switch (quickStyleField.FieldMainType)
      {
        // The result-as types ignore FieldType entirely, so a ResultAsCheckBox field with
        // FieldType DatePicker still gets the result-as check box provider.
        case QuickStyleFieldMainType.ResultAsCheckBox:
          return new QuickStyleFieldPropertyGridProviderResultAsCheckBox(quickStyleField);
        case QuickStyleFieldMainType.ResultAsDropDownList:
          return new QuickStyleFieldPropertyGridProviderResultAsDropDownList(quickStyleField);
        case QuickStyleFieldMainType.ResultGeneric:
        case QuickStyleFieldMainType.InputGeneric:
          // Generic fields need this second switch. A generic field whose FieldType is None, which
          // the selectable lists never pair with a generic main type, falls to the default and
          // throws.
          switch (quickStyleField.FieldType)
          {
            case QuickStyleFieldType.TextBoxSingleLine:
              return new QuickStyleFieldPropertyGridProviderGenericTextBoxSingleLine(quickStyleField);
            case QuickStyleFieldType.NumericIntegerUpDown:
              return new QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown(quickStyleField);
            case QuickStyleFieldType.TextBoxMultiLine:
              return new QuickStyleFieldPropertyGridProviderGenericTextBoxMultiLine(quickStyleField);
            case QuickStyleFieldType.DatePicker:
              return new QuickStyleFieldPropertyGridProviderGenericDatePicker(quickStyleField);
            case QuickStyleFieldType.CheckBox:
              return new QuickStyleFieldPropertyGridProviderGenericCheckBox(quickStyleField);
            case QuickStyleFieldType.DropDownList:
              return new QuickStyleFieldPropertyGridProviderGenericDropDownList(quickStyleField);
            case QuickStyleFieldType.EditableHyperLink:
              return new QuickStyleFieldPropertyGridProviderGenericEditableHyperLink(quickStyleField);

            default:
              throw new ArgumentOutOfRangeException();
          }
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
