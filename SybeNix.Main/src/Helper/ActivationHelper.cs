namespace SybeNix.Main
{
    /// <summary>
    /// Brings a form to the front, restoring it first when it is minimized.
    /// </summary>
    public static class ActivationHelper
    {
        public static void Activate(Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }
            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
            form.BringToFront();
            form.Activate();
        }
    }
}
