/*
 * Holds one mapping from an Excel source column or selection to a destination attribute or field,
 * along with its text-handling flags, and round-trips that mapping through one XML element. ToXml
 * writes each setting as an attribute of a new "info" element under a given parent. FromXml reads
 * the same attribute names back into the backing fields. Both sides must agree on the attribute
 * names and on the integer encoding of the enums, or saved mappings load with the wrong settings.
 */
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

/// <summary>
/// die Zuordnung Excel-Spalte/-Auswahl -> Anforderung/Test zwecks Import eines Excel-Files
/// </summary>
public class ExcelImportAssociationInformation
{
	/// <summary>
	/// Trim and HTML encoding start enabled, while line-break conversion and URL detection start
	/// disabled; FromXml hands these current values to each read.
	/// </summary>
	private bool _wantHtmlEncode = true;
	private bool _wantTrim = true;
	public bool WantTrim
	{
		get { return _wantTrim; }
		set { _wantTrim = value; }
	}

	public bool WantHtmlEncode
	{
		get { return _wantHtmlEncode; }
		set { _wantHtmlEncode = value; }
	}
	private bool _wantConvertLineBreaksToHtml;

	public bool WantConvertLineBreaksToHtml
	{
		get { return _wantConvertLineBreaksToHtml; }
		set { _wantConvertLineBreaksToHtml = value; }
	}
	private bool _wantDetectUrls;

	public bool WantDetectUrls
	{
		get { return _wantDetectUrls; }
		set { _wantDetectUrls = value; }
	}
	private string? _sourceFieldName;

	public string? SourceFieldName
	{
		get { return _sourceFieldName; }
		set { _sourceFieldName = value; }
	}

	private string? _sourceQuickGroupFieldName;

	public string? SourceQuickGroupFieldName
	{
		get { return _sourceQuickGroupFieldName; }
		set { _sourceQuickGroupFieldName = value; }
	}

	/// <summary>
	/// Stored in XML as the underlying integer, so renumbering the enum members changes how
	/// existing saved mappings load.
	/// </summary>
	public ExcelImportDestinationFieldType DestinationFieldType { get; set; }

	public ExcelImportSourceFieldType SourceFieldType { get; set; }

	/// <summary>
	/// Null means no field type was chosen; ToXml writes it as -1, and FromXml turns any negative
	/// number back into null.
	/// </summary>
	public AttributeStyleFieldType? DestinationAttributeStyleFieldType { get; set; }

	private string? _destinationAttributeName;

	public string? DestinationAttributeName
	{
		get { return _destinationAttributeName; }
		set { _destinationAttributeName = value; }
	}

	private int _destinationQuickStyleFieldID;

	public int DestinationQuickStyleFieldID
	{
		get { return _destinationQuickStyleFieldID; }
		set { _destinationQuickStyleFieldID = value; }
	}


	#region ToXml & FromXml

	/// <summary>
	/// The element is created through the parent's owner document so it belongs to the same
	/// document; without an owner document nothing is written.
	/// </summary>
	internal void ToXml(XmlElement parentNode)
	{
		XmlDocument doc = parentNode.OwnerDocument;
		if (doc != null)
		{
			XmlElement node = doc.CreateElement("info");
			parentNode.AppendChild(node);

			XmlAttribute att = doc.CreateAttribute("wantTrim");
			node.Attributes.Append(att);
			att.Value = WantTrim.ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("wantHtmlEncode");
			node.Attributes.Append(att);
			att.Value = WantHtmlEncode.ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("wantConvertLineBreaksToHtml");
			node.Attributes.Append(att);
			att.Value = WantConvertLineBreaksToHtml.ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("wantDetectUrls");
			node.Attributes.Append(att);
			att.Value = WantDetectUrls.ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("sourceFieldName");
			node.Attributes.Append(att);
			att.Value = SourceFieldName;

			att = doc.CreateAttribute("sourceQuickGroupFieldName");
			node.Attributes.Append(att);
			att.Value = _sourceQuickGroupFieldName;

			att = doc.CreateAttribute("destinationAttributeName");
			node.Attributes.Append(att);
			att.Value = DestinationAttributeName;

			att = doc.CreateAttribute("destinationQuickStyleFieldID");
			node.Attributes.Append(att);
			// The invariant culture keeps the number free of regional digit grouping, so text
			// written on one machine parses on another.
			att.Value = _destinationQuickStyleFieldID.ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("destinationFieldType");
			node.Attributes.Append(att);
			att.Value = ((int)DestinationFieldType).ToString(CultureInfo.InvariantCulture);


			att = doc.CreateAttribute("sourceFieldType");
			node.Attributes.Append(att);
			att.Value = ((int)SourceFieldType).ToString(CultureInfo.InvariantCulture);

			att = doc.CreateAttribute("attributeStyleFieldType");
			node.Attributes.Append(att);
			// Example: null is stored as "-1", and a field type whose underlying value is 3 is
			// stored as "3".
			att.Value = DestinationAttributeStyleFieldType == null ? "-1" : ((int)DestinationAttributeStyleFieldType).ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Reads the attributes written by ToXml into this instance; when the node has no attribute
	/// collection, every setting keeps its current value.
	/// </summary>
	internal void FromXml(XmlNode node)
	{
		if (node.Attributes != null)
		{
			XmlHelper.ReadAttribute(out _wantHtmlEncode, node.Attributes["wantHtmlEncode"], _wantHtmlEncode);
			XmlHelper.ReadAttribute(out _wantTrim, node.Attributes["wantTrim"], _wantTrim);
			XmlHelper.ReadAttribute(out _wantConvertLineBreaksToHtml, node.Attributes["wantConvertLineBreaksToHtml"], _wantConvertLineBreaksToHtml);
			XmlHelper.ReadAttribute(out _wantDetectUrls, node.Attributes["wantDetectUrls"], _wantDetectUrls);
			XmlHelper.ReadAttribute(out _sourceFieldName, node.Attributes["sourceFieldName"], _sourceFieldName);
			XmlHelper.ReadAttribute(out _sourceQuickGroupFieldName, node.Attributes["sourceQuickGroupFieldName"], _sourceQuickGroupFieldName);
			XmlHelper.ReadAttribute(out _destinationAttributeName, node.Attributes["destinationAttributeName"], _destinationAttributeName);
			XmlHelper.ReadAttribute(out _destinationQuickStyleFieldID, node.Attributes["destinationQuickStyleFieldID"], _destinationQuickStyleFieldID);

			// Enums are read into int locals and cast afterwards because auto-properties have no
			// field that could be passed as out.
			XmlHelper.ReadAttribute(out int sourceFieldType, node.Attributes["sourceFieldType"], (int)SourceFieldType);
			SourceFieldType = (ExcelImportSourceFieldType)sourceFieldType;

			XmlHelper.ReadAttribute(out int destinationFieldType, node.Attributes["destinationFieldType"], (int)DestinationFieldType);
			DestinationFieldType = (ExcelImportDestinationFieldType)destinationFieldType;

			// The third argument here is -1 rather than the current value; example: "-1" gives
			// null and "3" gives the member with value 3.
			XmlHelper.ReadAttribute(out int intAttributeStyleFieldType, node.Attributes["attributeStyleFieldType"], -1);
			DestinationAttributeStyleFieldType = intAttributeStyleFieldType < 0 ? null : (AttributeStyleFieldType)intAttributeStyleFieldType;
		}
	}
	#endregion
}
