/*
 * Sizes groups of buttons from a DPI-scaled fixed size per resource type
 * (DialogTableLayout.ResourceButtonSize) and from their measured text, with optional shared widths
 * and heights. The Bind overloads attach event handlers that measure the group again, measure once
 * immediately, and return the measuring action for callers to run later. MeasureGroup sizes each
 * button through MeasureSingle and then lays out the parents up to three levels. A per-thread flag
 * stops re-entry from the size, padding and layout changes it makes itself.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.Layout;

internal static class ResourceButtonSizes
{
	/// <summary>
	/// Thread-static, so each UI thread has its own guard against re-entry.
	/// </summary>
	[ThreadStatic] private static bool measuring;

	internal static Action Bind(Type resourceType, SimpleButton[] group, bool equalWidth, bool alwaysEqualWidth = false)
	{
		void Measure()
		{
			MeasureGroup(resourceType, group, equalWidth, null, alwaysEqualWidth);
		}

		foreach (var button in group)
		{
			var owner = button.Parent as TablePanel;
			var column = owner is null ? -1 : owner.GetColumn(button);
			// AutoSize only for a button in a TablePanel column styled AutoSize; a column of -1
			// means there is no TablePanel.
			button.AutoSize = column >= 0 && column < owner!.Columns.Count
							  && owner.Columns[column].Style == TablePanelEntityStyle.AutoSize;

			button.HandleCreated += (_, _) => Measure();
			button.DpiChangedAfterParent += (_, _) => Measure();
			button.TextChanged += (_, _) => Measure();
			button.FontChanged += (_, _) =>
			{
				// Copies the new control font into the appearance when the appearance font is in
				// use, so measuring sees the same font.
				if (button.Appearance.Options.UseFont && !Equals(button.Appearance.Font, button.Font))
					button.Appearance.Font = button.Font;
				Measure();
			};
			button.Appearance.Changed += (_, _) => Measure();
		}

		Measure();
		return Measure;
	}

	/// <summary>
	/// A dialog's button row, equally wide. With <paramref name="updateHandleStyles"/> the buttons are measured
	/// again whenever their window is created or their text, font or DPI changes (as <see cref="Bind(Type, SimpleButton[], bool, bool)"/>),
	/// else once now; with <paramref name="refreshButtonsWhenResizing"/> also when their parent changes size.
	/// </summary>
	internal static Action Bind(Type resourceType, IReadOnlyList<SimpleButton> group, bool updateHandleStyles = true, bool refreshButtonsWhenResizing = false)
	{
		var buttons = group.ToArray();
		// Without handle updates the buttons are measured once here and no events are attached.
		Action measure = () => MeasureGroup(resourceType, buttons, true);
		if (updateHandleStyles)
			measure = Bind(resourceType, buttons, true);
		else
			measure();

		if (refreshButtonsWhenResizing)
			foreach (var parent in buttons.Select(b => b.Parent).Where(p => p is not null).Distinct())
				parent!.SizeChanged += (_, _) => measure();
		return measure;
	}

	/// <summary>
	/// A dialog's footer buttons, equally wide and measured again as <see cref="Bind(Type, SimpleButton[], bool, bool)"/>.
	/// With <paramref name="verticalPadding"/> each keeps 4 logical pixels above and below it in its row (its side
	/// margins stay). With <paramref name="minimumHeightForViewportButtons"/> the measured height stays each button's
	/// minimum height; without it only the width is pinned, and the row may size the height.
	/// </summary>
	internal static Action Bind(Type resourceType, IEnumerable<SimpleButton> group, bool verticalPadding, bool minimumHeightForViewportButtons)
	{
		var buttons = group.ToArray();
		var measure = Bind(resourceType, buttons, true);
		void MeasureAndPad()
		{
			measure();
			foreach (var button in buttons)
			{
				if (verticalPadding)
				{
					var vertical = button.LogicalToDeviceUnits(4);
					var margin = new Padding(button.Margin.Left, vertical, button.Margin.Right, vertical);
					if (button.Margin != margin) button.Margin = margin;
				}
				// Clears the minimum height that MeasureGroup sets, so only the width stays
				// pinned.
				if (!minimumHeightForViewportButtons && button.MinimumSize.Height != 0)
					button.MinimumSize = new Size(button.MinimumSize.Width, 0);
			}
		}

		// Added after the measuring handlers of Bind, so these run after them.
		foreach (var button in buttons)
		{
			button.HandleCreated += (_, _) => MeasureAndPad();
			button.TextChanged += (_, _) => MeasureAndPad();
			button.FontChanged += (_, _) => MeasureAndPad();
		}
		MeasureAndPad();
		return MeasureAndPad;
	}

	internal static void MeasureGroup(Type resourceType, SimpleButton[] group, bool equalWidth,
		Padding? logicalMargin = null, bool alwaysEqualWidth = false)
	{
		// Skipped while a measurement is already running on this thread, and for an empty group.
		if (measuring || group.Length == 0)
			return;

		measuring = true;
		try
		{
			var sizes = group.Select(button => MeasureSingle(resourceType, button)).ToArray();
			// The smallest scaled fixed width in the group serves as the baseline for the
			// equal-width test.
			var minimum = group.Min(b => b.LogicalToDeviceUnits(
				DialogTableLayout.ResourceButtonSize(resourceType, b)).Width);
			// At 96 DPI with fixed width 75, measured widths of 80 and 90 become 90 each, because
			// 90 is at most 93.75. A width of 100 exceeds that, so each button keeps its own width
			// unless alwaysEqualWidth is set.
			var uniform = equalWidth && (alwaysEqualWidth || sizes.Max(s => s.Width) <= minimum * 1.25);
			var maximum = sizes.Max(s => s.Width);

			for (var i = 0; i < group.Length; i++)
			{
				var button = group[i];
				var width = uniform ? maximum : sizes[i].Width;

				// Heights are equalised only for equal-width groups where no button text has a
				// line break.
				var height = equalWidth && group.All(b => !b.Text.Contains('\n'))
					? sizes.Max(s => s.Height)
					: sizes[i].Height;
				var size = new Size(width, height);

				if (button.Size != size) button.Size = size;
				button.MinimumSize = size;
				if (logicalMargin is { } margin)
				{
					var scaled = new Padding(
						button.LogicalToDeviceUnits(margin.Left), button.LogicalToDeviceUnits(margin.Top),
						button.LogicalToDeviceUnits(margin.Right), button.LogicalToDeviceUnits(margin.Bottom));
					if (button.Margin != scaled) button.Margin = scaled;
				}
			}

			// Lays out each distinct parent, its parent and that parent's parent, so containers up
			// to three levels up pick up the new sizes.
			foreach (var owner in group.Select(b => b.Parent).Where(p => p is not null).Distinct().ToList())
			{
				owner!.PerformLayout();
				owner.Parent?.PerformLayout();
				owner.Parent?.Parent?.PerformLayout();
			}
		}
		finally
		{
			measuring = false;
		}
	}

	private static Size MeasureSingle(Type resourceType, SimpleButton button)
	{
		// Clears the limits first, so the previous MinimumSize cannot clamp the preferred size
		// measured below.
		button.MinimumSize = Size.Empty;
		button.MaximumSize = Size.Empty;
		if (button.Padding != Padding.Empty)
			button.Padding = Padding.Empty;

		var fixedSize = button.LogicalToDeviceUnits(DialogTableLayout.ResourceButtonSize(resourceType, button));
		// A button with no text takes exactly its fixed size.
		if (string.IsNullOrEmpty(button.Text))
			return fixedSize;

		// Measures with whichever of the appearance font and the control font is taller.
		var baseFont = button.Appearance.GetFont().Height >= button.Font.Height
			? button.Appearance.GetFont()
			: button.Font;
		var lineHeight = (int)Math.Ceiling(baseFont.GetHeight(button.DeviceDpi));

		var hasDrawableImage = button.ImageOptions.Image is not null ||
							  button.ImageOptions.SvgImage is not null ||
							  button.ImageOptions.ImageList is not null ||
							  button is DropDownButton dropDown && dropDown.DropDownArrowStyle != DropDownArrowStyle.Hide;

		if (button.Text.Contains('\n'))
		{
			var lines = button.Text.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
			var baseWidth = lines.Max(line => TextRenderer.MeasureText(line, baseFont, Size.Empty,
				TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width);

			// Multi-line text counts as fitting when the font is at most 10.5 pt, there are at
			// most two lines, and the widest line plus 16 logical pixels fits within the fixed
			// width.
			var fitsInline = baseFont.SizeInPoints <= 10.5f && lines.Length <= 2 &&
							 baseWidth + button.LogicalToDeviceUnits(16) <= fixedSize.Width;
			var width = fitsInline
				? Math.Max(fixedSize.Width, button.GetPreferredSize(Size.Empty).Width)
				: Math.Max(fixedSize.Width,
					Math.Max(button.GetPreferredSize(Size.Empty).Width,
						baseWidth + button.LogicalToDeviceUnits(28)));
			var height = fitsInline
				? Math.Max(fixedSize.Height, button.GetPreferredSize(new Size(width, 0)).Height)
				: Math.Max(fixedSize.Height,
					Math.Max(button.GetPreferredSize(new Size(width, 0)).Height,
						lines.Length * lineHeight + button.LogicalToDeviceUnits(10)));
			return new Size(width, height);
		}

		var textWidth = TextRenderer.MeasureText(button.Text, baseFont, Size.Empty,
			TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width;
		// Reserves 16 logical pixels for an image or a visible drop-down arrow.
		var arrowSpace = hasDrawableImage ? button.LogicalToDeviceUnits(16) : 0;
		var singleLineFits = baseFont.SizeInPoints <= 10.5f &&
							 textWidth + arrowSpace + button.LogicalToDeviceUnits(12) <= fixedSize.Width;

		// Text that does not fit on a button without an image gets 12 logical pixels of padding at
		// each end.
		if (!singleLineFits && !hasDrawableImage)
		{
			var endPadding = button.LogicalToDeviceUnits(12);
			button.Padding = new Padding(endPadding, 0, endPadding, 0);
		}

		// With fixed width 75 at 96 DPI and no image, text 50 wide fits (50 + 12 = 62). Text 70
		// wide does not (82), so its width becomes at least 70 + 28 = 98.
		var width2 = singleLineFits
			? Math.Max(fixedSize.Width, button.GetPreferredSize(Size.Empty).Width)
			: Math.Max(fixedSize.Width,
				Math.Max(button.GetPreferredSize(Size.Empty).Width,
					textWidth + arrowSpace + button.LogicalToDeviceUnits(28)));
		var height2 = Math.Max(fixedSize.Height,
			lineHeight + button.LogicalToDeviceUnits(baseFont.SizeInPoints <= 10.5f ? 4 : 8));
		return new Size(width2, height2);
	}
}
