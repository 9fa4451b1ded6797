/*
 * Describes a single-line text attribute field whose two options are kept in the style field's
 * DynamicSettings under keys equal to their property names. GetHistoryItems gathers the distinct
 * values already stored for the field so they can be offered again, and FormatValue can turn the
 * text into HTML from Markdown before the base formatting runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;


namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;

public class AttributeStyleFieldTypeInfoTextBoxSingleLine : AttributeStyleFieldTypeInfoBase

{

    public AttributeStyleFieldTypeInfoTextBoxSingleLine(AttributeStyleField associatedStyleField):base(associatedStyleField, AttributeStyleFieldType.TextBoxSingleLine)
    {
    }

    [LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
    [LocalizableDisplayName("SR_HistoryOfDistinctValues_DisplayName", typeof (Resources))]
    [LocalizableDescription("SR_HistoryOfDistinctValues_Description", typeof (Resources))]
    [DefaultValue(false)]
    [TypeConverter(typeof (BooleanLocalizedConverter))]
    public bool HistoryOfDistinctValues
    {
        get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"]); }
        set { AssociatedStyleField.DynamicSettings["HistoryOfDistinctValues"] = value; }
    }

    [LocalizableCategory("SR_Miscellaneous_Category", typeof (Resources))]
    [LocalizableDisplayName("SR_AllowMarkdownInterpretation_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_AllowMarkdownInterpretation_Description", typeof(Resources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public bool AllowMarkdownInterpretation
    {
        get { return ConvertHelper.ToBoolean(AssociatedStyleField.DynamicSettings["AllowMarkdownInterpretation"]); }
        set { AssociatedStyleField.DynamicSettings["AllowMarkdownInterpretation"] = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Type NetType
    {
        get { return typeof(string); }
    }

    public string[] GetHistoryItems(Attribute attribute)
    {
        // A null attribute yields an empty array rather than an exception.
        if (attribute == null)
        {
            return Array.Empty<string>();
        }

        // Distinct values stored for the attribute's style field across all attributes are read,
        // cast to at most 1000 characters, then each is passed through the project's
        // ExpandTinyPlaceholders after the distinct step.
        List<string> main = DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
            attribute.Project.DataQuerier.ExecuteTable(
                @"SELECT DISTINCT (CAST([Value] AS NVARCHAR(1000)))
							FROM [Attributes]
							WHERE [AttributeStyleFieldID]=@ID",
                attribute.Project.DataQuerier.CreateParameterCollection(attribute.Project.DataQuerier.CreateParameter("@ID", attribute.AttributeStyleField.ID)),
                new DataCacheInformation("Attributes")
            )).Select(s => this.AssociatedStyleField.Project.Settings.ExpandTinyPlaceholders(s)).ToList();
        // Negating the ordinal comparison sorts in descending order, so alpha, Zeta and Alpha come
        // out in that order, lowercase ahead of uppercase.
        main.Sort((s, t) => string.CompareOrdinal(s, t) * -1);
        return main.ToArray();
    }

    public override String FormatValue(string value, DBObjectBase contextObject, bool htmlEncodeIfApplicable)
    {
        // Markdown output is already HTML, so encoding is switched off to keep its tags; otherwise
        // the caller's flag passes through unchanged.
        if (AllowMarkdownInterpretation)
        {
            value = MarkdownToHtmlConverter.Convert(value);
            htmlEncodeIfApplicable = false;
        }
        return base.FormatValue(value, contextObject, htmlEncodeIfApplicable);
    }
}
