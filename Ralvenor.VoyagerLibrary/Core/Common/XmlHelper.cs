using System.Globalization;
using System.Xml;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    /// <summary>
    /// Reads attribute values (invariant culture): a missing attribute or an unparsable value gives
    /// the default value, or the type's default.
    /// </summary>
    public static class XmlHelper
    {
        public static void ReadAttribute(out bool value, XmlAttribute attribute) =>
            value = attribute != null && bool.TryParse(attribute.Value, out var b) && b;

        public static void ReadAttribute(out bool value, XmlAttribute attribute, bool defaultValue) =>
            value = attribute != null && bool.TryParse(attribute.Value, out var b) ? b : defaultValue;

        public static void ReadAttribute(out int value, XmlAttribute attribute, int defaultValue = 0) =>
            value = attribute != null && int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;

        public static void ReadAttribute(out string value, XmlAttribute attribute, string defaultValue = null) =>
            value = attribute != null ? attribute.Value : defaultValue;

        public static void ReadAttribute(out DateTime value, XmlAttribute attribute) =>
            value = attribute != null && DateTime.TryParse(attribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

        public static void ReadAttribute(out Guid value, XmlAttribute attribute) =>
            value = attribute != null && Guid.TryParse(attribute.Value, out var g) ? g : Guid.Empty;

        /// <summary>
        /// A new, empty document that starts with an XML declaration.
        /// </summary>
        public static XmlDocument CreateDocument()
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            return document;
        }

        public static XmlDocument LoadXmlDocumentFromFile(string filePath)
        {
            var document = new XmlDocument();
            document.Load(filePath);
            return document;
        }

        // Enums are stored as their integer value; names are read too.
        public static void ReadAttribute<T>(out T value, XmlAttribute attribute, T defaultValue) where T : struct, Enum =>
            value = attribute != null && Enum.TryParse(attribute.Value, out T e) ? e : defaultValue;
    }
}
