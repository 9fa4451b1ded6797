/*
 * The reports page's downloads all go through RootReport, which finds the current project and user
 * and checks the root-level export right before it runs the lambda that builds the answer. The
 * report lambdas have a builder produce a DataTable from CreateForRoot, and ReportWorkbook turns
 * it into an .xlsx named after the project and the table's name, with DBNull cells written as
 * null. The feature-gated reports test their project or host setting inside the lambda, so that
 * test runs only after the project, user and permission checks have passed.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Reporting;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// The reports page's downloads of the whole library (Views/Reports/Partials/IndexTestLibraryReportsPartial): the visible
/// test cases' attachments as a ZIP, and the coverage, requirement links, attachments, review status, dependencies and
/// bug-tracker links reports as .xlsx, for users who may export the library.
/// </summary>
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    /// <summary>
    /// This is the only asynchronous report, because the ZIP stream is awaited.
    /// </summary>
    [HttpGet("attachments/download-all")]
    [ReportExportPreview]
    public Task<IActionResult> DownloadRootAttachments() => RootReport(async (project, user) =>
    {
        // The same builder first selects the root content with CreateForRoot and then packs that
        // selection into the ZIP.
        var builder = new TestLibraryAttachmentZipBuilder(project, user);
        return File(await builder.CreateZipStream(builder.CreateForRoot()), "application/zip",
            MakeLocalizedDownloadFileName(project.Name, WebUiRes.UiAttachments_2C7A4201, "zip"));
    });

    /// <summary>
    /// includeChildUnits defaults to true. Task.FromResult wraps the synchronous workbook so that
    /// it fits RootReport's Task-returning signature.
    /// </summary>
    [HttpGet("report/test-case-coverage/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootCoverageReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(ReportWorkbook(project.Name, new TestLibraryCoverageReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)));

    /// <summary>
    /// When requirements are off, the answer is a 404 with a message. A user without the export
    /// right gets forbidden first, because the lambda never runs for that user.
    /// </summary>
    [HttpGet("report/requirement-links/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootRequirementLinkReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(project.Settings.RequirementsEnabled
            ? ReportWorkbook(project.Name, new TestLibraryRequirementLinkReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)
            : NotFound(WebUiRes.UiRequirementsAreDisabledForThisProject_7F5C21E7)));

    [HttpGet("report/attachments/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootAttachmentReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(ReportWorkbook(project.Name, new TestLibraryAttachmentReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)));

    [HttpGet("report/review-status/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootReviewStatusReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(project.Settings.ReviewSettings.EnableReview
            ? ReportWorkbook(project.Name, new TestLibraryReviewStatusReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)
            : NotFound(WebUiRes.UiReviewIsNotEnabled_5C9D448D)));

    /// <summary>
    /// Unlike the other gated reports, switching dependencies off gives a bare 404 with no message.
    /// </summary>
    [HttpGet("report/dependencies/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootDependencyReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(project.Settings.EnableTestCaseDependencies
            ? ReportWorkbook(project.Name, new TestLibraryDependencyReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)
            : NotFound()));

    /// <summary>
    /// The property pattern treats a null bug tracker module the same as a disabled one.
    /// </summary>
    [HttpGet("report/bugtracker-links/export")]
    [ReportExportPreview]
    public Task<IActionResult> ExportRootBugTrackerReport(bool includeChildUnits = true) => RootReport((project, user) =>
        Task.FromResult(project.Context.Host.BugTrackerModule is { IsEnabled: true }
            ? ReportWorkbook(project.Name, new TestLibraryBugTrackerReportBuilder(project, user).CreateForRoot(includeChildUnits).Table)
            : NotFound(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F)));

    /// <summary>
    /// The steps run in order (project, user, right, report), and each failed step returns its own
    /// result without trying the later ones.
    /// </summary>
    private Task<IActionResult> RootReport(Func<SybeNix.Runtime.Code.BusinessLogic.Projects.Project, User, Task<IActionResult>> report) =>
        DoCallExceptionWrapped(async () =>
        {
            var project = this.GetCurrentProject();
            if (project == null) return ProjectNotFound();
            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null) return UserNotFound();
            // The right is checked once, for the library root, and not for each unit that the
            // report covers.
            if (!new TestUnitRootUserActionsController(project, user).CanExportTestCasesToExcel()) return HttpForbiddenResult();
            return await report(project, user);
        });

    /// <summary>
    /// The table as a workbook, named after the project and the table.
    /// </summary>
    private IActionResult ReportWorkbook(string projectName, DataTable table) =>
        File(ReportTableWorkbook.Create(table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray(), table.Rows.Cast<DataRow>().Select(row => row.ItemArray.Select(value => value is DBNull ? null : value).ToArray())),
            ReportTableWorkbook.ContentType, MakeLocalizedDownloadFileName(projectName, table.TableName, "xlsx"));
}
