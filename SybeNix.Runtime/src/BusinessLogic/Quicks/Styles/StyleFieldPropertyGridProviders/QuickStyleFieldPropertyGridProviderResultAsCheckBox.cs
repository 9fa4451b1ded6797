/*
 * Drives the property grid for a style field whose value is a check box mapped onto test results.
 * The stored value converts to bool, with false as the empty value. The display text is the name
 * of the test result configured for the checked, unchecked or empty state. The three result
 * choices live in the field's DynamicSettings and are picked through TestResultConverter. The raw
 * DefaultValue string is hidden and edited instead as a MyCheckState through EnumDefaultValue.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


public class QuickStyleFieldPropertyGridProviderResultAsCheckBox : QuickStyleFieldPropertyGridProviderGenericBase
{
	#region Constructors

	public QuickStyleFieldPropertyGridProviderResultAsCheckBox(QuickStyleField associatedStyleField)
		: base(associatedStyleField)
	{

	}

	#endregion


	#region Properties

	public override object NullValue
	{
		get { return false; }
	}


	public override Type NetType => typeof(bool);


	/// <summary>
	/// Hidden so that the default is edited only through EnumDefaultValue, which writes the same
	/// base string.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override string DefaultValue
	{
		get { return base.DefaultValue; }
		set { base.DefaultValue = value;  }
	}

	[LocalizableCategory("SR_Basic_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_DefaultValue_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_DefaultValue_Description", typeof(Resources))]
	[DefaultValue("")]
	[TypeConverter(typeof(EnumConverter))]
	public MyCheckState EnumDefaultValue
	{
		get
		{
			// The stored default is parsed by enum name, with Indeterminate as the fallback. The
			// setter writes the enum name back, so choosing Indeterminate stores "Indeterminate"
			// in the hidden DefaultValue.
			return ConvertHelper.ToEnum<MyCheckState>(DefaultValue, MyCheckState.Indeterminate);
		}
		set
		{
			DefaultValue = value.ToString();
		}
	}


	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_CheckedTestResult_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_CheckedTestResult_Description", typeof(Resources))]
	[DefaultValue("")]
	[TypeConverter(typeof(TestResultConverter))]
	public string CheckedTestResult
	{
		get
		{
			// Each of the three result settings keeps the string TestResultConverter produced,
			// which getResultNameByString later matches by name or by ObjectID.
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["CheckedTestResult"]);
		}
		set
		{
			AssociatedStyleField.DynamicSettings["CheckedTestResult"] = value;
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_UncheckedTestResult_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_UncheckedTestResult_Description", typeof(Resources))]
	[DefaultValue("")]
	[TypeConverter(typeof(TestResultConverter))]
	public string UncheckedTestResult
	{
		get
		{
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["UncheckedTestResult"]);
		}
		set
		{
			AssociatedStyleField.DynamicSettings["UncheckedTestResult"] = value;
		}
	}

	[LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_IndeterminateTestResult_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_IndeterminateTestResult_Description", typeof(Resources))]
	[DefaultValue("")]
	[TypeConverter(typeof(TestResultConverter))]
	public string IndeterminateTestResult
	{
		get
		{
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["IndeterminateTestResult"]);
		}
		set
		{
			AssociatedStyleField.DynamicSettings["IndeterminateTestResult"] = value;
		}
	}

	#endregion


	#region Methods

	public override object ConvertValue(string value, ConvertFormFormatInformation info)
	{
		// The grid value is a bool, matching NetType.
		return ConvertHelper.ToBoolean(value);
	}

	public override string FormatValue(string value, ConvertFormFormatInformation info)
	{
		// A null or empty value stands for the indeterminate state and shows the result configured
		// for it.
		if (string.IsNullOrEmpty(value)) return getResultNameByString(IndeterminateTestResult);

	    var tmpBoolValue = ConvertHelper.ToBoolean(value);

		// A true value picks the checked result and a false value picks the unchecked one.
		var tmpTargetValue = (tmpBoolValue == true ? CheckedTestResult : UncheckedTestResult);
		return getResultNameByString(tmpTargetValue);
	}

	/// <summary>
	/// Matches by name before ObjectID and treats a null setting as empty text. It returns null
	/// when neither matches, so a setting that names no current result shows no text.
	/// </summary>
	private string getResultNameByString(string value)
	{
		// Load all test results.
		var tmpAllTestResults = AssociatedStyleField.Project.TestResultManager.GetAllTestResults();

		// Try to find the test result directly by name.
		var tmpTestResult = tmpAllTestResults.FirstOrDefault(x => string.Equals(x.Name, value ?? string.Empty)) ??
			// Now try to find it by object ID -- just in case this is configured.
			tmpAllTestResults.FirstOrDefault(x => string.Equals(x.ObjectID, value ?? string.Empty));

		// If we have found a result, return its name -- otherwise: return null to indicate no result found
		return tmpTestResult?.Name;
	}

	#endregion
}
