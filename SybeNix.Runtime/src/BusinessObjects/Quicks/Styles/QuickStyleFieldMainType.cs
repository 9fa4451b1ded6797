using System.Collections.Generic;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles
{
	#region QuickStyleFieldMainType
	/// <summary>
	/// Possible types of QuickStyleField MainTypes.
	/// </summary>
	public enum QuickStyleFieldMainType
	{
		/// <summary>
		/// Result as CheckBox.
		/// </summary>
		[LocalizableDescription("SR_QuickStyleFieldMainType_ResultAsCheckBox", typeof(Resources))]
		ResultAsCheckBox = 0,

		/// <summary>
		/// Result as a DropDown.
		/// </summary>
		[LocalizableDescription("SR_QuickStyleFieldMainType_ResultAsDropDownList", typeof(Resources))]
		ResultAsDropDownList = 1,

		/// <summary>
		/// Result per Custom List Definition.
		/// </summary>
		[LocalizableDescription("SR_QuickStyleFieldMainType_ResultGeneric", typeof(Resources))]
		ResultGeneric = 2,
		
		/// <summary>
		/// Result per Custom List Definition.
		/// </summary>
		[LocalizableDescription("SR_QuickStyleFieldMainType_InputGeneric", typeof(Resources))]
		InputGeneric = 3
	}
	#endregion
}
