/*
 * Reports every full-object item to the project's ObjectModificationsManager through
 * NotifyObjectChanged after it is stored or deleted. Other check modes pass through untouched, and
 * the incoming context is returned unchanged.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker;

internal sealed class ObjectInvalidatedDependencyChecker : DiscreteDependencyCheckerBase
{
	public ObjectInvalidatedDependencyChecker(DependencyManager mgr)
		: base(mgr)
	{
	}

	public override bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context)
	{
		return information.OperationMode == DependencyOperationMode.FullObject;
	}

	public override DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context)
	{
		switch (information.CheckMode)
		{
		case DependencyCheckMode.AfterStore:
		case DependencyCheckMode.AfterDelete:
			OwningManager.Project.ObjectModificationsManager.NotifyObjectChanged(information.Item);
			break;
		}
		return context;
	}
}
