/*
 * Feeds a hand-built spreadsheet through VendorMigrationPackageReader and VendorMigrationService.
 * Workbook writes a minimal zip package: a workbook part, its relationship to one sheet, and the
 * sheet's rows as inline strings, with the sheet named Cases. One test previews and applies a
 * one-row import under a stored test unit, and the other omits the Name column and expects a
 * blocking diagnostic.
 */
using System.IO.Compression;
using System.Security;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class ProviderMigrationTests
{
    // A one-sheet "Cases" workbook with inline strings.
    static byte[] Workbook(params string[][] rows)
    {
        const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        var data = new StringBuilder();
        for (int r = 0; r < rows.Length; r++)
        {
            // Row numbers in the sheet start at 1, so row index 0 is written as r="1".
            data.Append($"<row r=\"{r + 1}\">");
            for (int c = 0; c < rows[r].Length; c++)
                data.Append($"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(rows[r][c])}</t></is></c>");
            data.Append("</row>");
        }
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            // Each part is written to a new entry, and the writer is disposed at the end of add so
            // the entry is complete before the next one is created.
            void add(string name, string xml) { using var writer = new StreamWriter(zip.CreateEntry(name).Open()); writer.Write(xml); }
            add("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Cases\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
            add("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>{data}</sheetData></worksheet>");
        }
        // The archive is disposed before ToArray, which completes the zip; it was created with
        // leaveOpen set to true so the memory stream can still be read.
        return stream.ToArray();
    }

    [Fact]
    public void A_vendor_workbook_is_imported_into_a_project()
    {
        using var p = new TemporaryProject();
        var area = p.Project.TestUnitManager.CreateNewTestUnit();
        area.Title = "Imported";
        area.Store();
        // The first row is the header, and the string after the workbook is passed to Read as its
        // second argument.
        var package = VendorMigrationPackageReader.Read(Workbook(
            ["ExternalId", "Name", "FolderPath", "Description", "Steps", "ExpectedResult"],
            ["TC-1", "Login works", "Web", "Sign in with a valid account.", "Open the login page", "The dashboard is shown"]), "acme-export");

        var preview = VendorMigrationService.Preview(p.Project, p.User, package, area.ID);
        // Apply receives the fingerprint from the preview together with a new GUID.
        var receipt = VendorMigrationService.Apply(p.Project, p.User, package, area.ID, preview.Fingerprint, Guid.NewGuid());

        Assert.True(preview.CanApply);
        Assert.Equal("TC-1", Assert.Single(receipt.Items).ExternalId);
        var imported = Assert.Single(p.Project.TestCaseManager.GetTestCasesDeepFlat(area));
        Assert.Equal("Login works", imported.Title);
        // The FolderPath value "Web" becomes the title of the imported case's test unit, not the
        // area passed to the import.
        Assert.Equal("Web", imported.TestUnit.Title);
    }

    [Fact]
    public void A_workbook_without_case_names_blocks_the_import()
    {
        var package = VendorMigrationPackageReader.Read(Workbook(["ExternalId", "Description"], ["TC-1", "No name"]), "acme-export");

        // The predicate requires exactly one diagnostic that both blocks the import and has the
        // MissingRequiredColumn code, and its detail must name the Name column.
        var diagnostic = Assert.Single(package.Diagnostics, item => item.BlocksImport && item.Code == "MissingRequiredColumn");
        Assert.Equal("Name", diagnostic.Detail);
    }
}
