/*
 * Describes a button style field whose values are strings. The button text, action URL and button
 * width are not kept in this class: each property reads from and writes to the associated style
 * field's DynamicSettings under its own key. The Localizable* attributes group all three under one
 * button category and give each a display name and description.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoButton : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoButton(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.Button)
		{
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		/// <summary>
		/// Hidden from browsing, the editor and designer serialization because it reports a fixed
		/// type rather than a setting the user edits.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Type NetType
		{
			get
			{
				return typeof (string);
			}
		}

		#endregion

		#region Additional Properties

		[DefaultValue("")]
		[LocalizableCategory("SR_Button_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_ButtonText_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_ButtonText_Description", typeof(Resources))]
		public string ButtonText
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ButtonText"]); }
			set { AssociatedStyleField.DynamicSettings["ButtonText"] = value; }
		}

		[LocalizableDisplayName("SR_ActionUrl_DisplayName", typeof(Resources))]
		[LocalizableCategory("SR_Button_Category", typeof(Resources))]
		[LocalizableDescription("SR_ActionUrl_Description", typeof(Resources))]
		[DefaultValue("")]
		public string ActionUrl
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ActionUrl"]); }
			set { AssociatedStyleField.DynamicSettings["ActionUrl"] = value; }
		}

		[DefaultValue(0)]
		[LocalizableCategory("SR_Button_Category", typeof(Resources))]
		[LocalizableDisplayName("SR_ButtonWidth_DisplayName", typeof(Resources))]
		[LocalizableDescription("SR_ButtonWidth_Description", typeof(Resources))]
		public int ButtonWidth
		{
			// Whatever value was assigned is stored, and ConvertHelper.ToInt32 converts it on each
			// read. The DefaultValue of 0 lets a property grid show zero as the unchanged state.
			get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["ButtonWidth"]); }
			set {AssociatedStyleField.DynamicSettings["ButtonWidth"] = value;}
		}

		#endregion

	}
}
