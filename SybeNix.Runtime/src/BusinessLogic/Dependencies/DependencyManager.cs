/*
 * Routes each dependency check through a fixed list of checkers and offers helpers for follow-up
 * work. CheckDependencies asks every checker in turn whether it applies, and runs each one that
 * does with the same information and context. Follow-up work goes through RunPostSave, which runs
 * it inline, or through RunAfterCommit, which queues it on the thread pool after any current
 * release review transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies;

public class DependencyManager : DBObjectsManagerBase
{
	private readonly List<DiscreteDependencyCheckerBase> _checkerRoutings = new List<DiscreteDependencyCheckerBase>();

	public bool IsEnabled { get; set; } = true;

	public DependencyManager(Project project)
		: base(project)
	{
		// Checkers run in this sequence, so object-change notification comes after the hierarchy,
		// test result, order position and review item work.
		_checkerRoutings.Add(new HierarchyDependencyChecker(this));
		_checkerRoutings.Add(new TestResultDependencyChecker(this));
		_checkerRoutings.Add(new OrderPositionDependencyChecker(this));
		_checkerRoutings.Add(new ReviewItemDependencyChecker(this));
		_checkerRoutings.Add(new ObjectInvalidatedDependencyChecker(this));
	}

	/// <summary>
	/// Checks with a new, empty context.
	/// </summary>
	public DependencyCheckContext CheckDependencies(DependencyCheckInformation information) => CheckDependencies(information, DependencyCheckContext.Empty);

	public DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
	{
		// When disabled, no checker runs and the null-context check is skipped; a fresh empty
		// context is returned.
		if (IsEnabled)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			ThreadPoolManager.Instance.CheckWantCancel();
			DependencyCheckContext result = DependencyCheckContext.Empty;
			{
				foreach (DiscreteDependencyCheckerBase checkerRouting in _checkerRoutings)
				{
					if (checkerRouting.CanHandleItem(information, context))
					{
						// Each match overwrites result, so only the last matching checker's
						// context is returned; with no match the caller gets a new empty context.
						result = checkerRouting.CheckDependencies(information, context);
					}
				}
				return result;
			}
		}
		return DependencyCheckContext.Empty;
	}

	internal void RunPostSave(Action action)
	{
		action();
	}

	internal void RunAfterCommit(string description, Action action)
	{
		ReleaseReviewTransaction current = ReleaseReviewTransaction.Current(Project);
		if (current != null)
		{
			current.OnCommittedAfterClose(delegate
			{
				QueueWithoutAmbient(description, action, ThreadQueueWorkItemPriority.BelowNormal);
			});
		}
		else
		{
			QueueWithoutAmbient(description, action, ThreadQueueWorkItemPriority.BelowNormal);
		}
	}

	private static void QueueWithoutAmbient(string description, Action action, ThreadQueueWorkItemPriority priority)
	{
		// SuppressFlow throws if flow is already suppressed, so in that case the work is queued
		// directly. Otherwise suppression keeps the caller's ExecutionContext, including
		// AsyncLocal values, from flowing into the queued work.
		if (ExecutionContext.IsFlowSuppressed())
		{
			queue();
			return;
		}
		using (ExecutionContext.SuppressFlow())
		{
			queue();
		}
		void queue()
		{
			ThreadPoolManager.Instance.QueueWorkItem(description, VelbeLio.AsynchronousMode.Asynchronous, delegate
			{
				action();
			}, null, priority);
		}
	}
}
