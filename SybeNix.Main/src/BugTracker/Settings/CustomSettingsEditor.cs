/*
 * Property grid editor that opens the bug tracker's own extra settings. EditValue asks the API
 * held in the current value for its capabilities. It then shows those settings in a modal
 * inspector form, or an information box when the tracker offers none.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using BugTrackerApi.Common.Params;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.Helper;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;

namespace SybeNix.Main.BugTracker.Settings
{
    public class CustomSettingsEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CustomSettingsInformation customSettingsInformation = (CustomSettingsInformation)value;
            // A null value gives a null result through the null-conditional, which leads to the
            // "no settings" box rather than an exception.
            CapabilitiesResult capabilitiesResult = customSettingsInformation?.BugTrackerApi.GetCapabilities(new CapabilitiesInformation());

            if (capabilitiesResult?.CustomSettingsPropertyGridProvider == null)
                MyMessageBox.Show(new MyMessageBoxInformation()
                {
                    Owner = Form.ActiveForm,
                    Text = Properties.Resources.NoSettingsAvailable,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                    DefaultButton = MessageBoxDefaultButton.Button1
                });
            else
                using (var frm = new ObjectInspectorForm(Properties.Resources.MoreSettings, capabilitiesResult.CustomSettingsPropertyGridProvider))
                    frm.ShowDialog(Form.ActiveForm);
            
            // Editing happens on the provider shown in the form, so a new object with the same API
            // and provider references is returned. A null input gives an object with both
            // references null.
            return 
                new CustomSettingsInformation()
                {
                    BugTrackerApi = customSettingsInformation?.BugTrackerApi,
                    ProjectPropertyGridProvider = customSettingsInformation?.ProjectPropertyGridProvider
                };
        }

        /// <summary>
        /// Modal style makes the grid show a button that calls EditValue.
        /// </summary>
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
