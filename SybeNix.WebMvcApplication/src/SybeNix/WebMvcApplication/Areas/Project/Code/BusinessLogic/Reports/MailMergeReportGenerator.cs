/*
 * Merges a report template with the given tables into a temporary file, reads that file back as
 * bytes and returns them with a matching content type and extension. The Pdf kind goes through the
 * rich-edit helper, which resolves dynamic HTML fields for the project and user; every other kind
 * goes through the spreadsheet helper. The temporary file and folder are removed in the finally
 * block, and a failed cleanup is only logged, so it never hides the result or an earlier
 * exception.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordProcessing;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

internal static class MailMergeReportGenerator
{
    public static MailMergeReportOutput Generate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        MailMergeReportFile report,
        DataTable mainTable,
        DataTable detailsTable)
    {
        // A new GUID per call gives each merge its own folder, so concurrent calls never collide
        // on the shared "report" file name.
        string directoryPath = Path.Combine(Path.GetTempPath(), $"garravio-mail-merge-{Guid.NewGuid():N}");
        Directory.CreateDirectory(directoryPath);
        // Any kind other than Pdf is treated as a spreadsheet and gets ".xls".
        string extension = report.Kind == MailMergeReportKind.Pdf ? ".pdf" : ".xls";
        FileInfo outputFile = new FileInfo(Path.Combine(directoryPath, "report" + extension));

        try
        {
            if (report.Kind == MailMergeReportKind.Pdf)
            {
                RichEditMailMergeHelper.ExecuteMailMergeToPdf(
                    report.FilePath,
                    mainTable,
                    new[] { detailsTable },
                    fieldName => MailMergeDynamicHtmlFieldResolver.Resolve(project, user, fieldName),
                    outputFile);
            }
            else
            {
                SpreadsheetMailMergeHelper.Execute(project, report.FilePath, mainTable, outputFile);
            }

            // The bytes are read inside the try block, before the finally block deletes the file.
            return new MailMergeReportOutput(
                File.ReadAllBytes(outputFile.FullName),
                report.Kind == MailMergeReportKind.Pdf ? "application/pdf" : "application/vnd.ms-excel",
                extension);
        }
        finally
        {
            try
            {
                if (File.Exists(outputFile.FullName))
                    File.Delete(outputFile.FullName);
            }
            catch (Exception exception)
            {
                LogCentral.Current.Warn(exception, "Temporary mail-merge output file could not be deleted.");
            }
            try
            {
                // Directory.Delete is called without the recursive flag, so it succeeds only on an
                // empty folder; this is why the file is deleted first.
                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath);
            }
            catch (Exception exception)
            {
                LogCentral.Current.Warn(exception, "Temporary mail-merge output folder could not be deleted.");
            }
        }
    }
}

internal sealed record MailMergeReportOutput(byte[] Content, string ContentType, string Extension);
