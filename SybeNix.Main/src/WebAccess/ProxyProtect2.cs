/*
 * Runs a caller's action in a loop, catching WebException and letting the user enter new proxy
 * settings before the next attempt. The public DoProxyProtect builds a dialog callback that
 * syncInvoke runs on the form's UI thread. The private overload keeps the attempt counter and
 * decides from each exception whether to call that callback or rethrow. No WebClient is involved;
 * confirming the dialog only changes the settings saved in WebServiceManager.Current.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.WebAccess
{
    /// <summary>
    /// Standalone variant of the retry loop, at most 11 attempts. Any 407, ReceiveFailure or
    /// ServerProtocolViolation opens the proxy dialog, with no plain retry.
    /// </summary>
    sealed class ProxyProtect2
    {
        private static void syncInvoke(ISynchronizeInvoke control, MethodInvoker del)
        {
            // A null control or a false InvokeRequired runs del inline. Invoke blocks until del
            // has finished, so result is set before the callback reads it.
            if (control?.InvokeRequired == true)
            {
                control.Invoke(del, null);
            }
            else
            {
                del();
            }
        }
        public delegate void ProxyMethodToProtectDelegate();

        public delegate bool ConfigureProxyDelegate();

        /// <summary>
        /// A null methodToProtect returns without running anything or showing a dialog.
        /// </summary>
        public static void DoProxyProtect(Form currentForm, ProxyMethodToProtectDelegate methodToProtect)
        {
            DoProxyProtect(methodToProtect,
                () =>
                {
                    var result = false;

                    syncInvoke(currentForm, new MethodInvoker(() =>
                    {
                        using (var proxyDialog = new ConfigureWebServiceProxyServerForm())
                        {
                            proxyDialog.SetProxySettings(WebServiceManager.Current.WebProxy);
                            if (proxyDialog.ShowDialog(currentForm) == DialogResult.OK)
                            {
                                // No client's Proxy is assigned here, so a retry differs only if
                                // the protected call reads the saved settings.
                                WebServiceManager.Current.SetProxySettings(proxyDialog.GetWebProxy());
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }));

                    return result;
                });
        }

        /// <summary>
        /// Unlike ProxyProtect, a transport failure here shows the dialog on every attempt.
        /// Cancelling it rethrows the original exception.
        /// </summary>
        private static void DoProxyProtect(ProxyMethodToProtectDelegate methodToProtect, ConfigureProxyDelegate configureProxy)
        {
            if (methodToProtect != null)
            {
                // Attempts are counted from 1. With MaxRetryCount 10, failures 1 to 10 can open
                // the dialog, and failure 11 gives retryCount 11 > 10 and rethrows.
                var retryCount = 0;
                while (true)
                {
                    retryCount++;

                    try
                    {
                        // Exceptions other than WebException leave the loop at once, without
                        // logging or a retry.
                        methodToProtect();
                        break;
                    }
                    catch (WebException ex)
                    {
                        LogCentral.Current.Warn($"{retryCount}. time caught web exception {ex.Message} (Status {ex.Status}).");
                        if (retryCount > ProxyProtect.MaxRetryCount)
                        {
                            LogCentral.Current.Warn($"Caught 407 for the {retryCount}th time. canceling.");
                            throw;
                        }

                        // The cast throws InvalidCastException if Response is set but is not an
                        // HttpWebResponse; that replaces the WebException.
                        if (ex.Status is WebExceptionStatus.ReceiveFailure or WebExceptionStatus.ServerProtocolViolation
                           || ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired
                           )
                        {
                            LogCentral.Current.Warn("HTTP 407 returned. Showing proxy dialog now.");

                            // Confirming leaves the catch block and the loop retries at once, with
                            // no delay and no garbage collect.
                            if (configureProxy == null || !configureProxy())
                            {
                                LogCentral.Current.Info("Proxy dialog canceled. Finish.");
                                throw;
                            }
                        }
                        else
                        {
                            // Any other status with no response, or with a non-407 HTTP response,
                            // ends the loop here.
                            throw;
                        }
                    }
                }
            }
        }
    }
}
