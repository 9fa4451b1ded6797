using System.Linq;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>
/// A combo box that remembers what was entered: its drop-down holds the latest entries (newest first),
/// kept under the control's name in a settings storage (the user's settings unless another is given),
/// and its last text can be stored and restored.
/// </summary>
public class HistoryComboBox : MyComboBoxEdit
{
    private const int MaxHistoryItems = 20;

    private string HistoryKey => $"{FindForm()?.Name}.{Name}.History";
    private string StateKey => $"{FindForm()?.Name}.{Name}.Text";

    /// <summary>The entered text, as the designer sets it.</summary>
    public string ControlValue
    {
        get => Text;
        set => Text = value;
    }

    /// <summary>Puts the current text on top of the list (once).</summary>
    public void AddHistoryItem()
    {
        var text = Text?.Trim();
        if (string.IsNullOrEmpty(text)) return;
        var items = Properties.Items.Cast<object>().Select(i => i?.ToString()).Where(i => i != text).Take(MaxHistoryItems - 1).ToList();
        Properties.Items.Clear();
        Properties.Items.Add(text);
        foreach (var item in items) Properties.Items.Add(item);
    }

    /// <summary>Adds further choices after the history, each once.</summary>
    public void AddRange(IEnumerable<string> items)
    {
        foreach (var item in items)
            if (!string.IsNullOrEmpty(item) && !Properties.Items.Cast<object>().Any(i => i?.ToString() == item)) Properties.Items.Add(item);
    }

    public void LoadHistory(IPersistentPairStorage storage = null)
    {
        var stored = (storage ?? PersistanceHelper.Storage)?.RetrieveValue(HistoryKey) as string;
        Properties.Items.Clear();
        if (string.IsNullOrEmpty(stored)) return;
        foreach (var item in stored.Split('\n').Where(i => i.Length > 0).Take(MaxHistoryItems)) Properties.Items.Add(item);
    }

    public void SaveHistory(IPersistentPairStorage storage = null) =>
        (storage ?? PersistanceHelper.Storage)?.PersistValue(HistoryKey, string.Join("\n", Properties.Items.Cast<object>().Select(i => i?.ToString())));

    public void RestoreState(IPersistentPairStorage storage = null)
    {
        if ((storage ?? PersistanceHelper.Storage)?.RetrieveValue(StateKey) is string text) Text = text;
    }

    public void SaveState(IPersistentPairStorage storage = null) => (storage ?? PersistanceHelper.Storage)?.PersistValue(StateKey, Text);
}
