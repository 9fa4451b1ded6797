/*
 * Clears the default quick style for new test cases on every descendant of a style-aware node by
 * walking Children recursively. Only descendants are reset, never the node passed in, and a null
 * node or a null child list ends that branch.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Quicks;

public sealed class QuickStyleResetController
{
	private readonly Project _project;

	public QuickStyleResetController(Project project)
	{
		_project = project;
	}

	public void ResetAllChildren(IQuickStyleDefaultAware quickStyleDefaultAware)
	{
		var children = quickStyleDefaultAware?.Children;

		if( children == null )
			return;

		foreach( var child in children )
			doResetAllChildren(child);
	}

	private static void doResetAllChildren(IQuickStyleDefaultAware quickStyleDefaultAware)
	{
		if( quickStyleDefaultAware == null )
			return;

		// Stores only when a value was set, so nodes that already have no default cause no write.
		if( quickStyleDefaultAware.DefaultQuickStyleForNewTestCases != null )
		{
			quickStyleDefaultAware.DefaultQuickStyleForNewTestCases = null;
			quickStyleDefaultAware.StoreDefaultQuickStyleForNewTestCases();
		}

		var children = quickStyleDefaultAware.Children;

		if( children == null )
			return;

		foreach( var child in children )
			doResetAllChildren(child);
	}
}
