using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace ExtendedControlsLibrary.Skinning.CustomListBox
{
    public class MyListBoxControl : ListBoxControl
    {
    }

    /// <summary>
    /// A checked list whose checks are read and set by the items' values.
    /// </summary>
    public class MyCheckedListBoxControl : CheckedListBoxControl
    {
        public string[] GetChecks() =>
            Enumerable.Range(0, ItemCount).Where(GetItemChecked).Select(index => GetItemValue(index)?.ToString()).ToArray();

        public void SetChecks(IEnumerable<string> values)
        {
            var set = new HashSet<string>(values ?? []);
            for (var index = 0; index < ItemCount; index++)
            {
                SetItemChecked(index, set.Contains(GetItemValue(index)?.ToString()));
            }
        }

        public void PersistSettingsByName(IPersistentPairStorage storage, string name)
        {
            PersistanceHelper.SaveValue(storage, name, string.Join("\n", GetChecks()));
        }

        /// <summary>
        /// Leaves the checks as they are when nothing was stored under the name.
        /// </summary>
        public void RestoreSettingsByName(IPersistentPairStorage storage, string name)
        {
            if (PersistanceHelper.RestoreValue(storage, name) is string stored)
            {
                SetChecks(stored.Split(['\n'], StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}

namespace ExtendedControlsLibrary.Skinning.CustomListBox.ForTabSide
{
    /// <summary>
    /// The list of arrow tabs on the left of the settings dialogs.
    /// </summary>
    public class MyTabSideListBoxControl : ListBoxControl
    {
    }
}
