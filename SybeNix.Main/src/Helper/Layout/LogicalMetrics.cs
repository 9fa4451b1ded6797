/*
 * Records the padding of each matching TablePanel under a root, and the margin of each of its
 * direct children, then re-applies them scaled to the owner's DPI. Apply treats the recorded
 * values as logical units, so Capture has to run before they are scaled.
 */
using System.Windows.Forms;

using DevExpress.Utils.Layout;

namespace SybeNix.Main.Helper.Layout;

internal sealed class LogicalMetrics
{
	/// <summary>
	/// Keyed by control, so capturing the same control again replaces its earlier value instead of
	/// adding one.
	/// </summary>
	private readonly Dictionary<TablePanel, Padding> _paddings = [];
	private readonly Dictionary<Control, Padding> _margins = [];

	internal void Capture(Control root, Func<TablePanel, bool> isOwnTable)
	{
		foreach (Control child in root.Controls)
		{
			if (child is TablePanel table && isOwnTable(table))
			{
				_paddings[table] = table.Padding;
				foreach (Control control in table.Controls)
					_margins[control] = control.Margin;
			}
			// Recurses into every child, matching tables included, so nested tables are captured
			// as well.
			Capture(child, isOwnTable);
		}
	}

	internal void Apply(Control owner)
	{
		foreach (var (panel, padding) in _paddings)
			panel.Padding = Scale(owner, padding);
		foreach (var (control, margin) in _margins)
			control.Margin = Scale(owner, margin);
	}

	private static Padding Scale(Control owner, Padding p) => new(
		owner.LogicalToDeviceUnits(p.Left),
		owner.LogicalToDeviceUnits(p.Top),
		owner.LogicalToDeviceUnits(p.Right),
		owner.LogicalToDeviceUnits(p.Bottom));
}
