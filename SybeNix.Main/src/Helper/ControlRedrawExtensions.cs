/*
 * Pauses and resumes window painting with the WM_SETREDRAW message. A disposable scope resumes
 * painting once, either on disposal or from the finalizer. Opt-in timing measurements write begin
 * and end lines, with elapsed milliseconds, to the central log.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Helper
{
    public static class ControlRedrawExtensions
    {
        private const int WMSetredraw = 11;

        [DllImport("user32.dll")]
        private static extern int SendMessage(nint hWnd, int wMsg, bool wParam, int lParam);

        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet; painting stays off
        /// until ResumeDrawing.
        /// </summary>
        public static void SuspendDrawing(this Control parent)
        {
            SendMessage(parent.Handle, WMSetredraw, false, 0);
        }

        public static void ResumeDrawing(this Control parent)
        {
            // Re-enabling redraw does not repaint by itself, so Refresh invalidates and repaints
            // the control and its children.
            SendMessage(parent.Handle, WMSetredraw, true, 0);
            parent.Refresh();
        }
    }

    /// <summary>
    /// Scope helper for bulk child mutations while the parent drawing state
    /// is suspended. Disposal is idempotent and finalization is only an
    /// emergency safety net for callers that bypass <c>using</c>.
    /// </summary>
    public sealed class ControlRedrawPauser : System.IDisposable
    {
        private readonly System.Windows.Forms.Control _parent;
        /// <summary>
        /// This flag makes the second and later release calls no-ops, so drawing is resumed at most
        /// once.
        /// </summary>
        private bool _released;

        public ControlRedrawPauser(System.Windows.Forms.Control parent)
        {
            _parent = parent;
            _parent.SuspendDrawing();
        }

        ~ControlRedrawPauser()
        {
            release();
        }

        /// <summary>
        /// As an explicit interface implementation, Dispose is reachable only through IDisposable,
        /// for example from a using block.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            release();
        }

        private void release()
        {
            if (_released)
                return;

            _released = true;
            _parent.ResumeDrawing();
            _parent.Update();
        }
    }

    internal static class DialogCloseTiming
    {
        /// <summary>
        /// The variable is read once, at type initialization; only the exact value "1" enables
        /// timing.
        /// </summary>
        private static readonly bool Enabled =
            System.Environment.GetEnvironmentVariable(
                "GARRAVIO_DIALOG_CLOSE_TIMING") == "1";

        internal static System.IDisposable Measure(string owner, string phase)
        {
            // When timing is disabled, callers receive null and rely on using accepting a null
            // resource.
            return Enabled ? new Measurement(owner, phase) : null;
        }

        private sealed class Measurement : System.IDisposable
        {
            private readonly string _owner;
            private readonly string _phase;
            private readonly Stopwatch _timer;

            internal Measurement(string owner, string phase)
            {
                _owner = owner;
                _phase = phase;
                LogCentral.Current.Info(
                    $"[DialogCloseTiming] {_owner} {_phase} begin; " +
                    $"thread={System.Environment.CurrentManagedThreadId}");
                // The timer starts after the begin log line, so the logging cost is not counted.
                _timer = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                var log = LogCentral.Current;
                // The elapsed time uses invariant culture with two decimals, for example 12.3456
                // ms is logged as "12.35".
                log.Info(
                    $"[DialogCloseTiming] {_owner} {_phase} end; " +
                    $"elapsedMs={_timer.Elapsed.TotalMilliseconds.ToString("F2", CultureInfo.InvariantCulture)}; " +
                    $"thread={System.Environment.CurrentManagedThreadId}");
            }
        }
    }
}
