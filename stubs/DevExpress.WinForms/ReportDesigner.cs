// Stand-in for the vendor's report designer window: a ribbon form with a design panel per report. The designer
// surface itself is not rebuilt; the panel lists the report's bands and controls and runs the commands (the
// ribbon's new, open, save, save as, save all, data schema and query buttons) through the registered command
// handlers, else itself (save, close).
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
	public enum ReportState { None, Opening, Opened, Changed, Saved, Closing }
	public enum ReportCommand { None, NewReport, OpenFile, SaveFile, SaveFileAs, SaveAll, SaveCompoundFile, Close, ClearToolbox, EditDataSchema, EditQuery, OversizedPageError }

	public interface ICommandHandler
	{
		void HandleCommand(ReportCommand command, object[] args);
		bool CanHandleCommand(ReportCommand command, ref bool useNextHandler);
	}

	/// <summary>Holds one report; commands go first to the controller's handlers, then to the panel itself.</summary>
	public class XRDesignPanel : Panel
	{
		readonly ListBox outline = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		ReportState reportState;
		internal XRDesignMdiController Controller;
		public XRDesignPanel() { Controls.Add(outline); }
		public XtraReport Report { get; private set; }
		public string FileName { get; set; }
		public ReportState ReportState { get => reportState; set { reportState = value; ShowOutline(); ReportStateChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler ReportStateChanged;

		public void OpenReport(XtraReport report)
		{
			Report = report;
			ReportState = ReportState.Opened;
		}

		/// <summary>The report's name, bands and controls, and the tables of its data source.</summary>
		void ShowOutline()
		{
			outline.Items.Clear();
			if (Report == null) return;
			void Show(XRControl control, int depth)
			{
				outline.Items.Add(new string(' ', depth * 2) + (string.IsNullOrEmpty(control.Name) ? control.GetType().Name : control.Name));
				foreach (XRControl child in control.Controls) Show(child, depth + 1);
			}
			outline.Items.Add($"{(string.IsNullOrEmpty(Report.Name) ? "Report" : Report.Name)} ({(string.IsNullOrEmpty(FileName) ? "not saved" : FileName)})");
			foreach (Band band in Report.Bands) Show(band, 1);
			if (Report.DataSource is System.Data.DataSet data)
				foreach (System.Data.DataTable table in data.Tables) outline.Items.Add($"  Data: {table.TableName} ({table.Rows.Count} rows)");
		}
		public void OpenReport(string fileName)
		{
			var report = new XtraReport();
			report.LoadLayoutFromXml(fileName);
			FileName = fileName;
			OpenReport(report);
		}
		public void CloseReport()
		{
			Report = null;
			FileName = null;
			outline.Items.Clear();
			ReportState = ReportState.None;
		}
		public bool GetCommandEnabled(ReportCommand command) => command is ReportCommand.NewReport or ReportCommand.OpenFile || Report != null;
		public void ExecCommand(ReportCommand command) => ExecCommand(command, new object[0]);
		public void ExecCommand(ReportCommand command, object[] args)
		{
			if (Controller != null && Controller.Handle(command, args)) return;
			switch (command)
			{
				case ReportCommand.SaveFile when Report != null && FileName != null:
					Report.SaveLayoutToXml(FileName);
					ReportState = ReportState.Saved;
					break;
				case ReportCommand.Close:
					CloseReport();
					break;
			}
		}
		/// <summary>Asks whether to save a changed report and saves it on Yes; No when nothing has changed.</summary>
		public DialogResult SaveChangedReport()
		{
			if (ReportState != ReportState.Changed) return DialogResult.No;
			var answer = MessageBox.Show(FindForm(), $"Save the changes of '{FileName ?? Report?.Name}'?", "Report Designer", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (answer == DialogResult.Yes) ExecCommand(ReportCommand.SaveFile);
			return answer;
		}
	}

	/// <summary>Keeps the design panels and the command handlers.</summary>
	public class XRDesignMdiController : Component
	{
		readonly List<ICommandHandler> handlers = new List<ICommandHandler>();
		internal readonly List<XRDesignPanel> Panels = new List<XRDesignPanel>();
		public void AddCommandHandler(ICommandHandler handler) => handlers.Add(handler);
		public XRDesignPanel ActiveDesignPanel { get; internal set; }
		IEnumerable<Control> MdiChildren => Panels.Select(panel => panel.Parent ?? panel);
		internal bool Handle(ReportCommand command, object[] args)
		{
			foreach (ICommandHandler handler in handlers.ToList())
			{
				bool useNextHandler = false;
				if (!handler.CanHandleCommand(command, ref useNextHandler)) continue;
				handler.HandleCommand(command, args);
				if (!useNextHandler) return true;
			}
			return false;
		}
		public void OpenReport(string fileName) => ActiveDesignPanel?.OpenReport(fileName);
	}

	/// <summary>Saves and restores the designer's dock layout; the stand-in has one fixed layout.</summary>
	public class XRDesignDockManager : Component
	{
		public void SaveLayoutToStream(Stream stream) { }
		public void RestoreLayoutFromStream(Stream stream) { }
	}

	/// <summary>The designer window: the ribbon with the designer's commands and one document, starting with a blank report.</summary>
	public partial class XRDesignRibbonForm : RibbonForm
	{
		public XRDesignRibbonForm()
		{
			var panel = new XRDesignPanel { Controller = DesignMdiController };
			DesignMdiController.Panels.Add(panel);
			DesignMdiController.ActiveDesignPanel = panel;
			Ribbon = new XRDesignRibbonControl();
			AddDesignerPages();
			Controls.Add(new XRDesignDocument(panel) { Dock = DockStyle.Fill });
			Controls.Add(Ribbon);
			var report = new XtraReport();
			report.Bands.Add(new TopMarginBand { Name = "TopMargin" });
			report.Bands.Add(new DetailBand { Name = "Detail" });
			report.Bands.Add(new BottomMarginBand { Name = "BottomMargin" });
			panel.OpenReport(report);
		}
		public XRDesignMdiController DesignMdiController { get; } = new XRDesignMdiController();
		public XRDesignDockManager DesignDockManager { get; } = new XRDesignDockManager();
		public XRDesignPanel ActiveDesignPanel => DesignMdiController.ActiveDesignPanel;
		public new XRDesignRibbonControl Ribbon { get => (XRDesignRibbonControl)base.Ribbon; set => base.Ribbon = value; }
		public void OpenReport(string fileName) => DesignMdiController.OpenReport(fileName);
	}

	public class XRDesignRibbonControl : RibbonControl
	{
		public Utils.DefaultBoolean DrawGroupCaptions { get; set; }
	}
}

namespace DevExpress.XtraReports.UserDesigner.Native { internal static class NamespaceMarker { } }
namespace DevExpress.XtraReports.Native { internal static class NamespaceMarker { } }

namespace DevExpress.XtraReports.Security
{
	public enum ExecutionMode { Unrestricted, Deny, Custom }

	/// <summary>Says whether report scripts may run; the stand-in runs no scripts at all.</summary>
	public class ScriptPermissionManager
	{
		public ScriptPermissionManager(ExecutionMode mode) { Mode = mode; }
		public ExecutionMode Mode { get; }
		public static ScriptPermissionManager GlobalInstance { get; set; }
	}
}
