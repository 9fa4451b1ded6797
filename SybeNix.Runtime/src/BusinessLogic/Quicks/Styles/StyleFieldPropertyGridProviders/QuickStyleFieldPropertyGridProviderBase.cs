using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.AppHost;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// Base class that provides all the properties eventually overloaded from the target property grid objects.
    /// </summary>
    public abstract class QuickStyleFieldPropertyGridProviderBase
    {
        /// <summary>
        /// The null-value.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract object NullValue { get; }

        /// <summary>
        /// Gets the NET-Type associated with this StyleField's type.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract Type NetType { get; }

        /// <summary>
        /// Abstract method that should convert the value of the field, to it's appropriate NET-Type.
        /// </summary>
        /// <param name="value">The value as it is store in the underlying data-tables.</param>
        /// <param name="info">Additional format information.</param>
        /// <returns>Converted value of net-type T.</returns>
        public abstract object ConvertValue(string value, ConvertFormFormatInformation info);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="associatedStyleField">The QuickStyleField this provider should use and return conversions for.</param>
        protected QuickStyleFieldPropertyGridProviderBase(QuickStyleField associatedStyleField)
        {
            // The field must not be null; its type and main type are copied once here, so later
            // changes to the field are not reflected in these properties.
            AssociatedStyleField = associatedStyleField;
            StyleFieldType = associatedStyleField.FieldType;
            StyleFieldMainType = associatedStyleField.FieldMainType;
        }

        /// <summary>
        /// Gets the associated QuickStyleField.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuickStyleField AssociatedStyleField { get; }

        /// <summary>
        /// Gets the style-type of the associated QuickStyleField.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuickStyleFieldType StyleFieldType { get; }

        /// <summary>
        /// Gets the style-main-type of the associated QuickStyleField.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuickStyleFieldMainType StyleFieldMainType { get; }

        /// <summary>
        /// Gets or sets if the field is required.
        /// </summary>
        [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_IsRequiredQuickStyle_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_IsRequiredQuickStyle_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool IsRequired
        {
            // All settings live in the field's DynamicSettings by key; a missing key reads as
            // false here.
            get { return AssociatedStyleField.DynamicSettings["IsRequired"].ToBoolean(); }
            set { AssociatedStyleField.DynamicSettings["IsRequired"] = value; }
        }

        /// <summary>
        /// Gets or sets the default value of the field.
        /// </summary>
        [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_DefaultValue_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_DefaultValue_Description", typeof(Resources))]
        [DefaultValue("")]
        public virtual string DefaultValue
        {
            // A missing default value reads as an empty string through ConvertHelper.
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DefaultValue"]); }
            set { AssociatedStyleField.DynamicSettings["DefaultValue"] = value; }
        }

        /// <summary>
        /// Gets the default value with its placeholders expanded.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DefaultValueExpanded
        {
            get
            {
                var defaultValue = DefaultValue;
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    // The project host must implement IPlaceholdersExpander, otherwise this cast
                    // throws; it is only reached for a non-empty default.
                    var host = (IPlaceholdersExpander)AssociatedStyleField.Project.Context.Host;
                    defaultValue = host.ExpandPlaceHolders(defaultValue);
                }

                return defaultValue;
            }
        }

        /// <summary>
        /// Gets or sets the default-width of controls in grids.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_DefaultWidthInGrids_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_DefaultWidthInGrids_Description", typeof(Resources))]
        [DefaultValue(75)]
        public int DefaultWidthInGrids
        {
            // 75 is used when no width is stored, matching the DefaultValue attribute so the grid
            // shows it as unchanged.
            get { return AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"].ToInt32(75); }
            set { AssociatedStyleField.DynamicSettings["DefaultWidthInGrids"] = value; }
        }

        /// <summary>
        /// Gets or sets if the field is shown in the review-grids.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowInLists_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowInLists_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowInLists
        {
            // The stored key is IsDisplayedInLists, not ShowInLists, and it is written as "1" or
            // "0" rather than as a bool.
            get { return AssociatedStyleField.DynamicSettings["IsDisplayedInLists"].ToBoolean(); }
            set { AssociatedStyleField.DynamicSettings["IsDisplayedInLists"] = value ? "1" : "0"; }
        }


        /// <summary>
        /// Gets or sets if the field has a fixed width in grids.
        /// </summary>
        [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_HasFixedWidthInGrids_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_HasFixedWidthInGrids_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool HasFixedWidthInGrids
        {
            get { return AssociatedStyleField.DynamicSettings["HasFixedWidthInGrids"].ToBoolean(false); }
            set { AssociatedStyleField.DynamicSettings["HasFixedWidthInGrids"] = value; }
        }

        /// <summary>
        /// Gets or sets the number of lines in height of the field.
        /// </summary>
        [Browsable(false)]
        [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_HeightInLines_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_HeightInLines_Description", typeof(Resources))]
        [DefaultValue(1)]
        public virtual int HeightInLines
        {
            // Hidden in the base class; only providers that override it with Browsable(true) show
            // it in the grid.
            get { return AssociatedStyleField.DynamicSettings["HeightInLines"].ToInt32(1); }
            set { AssociatedStyleField.DynamicSettings["HeightInLines"] = value; }
        }

        /// <summary>
        /// Gets or sets if the field should be able to contain markdown.
        /// </summary>
        [Browsable(false)]
        [LocalizableCategory("SR_Promotion_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowMarkdown_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowMarkdown_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public virtual bool AllowMarkdown
        {
            // Hidden here for the same reason; the multi-line text provider re-exposes it.
            get { return AssociatedStyleField.DynamicSettings["AllowMarkdown"].ToBoolean(false); }
            set { AssociatedStyleField.DynamicSettings["AllowMarkdown"] = value; }
        }

        /// <summary>
        /// Ensures the given string is ending with a ':'.
        /// </summary>
        /// <param name="labelText">The given string.</param>
        /// <returns>The new string.</returns>
        public static string CheckAddColon(string labelText)
        {
            // Trailing colons are removed before one is added, so "Name::" becomes "Name:"; null
            // and empty are returned unchanged.
            return string.IsNullOrEmpty(labelText) ? labelText : labelText.Trim().TrimEnd(':') + ":";
        }

        /// <summary>
        /// Ensures the given string does not end with a ':'.
        /// </summary>
        /// <param name="labelText">The given string.</param>
        /// <returns>The new string.</returns>
        public static string CheckRemoveColon(string labelText)
        {
            // Surrounding whitespace is trimmed too, so " Name: " becomes "Name".
            return string.IsNullOrEmpty(labelText) ? labelText : labelText.Trim().TrimEnd(':');
        }

        /// <summary>
        /// Formats the gives string of the provider's type, for review but but not edit.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public virtual string FormatValue(string value, ConvertFormFormatInformation info)
        {
            return PrepareForHtml(value, info);
        }

        /// <summary>
        /// Wraps the value into an HTML document if markdown is allowed.
        /// </summary>
        protected string PrepareForHtml(string html, ConvertFormFormatInformation info)
        {
            // Wrapping needs markdown allowed on both the field and the current format
            // information.
            if (!AllowMarkdown) return html;
            if (!info.AllowMarkdown) return html;
            // Blank values stay unwrapped so empty fields do not become empty HTML documents.
            if (string.IsNullOrWhiteSpace(html)) return html;

            // While editing, only input fields are wrapped; result fields keep their raw text.
            if (info.IsDuringEditing && StyleFieldMainType != QuickStyleFieldMainType.InputGeneric) return html;

            return "<html><body>" + html + "</body></html>";
        }
    }
}
