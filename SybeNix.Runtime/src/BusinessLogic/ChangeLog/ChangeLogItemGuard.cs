using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
	/// <summary>
	/// Wrap a change in a using block: the old state is captured on construction, the new state is
	/// captured and stored on Dispose unless Cancel was called first.
	/// </summary>
	public sealed class ChangeLogItemGuard : IDisposable
	{
		private readonly ChangeLogItem _item;
		private readonly IChangeLogProvider _provider;
		private bool _commit = true;

		public ChangeLogItemGuard(IChangeLogProvider provider, ChangeLogOperationType operationType)
		{
			_provider = provider;
			// With the change log disabled _item stays null; Commit skips a null item, so turning
			// the setting on in between stores nothing.
			if (provider.Project.Settings.EnableChangeLog)
			{
				_item = provider.Project.ChangeLogManager.CreateNewChangeLogItem();
				_item.OperationType = operationType;
				provider.Project.ChangeLogManager.FillChangeLogItemBefore(_item, provider);
			}
		}

		#region IDisposable

		public void Dispose()
		{
			if (_commit)
			{
				Commit();
			}
		}

		#endregion

		public void Cancel()
		{
			_commit = false;
		}

		/// <summary>
		/// Calling this sets _commit to false, so the later Dispose does not store a second entry.
		/// </summary>
		public void Commit()
		{
			if (_item != null && _provider.Project.Settings.EnableChangeLog)
			{
				_provider.Project.ChangeLogManager.FillChangeLogItemAfter(_item, _provider);
				_item.Store();
			}
			_commit = false;
		}
	}
}
