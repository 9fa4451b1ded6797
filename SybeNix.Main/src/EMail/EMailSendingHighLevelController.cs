/*
 * Lets the user compose an e-mail: once the configuration check passes, it opens SendEMailForm
 * modally with an optional attachment and the element the mail is about.
 */
namespace SybeNix.Main.EMail
{
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using ExtendedControlsLibrary.Specialized.MessageBox;
    using SybeNix.Main.AppHost;
    using SybeNix.Main.Properties;
    using SybeNix.Runtime.Code.BusinessLogic.Base;
    using SybeNix.Runtime.Code.BusinessLogic.EMails;
    using SybeNix.Runtime.Properties;
    static class EMailSendingHighLevelController
    {
        public static void SendEMail(IWin32Window owner, string attachment = null, DBObjectBase obj = null)
        {
            if (EMailConfigurationController.CheckCanUseEMail(owner))
            {
                // The using block disposes the form after the modal dialog closes.
                using (var form = new SendEMailForm())
                {
                    form.SetAttachment(attachment);
                    // With no object given, the current project becomes the element.
                    form.SetElement(obj ?? MainHost.Current.CurrentProject);
                    form.ShowDialog(owner);
                }
            }
        }
    }
}
