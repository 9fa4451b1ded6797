/*
 * Checks two Excel export paths against a TemporaryProject: an xlsx template whose cell text holds
 * a path macro, and a DataSet written in the native XML format. The nested subclasses add nothing
 * to the exporter bases except, for the DevExpress one, an ExportXml method that calls Export with
 * no template, the flag set to true and the name Cases.
 */
using System.Data;
using ClosedXML.Excel;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Tests.Runtime.Projects;
using Xunit;
using ZetaLongPaths;

namespace SybeNix.Tests.Reporting;

public sealed class ExcelExporterTests
{
    sealed class Exporter(Project project) : ExcelExporterBase(project);

    sealed class DataSetExporter(Project project) : ExcelExporterWithDevExpressBase(project)
    {
        public void ExportXml(DataSet set, FileInfo destination) => Export(set, null, destination, true, "Cases");
    }

    [Fact]
    public void A_path_placeholder_in_a_template_cell_is_replaced_with_its_path()
    {
        using var temp = new TemporaryProject();
        var template = Path.Combine(temp.Root.FullName, "Template.xlsx");
        var destination = Path.Combine(temp.Root.FullName, "Export.xlsx");
        using (var book = new XLWorkbook())
        {
            book.AddWorksheet("Cases").Cell(1, 1).Value = "Logs in $(TempFolder)";
            book.SaveAs(template);
        }

        // The data view is empty, so the only content in the export is the template cell, whose
        // $(TempFolder) macro must come out as LogCentral expands it.
        new Exporter(temp.Project).Export(new DataTable("Cases").DefaultView, new ZlpFileInfo(template), new ZlpFileInfo(destination), false, "Cases");

        using var result = new XLWorkbook(destination);
        Assert.Equal("Logs in " + LogCentral.ExpandFilePathMacros("$(TempFolder)"), result.Worksheet(1).Cell(1, 1).GetString());
    }

    [Fact]
    public void A_data_set_exported_in_the_native_XML_format_writes_its_table_rows()
    {
        using var temp = new TemporaryProject();
        var set = new DataSet();
        set.Tables.Add("Cases").Columns.Add("Title");
        set.Tables[0].Rows.Add("Login works");
        var destination = new FileInfo(Path.Combine(temp.Root.FullName, "Export.xml"));

        new DataSetExporter(temp.Project).ExportXml(set, destination);

        // Reading the file back through DataTableXmlExporterImporter shows the row was written in
        // a form that importer reads.
        Assert.Equal("Login works", DataTableXmlExporterImporter.ImportDataTableFromXmlFile(destination.FullName).Rows[0]["Title"]);
    }
}
