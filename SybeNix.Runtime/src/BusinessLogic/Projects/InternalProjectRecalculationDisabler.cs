/*
 * Turns off the project's cache manager and dependency manager for the object's lifetime,
 * restoring both saved states on Dispose or, failing that, from the finalizer.
 */
using System;

#pragma warning disable

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    internal class InternalProjectRecalculationDisabler : IDisposable
    {
        private readonly Project _project;
        private readonly bool _restoreTo;
		private readonly bool _wasActive;
        public InternalProjectRecalculationDisabler(Project project)
        {
            _project = project;
			_wasActive = _project.DataQuerier.CacheManager.IsActive;
			_project.DataQuerier.CacheManager.IsActive = false;
            _restoreTo = _project.DependencyManager.IsEnabled;
            _project.DependencyManager.IsEnabled = false;
        }

        public void Dispose()
        {
            // Suppressing finalization first keeps the finalizer from restoring the states a
            // second time after an explicit Dispose.
            GC.SuppressFinalize(this);
            doDispose();
        }

        ~InternalProjectRecalculationDisabler()
        {
            doDispose();
        }

        private void doDispose()
        {
            if (_project != null)
            {
                _project.DataQuerier.CacheManager.IsActive = _wasActive;
                _project.DependencyManager.IsEnabled = _restoreTo;
            }
        }
    }
}
