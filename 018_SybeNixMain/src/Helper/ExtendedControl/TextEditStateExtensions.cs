using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper;

/// <summary>
/// Keeps the text of a filter box in a settings storage (the current project's, or the general one
/// when the form hands in none), under its form's and its own name, as HistoryComboBox does.
/// </summary>
public static class TextEditStateExtensions
{
    static string StateKey(TextEdit edit) => $"{edit.FindForm()?.Name}.{edit.Name}.Text";

    public static void RestoreState(this TextEdit edit, IPersistentPairStorage storage)
    {
        if ((storage ?? PersistanceHelper.Storage)?.RetrieveValue(StateKey(edit)) is string text) edit.Text = text;
    }

    public static void SaveState(this TextEdit edit, IPersistentPairStorage storage) =>
        (storage ?? PersistanceHelper.Storage)?.PersistValue(StateKey(edit), edit.Text);
}
