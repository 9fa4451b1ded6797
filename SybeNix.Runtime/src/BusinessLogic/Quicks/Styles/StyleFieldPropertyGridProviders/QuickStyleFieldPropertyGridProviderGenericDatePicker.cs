using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.DatePicker'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericDatePicker : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericDatePicker(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object NullValue { get { return new DateTime(); } }

        /// <summary>
        /// Gets the NET-Type associated with this StyleField's type.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Type NetType { get { return typeof(DateTime); } }

        /// <summary>
        /// Date -> short date string conversion, empty for minimum and maximum dates.
        /// </summary>
        public override string FormatValue(string value, ConvertFormFormatInformation info)
        {
            // Unparsable text is expected to come back as a boundary date, which the next line
            // shows as empty.
            var dateTime = value.ToDateTime();
            // The "d" pattern gives the current culture's short date, for example 3/14/2024 in
            // en-US.
            return dateTime <= DateTime.MinValue || dateTime >= DateTime.MaxValue ? string.Empty : dateTime.ToString("d");
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertValue(string value, ConvertFormFormatInformation info)
        {
            return value.ToDateTime();
        }
    }
}
