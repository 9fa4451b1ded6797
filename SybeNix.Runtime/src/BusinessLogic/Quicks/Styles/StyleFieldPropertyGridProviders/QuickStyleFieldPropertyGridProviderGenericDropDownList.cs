using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Localization;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.DropDownList'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericDropDownList : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericDropDownList(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        /// <summary>
        /// Gets or sets the drop-down list items.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_DropDownItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_DropDownItems_Description", typeof(Resources))]
        public string[] DropDownItems
        {
            // Items are stored as one string joined by "##--##"; an empty store splits into a
            // single empty item, not an empty array.
            get { return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty).Split(new string[] { "##--##" }, StringSplitOptions.None); }
            set
            {
                // A null or empty array is stored as an empty string, so reading it back yields
                // one empty item.
                string joinedDropDownItems = value == null || value.Length <= 0 ? string.Empty : string.Join("##--##", value);
                AssociatedStyleField.DynamicSettings["DropDownItems"] = joinedDropDownItems;
            }
        }

        /// <summary>
        /// Gets or sets if it is allowed to enter text into the drop-down field.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TextEnterable_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TextEnterable_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TextEnterable
        {
            get { return AssociatedStyleField.DynamicSettings["TextEnterable"].ToBoolean(); }
            set { AssociatedStyleField.DynamicSettings["TextEnterable"] = value; }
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
            // Drop-down values are passed on as text without checking them against DropDownItems.
            return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value);
        }
    }
}
