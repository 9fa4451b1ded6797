// Stand-in for the vendor's report designer window: a ribbon form with a design panel per report. The designer
// surface itself is not rebuilt; the panel lists the report's bands and controls and runs the commands through
// the registered command handlers (new, open, save, close).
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
		public ReportState ReportState { get => reportState; set { reportState = value; ReportStateChanged?.Invoke(this, EventArgs.Empty); } }
		public event EventHandler ReportStateChanged;

		public void OpenReport(XtraReport report)
		{
			Report = report;
			outline.Items.Clear();
			void Show(XRControl control, int depth)
			{
				outline.Items.Add(new string(' ', depth * 2) + (string.IsNullOrEmpty(control.Name) ? control.GetType().Name : control.Name));
				foreach (XRControl child in control.Controls) Show(child, depth + 1);
			}
			foreach (Band band in report.Bands) Show(band, 0);
			ReportState = ReportState.Opened;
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
		/// <summary>Saves a changed report under its file name; returns false when there is none to save to.</summary>
		public bool SaveChangedReport()
		{
			if (ReportState != ReportState.Changed) return true;
			ExecCommand(ReportCommand.SaveFile);
			return ReportState == ReportState.Saved;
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

	public class XRDesignRibbonForm : RibbonForm
	{
		public XRDesignRibbonForm()
		{
			var panel = new XRDesignPanel { Dock = DockStyle.Fill, Controller = DesignMdiController };
			DesignMdiController.Panels.Add(panel);
			DesignMdiController.ActiveDesignPanel = panel;
			Ribbon = new XRDesignRibbonControl();
			foreach (string page in new[] { "Home", "Layout", "Page", "Tools" }) Ribbon.Pages.Add(new RibbonPage(page));
			Controls.Add(panel);
			Controls.Add(Ribbon);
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
