using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.UI;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.ReportRuntime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.BusinessLogic;

namespace SybeNix.WebMain.UI.Reporting
{
    /// <summary>
    /// "report/{id}?h=…&amp;t=…": the dashboard's report menu entry of the element {id}, found again by its hash (h)
    /// among the reports of its template folder (t), run for that element and sent as a PDF shown in the browser.
    /// An entry or element that is not found answers 404.
    /// </summary>
    public class ShowReport : AuthenticatedPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var project = WebFormsHost.Current.CurrentProject;
            var id = ConvertHelper.ToInt32(Page.RouteData.Values["id"]);
            var folder = Request["t"];
            var entry = string.IsNullOrEmpty(folder) ? null : ReportItemController.SelectReportItems(folder, id).FirstOrDefault(i => i.Hash == Request["h"]);
            // The dashboards' template folders are named after their element types (testplan, testrun …), whose
            // tables are the plural (TestPlans, TestRuns …).
            var item = entry == null ? null : project.LoadDynamicDBObject(id, folder + "s");
            if (item == null)
            {
                Response.ContentType = "text/plain";
                Response.Write("Report not found.");
                Response.StatusCode = 404;
                return;
            }

            XtraReport report;
            if (entry.BuiltInReportType != null)
            {
                report = (XtraReport)Activator.CreateInstance(entry.BuiltInReportType);
                applyParameters(report, item);
            }
            else
            {
                report = new XtraReport();
                report.LoadLayout(entry.FullName);
                applyParameters(report, item);

                // The layout's data definition runs against the current project's database, whatever connection
                // the designer saved.
                var asked = false;
                new ReportFileProcessor(report).ParseAndApplyDataSource(entry.FullName, definition =>
                {
                    if (asked)
                        throw new InvalidOperationException($"The report '{entry.MenuText}' cannot connect to the project's database.");
                    asked = true;
                    definition.ConnectionString = project.ConnectionString.ConnectionString;
                }, null);
            }
            report.RequestParameters = false;

            using (var pdf = new MemoryStream())
            {
                report.ExportToPdf(pdf);
                Response.Clear();
                Response.ContentType = "application/pdf";
                Response.AddHeader("Content-Disposition", "inline; filename=\"" + entry.MenuText + ".pdf\"");
                Response.BinaryWrite(pdf.ToArray());
            }
        }

        /// <summary>
        /// The element's values as the report's parameters of those names (as the desktop client's report menus
        /// hand them in); parameters the report doesn't declare are skipped.
        /// </summary>
        private static void applyParameters(XtraReport report, Runtime.Code.BusinessLogic.Base.DBObjectBase item)
        {
            var project = WebFormsHost.Current.CurrentProject;
            var container = item as IReportingResultContainerAware ?? project;
            var values = new Dictionary<string, string>
            {
                [nameof(IReportingResultContainerAware.CumulatedResultName)] = container.CumulatedResultName,
                [nameof(IReportingResultContainerAware.ElementID)] = container.ElementID.ToString(CultureInfo.InvariantCulture),
                ["HierarchyIDs"] = HierarchyHelper.RecalculateMyHierarchyIDs(item as IHierarchy),
                [nameof(IReportingResultContainerAware.LogoImageBase64)] = container.LogoImageBase64,
                [nameof(IReportingResultContainerAware.ElementName)] = container.ElementName,
                ["SybeNixProjectName"] = container.ProjectName,
                [nameof(IReportingResultContainerAware.ProjectName)] = container.ProjectName,
                ["AttachmentsBaseFolderPath"] = project.AttachmentsBaseFolderPath.FullName,
                ["InlineImagesBaseFolderPath"] = project.HtmlEditorInlineImagesBaseFolderPath.FullName,
            };
            foreach (var parameter in report.Parameters)
            {
                if (values.TryGetValue(parameter.Name, out var value))
                    parameter.Value = parameter.Type == typeof(string) || value == null ? value : Convert.ChangeType(value, parameter.Type, CultureInfo.InvariantCulture);
            }
        }
    }
}
