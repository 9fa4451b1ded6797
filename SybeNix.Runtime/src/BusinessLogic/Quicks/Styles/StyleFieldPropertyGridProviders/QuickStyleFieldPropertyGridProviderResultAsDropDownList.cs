using System;
using System.ComponentModel;
using System.Linq;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


/// <summary>
/// Result field shown as a drop-down list of test results.
/// </summary>
public class QuickStyleFieldPropertyGridProviderResultAsDropDownList : QuickStyleFieldPropertyGridProviderGenericBase
{
	#region Constructors

	public QuickStyleFieldPropertyGridProviderResultAsDropDownList(QuickStyleField associatedStyleField)
		: base(associatedStyleField)
	{

	}

	#endregion


	#region Properties

	/// <summary>
	/// The raw default is hidden and edited through DropDownDefaultValue, which offers the test
	/// result list.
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
	[System.ComponentModel.DefaultValue("")]
	[TypeConverter(typeof(TestResultConverter))]
	public string DropDownDefaultValue
	{
		get
		{
			return DefaultValue;
		}
		set
		{
			base.DefaultValue = value;
		}
	}


	/// <summary>
	/// A missing value stands for the empty string, matching NetType.
	/// </summary>
	public override object NullValue => string.Empty;


	public override Type NetType => typeof(string);

	#endregion


	#region Methods

	public override object ConvertValue(string value, ConvertFormFormatInformation info)
	{
		// here we do _not_ convert the value into something else (for example: test result id)

		// we could also try to find a localized testresult - but what will happen
		// when this translation does not exist anymore? -> so we want to be able
		// to find the result independent of its actual localized title?

		return value;
	}

	/// <summary>
	/// Accepts either a result name or an object ID; an unmatched value reaches the base formatter
	/// as null.
	/// </summary>
	public override string FormatValue(string value, ConvertFormFormatInformation info)
	{
		// Load all test results.
		var tmpAllTestResults = AssociatedStyleField.Project.TestResultManager.GetAllTestResults();

		// Try to find the test result directly by name.
		var tmpTestResult = tmpAllTestResults.FirstOrDefault(x => string.Equals(x.Name, value ?? string.Empty)) ??
			// Now try to find it by object ID -- just in case this is configured.
			tmpAllTestResults.FirstOrDefault(x => string.Equals(x.ObjectID, value ?? string.Empty));

		// If we have found a result, take its name -- otherwise: null to indicate no result found
		var tmpName = tmpTestResult?.Name;

		return base.FormatValue(tmpName, info);
	}

	#endregion
}
