/*
 * XML helpers: one reformats a document with tab indentation and platform newlines, and the other
 * strips control characters that XML 1.0 does not allow.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace SybeNix.RuntimeBase.Code.Sys
{
	public static class SybeNixXmlHelper
	{
		private static Regex _rx;

		public static string PrettyPrintXml(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			// UTF-8 without a byte order mark keeps a BOM character out of the returned string.
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t",
				NewLineChars = Environment.NewLine,
				NewLineHandling = NewLineHandling.Replace,
				Encoding = new UTF8Encoding(false)
			};
			using MemoryStream memoryStream = new MemoryStream();
			using XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings);
			document.Save(xmlWriter);
			return Encoding.UTF8.GetString(memoryStream.ToArray());
		}

		public static string CleanInvalidXmlCharacters(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return xml;
			}
			if (_rx == null)
			{
				// Tab, line feed and carriage return are kept. The compiled regex is built on
				// first use and cached in the static field.
				_rx = new Regex("[\\x01-\\x08\\x0B\\x0C\\x0E-\\x1F]", RegexOptions.Compiled);
			}
			return _rx.Replace(xml, string.Empty);
		}
	}
}
