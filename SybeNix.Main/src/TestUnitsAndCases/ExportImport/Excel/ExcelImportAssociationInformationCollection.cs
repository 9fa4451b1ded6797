/*
 * Turns a list of Excel import mappings into an XML string under an "infos" root, with one "info"
 * child per entry in list order, and rebuilds the list from such a string.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Xml;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

public class ExcelImportAssociationInformationCollection : List<ExcelImportAssociationInformation>
{
	#region Xml (Serialisierung in ein Objekt und Deserialisierung)

	public string ToXml()
	{
		var doc = XmlHelper.CreateDocument();

		XmlElement node = doc.CreateElement("infos");
		doc.AppendChild(node);


		foreach (var info in this)
		{
			info.ToXml(node);
		}

		return doc.OuterXml;
	}

	public void FromXml(string xml)
	{
		// Clearing first means null or empty input yields an empty list, and malformed XML that
		// makes LoadXml throw also leaves the list empty.
		this.Clear();
		if (!string.IsNullOrEmpty(xml))
		{
			var doc = XmlHelper.CreateDocument();
			doc.LoadXml(xml);

			XmlNodeList nodes = doc.SelectNodes("/infos/info");
			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					ExcelImportAssociationInformation info = new ExcelImportAssociationInformation();
					info.FromXml(node);

					Add(info);
				}
			}
		}
	}

	#endregion
}
