/*
 * Builds a mail-merge report for a performed-test container or plan and returns it as a file.
 * After the project, user and test-plan-root checks, answered with HTTP results rather than JSON,
 * it resolves the report context. It then picks a template file for that context's report kind,
 * exports the item's main and detail tables and passes them to MailMergeReportGenerator. Preview
 * templates are sent inline; the other kinds are sent as a named download.
 */
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using MailMergeReportFileKind = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.MailMergeReportKind;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    partial class PerformedTestsController
    {
        /// <summary>
        /// All inputs come from the query string and none are checked here; an unknown item or
        /// template ends in 404 through the lookups below.
        /// </summary>
        [HttpGet("mail-merge/generate")]
        public IActionResult GenerateMailMergeReport([FromQuery] string? itemKind, [FromQuery] int itemId, [FromQuery] string? templateFileName)
            => DoCallExceptionWrapped(() =>
            {
                var project = this.GetCurrentProject();

                if (project == null)
                {
                    return ProjectNotFound();
                }

                var user = project.UserManager.GetUserByID(this.GetCurrentUserId());

                if (user == null)
                {
                    return UserNotFound();
                }

                if (!new RootNodeTreeController(project, user).CanViewTestPlanRoot())
                {
                    return HttpForbiddenResult();
                }

                var reportContext = CreateHtmlTemplateReportContext(project, user, itemKind, itemId);

                if (reportContext == null)
                {
                    return NotFound();
                }

                // The template is chosen from the context's report kind together with the
                // requested file name; if nothing is found, the result is 404.
                var reportFile = MailMergeReportFileProvider.Resolve(project, reportContext.ReportKind, templateFileName);

                if (reportFile == null)
                {
                    return NotFound();
                }

                // A null itemKind is passed on as an empty string.
                var exportContext = CreateReportDataExport(project, user, itemKind ?? string.Empty, itemId);

                if (exportContext == null)
                {
                    return NotFound();
                }

                var reportOutput = MailMergeReportGenerator.Generate(
                    project,
                    user,
                    reportFile,
                    exportContext.MainTable,
                    exportContext.DetailsTable);

                // The name joins the project title, the exported item's title, the template title
                // and the generator's extension, for example "Alpha - Plan 1 - Summary.docx". It
                // is then passed through MakeValidFileName.
                var downloadFileName = SybeNixStringHelper.MakeValidFileName(
                    $"{project.TitleIntelligent} - {exportContext.Title} - {reportFile.Title}{reportOutput.Extension}");

                if (reportFile.Kind == MailMergeReportFileKind.Preview)
                {
                    // For previews the Content-Disposition header is written by hand as inline
                    // with a UTF-8 encoded name, because passing a file name to File would mark
                    // the response as an attachment.
                    Response.Headers[Microsoft.Net.Http.Headers.HeaderNames.ContentDisposition] =
                        "inline; filename*=UTF-8''" + Uri.EscapeDataString(downloadFileName);

                    return File(reportOutput.Content, reportOutput.ContentType);
                }

                return File(reportOutput.Content, reportOutput.ContentType, downloadFileName);
            });
    }
}
