/*
 * Property grid editor for the bug tracker project ID. EditValue hands the current value to a
 * modal form and returns a fresh ProjectIDInformation built from that value once the form closes.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using System.ComponentModel;

namespace SybeNix.Main.BugTracker.Settings
{
    public class ProjectIDEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (ProjectIDEditForm frm = new ProjectIDEditForm())
            {
                ProjectIDInformation projectIDInformation = (ProjectIDInformation)value;
                frm.Initialize(projectIDInformation);
                // The dialog result is not checked, so closing the form in any way still returns a
                // copy.
                frm.ShowDialog();
                // Fields are read after the dialog, so changes the form made to the passed object
                // carry over; a null value gives ProjectID 0 and null references.
                return
                    new ProjectIDInformation()
                    {
                        BugTrackerApi = projectIDInformation?.BugTrackerApi,
                        ProjectID = projectIDInformation?.ProjectID ?? 0,
                        ProjectPropertyGridProvider = projectIDInformation?.ProjectPropertyGridProvider
                    };
            }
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
