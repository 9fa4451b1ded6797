/*
 * Keeps a dashboard filter saved for a tree node as one row of the ConfiguredFilters table, and
 * exports it as XML. Load reads the row's columns and parses the Parameters column with
 * DashboardFilterParameterCollection.FromXml. The row-level Store writes the same columns back,
 * using ParameterCollection.ToXml and the fixed Type value. The public Store selects the row by
 * ID, fills it, lets the updater write the ID back and then runs the base class. ToXml hands the
 * object to XmlSerializer, which writes it through WriteXml, and ReadXml throws, so the export
 * cannot be read back this way.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering;

/// <summary>
/// A dashboard filter a user saved for a tree node: attribute names with the values that pass, stored as a row
/// of the ConfiguredFilters table.
/// </summary>
public class DashboardFilter : DBObjectBase, IXmlSerializable
{
    /// <summary>
    /// Store writes this into the row's Type column every time, but Load never reads it back.
    /// </summary>
    public const string Type = "Dashboard";

    public string Name { get; set; } = string.Empty;

    public string TreeNodeKeyValue { get; set; } = string.Empty;

    public string TreePath { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty, so ToXml and Store work on a filter that was never loaded, and Load replaces
    /// the whole collection.
    /// </summary>
    public DashboardFilterParameterCollection ParameterCollection { get; private set; } = new();

    /// <summary>
    /// The name, cut to 35 characters and "..." when longer than 60.
    /// </summary>
    public string DisplayName => Name.Length <= 60 ? Name : Name.Substring(0, 35) + "...";

    public override string TableName => "ConfiguredFilters";

    public override string ShortTableName => "CF";

    public override string UserReadableObjectType => "Dashboard Filter";

    /// <summary>
    /// Reading this property throws, so any code that asks a DB object for its inline image folder
    /// fails for a dashboard filter.
    /// </summary>
    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => throw new System.NotSupportedException();

    /// <summary>
    /// base.Load runs first so the base fields are set before the columns are read. An empty
    /// Parameters column gives an empty collection.
    /// </summary>
    public override void Load(DataRow row)
    {
        base.Load(row);
        Name = DBHelper.ReadFieldString(row["Name"]);
        TreeNodeKeyValue = DBHelper.ReadFieldString(row["TreeNodeKeyValue"]);
        TreePath = DBHelper.ReadFieldString(row["TreePath"]);
        ParameterCollection = DashboardFilterParameterCollection.FromXml(DBHelper.ReadFieldString(row["Parameters"]));
    }

    /// <summary>
    /// Only fills the given row and does not save it; the public Store below supplies the row and
    /// then saves it.
    /// </summary>
    protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
    {
        base.Store(row, storeOptions);
        row["Name"] = DBHelper.WriteField(Name);
        row["Type"] = DBHelper.WriteField(Type);
        row["TreeNodeKeyValue"] = DBHelper.WriteField(TreeNodeKeyValue);
        row["TreePath"] = DBHelper.WriteField(TreePath);
        row["Parameters"] = DBHelper.WriteField(ParameterCollection.ToXml());
    }

    /// <summary>
    /// The row is looked up by the current ID. Update gets _id by ref, so the updater can write the
    /// ID back before base.Store runs.
    /// </summary>
    public override void Store(DBObjectStoreOptions? storeOptions = null)
    {
        using (var updater = Project.DataQuerier.CreateUpdater())
        {
            updater.Open(new DataCacheInformation(TableName), "SELECT * FROM [ConfiguredFilters] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)));
            var row = updater.CheckGetOrAddNewRow();
            // This is the DataRow overload and is called without options; storeOptions reaches
            // only base.Store.
            Store(row);
            updater.Update(ref _id, TableName);
        }

        base.Store(storeOptions);
    }

    public override void Delete()
    {
        // The row is deleted before base.Delete runs.
        Project.DataQuerier.ExecuteNonQuery("DELETE FROM [ConfiguredFilters] WHERE [ID]=@ID",
            Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation(TableName));
        base.Delete();
    }

    /// <summary>
    /// The filter as the XML the export hands out: name, tree path and each attribute with its values.
    /// </summary>
    public string ToXml()
    {
        var text = new StringBuilder();
        // When a StringWriter is used, XmlSerializer declares encoding="utf-16" in the output.
        // Because the type is IXmlSerializable, the serializer writes only the root element and
        // lets WriteXml write everything inside it.
        using (var writer = new StringWriter(text))
            new XmlSerializer(GetType()).Serialize(writer, this);
        return text.ToString();
    }

    public XmlSchema GetSchema() => null;

    /// <summary>
    /// Deserializing the export therefore fails, and stored filters are read through Load and
    /// FromXml instead.
    /// </summary>
    public void ReadXml(XmlReader reader) => throw new System.NotSupportedException();

    /// <summary>
    /// ID and TreeNodeKeyValue are not exported. The parameters element has the same shape as
    /// DashboardFilterParameterCollection.ToXml.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteElementString("name", Name);
        writer.WriteElementString("treepath", TreePath);
        writer.WriteStartElement("parameters");
        foreach (var parameter in ParameterCollection)
        {
            writer.WriteStartElement("attribute");
            writer.WriteAttributeString("name", parameter.Key);
            // Each value gets its own element, and an attribute with an empty list is written as
            // an empty attribute element.
            foreach (var value in parameter.Value)
                writer.WriteElementString("value", value);
            writer.WriteEndElement();
        }

        writer.WriteEndElement();
    }
}

public class DashboardFilterCollection : DBObjectCollectionBase<DashboardFilter>
{
    public DashboardFilterCollection()
    {
    }

    public DashboardFilterCollection(IEnumerable<DashboardFilter> filters)
        : base(filters, false)
    {
    }
}

/// <summary>
/// Attribute names with the values that pass the filter; kept in the filter's row as XML.
/// </summary>
public class DashboardFilterParameterCollection : Dictionary<string, List<string>>
{
    /// <summary>
    /// With formatting disabled the result is one line, e.g. {"Status": ["Open","Closed"]} becomes
    /// &lt;parameters&gt;&lt;attribute
    /// name="Status"&gt;&lt;value&gt;Open&lt;/value&gt;&lt;value&gt;Closed&lt;/value&gt;&lt;/attribute&gt;&lt;/parameters&gt;.
    /// </summary>
    public string ToXml()
        => new XElement("parameters", this.Select(p => new XElement("attribute", new XAttribute("name", p.Key), p.Value.Select(v => new XElement("value", v))))).ToString(SaveOptions.DisableFormatting);

    /// <summary>
    /// The root element's name is not checked. Only its direct attribute children are read, and
    /// malformed XML makes XElement.Parse throw.
    /// </summary>
    public static DashboardFilterParameterCollection FromXml(string xml)
    {
        var result = new DashboardFilterParameterCollection();
        if (string.IsNullOrWhiteSpace(xml))
            return result;
        foreach (var attribute in XElement.Parse(xml).Elements("attribute"))
            result[(string)attribute.Attribute("name") ?? string.Empty] = attribute.Elements("value").Select(v => v.Value).ToList();
        return result;
    }
}
