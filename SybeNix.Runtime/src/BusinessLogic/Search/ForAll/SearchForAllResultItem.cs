/*
 * Lazily describes one search hit by its table name and ID. The database object is loaded at most
 * once when first needed, and Path and Name are computed from it on first access or by Calculate.
 * When the project settings turn test variants off, a variant shows its hierarchy parent's path
 * and title instead of its own.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;

public class SearchForAllResultItem
{
	private readonly Project _currentProject;

	private DBObjectBase _factoredObject;

	private bool _hasFactoredObject;

	private string _name;

	private string _path;

	private string _imageKey;

	/// <summary>
	/// Goes through factorDBObject, whose flag keeps a missing object from being reloaded on every
	/// access.
	/// </summary>
	public DBObjectBase FactoredObject => _factoredObject ?? (_factoredObject = factorDBObject());

	public string Path
	{
		get
		{
			if (_path == null)
			{
				calculatePath();
			}
			return _path;
		}
	}

	public string Name
	{
		get
		{
			if (_name == null)
			{
				calculateName();
			}
			return _name;
		}
	}

	public string UserReadableType { get; set; }

	public int ID { get; set; }

	public string TableName { get; set; }

	/// <summary>
	/// An unset or empty key falls back to "element".
	/// </summary>
	public string ImageKey
	{
		get
		{
			if (!string.IsNullOrEmpty(_imageKey))
			{
				return _imageKey;
			}
			return "element";
		}
		set
		{
			_imageKey = value;
		}
	}

	public SearchForAllResultItem(Project currentProject)
	{
		_currentProject = currentProject;
	}

	private void calculatePath()
	{
		// An object without a visual path gets an empty string, and because that value is
		// non-null, Path does not recompute it.
		if (!(factorDBObject() is IVisualPathProvider visualPathProvider))
		{
			_path = string.Empty;
		}
		else if ((visualPathProvider is PlannedTestCaseVariant || visualPathProvider is TestCaseVariant) && !_currentProject.Settings.UseTestVariants)
		{
			IVisualPathProvider parent = (IVisualPathProvider)(visualPathProvider as IHierarchy)?.ParentHierarchyItem;
			// If the variant has no hierarchy parent, its own path is used, with null turned into
			// an empty string.
			_path = parent != null ? parent.FullVisualParentPath : visualPathProvider.FullVisualParentPath ?? string.Empty;
		}
		else
		{
			_path = visualPathProvider.FullVisualParentPath;
		}
	}

	private void calculateName()
	{
		if (!(factorDBObject() is ITitle title))
		{
			_name = string.Empty;
		}
		else if ((title is PlannedTestCaseVariant || title is TestCaseVariant) && !_currentProject.Settings.UseTestVariants)
		{
			ITitle parent = (ITitle)(title as IHierarchy)?.ParentHierarchyItem;
			// The same fallback applies here: without a parent, the variant's own title is used,
			// or an empty string if it is null.
			_name = parent != null ? parent.Title : title.Title ?? string.Empty;
		}
		else
		{
			_name = title.Title;
		}
		global::System.Diagnostics.Trace.TraceInformation(_name);
	}

	internal void SetFactoredObject(DBObjectBase value)
	{
		// Setting the flag together with the object, even a null one, keeps factorDBObject from
		// loading it again.
		_factoredObject = value;
		_hasFactoredObject = true;
	}

	private DBObjectBase factorDBObject()
	{
		if (!_hasFactoredObject)
		{
			_hasFactoredObject = true;
			_factoredObject = _currentProject.LoadDynamicDBObject(ID, TableName, throwException: false);
		}
		return _factoredObject;
	}

	public void Calculate()
	{
		calculatePath();
		calculateName();
	}
}
