/*
 * Converts the outcome of importing bug tracker notes into planned test cases to and from an XML
 * string. The XML has a root "info" element carrying an importCount attribute and one "item" child
 * per result entry. Each item keeps object and bug identifiers and the date as attributes, and the
 * bug tracker text and reporter as child elements. SerializeToString writes the same element and
 * attribute names that DeserializeFromString reads, and the item objects it fills are
 * BugTrackerModificationResultItem instances.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases
{
    public class BugTrackerModificationResult
    {
        public int ImportedNoteCount { get; internal set; }
        public BugTrackerModificationResultItem[] Items { get; internal set; }

        /// <summary>
        /// Both properties are reset first, so a null or empty string leaves a count of 0 and an
        /// empty array instead of values from an earlier call. Malformed XML makes LoadXml throw
        /// after this reset.
        /// </summary>
        internal void DeserializeFromString(string rawXml)
        {
            ImportedNoteCount = 0;
            Items = Array.Empty<BugTrackerModificationResultItem>();

            if (!string.IsNullOrEmpty(rawXml))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(rawXml);

                // The path is absolute, so a root element with any other name leaves the count at
                // 0 and finds no items.
                XmlNode nodeInfo = doc.SelectSingleNode("/info");
                if (nodeInfo != null && nodeInfo.Attributes != null)
                {
                    XmlHelper.ReadAttribute(out int importCount, nodeInfo.Attributes["importCount"]);
                    ImportedNoteCount = importCount;
                }

                // Only item elements directly under the root are read; deeper or differently named
                // elements are ignored.
                XmlNodeList nodeItems = doc.SelectNodes("/info/item");
                if (nodeItems != null)
                {
                    List<BugTrackerModificationResultItem> listItems = new List<BugTrackerModificationResultItem>();
                    foreach (XmlNode nodeItem in nodeItems)
                    {
                        BugTrackerModificationResultItem item = new BugTrackerModificationResultItem();
                        // A node without an attribute collection is skipped entirely and not added
                        // to the list.
                        if (nodeItem.Attributes != null)
                        {
                            // How a missing or unparsable attribute is turned into a value is left
                            // to XmlHelper.ReadAttribute; iAttr and sAttr are reused for the
                            // following attributes.
                            XmlHelper.ReadAttribute(out int iAttr, nodeItem.Attributes["objectID"]);
                            item.ObjectID = iAttr;
                            XmlHelper.ReadAttribute(out string sAttr, nodeItem.Attributes["objectType"]);
                            item.ObjectType = sAttr;
                            XmlHelper.ReadAttribute(out iAttr, nodeItem.Attributes["bugID"]);
                            item.BugID = iAttr;
                            XmlHelper.ReadAttribute(out sAttr, nodeItem.Attributes["alternativeBugID"]);
                            item.AlternativeBugID = sAttr;
                            XmlHelper.ReadAttribute(out DateTime dAttr, nodeItem.Attributes["bugTrackerDate"]);
                            item.BugTrackerDate = dAttr;

                            // Both child elements are optional; when one is absent the matching
                            // property stays null.
                            XmlNode nodeText = nodeItem.SelectSingleNode("bugTrackerText");
                            if (nodeText != null)
                            {
                                item.BugTrackerText = nodeText.InnerText;
                            }

                            XmlNode nodeReporter = nodeItem.SelectSingleNode("bugTrackerReporter");
                            if (nodeReporter != null)
                            {
                                item.BugTrackerReporter = nodeReporter.InnerText;
                            }

                            listItems.Add(item);
                        }
                    }

                    // The array keeps the items in document order.
                    Items = listItems.ToArray();
                }
            }
        }

        /// <summary>
        /// Numbers are formatted with the invariant culture so the output does not depend on the
        /// current thread's culture.
        /// </summary>
        public string SerializeToString()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement nodeInfo = doc.CreateElement("info");
            doc.AppendChild(nodeInfo);
            XmlAttribute nodeAttributeImportCount = doc.CreateAttribute("importCount");
            nodeAttributeImportCount.InnerText = this.ImportedNoteCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
            nodeInfo.Attributes.Append(nodeAttributeImportCount);
            // With Items null, the result is only the root element with its importCount attribute.
            if (Items != null)
            {
                foreach (BugTrackerModificationResultItem item in Items)
                {
                    XmlElement nodeItem = doc.CreateElement("item");
                    nodeInfo.AppendChild(nodeItem);
                    nodeAttributeImportCount = doc.CreateAttribute("objectID");
                    nodeAttributeImportCount.InnerText = item.ObjectID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    nodeItem.Attributes.Append(nodeAttributeImportCount);
                    nodeAttributeImportCount = doc.CreateAttribute("objectType");
                    nodeAttributeImportCount.InnerText = item.ObjectType.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    nodeItem.Attributes.Append(nodeAttributeImportCount);
                    nodeAttributeImportCount = doc.CreateAttribute("bugID");
                    nodeAttributeImportCount.InnerText = item.BugID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    nodeItem.Attributes.Append(nodeAttributeImportCount);
                    nodeAttributeImportCount = doc.CreateAttribute("alternativeBugID");
                    nodeAttributeImportCount.InnerText = item.AlternativeBugID;
                    nodeItem.Attributes.Append(nodeAttributeImportCount);
                    nodeAttributeImportCount = doc.CreateAttribute("bugTrackerDate");
                    // The date is written with a four-digit year and a 24-hour clock, without
                    // fractional seconds or a time zone, so sub-second precision and the DateTime
                    // kind are not kept.
                    nodeAttributeImportCount.InnerText = item.BugTrackerDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    nodeItem.Attributes.Append(nodeAttributeImportCount);

                    // Text and reporter elements are always written, even for null or empty
                    // values; InnerText escapes any markup characters in them.
                    XmlElement nodeItemReason = doc.CreateElement("bugTrackerText");
                    nodeItem.AppendChild(nodeItemReason);
                    nodeItemReason.InnerText = item.BugTrackerText;
                    XmlElement nodeItemReporter = doc.CreateElement("bugTrackerReporter");
                    nodeItem.AppendChild(nodeItemReporter);
                    nodeItemReporter.InnerText = item.BugTrackerReporter;
                }
            }
            // No XML declaration is created, so the string starts directly with the info element.
            return doc.OuterXml;
        }
    }
}
