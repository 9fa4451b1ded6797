/*
 * Collects an optional contact e-mail address and free-text remarks, then uploads the file held in
 * a SendInfo to an upload web service together with those remarks. Load restores the stored texts,
 * and UpdateUI enables OK only while the trimmed address is valid; every edit of the address
 * re-runs that check. OK builds the description, writes subject and receivers into the SendInfo,
 * and runs the upload from a progress window, staging the bytes in a temporary folder that is
 * deleted afterwards. Success shows a message and closes the form; an exception shows its message
 * and leaves the form open.
 */
using System;
using System.Threading.Tasks;
using ExtendedControlsLibrary.Infrastructure;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized.MessageBox;
using QuickUploader.WebApiAccessor;
using QuickUploader.WebApiAccessor.Models;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.ReportDesigner.Code;
using SybeNix.ReportDesigner.Properties;
using SybeNix.ReportDesigner.UI.Helper.Base;
using SybeNix.ReportDesigner.UI.Helper.Progress;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.ReportDesigner.UI.Helper
{
    public partial class ReportItemsForm : FormBase
    {
        #region Fields

        /// <summary>
        /// Supplies the file name and bytes to upload; OK also writes the subject and receiver list
        /// into it.
        /// </summary>
        private readonly SendInfo _sendInfo;

        #endregion 

        #region Constructor

        /// <summary>
        /// sendInfo is not checked for null here; a null value only fails once OK is clicked.
        /// </summary>
        public ReportItemsForm(SendInfo sendInfo)
        {
            InitializeComponent();
            _sendInfo = sendInfo;
        }

        #endregion

        #region Public Methods

        public override void UpdateUI()
        {
            base.UpdateUI();

            buttonOK.Enabled = emailAddressTextBox.Text.Trim().IsValidEMailAddress();
        }

        #endregion

        #region Private Methods

        private void ReportItemsForm_Load(object sender, EventArgs e)
        {
            CenterToParent();
            // These keys must match the ones written in FormClosing, or the stored value is not
            // found; a missing or non-string value becomes null through the as cast.
            emailAddressTextBox.Text = PersistanceHelper.RestoreValue("ReportIssueForm.emailAddressTextBox.Text") as string;
            additionalRemarksTextBox.Text = PersistanceHelper.RestoreValue("ReportIssueForm.additionalRemarksTextBox.Text") as string;
            
            // Runs after the texts are restored, so OK reflects the restored address.
            UpdateUI();
        }

        private void ReportItemsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs on every close, including Cancel, and stores only the trimmed address.
            PersistanceHelper.SaveValue("ReportIssueForm.emailAddressTextBox.Text", emailAddressTextBox.Text.Trim());
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is reset when the block ends, including when an exception leaves
                // it.
                using (new WaitCursor(this))
                {
                    string emailAddress = emailAddressTextBox.Text.Trim();
                    string additionalRemarks = additionalRemarksTextBox.Text.Trim();

                    // Sende Fehlermeldung an den Softwareentwickler
                    if (emailAddress.Length > 0 || additionalRemarks.Length > 0)
                    {
                        // Anmerkungen des Benutzers:
                        if (additionalRemarks != null && additionalRemarks.Trim().Length > 0)
                        {
                            additionalRemarks = additionalRemarks.Trim() + Environment.NewLine + Environment.NewLine;
                        }

                        // E-Mail-Adresse
                        if (emailAddress.Length > 0)
                        {
                            additionalRemarks += string.Format(Resources.ReportDesigner_SR_ReportItemsForm_buttonOKClick_EmailAddressMailto, emailAddress);
                        }

                        // Trims again after the address line is appended, so the text ends with
                        // exactly two line breaks whether or not remarks were entered.
                        if (additionalRemarks != null && additionalRemarks.Trim().Length > 0)
                        {
                            additionalRemarks = additionalRemarks.Trim() + Environment.NewLine + Environment.NewLine;
                        }

                        // Hinweise des Benutzers zum Fehler:
                        if (additionalRemarks.Length > 0)
                        {
                            additionalRemarks = string.Format(Resources.ReportDesigner_SR_ReportItemsForm_buttonOKClick_AdditionalRemarks, additionalRemarks.TrimEnd('.'));
                        }
                    }

                    _sendInfo.EMailSubject = $"[SybeNix Management Report Designer {ReportDesignerHost.ApplicationBuildVersionShort}] Fehlerbericht";
                    // This replaces any receivers the caller had set.
                    _sendInfo.EMailReceiverAddresses = new string[] { "reported-items@vendor.example" }; // Fehlermeldung an den Entwickler

                    // The delegate runs in a progress window that cannot be cancelled; the success
                    // message below follows only if this statement completes without throwing.
                    using (new BackgroundWorkerLongProgressGui(delegate
                               {
                                   // The 1200-second timeout allows up to 20 minutes per request;
                                   // uploader log output goes to MyLoggingSink.
                                   var serverInformation = new ServerInformation
                                   {
                                       ApiKey = "YOUR_API_KEY",
                                       EMail = "uploader@vendor.example",
                                       Proxy = WebServiceManager.Current.WebProxy,
                                       BaseUrl = "https://upload-api.vendor.example/",
                                       RequestTimeoutSeconds = 1200,
                                       LoggingSink = new MyLoggingSink()
                                   };
                                   var hlm = new HighLevelManager(serverInformation);

                                   // RunSync blocks the worker until the async body, including the
                                   // cleanup in finally, has finished.
                                   MyAsyncHelper.RunSync(async () =>
                                   {
                                       // Fehlerbericht in einem temporaeren Ordner ablegen, der am Ende (finally) wieder geloescht wird
                                       string tempFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
                                       // A GUID-named folder lets the file keep its original name
                                       // without colliding with other files in the temp directory.
                                       System.IO.Directory.CreateDirectory(tempFolderPath);
                                       try
                                       {
                                           // Datei in den temporaeren Ordner schreiben
                                           string tempFilePath = System.IO.Path.Combine(tempFolderPath, _sendInfo.FileName);
                                           await System.IO.File.WriteAllBytesAsync(tempFilePath, _sendInfo.FileContent);

                                           // Progress reports are ignored, and the upload
                                           // container is renamed to "Daten" plus the file's
                                           // extension, e.g. "report.xml" gives "Daten.xml".
                                           await hlm.UploadFilesOrFolders(
                                               filePaths: new[] { tempFilePath },
                                               folderPaths: Array.Empty<string>(),
                                               subject: _sendInfo.EMailSubject,
                                               description: additionalRemarks.Trim(),
                                               emailNotificationReceiverAddresses: _sendInfo.EMailReceiverAddresses,
                                               language: "de",
                                               passwordHandling: new PasswordHandling
                                               { Use = true, Password = GarravioKnownSettings.GarravioPassword, PasswordMode = UploadPasswordMode.AllowAll },
                                               uploadNotificationLinkPointsToFileOrFolder: true,
                                               progressCallback: async _ =>
                                               {
                                                   // Do nothing
                                                   await Task.CompletedTask;
                                               },
                                               renameUploadContainerAfterUploadTo: "Daten" + System.IO.Path.GetExtension(_sendInfo.FileName),
                                               errorReceiverAddresss: emailAddress
                                           );
                                       }
                                       finally
                                       {
                                           // Runs whether the write or the upload throws, so the
                                           // staged file is not left in the temp directory.
                                           ZspSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
                                       }
                                   });
                               },
                               Resources.ReportItemsForm_buttonOK_Click_Sending, BackgroundWorkerLongProgressGui.CancellationMode.NotCancelable, this)) { }
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = this,
                        Text = Resources.ReportDesigner_SR_ReportItemsForm_buttonOKClick_Success,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Information
                    });
                    // Closing raises FormClosing, which stores the address for the next time the
                    // form opens.
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Covers failures while building the text, in the progress window or in the
                // upload; the form stays open, so the user can try again.
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = this,
                    Text = ex.Message,
                    Caption = AppVersionInfo.AppName,
                    Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                    Icon = System.Windows.Forms.MessageBoxIcon.Error
                });
            }
        }

        /// <summary>
        /// Forwards the uploader's log messages to the central application log and marks warnings
        /// and errors with a symbol prefix.
        /// </summary>
        internal sealed class MyLoggingSink : ISimpleLoggingSink
        {
            public void LogInfo(string message)
            {
                // A null message is logged as an empty string.
                LogCentral.Current.LogInfo(message ?? "");
            }
            public void LogWarn(string message)
            {
                // String concatenation treats a null message as empty, so only the prefix is
                // logged.
                LogCentral.Current.LogWarn("⚠️ " + message);
            }
            public void LogError(string message)
            {
                LogCentral.Current.LogError("🛑 " + message);
            }
        }
        
        private void emailAddressTextBox_EditValueChanged(object sender, EventArgs e)
        {
            // Re-checks the address on every edit, so OK follows the text as it is typed.
            UpdateUI();
        }

        #endregion
    }
}
