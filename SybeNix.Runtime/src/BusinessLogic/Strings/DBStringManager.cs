/*
 * Loads, creates and looks up DBString entries in the Strings table of one project, and resolves
 * the display text of predefined strings. GetDBStrings merges the stored rows with the predefines
 * from DBStringPredefines. For each predefine whose name has no row yet, it adds an unsaved entry.
 * GetStringValueIntelli picks the German or English value by the host's UI language. It falls back
 * to a localized resource when that text is missing or blank.
 */
using System;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Strings;

public class DBStringManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
{
	/// <summary>
	/// Reflects once, on first use, over the public static fields of DBStringPredefines and casts
	/// each value to DBStringPredefine. Every public static field there must therefore be of that
	/// type.
	/// </summary>
	private readonly Lazy<DBStringPredefine[]> _predefinesLazy = new Lazy<DBStringPredefine[]>(() => typeof(DBStringPredefines).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty).Select(fi => fi.GetValue(typeof(DBStringPredefines))).Cast<DBStringPredefine>().ToArray());

	public DBStringManager(Project project)
		: base(project)
	{
	}

	private DBStringPredefine[] GetAllPredefines()
	{
		return _predefinesLazy.Value;
	}

	DBObjectBase? IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
	{
		// A table name other than the one DBString reports gets null. The comparison ignores case.
		if (!tableName.EqualsNoCase(new DBString().TableName))
			return null;

		return GetDBStringByID(id);
	}

	public DBString CreateNewString()
	{
		return new DBString { OwningManager = this };
	}

	public DBString? GetDBStringByID(int id)
	{
		return LoadObjectFromRow<DBString>(GetDBStringByIDCore(id));
	}

	public string GetStringValueIntelli(DBStringPredefine predefine)
	{
		var dbTextForTestResults = GetDBStringByName(predefine.Name);
		if (dbTextForTestResults != null)
		{
			// Example: with UI language "de" and ValueDE " Leer ", the result is "Leer". A blank
			// ValueDE goes to the resource fallback even when ValueEN is filled.
			var text = (Project.Context.Host.UsedUILanguage2.EqualsNoCase("de") ? dbTextForTestResults.ValueDE : dbTextForTestResults.ValueEN);
			if (!string.IsNullOrWhiteSpace(text))
				return text.Trim();
		}

		var locCategory = new LocalizableCategoryAttribute(predefine.FallbackKey, predefine.FallbackResource);
		return locCategory.GetLocString();
	}

	public DBString? GetDBStringByName(string name)
	{
		return LoadObjectFromRow<DBString>(GetDBStringByNameCore(name));
	}

	public DBStringCollection GetDBStrings()
	{
		var set = new DBStringCollection(LoadArrayFromTable<DBString>(Project.DataQuerier.ExecuteTable(
			@"SELECT *
							FROM [Strings]
							ORDER BY [NAME]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Strings"))));

		var allPredefines = GetAllPredefines();
		for (int i = 0; i < allPredefines.Length; i++)
		{
			var predefine = allPredefines[i];
			// Names match without regard to case, so a stored row named "emptytestresult" counts
			// as present for EmptyTestResult.
			var dbS = set.FirstOrDefault(ds => ds.Name.EqualsNoCase(predefine.Name));
			if (dbS == null)
			{
				dbS = CreateNewString();
				dbS.Name = predefine.Name;
				set.Add(dbS);
			}
		}

		// Re-sorts with DBString.CompareTo, so the added predefines take their place in name order
		// instead of sitting at the end.
		set.Sort();

		return set;
	}

	private DataRow? GetDBStringByIDCore(int id)
	{
		return Project.DataQuerier.ExecuteRow(
			@"SELECT *
						FROM [Strings]
						WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("Strings"));
	}

	private DataRow? GetDBStringByNameCore(string name)
	{
		return Project.DataQuerier.ExecuteRow(
			@"SELECT *
						FROM [Strings]
						WHERE [Name] LIKE @Name", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Name", name)), new DataCacheInformation("Strings"));
	}
}
