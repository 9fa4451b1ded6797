/*
 * Collects a reply address and remarks. On OK it builds a report file and uploads it on a
 * background worker behind a progress window, then confirms success and closes with OK. The reply
 * address is remembered through the host's stored values: FillItemToControls reads it, and each
 * send writes it back. The caller's prepare function produces the SendInfo on the worker: the file
 * path, subject, receivers and public file name. An exception passed to the constructor is
 * appended to the remarks.
 */
using System.ComponentModel;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;
using QuickUploader.WebApiAccessor;
using QuickUploader.WebApiAccessor.Models;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;

namespace SybeNix.Main.ErrorHandling;

/// <summary>
/// Sends log files or an error report to the maker's upload server: the user adds an e-mail address for replies and
/// remarks; on OK the caller's preparation builds the file (behind a progress window), and the file is uploaded with
/// QuickUploader. The upload server is the setting <c>uploadServerUrl</c>.
/// </summary>
public class ReportItemsForm : ExtendedFormBase
{
    /// <summary>
    /// May be null; the remarks are then sent as the user typed them.
    /// </summary>
    private readonly Exception _exception;
    private readonly Func<BackgroundWorkerLongProgress, SendInfo> _prepare;
    private readonly string _successText;
    private readonly TextBox _emailAddress = new() { Dock = DockStyle.Top };
    private readonly TextBox _remarks = new() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
    private readonly Button _buttonOK = new() { Text = Resources.OK };
    private readonly FormBottomPanel _bottom = new();

    public ReportItemsForm(Exception exception, Func<BackgroundWorkerLongProgress, SendInfo> prepare, string infoText, string remarksLabel, string successText)
    {
        _exception = exception;
        _prepare = prepare;
        _successText = successText;
        var panel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
        // Docking lays out the controls from the last added to the first, so they are added
        // bottom-up. The info text ends up at the top, and the Fill remarks box takes the space
        // left over.
        panel.Controls.Add(_remarks);
        panel.Controls.Add(new Label { Text = remarksLabel, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 8, 0, 2) });
        panel.Controls.Add(_emailAddress);
        panel.Controls.Add(new Label { Text = Resources.ReportItemsEMailAddress, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 8, 0, 2) });
        panel.Controls.Add(new Label { Text = infoText, AutoSize = true, Dock = DockStyle.Top });
        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        // OK has no DialogResult of its own; send sets it as its last step, so the dialog closes
        // only after the upload and the success message.
        _buttonOK.Click += (_, _) => send();
        _bottom.Controls.Add(_buttonOK);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(panel);
        Controls.Add(_bottom);
        CancelButton = cancelButton;
        Text = infoText;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        _emailAddress.Text = MainHost.Current.GetValue("ReportItemsForm.emailAddress");
    }

    private void send()
    {
        var emailAddress = _emailAddress.Text.Trim();
        // The trimmed address is stored before the upload starts, so it is remembered even if
        // sending does not finish.
        MainHost.Current.SetValue("ReportItemsForm.emailAddress", emailAddress);
        var remarks = _remarks.Text.Trim();
        // With remarks "Crash on save", the exception text follows after a blank line. With empty
        // remarks, Trim removes the leading line breaks and only the exception text remains.
        if (_exception != null) remarks = (remarks + Environment.NewLine + Environment.NewLine + _exception).Trim();

        // The work is carried by the Worker delegate of this progress window, and the body is
        // empty. The using block disposes the window before the success message.
        using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters
        {
            Worker = (sender, _) =>
            {
                var worker = sender as BackgroundWorkerLongProgress;
                // Preparation runs on the worker thread and receives the worker so it can report
                // progress.
                var sendInfo = _prepare(worker);
                var uploadServerUrl = MainHost.Current.GetValue("uploadServerUrl");
                // The API key and server come from stored values, and an empty server value falls
                // back to the built-in address. The proxy is the program's web proxy, and the
                // timeout of 1200 seconds allows a 20-minute request.
                var manager = new HighLevelManager(new ServerInformation
                {
                    ApiKey = MainHost.Current.GetValue("uploadServerApiKey"),
                    EMail = emailAddress,
                    Proxy = WebServiceManager.Current.WebProxy,
                    BaseUrl = string.IsNullOrEmpty(uploadServerUrl) ? "https://upload-api.vendor.example/" : uploadServerUrl,
                    RequestTimeoutSeconds = 1200
                });
                // GetResult blocks the worker until the upload finishes and rethrows its
                // exception. An empty address is sent as no reply-to address.
                Task.Run(() => manager.UploadFilesOrFolders([sendInfo.FilePath], null, sendInfo.EMailSubject, remarks,
                    sendInfo.EMailReceiverAddresses, "en", finalPublicFileName: sendInfo.FileName,
                    replyToEMailAddress: emailAddress.Length > 0 ? emailAddress : null)).GetAwaiter().GetResult();
            },
            Text = Resources.ReportItemsSending,
            CancellationMode = ProgressCancellationMode.NotCancelable,
            OwnerForm = this
        }))
        {
        }

        MyMessageBox.Show(new MyMessageBoxInformation
        {
            Owner = this,
            Text = _successText,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.OK,
            Icon = MessageBoxIcon.Information
        });
        // Setting DialogResult closes the modal dialog with OK.
        DialogResult = DialogResult.OK;
    }

    protected override void OnLoad(EventArgs e)
    {
        // The 460 by 300 logical size is scaled for the display, and the footer's height is added
        // below it.
        ClientSize = new Size(LogicalToDeviceUnits(460), LogicalToDeviceUnits(300) + _bottom.Height);
        // The stored address is filled in before base.OnLoad restores the window state and updates
        // the controls.
        FillItemToControls();
        base.OnLoad(e);
    }
}
