/*
 * Base for result providers that store the entered text as it is, without conversion.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


public abstract class QuickStyleFieldPropertyGridProviderResultBase: QuickStyleFieldPropertyGridProviderBase
{
	#region Constructors

	protected QuickStyleFieldPropertyGridProviderResultBase(QuickStyleField associatedStyleField)
		: base (associatedStyleField)
	{

	}

	#endregion


	#region Methods

	public override object ConvertValue(string value, ConvertFormFormatInformation info)
	{
		// The input is returned unchanged, null included.
		return value;
	}

	#endregion
}
