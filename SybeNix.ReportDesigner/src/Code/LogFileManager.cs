/*
 * Packs an exception's trace and the logged environment data into a zip and hands it, with mail
 * details, to a modal dialog from which the user can send it. The class also exposes a lazily
 * created shared instance.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.ReportDesigner.UI.Helper;

namespace SybeNix.ReportDesigner.Code
{
    public sealed class LogFileManager
    {
        #region Private

        private static readonly object TypeLock = new();

        private static volatile LogFileManager _current;

        private LogFileManager()
        {
        }

        public static LogFileManager Current
        {
            get
            {
                // Double-checked lock: the volatile field is tested once without the lock for the
                // common case, then again inside it, so racing threads create only one instance.
                if (_current == null)
                {
                    lock (TypeLock)
                    {
                        _current ??= new LogFileManager();
                    }
                }
                return _current;
            }
        }
        #endregion

        public static void ReportExceptionToZetaSoftware(Exception exception)
        {
            var sendInfo = new SendInfo
            {
                EMailSubject = $"[SybeNix Management Report Designer, {AppVersionInfo.Version}, {File.GetLastWriteTime(AppVersionInfo.Location)}] Error occurred",
                FileName = "sybenix-report-designer-error.zip",
                EMailReceiverAddresses = new[]
                {
                    "reported-items@reports.example"
                },
                MustStartProfilingAfterUpload = false
            };
            // Each string becomes a named text entry in the compressed archive, which
            // ReportItemsForm receives through SendInfo.FileContent.
            var info = new CompressStringsInfo();
            info.AddString(Logger.MakeTraceMessage(exception), "error-message.txt");
            info.AddString(LoggingInformation.All, "system-environment.txt");
            sendInfo.FileContent = CompressionHelper.CompressStrings(info);
            using (var form = new ReportItemsForm(sendInfo))
            {
                form.ShowDialog(Form.ActiveForm);
            }
        }
    }
}
