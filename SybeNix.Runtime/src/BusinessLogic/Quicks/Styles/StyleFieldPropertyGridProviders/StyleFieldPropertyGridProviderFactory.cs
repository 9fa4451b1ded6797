/*
 * Describes which combinations of main type and field type a quick style field may take, and
 * builds the property grid provider for a given field. GetSelectableCombinations lists the choices
 * for input fields or result fields. SelectableCombination gives each choice a display text and
 * tells whether an existing field matches it. CreateByFieldType maps the field's main type, and
 * for generic main types also its field type, to a concrete provider. Result-as-check-box and
 * result-as-drop-down fields ignore the field type throughout, while generic fields need both
 * parts.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


public class SelectableCombination
{
	#region Constructors

	public SelectableCombination(QuickStyleFieldMainType fieldMainType, QuickStyleFieldType fieldType)
	{
		FieldMainType = fieldMainType;
		FieldType = fieldType;
	}


	/// <summary>
	/// Copies the field's two type values at construction, so later changes to the field do not
	/// show up here.
	/// </summary>
	public SelectableCombination(QuickStyleField field)
		: this(field.FieldMainType, field.FieldType)
	{

	}

	#endregion


	#region Properties

	public QuickStyleFieldMainType FieldMainType
	{
		get;
		private set;
	}


	public QuickStyleFieldType FieldType
	{
		get;
		private set;
	}

	#endregion


	#region Methods

	public override string ToString()
	{
		// Generic main types show both enum descriptions joined by an en dash, as "<main> –
		// <type>", while the two dedicated result types show only their own description. Any other
		// main type throws.
		switch (FieldMainType)
		{
			case QuickStyleFieldMainType.ResultGeneric:
			case QuickStyleFieldMainType.InputGeneric:
				return StringHelper.GetEnumDescription(FieldMainType, true) + " – " + StringHelper.GetEnumDescription(FieldType, true);
			case QuickStyleFieldMainType.ResultAsDropDownList:
			case QuickStyleFieldMainType.ResultAsCheckBox:
				return StringHelper.GetEnumDescription(FieldMainType, true);
			default:
				throw new ArgumentOutOfRangeException();
		}
	}


	public bool IsEqualTo(QuickStyleField styleField)
	{
		// Switches on the given field's main type, not this combination's, and compares only the
		// main type for the two dedicated result types. So (ResultAsCheckBox, None) matches a
		// ResultAsCheckBox field whatever its FieldType. Other main types throw.
		switch (styleField.FieldMainType)
		{
			case QuickStyleFieldMainType.ResultGeneric:
			case QuickStyleFieldMainType.InputGeneric:
				return styleField.FieldMainType == FieldMainType && styleField.FieldType == FieldType;
			case QuickStyleFieldMainType.ResultAsDropDownList:
			case QuickStyleFieldMainType.ResultAsCheckBox:
				return styleField.FieldMainType == FieldMainType;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	#endregion
}


public static class StyleFieldPropertyGridProviderFactory
{
	#region Methods

	public static SelectableCombination[] GetSelectableCombinations(bool forInput)
	{
		// The input list holds seven generic field types. The result list puts the two dedicated
		// result types, with field type None, first, followed by the same seven types as
		// ResultGeneric. Every entry maps to a provider in CreateByFieldType.
		if (forInput == true)
		{
			return
				[
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.CheckBox),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.DatePicker),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.DropDownList),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.EditableHyperLink),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.NumericIntegerUpDown),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.TextBoxMultiLine),
					new SelectableCombination(
						QuickStyleFieldMainType.InputGeneric,
						QuickStyleFieldType.TextBoxSingleLine),
				];
		}
		else
		{
			return
				[
					new SelectableCombination(
						QuickStyleFieldMainType.ResultAsCheckBox,
						QuickStyleFieldType.None),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultAsDropDownList,
						QuickStyleFieldType.None),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.CheckBox),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.DatePicker),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.DropDownList),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.EditableHyperLink),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.NumericIntegerUpDown),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.TextBoxMultiLine),
					new SelectableCombination(
						QuickStyleFieldMainType.ResultGeneric,
						QuickStyleFieldType.TextBoxSingleLine),
				];
		}
	}


	public static QuickStyleFieldPropertyGridProviderBase CreateByFieldType(QuickStyleField quickStyleField)
	{
		switch (quickStyleField.FieldMainType)
		{
			// The dedicated result types pick their provider from the main type alone.
			case QuickStyleFieldMainType.ResultAsCheckBox:
				return new QuickStyleFieldPropertyGridProviderResultAsCheckBox(quickStyleField);
			case QuickStyleFieldMainType.ResultAsDropDownList:
				return new QuickStyleFieldPropertyGridProviderResultAsDropDownList(quickStyleField);
			case QuickStyleFieldMainType.ResultGeneric:
			case QuickStyleFieldMainType.InputGeneric:
				// InputGeneric and ResultGeneric share one provider per field type. None, or any
				// field type without a case, throws.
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
		}
		// Main types without a case fall through to here and throw.
		throw new ArgumentOutOfRangeException();
	}

	#endregion
}
