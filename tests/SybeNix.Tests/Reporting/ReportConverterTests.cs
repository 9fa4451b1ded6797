/*
 * Runs the ReportConverter tool as a separate dotnet process over a temp folder and checks how it
 * rewrites a .repx layout saved as C# code. The converter prints each file with done or skip,
 * keeps the original text beside it in a .backup file, and must leave a file that loads as an XML
 * layout. The definition block after the layout must keep its connection string and query. The
 * folder is deleted after each test.
 */
using System.Diagnostics;
using DevExpress.XtraReports.UI;
using SybeNix.ReportRuntime.Code;
using Xunit;

namespace SybeNix.Tests.Reporting;

public class ReportConverterTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("report-converter-").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    // A layout saved as code, with the definition block the designer appended.
    const string CodeLayout = """
        namespace XtraReportSerialization {
            public class XtraReport : DevExpress.XtraReports.UI.XtraReport {
                private DevExpress.XtraReports.UI.DetailBand Detail;
                private DevExpress.XtraReports.UI.XRLabel xrLabel1;
                private void InitializeComponent() {
                    this.Detail = new DevExpress.XtraReports.UI.DetailBand();
                    this.xrLabel1 = new DevExpress.XtraReports.UI.XRLabel();
                    this.xrLabel1.Name = "xrLabel1";
                    this.xrLabel1.Text = "Test cases; all";
                    this.xrLabel1.SizeF = new System.Drawing.SizeF(200F, 23F);
                    this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
                    this.xrLabel1});
                    this.Detail.Name = "Detail";
                    this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
                    this.Detail});
                    this.DisplayName = "Cases";
                }
            }
        }

        <!-- [[SybeNixReportDesigner-Start]]

        <configuration connectionString="Data Source=project.vdb6" isRootDataSourceNull="False">
            <queries><query name="Cases"><sql>SELECT * FROM [TestCases]</sql></query></queries>
        </configuration>

        [[SybeNixReportDesigner-End]] -->
        """;

    /// <summary>
    /// Stdout is read to the end before waiting for exit, so a full output pipe cannot stall the
    /// child while the test waits on it.
    /// </summary>
    string RunConverter()
    {
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ReportConverter.dll"));
        startInfo.ArgumentList.Add(_folder);
        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void Code_layout_is_saved_as_xml_with_a_backup_and_keeps_its_definition()
    {
        // The file lies in a subfolder, so the converter has to search below the folder it is
        // given.
        var file = Path.Combine(_folder, "sub", "Cases.repx");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, CodeLayout);

        // Each output line holds a status padded to seven characters, then the full path.
        Assert.Contains("done   " + file, RunConverter());

        Assert.Equal(CodeLayout, File.ReadAllText(file + ".backup"));
        using var report = XtraReport.FromXmlFile(file, true);
        Assert.Equal("Cases", report.DisplayName);
        Assert.Equal("Test cases; all", report.FindControl("xrLabel1", false)!.Text);
        // ParseDefinition reads the definition comment after the layout, so this shows the block
        // survived the rewrite.
        var definition = ReportFileProcessor.ParseDefinition(new FileInfo(file));
        Assert.Equal("Data Source=project.vdb6", definition.ConnectionString);
        Assert.Equal("SELECT * FROM [TestCases]", Assert.Single(definition.Queries).Query);

        // A second run finds an XML layout and leaves the file as it is.
        var converted = File.ReadAllText(file);
        Assert.Contains("skip   " + file, RunConverter());
        Assert.Equal(converted, File.ReadAllText(file));
    }
}
