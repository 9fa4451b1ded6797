using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;

public class SearchForAllInfo
{
	private string _hierarchyIDs;

	public string SearchFor { get; set; }

	public SearchForAllInWhat SearchIn { get; set; }

	public ReviewItemState? ReviewState { get; set; }

	public bool SearchCaseSensitive { get; set; }

	public bool SearchWholeWords { get; set; }

	public IHierarchy CurrentlySelectedObjectInTree { private get; set; }

	/// <summary>
	/// Computed once and cached, so later changes to SearchIn or the selected tree node do not
	/// affect it.
	/// </summary>
	public string HierarchyIDs => _hierarchyIDs ?? (_hierarchyIDs = HierarchyHelper.RecalculateMyHierarchyIDs(getRealObj()));

	internal SearchForAllInfo ForSql()
	{
		SearchForAllInfo obj = (SearchForAllInfo)MemberwiseClone();
		// Doubles single quotes and brackets [, % and _ so the text is matched literally inside a
		// LIKE pattern; for example "50%_a'b" becomes "50[%][_]a''b". Only this copy is escaped,
		// the original SearchFor is left untouched.
		obj.SearchFor = SearchFor.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
		return obj;
	}

	private IHierarchy getRealObj()
	{
		// Only a search in the current node and its children passes a hierarchy object; every
		// other scope passes null.
		return SearchIn switch
		{
			SearchForAllInWhat.TestCaseLibrary => null, 
			SearchForAllInWhat.CurrentTreeNodeAndChildNodes => CurrentlySelectedObjectInTree, 
			SearchForAllInWhat.Globally => null, 
			_ => null, 
		};
	}
}
