/*
 * Describes one search hit by table name and ID, and loads the underlying database object on
 * demand to derive its path, name and unique ID. FactorDBObject loads that object once and caches
 * it, so ID and TableName must be set before the first read of Path, Name or UniqueID. Path and
 * Name compute on first read, and Calculate fills both eagerly. When project settings disable test
 * variants, a variant hit reports its parent's path and title instead.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Search;

public class SearchResultItem : ISearchResultItem
{
    private readonly Project _project;
    private DBObjectBase? _factoredObject;
    /// <summary>
    /// Kept apart from _factoredObject so a null load result is cached too and never retried.
    /// </summary>
    private bool _hasFactoredObject;

    public SearchResultItem(Project project)
    {
        _project = project;
    }

    private string? _path;
    public string Path
    {
        get
        {
            if (_path is null)
            {
                calculatePath();
            }
            return _path;
        }
    }

    private string? _name;
    public string Name
    {
        get
        {
            if (_name is null)
            {
                calculateName();
            }
            return _name;
        }
    }

    public string UserReadableType { get; set; }
    public int ID { get; set; }

    private string _uniqueID;
    public string UniqueID
    {
        get
        {
            // An object that fails to load leaves this empty, and each read repeats the cached
            // lookup.
            if (string.IsNullOrEmpty(_uniqueID))
            {
                var factoredObject = FactorDBObject(_project);
                _uniqueID = factoredObject?.UniqueID.ToString() ?? string.Empty;
            }
            return _uniqueID;
        }
        set => _uniqueID = value;
    }

    public string TableName { get; set; }
    public string ImagePath { get; set; }

    private string _imageKey;
    public string ImageKey
    {
        // Falls back to "element" when no key or an empty key was set.
        get => string.IsNullOrEmpty(_imageKey) == false ? _imageKey : "element";
        set => _imageKey = value;
    }

    public void Calculate()
    {
        calculatePath();
        calculateName();
    }

    private void calculatePath()
    {
        if (FactorDBObject(_project) is not IVisualPathProvider visualPathProvider)
        {
            _path = string.Empty;
            return;
        }

        // With variants disabled, a variant hit shows its parent's path, or empty when it has no
        // parent.
        if (visualPathProvider is PlannedTestCaseVariant or TestCaseVariant && !_project.Settings.UseTestVariants)
        {
            var parentVisualPathProvider =
                (IVisualPathProvider)((IHierarchy)visualPathProvider).ParentHierarchyItem;
            _path = parentVisualPathProvider == null
                ? string.Empty
                : parentVisualPathProvider.FullVisualParentPath;
            return;
        }

        _path = visualPathProvider.FullVisualParentPath;
    }

    private void calculateName()
    {
        if (FactorDBObject(_project) is not ITitle objectWithTitle)
        {
            _name = string.Empty;
            return;
        }

        if (objectWithTitle is PlannedTestCaseVariant or TestCaseVariant && !_project.Settings.UseTestVariants)
        {
            var parentWithTitle = (ITitle)((IHierarchy)objectWithTitle).ParentHierarchyItem;
            _name = parentWithTitle == null ? string.Empty : parentWithTitle.TitleIntelligent;
            return;
        }

        _name = objectWithTitle.TitleIntelligent;
    }

    public DBObjectBase FactorDBObject(Project project)
    {
        if (!_hasFactoredObject)
        {
            _hasFactoredObject = true;
            // The project argument matters only on the first call; later calls return the cached
            // object whatever project is passed.
            _factoredObject = project.LoadDynamicDBObject(ID, TableName, false);
        }
        return _factoredObject;
    }
}
