using DevExpress.XtraReports.UI;
using SybeNix.BuiltInReportsLibrary.Helper;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.ReportRuntime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Main.Reporting.ReportViewerNew
{
    /// <summary>
    /// Shows a report of a tree item beside the main window: a report file of the template folders
    /// (its data read from the current project's database) or a report that a plug-in registers,
    /// with the item's values handed in as the report's parameters.
    /// </summary>
    public sealed class ReportViewerFormNew : ExtendedFormBase
    {
        private readonly MyDocumentViewer _viewer = new() { Dock = DockStyle.Fill };

        public ReportViewerFormNew()
        {
            Size = new Size(900, 700);
            Controls.Add(_viewer);
        }

        public DBObjectBase Item { get; private set; }

        /// <summary>
        /// Loads a report file; its embedded data definition runs against the current project's
        /// database, whatever connection the designer saved.
        /// </summary>
        public void Initialize(IPermittableObject item, FileInfo reportFilePath, MyTuple<string, string>[] parameters)
        {
            var report = new XtraReport();
            report.LoadLayout(reportFilePath.FullName);
            Text = Path.GetFileNameWithoutExtension(reportFilePath.Name).Replace("report-", string.Empty).Replace("win-", string.Empty);
            applyParameters(report, parameters);

            var asked = false;
            new ReportFileProcessor(report).ParseAndApplyDataSource(reportFilePath.FullName, definition =>
            {
                // Asked again only while the connection is not valid: the project's own one failed.
                if (asked)
                    throw new InvalidOperationException($"The report '{reportFilePath.Name}' cannot connect to the project's database.");
                asked = true;
                definition.ConnectionString = MainHost.Current.CurrentProject.ConnectionString.ConnectionString;
            }, null);

            show(item as DBObjectBase, report);
        }

        /// <summary>Creates a report that a plug-in registered for the item's tree element type.</summary>
        public void Initialize(DBObjectBase item, BuiltInReportInfo reportInfo, MyTuple<string, string>[] parameters)
        {
            var report = (XtraReport)Activator.CreateInstance(reportInfo.ReportType);
            Text = reportInfo.Name;
            applyParameters(report, parameters);
            show(item, report);
        }

        private void show(DBObjectBase item, XtraReport report)
        {
            Item = item;
            report.RequestParameters = false;
            _viewer.DocumentSource = report;
        }

        /// <summary>Sets the report's parameters of those names; values the report doesn't declare are skipped.</summary>
        private static void applyParameters(XtraReport report, IEnumerable<MyTuple<string, string>> parameters)
        {
            foreach (var pair in parameters ?? [])
            {
                var parameter = report.Parameters[pair.Item1];
                if (parameter != null)
                    parameter.Value = parameter.Type == typeof(string) || pair.Item2 == null
                        ? pair.Item2
                        : Convert.ChangeType(pair.Item2, parameter.Type, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
