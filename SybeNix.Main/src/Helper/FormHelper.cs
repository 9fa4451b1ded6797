using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Helper;

public static class FormHelper
{
    /// <summary>
    /// Sicherer InvokeRequired-Abgriff (Control muss nicht gehandled sein!)
    /// </summary>
    public static IntPtr SafeGetHandle(this System.Windows.Forms.Control control)
    {
        // A null control yields IntPtr.Zero instead of throwing.
        if (control == null)
        {
            return IntPtr.Zero;
        }

        // Make quick access without Invoke when we are within the right Thread

        if (control.InvokeRequired)
        {
            IntPtr ret = IntPtr.Zero;

            // Control might not be handled yet, so update via thread
            control.Invoke(new System.Windows.Forms.MethodInvoker(() => { ret = control.Handle; }));

            return ret;
        }

        return control.Handle;
    }

    /// <summary>Runs the action on the control's UI thread in the given mode (see <see cref="ControlInvokeExtensions.InvokeOnUiThread"/>).</summary>
    public static void InvokeOnUiThread(System.Windows.Forms.Control control, InvokeMode mode, Action action) =>
        ControlInvokeExtensions.InvokeOnUiThread(control, mode, action);

    /// <summary>Queues the action on the control's UI thread and returns at once; on that thread it runs at once.</summary>
    public static void InvokeOnUiThread(this System.Windows.Forms.Control control, Action action) =>
        ControlInvokeExtensions.InvokeOnUiThread(control, InvokeMode.BeginInvoke, action);

    /// <summary>Runs the action on the control's UI thread and waits until it is done.</summary>
    public static void InvokeBlockingOnUiThread(System.Windows.Forms.Control control, Action action) =>
        control.InvokeBlockingOnUiThread(action);
}
