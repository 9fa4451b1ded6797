/*
 * Makes a MemoEdit show its null-value prompt while it is read-only as well. The EditorReadOnly
 * flag is added at once, and again whenever the properties change, the handle is created, or a
 * paint finds it missing. The handlers are removed when the edit is disposed.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.Layout;

internal static class ReadOnlyCuePrompt
{
	internal static void Enable(MemoEdit edit)
	{
		EventHandler changed = null!, created = null!;
		PaintEventHandler painted = null!;
		// Limits painting to one queued repair at a time, since paints can arrive in bursts.
		var repairQueued = false;

		void Repair()
		{
			if (edit.IsDisposed || edit.Disposing)
				return;

			var properties = edit.Properties;

			// Does nothing without prompt text or once the flag is set, so a later
			// PropertiesChanged finds no work.
			if (string.IsNullOrEmpty(properties.NullValuePrompt) || properties.ShowNullValuePrompt
				.HasFlag(ShowNullValuePromptOptions.EditorReadOnly))
				return;

			properties.BeginUpdate();
			try { properties.ShowNullValuePrompt |=
				ShowNullValuePromptOptions.EditorReadOnly; }
			finally { properties.EndUpdate(); }
			edit.Refresh();
		}

		changed = (_, _) => Repair();
		created = (_, _) =>
		{
			Repair();
			// A second pass is posted to the message loop, so it runs after handle creation has
			// finished.
			if (edit.IsHandleCreated)
				edit.BeginInvoke(Repair);
		};
		painted = (_, _) =>
		{
			if (repairQueued || edit.IsDisposed || edit.Properties.ShowNullValuePrompt
				.HasFlag(ShowNullValuePromptOptions.EditorReadOnly) || !edit.IsHandleCreated)
				return;
			repairQueued = true;
			edit.BeginInvoke(() =>
			{
				repairQueued = false;
				Repair();
			});
		};
		edit.Properties.PropertiesChanged += changed;
		edit.HandleCreated += created;
		edit.Paint += painted;
		edit.Disposed += (_, _) =>
		{
			// A disposed MemoEdit's RepositoryItemMemoEdit can live on; without
			// this the disposed edit and everything its closure roots stay
			// reachable from that item.
			edit.Properties.PropertiesChanged -= changed;
			edit.HandleCreated -= created;
			edit.Paint -= painted;
		};
		Repair();
	}
}
