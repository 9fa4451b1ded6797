using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace SybeNix.ReportDesigner.UI.Helper.Progress
{
    /// <summary>
    /// Runs a long piece of work on a background worker while a modal window shows its text.
    /// The constructor returns when the work has finished; an exception of the work is thrown
    /// again on the caller's thread.
    /// </summary>
    public sealed class BackgroundWorkerLongProgressGui : IDisposable
    {
        public enum CancellationMode
        {
            NotCancelable,
            Cancelable,
        }

        private Form _progressWindow;

        public BackgroundWorkerLongProgressGui(DoWorkEventHandler work, string text, CancellationMode cancellationMode, IWin32Window owner)
        {
            using (var worker = new BackgroundWorker { WorkerSupportsCancellation = cancellationMode == CancellationMode.Cancelable })
            {
                _progressWindow = createProgressWindow(text, cancellationMode == CancellationMode.Cancelable ? worker : null);
                Exception error = null;
                worker.DoWork += work;
                worker.RunWorkerCompleted += (_, e) =>
                {
                    error = e.Error;
                    _progressWindow.DialogResult = DialogResult.OK;
                };
                // Started once the window shows, so its closing always follows its opening.
                _progressWindow.Shown += (_, _) => worker.RunWorkerAsync();
                _progressWindow.ShowDialog(owner);

                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
        }

        private static Form createProgressWindow(string text, BackgroundWorker cancelableWorker)
        {
            var form = new Form
            {
                Text = text,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ControlBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(360, cancelableWorker == null ? 70 : 105),
            };
            form.Controls.Add(new Label { Text = text, AutoSize = true, Location = new Point(12, 12) });
            form.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 36), Size = new Size(336, 20) });
            if (cancelableWorker != null)
            {
                var cancelButton = new Button { Text = "Cancel", Location = new Point(273, 68), Size = new Size(75, 25) };
                cancelButton.Click += (_, _) =>
                {
                    cancelableWorker.CancelAsync();
                    cancelButton.Enabled = false;
                };
                form.Controls.Add(cancelButton);
            }
            // Only the end of the work closes the window.
            form.FormClosing += (_, e) => e.Cancel = form.DialogResult != DialogResult.OK;
            return form;
        }

        public void Dispose()
        {
            _progressWindow?.Dispose();
            _progressWindow = null;
        }
    }
}
