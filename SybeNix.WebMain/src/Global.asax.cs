/*
 * Wires application-wide startup, logging and error handling for the web application. At start it
 * registers bundles, authentication and routes, and points the logging library at its
 * configuration file. It also attaches web environment details to error, critical and debug log
 * entries, and hooks AppDomain and DevExpress callback errors before loading the reporting
 * libraries. Request errors are logged and, when useCustomErrors allows, stored in session state
 * before the user is redirected to ~/error. Application_End sets a flag that silences later
 * errors, and each session start and end pairs a WebFormsHost.Create with a WebFormsHost.Shutdown.
 */
using System;
using System.Web;
using Microsoft.AspNet.FriendlyUrls;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.App_Start;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Set once the application ends and never reset, so afterwards errors are ignored for this
        /// application instance.
        /// </summary>
        private bool _isShutDown;

        private void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
            BundleConfig.RegisterBundles(System.Web.Optimization.BundleTable.Bundles);
            AuthConfig.RegisterOpenAuth();
            RouteConfig.RegisterRoutes(System.Web.Routing.RouteTable.Routes);

            LogCentral.FindConfigurationFilePath += logCentral_FindConfigurationFilePath;
            // The enrichment handler is attached before more-information events are enabled below;
            // log entries of other types get nothing appended.
            LogCentral.Current.RequestMoreInformation += delegate(object sender1, LogCentralRequestMoreInformationEventArgs e1)
            {
                // Provide information about the IIS server/ WebForms Client environment. 
                if (e1.Type == LogType.Error || e1.Type == LogType.Critical || e1.Type == LogType.Debug)
                {
                    // A failure while collecting the environment text is appended as a short
                    // message instead of throwing out of the middle of a logging call.
                    try
                    {
                        var moreInformationMessage = new System.Text.StringBuilder();
                        moreInformationMessage.AppendLine();
                        moreInformationMessage.AppendLine();
                        moreInformationMessage.AppendLine("------------->");

                        moreInformationMessage.AppendLine(LoggingInformation.WebEnvironment);
                        moreInformationMessage.AppendLine("<-------------");
                        moreInformationMessage.AppendLine();
                        e1.MoreInformationMessage.Append(moreInformationMessage);
                    }
                    catch (Exception exception)
                    {
                        e1.MoreInformationMessage.Append($"Error adding more information during logging error. The error was: {exception.Message}");
                    }
                }
            };

            LogCentral.Current.EnableMoreInformationEvents = true;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            DevExpress.Web.ASPxWebControl.CallbackError += ASPxWebControl_CallbackError;

            SybeNix.BuiltInReportsLibrary.Helper.ForceLoad.Force();

            SybeNix.ReportingHelpers.Loader.Load();
        }

        /// <summary>
        /// Reads the server's last error from the current HTTP context and logs it, so DevExpress
        /// callback failures reach the same log as page errors.
        /// </summary>
        private static void ASPxWebControl_CallbackError(object sender, EventArgs e)
        {
            HttpServerUtility server = HttpContext.Current.Server;
            Exception exc = server.GetLastError();
            LogCentral.Current.LogError("Error during ASPxWebControl.CallbackError.", exc);
        }

        /// <summary>
        /// Prefers a dedicated Logging.config in the application root and falls back to Web.config
        /// without checking that the fallback exists.
        /// </summary>
        private static string logCentral_FindConfigurationFilePath(object sender)
        {
            var result = System.Web.Hosting.HostingEnvironment.MapPath("~/Logging.config");
            if (!System.IO.File.Exists(result))
            {
                result = System.Web.Hosting.HostingEnvironment.MapPath("~/Web.config");
            }

            return result;
        }

        /// <summary>
        /// The exception is logged only once Application_End has set the flag; before that the
        /// handler takes no action.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                if (_isShutDown)
                {
                    LogCentral.Current.LogError("Ignoring unhandled AppDomain exception while shutting down.", e.ExceptionObject as Exception);
                    return;
                }
            }
            catch (Exception x)
            {
                LogCentral.Current.Error(x, $"CurrentDomain_UnhandledException: {x.Message}");
            }
        }

        private void Application_End(object sender, EventArgs e)
        {
            // Code that runs on application shutdown
            _isShutDown = true;
        }

        private void Application_Error(object sender, EventArgs e)
        {
            // After shutdown the error is cleared so ASP.NET renders no error response for it.
            if (this._isShutDown)
            {
                Server.ClearError();
                return;
            }

            // Requests whose path contains "error" in any letter case are skipped, so a failure on
            // the ~/error page itself does not redirect back to that page again and again.
            if (Request.FilePath.ToLowerInvariant().IndexOf("error", StringComparison.Ordinal) >= 0)
            {
                return;
            }

            // GetBaseException unwraps wrapper exceptions such as HttpUnhandledException down to
            // the innermost cause, which is what gets logged and stored.
            Exception exc = Server.GetLastError().GetBaseException();

            // Response.Redirect and Response.End abort the thread this way, so these are normal
            // control flow and are not logged.
            if (exc is System.Threading.ThreadAbortException)
            {
                return;
            }

            LogCentral.Current.LogError("Application_Error occurred", exc);

            if (ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["useCustomErrors"], true))
            {
                try
                {
                    // HttpApplication.Session throws HttpException when the request has no session
                    // state; the redirect below still happens, just without the stored exception.
                    Session["TheException"] = exc;
                }
                catch (HttpException)
                {
                }

                // Cleared before redirecting so ASP.NET does not also render its own error page
                // for this request.
                Server.ClearError();
                var qs = new QueryString("~/error", false);
                qs.RedirectIntelligent();
            }
        }

        private void Session_Start(object sender, EventArgs e)
        {
            // Code that runs when a new session is started
            WebFormsHost.Create();
        }

        private void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.
            WebFormsHost.Shutdown();
        }
    }
}
