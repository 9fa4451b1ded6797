namespace SybeNix.Runtime.Code.ThreadPooling
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using Amib.Threading;

	using Ralvenor.VoyagerLibrary.Core.Logging;

	using VelbeLio;

	using SybeNix.Runtime.Properties;

	#endregion

	/// <summary>
	///     Represents the thread pool work item group object model.
	/// </summary>
	public class ThreadPoolWorkItemGroup
	{

		#region Fields

		private readonly ThreadPoolManagerImpl _manager;
		/// <summary>
		/// Created on first use, so a group that never runs asynchronous work never creates a pool
		/// group.
		/// </summary>
		private readonly Lazy<IWorkItemsGroup> _mainThreadPoolGroupInstance;
		private readonly Lazy<List<InternalThreadQueueWorkItemCallbackParameters>> _queuedWorkItemsInstance;
		private readonly Lock _queueDescriptionLock = new ();
		private readonly Dictionary<int, string> _queueDescriptions = [];
		private readonly List<string> _queueDescriptionsLog = [];
		private readonly string _groupName;
		private readonly Lock _thisLock = new ();

		private DateTime _lastTimeQueuedWorkItemsChecked = DateTime.MinValue;

		#endregion

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the ThreadPoolWorkItemGroup class.
		/// </summary>
		/// <param name="manager">The manager instance running the group.</param>
		/// <param name="groupName">The name of the group.</param>
		internal ThreadPoolWorkItemGroup(ThreadPoolManagerImpl manager, string groupName)
		{
			LogCentral.Current.Info("Created work item group '" + groupName + "'.");
			_mainThreadPoolGroupInstance = new Lazy<IWorkItemsGroup>(createMainThreadPoolGroupInstance);
			_queuedWorkItemsInstance = new Lazy<List<InternalThreadQueueWorkItemCallbackParameters>>(createQueuedWorkItemsInstance);
			this._manager = manager;
			this._groupName = groupName;
		}

		/// <summary>
		///     Instantiates the _mainThreadPoolGroupInstance object.
		/// </summary>
		/// <returns>The _mainThreadPoolGroupInstance value.</returns>
		private IWorkItemsGroup createMainThreadPoolGroupInstance()
		{
			LogCentral.Current.LogInfo("[ZT-STP] Creating new main thread pool work items group.");
			var wigStartInfo = new WIGStartInfo();
			// The first argument is the group's concurrency, so jobs of this group run one at a
			// time, taken from the group's queue by priority.
			return _manager.ThreadPool.CreateWorkItemsGroup(1, wigStartInfo);
		}

		/// <summary>
		///     Instantiates the _queuedWorkItemsInstance object.
		/// </summary>
		/// <returns>The _queuedWorkItemsInstance value.</returns>
		private List<InternalThreadQueueWorkItemCallbackParameters> createQueuedWorkItemsInstance()
		{
			return [];
		}

		#endregion

		#region Properties

		private IWorkItemsGroup mainThreadPoolGroup => _mainThreadPoolGroupInstance.Value;

		/// <summary>
		///     Gets the number of work items currently queued.
		/// </summary>
		public int QueuedWorkItemSize
		{
			get
			{
				// The getter sweeps and takes this lock again. System.Threading.Lock allows the
				// same thread to enter again, so this does not block.
				using (_thisLock.EnterScope())
				{
					return queuedWorkItems.Count;
				}
			}
		}

		/// <summary>
		///     Returns a list of queued work items for this group.
		/// </summary>
		private IList<InternalThreadQueueWorkItemCallbackParameters> queuedWorkItems
		{
			get
			{
				var workItems = _queuedWorkItemsInstance.Value;
				checkProcessQueuedWorkItems();
				return workItems;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///     Enqueues a thread pool work item.
		/// </summary>
		/// <remarks>
		///     <para>The work item will be asynchronously executed as soon as a thread of the thread pool is available.</para>
		/// </remarks>
		/// <param name="description">The description of the work item being enqueued.</param>
		/// <param name="callback">
		///     The actual delegate that will be called, when the work item is executed. Note that this may be
		///     <c>null</c> if only a post-execute method is to be called.
		/// </param>
		public void QueueWorkItem(string description, ThreadQueueWorkItemCallback callback)
		{
			QueueWorkItem(description, AsynchronousMode.ASYNCHRONOUS_IF_FOREGROUND_THREAD, callback, null, ThreadQueueWorkItemPriority.Normal);
		}

		/// <summary>
		///     Enqueues a thread pool work item.
		/// </summary>
		/// <remarks>
		///     <para>The work item will be asynchronously executed as soon as a thread of the thread pool is available.</para>
		/// </remarks>
		/// <param name="description">The description of the work item being enqueued.</param>
		/// <param name="callback">
		///     The actual delegate that will be called, when the work item is executed. Note that this may be
		///     <c>null</c> if only a post-execute method is to be called.
		/// </param>
		/// <param name="parameters">
		///     A parameters object holding additional parameter for controlling how the work item is run and
		///     its result is handled.
		/// </param>
		public void QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters)
		{
			QueueWorkItem(description, AsynchronousMode.ASYNCHRONOUS_IF_FOREGROUND_THREAD, callback, parameters, ThreadQueueWorkItemPriority.Normal);
		}

		/// <summary>
		///     Enqueues a thread pool work item.
		/// </summary>
		/// <remarks>
		///     <para>The work item will be asynchronously executed as soon as a thread of the thread pool is available.</para>
		/// </remarks>
		/// <param name="description">The description of the work item being enqueued.</param>
		/// <param name="callback">
		///     The actual delegate that will be called, when the work item is executed. Note that this may be
		///     <c>null</c> if only a post-execute method is to be called.
		/// </param>
		/// <param name="priority">Defines the priority of this work item.</param>
		public void QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemPriority priority)
		{
			QueueWorkItem(description, AsynchronousMode.ASYNCHRONOUS_IF_FOREGROUND_THREAD, callback, null, priority);
		}

		private static AsynchronousMode GetEffectiveAsynchronousMode(AsynchronousMode asynchronousMode)
		{
			// The desktop client's further non-blocking modes (up to WaitUntilFinished) go to the
			// pool like Decide.
			if (asynchronousMode > AsynchronousMode.Decide && asynchronousMode <= AsynchronousMode.WaitUntilFinished)
			{
				asynchronousMode = AsynchronousMode.ASYNCHRONOUS_IF_FOREGROUND_THREAD;
			}
			if (asynchronousMode != AsynchronousMode.ASYNCHRONOUS_IF_FOREGROUND_THREAD)
			{
				return asynchronousMode;
			}
			// On a background thread the job runs inline. On a foreground thread it goes to the
			// pool.
			return Thread.CurrentThread.IsBackground ? AsynchronousMode.SYNCHRONOUS : AsynchronousMode.ASYNCHRONOUS;
		}

		/// <summary>
		///     Enqueues a thread pool work item.
		/// </summary>
		/// <remarks>
		///     <para>The work item will be asynchronously executed as soon as a thread of the thread pool is available.</para>
		/// </remarks>
		/// <param name="description">The description of the work item being enqueued.</param>
		/// <param name="asynchronousMode">Specifies whether to execute the worker asynchronously or not.</param>
		/// <param name="callback">
		///     The actual delegate that will be called, when the work item is executed. Note that this may be
		///     <c>null</c> if only a post-execute method is to be called.
		/// </param>
		/// <param name="parameters">
		///     A parameters object holding additional parameter for controlling how the work item is run and
		///     its result is handled.
		/// </param>
		/// <param name="priority">Defines the priority of this work item.</param>
		public void QueueWorkItem(string description, AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters, ThreadQueueWorkItemPriority priority)
		{
			LogCentral.Current.Info("Received request to enqueue work item '" + description + "'.");

			asynchronousMode = GetEffectiveAsynchronousMode(asynchronousMode);

			// Synchronous work is allowed even when the manager cannot enqueue, because it never
			// touches the pool.
			if (_manager.CanEnqueueWorkItems || asynchronousMode == AsynchronousMode.SYNCHRONOUS)
			{
				// For example, "[14:03:07 250] Export", using hours, minutes, seconds and
				// milliseconds.
				var queueItemDescription = $"[{DateTime.Now:HH:mm:ss fff}] {description}";
				// This key is 32 bits and not guaranteed unique. On a collision the description
				// indexer overwrites the older entry instead of throwing.
				var hashCode = Guid.NewGuid().GetHashCode();
				var internalParameters = new InternalThreadQueueWorkItemCallbackParameters(description, callback, parameters, hashCode);

				if (asynchronousMode == AsynchronousMode.ASYNCHRONOUS)
				{
					// Without a post-execute handler, the job is queued with a no-op handler and
					// the pool's default post-execute setting.
					PostExecuteWorkItemCallback? realPostExecute = internalParameters.RealParameters?.PostExecute == null
						? null
						: (wir) =>
						{
							LogCentral.Current.Info("Work item post-execute method for '" + description + "' called.");

							try
							{
								var postExecuteCallbackParameters = new ThreadQueuePostExecuteCallbackParameters
								{
									Exception = wir.Exception,
									IsCanceled = internalParameters.WasCanceled || wir.IsCanceled,
									IsCompleted = !internalParameters.WasCanceled && wir.IsCompleted,
									Result = internalParameters.WasCanceled || wir.IsCanceled ? null : wir.Result,
									State = wir.State,
									Tag = parameters?.PostExecuteTag,
									Description = description,
								};
								LogCentral.Current.Info("Work item post-execute method for '" + description + "' parameters:");
								LogCentral.Current.Info($"    - Exception: {postExecuteCallbackParameters.Exception},");
								LogCentral.Current.Info($"    - IsCanceled: {postExecuteCallbackParameters.IsCanceled},");
								LogCentral.Current.Info($"    - IsCompleted: {postExecuteCallbackParameters.IsCompleted},");
								LogCentral.Current.Info($"    - Result: {postExecuteCallbackParameters.Result},");
								LogCentral.Current.Info($"    - State: {postExecuteCallbackParameters.State},");
								LogCentral.Current.Info($"    - Tag: {postExecuteCallbackParameters.Tag},");
								LogCentral.Current.Info("    - Description: " + postExecuteCallbackParameters.Description);
								LogCentral.Current.Info(".");
								// Exceptions thrown by the handler are logged and rethrown on the
								// pool thread.
								internalParameters.RealParameters!.PostExecute!.Invoke(postExecuteCallbackParameters);
							}
							catch (Exception exception)
							{
								LogCentral.Current.Error(exception, "Work item post-execute method for '" + description + "' EXCEPTION.");
								throw;
							}
						};
					IWorkItemResult queueResult;
					if (realPostExecute == null)
					{
						// Queued without recording a description, so the sweep's removal of the
						// description does nothing for this item.
						queueResult = mainThreadPoolGroup.QueueWorkItem(workItemCallbackWrapper, internalParameters, _ => { }, mapWorkItemPriority(priority));
					}
					else
					{
						// Only jobs with a post-execute handler are recorded in the running
						// descriptions and the history; other jobs never appear in either.
						rememberQueueItemStarted(queueItemDescription, hashCode);
						queueResult = mainThreadPoolGroup.QueueWorkItem(workItemCallbackWrapper, internalParameters, realPostExecute, CallToPostExecute.Always, mapWorkItemPriority(priority));
					}

					internalParameters.QueueResult = queueResult;
					using (_thisLock.EnterScope())
					{
						queuedWorkItems.Add(internalParameters);
					}
				}
				else if (asynchronousMode == AsynchronousMode.SYNCHRONOUS)
				{
					// A synchronous run is never added to the queued list and never calls the
					// post-execute handler. Exceptions reach the caller after the manager has been
					// notified.
					workItemCallbackWrapper(internalParameters);
				}
				else
				{
					throw new ArgumentOutOfRangeException(nameof(asynchronousMode));
				}
			}
			else
			{
				throw new ThreadPoolNotInitializedException();
			}
		}

		/// <summary>
		///     Gets a string describing the currently running jobs.
		/// </summary>
		/// <returns>The multiline description.</returns>
		internal string GetQueueItemDescriptions()
		{
			using (_queueDescriptionLock.EnterScope())
			{
				// Dictionary order is not guaranteed, so lines may not appear in start order.
				return string.Join(Environment.NewLine, _queueDescriptions.Select(description => description.Value).ToArray());
			}
		}

		/// <summary>
		///     Gets a string contaninig everything that has ever been started.
		/// </summary>
		/// <returns>The multiline description.</returns>
		internal string GetQueueItemLog()
		{
			using (_queueDescriptionLock.EnterScope())
			{
				return string.Join(Environment.NewLine, _queueDescriptionsLog.ToArray());
			}
		}

		internal void ClearQueueItemLog()
		{
			using (_queueDescriptionLock.EnterScope())
			{
				// Only the history is cleared. Descriptions of running jobs are kept.
				_queueDescriptionsLog.Clear();
			}
		}

		/// <summary>
		///     Remembers a started queue item so that is can be displayed as a log.
		/// </summary>
		/// <param name="description">The description of the queue item.</param>
		/// <param name="hashCode">The unique hashcode.</param>
		private void rememberQueueItemStarted(string description, int hashCode)
		{
			using (_queueDescriptionLock.EnterScope())
			{
				_queueDescriptions[hashCode] = description;
				_queueDescriptionsLog.Add(description);
			}
		}

		/// <summary>
		///     Marks a queue item as finished.
		/// </summary>
		/// <param name="hashCode">The hashcode of the fitem.</param>
		private void rememberQueueItemFinished(int hashCode)
		{
			using (_queueDescriptionLock.EnterScope())
			{
				_queueDescriptions.Remove(hashCode);
			}
		}

		/// <summary>
		///     Checks whether the queued work items are completed and processes them if necessary.
		/// </summary>
		private void checkProcessQueuedWorkItems()
		{
			using (_thisLock.EnterScope())
			{
				var x = _queuedWorkItemsInstance;
				// Checking IsValueCreated keeps the list from being created only to sweep or
				// remove from it.
				if ((x != null) && (x.IsValueCreated) && (x.Value != null))
				{
					// Sweeps run at most once every 120 seconds. The first call always sweeps,
					// because the last check starts at DateTime.MinValue. Between sweeps, jobs
					// cancelled before they started stay in the list.
					if ((DateTime.Now - _lastTimeQueuedWorkItemsChecked).TotalSeconds > 120)
					{
						_lastTimeQueuedWorkItemsChecked = DateTime.Now;
						var completedOrCanceled = new List<InternalThreadQueueWorkItemCallbackParameters>();
						InternalThreadQueueWorkItemCallbackParameters? exceptionItem = null;
						foreach (var item in _queuedWorkItemsInstance.Value)
						{
							if (item.QueueResult.IsCanceled || item.QueueResult.IsCompleted)
							{
								completedOrCanceled.Add(item);
							}

							if (item.QueueResult.Exception != null && exceptionItem == null)
							{
								exceptionItem = item;
							}
						}

						// Finished items are removed before any exception is thrown, so the list
						// is trimmed even when the sweep throws.
						foreach (var item in completedOrCanceled)
						{
							_queuedWorkItemsInstance.Value.Remove(item);
							rememberQueueItemFinished(item.Unique);
						}

						// Only the first failure found in a sweep is passed on. Any reader of the
						// queued items can throw it, including QueueWorkItem after its own job was
						// already queued.
						if (exceptionItem != null)
						{
							LogCentral.Current.Error(exceptionItem.QueueResult.Exception as Exception, $"About to throw exception from thread pool work item with state '{exceptionItem.QueueResult.State}'.");
							if (exceptionItem.QueueResult.Exception is Exception e)
							{
								throw new Exception(Resources.SR_ThreadPoolManager_CheckProcessQueuedWorkItems_ExceptionDuringBackgroundProcessing, e);
							}
						}
					}
				}
			}
		}

		private object? workItemCallbackWrapper(object? state)
		{
			try
			{
				LogCentral.Current.LogInfo("[ZT-STP] [Asynchronous start] workItemCallbackWrapper().");

				if (state is InternalThreadQueueWorkItemCallbackParameters internalParameters)
				{
					LogCentral.Current.LogInfo("[ZT-STP] [Asynchronous inside] workItemCallbackWrapper() for '" + internalParameters.Description + "' started.");
					_manager.NotifyThreadFunctionStarted();
					try
					{
						try
						{
							internalParameters.RealCallback?.Invoke(internalParameters.RealParameters);
							LogCentral.Current.Info("[ZT-STP] [Asynchronous after real function] workItemCallbackWrapper() for '" + internalParameters.Description + "'.");
						}
						catch (OperationCanceledException operationCanceledException)
						{
							LogCentral.Current.Info(operationCanceledException, "[ZT-STP] [Asynchronous in CATCH] OperationCanceledException, workItemCallbackWrapper() for '" + internalParameters.Description + "'.");
							// Cancellation is swallowed here, so the pool sees a normal
							// completion. The flag is the only sign that the job was cancelled.
							internalParameters.WasCanceled = true;
						}
						catch (Exception ex)
						{
							LogCentral.Current.Error(ex, "[ZT-STP] [Asynchronous in CATCH] workItemCallbackWrapper() for '" + internalParameters.Description + "'.");
							// Rethrowing lets the pool store the exception in the work item
							// result, where a later sweep finds it and raises it.
							throw;
						}
					}
					finally
					{
						LogCentral.Current.Info("[ZT-STP] [Asynchronous in FINALLY] workItemCallbackWrapper() for '" + internalParameters.Description + "'.");

						// This lock is the same one the sweep holds. Lock order is always this
						// lock, then the description lock. Keep that order to avoid deadlock.
						using (_thisLock.EnterScope())
						{
							var x = _queuedWorkItemsInstance;
							if (x != null && x.IsValueCreated && x.Value != null)
							{
								_queuedWorkItemsInstance.Value.Remove(internalParameters);
								rememberQueueItemFinished(internalParameters.Unique);
							}
						}
					}
				}

				LogCentral.Current.LogInfo("[ZT-STP] [Asynchronous end] workItemCallbackWrapper().");
				return null;
			}
			catch (ThreadAbortException ex)
			{
				LogCentral.Current.LogError("[ZT-STP] [Asynchronous end] ThreadAbortException in workItemCallbackWrapper().", ex);
				throw;
			}
			catch (Exception ex)
			{
				LogCentral.Current.LogError("[ZT-STP] [Asynchronous end] Exception in workItemCallbackWrapper().", ex);
				// The manager is told at once. The sweep may report the same failure again later.
				_manager.NotifyAboutException(ex);
				throw;
			}
			finally
			{
				LogCentral.Current.LogInfo("[ZT-STP] [Asynchronous end] in FINALLY block of workItemCallbackWrapper().");
			}
		}

		/// <summary>
		///     Cancels all queued work items of this group.
		/// </summary>
		/// <param name="wait">
		///     When <c>true</c>, the method waits until at least one of the canceled work items has completed.
		///     <b>WARNING: THIS MAY LEAD TO DEADLOCKS!</b>
		/// </param>
		public void CancelAll(bool wait)
		{
			// Cancelling the group first stops pool items that have not started. Running items
			// only see the cancel flag set below.
			mainThreadPoolGroup.Cancel();
			var waitableResults = new List<IWorkItemResult>();
			using (_thisLock.EnterScope())
			{
				var x = _queuedWorkItemsInstance;
				if (x != null && x.IsValueCreated && x.Value != null)
				{
					foreach (var item in _queuedWorkItemsInstance.Value)
					{
						if (item?.RealParameters != null)
						{
							// Cancellation is cooperative. Only items with parameters get the
							// flag, and the callback must check it.
							item.RealParameters.InternalWantCancelAction = () => true;
							// Items after the first 63 still get the cancel flag but are not
							// waited for.
							if (waitableResults.Count < 63)
							{
								//	Maximim number of elements is SmartThreadPool.MaxWaitHandles
								waitableResults.Add(item.QueueResult);
							}
						}
					}
				}
			}

			if (wait && waitableResults.Count > 0)
			{
				// WaitAny returns after the first of the collected results finishes, not after all
				// of them.
				SmartThreadPool.WaitAny(Array.ConvertAll<IWorkItemResult, IWaitableResult>(waitableResults.ToArray(), result => result));
			}
		}

		private static WorkItemPriority mapWorkItemPriority(ThreadQueueWorkItemPriority priority)
		{
			switch (priority)
			{
			case ThreadQueueWorkItemPriority.Lowest:
				return WorkItemPriority.Lowest;
			case ThreadQueueWorkItemPriority.BelowNormal:
				return WorkItemPriority.BelowNormal;
			case ThreadQueueWorkItemPriority.Normal:
				return WorkItemPriority.Normal;
			case ThreadQueueWorkItemPriority.AboveNormal:
				return WorkItemPriority.AboveNormal;
			case ThreadQueueWorkItemPriority.Highest:
				return WorkItemPriority.Highest;
			default:
				// Values outside the five mapped priorities throw instead of falling back to
				// Normal.
				throw new ArgumentOutOfRangeException(nameof(priority));
			}
		}
		#endregion

		#region Helper Classes

		private class InternalThreadQueueWorkItemCallbackParameters
		{

			public InternalThreadQueueWorkItemCallbackParameters(string description, ThreadQueueWorkItemCallback realCallback, ThreadQueueWorkItemCallbackParameters realParameters, int unique)
			{
				RealCallback = realCallback;
				RealParameters = realParameters;
				Unique = unique;
				Description = description;
			}

			public ThreadQueueWorkItemCallback RealCallback { get; }

			public ThreadQueueWorkItemCallbackParameters? RealParameters { get; }

			public bool WasCanceled { get; set; }

			public int Unique { get; }

			public IWorkItemResult? QueueResult { get; set; }

			public string Description { get; }
		}

		#endregion

	}
}
