/*
 * Exports a requirements document with one chapter to a .docx file and imports that file back into
 * the same project. The import must create a new document rather than reuse the exported one, and
 * its only chapter must keep the title and the sentence from the HTML description.
 */
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class RequirementsWordTests
{
    [Fact]
    public void A_requirements_document_exported_to_docx_is_imported_back()
    {
        using var p = new TemporaryProject();
        var requirements = p.Project.RequirementsManager;
        var document = requirements.CreateNewReqDocument();
        ((ITitle)document).Title = "Shop";
        document.Store();
        var chapter = requirements.CreateNewReqChapter();
        chapter.Document = document;
        ((ITitle)chapter).Title = "Login";
        chapter.Description = "<p>The customer signs in with e-mail and password.</p>";
        chapter.Store();
        var file = Path.Combine(p.Root.FullName, "Shop.docx");

        new RequirementsWordExportController(p.Host, p.Project, p.Cancelable).Export(new WordExportInformation { DocumentID = document.ID, WordDocumentFilePath = file });
        var result = new RequirementsWordImportController(p.Project, p.User, p.Cancelable).Import(new WordImportInformation
        {
            WordDocumentFilePath = file,
            ExistingChapterHandling = ExistingChapterHandling.IgnoreExisting
        });

        // The imported document gets a new ID, so its chapters are looked up under
        // result.ReqDocumentID.
        Assert.NotEqual(document.ID, result.ReqDocumentID);
        var imported = Assert.Single(requirements.GetChaptersByParentDocument(result.ReqDocumentID));
        Assert.Equal("Login", ((ITitle)imported).Title);
        // Contains checks only the sentence text, not the markup that surrounds it after the round
        // trip.
        Assert.Contains("The customer signs in with e-mail and password.", imported.Description);
    }
}
