/*
 * Pauses database cache scavenging for the lifetime of an instance. When pause is true, the
 * constructor stops scavenging if the DataCacheManager is active at that moment. Disposal or
 * finalization undoes this: it first reloads the web project from its base folder when
 * closeWebProject was requested, then restarts scavenging only if the manager was active at
 * construction.
 */
using System;
using SybeNix.PlugInConnector;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BackupAndRestore
{
	public class DBCacheScavengingPauser : IDisposable
	{
		private readonly bool _active;
		private readonly DataCacheManager _cacheManager;
		private readonly bool _closeWebProject;
		private readonly bool _enable;
		private readonly Project _webProject;

		public DBCacheScavengingPauser(bool pause, DataCacheManager cacheManager, Project webProject, bool closeWebProject = false)
		{
			// When pause is false no other field is set, so disposal does nothing and cacheManager
			// may be null.
			this._enable = pause;
			if (this._enable)
			{
				this._cacheManager = cacheManager;
				this._webProject = webProject;
				this._closeWebProject = closeWebProject;
				// The active state is captured once here, so the restart decision ignores any
				// later change to the manager's state.
				this._active = this._cacheManager.IsActive;
				if (this._active)
				{
					LogCentral current = LogCentral.Current;
					current.LogInfo("Stoping scavenging.");
					this._cacheManager.StopScavenge();
					current.LogInfo($"Stopped scavenging. Is scavenge running = {this._cacheManager.IsScavengeRunning}.");
				}
				else
				{
					LogCentral.Current.LogInfo("Not stoping scavenging because not active.");
				}
			}
		}

		void IDisposable.Dispose()
		{
			// Finalization is suppressed before cleanup so doDispose does not run a second time
			// from the finalizer.
			GC.SuppressFinalize(this);
			this.doDispose();
		}

		~DBCacheScavengingPauser()
		{
			this.doDispose();
		}

		private void doDispose()
		{
			if (this._enable)
			{
				if (this._webProject != null && this._closeWebProject)
				{
					this._webProject.Load(this._webProject.BaseFolderPath);
				}
				if (this._active)
				{
					LogCentral current = LogCentral.Current;
					current.LogInfo("Starting scavenging.");
					this._cacheManager.StartScavenge();
					current.LogInfo($"Started scavenging. Is scavenge running = {this._cacheManager.IsScavengeRunning}.");
				}
				else
				{
					LogCentral.Current.LogInfo("Not starting scavenging because not active.");
				}
			}
		}
	}
}
