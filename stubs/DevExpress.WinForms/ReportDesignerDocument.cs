// Stand-in for the vendor's report designer window, continued: the document that holds a design panel, and the
// ribbon pages and groups with the designer's command buttons.
using System.Windows.Forms;

namespace DevExpress.XtraReports.UserDesigner
{
	public interface IXRDesignPanelContainer
	{
		XRDesignPanel DesignPanel { get; }
	}

	/// <summary>The designer's document window of one report: its design panel, filling it.</summary>
	public class XRDesignDocument : Panel, IXRDesignPanelContainer
	{
		public XRDesignDocument(XRDesignPanel panel)
		{
			DesignPanel = panel;
			panel.Dock = DockStyle.Fill;
			Controls.Add(panel);
		}
		public XRDesignPanel DesignPanel { get; }
	}
}

namespace DevExpress.XtraReports.UserDesigner
{
	using DevExpress.XtraBars;
	using DevExpress.XtraBars.Ribbon;

	public partial class XRDesignRibbonForm
	{
		/// <summary>
		/// Home (groups Report and Data, with the commands), Layout, Page and Tools (Zoom, Scripts, Windows,
		/// Toolbox, Settings); a program adds its own buttons to these groups.
		/// </summary>
		void AddDesignerPages()
		{
			RibbonPage Page(string text, params string[] groups)
			{
				var page = new RibbonPage(text);
				foreach (var group in groups) page.Groups.Add(new RibbonPageGroup(group));
				Ribbon.Pages.Add(page);
				return page;
			}
			void Command(RibbonPageGroup group, string caption, ReportCommand command)
			{
				var item = new BarButtonItem { Caption = caption, Name = "command" + command };
				item.ItemClick += (_, _) => ActiveDesignPanel?.ExecCommand(command);
				Ribbon.Items.Add(item);
				group.ItemLinks.Add(item);
			}

			var home = Page("Home", "Report", "Data");
			Command(home.Groups[0], "New", ReportCommand.NewReport);
			Command(home.Groups[0], "Open…", ReportCommand.OpenFile);
			Command(home.Groups[0], "Save", ReportCommand.SaveFile);
			Command(home.Groups[0], "Save As…", ReportCommand.SaveFileAs);
			Command(home.Groups[0], "Save All", ReportCommand.SaveAll);
			Command(home.Groups[1], "Edit Data Schema…", ReportCommand.EditDataSchema);
			Command(home.Groups[1], "Edit Query…", ReportCommand.EditQuery);
			Page("Layout", "Alignment");
			Page("Page", "Page Setup");
			Page("Tools", "Zoom", "Scripts", "Windows", "Toolbox", "Settings");
		}

		/// <summary>Shows the buttons added to the groups after the window was built.</summary>
		protected override void OnLoad(EventArgs e)
		{
			Ribbon.Rebuild();
			base.OnLoad(e);
		}
	}
}
