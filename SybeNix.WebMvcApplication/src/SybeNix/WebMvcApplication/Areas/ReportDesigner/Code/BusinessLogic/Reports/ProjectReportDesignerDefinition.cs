/*
 * Report files hold a DevExpress layout followed by an XML comment. The text between two markers
 * in that comment is a configuration of queries, relations, permissions, data source and an
 * optional migration name. The methods split and rejoin these parts, edit the configuration, run
 * its queries into one DataSet with report parameters bound as SQL parameters, and bind that
 * DataSet to the report. Embedded C# scripts are accepted only when their bindings match a known
 * set. They are then stripped, and their effects are rebuilt as precomputed columns, expression
 * bindings and print-time handlers; the columns are added only once all query tables exist.
 */
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static partial class ProjectReportDesignerDefinition
{
    /// <summary>
    /// The two markers bound the configuration XML inside the trailing comment. Every reader looks
    /// for the first start marker and the first end marker, and looks backwards from the start
    /// marker for the comment opener.
    /// </summary>
    private const string InsideStart = "[[SybeNixReportDesigner-Start]]";
    private const string InsideEnd = "[[SybeNixReportDesigner-End]]";
    /// <summary>
    /// Root attribute of the configuration that stores the migration name. It decides the migration
    /// when the layout carries no script bindings, and it must agree with the layout when the
    /// layout does carry them.
    /// </summary>
    private const string RuntimeScriptMigrationAttribute = "runtimeScriptMigration";
    /// <summary>
    /// Used both as the width query value in rewritten inline image URLs and as the width attribute
    /// added to embedded data images.
    /// </summary>
    private const int TestRunResultsMaxImageWidth = 540;
    /// <summary>
    /// Name given to the quick results table built at print time, so that the next row's print can
    /// find and remove it before adding a new one.
    /// </summary>
    private const string GeneratedQuickResultsTableName = "WebMigratedQuickResultsTable";

    /// <summary>
    /// Returns only the layout part. It cuts at the last comment opener before the start marker and
    /// trims trailing whitespace. With no marker, or no opener before it, the whole decoded text is
    /// returned. The output is UTF-8 without a byte order mark.
    /// </summary>
    public static byte[] GetLayoutBytes(byte[] fileBytes)
    {
        var content = Decode(fileBytes);
        var insideIndex = content.IndexOf(InsideStart, StringComparison.Ordinal);
        var commentIndex = insideIndex < 0 ? -1 : content.LastIndexOf("<!--", insideIndex, StringComparison.Ordinal);
        return Encoding.UTF8.GetBytes(commentIndex < 0 ? content : content[..commentIndex].TrimEnd());
    }

    /// <summary>
    /// Counterpart of GetLayoutBytes: the layout is trimmed at its end and followed by one blank
    /// line, the comment and a final newline. For a comment built by this class, cutting the result
    /// again gives back the same trimmed layout.
    /// </summary>
    public static byte[] Combine(byte[] layoutBytes, string metadataComment)
    {
        var content = Decode(layoutBytes).TrimEnd();
        return Encoding.UTF8.GetBytes(
            $"{content}{Environment.NewLine}{Environment.NewLine}{metadataComment}{Environment.NewLine}");
    }

    /// <summary>
    /// Returns the stored comment verbatim, from the opener before the start marker through the
    /// first closer after the end marker, so attributes this class does not know survive. A missing
    /// or misordered marker pair, or a missing opener or closer, yields a fresh default comment
    /// instead.
    /// </summary>
    public static string GetMetadataComment(byte[] fileBytes, Project project)
    {
        var content = Decode(fileBytes);
        var insideStart = content.IndexOf(InsideStart, StringComparison.Ordinal);
        var insideEnd = content.IndexOf(InsideEnd, StringComparison.Ordinal);
        if (insideStart < 0 || insideEnd <= insideStart)
        {
            return CreateDefaultMetadataComment(project);
        }

        var commentStart = content.LastIndexOf("<!--", insideStart, StringComparison.Ordinal);
        var commentEnd = content.IndexOf("-->", insideEnd, StringComparison.Ordinal);
        return commentStart < 0 || commentEnd < 0
            ? CreateDefaultMetadataComment(project)
            : content[commentStart..(commentEnd + "-->".Length)];
    }

    /// <summary>
    /// Builds one table per configured query. An empty or missing configuration returns an empty
    /// DataSet and skips the script data migration. When parameterSource is given, its parameter
    /// values are used, and the migration below may attach event handlers, expression bindings and
    /// a logo to it. Otherwise a report is loaded from the layout only for its parameters and is
    /// disposed on return.
    /// </summary>
    public static DataSet CreateDataSet(byte[] fileBytes, Project project, XtraReport? parameterSource = null)
    {
        var xml = GetDefinitionXml(fileBytes);
        var dataSet = new DataSet("SybeNixManagement") { Locale = CultureInfo.InvariantCulture };
        if (string.IsNullOrWhiteSpace(xml))
        {
            return dataSet;
        }

        // XmlResolver is null, so loading the configuration does not resolve external entities or
        // documents.
        var configuration = new XmlDocument { XmlResolver = null };
        configuration.LoadXml(xml);
        var dataSourceProfileId = configuration.DocumentElement?.GetAttribute("dataSourceProfileId");
        // The using declaration disposes only a report created here; using accepts a null value,
        // so nothing is disposed when the caller supplied the report.
        using var ownedReport = parameterSource is null ? new XtraReport() : null;
        var report = parameterSource ?? ownedReport!;
        if (parameterSource is null)
        {
            using var stream = new MemoryStream(GetLayoutBytes(fileBytes));
            report.LoadLayoutFromXml(stream, false);
        }

        foreach (XmlNode queryNode in configuration.SelectNodes("/configuration/queries/query") ?? EmptyNodes)
        {
            var name = queryNode.Attributes?["name"]?.Value?.Trim();
            var sql = queryNode.SelectSingleNode("sql")?.InnerText;
            // Queries without a trimmed name or without SQL text are skipped rather than failing
            // the whole DataSet.
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(sql))
            {
                continue;
            }

            var values = new List<KeyValuePair<string, object>>();
            // Each query gets its own values list, so parameter names restart at @ReportParameter0
            // for every query.
            var resolvedSql = ExpandParameters(report, sql, values);
            // A blank dataSourceProfileId sends the SQL to the project's DataQuerier with a
            // parameter collection built from the expanded values; any other id goes to
            // ReportDataSourceProfileStore with the plain name/value pairs.
            var table = string.IsNullOrWhiteSpace(dataSourceProfileId)
                ? project.DataQuerier.ExecuteTable(resolvedSql, CreateParameters(project, values))
                : ReportDataSourceProfileStore.ExecuteTable(dataSourceProfileId, resolvedSql, values);
            if (table is null)
            {
                continue;
            }

            // A DataTable can belong to only one DataSet, and adding one already owned elsewhere
            // throws, so such a table is copied first.
            if (table.DataSet is not null)
            {
                table = table.Copy();
            }

            // Duplicate query names do not collide: a second query named Orders becomes Orders_2.
            // Relations still look tables up by the plain query name, so they find the first one.
            table.TableName = CreateUniqueTableName(dataSet, name);
            dataSet.Tables.Add(table);
        }

        // Relations are added after all tables, so a relation may name queries in any order;
        // relations that do not fit are skipped.
        foreach (XmlNode relationNode in configuration.SelectNodes("/configuration/relations/relation") ?? EmptyNodes)
        {
            TryAddRelation(dataSet, relationNode);
        }

        // Runs last because it adds calculated columns to the finished tables. It throws when the
        // layout holds script bindings that match no known migration.
        ApplyRuntimeScriptDataMigration(dataSet, fileBytes, report);
        return dataSet;
    }

    /// <summary>
    /// Binds the DataSet to the report root and to every DetailReportBand at any depth. The
    /// isRootDataSourceNull flag clears only the root binding afterwards, so nested detail reports
    /// stay bound.
    /// </summary>
    public static void ApplyDataSource(XtraReport report, DataSet dataSet, byte[] fileBytes)
    {
        report.DataAdapter = null;
        report.DataSource = dataSet;
        foreach (var band in report.Bands.Cast<DevExpress.XtraReports.UI.Band>())
        {
            ApplyDataSourceToDetailReports(band, dataSet);
        }

        var xml = GetDefinitionXml(fileBytes);
        if (string.IsNullOrWhiteSpace(xml))
        {
            return;
        }

        var configuration = new XmlDocument { XmlResolver = null };
        configuration.LoadXml(xml);
        // Only a value that bool.TryParse reads as true, such as True or true, clears the root
        // binding; a missing or malformed attribute leaves it bound.
        if (bool.TryParse(configuration.DocumentElement?.GetAttribute("isRootDataSourceNull"), out var isNull) && isNull)
        {
            report.DataSource = null;
        }
    }

    /// <summary>
    /// Loads the stored layout as it is, scripts included; CreateRuntimeReport is the variant that
    /// removes the script elements first.
    /// </summary>
    public static XtraReport CreateReport(byte[] fileBytes)
    {
        var report = new XtraReport();
        using var stream = new MemoryStream(GetLayoutBytes(fileBytes));
        report.LoadLayoutFromXml(stream, false);
        return report;
    }

    /// <summary>
    /// Builds the starting configuration: the project's connection string, no profile, root data
    /// source kept, parameter input UI off, no queries or relations, and permissions granted only
    /// to the administrator role. It is wrapped in the same marker layout that GetDefinitionXml
    /// extracts.
    /// </summary>
    public static string CreateDefaultMetadataComment(Project project)
    {
        var configurationDocument = new XmlDocument();
        var configuration = configurationDocument.CreateElement("configuration");
        configuration.SetAttribute("connectionString", project.ConnectionString.ToString());
        configuration.SetAttribute("dataSourceProfileId", string.Empty);
        configuration.SetAttribute("isRootDataSourceNull", bool.FalseString);
        configuration.SetAttribute("showReportParametersInputUI", bool.FalseString);
        configurationDocument.AppendChild(configuration);
        configuration.AppendChild(configurationDocument.CreateElement("queries"));
        var permissions = configurationDocument.CreateElement("permissions");
        permissions.SetAttribute("allowEveryone", bool.FalseString);
        permissions.SetAttribute("canRoleAdministrator", bool.TrueString);
        configuration.AppendChild(permissions);
        configuration.AppendChild(configurationDocument.CreateElement("relations"));

        var options = new XmlWriterSettings { Indent = true, IndentChars = "    ", OmitXmlDeclaration = true, NewLineChars = Environment.NewLine };
        var builder = new StringBuilder();
        using (var xmlWriter = XmlWriter.Create(builder, options))
        {
            configurationDocument.Save(xmlWriter);
        }
        // The start marker directly follows the opener and the end marker directly precedes the
        // closer, so the trimmed text between the markers is exactly the serialized configuration
        // element.
        return $"<!-- {InsideStart}{Environment.NewLine}{Environment.NewLine}{builder}{Environment.NewLine}{InsideEnd} -->";
    }

    /// <summary>
    /// Returns the trimmed text between the first start marker and the first end marker. It returns
    /// null when either marker is missing or the end marker comes before the start marker.
    /// </summary>
    private static string? GetDefinitionXml(byte[] fileBytes)
    {
        var content = Decode(fileBytes);
        var insideStart = content.IndexOf(InsideStart, StringComparison.Ordinal);
        var insideEnd = content.IndexOf(InsideEnd, StringComparison.Ordinal);
        return insideStart >= 0 && insideEnd > insideStart
            ? content[(insideStart + InsideStart.Length)..insideEnd].Trim()
            : null;
    }

    /// <summary>
    /// Replaces each {{Name}}, and each '{{Name}}' or N'{{Name}}' with its quotes, by an SQL parameter that holds the value of the
    /// report parameter of that name (any case), or an empty text when the report has none.
    /// </summary>
    private static string ExpandParameters(XtraReport report, string sql, List<KeyValuePair<string, object>> values)
        => ReportParameterRegex().Replace(sql, match =>
        {
            // The lookup ignores case and takes the first match. Each match, even of a repeated
            // name, adds a new entry. So "a = {{Id}} OR b = N'{{Id}}'" becomes "a =
            // @ReportParameter0 OR b = @ReportParameter1", with two entries holding the same
            // value.
            var parameter = report.Parameters.Cast<Parameter>()
                .FirstOrDefault(x => string.Equals(x.Name, match.Groups["name"].Value, StringComparison.OrdinalIgnoreCase));
            var name = "@ReportParameter" + values.Count.ToString(CultureInfo.InvariantCulture);
            values.Add(new(name, parameter?.Value ?? string.Empty));
            return name;
        });

    /// <summary>
    /// Turns the name/value pairs into the project querier's own parameter objects, in the same
    /// order.
    /// </summary>
    private static Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCollection CreateParameters(Project project, List<KeyValuePair<string, object>> values)
        => project.DataQuerier.CreateParameterCollection(values.Select(x => project.DataQuerier.CreateParameter(x.Key, x.Value)).ToArray());

    /// <summary>
    /// Appends _2, _3 and so on until the name is free. For example, Q with Q and Q_2 already
    /// present gives Q_3.
    /// </summary>
    private static string CreateUniqueTableName(DataSet dataSet, string requestedName)
    {
        var tableName = requestedName;
        var suffix = 2;
        while (dataSet.Tables.Contains(tableName))
        {
            tableName = $"{requestedName}_{suffix++}";
        }
        return tableName;
    }

    /// <summary>
    /// Adds a relation only when it has a name, both tables exist, and both column lists are
    /// non-empty and of equal length. createConstraints is false, so no unique or foreign key
    /// constraints are created, and child rows without a matching parent are allowed.
    /// </summary>
    private static void TryAddRelation(DataSet dataSet, XmlNode relationNode)
    {
        var name = relationNode.Attributes?["name"]?.Value;
        var parentName = relationNode.Attributes?["parentQueryName"]?.Value;
        var childName = relationNode.Attributes?["childQueryName"]?.Value;
        // The string indexer returns null for a table name not in the DataSet; a missing attribute
        // is looked up as the empty name.
        var parentTable = dataSet.Tables[parentName ?? string.Empty];
        var childTable = dataSet.Tables[childName ?? string.Empty];
        if (string.IsNullOrWhiteSpace(name) || parentTable is null || childTable is null)
        {
            return;
        }

        var parentColumns = GetColumns(parentTable, relationNode.SelectNodes("parentColumns/parentColumn"));
        var childColumns = GetColumns(childTable, relationNode.SelectNodes("childColumns/childColumn"));
        // Unknown names are dropped before the lengths are compared. Parent columns A,B against
        // child columns X,Y with Y missing become two against one, and the relation is skipped
        // rather than pairing A with X alone.
        if (parentColumns.Length == 0 || parentColumns.Length != childColumns.Length)
        {
            return;
        }
        dataSet.Relations.Add(name, parentColumns, childColumns, false);
    }

    /// <summary>
    /// Recurses through nested detail reports; bands of any other type are neither changed nor
    /// descended into.
    /// </summary>
    private static void ApplyDataSourceToDetailReports(DevExpress.XtraReports.UI.Band band, DataSet dataSet)
    {
        if (band is not DevExpress.XtraReports.UI.DetailReportBand detailReport)
        {
            return;
        }

        detailReport.DataSource = dataSet;
        foreach (var child in detailReport.Bands.Cast<DevExpress.XtraReports.UI.Band>())
        {
            ApplyDataSourceToDetailReports(child, dataSet);
        }
    }

    /// <summary>
    /// Keeps only named entries that exist in the table, in document order, so positions pair
    /// parent and child columns one to one.
    /// </summary>
    private static DataColumn[] GetColumns(DataTable table, XmlNodeList? nodes)
        => nodes?.Cast<XmlNode>()
            .Select(x => x.Attributes?["name"]?.Value)
            .Where(x => !string.IsNullOrWhiteSpace(x) && table.Columns.Contains(x!))
            .Select(x => table.Columns[x!]!)
            .ToArray() ?? [];

    /// <summary>
    /// Drops a leading UTF-8 byte order mark so that the string starts with the actual content;
    /// bytes without the mark are decoded whole.
    /// </summary>
    private static string Decode(byte[] bytes)
    {
        var preambleLength = bytes.AsSpan().StartsWith(Encoding.UTF8.Preamble) ? Encoding.UTF8.Preamble.Length : 0;
        return Encoding.UTF8.GetString(bytes, preambleLength, bytes.Length - preambleLength);
    }

    /// <summary>
    /// A new empty document selects nothing, so this gives an empty list for loops where
    /// SelectNodes returned null. A fresh document is made on each use.
    /// </summary>
    private static XmlNodeList EmptyNodes => new XmlDocument().SelectNodes("/*")!;

    /// <summary>
    /// At each position the quoted form is tried first, so a quoted placeholder is replaced
    /// together with its quotes and optional N prefix. IgnoreCase lets a lowercase n prefix match
    /// too. The quoted name may not contain braces, while the plain form takes anything on the same
    /// line up to the first closing pair.
    /// </summary>
    [GeneratedRegex(@"N?'\{\{(?<name>[^{}]*?)\}\}'|\{\{(?<name>.*?)\}\}", RegexOptions.IgnoreCase)]
    private static partial Regex ReportParameterRegex();

    /// <summary>
    /// Reads the stored configuration, or the default one when the file has none. A configuration
    /// without a permissions element counts as open to everyone, while any flag that is missing or
    /// not a valid boolean reads as false. The default configuration has a permissions element with
    /// allowEveryone False, so it is not open to everyone.
    /// </summary>
    public static ProjectReportDesignerMetadata GetMetadata(byte[] fileBytes, Project project)
    {
        var document = LoadDefinitionDocument(fileBytes, project);
        var configuration = document.DocumentElement!;
        var permissions = configuration.SelectSingleNode("permissions");
        return new ProjectReportDesignerMetadata
        {
            DataSourceProfileId = configuration.GetAttribute("dataSourceProfileId"),
            ShowReportParametersInputUI = ReadBoolean(configuration, "showReportParametersInputUI"),
            PreCalculationAreas = configuration.GetAttribute("preCalculationAreas"),
            RuntimeScriptMigration = NullIfEmpty(configuration.GetAttribute(RuntimeScriptMigrationAttribute)),
            Permissions = new ProjectReportDesignerPermissions
            {
                AllowEveryone = permissions is null || ReadBoolean(permissions, "allowEveryone"),
                CanRoleAdministrator = ReadBoolean(permissions, "canRoleAdministrator"),
                CanRoleProjectManager = ReadBoolean(permissions, "canRoleProjectManager"),
                CanRoleReqManager = ReadBoolean(permissions, "canRoleReqManager"),
                CanRoleTestManager = ReadBoolean(permissions, "canRoleTestManager"),
                CanRoleTester = ReadBoolean(permissions, "canRoleTester"),
                NeedDirectPermissions = ReadBoolean(permissions, "needDirectPermissions")
            },
            Queries = ReadQueries(configuration),
            Relations = ReadRelations(configuration)
        };
    }

    /// <summary>
    /// Writes the edited metadata into the stored configuration and returns a complete comment
    /// ready for Combine. Root attributes not set here, such as isRootDataSourceNull, keep their
    /// stored values. The connection string is stored only when no profile is chosen. A blank
    /// migration name leaves the stored one in place, so this method never removes it.
    /// </summary>
    public static string UpdateMetadataComment(byte[] fileBytes, Project project, ProjectReportDesignerMetadata metadata)
    {
        var document = LoadDefinitionDocument(fileBytes, project);
        var configuration = document.DocumentElement!;
        configuration.SetAttribute("dataSourceProfileId", metadata.DataSourceProfileId);
        configuration.SetAttribute("connectionString", string.IsNullOrWhiteSpace(metadata.DataSourceProfileId) ? project.ConnectionString.ToString() : string.Empty);
        configuration.SetAttribute("preCalculationAreas", metadata.PreCalculationAreas);
        if (!string.IsNullOrWhiteSpace(metadata.RuntimeScriptMigration))
        {
            configuration.SetAttribute(RuntimeScriptMigrationAttribute, metadata.RuntimeScriptMigration);
        }
        configuration.SetAttribute("showReportParametersInputUI", metadata.ShowReportParametersInputUI.ToString(CultureInfo.InvariantCulture));
        // Each section is created when missing and then fully rebuilt, so entries dropped from the
        // metadata disappear from the file.
        ReplaceQueries(document, EnsureElement(document, configuration, "queries"), metadata.Queries);
        ReplacePermissions(EnsureElement(document, configuration, "permissions"), metadata.Permissions);
        ReplaceRelations(document, EnsureElement(document, configuration, "relations"), metadata.Relations);

        var options = new XmlWriterSettings
        {
            Indent = true,
            IndentChars = "    ",
            OmitXmlDeclaration = true,
            NewLineChars = Environment.NewLine
        };
        var builder = new StringBuilder();
        using (var xmlWriter = XmlWriter.Create(builder, options))
        {
            document.Save(xmlWriter);
        }
        return $"<!-- {InsideStart}{Environment.NewLine}{Environment.NewLine}{builder}{Environment.NewLine}{InsideEnd} -->";
    }

    /// <summary>
    /// Runs one SQL text the same way CreateDataSet runs a configured query, using the stored
    /// layout's parameter values. It returns the table directly, without renaming it or applying
    /// any migration. With no profile, a null result from the project querier becomes an empty
    /// table.
    /// </summary>
    public static DataTable ExecuteQuery(byte[] fileBytes, Project project, string? dataSourceProfileId, string sql)
    {
        using var report = new XtraReport();
        using (var stream = new MemoryStream(GetLayoutBytes(fileBytes)))
        {
            report.LoadLayoutFromXml(stream, false);
        }
        var values = new List<KeyValuePair<string, object>>();
        var resolvedSql = ExpandParameters(report, sql, values);
        return string.IsNullOrWhiteSpace(dataSourceProfileId)
            ? project.DataQuerier.ExecuteTable(resolvedSql, CreateParameters(project, values)) ?? new DataTable()
            : ReportDataSourceProfileStore.ExecuteTable(dataSourceProfileId, resolvedSql, values);
    }

    /// <summary>
    /// Falls back to the default configuration by extracting it from a freshly built default
    /// comment, so both paths go through the same marker parsing.
    /// </summary>
    private static XmlDocument LoadDefinitionDocument(byte[] fileBytes, Project project)
    {
        var document = new XmlDocument { XmlResolver = null };
        var xml = GetDefinitionXml(fileBytes);
        if (string.IsNullOrWhiteSpace(xml))
        {
            xml = GetDefinitionXml(Encoding.UTF8.GetBytes(CreateDefaultMetadataComment(project)))!;
        }
        document.LoadXml(xml);
        return document;
    }

    /// <summary>
    /// Returns every query element, including ones with an empty name or SQL, so an editor sees
    /// what is stored; blank entries are dropped only when writing back.
    /// </summary>
    private static List<ProjectReportDesignerQuery> ReadQueries(XmlElement configuration)
        => (configuration.SelectNodes("queries/query")?.Cast<XmlNode>() ?? [])
            .Select(x => new ProjectReportDesignerQuery
            {
                Name = x.Attributes?["name"]?.Value ?? string.Empty,
                Sql = x.SelectSingleNode("sql")?.InnerText ?? string.Empty
            })
            .ToList();

    /// <summary>
    /// Keeps relations whose names or query names are empty; only blank column names are filtered
    /// out.
    /// </summary>
    private static List<ProjectReportDesignerRelation> ReadRelations(XmlElement configuration)
        => (configuration.SelectNodes("relations/relation")?.Cast<XmlNode>() ?? [])
            .Select(x => new ProjectReportDesignerRelation
            {
                Name = x.Attributes?["name"]?.Value ?? string.Empty,
                ParentQueryName = x.Attributes?["parentQueryName"]?.Value ?? string.Empty,
                ChildQueryName = x.Attributes?["childQueryName"]?.Value ?? string.Empty,
                ParentColumnNames = ReadColumnNames(x, "parentColumns/parentColumn"),
                ChildColumnNames = ReadColumnNames(x, "childColumns/childColumn")
            })
            .ToList();

    private static List<string> ReadColumnNames(XmlNode relation, string xpath) =>
        (relation.SelectNodes(xpath)?.Cast<XmlNode>() ?? [])
        .Select(x => x.Attributes?["name"]?.Value)
        .Where(x => !string.IsNullOrWhiteSpace(x))
        .Cast<string>()
        .ToList();

    /// <summary>
    /// RemoveAll clears the container's children and attributes. Queries with a blank name or blank
    /// SQL are not written, and the rest are stored trimmed.
    /// </summary>
    private static void ReplaceQueries(XmlDocument document, XmlElement container, IEnumerable<ProjectReportDesignerQuery> queries)
    {
        container.RemoveAll();
        foreach (var query in queries.Where(x => !string.IsNullOrWhiteSpace(x.Name) && !string.IsNullOrWhiteSpace(x.Sql)))
        {
            var node = document.CreateElement("query");
            node.SetAttribute("name", query.Name.Trim());
            var sql = document.CreateElement("sql");
            sql.InnerText = query.Sql.Trim();
            node.AppendChild(sql);
            container.AppendChild(node);
        }
    }

    /// <summary>
    /// All seven flags are rewritten, so every permission is explicit after an update, even one
    /// that was missing before.
    /// </summary>
    private static void ReplacePermissions(XmlElement node, ProjectReportDesignerPermissions permissions)
    {
        node.RemoveAll();
        SetBoolean(node, "allowEveryone", permissions.AllowEveryone);
        SetBoolean(node, "canRoleAdministrator", permissions.CanRoleAdministrator);
        SetBoolean(node, "canRoleProjectManager", permissions.CanRoleProjectManager);
        SetBoolean(node, "canRoleReqManager", permissions.CanRoleReqManager);
        SetBoolean(node, "canRoleTestManager", permissions.CanRoleTestManager);
        SetBoolean(node, "canRoleTester", permissions.CanRoleTester);
        SetBoolean(node, "needDirectPermissions", permissions.NeedDirectPermissions);
    }

    /// <summary>
    /// Relations without a name are dropped. Query names are trimmed and written even when empty;
    /// CreateDataSet later skips any relation whose tables do not exist.
    /// </summary>
    private static void ReplaceRelations(XmlDocument document, XmlElement container, IEnumerable<ProjectReportDesignerRelation> relations)
    {
        container.RemoveAll();
        foreach (var relationItem in relations.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
        {
            var relation = document.CreateElement("relation");
            relation.SetAttribute("name", relationItem.Name.Trim());
            relation.SetAttribute("parentQueryName", relationItem.ParentQueryName.Trim());
            relation.SetAttribute("childQueryName", relationItem.ChildQueryName.Trim());
            AppendColumns(document, relation, "parentColumns", "parentColumn", relationItem.ParentColumnNames);
            AppendColumns(document, relation, "childColumns", "childColumn", relationItem.ChildColumnNames);
            container.AppendChild(relation);
        }
    }

    /// <summary>
    /// The container element is appended even when no names remain, so every written relation has
    /// both column lists.
    /// </summary>
    private static void AppendColumns(XmlDocument document, XmlElement relation, string containerName, string itemName, IEnumerable<string> names)
    {
        var container = document.CreateElement(containerName);
        foreach (var name in names.Where(x => !string.IsNullOrWhiteSpace(x)))
        {
            var item = document.CreateElement(itemName);
            item.SetAttribute("name", name.Trim());
            container.AppendChild(item);
        }
        relation.AppendChild(container);
    }

    /// <summary>
    /// Returns the first child element with that name, creating and appending one when there is
    /// none.
    /// </summary>
    private static XmlElement EnsureElement(XmlDocument document, XmlElement parent, string name)
    {
        if (parent.SelectSingleNode(name) is XmlElement existing)
        {
            return existing;
        }
        var element = document.CreateElement(name);
        parent.AppendChild(element);
        return element;
    }

    /// <summary>
    /// Only a value that bool.TryParse reads as true yields true; a null node, a missing attribute
    /// or any other text yields false.
    /// </summary>
    private static bool ReadBoolean(XmlNode? node, string attribute) =>
        bool.TryParse(node?.Attributes?[attribute]?.Value, out var value) && value;

    /// <summary>
    /// Writes True or False, which ReadBoolean reads back.
    /// </summary>
    private static void SetBoolean(XmlElement node, string attribute, bool value) =>
        node.SetAttribute(attribute, value.ToString(CultureInfo.InvariantCulture));

    private static string? NullIfEmpty(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>
    /// Builds a report from the layout with every Scripts element and every ScriptsSource attribute
    /// removed, so no embedded C# is loaded. It throws InvalidDataException when the script
    /// bindings match no known migration or contradict the stored migration name.
    /// </summary>
    public static XtraReport CreateRuntimeReport(byte[] fileBytes)
    {
        var document = new XmlDocument { XmlResolver = null };
        document.LoadXml(Decode(GetLayoutBytes(fileBytes)));
        MigrateRuntimeScriptLayout(document, fileBytes);
        var report = new XtraReport();
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(document.OuterXml));
        report.LoadLayoutFromXml(stream, false);
        return report;
    }

    /// <summary>
    /// ResolveRuntimeScriptMigration is called here only for its checks: it throws before anything
    /// is removed. When a Scripts element's grandparent is CalculatedFields, its parent, the
    /// calculated field itself, is removed whole. Any other Scripts element is removed on its own.
    /// </summary>
    private static void MigrateRuntimeScriptLayout(XmlDocument document, byte[] fileBytes)
    {
        var bindings = GetScriptBindings(document);
        ResolveRuntimeScriptMigration(bindings, fileBytes);
        if (bindings.Count > 0)
        {
            foreach (var scriptNode in GetScriptNodes(document))
            {
                var parent = scriptNode.ParentNode;
                if (string.Equals(parent?.ParentNode?.Name, "CalculatedFields", StringComparison.Ordinal))
                {
                    parent!.ParentNode!.RemoveChild(parent);
                }
                else
                {
                    parent?.RemoveChild(scriptNode);
                }
            }
        }
        // ScriptsSource attributes are stripped from every element, even when no script bindings
        // were found.
        foreach (XmlElement node in document.SelectNodes("//*[@ScriptsSource]") ?? EmptyNodes)
        {
            node.RemoveAttribute("ScriptsSource");
        }
    }

    /// <summary>
    /// Adds the precomputed columns and report changes for the resolved migration. Once None and
    /// the three named migrations are handled, only GarveliaResults remains, and the code below
    /// serves it. Tables are looked up by fixed names, and an absent table is skipped.
    /// </summary>
    internal static void ApplyRuntimeScriptDataMigration(DataSet dataSet, byte[] fileBytes, XtraReport report)
    {
        var document = new XmlDocument { XmlResolver = null };
        document.LoadXml(Decode(GetLayoutBytes(fileBytes)));
        var bindings = GetScriptBindings(document);
        var migration = ResolveRuntimeScriptMigration(bindings, fileBytes);
        if (migration == RuntimeScriptMigration.None)
        {
            return;
        }
        if (migration == RuntimeScriptMigration.TestRunResults)
        {
            ApplyTestRunResultsScriptMigration(dataSet, report);
            return;
        }

        if (migration == RuntimeScriptMigration.TestPlanHandout)
        {
            ApplyTestPlanHandoutScriptMigration(dataSet, report);
            return;
        }

        if (migration == RuntimeScriptMigration.TestContainerResultsChart)
        {
            ApplyTestContainerResultsChartScriptMigration(dataSet, report);
            return;
        }

        // Each column is filled from the rows present now. For example, CalcTestCaseName joins
        // TestCaseHeadingNumbers and TestCaseName with " - " and trims spaces and dashes, so a row
        // with only a name gives just the name. CalctestResultName uses a fixed fallback text when
        // TestResultName is empty.
        var table = dataSet.Tables["Table"];
        if (table is not null)
        {
            AddStringColumn(table, "calculatedField1", row => FormatHtml(ReadText(row, "Description")));
            AddStringColumn(table, "calcPrerequisites", row => FormatHtml(ReadText(row, "Prerequisites")));
            AddStringColumn(table, "calcTestSteps", row => FormatHtml(ReadText(row, "TestSteps")));
            AddStringColumn(table, "CalctestResultName", row => ValueOrFallback(row, "TestResultName", "(Kein Ergebnis)"));
            AddStringColumn(table, "CalcTestResultDescription", row => FormatHtml(ReadText(row, "TestResultDescription")));
            AddStringColumn(table, "CalcTestCaseName", row => (ReadText(row, "TestCaseHeadingNumbers") + " - " + ReadText(row, "TestCaseName")).Trim(' ', '-'));
            AddStringColumn(table, "CalcTestResult", row => FormatHtml(ReadText(row, "TestResult")));
            AddStringColumn(table, "CalcExpectedResults", row => FormatHtml(ReadText(row, "ExpectedResults")));
            AddStringColumn(table, "CalcEnvironment", row => FormatHtml(ReadText(row, "Environment")));
        }

        var attachmentsTable = dataSet.Tables["RunnableTestCaseVariantAttachments"];
        if (attachmentsTable is not null)
        {
            // A missing AttachmentsBaseFolderPath parameter gives an empty base path, which makes
            // every computed file path empty.
            var basePath = Convert.ToString(report.Parameters["AttachmentsBaseFolderPath"]?.Value) ?? string.Empty;
            AddStringColumn(attachmentsTable, "CalculatedFilePath", row => CreateAttachmentPath(basePath, row));
        }

        ApplyTestRunResultsLogo(report);
    }

    /// <summary>
    /// Returns the resolved migration's enum name, or null when none applies; it throws in the same
    /// cases as ResolveRuntimeScriptMigration.
    /// </summary>
    internal static string? GetRuntimeScriptMigrationName(byte[] fileBytes)
    {
        var document = new XmlDocument { XmlResolver = null };
        document.LoadXml(Decode(GetLayoutBytes(fileBytes)));
        var migration = ResolveRuntimeScriptMigration(GetScriptBindings(document), fileBytes);
        return migration == RuntimeScriptMigration.None ? null : migration.ToString();
    }

    /// <summary>
    /// Detects a migration from the layout's script bindings, then compares it with the stored
    /// name. Test order matters. Any non-empty subset of the GarveliaResults set wins first, so a
    /// layout with only the logo BeforePrint binding resolves to GarveliaResults. The other three
    /// need an exact set match. Unknown bindings throw, and a detected migration that differs from
    /// a stored one throws. With no bindings, the stored name, possibly None, is returned.
    /// </summary>
    private static RuntimeScriptMigration ResolveRuntimeScriptMigration(
        HashSet<string> bindings,
        byte[] fileBytes)
    {
        var detectedMigration = bindings.Count == 0
            ? (RuntimeScriptMigration?)RuntimeScriptMigration.None
            : bindings.IsSubsetOf(GarveliaResultReportScriptBindings)
                ? RuntimeScriptMigration.GarveliaResults
                : IsTestPlanHandoutScriptMigration(bindings)
                    ? RuntimeScriptMigration.TestPlanHandout
                : IsTestRunResultsScriptMigration(bindings)
                    ? RuntimeScriptMigration.TestRunResults
                : IsTestContainerResultsChartScriptMigration(bindings)
                    ? RuntimeScriptMigration.TestContainerResultsChart
                : (RuntimeScriptMigration?)null;
        if (bindings.Count > 0 && detectedMigration is null)
        {
            throw new InvalidDataException(
                "Der Bericht enthält eingebettete C#-Skripte ohne registrierte sichere Web-Migration.");
        }

        var persistedMigration = ReadPersistedRuntimeScriptMigration(fileBytes);
        // A conflict needs two real migrations that differ; a stored name that matches the
        // detection, or None on either side, passes.
        if (detectedMigration is not null and not RuntimeScriptMigration.None
            && persistedMigration != RuntimeScriptMigration.None
            && detectedMigration != persistedMigration)
        {
            throw new InvalidDataException(
                "Die registrierte Web-Migration des Berichts ist widersprüchlich.");
        }

        return detectedMigration is null or RuntimeScriptMigration.None
            ? persistedMigration
            : detectedMigration.Value;
    }

    /// <summary>
    /// Reads the stored name from the configuration's root attribute; no configuration or a blank
    /// attribute means None. Names are matched case-sensitively. An explicit None or an unknown
    /// name throws InvalidDataException instead of quietly turning the migration off.
    /// </summary>
    private static RuntimeScriptMigration ReadPersistedRuntimeScriptMigration(byte[] fileBytes)
    {
        var definitionXml = GetDefinitionXml(fileBytes);
        if (string.IsNullOrWhiteSpace(definitionXml))
        {
            return RuntimeScriptMigration.None;
        }

        var document = new XmlDocument { XmlResolver = null };
        document.LoadXml(definitionXml);
        var value = document.DocumentElement?.GetAttribute(RuntimeScriptMigrationAttribute);
        if (string.IsNullOrWhiteSpace(value))
        {
            return RuntimeScriptMigration.None;
        }

        return Enum.TryParse<RuntimeScriptMigration>(value, ignoreCase: false, out var migration)
               && migration != RuntimeScriptMigration.None
            ? migration
            : throw new InvalidDataException("Der Bericht verweist auf eine unbekannte Web-Migration.");
    }

    /// <summary>
    /// Each attribute of each Scripts element except Ref becomes one Name=Value entry. An element
    /// with OnBeforePrint="Detail1_BeforePrint" yields "OnBeforePrint=Detail1_BeforePrint". The set
    /// is ordinal and drops duplicates, so the same handler on two controls counts once.
    /// </summary>
    private static HashSet<string> GetScriptBindings(XmlDocument document) =>
        GetScriptNodes(document)
            .SelectMany(node => node.Attributes?.Cast<XmlAttribute>() ?? [])
            .Where(attribute => !string.Equals(attribute.Name, "Ref", StringComparison.Ordinal))
            .Select(attribute => attribute.Name + "=" + attribute.Value)
            .ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// Finds Scripts elements at any depth and returns them as an array, so callers can remove
    /// nodes while looping.
    /// </summary>
    private static XmlNode[] GetScriptNodes(XmlDocument document) =>
        document.SelectNodes("//Scripts")?.Cast<XmlNode>().ToArray() ?? [];

    /// <summary>
    /// Adds the column only when it is absent and fills it once from the rows present now; an
    /// existing column of that name keeps its values.
    /// </summary>
    private static void AddStringColumn(DataTable table, string name, Func<DataRow, string> valueFactory)
    {
        if (table.Columns.Contains(name))
        {
            return;
        }
        table.Columns.Add(name, typeof(string));
        foreach (DataRow row in table.Rows)
        {
            row[name] = valueFactory(row);
        }
    }

    /// <summary>
    /// Returns the fallback when the column is missing, DBNull or an empty string; whitespace
    /// counts as a value.
    /// </summary>
    private static string ValueOrFallback(DataRow row, string columnName, string fallback)
    {
        var value = ReadText(row, columnName);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// A missing column or DBNull reads as the empty string; other values go through
    /// Convert.ToString.
    /// </summary>
    private static string ReadText(DataRow row, string columnName) =>
        row.Table.Columns.Contains(columnName) && row[columnName] != DBNull.Value
            ? Convert.ToString(row[columnName]) ?? string.Empty
            : string.Empty;

    /// <summary>
    /// Turns any tag starting with &lt;br, such as &lt;br/&gt; or &lt;br /&gt;, into a newline. Two
    /// halving passes collapse runs of spaces, so two to four spaces become one. The result is
    /// wrapped in a small Arial font tag.
    /// </summary>
    private static string FormatHtml(string value)
    {
        value = Regex.Replace(value, "<br.*?>", Environment.NewLine, RegexOptions.Singleline);
        value = value.Replace("  ", " ", StringComparison.Ordinal);
        value = value.Replace("  ", " ", StringComparison.Ordinal);
        return "<font face=arial size=2>" + value + "</font>";
    }

    /// <summary>
    /// Combines the base path, RunnableTestCaseResultItems and the file name, but only for a bare
    /// file name. A FileName such as sub/a.png differs from its Path.GetFileName result and gives
    /// an empty path, as does a blank base path or blank name.
    /// </summary>
    private static string CreateAttachmentPath(string basePath, DataRow row)
    {
        var fileName = ReadText(row, "FileName");
        return string.IsNullOrWhiteSpace(basePath)
               || string.IsNullOrWhiteSpace(fileName)
               || !string.Equals(fileName, Path.GetFileName(fileName), StringComparison.Ordinal)
            ? string.Empty
            : Path.Combine(basePath, "RunnableTestCaseResultItems", fileName);
    }

    /// <summary>
    /// Exact match: the layout must carry all four bindings and no others.
    /// </summary>
    private static bool IsTestContainerResultsChartScriptMigration(HashSet<string> bindings) =>
        bindings.SetEquals(TestContainerResultsChartScriptBindings);

    /// <summary>
    /// Adds CalcDate to GridSource, sets the logo, and colours chart1's points from the data each
    /// time they are drawn.
    /// </summary>
    private static void ApplyTestContainerResultsChartScriptMigration(DataSet dataSet, XtraReport report)
    {
        if (dataSet.Tables["GridSource"] is { } table)
        {
            AddStringColumn(table, "CalcDate", row => FormatTestContainerResultDate(row["Date"]));
        }
        ApplyTestRunResultsLogo(report);
        if (report.FindControl("chart1", true) is DevExpress.XtraReports.UI.XRChart chart)
        {
            chart.CustomDrawSeriesPoint += ApplyTestContainerResultColor;
        }
    }

    /// <summary>
    /// A value that is not a DateTime, including DBNull, gives an empty string, and the default
    /// DateTime gives a dash. Otherwise the format gives day and month without leading zeros, a
    /// four-digit year and 24-hour time. The slash becomes the current culture's date separator.
    /// </summary>
    private static string FormatTestContainerResultDate(object? value) =>
        value is not DateTime date
            ? string.Empty
            : date == default ? "-" : date.ToString("d/M/yyyy HH:mm", CultureInfo.CurrentCulture);

    /// <summary>
    /// Fetches GridSource from the report's DataSource when each point is drawn and matches the
    /// point's argument against TestResultName with a culture-sensitive comparison. That row's
    /// ColorCode is used. If the data or either column is missing, the point keeps its default
    /// colour; if no row matches, it is drawn in Lavender.
    /// </summary>
    private static void ApplyTestContainerResultColor(
        object sender,
        DevExpress.XtraCharts.CustomDrawSeriesPointEventArgs e)
    {
        if (sender is not DevExpress.XtraReports.UI.XRChart chart
            || chart.Report?.DataSource is not DataSet dataSet
            || dataSet.Tables["GridSource"] is not { } table
            || !table.Columns.Contains("TestResultName")
            || !table.Columns.Contains("ColorCode"))
        {
            return;
        }

        var resultName = Convert.ToString(e.SeriesPoint.Argument) ?? string.Empty;
        var row = table.Rows.Cast<DataRow>().FirstOrDefault(candidate =>
            string.Equals(ReadText(candidate, "TestResultName"), resultName, StringComparison.CurrentCulture));
        e.SeriesDrawOptions.Color = ParseTestContainerResultColor(row is null ? string.Empty : ReadText(row, "ColorCode"));
    }

    /// <summary>
    /// Blank text or Empty in any case gives Lavender. Other text goes to ColorTranslator.FromHtml,
    /// which accepts forms such as #FF0000 or a colour name, and any exception from it also gives
    /// Lavender.
    /// </summary>
    private static System.Drawing.Color ParseTestContainerResultColor(string value)
    {
        if (string.IsNullOrWhiteSpace(value) || string.Equals(value, "Empty", StringComparison.OrdinalIgnoreCase))
        {
            return System.Drawing.Color.Lavender;
        }
        try
        {
            return System.Drawing.ColorTranslator.FromHtml(value.Trim());
        }
        catch (Exception)
        {
            return System.Drawing.Color.Lavender;
        }
    }

    /// <summary>
    /// Accepts exactly one of two fixed sets; the second holds only six GetValue bindings.
    /// </summary>
    private static bool IsTestPlanHandoutScriptMigration(HashSet<string> bindings) =>
        bindings.SetEquals(TestPlanHandoutScriptBindings)
        || bindings.SetEquals(TestPlanHandoutEnglishScriptBindings);

    /// <summary>
    /// Reuses the TestRunResults column builder, so both migrations produce the same Calc columns
    /// and header flags on Table.
    /// </summary>
    private static void ApplyTestPlanHandoutScriptMigration(DataSet dataSet, XtraReport report)
    {
        if (dataSet.Tables["Table"] is { } table)
        {
            AddTestRunResultsColumns(table, report);
        }
        ConfigureTestPlanHandoutReport(report);
    }

    /// <summary>
    /// The row layout handler is attached only when the Detail band and all three controls are
    /// found. The detail height is captured once, before printing, so each row starts from the
    /// designed height rather than the height left by the previous row.
    /// </summary>
    private static void ConfigureTestPlanHandoutReport(XtraReport report)
    {
        ApplyTestRunResultsLogo(report);
        if (FindBand<DevExpress.XtraReports.UI.DetailBand>(report, "Detail") is { } detail
            && report.FindControl("label5", true) is DevExpress.XtraReports.UI.XRLabel parentLabel
            && report.FindControl("label10", true) is DevExpress.XtraReports.UI.XRLabel unitLabel
            && report.FindControl("table1", true) is DevExpress.XtraReports.UI.XRTable contentTable)
        {
            var originalHeight = detail.HeightF;
            detail.BeforePrint += (_, _) => ArrangeTestPlanHandoutRow(report, detail, parentLabel, unitLabel, contentTable, originalHeight);
        }

        if (FindBand<DevExpress.XtraReports.UI.DetailBand>(report, "Detail1") is { } quickDetail)
        {
            quickDetail.BeforePrint += RenderQuickResultsTable;
        }
        if (FindBand<DevExpress.XtraReports.UI.DetailReportBand>(report, "DetailReportQuicks") is { } quickReport)
        {
            quickReport.BeforePrint += SetQuickResultsVisibility;
        }
    }

    /// <summary>
    /// Stacks the visible headers above the content in steps of 30 starting at 10. Parent hidden
    /// and unit shown puts the unit at 10, the table at 40, and the height 30 below the original.
    /// Both hidden puts the table at 10 and the height 60 below the original, never under 1.
    /// </summary>
    private static void ArrangeTestPlanHandoutRow(
        XtraReport report,
        DevExpress.XtraReports.UI.DetailBand detail,
        DevExpress.XtraReports.UI.XRLabel parentLabel,
        DevExpress.XtraReports.UI.XRLabel unitLabel,
        DevExpress.XtraReports.UI.XRTable contentTable,
        float originalHeight)
    {
        var showParentHeader = ReadCurrentBoolean(report, "ShowParentHeader");
        var showTestUnitHeader = ReadCurrentBoolean(report, "ShowTestUnitHeader");
        parentLabel.Visible = showParentHeader;
        unitLabel.Visible = showTestUnitHeader;
        parentLabel.TopF = 10f;
        unitLabel.TopF = showParentHeader ? 40f : 10f;
        contentTable.TopF = 10f + (showParentHeader ? 30f : 0f) + (showTestUnitHeader ? 30f : 0f);
        detail.HeightF = Math.Max(1f, originalHeight - (showParentHeader ? 0f : 30f) - (showTestUnitHeader ? 0f : 30f));
    }

    /// <summary>
    /// Reads a column of the current row; a null value or DBNull counts as false.
    /// </summary>
    private static bool ReadCurrentBoolean(XtraReport report, string columnName)
    {
        var value = report.GetCurrentColumnValue(columnName);
        return value is not null and not DBNull && Convert.ToBoolean(value);
    }

    /// <summary>
    /// Matches the base set plus exactly one detail print binding, either Detail1 or Detail2, so
    /// the layout must have fourteen bindings. A set with both or neither fails.
    /// </summary>
    private static bool IsTestRunResultsScriptMigration(HashSet<string> bindings)
    {
        var quickBindings = new HashSet<string>(TestRunResultsScriptBindings, StringComparer.Ordinal)
        {
            "OnBeforePrint=Detail1_BeforePrint"
        };
        if (bindings.SetEquals(quickBindings))
        {
            return true;
        }

        quickBindings.Remove("OnBeforePrint=Detail1_BeforePrint");
        quickBindings.Add("OnBeforePrint=Detail2_BeforePrint");
        return bindings.SetEquals(quickBindings);
    }

    /// <summary>
    /// Fills Table's Calc columns and header flags, adds attachment paths, and configures the
    /// report only once per report instance.
    /// </summary>
    private static void ApplyTestRunResultsScriptMigration(DataSet dataSet, XtraReport report)
    {
        if (dataSet.Tables["Table"] is { } table)
        {
            AddTestRunResultsColumns(table, report);
        }
        if (dataSet.Tables["RunnableTestCaseVariantAttachments"] is { } attachments)
        {
            var basePath = ReadReportParameter(report, "AttachmentsBaseFolderPath");
            AddStringColumn(attachments, "CalculatedFilePath", row => CreateAttachmentPath(basePath, row));
        }
        ConfigureTestRunResultsReport(report);
    }

    /// <summary>
    /// Unlike AddStringColumn, existing columns are kept but always overwritten. Header flags
    /// depend on row order. A parent heading shows only on the first row where it appears anywhere
    /// in the table. A unit heading shows only on its first row, and only if the same text was not
    /// already a parent heading. Two identical rows give all three flags true on the first row and
    /// false on the second.
    /// </summary>
    private static void AddTestRunResultsColumns(DataTable table, XtraReport report)
    {
        EnsureColumn(table, "CalcTestUnitName", typeof(string));
        EnsureColumn(table, "CalcTestCaseName", typeof(string));
        EnsureColumn(table, "CalcRowNumber", typeof(string));
        EnsureColumn(table, "CalcTestResult", typeof(string));
        EnsureColumn(table, "CalcTestResultName", typeof(string));
        EnsureColumn(table, "CalcExpectedResults", typeof(string));
        EnsureColumn(table, "CalcTestSteps", typeof(string));
        EnsureColumn(table, "CalcPrerequisites", typeof(string));
        EnsureColumn(table, "CalcParentTitle", typeof(string));
        EnsureColumn(table, "CalcOrder", typeof(string));
        EnsureColumn(table, "ShowParentHeader", typeof(bool));
        EnsureColumn(table, "ShowTestUnitHeader", typeof(bool));
        EnsureColumn(table, "ShowHeaderSpacer", typeof(bool));

        var renderedParentHeaders = new HashSet<string>(StringComparer.Ordinal);
        var renderedTestUnitHeaders = new HashSet<string>(StringComparer.Ordinal);
        foreach (DataRow row in table.Rows)
        {
            var parentHeading = CreateHeading(row, "ParentHeadingNumbers", "ParentTitle");
            var isFirstParent = renderedParentHeaders.Add(parentHeading);
            var testUnitHeading = CreateHeading(row, "TestUnitHeadingNumbers", "TestUnitName");
            // Short-circuiting matters here: a unit heading that equals a parent heading is never
            // recorded in the unit set.
            var isFirstTestUnit = !renderedParentHeaders.Contains(testUnitHeading) && renderedTestUnitHeaders.Add(testUnitHeading);
            row["CalcParentTitle"] = parentHeading;
            row["CalcTestUnitName"] = testUnitHeading;
            row["CalcTestCaseName"] = CreateHeading(row, "TestCaseHeadingNumbers", "TestCaseName");
            // CalcRowNumber is always empty.
            row["CalcRowNumber"] = string.Empty;
            // Inline image placeholders in the result item description resolve to the
            // PlannedTestCaseResultItem folder, while those in the variant texts below resolve to
            // TestCaseVariant.
            row["CalcTestResult"] = FormatTestRunResultsHtml(ReadText(row, "RunnableTestCaseResultItemDescription"), report, "PlannedTestCaseResultItem");
            row["CalcTestResultName"] = FormatTestRunResultsHtml(ValueOrFallback(row, "TestResultName", "(Kein Ergebnis)"), report, "TestCaseVariant");
            row["CalcExpectedResults"] = FormatTestRunResultsHtml(ReadText(row, "ExpectedResults"), report, "TestCaseVariant");
            row["CalcTestSteps"] = FormatTestRunResultsHtml(ReadText(row, "TestSteps"), report, "TestCaseVariant");
            row["CalcPrerequisites"] = FormatTestRunResultsHtml(ReadText(row, "Prerequisites"), report, "TestCaseVariant");
            // Padded heading numbers make plain string sorting follow numeric order.
            row["CalcOrder"] = CreateSortableHeading(ReadText(row, "TestCaseHeadingNumbers"));
            row["ShowParentHeader"] = isFirstParent;
            row["ShowTestUnitHeader"] = isFirstTestUnit;
            row["ShowHeaderSpacer"] = isFirstParent || isFirstTestUnit;
        }
    }

    private static string FormatTestRunResultsHtml(string value, XtraReport report, string folderName)
        => FormatTestRunResultsInlineImages(FormatTestRunResultsHtmlValue(value), report, folderName);

    /// <summary>
    /// Beyond FormatHtml's steps, it removes empty paragraphs and strips every leading &lt;p&gt;
    /// and trailing &lt;/p&gt;. So "&lt;p&gt;Step one&lt;/p&gt;" becomes "Step one" inside a
    /// zero-margin div with a Segoe UI font tag. An empty input still yields the wrapper.
    /// </summary>
    private static string FormatTestRunResultsHtmlValue(string value)
    {
        value = Regex.Replace(value, "<br.*?>", Environment.NewLine, RegexOptions.Singleline);
        value = value.Replace("  ", " ", StringComparison.Ordinal);
        value = value.Replace("  ", " ", StringComparison.Ordinal);
        value = value.Replace("<p> </p>", string.Empty, StringComparison.Ordinal);
        value = value.Replace("<p></p>", string.Empty, StringComparison.Ordinal).Trim();
        while (value.StartsWith("<p>", StringComparison.Ordinal))
        {
            value = value[3..].Trim();
        }
        while (value.EndsWith("</p>", StringComparison.Ordinal))
        {
            value = value[..^4].Trim();
        }
        return "<div style='margin-top:0;margin-bottom:0;padding-top:0;padding-bottom:0'><font face='Segoe UI' size=2>" + value + "</font></div>";
    }

    private static string FormatTestRunResultsInlineImages(string value, XtraReport report, string folderName)
    {
        // Trailing backslashes are trimmed, so joining with the folder name gives exactly one
        // separator.
        var baseFolder = ReadReportParameter(report, "InlineImagesBaseFolderPath").TrimEnd('\\');
        var baseUrl = ReadReportParameter(report, "InlineImagesBaseUrl");
        var imageUrlBase = $"{baseUrl}?width={TestRunResultsMaxImageWidth}&height=10000&path=";

        value = value.Replace("http://pseudo-image-folder-path/", $"{imageUrlBase}{baseFolder}\\{folderName}\\", StringComparison.Ordinal);
        value = value.Replace("src=\"file://", "src=\"" + imageUrlBase + "file://", StringComparison.Ordinal);
        return Regex.Replace(value, "<img src=\"(.*?)\"", match => match.Groups[1].Value.Trim().StartsWith("data:image", StringComparison.OrdinalIgnoreCase)
            ? $"<img width=\"{TestRunResultsMaxImageWidth}\" src=\"{match.Groups[1].Value}\""
            : match.Value, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// A missing parameter or a null value reads as empty.
    /// </summary>
    private static string ReadReportParameter(XtraReport report, string name)
        => Convert.ToString(report.Parameters[name]?.Value) ?? string.Empty;

    /// <summary>
    /// Joins number and name with " - " and trims spaces and dashes from both ends. So 1.2 with an
    /// empty name gives 1.2, an empty number gives just the name, and both empty give an empty
    /// string.
    /// </summary>
    private static string CreateHeading(DataRow row, string numberColumn, string nameColumn)
        => (ReadText(row, numberColumn) + " - " + ReadText(row, nameColumn)).Trim(' ', '-');

    /// <summary>
    /// Pads each dot-separated part to eight characters. So 1.10 becomes 00000001.00000010 and
    /// sorts after 1.9, which becomes 00000001.00000009. Parts longer than eight characters stay as
    /// they are.
    /// </summary>
    private static string CreateSortableHeading(string value)
        => string.Join(".", value.Split('.').Select(part => part.PadLeft(8, '0')));

    /// <summary>
    /// Keeps an existing column unchanged even if its type differs.
    /// </summary>
    private static void EnsureColumn(DataTable table, string name, Type type)
    {
        if (!table.Columns.Contains(name))
        {
            table.Columns.Add(name, type);
        }
    }

    /// <summary>
    /// Binding set of the GarveliaResults migration. Unlike the other sets, it is matched as a
    /// superset, so a layout using any part of it qualifies.
    /// </summary>
    private static readonly HashSet<string> GarveliaResultReportScriptBindings = new(StringComparer.Ordinal)
    {
        "OnGetValue=calculatedField1_GetValue",
        "OnGetValue=calcPrerequest_GetValue",
        "OnGetValue=calcTestSteps_GetValue",
        "OnGetValue=CalcTestResultName_GetValue",
        "OnGetValue=CalcTestResultDescription_GetValue",
        "OnGetValue=CalcTestCaseName_GetValue",
        "OnGetValue=CalcTestResult_GetValue",
        "OnGetValue=CalcExpectedResults_GetValue",
        "OnGetValue=CalculatedFilePath_GetValue",
        "OnGetValue=CalcEnvironment_GetValue",
        "OnBeforePrint=headerLogoPictureBox_BeforePrint"
    };

    /// <summary>
    /// Exact binding set of the chart migration.
    /// </summary>
    private static readonly HashSet<string> TestContainerResultsChartScriptBindings = new(StringComparer.Ordinal)
    {
        "OnGetValue=CalcDate_GetValue",
        "OnBeforePrint=PageHeader_BeforePrint",
        "OnCustomDrawSeriesPoint=xrChart1_CustomDrawSeriesPoint",
        "OnBeforePrint=headerLogoPictureBox_BeforePrint"
    };

    /// <summary>
    /// First of the two handout sets; the layout must equal one of them exactly.
    /// </summary>
    private static readonly HashSet<string> TestPlanHandoutScriptBindings = new(StringComparer.Ordinal)
    {
        "OnGetValue=CalcPrerequisites_GetValue",
        "OnGetValue=CalcTestSteps_GetValue",
        "OnGetValue=CalcExpectedResults_GetValue",
        "OnGetValue=CalcRowNumber_GetValue",
        "OnGetValue=CalcTestCaseName_GetValue",
        "OnGetValue=CalcTestUnitName_GetValue",
        "OnGetValue=CalcParentTitle_GetValue",
        "OnAfterPrint=Detail_AfterPrint",
        "OnBeforePrint=headerLogoPictureBox_BeforePrint",
        "OnBeforePrint=Detail1_BeforePrint"
    };
    private static readonly HashSet<string> TestPlanHandoutEnglishScriptBindings = new(StringComparer.Ordinal)
    {
        "OnGetValue=CalcPrerequisites_GetValue",
        "OnGetValue=CalcTestSteps_GetValue",
        "OnGetValue=CalcExpectedResults_GetValue",
        "OnGetValue=CalcRowNumber_GetValue",
        "OnGetValue=CalcTestCaseName_GetValue",
        "OnGetValue=CalcTestUnitName_GetValue"
    };

    /// <summary>
    /// Base set for TestRunResults; IsTestRunResultsScriptMigration adds one detail print binding
    /// before comparing.
    /// </summary>
    private static readonly HashSet<string> TestRunResultsScriptBindings = new(StringComparer.Ordinal)
    {
        "OnGetValue=CalcTestUnitName_GetValue",
        "OnGetValue=CalcTestCaseName_GetValue",
        "OnGetValue=CalcRowNumber_GetValue",
        "OnGetValue=CalcTestResult_GetValue",
        "OnGetValue=CalcTestResultName_GetValue",
        "OnGetValue=CalcExpectedResults_GetValue",
        "OnGetValue=CalcTestSteps_GetValue",
        "OnGetValue=CalcPrerequisites_GetValue",
        "OnGetValue=CalculatedFilePath_GetValue",
        "OnGetValue=CalcParentTitle_GetValue",
        "OnGetValue=CalcOrder_GetValue",
        "OnBeforePrint=headerLogoPictureBox_BeforePrint",
        "OnBeforePrint=DetailReportQuicks_BeforePrint"
    };

    /// <summary>
    /// Remembers which reports were already configured, so handlers and bindings are added once per
    /// report. The table holds its keys weakly, so an entry does not keep a report alive.
    /// </summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<XtraReport, object> ConfiguredTestRunResultsReports = new();

    /// <summary>
    /// Marks the report before configuring it; a second call for the same instance returns at once,
    /// so handlers are not attached twice.
    /// </summary>
    private static void ConfigureTestRunResultsReport(XtraReport report)
    {
        if (ConfiguredTestRunResultsReports.TryGetValue(report, out _))
        {
            return;
        }
        ConfiguredTestRunResultsReports.Add(report, new object());

        // The three table rows take their visibility from the flag columns computed in
        // AddTestRunResultsColumns for each row.
        AddVisibilityExpression(report, "tableRow12", "ShowParentHeader");
        AddVisibilityExpression(report, "tableRow11", "ShowTestUnitHeader");
        AddVisibilityExpression(report, "tableRow10", "ShowHeaderSpacer");
        ApplyTestRunResultsLogo(report);
        // Detail1 is preferred, and Detail2 is used only when no Detail1 band exists; these are
        // the two detail bindings accepted for this migration.
        if ((FindBand<DevExpress.XtraReports.UI.DetailBand>(report, "Detail1")
            ?? FindBand<DevExpress.XtraReports.UI.DetailBand>(report, "Detail2")) is { } detail)
        {
            detail.BeforePrint += RenderQuickResultsTable;
        }
        if (FindBand<DevExpress.XtraReports.UI.DetailReportBand>(report, "DetailReportQuicks") is { } quickResults)
        {
            quickResults.BeforePrint += SetQuickResultsVisibility;
        }
    }

    /// <summary>
    /// Adds a BeforePrint expression of the form [column] for Visible, unless the control is
    /// missing or already has a Visible binding; a binding defined in the layout is kept.
    /// </summary>
    private static void AddVisibilityExpression(XtraReport report, string controlName, string columnName)
    {
        var control = report.FindControl(controlName, true);
        if (control is null || control.ExpressionBindings.Any(binding => string.Equals(binding.PropertyName, "Visible", StringComparison.Ordinal)))
        {
            return;
        }
        control.ExpressionBindings.Add(new DevExpress.XtraReports.UI.ExpressionBinding("BeforePrint", "Visible", "[" + columnName + "]"));
    }

    /// <summary>
    /// Loads the logo from the base64 LogoImageBase64 parameter; a missing control or a blank
    /// parameter leaves the layout's image as it is.
    /// </summary>
    private static void ApplyTestRunResultsLogo(XtraReport report)
    {
        if (report.FindControl("headerLogoPictureBox", true) is not DevExpress.XtraReports.UI.XRPictureBox logoPictureBox)
        {
            return;
        }

        var logoImageBase64 = ReadReportParameter(report, "LogoImageBase64");
        if (string.IsNullOrWhiteSpace(logoImageBase64))
        {
            return;
        }

        try
        {
            using var logoStream = new MemoryStream(Convert.FromBase64String(logoImageBase64));
            using var source = System.Drawing.Image.FromStream(logoStream);
            // Image.FromStream needs its stream for the image's lifetime, so the image is copied
            // into a new Bitmap before the stream and the source are disposed.
            logoPictureBox.Image = new System.Drawing.Bitmap(source);
        }
        catch (Exception exception) when (exception is ArgumentException or FormatException)
        {
            // Invalid logo data must not break report generation.
        }
    }

    /// <summary>
    /// Runs before each detail row prints. It removes the table built for the previous row and
    /// parses the current row's ValueMemo as a DataTable. If there is one, it builds a bordered
    /// table with a header row of column names and one row per data row. Without the removal,
    /// tables from earlier rows would stack up in the band.
    /// </summary>
    private static void RenderQuickResultsTable(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (sender is not DevExpress.XtraReports.UI.DetailBand detail)
        {
            return;
        }
        RemoveGeneratedQuickResultsTable(detail);
        if (ReadCurrentQuickResultsTable(detail) is not { } table)
        {
            return;
        }

        var xrTable = new DevExpress.XtraReports.UI.XRTable
        {
            Name = GeneratedQuickResultsTableName,
            Borders = DevExpress.XtraPrinting.BorderSide.All,
            CanGrow = true
        };
        xrTable.BeginInit();
        xrTable.Rows.Add(CreateQuickResultsHeaderRow(table));
        foreach (DataRow row in table.Rows)
        {
            xrTable.Rows.Add(CreateQuickResultsDataRow(row));
        }
        // The width is set only when the table prints, from the report's page size and margins.
        xrTable.BeforePrint += StretchQuickResultsTable;
        xrTable.AdjustSize();
        xrTable.EndInit();
        detail.Controls.Add(xrTable);
    }

    /// <summary>
    /// Header cells show the column names, centred on a light grey background.
    /// </summary>
    private static DevExpress.XtraReports.UI.XRTableRow CreateQuickResultsHeaderRow(DataTable table)
    {
        var row = new DevExpress.XtraReports.UI.XRTableRow
        {
            CanGrow = true
        };
        foreach (DataColumn column in table.Columns)
        {
            row.Cells.Add(new DevExpress.XtraReports.UI.XRTableCell
            {
                Text = column.ColumnName,
                BackColor = System.Drawing.Color.WhiteSmoke,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
            });
        }
        return row;
    }

    /// <summary>
    /// Each value goes into a rich text control inside a cell with 2-unit padding at 96 DPI, placed
    /// at the padding offset. The value is rendered as HTML after the same cleanup as the other
    /// result texts.
    /// </summary>
    private static DevExpress.XtraReports.UI.XRTableRow CreateQuickResultsDataRow(DataRow dataRow)
    {
        var row = new DevExpress.XtraReports.UI.XRTableRow
        {
            CanGrow = true
        };
        foreach (var value in dataRow.ItemArray)
        {
            var padding = 2F;
            var cell = new DevExpress.XtraReports.UI.XRTableCell
            {
                CanGrow = true,
                Padding = new DevExpress.XtraPrinting.PaddingInfo(padding, padding, padding, padding, 96F)
            };
            var richText = new DevExpress.XtraReports.UI.XRRichText
            {
                CanGrow = true,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                Html = FormatTestRunResultsQuickValue(value),
                LocationF = new DevExpress.Utils.PointFloat(cell.Padding.Left, cell.Padding.Top)
            };
            cell.Controls.Add(richText);
            row.Cells.Add(cell);
        }
        return row;
    }

    /// <summary>
    /// Null and DBNull become empty text, which still yields the formatting wrapper.
    /// </summary>
    private static string FormatTestRunResultsQuickValue(object? value)
    {
        var text = value is not null and not DBNull ? Convert.ToString(value) ?? string.Empty : string.Empty;
        return FormatTestRunResultsHtmlValue(text);
    }

    /// <summary>
    /// Moves the table to the band's top-left corner and sets its width to page width minus left
    /// and right margins; a width of 850 with margins of 100 each gives 650.
    /// </summary>
    private static void StretchQuickResultsTable(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (sender is not DevExpress.XtraReports.UI.XRTable table || table.Report is not DevExpress.XtraReports.UI.XtraReport report)
        {
            return;
        }
        table.LocationF = new DevExpress.Utils.PointFloat(0F, 0F);
        table.WidthF = report.PageWidth - report.Margins.Left - report.Margins.Right;
    }

    /// <summary>
    /// Hides the quick results detail report when the current row has no quick table or an empty
    /// one. A null table makes the comparison false, so it also hides.
    /// </summary>
    private static void SetQuickResultsVisibility(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (sender is DevExpress.XtraReports.UI.DetailReportBand detailReport)
        {
            var table = ReadCurrentQuickResultsTable(detailReport);
            detailReport.Visible = table?.Rows.Count > 0;
        }
    }

    /// <summary>
    /// Reads ValueMemo from the current row of the report that owns the control; null, DBNull or
    /// blank text means no table. The XML is read through DataTable's IXmlSerializable
    /// implementation, with DTD processing prohibited and no resolver.
    /// </summary>
    private static DataTable? ReadCurrentQuickResultsTable(DevExpress.XtraReports.UI.XRControl control)
    {
        var value = control.Report.GetCurrentColumnValue("ValueMemo");
        var xml = value is null or DBNull ? null : Convert.ToString(value);
        if (string.IsNullOrWhiteSpace(xml))
        {
            return null;
        }
        using var textReader = new StringReader(xml);
        using var xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
        var table = new DataTable("MyTable");
        ((System.Xml.Serialization.IXmlSerializable)table).ReadXml(xmlReader);
        return table;
    }

    /// <summary>
    /// Removes only the first control with the generated name; one is added per print, so removing
    /// one is enough.
    /// </summary>
    private static void RemoveGeneratedQuickResultsTable(DevExpress.XtraReports.UI.DetailBand detail)
    {
        if (detail.Controls.Cast<DevExpress.XtraReports.UI.XRControl>()
            .FirstOrDefault(control => string.Equals(control.Name, GeneratedQuickResultsTableName, StringComparison.Ordinal)) is { } generated)
        {
            detail.Controls.Remove(generated);
        }
    }

    /// <summary>
    /// Searches depth-first, including nested detail reports, and returns the first band of the
    /// given type whose name matches exactly, or null.
    /// </summary>
    private static TBand? FindBand<TBand>(XtraReport report, string name) where TBand : DevExpress.XtraReports.UI.Band =>
        EnumerateBands(report.Bands.Cast<DevExpress.XtraReports.UI.Band>())
            .OfType<TBand>()
            .FirstOrDefault(band => string.Equals(band.Name, name, StringComparison.Ordinal));

    /// <summary>
    /// Yields each band before the bands of any detail report it contains.
    /// </summary>
    private static IEnumerable<DevExpress.XtraReports.UI.Band> EnumerateBands(IEnumerable<DevExpress.XtraReports.UI.Band> bands)
    {
        foreach (var band in bands)
        {
            yield return band;
            if (band is DevExpress.XtraReports.UI.DetailReportBand detailReport)
            {
                foreach (var child in EnumerateBands(detailReport.Bands.Cast<DevExpress.XtraReports.UI.Band>()))
                {
                    yield return child;
                }
            }
        }
    }

    /// <summary>
    /// Migrations a report can resolve to; None means no script bindings and no stored name. Stored
    /// names are parsed against these member names case-sensitively.
    /// </summary>
    private enum RuntimeScriptMigration
    {
        None,
        GarveliaResults,
        TestPlanHandout,
        TestRunResults,
        TestContainerResultsChart
    }
}
