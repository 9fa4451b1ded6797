/*
 * Helpers for the reusable-steps dialogs. AddLink places a hidden, word-wrapping hyperlink label
 * in a new top row of an existing TablePanel and wires it to a callback, and Text reads localized
 * strings from the resources.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Helper.MultiLineEditors;

internal static class ReusableStepsWindowsUi
{
	internal static HyperlinkLabelControl AddLink(TablePanel table, int columnCount, Action open)
	{
		var link = new HyperlinkLabelControl
		{
			Name = "reusableTestStepsWebLink",
			AutoSizeMode = LabelAutoSizeMode.Vertical,
			AllowHtmlString = false,
			Visible = false,
			TabStop = true,
			Text = Text("ReusableStepsSaveAndOpen"),
			Dock = DockStyle.Top
		};
		link.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
		link.Appearance.Options.UseTextOptions = true;
		// A new auto-sized row is inserted first, and then every existing control is moved down by
		// one row, keeping their layout intact. For example, a control at row 0 moves to row 1,
		// which frees row 0 for the link.
		table.Rows.Insert(0, new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
		foreach(Control control in table.Controls)
			table.SetRow(control, table.GetRow(control) + 1);
		DialogTableLayout.AddCell(table, link, 0, 0, new Padding(0, 0, 0, 8));
		table.SetColumnSpan(link, columnCount);
		// The link starts hidden, so the caller has to make it visible before it can be clicked.
		link.HyperlinkClick += (_, _) => open();

		return link;
	}

	internal static string Text(string key)
	{
		// Looks up the key in Resources.Culture; ResourceManager.GetString returns null for an
		// unknown key.
		return Resources.ResourceManager.GetString(key, Resources.Culture);
	}
}
