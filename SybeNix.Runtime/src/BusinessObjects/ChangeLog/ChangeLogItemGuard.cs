using System;
using SybeNix.Runtime.ProjectManagement.ProjectObjectProviders;

namespace SybeNix.Runtime.Code.BusinessObjects.ChangeLog
{

    /// <summary>
    /// \class ChangeLogItemGuard
    /// \brief Changelog item guard, to views from managers.
    /// 1. Creates a changelog item in the constructor
    /// 2. Assumes an copy is created before the ctor, then collects all changes over the lifetime of the guard.
    /// Finally these differences get added to the changlog item.
    /// </summary>
    public sealed class ChangeLogItemGuard : IDisposable
    {
        /// <summary>
        /// The change log item
        /// </summary>
        private readonly ChangeLogItem _item;

        /// <summary>
        /// The changelog provider on which a change has been registerd
        /// </summary>
        private readonly IChangeLogProvider _provider;

        /// <summary>
        /// Flag if the changes should be written to the database on Dispose()
        /// </summary>
        private bool _commit = true;


        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="provider">object participating in the chageslog system</param>
        /// <param name="operationType">Type of change operation</param>
        public ChangeLogItemGuard(IChangeLogProvider provider, ChangeLogOperationType operationType)
        {
            _provider = provider;
            // The setting is read here and again in Commit; if it changes in between, Commit may
            // run with no item created.
            if (provider.Project.Settings.EnableChangeLog)
            {
                _item = provider.Project.ChangeLogManager.CreateNewChangeLogItem();
                _item.OperationType = operationType;
                // The before-state is captured here, so the guard must be created before the edit
                // starts.
                provider.Project.ChangeLogManager.FillChangeLogItemBefore(_item, provider);
            }
        }


        #region IDisposable members

        /// <summary>
        /// Write changes to the database, if not canceled
        /// </summary>
        public void Dispose()
        {
            // Dispose writes at most once: Commit and Cancel both clear the flag, so disposing
            // after either does nothing more.
            if(_commit)
            {
                Commit();
            }
        }

        #endregion

        /// <summary>
        /// Cancel the operation
        /// </summary>
        public void Cancel()
        {
            // Cancelling after Commit has no effect, since the item is already stored.
            _commit = false;
        }



        /// <summary>
        /// Fills in the after-state and saves the item; after this, Dispose does not save again.
        /// </summary>
        public void Commit()
        {
            if (_item != null && _provider.Project.Settings.EnableChangeLog)
            {
                // Fill remaining stuff
                _provider.Project.ChangeLogManager.FillChangeLogItemAfter(_item, _provider);
                _item.Store();
            }

            // Cleared even when logging is off, so a later Dispose does not call Commit a second
            // time.
            _commit = false;            
        }


    }
}
