/*
 * Exports a user-permissions report to an Excel file that the user picks. UIExport asks for a
 * target path in a save dialog and builds the report data through UserManagementController. It
 * then writes that data with the base exporter and an Excel template on a background worker, under
 * a wait cursor. Afterwards it remembers the chosen folder and may open the file.
 * GetAsStringIntelligent turns cell values into display text.
 */
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Print;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.UserManagement;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal class UserManagementPermissionsReportExcelExporter : ExcelExporterWithDevExpressBase
{
    #region ctor

    public UserManagementPermissionsReportExcelExporter(Project project)
        : base(project)
    {
    }

    #endregion


    #region Public methods

    public void UIExport(IWin32Window owner)
    {
        using (SaveFileDialog saveFileDialog = new()
        {
            AddExtension = true,
            DefaultExt = ".xls",
            DereferenceLinks = true,
            FileName = PrintingHelper.CurrentDateAsFileName + ".xls",
            ValidateNames = true,
            OverwritePrompt = true
        })
        {
            string dir = PrintingHelper.InitialStoreFolderPath;

            // The remembered folder is used only when it is non-empty and still exists; otherwise
            // the dialog keeps its default start directory.
            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                saveFileDialog.InitialDirectory = dir;
            }

            if (saveFileDialog.ShowDialog(owner) == DialogResult.OK)
            {
                using (new WaitCursor(owner))
                {

                    // The template and output paths are resolved before the worker starts, so the
                    // worker delegate only captures these two FileInfo values.
                    FileInfo templateExcelFilePath = CheckFindExcelTemplateFilePath("TemplateExcelUserPermissionsReport.xls");
                    FileInfo xlsFilePath = new(saveFileDialog.FileName);

                    // The block body is empty because all the work runs in the Worker delegate,
                    // and the export cannot be cancelled.
                    using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
                    {
                        Worker = (_, _) =>
                        {
                            Export(new UserManagementController(Project).GenerateDataForUserPermissionsReport(), templateExcelFilePath, xlsFilePath, false, null);
                        },
                        CancellationMode = ProgressCancellationMode.NotCancelable
                    }))
                    { }


                    // Store selected output folder
                    PrintingHelper.InitialStoreFolderPath = Path.GetDirectoryName(saveFileDialog.FileName)!;
                    if (MainHost.Current.Options.OpenExportDocumentsAfterExporting)
                        MainHost.Current.ShellExecute(xlsFilePath.FullName);
                }
            }
        }
    }

    #endregion


    #region Helpers

    /// <summary>
    /// Null gives an empty string, and any type not handled below falls back to ToString.
    /// </summary>
    internal static string GetAsStringIntelligent(object o, string dateFormat)
    {
        if (o is null) return string.Empty;
        // A value at or below DateTime.MinValue, such as default(DateTime), becomes blank instead
        // of being formatted.
        if (o is DateTime d) return d <= DateTime.MinValue ? string.Empty : d.ToString(dateFormat);
        // Booleans become the localized yes/no resource strings.
        if (o is bool b) return b ? Resources.SR___Yes : Resources.SR___No;
        return o.ToString()!;
    }

    #endregion

}
