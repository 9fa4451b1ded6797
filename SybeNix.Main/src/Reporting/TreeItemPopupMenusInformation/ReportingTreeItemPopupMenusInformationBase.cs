/*
 * Builds the report entries of a tree item's popup menu and runs the chosen report on click.
 * Entries come from two places: files named "report-…" or "execute-…" in the project and
 * application template folders for one relative folder, and the built-in report and built-in Excel
 * report registries. Each entry captures its file or report info in a handler, and work happens
 * only when that handler runs. Word and Excel mail merges use the DataTables a subclass supplies.
 * Repx and built-in reports get their viewer parameters from FillReportViewerInformation, which
 * subclasses may extend. Placeholders in executable configs are expanded from the current Item, or
 * from the project when the Item does not provide them.
 */
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using ZetaShortPaths;
using SybeNix.BuiltInExcelReportsLibrary.Helper;
using SybeNix.BuiltInReportsLibrary.Helper;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.MailMerge;
using SybeNix.Main.Print;
using SybeNix.Main.Reporting.ReportViewerNew;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public abstract class ReportingTreeItemPopupMenusInformationBase
    {
        /// <summary>
        /// Starts with an empty entry list; nothing is scanned until FetchAndAddAllTemplateFiles is
        /// called.
        /// </summary>
        protected ReportingTreeItemPopupMenusInformationBase(TreeItemHolderBasePopupMenu popupMenu)
        {
            MenuEntries = [];
            PopupMenu = popupMenu;
        }

        /// <summary>
        /// Appended to by FetchAndAddAllTemplateFiles and never cleared here, so calling it twice
        /// for the same folder lists every entry twice.
        /// </summary>
        public List<IReportingTreeItemPopupMenuInformation> MenuEntries { get; }

        public TreeItemHolderBasePopupMenu PopupMenu { get; }

        /// <summary>
        /// Null when PopupMenu is null.
        /// </summary>
        public IRenderScopeContextProvider RenderContext => PopupMenu?.Owner;

        /// <summary>
        /// The tree item the menu was opened on. It is read again whenever a handler runs, not
        /// stored when the entry is built.
        /// </summary>
        public DBObjectBase Item => PopupMenu?.Owner.Item;

        /// <summary>
        /// Each fetch method appends its entries in turn. The final sort by MenuText with
        /// CompareNoCase then mixes all kinds together, so the order of the calls above does not
        /// affect the displayed order.
        /// </summary>
        protected void FetchAndAddAllTemplateFiles(string relativeFolderPath)
        {
            fetchAndAddDocTemplateFiles(relativeFolderPath);
            fetchAndAddXlsTemplateFiles(relativeFolderPath);
            fetchAndAddHtmlTemplateFiles(relativeFolderPath);
            fetchAndAddRepxTemplateFiles(relativeFolderPath);
            fetchAndAddBuiltInReports(relativeFolderPath);
            fetchAndAddBuiltInExcelReports(relativeFolderPath);
            fetchAndAddExecutableFiles(relativeFolderPath);
            MenuEntries.Sort((x, y) => x.MenuText.CompareNoCase(y.MenuText));
        }

        protected static FileInfo[] FetchAllTemplateFolderDocReportFiles(string relativeFolderPath)
        {
            // Searches both template folders with the pattern "report-*.doc*".
            return doFetchAllTemplateFolderReportFiles("report", relativeFolderPath, "doc");
        }

        protected static FileInfo[] FetchAllTemplateFolderXlsReportFiles(string relativeFolderPath)
        {
            return doFetchAllTemplateFolderReportFiles("report", relativeFolderPath, "xls");
        }

        protected static FileInfo[] FetchAllTemplateFolderExecutableFiles(string relativeFolderPath)
        {
            // Executable entries use the "execute" prefix and XML config files, so the search
            // pattern is "execute-*.xml*".
            return doFetchAllTemplateFolderReportFiles("execute", relativeFolderPath, "xml");
        }

        protected static FileInfo[] FetchAllTemplateFolderRepxReportFiles(string relativeFolderPath)
        {
            return doFetchAllTemplateFolderReportFiles("report", relativeFolderPath, "repx");
        }

        protected static BuiltInReportInfo[] FetchAllBuiltInReports(string relativeFolderPath)
        {
            // Unlike the file-based lookups, this asks the built-in report registry and ignores
            // the template folders.
            return AppHost.MainHost.Current.BuiltInReportCentral.GetAllReportsFor(relativeFolderPath);
        }

        protected static BuiltInExcelReportInfo[] FetchAllBuiltInExcelReports(string relativeFolderPath)
        {
            return AppHost.MainHost.Current.BuiltInExcelReportCentral.GetAllReportsFor(relativeFolderPath);
        }

        protected static FileInfo[] FetchAllTemplateFolderHtmlReportFiles(string relativeFolderPath)
        {
            return doFetchAllTemplateFolderReportFiles("report", relativeFolderPath, "html");
        }

        /// <summary>
        /// Merges the project template folder with the application template folder. Project files
        /// come first and win on a case-insensitive name clash, so a project can override an
        /// application template by reusing its file name. Files starting with "&lt;prefix&gt;-web-"
        /// are dropped from both folders. For example, "report-web-x.doc" is skipped, while
        /// "report-win-x.doc" is kept. The extension also matches its longer forms ("doc" finds .docx, "xls" .xlsx), as
        /// Windows matches a three-letter extension, on every platform.
        /// </summary>
        private static FileInfo[] doFetchAllTemplateFolderReportFiles(string prefix, string relativeFolderPath, string extension)
        {
            // Project files are added first, so the duplicate check below sees them before any
            // application file.
            List<FileInfo> resultData = [];

            // The project folder may be null, for example when there is no template folder for
            // this path; then only the application folder is searched.
            DirectoryInfo templateFolder = AppHost.MainHost.Current.CurrentProject.MakeTemplateFolderPath(relativeFolderPath);
            string filterWithoutWebFilesPattern = prefix + "-web-";
            if (templateFolder != null)
            {
                // For prefix "report" and extension "html", the pattern is "report-*.html*".
                FileInfo[] filesInProjectFolder = templateFolder.GetFiles(prefix + "-*." + extension + "*");
                resultData.AddRange(filesInProjectFolder.Where(file => !file.Name.StartsWith(filterWithoutWebFilesPattern)));
            }

            templateFolder = AppHost.MainHost.Current.MakeTemplateFolderPath(relativeFolderPath);

            foreach (FileInfo file in templateFolder.GetFiles(prefix + "-*." + extension + "*"))
            {
                FileInfo file1 = file;
                // The name check runs against everything collected so far. A project file
                // "report-a.doc" therefore hides an application file "REPORT-A.DOC".
                if (resultData.FindIndex(x => string.Compare(file1.Name, x.Name, StringComparison.OrdinalIgnoreCase) == 0) < 0 && !file1.Name.StartsWith(filterWithoutWebFilesPattern))
                {
                    resultData.Add(file);
                }
            }

            // Orders the list by full path, which keeps files of the same folder together. The
            // menu is sorted again by text afterwards.
            resultData.Sort((x, y) => string.Compare(x.FullName, y.FullName, StringComparison.OrdinalIgnoreCase));

            return resultData.ToArray();
        }

        /// <summary>
        /// Reads the config file on each call, so edits to the XML apply at the next click. The
        /// expected shape is a root "information" with optional "filePath", "arguments" and "wait"
        /// children.
        /// </summary>
        private ShellExecuteInformation FillExecuteInformation(FileInfo configurationFielPath, out bool wait)
        {
            ShellExecuteInformation info = new ShellExecuteInformation();

            XmlDocument document = new XmlDocument();
            document.Load(configurationFielPath.FullName);

            XmlNode nodeFilePath = document.SelectSingleNode("/information/filePath");
            // A missing node leaves the file name null instead of throwing here.
            info.FileName = nodeFilePath == null ? null : doReplace(nodeFilePath.InnerText);

            XmlNode nodeArguments = document.SelectSingleNode("/information/arguments");
            info.Arguments = nodeArguments == null ? null : doReplace(nodeArguments.InnerText);

            XmlNode nodeWait = document.SelectSingleNode("/information/wait");
            // Wait stays false unless the node exists and its text converts to true.
            wait = nodeWait != null && ConvertHelper.ToBoolean(nodeWait.InnerText);

            return info;
        }

        /// <summary>
        /// Expands fixed, case-sensitive placeholders. For example, "{ProjectName}_{ElementID}.pdf"
        /// with ProjectName "Alpha" and ElementID 42 becomes "Alpha_42.pdf". A placeholder written
        /// in other casing, such as "{projectname}", is left as is.
        /// </summary>
        private string doReplace(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Values come from the Item when it implements IReportingResultContainerAware,
            // otherwise from the current project. This is the same choice
            // FillReportViewerInformation makes.
            IReportingResultContainerAware resultContainerAware = Item as IReportingResultContainerAware ??   AppHost.MainHost.Current.CurrentProject as IReportingResultContainerAware;

            text = text.Replace("{CumulatedResultName}", resultContainerAware.CumulatedResultName);
            // Formatting with the invariant culture keeps the number free of locale-specific
            // separators.
            text = text.Replace("{ElementID}", resultContainerAware.ElementID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            text = text.Replace("{ElementName}", resultContainerAware.ElementName);
            // {SybeNixProjectName} and {ProjectName} both expand to the same project name.
            text = text.Replace("{SybeNixProjectName}", resultContainerAware.ProjectName);
            text = text.Replace("{ProjectName}", resultContainerAware.ProjectName);
            // With no current project, the null-conditional yields null, and string.Replace then
            // removes the placeholder entirely.
            text = text.Replace("{AttachmentsBaseFolderPath}", AppHost.MainHost.Current.CurrentProject?.AttachmentsBaseFolderPath.FullName);
            text = text.Replace("{InlineImagesBaseFolderPath}", AppHost.MainHost.Current.CurrentProject?.HtmlEditorInlineImagesBaseFolderPath.FullName);

            return text;
        }

        private void fetchAndAddExecutableFiles(string relativeFolderPath)
        {
            foreach (FileInfo templateFilePath in FetchAllTemplateFolderExecutableFiles(relativeFolderPath))
            {
                // Empty files are skipped and get no menu entry. The same check applies to every
                // file-based report kind.
                if (templateFilePath.Length > 0)
                {
                    // Removes every occurrence of "execute-", not just the prefix. For example,
                    // "execute-backup.xml" shows as "backup".
                    string menuName = Path.GetFileNameWithoutExtension(templateFilePath.FullName).Replace("execute-", string.Empty);

                    // The handler captures this copy of the path; the file is not opened until the
                    // entry is clicked.
                    FileInfo templateFilePathClosured = new FileInfo(templateFilePath.FullName);
                    ExecutableTreeItemPopupMenuInformation menuInformation = new ExecutableTreeItemPopupMenuInformation()
                    {
                        MenuImage = Properties.Resources.Img_Execute,

                        MenuText = menuName,
                        Handler = (a, b) =>
                        {
                            // Both the XML parsing and the placeholder expansion happen here,
                            // using the Item current at click time.
                            ShellExecuteInformation information = FillExecuteInformation(templateFilePathClosured, out bool wait);
                            using Process process = AppHost.MainHost.Current.ShellExecute(information);
                            // The process may be null or may already have exited. Waiting happens
                            // only when the config asked for it, and it blocks the thread running
                            // the handler until the process ends.
                            if (wait && process != null && !process.HasExited)
                            {
                                process.WaitForExit();
                            }
                        }
                    };
                    MenuEntries.Add(menuInformation);
                }
            }
        }

        private void fetchAndAddHtmlTemplateFiles(string relativeFolderPath)
        {
            foreach (FileInfo templateFilePath in FetchAllTemplateFolderHtmlReportFiles(relativeFolderPath))
            {
                if (templateFilePath.Length > 0)
                {
                    // Strips "report-" and "win-" wherever they occur. For example,
                    // "report-win-Summary.html" becomes "Summary".
                    string menuName = Path.GetFileNameWithoutExtension(templateFilePath.FullName).Replace("report-", string.Empty).Replace("win-", string.Empty);

                    FileInfo templateFilePathClosured = new FileInfo(templateFilePath.FullName);
                    ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                    {
                        MenuImage = Properties.Resources.Img_FormYellow,

                        MenuText = menuName,
                        Handler = (a, b) =>
                        {
                            // The rendering is passed as a callback, so the model is built when
                            // the printing helper invokes it rather than when the entry is
                            // clicked.
                            PrintingHelper.PrintHtmlText(new HtmlFileGenerator(() =>
                            {
                                Uri url;
                                MainHtmlRenderingInfoModel model = new MainHtmlRenderingInfoModel();

                                // The main template is always "main-summary.html" in the same
                                // relative folder. The clicked file is passed separately as the
                                // report template.
                                model.RelativeTemplateFilePath = relativeFolderPath + "/" + "main-summary.html";
                                model.ReportTemplateFileName = templateFilePathClosured.Name;
                                // With no Item the model carries an empty list; otherwise it
                                // carries one entry identifying the Item by ID and table name.
                                model.Items = Item == null
                                    ? ([])
                                    : ([
                                        new MainHtmlRenderingSingleItemInfoModel()
                                        {
                                            ID = Item.ID,
                                            TableName = Item.TableName
                                        }]);

                                // The URL returned by the embedded browser client is handed back
                                // through HtmlFileGeneratorResult for printing.
                                url = Helper.EmbeddedBrowser.DesktopViewClient.Open(model);
                                return new HtmlFileGeneratorResult
                                {
                                    Url = url
                                };
                            }));
                        }
                    };
                    MenuEntries.Add(menuInformation);
                }
            }
        }

        private void fetchAndAddDocTemplateFiles(string relativeFolderPath)
        {
            foreach (FileInfo templateFilePath in FetchAllTemplateFolderDocReportFiles(relativeFolderPath))
            {
                if (templateFilePath.Length > 0)
                {
                    string menuName = Path.GetFileNameWithoutExtension(templateFilePath.FullName).Replace("report-", string.Empty).Replace("win-", string.Empty);

                    FileInfo templateFilePathClosured = new FileInfo(templateFilePath.FullName);
                    ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                    {
                        MenuImage = Properties.Resources.Img_FormBlue,

                        MenuText = menuName,
                        Handler = (a, b) =>
                        {
                            // Assigned only inside the worker lambda, and read after the progress
                            // block below.
                            FileInfo pdfFilePath = null;

                            BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                            parameters.Worker = (_, _) =>
                            {
                                // The subclass tables are fetched here, at generation time, so
                                // they reflect the Item and data current at the click.
                                WordMailMergeHelper helper = new WordMailMergeHelper(templateFilePathClosured, GetMailMergeExecuteTable(), GetMailMergeExecuteWithRegionsTable());
                                pdfFilePath = helper.GeneratePdfFile();
                            };
                            parameters.Text = Properties.Resources.SR_ReportingTestPlanTreeItemContextMenuStripsInformation_IsBeingGenerated;
                            parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                            // The result is read after this empty block, so the code depends on
                            // the worker having finished by the time the block is left.
                            using (new BackgroundWorkerLongProgressGui(parameters))
                            {
                            }

                            // If generation produced no path, or the file is missing, nothing is
                            // opened and no message is shown.
                            if (pdfFilePath != null && pdfFilePath.Exists)
                            {
                                AppHost.MainHost.Current.ShellExecute(pdfFilePath.FullName);
                            }
                        }
                    };
                    MenuEntries.Add(menuInformation);
                }
            }
        }

        /// <summary>
        /// Supplies the flat data for Word and Excel mail merges. It is called each time one of
        /// those reports is generated, not when the menu is built.
        /// </summary>
        protected abstract DataTable GetMailMergeExecuteTable();

        /// <summary>
        /// Supplies region data; only the Word mail merge uses it.
        /// </summary>
        protected abstract DataTable GetMailMergeExecuteWithRegionsTable();

        private void fetchAndAddXlsTemplateFiles(string relativeFolderPath)
        {
            foreach (FileInfo templateFilePath in FetchAllTemplateFolderXlsReportFiles(relativeFolderPath))
            {
                if (templateFilePath.Length > 0)
                {
                    // Names are derived the same way as for Word templates, so
                    // "report-win-Costs.xlsx" shows as "Costs".
                    string menuName = Path.GetFileNameWithoutExtension(templateFilePath.FullName).Replace("report-", string.Empty).Replace("win-", string.Empty);

                    FileInfo templateFilePathClosured = new FileInfo(templateFilePath.FullName);
                    ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                    {
                        MenuImage = Properties.Resources.Img_FormGreen,

                        MenuText = menuName,
                        Handler = (a, b) =>
                        {
                            FileInfo xlsFilePath = null;

                            BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                            parameters.Worker = (_, _) =>
                            {
                                // Unlike the Word merge, only the flat table is passed here; the
                                // regions table is not requested.
                                ExcelMailMergeHelper helper = new ExcelMailMergeHelper(templateFilePathClosured, GetMailMergeExecuteTable());
                                xlsFilePath = helper.GenerateExcelFile();
                            };
                            parameters.Text = Properties.Resources.SR_ReportingTestPlanTreeItemContextMenuStripsInformation_IsBeingGenerated;
                            parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                            using (new BackgroundWorkerLongProgressGui(parameters))
                            {
                            }

                            // The generated workbook is opened with the shell only when it exists;
                            // otherwise nothing happens.
                            if (xlsFilePath != null && xlsFilePath.Exists)
                            {
                                AppHost.MainHost.Current.ShellExecute(xlsFilePath.FullName);
                            }
                        }
                    };
                    MenuEntries.Add(menuInformation);
                }
            }
        }

        private void fetchAndAddRepxTemplateFiles(string relativeFolderPath)
        {
            foreach (FileInfo templateFilePath in FetchAllTemplateFolderRepxReportFiles(relativeFolderPath))
            {
                if (templateFilePath.Length > 0)
                {
                    string menuName = Path.GetFileNameWithoutExtension(templateFilePath.FullName).Replace("report-", string.Empty).Replace("win-", string.Empty);

                    FileInfo templateFilePathClosured = new FileInfo(templateFilePath.FullName);
                    // No MenuImage is set for repx entries, unlike the other file-based kinds.
                    ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                    {
                        MenuText = menuName,
                        Handler = (a, b) =>
                        {
                            // A fresh object per click, so the parameter list starts empty and
                            // FillReportViewerInformation cannot add duplicates across clicks.
                            ReportViewerInformation reportInfo = new ReportViewerInformation()
                            {
                                ReportFilePath = templateFilePathClosured,
                            };

                            BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                            parameters.Worker = (_, _) =>
                            {
                                // Only the parameter collection runs in the worker; the viewer
                                // itself is created afterwards, after the progress block.
                                FillReportViewerInformation(reportInfo);
                            };
                            parameters.Text = Properties.Resources.SR_ReportingTestPlanTreeItemContextMenuStripsInformation_IsBeingGenerated;
                            parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                            // Unlike the Word and Excel handlers, this sets ShowIfWorksLongerThan
                            // to the default delay.
                            parameters.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
                            using (new BackgroundWorkerLongProgressGui(parameters))
                            {
                            }

                            ReportViewerFormNew reportViewer = new ReportViewerFormNew();
                            // The cast requires the Item to be null or to implement
                            // IPermittableObject; any other item type throws here.
                            reportViewer.Initialize((IPermittableObject)Item, reportInfo.ReportFilePath, reportInfo.Parameters.ToArray());
                            reportViewer.Show();
                        }
                    };
                    MenuEntries.Add(menuInformation);
                }
            }
        }

        private void fetchAndAddBuiltInReports(string relativeFolderPath)
        {
            // Built-in reports have no file, so there is no empty-file check and every report
            // returned gets an entry.
            foreach (BuiltInReportInfo builtInReportInfo in FetchAllBuiltInReports(relativeFolderPath))
            {
                BuiltInReportInfo builtInReportInfoClosured = builtInReportInfo;

                string menuName = builtInReportInfo.Name;
                ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                {
                    MenuText = menuName,
                    Handler = (a, b) =>
                    {
                        // The viewer receives the report info directly. BuiltInReportType is set
                        // here only for FillReportViewerInformation overrides to read.
                        ReportViewerInformation reportInfo = new ReportViewerInformation()
                        {
                            BuiltInReportType = builtInReportInfoClosured.ReportType,
                        };

                        BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                        parameters.Worker = (_, _) =>
                        {
                            FillReportViewerInformation(reportInfo);
                        };
                        parameters.Text = Properties.Resources.SR_ReportingTestPlanTreeItemContextMenuStripsInformation_IsBeingGenerated;
                        parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                        parameters.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
                        using (new BackgroundWorkerLongProgressGui(parameters))
                        {
                        }

                        ReportViewerFormNew reportViewer = new ReportViewerFormNew();
                        // This overload takes the Item without a cast, unlike the repx path.
                        reportViewer.Initialize(Item, builtInReportInfoClosured, reportInfo.Parameters.ToArray());
                        reportViewer.Show();
                    }
                };
                MenuEntries.Add(menuInformation);
            }
        }

        private void fetchAndAddBuiltInExcelReports(string relativeFolderPath)
        {
            foreach (BuiltInExcelReportInfo builtInExcelReportInfo in FetchAllBuiltInExcelReports(relativeFolderPath))
            {
                // Captured by the handler so each entry generates its own report type.
                BuiltInExcelReportInfo builtInExcelReportInfoBuiltInExcelReportInfoClosured = builtInExcelReportInfo;

                string menuName = builtInExcelReportInfo.Name;
                ReportingTreeItemPopupMenuInformation menuInformation = new ReportingTreeItemPopupMenuInformation()
                {
                    MenuImage = Properties.Resources.Img_FormGreen,

                    MenuText = menuName,
                    Handler = (a, b) =>
                    {
                        FileInfo xlsFilePath = null;

                        BackgroundWorkerLongProgressGuiParameters parameters = new BackgroundWorkerLongProgressGuiParameters();
                        // The worker's sender is used to obtain the cancel token passed to the
                        // generator.
                        parameters.Worker = (s, _) =>
                        {
                            BackgroundWorker worker = s as BackgroundWorker;

                            // Runs before generation inside the worker, so the Excel output is
                            // produced after the culture is applied.
                            AppHost.MainHost.Current.ApplyCulture();
                            xlsFilePath =
                               AppHost.MainHost.Current.BuiltInExcelReportCentral.GenerateExcelFile(Item, PopupMenu.Owner.TreeView, builtInExcelReportInfoBuiltInExcelReportInfoClosured.ReportType,
                               AppHost.MainHost.Current.CurrentProject, AppHost.MainHost.Current.CurrentUser, null, worker.GetCancelable());
                        };
                        parameters.Text = Properties.Resources.SR_ReportingTestPlanTreeItemContextMenuStripsInformation_IsBeingGenerated;
                        parameters.CancellationMode = ProgressCancellationMode.NotCancelable;
                        parameters.ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay;
                        using (new BackgroundWorkerLongProgressGui(parameters))
                        {
                        }

                        // Unlike the Word and xls handlers, a missing result here shows an error
                        // message.
                        if (xlsFilePath != null && xlsFilePath.Exists)
                        {
                            AppHost.MainHost.Current.ShellExecute(xlsFilePath.FullName);
                        }
                        else
                        {
                            // With no active form, the null-conditional skips the message, and the
                            // failure passes silently.
                            Form mf = AppHost.MainHost.GetIntelligentActiveForm();
                            // The message box is shown through InvokeBlockingOnUiThread with the
                            // active form as owner.
                            mf?.InvokeBlockingOnUiThread(() => ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                            {
                                Owner = mf,
                                Text = Properties.Resources.ExcelDocumentNotFound,
                                Caption = AppVersion.AppVersionInfo.AppName,
                                Buttons = MessageBoxButtons.OK,
                                Icon = MessageBoxIcon.Error,
                            }));
                        }
                    }
                };
                MenuEntries.Add(menuInformation);
            }
        }

        /// <summary>
        /// Adds ten named string parameters in a fixed order. Overrides can add more, or skip these
        /// by not calling the base method. It runs inside the progress worker for repx and built-in
        /// reports.
        /// </summary>
        protected virtual void FillReportViewerInformation(ReportViewerInformation reportViewerInformation)
        {
            // The values below come from the Item when it implements
            // IReportingResultContainerAware, otherwise from the current project.
            IReportingResultContainerAware resultContainerAware = Item as IReportingResultContainerAware ?? AppHost.MainHost.Current.CurrentProject as IReportingResultContainerAware;

            reportViewerInformation.Parameters.Add(new MyTuple<string, string>(nameof(IReportingResultContainerAware.CumulatedResultName), resultContainerAware.CumulatedResultName));
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>(nameof(IReportingResultContainerAware.ElementID), resultContainerAware.ElementID.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            // The hierarchy IDs are recalculated from the Item cast to IHierarchy, which is null
            // when the Item is not one.
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>("HierarchyIDs", HierarchyHelper.RecalculateMyHierarchyIDs(Item as IHierarchy)));
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>(nameof(IReportingResultContainerAware.LogoImageBase64), resultContainerAware.LogoImageBase64.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>(nameof(IReportingResultContainerAware.ElementName), resultContainerAware.ElementName));
            // Both "SybeNixProjectName" and "ProjectName" carry the same project name, matching
            // the two placeholders in doReplace.
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>("SybeNixProjectName", resultContainerAware.ProjectName));
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>(nameof(IReportingResultContainerAware.ProjectName), resultContainerAware.ProjectName));
            // Unlike doReplace, this uses no null-conditional, so the current project must exist
            // when the parameters are filled.
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>("AttachmentsBaseFolderPath", AppHost.MainHost.Current.CurrentProject.AttachmentsBaseFolderPath.FullName));
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>("InlineImagesBaseFolderPath", AppHost.MainHost.Current.CurrentProject.HtmlEditorInlineImagesBaseFolderPath.FullName));
            // The images URL is computed for the current Item by the desktop resources.
            reportViewerInformation.Parameters.Add(new MyTuple<string, string>("InlineImagesBaseUrl", AppHost.MainHost.Current.DesktopResources.GetReportImagesUrl(Item)));
        }
    }
}
