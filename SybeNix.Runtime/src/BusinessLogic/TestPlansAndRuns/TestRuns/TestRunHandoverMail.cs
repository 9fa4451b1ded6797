using System;
using System.Net.Mail;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    /// <summary>
    /// Notifies the recipient of a handed over test run by e-mail (best effort:
    /// failures are reported by the returned status)
    /// </summary>
    internal static class TestRunHandoverMail
    {
        /// <summary>
        /// Notifies the recipient by e-mail and reports the result of the attempt
        /// </summary>
        /// <param name="project">The project the run belongs to</param>
        /// <param name="run">The handed over test run</param>
        /// <param name="recipient">The new executor (and hence the recipient of the mail)</param>
        public static TestRunHandoverMailStatus Notify(Project project, TestRun run, User recipient)
        {
            // Every failure, including sending, is turned into a status so a handover never fails
            // because of the mail.
            try
            {
                if (!project.Settings.IsSmtpClientConfigured)
                {
                    return TestRunHandoverMailStatus.NotConfigured;
                }

                // An empty, missing or malformed address counts as missing rather than as a
                // failure.
                if (!MailAddress.TryCreate(recipient.EMail, out MailAddress recipientAddress))
                {
                    return TestRunHandoverMailStatus.MissingAddress;
                }

                // No mail is sent without a usable link, since the link is the purpose of the
                // message.
                Uri link = BuildLink(project.Settings.WebAccessBaseUrl, project.UniqueID, run.ID);
                if (link == null)
                {
                    return TestRunHandoverMailStatus.MissingLink;
                }

                string body = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Resources.RunHandoverMailBody, run.Name, project.Name);

                IEMailSendingProvider emailSendingProvider = project.Context.EMailSendingProvider;

                emailSendingProvider.SendEMail(new EMailInformation
                {
                    ReceiverEMailAddresses = new[] { recipientAddress.Address },
                    MessageSubject = Resources.RunHandoverMailSubject,
                    MessageBody = body + Environment.NewLine + link.AbsoluteUri
                });

                return TestRunHandoverMailStatus.Sent;
            }
            catch (Exception ex)
            {
                // Only the exception type and SMTP status are logged, not the message, which could
                // contain address details.
                string statusCode = ex is SmtpException smtpEx ? smtpEx.StatusCode.ToString() : "n/a";
                LogCentral.Current.LogWarn("Handover mail for run " + run.ID + " failed (" + ex.GetType().Name + ", SMTP status "
                    + statusCode + ")." + Environment.NewLine + ex.StackTrace);
                return TestRunHandoverMailStatus.Failed;
            }
        }

        /// <summary>
        /// Builds an absolute login link leading to the given run of the given project.
        /// Null if no valid link can be built.
        /// </summary>
        private static Uri BuildLink(string configuredBase, Guid projectId, int runId)
        {
            // Only absolute http or https bases without credentials, query or fragment are
            // accepted; a path starting with "//" is rejected so the appended path cannot be read
            // as a different host.
            if (!Uri.TryCreate(configuredBase, UriKind.Absolute, out Uri baseUri)
                || (baseUri.Scheme != Uri.UriSchemeHttp && baseUri.Scheme != Uri.UriSchemeHttps)
                || baseUri.UserInfo.Length > 0 || baseUri.Query.Length > 0 || baseUri.Fragment.Length > 0
                || baseUri.AbsolutePath.StartsWith("//", StringComparison.Ordinal))
            {
                return null;
            }

            string appPath = baseUri.AbsolutePath.TrimEnd('/');
            // The return target stays relative to the same host, e.g.
            // "/app/project/testrun/testcases/42".
            string returnTarget = appPath + "/project/testrun/testcases/" + runId.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // The authority (host, port, scheme) is taken unchanged from the configured base, path and projectUnique are appended
            return new Uri(baseUri, appPath + "/project/account/login?projectUnique="
                + projectId.ToString("D") + "&returnUrl=" + Uri.EscapeDataString(returnTarget));
        }
    }
}
