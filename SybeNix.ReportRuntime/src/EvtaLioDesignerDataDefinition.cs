namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using DevExpress.XtraReports.UI;
    using Microsoft.Data.SqlClient;
    using VistaDB.Provider;

    #endregion

    /// <summary>
    /// The data source of a report: a connection, named queries (each one a table of the report's
    /// data set), relations between them and the permissions. Kept in the report file as a
    /// "configuration" element; attributes and elements this class does not know are written back
    /// unchanged.
    /// </summary>
    public sealed class EvtaLioDesignerDataDefinition
    {
        #region private fields

        XmlDocument loaded;

        #endregion
        #region public properties

        public string ConnectionName { get; set; }

        public string ConnectionString { get; set; }

        public string ConnectionStringWithoutProvider => ConnectionHelper.RemoveProviderFromConnectionString(ConnectionString);

        public bool IsRootDataSourceNull { get; set; }

        public List<EvtaLioDesignerQueryDefinition> Queries { get; } = new List<EvtaLioDesignerQueryDefinition>();

        public List<EvtaLioDesignerRelationDefinition> Relations { get; } = new List<EvtaLioDesignerRelationDefinition>();

        public ReportPermissions Permissions { get; private set; } = new ReportPermissions();

        /*----------------------------------------------------------------------*/
        public bool IsConnectionStringValid => !string.IsNullOrEmpty(ConnectionString) && filler.TestConnectionValid(out _, ConnectionStringWithoutProvider, ConnectionString);

        IReportDataSetFiller filler => IsSqlServerConnection(ConnectionString) ? new SqlServerReportDataSetFiller() : new VistaDBReportDataSetFiller();

        #endregion
        #region public static methods

        /*----------------------------------------------------------------------*/
        // SQL Server connection strings name a catalog; a VistaDB one names only the database file.
        public static bool IsSqlServerConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString)) return false;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return builder.ContainsKey("Initial Catalog") || builder.ContainsKey("Database");
        }

        /*----------------------------------------------------------------------*/
        // "Catalog (Server)" for SQL Server, the project folder of the file for VistaDB.
        public static string GetConnectionName(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var dataSource = builder.TryGetValue("Data Source", out var d) ? Convert.ToString(d, CultureInfo.InvariantCulture) : string.Empty;
            return builder.TryGetValue("Initial Catalog", out var catalog) || builder.TryGetValue("Database", out catalog)
                ? $"{catalog} ({dataSource})"
                : Path.GetFileName(Path.GetDirectoryName(dataSource));
        }

        /*----------------------------------------------------------------------*/
        // Replaces each {{Name}} with the value of the report parameter of that name (any case).
        // String values double their quotes, as the designer inserts them as '{{Name}}'.
        public static string ExpandReportParameters(XtraReport report, string sql) =>
            Regex.Replace(sql ?? string.Empty, @"\{\{(.*?)\}\}", match => {
                var parameter = report.Parameters.FirstOrDefault(p => string.Equals(p.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                var value = Convert.ToString(parameter?.Value, CultureInfo.InvariantCulture) ?? string.Empty;
                return parameter?.Value is string ? value.Replace("'", "''") : value;
            });

        #endregion
        #region public methods

        /*----------------------------------------------------------------------*/
        public void Clear()
        {
            loaded = null;
            ConnectionName = null;
            ConnectionString = null;
            IsRootDataSourceNull = false;
            Queries.Clear();
            Relations.Clear();
            Permissions = new ReportPermissions();
        }

        /*----------------------------------------------------------------------*/
        // Null or empty text (a file without a definition) gives an empty definition.
        public void LoadFromXml(string xml)
        {
            Clear();
            if (string.IsNullOrWhiteSpace(xml)) return;

            loaded = new XmlDocument { XmlResolver = null };
            loaded.LoadXml(xml);
            var root = loaded.DocumentElement;
            ConnectionName = root.GetAttribute("connectionName");
            ConnectionString = root.GetAttribute("connectionString");
            bool.TryParse(root.GetAttribute("isRootDataSourceNull"), out var isRootDataSourceNull);
            IsRootDataSourceNull = isRootDataSourceNull;

            foreach (XmlElement node in root.SelectNodes("queries/query")) {
                Queries.Add(new EvtaLioDesignerQueryDefinition { Name = node.GetAttribute("name"), Query = node.SelectSingleNode("sql")?.InnerText });
            }
            foreach (XmlElement node in root.SelectNodes("relations/relation")) {
                var relation = new EvtaLioDesignerRelationDefinition {
                    Name = node.GetAttribute("name"), ParentQueryName = node.GetAttribute("parentQueryName"), ChildQueryName = node.GetAttribute("childQueryName")
                };
                relation.ParentColumnNames.AddRange(node.SelectNodes("parentColumns/parentColumn").Cast<XmlElement>().Select(c => c.GetAttribute("name")));
                relation.ChildColumnNames.AddRange(node.SelectNodes("childColumns/childColumn").Cast<XmlElement>().Select(c => c.GetAttribute("name")));
                Relations.Add(relation);
            }
            if (root.SelectSingleNode("permissions") is XmlNode permissions) Permissions.LoadFromXml(permissions);
        }

        /*----------------------------------------------------------------------*/
        // Private data (the connection) is left out of reports that are passed on to others.
        public string SaveToXml(bool omitPrivateData)
        {
            var document = new XmlDocument();
            var root = loaded?.DocumentElement != null ? (XmlElement)document.ImportNode(loaded.DocumentElement, true) : document.CreateElement("configuration");
            document.AppendChild(root);
            root.SetAttribute("connectionName", omitPrivateData ? string.Empty : ConnectionName ?? string.Empty);
            root.SetAttribute("connectionString", omitPrivateData ? string.Empty : ConnectionString ?? string.Empty);
            root.SetAttribute("isRootDataSourceNull", IsRootDataSourceNull.ToString(CultureInfo.InvariantCulture));

            var queries = newChild(root, "queries");
            foreach (var query in Queries) {
                var node = document.CreateElement("query");
                node.SetAttribute("name", query.Name);
                node.AppendChild(document.CreateElement("sql")).InnerText = query.Query ?? string.Empty;
                queries.AppendChild(node);
            }
            Permissions.SaveToXml(newChild(root, "permissions"));
            var relations = newChild(root, "relations");
            foreach (var relation in Relations) {
                var node = document.CreateElement("relation");
                node.SetAttribute("name", relation.Name);
                node.SetAttribute("parentQueryName", relation.ParentQueryName);
                node.SetAttribute("childQueryName", relation.ChildQueryName);
                appendColumns(node, "parentColumns", "parentColumn", relation.ParentColumnNames);
                appendColumns(node, "childColumns", "childColumn", relation.ChildColumnNames);
                relations.AppendChild(node);
            }

            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, IndentChars = "    ", OmitXmlDeclaration = true })) {
                document.Save(writer);
            }
            return sb.ToString();
        }

        /*----------------------------------------------------------------------*/
        // Fills one table per query, named after the query, relates them and binds the report
        // and its detail reports to the data set; the report itself stays unbound when it had no
        // data source.
        public void ApplyToReport(XtraReport report)
        {
            var dataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
            foreach (var query in Queries) {
                var table = getTable(ExpandReportParameters(report, query.Query));
                table.TableName = query.Name;
                dataSet.Tables.Add(table);
            }
            foreach (var relation in Relations) {
                dataSet.Relations.Add(relation.Name,
                    relation.ParentColumnNames.Select(c => dataSet.Tables[relation.ParentQueryName].Columns[c]).ToArray(),
                    relation.ChildColumnNames.Select(c => dataSet.Tables[relation.ChildQueryName].Columns[c]).ToArray(), false);
            }

            report.DataAdapter = null;
            report.DataSource = IsRootDataSourceNull ? null : dataSet;
            void bindDetailReports(XtraReportBase owner)
            {
                foreach (var detailReport in owner.Bands.OfType<DetailReportBand>()) {
                    detailReport.DataSource = dataSet;
                    bindDetailReports(detailReport);
                }
            }
            bindDetailReports(report);
        }

        /*----------------------------------------------------------------------*/
        public IEnumerable<string> GetTableNames()
        {
            using (DbConnection connection = IsSqlServerConnection(ConnectionString) ? new SqlConnection(ConnectionStringWithoutProvider) : new VistaDBConnection(ConnectionString)) {
                connection.Open();
                return connection.GetSchema("Tables").Rows.Cast<DataRow>().Select(r => Convert.ToString(r["TABLE_NAME"], CultureInfo.InvariantCulture)).OrderBy(n => n).ToList();
            }
        }

        /*----------------------------------------------------------------------*/
        public IEnumerable<DataColumn> GetQueryColumns(string sql) => getTable(sql).Columns.Cast<DataColumn>();

        #endregion
        #region private methods

        /*----------------------------------------------------------------------*/
        DataTable getTable(string sql)
        {
            var dataSet = filler.Fill(new DataSet { Locale = CultureInfo.InvariantCulture }, ConnectionStringWithoutProvider, ConnectionString, sql);
            if (dataSet.Tables.Count == 0) return new DataTable();
            var table = dataSet.Tables[0];
            dataSet.Tables.Remove(table);
            return table;
        }

        /*----------------------------------------------------------------------*/
        // Replaces the element of that name, so loaded content is not doubled.
        static XmlElement newChild(XmlElement root, string name)
        {
            if (root.SelectSingleNode(name) is XmlNode old) root.RemoveChild(old);
            return (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement(name));
        }

        /*----------------------------------------------------------------------*/
        static void appendColumns(XmlElement relation, string containerName, string itemName, IEnumerable<string> names)
        {
            var container = relation.AppendChild(relation.OwnerDocument.CreateElement(containerName));
            foreach (var name in names) {
                ((XmlElement)container.AppendChild(relation.OwnerDocument.CreateElement(itemName))).SetAttribute("name", name);
            }
        }

        #endregion
    } // class EvtaLioDesignerDataDefinition
} // namespace
