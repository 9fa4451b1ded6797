/*
 * Carries the host that project business logic runs against and marks whether a run is scheduled
 * maintenance. Such a context comes only from the dedicated factory, which rejects a host with a
 * logged-in user. Code that may run only unattended calls EnsureScheduledMaintenance before it
 * acts.
 */
#nullable enable

using System;

using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.EMails;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public sealed class ProjectContext
    {
        internal const string ScheduledAuditName = "<GARRAVIO Scheduler>";

        /// <summary>
        /// The setter is internal, so code in this assembly can swap the host after creation;
        /// EnsureScheduledMaintenance therefore checks the current host again.
        /// </summary>
        public RuntimeAppBaseHost Host { get; internal set; }

        /// <summary>
        /// The init accessor is private, so only the factories here can set this flag.
        /// </summary>
        public bool IsScheduledMaintenance { get; private init; }

        public static ProjectContext CreateForScheduledMaintenance(
            RuntimeAppBaseHost host
        )
        {
            if (host.CurrentUser != null)
            {
                throw new InvalidOperationException(
                    "Scheduled project maintenance requires a host without a current user."
                );
            }

            return new ProjectContext()
            {
                Host = host,
                IsScheduledMaintenance = true,
            };
        }

        /// <summary>
        /// Both conditions must hold at the time of the call: the flag alone is not enough, because
        /// the host may have gained a current user since creation.
        /// </summary>
        internal void EnsureScheduledMaintenance()
        {
            if (
                !IsScheduledMaintenance
                || Host.CurrentUser != null
            )
            {
                throw new InvalidOperationException(
                    "An explicit scheduled project maintenance context is required."
                );
            }
        }

        /// <summary>
        /// Gives an ordinary context with IsScheduledMaintenance false and no check on the host's
        /// user.
        /// </summary>
        public static ProjectContext Create(RuntimeAppBaseHost host)
        {
            return new ProjectContext()
            {
                Host = host,
            };
        }

        public IEMailSendingProvider EMailSendingProvider
        {
            get
            {
                // The direct cast throws InvalidCastException if the host does not implement
                // IEMailSendingProvider.
                return (IEMailSendingProvider)Host;
            }
        }
    }
}
