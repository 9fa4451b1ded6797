/*
 * Sets one key and value in the appSettings section of a configuration document, creating that
 * section if it is missing. SetAppSettings finds the section through checkGetNode and removes the
 * first child whose key attribute matches without regard to case. It then appends a new add
 * element built with setAttribute. Only the document passed in changes, and nothing is saved here.
 */
using System;
using System.Linq;
using System.Xml;

namespace SybeNix.ClientSetup
{
  static class XmlHelper
  {
    public static void SetAppSettings(XmlDocument xml, string key, string value)
    {
      // The document must already have a configuration root, because an XmlDocument's own
      // OwnerDocument is null and checkGetNode would throw instead of creating one.
      var configurationNode = checkGetNode(checkGetNode(xml, "configuration"), "appSettings");
      foreach (XmlNode childNode in configurationNode.ChildNodes)
      {
        var keyAttribute = getAttribute(childNode, "key");
        if (keyAttribute != null && string.Equals(keyAttribute.Value, key, StringComparison.InvariantCultureIgnoreCase))
        {
          // Breaking right after RemoveChild stops the loop from going on over a list it has just
          // changed, so only the first match, such as "url" for key "Url", is removed.
          configurationNode.RemoveChild(childNode);
          break;
        }
      }
      // The new entry goes at the end, so a replaced key moves to the last position.
      var newElement = xml.CreateElement("add");
      setAttribute(newElement, "key", key);
      setAttribute(newElement, "value", value);
      configurationNode.AppendChild(newElement);
    }

    private static void setAttribute(XmlElement node, string name, string value)
    {
      var newAttribute = node.OwnerDocument.CreateAttribute(name);
      newAttribute.Value = value;
      node.Attributes.Append(newAttribute);
    }

    private static XmlAttribute getAttribute(XmlNode node, string name)
    {
      // Attributes is null for comments and text nodes, so those children give null and are
      // skipped.
      return node.Attributes?.Cast<XmlAttribute>().FirstOrDefault(nodeAttribute => string.Equals(nodeAttribute.Name, name, StringComparison.InvariantCultureIgnoreCase));
    }

    private static XmlNode checkGetNode(XmlNode parentNode, string nodeName)
    {
      var configurationNode = parentNode.SelectSingleNode(nodeName);
      if (configurationNode != null) return configurationNode;
      if (parentNode.OwnerDocument == null) throw new InvalidOperationException("parentNode.OwnerDocument==null");
      configurationNode = parentNode.OwnerDocument.CreateElement(nodeName);
      parentNode.AppendChild(configurationNode);
      return configurationNode;
    }
  }
}
