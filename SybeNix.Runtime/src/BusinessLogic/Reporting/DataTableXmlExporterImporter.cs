/*
 * Converts a DataTable to a flat XML form and back, with file variants that go through the string
 * form. The export writes a "table" root with one "row" element per data row and one "col" element
 * per column, naming each column in a "name" attribute. It writes no table name or column types.
 * The import rebuilds the columns from the first row alone and adds each one as a string column,
 * so values come back as text. Every parse goes through one reader setup that prohibits DTDs and
 * uses no XML resolver.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    /// <summary>
    /// Exports and imports data tables to and from XML files
    /// </summary>
    public static class DataTableXmlExporterImporter
    {
        #region Export/Import to/from .xml files

        /// <summary>
        /// Serializes the table to a string, parses it back into a document, deletes any existing
        /// file at the path, and then saves.
        /// </summary>
        public static void ExportDataTableToXmlFile(DataTable table, string filePath)
        {
            XmlDocument doc = loadXmlDocumentFromString(ExportDataTableToXml(table));
            ZetaShortPaths.ZspSafeFileOperations.SafeDeleteFile(filePath);
            doc.Save(filePath);
        }

        #endregion

        #region Convenience methods: Export/Import to/from XML strings

        /// <summary>
        /// For a table with columns Id and Name and one row (1, "A&lt;B"), the result is
        /// &lt;table&gt;&lt;row&gt;&lt;col name="Id"&gt;1&lt;/col&gt;&lt;col
        /// name="Name"&gt;&lt;![CDATA[A&lt;B]]&gt;&lt;/col&gt;&lt;/row&gt;&lt;/table&gt;. A null
        /// table gives a document with no elements.
        /// </summary>
        public static string ExportDataTableToXml(DataTable table)
        {
            XmlDocument result = createXmlDocument();
            if (table != null)
            {
                XmlElement elTable = result.CreateElement("table");
                result.AppendChild(elTable);
                // Rows are written in table order, and each row gets a col element for every
                // column in column order, so every row carries the same names.
                foreach (DataRow dr in table.AsEnumerable())
                {
                    XmlElement elRow = result.CreateElement("row");
                    elTable.AppendChild(elRow);
                    foreach (DataColumn dc in table.Columns)
                    {
                        XmlElement elField = result.CreateElement("col");
                        elRow.AppendChild(elField);
                        XmlAttribute attrName = result.CreateAttribute("name");
                        attrName.InnerText = dc.ColumnName;
                        elField.Attributes.Append(attrName);
                        // A DBNull cell is written as an empty element because DBNull's ToString
                        // returns an empty string, so it comes back as an empty string rather than
                        // DBNull.
                        String strValue = (dr[dc] == null) ? string.Empty : dr[dc].ToString();
                        // Values containing angle brackets, but not the CDATA end sequence, go into
                        // a CDATA section, and the importer reads them back from it.
                        if (!string.IsNullOrEmpty(strValue) && strValue.IndexOfAny(new char[] { '<', '>' }) >= 0 && !strValue.Contains("]]>"))
                        {
                            XmlCDataSection cdata = result.CreateCDataSection(strValue);
                            elField.AppendChild(cdata);
                        }
                        else
                        {
                            // InnerText escapes markup, so values that were kept out of CDATA
                            // because they contain "]]>" still round-trip as text.
                            elField.InnerText = strValue;
                        }
                    }
                }
            }
            // No XML declaration is added, so the string starts directly with the table element.
            return result.OuterXml;
        }

        /// <summary>
        /// The file is parsed with the same reader settings, turned back into a string and then
        /// parsed again by the string importer.
        /// </summary>
        public static DataTable ImportDataTableFromXmlFile(string filePath)
        {
            return ImportDataTableFromXml(loadXmlDocumentFromFile(filePath).OuterXml);
        }

        /// <summary>
        /// A null or empty string gives an empty table with no columns. So does XML without
        /// /table/row nodes.
        /// </summary>
        public static DataTable ImportDataTableFromXml(string xml)
        {
            DataTable result = new DataTable();
            if (!string.IsNullOrEmpty(xml))
            {
                XmlNodeList nodeTables = loadXmlDocumentFromString(xml).SelectNodes("/table/row");
                if (nodeTables != null && nodeTables.Count > 0)
                {
                    // Only the first row defines the columns. Each later row may use only names
                    // that appear there, or the row indexer throws. A repeated name in the first
                    // row makes Columns.Add throw.
                    XmlNodeList cols = nodeTables[0].SelectNodes("col");
                    if (cols != null)
                    {
                        foreach (XmlNode nodeCol in cols)
                        {
                            if (nodeCol.Attributes != null)
                            {
                                // Each col element must carry a name attribute. Without one the
                                // indexer returns null and reading InnerText throws.
                                System.String sColumnName = nodeCol.Attributes["name"].InnerText;
                                result.Columns.Add(sColumnName);
                            }
                        }
                    }

                    foreach (XmlNode nodeRow in nodeTables)
                    {
                        XmlNodeList cols2 = nodeRow.SelectNodes("col");
                        if (cols2 != null)
                        {
                            // The row is added to the table before it is filled. Columns that a
                            // row leaves out stay DBNull.
                            DataRow row = result.NewRow();
                            result.Rows.Add(row);
                            foreach (XmlNode nodeCol in cols2)
                            {
                                if (nodeCol.Attributes != null)
                                {
                                    string strColumnName = nodeCol.Attributes["name"].InnerText;

                                    if (nodeCol != null)
                                    {
                                        if (nodeCol.HasChildNodes)
                                        {
                                            //Handle CDATA
                                            XmlCDataSection cdata = nodeCol.FirstChild as XmlCDataSection;
                                            if (cdata != null)
                                            {
                                                //get CDATA value:
                                                row[strColumnName] = cdata.InnerText;
                                                // Skips the plain InnerText assignment below once
                                                // the CDATA value has been stored.
                                                continue;
                                            }
                                        }
                                    }
                                    //"Standard" value:
                                    row[strColumnName] = nodeCol.InnerText;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private class methods: XML methods

        private static XmlDocument loadXmlDocumentFromFile(string filePath)
        {
            XmlDocument result = createXmlDocument();
            using (XmlReader reader = XmlReader.Create(filePath, createXmlReaderSettings()))
            {
                result.Load(reader);
                return result;
            }
        }

        private static XmlDocument loadXmlDocumentFromString(string xml)
        {
            XmlDocument result = createXmlDocument();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), createXmlReaderSettings()))
            {
                result.Load(reader);
                return result;
            }
        }

        private static XmlDocument createXmlDocument()
        {
            // With no resolver set, loading a document does not fetch external resources.
            return new XmlDocument { XmlResolver = null };
        }

        private static XmlReaderSettings createXmlReaderSettings()
        {
            // Prohibit makes any input that contains a DOCTYPE throw an XmlException during load.
            return new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        }

        #endregion
    }
}
