using System.Runtime.CompilerServices;
using DevExpress.XtraReports.UserDesigner;
using SybeNix.ReportRuntime.Code;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    /// <summary>
    /// Keeps the report file processor (and so the data definition) of the report shown in a design panel.
    /// </summary>
    public static class XRDesignPanelExtensions
    {
        private static readonly ConditionalWeakTable<XRDesignPanel, ReportFileProcessor> processors = new ConditionalWeakTable<XRDesignPanel, ReportFileProcessor>();

        /// <summary>
        /// Null when none was set for the report the panel shows now; a processor of a report the panel
        /// showed before does not count.
        /// </summary>
        public static ReportFileProcessor GetProcessor(this XRDesignPanel panel)
        {
            return processors.TryGetValue(panel, out var processor) && processor.Report == panel.Report ? processor : null;
        }

        public static void SetProcessor(this XRDesignPanel panel, ReportFileProcessor processor)
        {
            processors.Remove(panel);
            processors.Add(panel, processor);
        }
    }
}
