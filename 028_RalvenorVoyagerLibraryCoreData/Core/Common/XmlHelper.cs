using System.Xml;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    /// <summary>
    /// Reads attribute values: a missing attribute or an unparsable value gives false.
    /// </summary>
    public static class XmlHelper
    {
        public static void ReadAttribute(out bool value, XmlAttribute attribute) =>
            value = attribute != null && bool.TryParse(attribute.Value, out var b) && b;
    }
}
