/*
 * Reports a missing value for a required attribute field, building its message from the field's
 * label with any trailing colon removed.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
	/// <summary>
	/// Signals that the passed in value for the attribute was not valid.
	/// </summary>
	[Serializable()]
	public class AttributeValidationException : ValidationException
	{
		private readonly AttributeStyleFieldTypeInfoBase _fieldInfo;

		public AttributeValidationException(AttributeStyleFieldTypeInfoBase fieldInfo)
		{
			_fieldInfo = fieldInfo;
		}

		public override string Message => string.Format(Resources.AttributeValidationException_EnterValue, AttributeStyleFieldTypeInfoBase.CheckRemoveColon(_fieldInfo.PromotionTextLabelIntelli));

		public static void CheckThrow(bool shouldThrowCondition1, AttributeStyleFieldTypeInfoBase fieldInfo)
		{
			// Throws only when the caller's condition holds and the field is required, so an
			// optional field never throws here.
			if (shouldThrowCondition1 && fieldInfo.IsRequired)
			{
				throw new AttributeValidationException(fieldInfo);
			}
		}
	}
}
