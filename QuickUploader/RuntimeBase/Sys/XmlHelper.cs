/*
 * Serializes an object to indented UTF-8 XML text with prefixed namespace declarations removed,
 * and can write that text to a file after creating its folder. Utf8StringWriter reports UTF-8, so
 * the XML declaration names utf-8 rather than the UTF-16 of a plain StringWriter.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace QuickUploader.RuntimeBase.Sys;

internal static class XmlHelper
{
    public static string SerializeObjectToString(object o)
    {
        using Utf8StringWriter writer = new();
        XmlSerializer serializer = new(o.GetType());

        XmlWriterSettings xmlSettings = new()
        {
            Indent = true,
            Encoding = Encoding.UTF8
        };

        using (XmlWriter xw = XmlWriter.Create(writer, xmlSettings))
        {
            serializer.Serialize(xw, o);
            // This removes each ` xmlns:prefix="..."` attribute, such as the xsi and xsd
            // declarations XmlSerializer adds by default; a default xmlns without a prefix is
            // kept.
            return Regex.Replace(writer.ToString(), @" xmlns:.*?"".*?""", string.Empty);
        }
    }

    public static void SerializeObjectToFile(object o, string filePath)
    {
        string directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        string xml = SerializeObjectToString(o);
        // Encoding.UTF8 makes File.WriteAllText emit a byte-order mark before the XML.
        File.WriteAllText(filePath, xml, Encoding.UTF8);
    }

    private sealed class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
