/*
 * Hosts the attachment grid inside a padded content panel and top-aligns the text of grid rows and
 * of the name memo editor. The padding helper is kept as the only state, and UseContentPadding
 * switches it on or off after construction.
 */
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.Attachments;

/// <summary>
/// Adaptive panel hosting the attachment grid.
/// </summary>
internal sealed class AttachmentListLayout
{
	private readonly HostedContentPadding _padding;

	public AttachmentListLayout(System.Windows.Forms.Control owner, TablePanel content, GridView view, RepositoryItemMemoEdit nameEditor)
	{
		_padding = new HostedContentPadding(owner, content, 16);
		// UseTextOptions must be set, or the VAlignment below is ignored.
		view.Appearance.Row.Options.UseTextOptions = true;
		view.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
		nameEditor.Appearance.Options.UseTextOptions = true;
		nameEditor.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
	}

	public bool UseContentPadding
	{
		get => _padding.Enabled;
		set => _padding.Enabled = value;
	}
}
