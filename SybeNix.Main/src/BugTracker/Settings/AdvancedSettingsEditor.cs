/*
 * Edits a bug tracker's advanced settings from a property grid through a modal dialog. EditValue
 * loads the current AdvancedSettingsInformation into the form and shows it. It then builds a new
 * information object with the same grid provider, API, module and supported setting names, plus
 * the settings read back from the form. Returning a new object gives the grid a changed value to
 * store.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;

namespace SybeNix.Main.BugTracker.Settings;

public class AdvancedSettingsEditor : UITypeEditor
{
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
    {
        using (var ase = new AdvancedSettingsForm())
        {
            var ax = (AdvancedSettingsInformation?)value;

            // A null value returns null without showing the dialog.
            if (ax == null)
                return null;

            ase.SetAdvancedSettings(ax.ProjectPropertyGridProvider, ax.BugTrackerApi, ax.AdvancedSettings,
                                    ax.SupportedAdvancedSettingNames);

            ase.ShowDialog();

            // Copying into a new Dictionary keeps the returned object from sharing the form's
            // collection after the form is disposed.
            var bugtrackers = new Dictionary<string, string>(ase.GetAdvancedSettings());

            return new AdvancedSettingsInformation(ax.ProjectPropertyGridProvider, ax.BugTrackerApi, ax.Module,
                                                   ax.SupportedAdvancedSettingNames)
            {
                AdvancedSettings = bugtrackers
            };
        }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) =>
        UITypeEditorEditStyle.Modal;

    public override bool GetPaintValueSupported(ITypeDescriptorContext? context) => false;
}
