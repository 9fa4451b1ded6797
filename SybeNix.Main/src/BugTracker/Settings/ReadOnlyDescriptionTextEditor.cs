/*
 * Property grid editor for the read-only bug tracker description: it shows the description text
 * through the host instead of editing, then hands back the value it was given.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;

namespace SybeNix.Main.BugTracker.Settings
{
    public class ReadOnlyDescriptionTextEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            AdvancedSettingsDescription advancedSettingsDescription =
                (AdvancedSettingsDescription)value;

            // A null value skips the display; the host runs the text box by the name
            // "ShowTextBox".
            if (advancedSettingsDescription != null)
                MainHost.Current.ExecuteMethod("ShowTextBox", advancedSettingsDescription.Text, Properties.Resources.Information);

            // Returning the same object leaves the property unchanged.
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }

}
