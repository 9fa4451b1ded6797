using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.EditableHyperLink'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericEditableHyperLink : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericEditableHyperLink(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object NullValue { get { return null; } }

        /// <summary>
        /// Gets the NET-Type associated with this StyleField's type.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Type NetType { get { return typeof(string); } }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertValue(string value, ConvertFormFormatInformation info)
        {
            // The stored text is returned as it is, with no URL check.
            return ConvertHelper.ToString(value);
        }


        /// <summary>
        /// Gets or sets the text of the hyperlink label.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
        [DefaultValue("")]
        public string LabelText
        {
            // LabelText and Url are separate settings, so the shown label can differ from the link
            // target.
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
            set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
        }

        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_Url_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_Url_Description", typeof(Resources))]
        [DefaultValue("")]
        public string Url
        {
            // A missing Url reads as an empty string.
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["Url"]); }
            set { AssociatedStyleField.DynamicSettings["Url"] = value; }
        }
    }
}
