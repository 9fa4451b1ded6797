using System;
using System.Windows.Forms;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
    /// <summary>Runs actions on a control's UI thread (see <see cref="ControlInvokeExtensions.InvokeOnUiThread"/>).</summary>
    public static class FormHelper
    {
        public static void InvokeOnUiThread(Control control, InvokeMode mode, Action action) =>
            control.InvokeOnUiThread(mode, action);

        /// <summary>Runs the action on the control's UI thread and waits until it is done.</summary>
        public static void InvokeBlockingOnUiThread(this Control control, Action action) =>
            control.InvokeOnUiThread(InvokeMode.Synchronous, action);

        /// <summary>Queues the action on the control's UI thread and returns at once; on that thread it runs at once.</summary>
        public static void InvokeNonBlockingOnUiThread(this Control control, Action action) =>
            control.InvokeOnUiThread(InvokeMode.BeginInvoke, action);
    }
}
