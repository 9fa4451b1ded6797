/*
 * Carries what a report viewer needs: a report file or a built-in report type, plus named string
 * parameters.
 */
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public class ReportViewerInformation
    {
        public FileInfo ReportFilePath { get; set; }

        public Type BuiltInReportType { get; set; }

        public List<MyTuple<string, string>> Parameters { get; } = [];
    }
}
