/*
 * Holds the settings that map one bug-tracker source field onto a test-case destination field, and
 * stores a list of them as XML text. The collection's public ToXml builds an <infos> root and asks
 * each item to append one <info> element that carries every setting as an attribute.
 * FromXml(string) parses the text and hands the document to the node overload, which finds the
 * <info> elements and rebuilds one item from each. Booleans are written as True or False and enums
 * as their integer values, both with the invariant culture, so the text reads the same whatever
 * the machine's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    /// <summary>
    /// One source-to-destination field mapping with its text-processing flags; a new instance
    /// starts with trimming and HTML encoding on and the other two flags off, and FromXml starts
    /// from those values when filling it.
    /// </summary>
    public class BugTrackerImportIntoTestCasesAssociationInformation
    {
        private string _destinationAttributeName;

        private int _destinationQuickStyleFieldID;

        private string _sourceFieldName;

        private string _sourceQuickGroupFieldName;

        /// <summary>
        /// True from construction; FromXml passes the field's present value as the helper's third
        /// argument, as it does for every field.
        /// </summary>
        private bool _wantHtmlEncode = true;

        private bool _wantTrim = true;

        private bool _wantConvertLineBreaksToHtml;

        private bool _wantDetectUrls;

        public bool WantTrim
        {
            get
            {
                return _wantTrim;
            }

            set
            {
                _wantTrim = value;
            }
        }

        public bool WantHtmlEncode
        {
            get
            {
                return _wantHtmlEncode;
            }

            set
            {
                _wantHtmlEncode = value;
            }
        }

        public bool WantConvertLineBreaksToHtml
        {
            get
            {
                return _wantConvertLineBreaksToHtml;
            }

            set
            {
                _wantConvertLineBreaksToHtml = value;
            }
        }

        public bool WantDetectUrls
        {
            get
            {
                return _wantDetectUrls;
            }

            set
            {
                _wantDetectUrls = value;
            }
        }

        public string SourceFieldName
        {
            get
            {
                return _sourceFieldName;
            }

            set
            {
                _sourceFieldName = value;
            }
        }

        public string SourceQuickGroupFieldName
        {
            get
            {
                return _sourceQuickGroupFieldName;
            }

            set
            {
                _sourceQuickGroupFieldName = value;
            }
        }

        /// <summary>
        /// The three enum properties are stored by number, not by name, so renaming a member keeps
        /// old XML readable while renumbering one changes what stored numbers mean.
        /// </summary>
        public BugTrackerImportIntoTestCasesDestinationFieldType DestinationFieldType { get; set; }

        public BugTrackerImportIntoTestCasesSourceFieldType SourceFieldType { get; set; }

        public AttributeStyleFieldType DestinationAttributeStyleFieldType { get; set; }

        public string DestinationAttributeName
        {
            get
            {
                return _destinationAttributeName;
            }

            set
            {
                _destinationAttributeName = value;
            }
        }

        public int DestinationQuickStyleFieldID
        {
            get
            {
                return _destinationQuickStyleFieldID;
            }

            set
            {
                _destinationQuickStyleFieldID = value;
            }
        }

        /// <summary>
        /// Appends one &lt;info&gt; child to parentNode with eleven attributes, one per setting.
        /// The element is built through the node's OwnerDocument, and an XmlDocument has no owner
        /// document, so passing a document node writes nothing.
        /// </summary>
        internal void ToXml(XmlElement parentNode)
        {
            XmlDocument ownerDocument = parentNode.OwnerDocument;
            if (ownerDocument != null)
            {
                XmlElement element = ownerDocument.CreateElement("info");
                parentNode.AppendChild(element);
                XmlAttribute xmlAttribute = ownerDocument.CreateAttribute("wantTrim");
                element.Attributes.Append(xmlAttribute);
                // bool.ToString gives True or False, so a fresh instance writes wantTrim="True".
                xmlAttribute.Value = WantTrim.ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("wantHtmlEncode");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = WantHtmlEncode.ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("wantConvertLineBreaksToHtml");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = WantConvertLineBreaksToHtml.ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("wantDetectUrls");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = WantDetectUrls.ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("sourceFieldName");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = SourceFieldName;
                xmlAttribute = ownerDocument.CreateAttribute("sourceQuickGroupFieldName");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = _sourceQuickGroupFieldName;
                xmlAttribute = ownerDocument.CreateAttribute("destinationAttributeName");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = DestinationAttributeName;
                xmlAttribute = ownerDocument.CreateAttribute("destinationQuickStyleFieldID");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = _destinationQuickStyleFieldID.ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("destinationFieldType");
                element.Attributes.Append(xmlAttribute);
                // The cast to int writes the enum's numeric value, so a member whose value is 2 is
                // written as "2"; FromXml casts the number back the same way.
                xmlAttribute.Value = ((int)DestinationFieldType).ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("sourceFieldType");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = ((int)SourceFieldType).ToString(CultureInfo.InvariantCulture);
                xmlAttribute = ownerDocument.CreateAttribute("attributeStyleFieldType");
                element.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = ((int)DestinationAttributeStyleFieldType).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Refills this instance from the attributes of one &lt;info&gt; node in the form ToXml
        /// writes. Each read passes the field's present value as the helper's third argument, which
        /// on a fresh instance is the initializer value. Nothing is read when the node has no
        /// attribute collection.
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
                // Enum-typed properties can't be passed as out int, so each one goes through a
                // local int and is cast back; a C# cast does not check the number against the
                // enum's declared members.
                int variable;
                XmlHelper.ReadAttribute(out variable, node.Attributes["sourceFieldType"], (int)SourceFieldType);
                SourceFieldType = (BugTrackerImportIntoTestCasesSourceFieldType)variable;
                int variable2;
                XmlHelper.ReadAttribute(out variable2, node.Attributes["destinationFieldType"], (int)DestinationFieldType);
                DestinationFieldType = (BugTrackerImportIntoTestCasesDestinationFieldType)variable2;
                int variable3;
                XmlHelper.ReadAttribute(out variable3, node.Attributes["attributeStyleFieldType"], (int)DestinationAttributeStyleFieldType);
                DestinationAttributeStyleFieldType = (AttributeStyleFieldType)variable3;
            }
        }
    }

    /// <summary>
    /// An ordered list of mappings; item order survives a ToXml and FromXml round trip because
    /// elements are written and read in list order.
    /// </summary>
    public class BugTrackerImportIntoTestCasesAssociationInformationCollection : List<BugTrackerImportIntoTestCasesAssociationInformation>
    {
        /// <summary>
        /// Produces a whole standalone document, &lt;infos&gt; holding one &lt;info&gt; per item,
        /// as text; FromXml(string) reads this form back.
        /// </summary>
        public string ToXml()
        {
            XmlDocument xmlDocument = XmlHelper.CreateDocument();
            XmlElement xmlElement = xmlDocument.CreateElement("infos");
            xmlDocument.AppendChild(xmlElement);
            ToXml(xmlElement);
            return xmlDocument.OuterXml;
        }

        /// <summary>
        /// Appends items under an existing element without adding an &lt;infos&gt; wrapper, so the
        /// caller chooses the container.
        /// </summary>
        internal void ToXml(XmlElement parentNode)
        {
            foreach (BugTrackerImportIntoTestCasesAssociationInformation item in this)
            {
                item.ToXml(parentNode);
            }
        }

        /// <summary>
        /// Replaces the contents with the &lt;info&gt; elements found under parentNode, which may
        /// take two shapes. A node whose child is &lt;infos&gt;, such as the document built by
        /// FromXml(string), matches infos/info. The &lt;infos&gt; element itself matches nothing
        /// there, so the second search for direct info children is used. If neither search finds
        /// anything, the list stays empty.
        /// </summary>
        internal void FromXml(XmlNode parentNode)
        {
            Clear();
            XmlNodeList xmlNodeList = parentNode.SelectNodes("infos/info");
            // The second SelectNodes runs only when the first found nothing, and its result
            // replaces xmlNodeList for the loop below; an empty result from it just skips the
            // loop.
            if ((xmlNodeList == null || xmlNodeList.Count <= 0) && (xmlNodeList = parentNode.SelectNodes("info")) == null)
            {
                return;
            }

            foreach (XmlNode item in xmlNodeList)
            {
                BugTrackerImportIntoTestCasesAssociationInformation item2 = new BugTrackerImportIntoTestCasesAssociationInformation();
                item2.FromXml(item);
                Add(item2);
            }
        }

        /// <summary>
        /// Null or empty text leaves the list empty. Otherwise the text must be well-formed XML,
        /// because LoadXml throws XmlException on a parse error, and by then the list has already
        /// been cleared.
        /// </summary>
        public void FromXml(string xml)
        {
            Clear();
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument xmlDocument = XmlHelper.CreateDocument();
                xmlDocument.LoadXml(xml);
                FromXml(xmlDocument);
            }
        }
    }
}
