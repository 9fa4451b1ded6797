/*
 * Switches off the project's query cache and dependency tracking for the life of an instance,
 * saving the prior flags on construction and writing them back on dispose or finalization.
 */
using System;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Project {
    internal class InternalProjectRecalculationDisabler : IDisposable {
        private readonly BusinessObjects.Projects.Project _project;
        private readonly bool _restoreTo;
        private readonly bool _wasActive;

        public InternalProjectRecalculationDisabler(BusinessObjects.Projects.Project project) {
            _project = project;

            // Saving each flag before clearing it means a nested disabler restores false, leaving
            // the outer one's state intact.
            _wasActive = _project.DataQuerier.CacheManager.IsActive;
            _project.DataQuerier.CacheManager.IsActive = false;

            _restoreTo = _project.DependencyManager.IsEnabled;
            _project.DependencyManager.IsEnabled = false;
        }

        public void Dispose() {
            // Suppressing finalization keeps the finalizer from restoring again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
            doDispose();
        }

        ~InternalProjectRecalculationDisabler() {
            doDispose();
        }

        private void doDispose() {
            _project.DataQuerier.CacheManager.IsActive = _wasActive;

            _project.DependencyManager.IsEnabled = _restoreTo;
        }
    }
}
