/*
 * Fits label-and-editor groups side by side in a width, between one and the configured column
 * count, and caps each label at two fifths of its group.
 */
namespace SybeNix.Main.Helper.Layout;

internal static class EditorFieldLayoutMetrics
{
	/// <summary>As below, for a label beside editors of no minimum width and no gap.</summary>
	internal static (int ColumnCount, int LabelWidth) Calculate(int width, int configuredColumns, int minimumGroupWidth, int preferredLabelWidth) =>
		Calculate(width, configuredColumns, minimumGroupWidth, preferredLabelWidth, 0, 0);

	internal static (int ColumnCount, int LabelWidth) Calculate(int width, int configuredColumns, int minimumGroupWidth,
		int preferredLabelWidth, int minimumEditorWidth, int gap)
	{
		width = Math.Max(1, width);
		var minimumGroup = Math.Max(minimumGroupWidth, (int)Math.Ceiling(preferredLabelWidth / 0.4));

		minimumGroup = Math.Max(minimumGroup, preferredLabelWidth + minimumEditorWidth + gap);
		// Width 1000, three columns, minimum group 200 and label 120: the group becomes ceil(120 /
		// 0.4) = 300, giving three columns and a label of min(120, 333 * 2 / 5 = 133) = 120.
		var columns = Math.Clamp(width / Math.Max(1, minimumGroup), 1, Math.Max(1, configuredColumns));
		var labelWidth = Math.Min(Math.Max(0, preferredLabelWidth), Math.Max(1, width / columns * 2 / 5));

		return (columns, labelWidth);
	}
}
