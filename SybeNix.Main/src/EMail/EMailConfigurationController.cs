/*
 * Decides whether the current project can send e-mail right now, based on its SMTP settings.
 * CheckCanUseEMail returns true at once when SMTP is configured. Otherwise it uses isAdmin, which
 * reads the current project and user from MainHost.Current each time it is accessed. An admin can
 * open the SMTP form, and the settings are read again once the form closes; any other user only
 * sees a warning.
 */
namespace SybeNix.Main.EMail
{
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using ExtendedControlsLibrary.Specialized.MessageBox;
    using SybeNix.Main.AppHost;
    using SybeNix.Main.Properties;
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

    static class EMailConfigurationController
    {
        /// <summary>
        /// True only for a loaded project with a current user who has the Admin role.
        /// </summary>
        private static bool isAdmin
        {
            get
            {
                var currentProject = MainHost.Current.CurrentProject;

                var currentUser = MainHost.Current.CurrentUser;

                // The && chain short-circuits, so an unloaded project or an empty user gives false
                // without calling UserHasRole.
                return currentProject.IsLoaded && !DBObjectBase.IsNullOrEmpty(currentUser) && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(currentUser, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Admin);
            }
        }

        /// <summary>
        /// Returns whether mail can be sent now. An admin is offered the SMTP setup dialog; other
        /// users get a warning and false.
        /// </summary>
        public static bool CheckCanUseEMail(IWin32Window owner)
        {
            if (MainHost.Current.CurrentProject.Settings.IsSmtpClientConfigured)
            {
                return true;
            }
            else if (isAdmin)
            {
                // Yes and No are relabelled so that Yes means configure; every result other than
                // Yes takes the false branch below.
                var info = new MyMessageBoxInformation
                {
                    Owner = owner,
                    Text = Resources.SR_MainForm_inviteWebAccessUsersButton_ItemClick_,
                    Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question
                };
                info.SetButtonText(DialogResult.Yes, Resources.SR_Configure);
                info.SetButtonText(DialogResult.No, Resources.SR_Cancel);
                if (MyMessageBox.Show(info) == DialogResult.Yes)
                {
                    // The using block disposes the form after ShowDialog returns, even though the
                    // method returns from inside the block.
                    using (var form = new SmtpConfigurationForm())
                    {
                        form.ShowDialog(owner);

                        // Rechecks the settings, because the dialog may be closed without
                        // configuring anything.
                        return MainHost.Current.CurrentProject.Settings.IsSmtpClientConfigured;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Non-admins are not offered the setup form, so this warning is their only
                // feedback before the caller receives false.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = owner,
                    Text = Resources.SR_MainForm_SendEMailButton_ItemClick,
                    Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });
                return false;
            }
        }
    }
}
