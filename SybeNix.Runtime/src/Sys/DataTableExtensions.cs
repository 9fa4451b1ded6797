/*
 * Round-trips a DataTable through an XML string. SerializeTableToString renames the table and
 * writes it inside a "data" element. DeserializeTableFromString reads such a string back into a
 * new table with the same name. Both return null for null input, and the reader also returns null
 * for blank input.
 */
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SybeNix.Runtime.Code.Sys {
    public static class DataTableExtensions {

        public static string SerializeTableToString(this DataTable table) {
            if (table == null) {
                return null;
            }
            using (StringWriter stringWriter = new StringWriter()) {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter)) {
                    // This renames the caller's table in place, to the same name the deserializer
                    // gives its new table.
                    table.TableName = "MyTable";
                    xmlTextWriter.Formatting = Formatting.Indented;
                    xmlTextWriter.WriteStartDocument();
                    // IXmlSerializable.WriteXml writes the table's content inside the current
                    // element, not as a root of its own, so this wrapper supplies the document
                    // root.
                    xmlTextWriter.WriteStartElement("data");
                    ((IXmlSerializable)table).WriteXml(xmlTextWriter);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndDocument();
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                    stringWriter.Flush();
                    return stringWriter.ToString();
                }
            }
        }

        public static DataTable DeserializeTableFromString(string serialized) {
            if (string.IsNullOrWhiteSpace(serialized)) {
                return null;
            }
            using (StringReader stringReader = new StringReader(serialized)) {
                using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader)) {
                    // DTDs are refused and no resolver is set, so reading the input fetches no
                    // external definitions or entities.
                    xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlTextReader.XmlResolver = null;
                    DataTable dataTable = new DataTable("MyTable");
                    ((IXmlSerializable)dataTable).ReadXml(xmlTextReader);
                    return dataTable;
                }
            }
        }
    }
}
