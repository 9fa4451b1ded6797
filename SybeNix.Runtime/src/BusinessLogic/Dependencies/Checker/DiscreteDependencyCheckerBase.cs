/*
 * Base for the pluggable checkers that a DependencyManager loops over: CanHandleItem decides
 * whether a checker applies, and CheckDependencies then runs that checker's work and returns a
 * context.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies.Checker;

internal abstract class DiscreteDependencyCheckerBase
{
	public DependencyManager OwningManager { get; }

	public abstract bool CanHandleItem(DependencyCheckInformation information, DependencyCheckContext context);

	public abstract DependencyCheckContext CheckDependencies(DependencyCheckInformation information, DependencyCheckContext context);

	protected DiscreteDependencyCheckerBase(DependencyManager mgr)
	{
		OwningManager = mgr;
	}
}
