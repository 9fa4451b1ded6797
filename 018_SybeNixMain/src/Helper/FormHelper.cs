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
}
