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

    public static void RestoreState(this TextEdit edit, IPersistentPairStorage storage = null)
    {
        if ((storage ?? PersistanceHelper.Storage)?.RetrieveValue(StateKey(edit)) is string text) edit.Text = text;
    }

    public static void SaveState(this TextEdit edit, IPersistentPairStorage storage = null) =>
        (storage ?? PersistanceHelper.Storage)?.PersistValue(StateKey(edit), edit.Text);

    static string CheckedKey(CheckEdit edit) => $"{edit.FindForm()?.Name}.{edit.Name}.Checked";

    /// <summary>A check box or radio button keeps whether it is checked, in the same way.</summary>
    public static void RestoreState(this CheckEdit edit, IPersistentPairStorage storage = null)
    {
        if ((storage ?? PersistanceHelper.Storage)?.RetrieveValue(CheckedKey(edit)) is { } value) edit.Checked = Convert.ToBoolean(value);
    }

    public static void SaveState(this CheckEdit edit, IPersistentPairStorage storage = null) =>
        (storage ?? PersistanceHelper.Storage)?.PersistValue(CheckedKey(edit), edit.Checked);
}
