using DevExpress.XtraReports.UserDesigner;

namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
    /// <summary>
    /// What the command handler needs from the designer window: the active design panel, opening and
    /// closing a report in it, and the data-set editor.
    /// </summary>
    public interface IXRDesignPanelProvider
    {
        /// <summary>
        /// The panel of the active report; null when none is open.
        /// </summary>
        XRDesignPanel DesignPanel { get; }

        void DoOpenReport(string fileName);

        void DoCloseReport();

        void EditDataSet();
    }
}
