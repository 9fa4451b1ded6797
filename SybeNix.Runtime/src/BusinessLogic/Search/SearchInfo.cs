/*
 * Carries the user, search text, scope and matching options for a search, plus the selected tree
 * object.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Search;

public class SearchInfo
{
    public User User { get; set; }
    public string SearchFor { get; set; }
    public SearchIn SearchIn { get; set; }
    public bool SearchCaseSensitive { get; set; }
    public bool SearchWholeWords { get; set; }
    public IHierarchy CurrentlySelectedObjectInTree { get; set; }

    private string _hierarchyIDs;
    /// <summary>
    /// Computed on first read and cached, so changing CurrentlySelectedObjectInTree afterwards does
    /// not refresh it.
    /// </summary>
    public string HierarchyIDs =>
        _hierarchyIDs ??= HierarchyHelper.RecalculateMyHierarchyIDs(CurrentlySelectedObjectInTree);
}
