using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Content types and file names of the test library's downloads.
/// </summary>
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    private const string TestLibraryExcelExportContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    private const string TestLibraryLegacyExcelExportContentType = "application/vnd.ms-excel";
    private const string TestLibraryXmlExportContentType = "application/xml";

    /// <summary>
    /// "title - suffix.extension", made safe for a file name; the same rule as the requirement downloads.
    /// </summary>
    private static string MakeLocalizedDownloadFileName(string? title, string localizedSuffix, string extension) =>
        RequirementsController.MakeLocalizedDownloadFileName(title, localizedSuffix, extension);
}
