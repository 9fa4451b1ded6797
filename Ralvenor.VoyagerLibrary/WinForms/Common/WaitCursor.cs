using System.Windows.Forms;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
    /// <summary>
    /// How WaitCursor shows that the program is busy.
    /// </summary>
    public enum WaitCursorOption
    {
        /// <summary>The wait cursor on the control's whole form.</summary>
        Default,
        /// <summary>Only the current cursor changes; the form's cursor stays.</summary>
        NoLockFormCursor,
        /// <summary>Nothing changes.</summary>
        DontChangeCursor,
        Wait = Default,
        ShortSleep = Default,
        NoSleep = Default,
        ShowWaitCursor = Default,
        WaitIfOnUiThread = Default,
        PaintMessages = Default,
        CaptureAndRestore = Default,
        CreateAsActiveForm = Default,
        AnimatedCursorImmediate = Default,
        WaitOnNothing = DontChangeCursor,
        DoNotUse = DontChangeCursor
    }

    /// <summary>
    /// Shows the wait cursor until disposed: using (new WaitCursor(this)) { … }.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Form _form;
        private readonly bool _formWasWaiting;
        private readonly Cursor _previousCursor;
        private readonly bool _changed;

        public WaitCursor(Control control) : this(control, WaitCursorOption.Default)
        {
        }

        public WaitCursor(IWin32Window owner) : this(owner as Control, WaitCursorOption.Default)
        {
        }

        public WaitCursor(WaitCursorOption option) : this(null, option)
        {
        }

        /// <summary>For an owner window given as IWin32Window (a form or control; otherwise only the cursor changes).</summary>
        public WaitCursor(IWin32Window owner, WaitCursorOption waitCursorOption) : this(owner as Control, waitCursorOption)
        {
        }

        public WaitCursor(Control control, WaitCursorOption option)
        {
            if (option == WaitCursorOption.DontChangeCursor) return;
            _changed = true;
            _previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            if (option != WaitCursorOption.NoLockFormCursor && control?.FindForm() is { IsDisposed: false } form)
            {
                _form = form;
                _formWasWaiting = form.UseWaitCursor;
                form.UseWaitCursor = true;
            }
        }

        public void Dispose()
        {
            if (!_changed) return;
            if (_form is { IsDisposed: false }) _form.UseWaitCursor = _formWasWaiting;
            Cursor.Current = _previousCursor ?? Cursors.Default;
        }
    }

    public enum InvokeMode
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        Synchronous,
        /// <summary>Queues the action on the UI thread and returns at once.</summary>
        BeginInvoke,
        /// <summary>As Synchronous, but a control without window handle throws instead of running the action here.</summary>
        AlwaysInvokeOrThrow
    }

    public static class ControlInvokeExtensions
    {
        /// <summary>
        /// Runs the action on the control's UI thread; on that thread (or for a control without
        /// a window handle) it runs at once.
        /// </summary>
        public static void InvokeOnUiThread(this Control control, InvokeMode mode, Action action)
        {
            if (action == null) return;
            if (control == null || !control.IsHandleCreated)
            {
                if (mode == InvokeMode.AlwaysInvokeOrThrow)
                    throw new InvalidOperationException("The control has no window handle to invoke on.");
                action();
                return;
            }
            if (!control.InvokeRequired)
            {
                action();
            }
            else if (mode == InvokeMode.BeginInvoke)
            {
                control.BeginInvoke(action);
            }
            else
            {
                control.Invoke(action);
            }
        }
    }
}
