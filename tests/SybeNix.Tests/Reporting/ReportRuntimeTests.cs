/*
 * Tests ReportFileProcessor on a report file built per test: a VistaDB database of test cases and
 * runs in a temp folder, and an XML layout with a Skip parameter followed by a definition comment.
 * That comment names the connection, two queries, a relation and role permissions.
 * ParseAndApplyDataSource reads it, runs the queries and sets the report's DataSource to a
 * DataSet, calling the given callback for another connection when one fails.
 * AppendDataSourceToReportXmlFile writes the definition back after a saved layout.
 */
using System.Data;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using SybeNix.ReportRuntime.Code;
using VistaDB.Provider;
using Xunit;

namespace SybeNix.Tests.Reporting;

public class ReportRuntimeTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("reporting-").FullName;
    readonly string _connectionString;
    readonly string _reportPath;

    public ReportRuntimeTests()
    {
        var database = Path.Combine(_folder, "SybeNix.vdb6");
        File.WriteAllBytes(database, []);
        _connectionString = new VistaDBConnectionStringBuilder { DataSource = database }.ConnectionString;
        using (var connection = new VistaDBConnection(_connectionString))
        {
            connection.Open();
            // Three cases, the third with a quote in its name, and two runs that both belong to
            // case 1.
            foreach (var sql in new[]
            {
                "CREATE TABLE [TestCases] ([ID] INT NOT NULL, [Name] NVARCHAR(200))",
                "CREATE TABLE [TestRuns] ([ID] INT NOT NULL, [TestCaseID] INT, [Result] NVARCHAR(50))",
                "INSERT INTO [TestCases] ([ID], [Name]) VALUES (1, 'Login')",
                "INSERT INTO [TestCases] ([ID], [Name]) VALUES (2, 'Logout')",
                "INSERT INTO [TestCases] ([ID], [Name]) VALUES (3, 'O''Brien')",
                "INSERT INTO [TestRuns] ([ID], [TestCaseID], [Result]) VALUES (1, 1, 'Passed')",
                "INSERT INTO [TestRuns] ([ID], [TestCaseID], [Result]) VALUES (2, 1, 'Failed')",
            })
                new VistaDBCommand(sql, connection).ExecuteNonQuery();
        }

        _reportPath = Path.Combine(_folder, "Cases.repx");
        var layout = new XtraReport { DisplayName = "Cases" };
        layout.Bands.Add(new DetailBand { Name = "Detail" });
        // The Skip value equals the third case name, so the Cases query drops that row once
        // {{skip}} is filled in.
        layout.Parameters.Add(new Parameter { Name = "Skip", Value = "O'Brien" });
        layout.SaveLayoutToXml(_reportPath);
        // The definition goes after the saved XML as a comment between start and end markers,
        // where the processor reads it back.
        File.AppendAllText(_reportPath, $"""

            <!-- [[SybeNixReportDesigner-Start]]

            {DefinitionXml(_connectionString)}

            [[SybeNixReportDesigner-End]] -->
            """);
    }

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// In this interpolated raw string {"{{skip}}"} inserts the literal text {{skip}}, a
    /// placeholder inside the SQL quotes that is filled from the Skip parameter; &amp;lt;&amp;gt;
    /// is the XML escape for &lt;&gt;. Only the tester role is granted, and CaseRuns links Cases.ID
    /// to Runs.TestCaseID.
    /// </summary>
    internal static string DefinitionXml(string connectionString) => $"""
        <configuration connectionString="{connectionString}" isRootDataSourceNull="False">
            <queries>
                <query name="Cases"><sql>SELECT [ID], [Name] FROM [TestCases] WHERE [Name] &lt;&gt; '{"{{skip}}"}' ORDER BY [ID]</sql></query>
                <query name="Runs"><sql>SELECT [TestCaseID], [Result] FROM [TestRuns]</sql></query>
            </queries>
            <permissions allowEveryone="False" canRoleTester="True" />
            <relations>
                <relation name="CaseRuns" parentQueryName="Cases" childQueryName="Runs">
                    <parentColumns><parentColumn name="ID" /></parentColumns>
                    <childColumns><childColumn name="TestCaseID" /></childColumns>
                </relation>
            </relations>
        </configuration>
        """;

    static XtraReport LoadReport(string path)
    {
        var report = new XtraReport();
        report.LoadLayout(path);
        return report;
    }

    [Fact]
    public void Definition_in_the_report_file_fills_the_data_set_from_the_project_database()
    {
        using var report = LoadReport(_reportPath);
        var processor = new ReportFileProcessor(report);

        processor.ParseAndApplyDataSource(_reportPath, null, null);

        var dataSet = Assert.IsType<DataSet>(report.DataSource);
        // The quote in the parameter value stays inside the string literal: O'Brien is skipped.
        Assert.Equal(new[] { "Login", "Logout" }, dataSet.Tables["Cases"]!.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
        // Case 1 comes first by ORDER BY [ID] and has both runs as children through CaseRuns.
        Assert.Equal(2, dataSet.Tables["Cases"]!.Rows[0].GetChildRows("CaseRuns").Length);
        Assert.False(processor.Definition.Permissions.AllowEveryone);
        Assert.True(processor.Definition.Permissions.GetCan(ReportPermissions.PermissionUserRole.Tester));
        Assert.False(processor.Definition.Permissions.GetCan(ReportPermissions.PermissionUserRole.Administrator));
    }

    [Fact]
    public void Connection_callback_is_asked_again_until_the_connection_works()
    {
        // Removing the connection string leaves the definition without one, so the callback is the
        // only source.
        File.WriteAllText(_reportPath, File.ReadAllText(_reportPath).Replace(_connectionString, string.Empty));
        using var report = LoadReport(_reportPath);
        var offered = new[] { new VistaDBConnectionStringBuilder { DataSource = Path.Combine(_folder, "missing", "x.vdb6") }.ConnectionString, _connectionString };
        var calls = 0;

        // The callback sets ConnectionString on the definition: the first offer names a file in a
        // folder that doesn't exist and fails, the second is the real database, so exactly two
        // calls are made.
        new ReportFileProcessor(report).ParseAndApplyDataSource(_reportPath, definition => definition.ConnectionString = offered[calls++], null);

        Assert.Equal(2, calls);
        Assert.Equal(2, ((DataSet)report.DataSource!).Tables["Cases"]!.Rows.Count);
    }

    [Fact]
    public void Connection_callback_that_offers_the_same_connection_again_is_not_asked_again()
    {
        File.WriteAllText(_reportPath, File.ReadAllText(_reportPath).Replace(_connectionString, string.Empty));
        using var report = LoadReport(_reportPath);
        var missing = new VistaDBConnectionStringBuilder { DataSource = Path.Combine(_folder, "missing", "x.vdb6") }.ConnectionString;
        var calls = 0;

        // Record.Exception absorbs whatever the processor does once it gives up; the guard throws
        // after five calls so a looping processor ends the test.
        Record.Exception(() => new ReportFileProcessor(report).ParseAndApplyDataSource(_reportPath, definition =>
        {
            if (++calls > 5) throw new InvalidOperationException("Asked too often.");
            definition.ConnectionString = missing;
        }, null));

        // The first call moves from the empty string to the missing database; the second offers
        // the same string, and the processor stops asking.
        Assert.Equal(2, calls);
    }

    [Fact]
    public void Exported_report_keeps_its_definition_without_the_connection()
    {
        using var report = LoadReport(_reportPath);
        var processor = new ReportFileProcessor(report);
        processor.ParseAndApplyDataSource(_reportPath, null, null);
        var exported = Path.Combine(_folder, "Exported.repx");

        report.SaveLayoutToXml(exported);
        // With true, the appended definition has an empty connection string, while queries,
        // relation and permissions are kept and the layout before it still loads.
        processor.AppendDataSourceToReportXmlFile(exported, true);

        var definition = ReportFileProcessor.ParseDefinition(new FileInfo(exported));
        Assert.Equal(string.Empty, definition.ConnectionString);
        Assert.Equal(new[] { "Cases", "Runs" }, definition.Queries.Select(q => q.Name));
        Assert.Equal("TestCaseID", Assert.Single(Assert.Single(definition.Relations).ChildColumnNames));
        Assert.True(definition.Permissions.CanRoleTester);
        Assert.False(definition.IsConnectionStringValid);
        using var reloaded = XtraReport.FromXmlFile(exported, true);
        Assert.Equal("Cases", reloaded.DisplayName);
    }
}
