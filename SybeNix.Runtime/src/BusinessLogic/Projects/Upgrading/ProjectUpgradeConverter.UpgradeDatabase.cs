/*
 * Runs the database part of a project format upgrade inside a write-protocol schema migration and
 * marks the converter when that path fails.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using System;
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
    using SybeNix.Runtime.Code.Data.VistaDB;
    using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
    using SybeNix.Runtime.Properties;

    /// <summary>
    /// Aktualisiert das Projektformat in einen höheren Format-Stand.
    /// </summary>
    public sealed partial class ProjectUpgradeConverter : IDisposable
    {
        /// <summary>
        /// Local passwords are migrated only through Complete, which runs after UpgradeDatabaseCore
        /// returns without throwing.
        /// </summary>
        private void UpgradeDatabase(bool migrateLocalPasswords)
        {
            // With nothing to upgrade and no force, the write protocol is still checked; that
            // check sits outside the try, so its failure does not set _writeProtocolFailed.
            if (!this.NeedUpgradeDatabase && !this._force)
            {
                ProjectWriteProtocol.CheckLoaded(this._project);
                return;
            }
            try
            {
                // The using disposes the migration on every path, including when the core upgrade
                // throws and Complete is skipped.
                using (ProjectWriteProtocolMigration migration = ProjectWriteProtocol.PrepareSchemaMigration(this._project))
                {
                    this.UpgradeDatabaseCore();
                    migration.Complete(migrateLocalPasswords);
                }
                ProjectWriteProtocol.CheckLoaded(this._project);
            }
            catch
            {
                // A failure in preparation, upgrade, completion or the final check sets the flag
                // before being rethrown with its original stack.
                this._writeProtocolFailed = true;
                throw;
            }
        }

        #region Migrations von 1.7.20

        /// <summary>
        /// Upgrade von 1.7.20.0 auf 1.8.0.0
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private object performUpdateToVersion180()
        {
            return false;
        }

        /// <summary>
        /// Upgrade von 1.7.20.0 auf 1.8.4.0
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private object performUpdateToVersion184()
        {
            return false;
        }
        #endregion
    }
}
