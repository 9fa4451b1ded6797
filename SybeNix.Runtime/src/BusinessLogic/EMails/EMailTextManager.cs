/*
 * Loads and creates EMailText objects for a project. Lookups by ID or by name run parameterized
 * single-row queries against EMailTexts and hand the row to LoadObjectFromRow, while GetEMailTexts
 * loads the whole table. As an IDynamicObjectDiscoverer, it answers only for the EMailTexts table.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.EMails;

public class EMailTextManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
{
	public EMailTextManager(Project project)
		: base(project)
	{
	}

	DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
	{
		// A throwaway EMailText supplies the table name, so the check follows that class's
		// TableName; any other table yields null.
		if (!tableName.EqualsNoCase(new EMailText().TableName))
		{
			return null;
		}
		return GetEMailTextByID(id);
	}

	/// <summary>
	/// Only sets OwningManager; nothing is written to the database until Store is called on the
	/// result.
	/// </summary>
	public EMailText CreateNewEmail()
	{
		return new EMailText
		{
			OwningManager = this
		};
	}

	public EMailText GetEMailTextByID(int id)
	{
		return LoadObjectFromRow<EMailText>(GetEMailTextByIDCore(id));
	}

	public EMailText GetEMailTextByName(string name)
	{
		return LoadObjectFromRow<EMailText>(GetEMailTextByNameCore(name));
	}

	public EMailTextCollection GetEMailTexts()
	{
		// The rows arrive ordered by name, the collection constructor re-sorts them by ID, and the
		// final Sort call decides the returned order.
		EMailTextCollection eMailTextCollection = new EMailTextCollection(LoadArrayFromTable<EMailText>(Project.DataQuerier.ExecuteTable("SELECT *\r\n\t\t\t\t\t\t\tFROM [EMailTexts]\r\n\t\t\t\t\t\t\tORDER BY [NAME]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("EMailTexts"))));
		eMailTextCollection.Sort();
		return eMailTextCollection;
	}

	internal DataRow GetEMailTextByIDCore(int id)
	{
		return Project.DataQuerier.ExecuteRow("SELECT *\r\n\t\t\t\t\t\tFROM [EMailTexts]\r\n\t\t\t\t\t\tWHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("EMailTexts"));
	}

	internal DataRow GetEMailTextByNameCore(string name)
	{
		// Matched by equality, so the name is compared as-is and the first
		// matching row is used.
		return Project.DataQuerier.ExecuteRow("SELECT *\r\n\t\t\t\t\t\tFROM [EMailTexts]\r\n\t\t\t\t\t\tWHERE [Name]=@Name", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Name", name)), new DataCacheInformation("EMailTexts"));
	}
}
