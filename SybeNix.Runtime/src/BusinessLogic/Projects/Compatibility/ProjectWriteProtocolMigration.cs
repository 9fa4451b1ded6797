/*
 * Runs a project's write-protocol install inside a scope that makes itself the ambient migration
 * and keeps whichever was ambient before as Previous. The constructor builds a second querier on a
 * marked copy of the source connection string, takes a lease and installs the requested protocol.
 * While the scope is active, Allow, Allows and Matches answer token and connection checks.
 * Complete does the final install and grants its result. Dispose restores Previous, revokes
 * allowed tokens unless Complete finished, releases the lease and clears cached data, so nested
 * instances must be disposed in reverse order of creation.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility
{
    public sealed class ProjectWriteProtocolMigration : IDisposable
    {
        /// <summary>
        /// Released by Dispose, or at once if the install in the constructor throws.
        /// </summary>
        private readonly IDisposable lease;
        private readonly SmartConnectionString sourceConnection;
        private readonly Action<bool, string, VistaDB.DDA.IVistaDBDatabase> checkpoint;
        /// <summary>
        /// Can be raised to 187 in the constructor before the first install.
        /// </summary>
        private readonly int requestedProtocol;
        /// <summary>
        /// Set only after Grant succeeds, so Dispose revokes tokens whenever Complete did not
        /// finish.
        /// </summary>
        private bool completed;
        private bool disposed;

        internal Project Project { get; }
        internal IAdoNetQuerier Querier { get; }
        internal ProjectWriteProtocolMigration Previous { get; }

        /// <summary>
        /// Defaults the requested protocol to 185.
        /// </summary>
        internal ProjectWriteProtocolMigration(
            IAdoNetQuerier original,
            Project project = null,
            Action<bool, string, VistaDB.DDA.IVistaDBDatabase> checkpoint = null)
            : this(original, project, 185, checkpoint)
        {
        }

        private readonly HashSet<string> allowedTokens =
            new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// The GUID in "N" format makes the name unique for each instance.
        /// </summary>
        internal string SqlApplicationName { get; } =
            "SybeNix.WriteProtocol185.Migration." +
            Guid.NewGuid().ToString("N");

        internal ProjectWriteProtocolMigration(
            IAdoNetQuerier original,
            Project project,
            int requestedProtocol,
            Action<bool, string, VistaDB.DDA.IVistaDBDatabase> checkpoint = null,
            bool upgradePasswordVerifierProtocol = false)
        {
            this.requestedProtocol = requestedProtocol;
            this.checkpoint = checkpoint;
            Project = project;
            sourceConnection = new SmartConnectionString(original.ConnectionString);
            // The scope becomes ambient before the try, so the outer catch can restore Previous on
            // any failure, including a failed lease.
            Previous = ProjectWriteProtocol.Ambient.Value;
            ProjectWriteProtocol.Ambient.Value = this;

            try
            {
                // The new querier reuses the original's cache manager and command timeout but
                // connects with the marked string.
                var protectedConnection = ProjectWriteProtocol.MarkConnectionString(
                    sourceConnection);
                Querier = new SybeNixConnectionStringInfo(
                        protectedConnection,
                        false)
                    .CreateQuerierInstance();
                Querier.Initialize(original.CacheManager);
                Querier.ConnectionString = protectedConnection;
                Querier.CommandTimeoutSeconds = original.CommandTimeoutSeconds;
                lease = ProjectWriteProtocol.AcquireLease(Querier);
                try
                {
                    // With the flag set and row ID 1 holding 186, the request becomes 187. If the
                    // table is missing, the query is skipped.
                    if (upgradePasswordVerifierProtocol
                        && Querier.ContainsTable("ProjectWriteProtocol")
                        && Convert.ToInt32(Querier.ExecuteValue(
                            "SELECT [Protocol] FROM [ProjectWriteProtocol] WHERE [ID]=1"))
                        == 186)
                    {
                        this.requestedProtocol = 187;
                    }
                    ProjectWriteProtocol.Install(
                        Querier,
                        true,
                        true,
                        checkpoint,
                        this.requestedProtocol);
                }
                catch
                {
                    lease.Dispose();
                    throw;
                }
            }
            catch
            {
                foreach (var token in allowedTokens)
                    ProjectWriteProtocol.Revoke(token);
                ProjectWriteProtocol.Ambient.Value = Previous;
                throw;
            }
        }

        internal bool IsActive => !disposed;

        /// <summary>
        /// Returns false after Dispose, even for a token that was added.
        /// </summary>
        internal bool Allows(string token)
        {
            return IsActive && allowedTokens.Contains(token);
        }

        internal void Allow(string token)
        {
            allowedTokens.Add(token);
        }

        internal bool Matches(SmartConnectionString value)
        {
            // Returns false when inactive or when either connection is VistaDB. Otherwise the
            // strings are compared case-insensitively after StripConnectionString.
            if (!IsActive || value.IsVistaDB() || sourceConnection.IsVistaDB())
                return false;
            return string.Equals(
                ProjectWriteProtocol.StripConnectionString(value.ConnectionString),
                ProjectWriteProtocol.StripConnectionString(sourceConnection.ConnectionString),
                StringComparison.OrdinalIgnoreCase);
        }

        public void Complete()
        {
            Complete(false);
        }

        internal void Complete(bool migrateLocalPasswords)
        {
            var protocol = requestedProtocol;
            // If the stored protocol is already 187, it stays and is not reinstalled. If it is
            // lower and CanMigrateLocalPasswordsOnUpgrade allows it, 187 is installed first. In
            // both cases the stored passwords are then migrated.
            if (migrateLocalPasswords && Project != null)
            {
                var existing = Convert.ToInt32(Querier.ExecuteValue(
                    "SELECT [Protocol] FROM [ProjectWriteProtocol] WHERE [ID]=1"));
                if (existing == 187
                    || ProjectWriteProtocol.CanMigrateLocalPasswordsOnUpgrade(Project))
                {
                    protocol = 187;
                    if (existing != protocol)
                    {
                        ProjectWriteProtocol.Install(
                            Querier,
                            true,
                            true,
                            checkpoint,
                            protocol);
                    }
                    SybeNix.Runtime.Code.BusinessLogic.UserManagement.User
                        .MigrateStoredLocalPasswords(Project);
                }
            }
            // The last install uses false as its second argument, and only its result is granted.
            ProjectWriteProtocol.Grant(ProjectWriteProtocol.Install(
                Querier,
                false,
                true,
                checkpoint,
                protocol));
            completed = true;
        }

        public void Dispose()
        {
            // A repeated Dispose does nothing.
            if (disposed)
                return;
            disposed = true;
            ProjectWriteProtocol.Ambient.Value = Previous;
            if (!completed)
            {
                foreach (var token in allowedTokens)
                    ProjectWriteProtocol.Revoke(token);
            }
            // The lease is released before cached data is invalidated. The cache step is skipped
            // when there is no cache manager.
            lease.Dispose();
            Querier.CacheManager?.InvalidateData();
        }
    }
}
