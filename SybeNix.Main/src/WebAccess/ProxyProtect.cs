/*
 * Wraps a web call in a retry loop that reacts only to WebException. WantShowProxyDialog
 * classifies each failure, and the loop then does one of three things: it retries at once after a
 * forced garbage collection, it shows a proxy settings callback before the next try, or it
 * rethrows. DoProxyProtect and DoProxyProtectAsync each hand their protected delegate and a proxy
 * callback to a private loop of the same shape; one loop runs synchronously and the other awaits.
 * In the synchronous path, a confirmed dialog stores the proxy through WebServiceManager.Current,
 * which persists it and drops that manager's cached clients.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.Http;

namespace SybeNix.Main.WebAccess
{
    internal static class ProxyProtect
    {
        /// <summary>
        /// The attempt count is raised before each call and checked only after a failure, so a call
        /// that keeps failing runs 11 times. On the 11th WebException retryCount is 11, which
        /// exceeds 10, and the exception is rethrown.
        /// </summary>
        internal const int MaxRetryCount = 10;

        public delegate void ProxyMethodToProtectDelegate();

        public delegate Task ProxyMethodToProtectDelegateAsync();

        /// <summary>
        /// A null methodToProtect returns at once without running anything. When the dialog is confirmed, the
        /// new proxy is saved and assigned to the client before the next attempt.
        /// </summary>
        public static void DoProxyProtect(WebClient client, Control currentForm, ProxyMethodToProtectDelegate methodToProtect)
        {
            // The callback runs on the loop's thread, so the dialog is marshaled to the UI thread
            // through syncInvoke. The captured result is set before the return below reads it,
            // because the marshaled call completes before syncInvoke returns.
            doProxyProtect(client, methodToProtect, proxyClient =>
            {
                var result = false;

                syncInvoke(currentForm, new MethodInvoker(() =>
                {
                    using (var proxyDialog = new ConfigureWebServiceProxyServerForm())
                    {
                        // The dialog is prefilled with the current effective proxy, meaning the
                        // system proxy carrying any saved credentials.
                        proxyDialog.SetProxySettings(WebServiceManager.Current.WebProxy);
                        if (proxyDialog.ShowDialog(currentForm) == DialogResult.OK)
                        {
                            WebServiceManager.Current.SetProxySettings(proxyDialog.GetWebProxy());
                            // When proxyClient is null, only the stored setting changes and no
                            // client is updated here.
                            if (proxyClient != null)
                                proxyClient.Proxy = WebServiceManager.Current.WebProxy;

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

        private delegate bool ConfigureProxyDelegate();

        private delegate bool ConfigureClientProxyDelegate(WebClient client);

        /// <summary>
        /// Only WebException is caught. Any other exception from methodToProtect passes straight through without
        /// a retry.
        /// </summary>
        private static void doProxyProtect(WebClient client, ProxyMethodToProtectDelegate methodToProtect, ConfigureClientProxyDelegate configureProxy)
        {
            // A null delegate makes the whole call a no-op: nothing runs and no exception is
            // raised.
            if (methodToProtect != null)
            {
                var retryCount = 0;
                while (true)
                {
                    retryCount++;

                    try
                    {
                        methodToProtect();
                        // The loop ends on the first successful call. A repeat only happens
                        // through the catch below.
                        break;
                    }
                    catch (WebException ex)
                    {
                        LogCentral.Current.LogWarn($"{retryCount}. time caught web exception {ex.Message} (Status {ex.Status}).");
                        if (retryCount > MaxRetryCount)
                        {
                            LogCentral.Current.LogWarn($"Caught 407 for the {retryCount}th time. canceling.");
                            throw;
                        }

                        // Example: the first attempt fails with ReceiveFailure, so retryCount is 1
                        // and the result is TryAgain. If the second attempt fails the same way
                        // without a 407 response, the result is Throw and the loop ends.
                        var wantShowProxyTestResult = WantShowProxyDialog(ex, retryCount);
                        switch ( wantShowProxyTestResult )
                        {
                            case WantShowTestResult.ShowProxyDialog:
                                LogCentral.Current.LogWarn("HTTP 407 returned. Showing proxy dialog now.");

                                // When no callback is given or the callback returns false, the
                                // original WebException is rethrown with its stack intact, because
                                // a bare throw is used.
                                if (configureProxy == null || !configureProxy(client))
                                {
                                    System.Diagnostics.Trace.TraceInformation("Proxy dialog canceled. Finish.");
                                    throw;
                                }

                                break;
                            case WantShowTestResult.Throw:
                                LogCentral.Current.LogInfo("Proxy should not be shown. Throwing.");
                                throw;
                            case WantShowTestResult.TryAgain:
                                LogCentral.Current.LogInfo("Proxy should not be shown. Sleeping and trying again.");
                                // No wait happens here; the loop simply runs methodToProtect again after the
                                // collect.
                                SleepAndCleanup();

                                break;
                            default:
                                // Only reached if WantShowTestResult gains a member that this
                                // switch does not handle.
                                throw new ArgumentOutOfRangeException("res", wantShowProxyTestResult, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When called from another thread, this runs del on the control's thread through Invoke
        /// and waits for it to finish. A null control, or a call already on that thread, runs del
        /// inline, because a null InvokeRequired does not compare equal to true.
        /// </summary>
        private static void syncInvoke(ISynchronizeInvoke control, MethodInvoker del)
        {
            if (control?.InvokeRequired == true)
            {
                control.Invoke(del, null);
            }
            else
            {
                del();
            }
        }

        /// <summary>
        /// Applies the same retry policy as DoProxyProtect to an awaitable call. No WebClient is
        /// involved, so the proxy callback takes no client.
        /// </summary>
        public static async Task DoProxyProtectAsync(Control currentForm, ProxyMethodToProtectDelegateAsync methodToProtect)
        {
            await doProxyProtectAsync(methodToProtect, () =>
            {
                var result = false;

                syncInvoke(currentForm, new MethodInvoker(() =>
                {
                    result = false;
                }));

                return result;
            });
        }

        /// <summary>
        /// Mirrors doProxyProtect but awaits the call. A WebException from the returned task, or
        /// one thrown before the task is returned, is caught the same way as in the synchronous
        /// loop.
        /// </summary>
        private static async Task doProxyProtectAsync(ProxyMethodToProtectDelegateAsync methodToProtect, ConfigureProxyDelegate configureProxy)
        {
            if (methodToProtect != null)
            {
                var retryCount = 0;
                while (true)
                {
                    retryCount++;

                    try
                    {
                        await methodToProtect();
                        break;
                    }
                    catch (WebException ex)
                    {
                        LogCentral.Current.LogWarn($"{retryCount}. time caught web exception {ex.Message} (Status {ex.Status}).");
                        if (retryCount > MaxRetryCount)
                        {
                            LogCentral.Current.LogWarn($"Caught 407 for the {retryCount}th time. canceling.");
                            throw;
                        }

                        var wantShowProxyTestResult = WantShowProxyDialog(ex, retryCount);
                        switch (wantShowProxyTestResult)
                        {
                            case WantShowTestResult.ShowProxyDialog:
                                LogCentral.Current.LogWarn("HTTP 407 returned. Showing proxy dialog now.");

                                if (configureProxy == null || !configureProxy())
                                {
                                    System.Diagnostics.Trace.TraceInformation("Proxy dialog canceled. Finish.");
                                    throw;
                                }

                                break;
                            case WantShowTestResult.Throw:
                                LogCentral.Current.LogInfo("Proxy should not be shown. Throwing.");
                                throw;
                            case WantShowTestResult.TryAgain:
                                LogCentral.Current.LogInfo("Proxy should not be shown. Sleeping and trying again.");
                                SleepAndCleanup();

                                break;
                            default:
                                throw new ArgumentOutOfRangeException("res", wantShowProxyTestResult, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The outcome of classifying a WebException. The loops repeat the call after TryAgain, and
        /// after ShowProxyDialog only when the callback confirms; after Throw they rethrow.
        /// </summary>
        internal enum WantShowTestResult
        {
            ShowProxyDialog,
            Throw,
            TryAgain
        }

        internal static void SleepAndCleanup()
        {
            ZspSimpleFileAccessProtector.DoGarbageCollect(true, true);
        }

        /// <summary>
        /// Two statuses get one immediate retry: ReceiveFailure or ServerProtocolViolation on
        /// attempt 1 return TryAgain, and from attempt 2 onward they fall through to the response
        /// check. Only an HTTP 407 response leads to ShowProxyDialog. Every other case, including a
        /// WebException without a response, returns Throw.
        /// </summary>
        internal static WantShowTestResult WantShowProxyDialog(WebException x, int retryCount)
        {
            switch (x.Status)
            {
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.ServerProtocolViolation:
                    {
                        if (retryCount <= 1)
                        {
                            return WantShowTestResult.TryAgain;
                        }

                        break;
                    }
            }

            // Response is null when no HTTP reply was received, and the type pattern then does not
            // match.
            if (x.Response is HttpWebResponse webResponse)
            {
                if (webResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    return WantShowTestResult.ShowProxyDialog;
                }
            }

            return WantShowTestResult.Throw;
        }
    }
}
