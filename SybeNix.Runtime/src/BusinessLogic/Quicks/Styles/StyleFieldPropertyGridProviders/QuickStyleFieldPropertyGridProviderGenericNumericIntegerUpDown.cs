using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.NumericIntegerUpDown'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object NullValue { get { return 0; } }

        /// <summary>
        /// Gets the NET-Type associated with this StyleField's type.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Type NetType { get { return typeof(int); } }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertValue(string value, ConvertFormFormatInformation info)
        {
            // Stored text becomes an integer without being clamped to MinValue and MaxValue.
            return value.ToInt32();
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_MinValue_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MinValue_Description", typeof(Resources))]
        [DefaultValue(0)]
        public int MinValue
        {
            // Defaults 0 and 100 apply when nothing is stored; the two settings are not checked
            // against each other, so MinValue can exceed MaxValue.
            get { return AssociatedStyleField.DynamicSettings["MinValue"].ToInt32(0); }
            set { AssociatedStyleField.DynamicSettings["MinValue"] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_MaxValue_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MaxValue_Description", typeof(Resources))]
        [DefaultValue(100)]
        public int MaxValue
        {
            get { return AssociatedStyleField.DynamicSettings["MaxValue"].ToInt32(100); }
            set { AssociatedStyleField.DynamicSettings["MaxValue"] = value; }
        }
    }
}
