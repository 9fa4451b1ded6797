using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.CheckBox'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericCheckBox : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericCheckBox(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        /// <summary>
        /// Gets or sets the text to write above the checkbox.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
        [DefaultValue("")]
        public string LabelText
        {
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
            set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object NullValue { get { return false; } }

        /// <summary>
        /// Gets the NET-Type associated with this StyleField's type.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Type NetType { get { return typeof(bool); } }

        /// <summary>
        /// True/False -> localized Yes/No conversion.
        /// </summary>
        public override string FormatValue(string value, ConvertFormFormatInformation info)
        {
            // Any value that does not read as true, including empty text, is shown as the
            // localized No.
            if (!value.ToBoolean()) return Resources.SR_BooleanLocalizedConverter_False;
            return Resources.SR_BooleanLocalizedConverter_True;
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertValue(string value, ConvertFormFormatInformation info)
        {
            return value.ToBoolean();
        }
    }
}
