using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// QuickStyleFieldPropertyGridProvider for 'QuickStyleFieldType.TextBoxMultiLine'.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericTextBoxMultiLine : QuickStyleFieldPropertyGridProviderGenericBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should help manage.</param>
        public QuickStyleFieldPropertyGridProviderGenericTextBoxMultiLine(QuickStyleField associatedStyleField)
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
        /// Gets or sets the number of lines in height of the field.
        /// </summary>
        [Browsable(true)]
        public override int HeightInLines
        {
            // The override only makes the base setting visible in the grid; the value is still
            // stored by the base class.
            get { return base.HeightInLines; }
            set { base.HeightInLines = value; }
        }

        /// <summary>
        /// Gets or sets if the field should be able to contain markdown.
        /// </summary>
        [Browsable(true)]
        public override bool AllowMarkdown
        {
            // Exposing this lets users switch on markdown for multi-line text, which
            // PrepareForHtml needs before it wraps anything.
            get { return base.AllowMarkdown; }
            set { base.AllowMarkdown = value; }
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override object ConvertValue(string value, ConvertFormFormatInformation info)
        {
            // Unlike other providers, the converted value is also HTML-wrapped when markdown
            // applies, so callers may get a full HTML document.
            return PrepareForHtml(ConvertHelper.ToString(value), info);
        }

        /// <summary>
        /// See base-class.
        /// </summary>
        public override string FormatValue(string value, ConvertFormFormatInformation info)
        {
            return PrepareForHtml(value, info);
        }
    }
}
