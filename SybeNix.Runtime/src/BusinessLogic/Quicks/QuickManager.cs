using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks;

/// <summary>
///   Manager class used to handle quicks.
/// </summary>
public class QuickManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
{
    /// <inheritdoc />
    public QuickManager(Project project) : base(project)
    {
    }

    #region IDynamicObjectDiscoverer members

    /// <summary>
    /// Only the QuickStyles table is resolved here; any other table name returns null. The
    /// comparison ignores case and reads the name from a fresh QuickStyle, so it follows that
    /// property.
    /// </summary>
    DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
    {
        if (!tableName.EqualsNoCase(new QuickStyle().TableName))
        {
			return null;
        }

        return GetQuickStyleByID(id);
	}

	#endregion

	#region ILockable Members

	/// <summary>
	/// Every instance reports the same ID and type, so all QuickManager instances present one
	/// identical lock identity.
	/// </summary>
	int ILockable.ID
	{
		get { return 1; }
	}

	string ILockable.Type
	{
		get { return "QuickManager"; }
	}

	#endregion

	/// <summary>
	///   Creates a new QuickStyle.
	/// </summary>
	/// <returns>Retrieve a new instance of a QuickStyle.</returns>
	public QuickStyle CreateNewQuickStyle()
	{
		return new QuickStyle
		{
			OwningManager = this
		};
	}

	/// <summary>
	///   Creates a new QuickStyleField.
	/// </summary>
	/// <returns>Retrieve a new instance of a QuickStyleField.</returns>
	public QuickStyleField CreateNewQuickStyleField()
	{
		return new QuickStyleField
		{
			OwningManager = this
		};
	}

	/// <summary>
	///   Get QuickStyle by ID.
	/// </summary>
	/// <param name="id">ID of requested data.</param>
	/// <returns>A QuickStyle with requested data.</returns>
	public QuickStyle GetQuickStyleByID(int id)
	{
		// Zero and negative IDs return null without querying the database.
		return id > 0 ? LoadObjectFromRow<QuickStyle>(GetQuickStyleByIDCore(id)) : null;
	}

	/// <summary>
	///   Get QuickStyleField by ID.
	/// </summary>
	/// <param name="id">ID of requested data.</param>
	/// <returns>A QuickStyleField with requested data.</returns>
	public QuickStyleField GetQuickStyleFieldByID(int id)
	{
		return id > 0 ? LoadObjectFromRow<QuickStyleField>(GetQuickStyleFieldByIDCore(id)) : null;
	}

	internal DataRow GetQuickStyleByIDCore(int id)
	{
		const string queryString
				= @"SELECT *
					FROM [QuickStyles]
					WHERE [ID]=@ID";

		// The cache entry is tagged with the QuickStyles table, the same tag every other
		// QuickStyles query here uses.
		DataRow row = Project.DataQuerier.ExecuteRow(queryString,
				Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("QuickStyles"));

		return row;
	}

	internal DataRow GetQuickStyleFieldByIDCore(int id)
	{
		const string queryString
				= @"SELECT *
					FROM [QuickStyleFields]
					WHERE [ID]=@ID";

		DataRow row = Project.DataQuerier.ExecuteRow(queryString,
				Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("QuickStyleFields"));

		return row;
	}

	/// <summary>
	///   Get fields of one QuickStyle.
	/// </summary>
	/// <param name="style">QuickStyle for fields.</param>
	/// <returns>Retrieves all QuickStyleFields of one QuickStyle.</returns>
	public QuickStyleFieldCollection GetQuickStyleFields(QuickStyle style)
	{
		// Ordering by ID after OrderPosition keeps fields that share a position in a stable order.
		// The style ID is an int, so it is placed directly into the SQL text.
		DataTable table = Project.DataQuerier.ExecuteTable(
				$@"SELECT *
								FROM [QuickStyleFields] 
								WHERE [QuickStyleID]={style.ID}
								ORDER BY [OrderPosition], [ID]",
				new DataCacheInformation("QuickStyleFields"));

		QuickStyleField[] fields = LoadArrayFromTable<QuickStyleField>(table);
		QuickStyleFieldCollection fieldsCollection = new QuickStyleFieldCollection(style, fields);

		return fieldsCollection;
	}

    /// <summary>
    /// Retrieves all QuickStyleFields of one QuickStyle that are displayed in list.
    /// </summary>
    /// <param name="style">QuickStyle for fields.</param>
    public QuickStyleFieldCollection GetListDisplayableQuickStyleFields(QuickStyle style)
    {
        // A field is returned only if a Settings row for it has scope 'QuickStyleField', name
        // 'IsDisplayedInLists' and value exactly '1'. A field with no such setting is left out.
        // The value is converted to NVARCHAR(100), so the match is a text comparison whatever the
        // column's stored type.
        DataTable table = Project.DataQuerier.ExecuteTable(
            $@"SELECT *
								FROM [QuickStyleFields] 
								WHERE [QuickStyleID]={style.ID}
								AND [ID] IN
								(
									SELECT [Settings].[ScopeElementID]
									FROM [Settings]
									WHERE [Settings].[Scope]='QuickStyleField'
									AND [Settings].[Name]='IsDisplayedInLists'
									AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
								)
								ORDER BY [OrderPosition], [ID]",
			new DataCacheInformation("QuickStyleFields", "Settings"));

        QuickStyleField[] fields = LoadArrayFromTable<QuickStyleField>(table);
        QuickStyleFieldCollection fieldsCollection = new QuickStyleFieldCollection(style, fields);

        return fieldsCollection;
    }

	/// <summary>
	///   Get all available QuickStyles.
	/// </summary>
	/// <returns>Retrieves all QuickStyles.</returns>
	public QuickStyleCollection GetAllQuickStyles()
	{
		DataTable table = Project.DataQuerier.ExecuteTable(
						@"SELECT *
							FROM [QuickStyles] 
							ORDER BY [Name]",
				new DataCacheInformation("QuickStyles"));

		QuickStyle[] styles = LoadArrayFromTable<QuickStyle>(table);
		QuickStyleCollection stylesCollection = new QuickStyleCollection(styles);

		return stylesCollection;
	}

	/// <summary>
	///   Get all available distinct UI Categorie Names from Quick Styles.
	/// </summary>
	/// <returns>Retrieves all available distinct UI Categorie Names from Quick Styles.</returns>
	public UICategoryNameCollection GetAllDistinctQuickStyleCategoryNames()
	{
		// These are the stored values, not the UICategoryName property. A style with a null
		// category adds one null entry and does not add the default name.
		DataTable table = Project.DataQuerier.ExecuteTable(
						@"SELECT DISTINCT ([UICategoryName])
						FROM [QuickStyles]",
				new DataCacheInformation("QuickStyles"));

		string[] names = LoadSimpleArrayFromTable<string>(table);
		UICategoryNameCollection namesCollection = new UICategoryNameCollection(names);

		return namesCollection;
	}

	/// <summary>
	///   Get QuickStyle by Name.
	/// </summary>
	/// <param name="name">Name of requested data.</param>
	/// <returns>QuickStyle with requested data.</returns>
	public QuickStyle GetQuickStyleByName(string name)
	{
		// The name is matched in SQL, so case sensitivity follows the database collation.
		QuickStyle style
				= LoadObjectFromRow<QuickStyle>(
						Project.DataQuerier.ExecuteRow(
								@"SELECT *
						FROM [QuickStyles]
						WHERE [Name]=@Name",
								Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Name", name)),
								new DataCacheInformation("QuickStyles")));

		return style;
	}
}
