/*
 * Keeps chain memberships in the ChainElements table, where each row ties one object, by ID and
 * table name, to one chain ID. An object may therefore sit in several chains, and a chain holds
 * every object whose row names it. Readers query those rows and load the matching objects through
 * the project's LoadDynamicDBObject; writers insert or delete rows. The linking, setting, adding
 * and removing methods run their writes through TrackLinkChange, which versions the affected test
 * cases around each write. Every query tags the ChainElements table in its cache information.
 */
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Runtime.Code.BusinessLogic.Chaining;

public sealed class ChainingManager
{
	/// <summary>
	/// Project whose DataQuerier serves the batched instance lookup and the chain member count.
	/// </summary>
	private Projects.Project dzp;

	public ChainingManager(Projects.Project project)
	{
		dzp = project;
	}

	/// <summary>
	/// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. a'b becomes a''b;
	/// null stays null.
	/// </summary>
	private static string sqlEscape(string value)
	{
		return value?.Replace("'", "''");
	}

	public static string[] GetChainUniqueIDs(IChainElement obj)
	{
		// An object with no positive ChainItemID has no rows to find, so it gets an empty array
		// without a query.
		if (obj != null && obj.ChainItemID > 0)
		{
			return DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(obj.Project.DataQuerier.ExecuteTable($"SELECT [ChainUniqueID]\r\n\t\t\t\t\t\t\t    FROM [ChainElements] \r\n\t\t\t\t\t\t\t    WHERE [ObjectID]={obj.ChainItemID}\r\n\t\t\t\t\t\t\t    AND [ObjectType]='{obj.ChainItemTableName}'", obj.Project.DataQuerier.CreateParameterCollection(new System.Data.Common.DbParameter[0]), new DataCacheInformation(new string[1] { "ChainElements" })));
		}
		return new string[0];
	}

	/// <summary>
	/// Returns every object that shares at least one chain with the element; the element itself is
	/// included, because its own rows match too. With distinct, SQL collapses repeated (ObjectID,
	/// ObjectType) pairs, so an object met in two shared chains comes once; without it, the object
	/// comes once per row. With onlyWithPath, objects with a blank ChainItemVisualParentPath are
	/// dropped, as are objects that fail to load.
	/// </summary>
	public static IChainElement[] GetChainedItems(IChainElement chainElement, bool distinct = true, bool onlyWithPath = true)
	{
		List<IChainElement> list = new List<IChainElement>();
		string[] chainUniqueIDs = chainElement.ChainUniqueIDs;
		if (chainUniqueIDs != null && chainUniqueIDs.Length != 0)
		{
			DataCacheInformation cache = new DataCacheInformation(new string[1] { "ChainElements" });
			System.Data.DataTable dataTable = chainElement.Project.DataQuerier.ExecuteTable(string.Format("SELECT {1} [ObjectID], [ObjectType] FROM [ChainElements] WHERE [ChainUniqueID] IN ('{0}')", string.Join("','", chainUniqueIDs.Select(sqlEscape)), distinct ? "DISTINCT" : string.Empty), cache);
			if (dataTable != null)
			{
				foreach (System.Data.DataRow row in dataTable.Rows)
				{
					int objectID = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ObjectID"]);
					string text = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["ObjectType"]);
					IChainElement chainElement2 = (IChainElement)(object)chainElement.Project.LoadDynamicDBObject(objectID, text, false);
					if (chainElement2 != null && (!onlyWithPath || !string.IsNullOrWhiteSpace(chainElement2.ChainItemVisualParentPath)))
					{
						list.Add(chainElement2);
					}
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Walks the element's chains in one direction: forward gives what was joined to a chain after the element (later
	/// rows), backward what was joined before it; the element itself only with <paramref name="includeSourceElementItself"/>.
	/// Each item comes once.
	/// </summary>
	public static IChainElement[] GetChainedItems(IChainElement chainElement, bool forward, bool includeSourceElementItself, bool onlyWithPath = true)
	{
		List<IChainElement> list = new List<IChainElement>();
		string[] chainUniqueIDs = chainElement.ChainUniqueIDs;
		if (chainUniqueIDs == null || chainUniqueIDs.Length == 0)
		{
			return list.ToArray();
		}
		var creator = (Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCreator)chainElement.Project.DataQuerier;
		// Chain IDs travel as the parameters @Chain0, @Chain1 and so on. ORDER BY [ID] puts the
		// rows in insertion order, which the forward and backward tests below depend on.
		var parameters = chainUniqueIDs.Select((id, index) => creator.CreateParameter("@Chain" + index, (object)id)).ToArray();
		System.Data.DataTable dataTable = chainElement.Project.DataQuerier.ExecuteTable(
			$"SELECT [ID], [ChainUniqueID], [ObjectID], [ObjectType] FROM [ChainElements] WHERE [ChainUniqueID] IN ({string.Join(",", parameters.Select(p => p.ParameterName))}) ORDER BY [ID]",
			chainElement.Project.DataQuerier.CreateParameterCollection(parameters), new DataCacheInformation(new string[1] { "ChainElements" }));
		if (dataTable == null)
		{
			return list.ToArray();
		}
		var rows = dataTable.Rows.Cast<System.Data.DataRow>().Select(row => (
			ID: Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ID"]),
			Chain: Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["ChainUniqueID"]),
			ObjectID: Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ObjectID"]),
			ObjectType: Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["ObjectType"]))).ToList();
		bool isSource((int ID, string Chain, int ObjectID, string ObjectType) r) =>
			r.ObjectID == chainElement.ChainItemID && string.Equals(r.ObjectType, chainElement.ChainItemTableName, StringComparison.OrdinalIgnoreCase);
		// For each chain, the source element's smallest row ID marks its place. Example: chain C
		// holds rows 5 (A), 9 (source) and 12 (B). Forward takes B because 12 > 9, and backward
		// takes A because 5 < 9. Rows of a chain where the source has no row are never taken.
		var ownRowIDs = rows.Where(isSource).GroupBy(r => r.Chain, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Min(r => r.ID), StringComparer.OrdinalIgnoreCase);
		var seen = new HashSet<(int, string)>();
		foreach (var row in rows)
		{
			bool take = isSource(row)
				? includeSourceElementItself
				: ownRowIDs.TryGetValue(row.Chain, out int own) && (forward ? row.ID > own : row.ID < own);
			// The seen set keys on ObjectID and the lowercased type, so an object reached through
			// several chains is loaded once, at its first row in ID order. It is marked before
			// loading, so a null or pathless object is not tried again.
			if (!take || !seen.Add((row.ObjectID, row.ObjectType.ToLowerInvariant())))
			{
				continue;
			}
			IChainElement item = (IChainElement)(object)chainElement.Project.LoadDynamicDBObject(row.ObjectID, row.ObjectType, false);
			if (item != null && (!onlyWithPath || !string.IsNullOrWhiteSpace(item.ChainItemVisualParentPath)))
			{
				list.Add(item);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Works like the first overload, but the SQL keeps only rows whose ObjectType equals
	/// ofTableName, so the source element comes back only when it belongs to that table.
	/// </summary>
	public static IChainElement[] GetChainedItems(IChainElement chainElement, string ofTableName, bool distinct = true, bool onlyWithPath = true)
	{
		List<IChainElement> list = new List<IChainElement>();
		string[] chainUniqueIDs = chainElement.ChainUniqueIDs;
		if (chainUniqueIDs != null && chainUniqueIDs.Length != 0)
		{
			DataCacheInformation dataCacheInformation = new DataCacheInformation(new string[1] { "ChainElements" });
			System.Data.DataTable dataTable = chainElement.Project.DataQuerier.ExecuteTable(string.Format("SELECT {1} [ObjectID], [ObjectType] FROM [ChainElements] WHERE [ObjectType]='{2}' AND [ChainUniqueID] IN ('{0}')", string.Join("','", chainUniqueIDs.Select(sqlEscape)), distinct ? "DISTINCT" : string.Empty, sqlEscape(ofTableName)), dataCacheInformation);
			if (dataTable != null)
			{
				foreach (System.Data.DataRow row in dataTable.Rows)
				{
					int objectID = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ObjectID"]);
					string text = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["ObjectType"]);
					IChainElement chainElement2 = (IChainElement)(object)chainElement.Project.LoadDynamicDBObject(objectID, text, false);
					if (chainElement2 != null && (!onlyWithPath || !string.IsNullOrWhiteSpace(chainElement2.ChainItemVisualParentPath)))
					{
						list.Add(chainElement2);
					}
				}
			}
		}
		return list.ToArray();
	}

	public IChainElement[] GetChainedItems(string[] chainUniqueIDs, string ofTableName, bool distinct = true, bool onlyWithPath = true)
	{
		List<IChainElement> list = new List<IChainElement>();
		HashSet<int> hashSet = new HashSet<int>();
		// Distinct IDs, compared case-insensitively, go in batches of 500, each run as one query
		// with at most 501 parameters; for example, 1200 IDs give batches of 500, 500 and 200. A
		// null array gives no query and an empty result.
		foreach (string[] array in (chainUniqueIDs ?? new string[0]).Distinct<string>(StringComparer.OrdinalIgnoreCase).Chunk<string>(500))
		{
			var array2 = array.Select<string, System.Data.Common.DbParameter>((Func<string, int, System.Data.Common.DbParameter>)((string id, int index) => ((Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCreator)dzp.DataQuerier).CreateParameter("@Chain" + index, (object)id))).Append<System.Data.Common.DbParameter>(((Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetParameterCreator)dzp.DataQuerier).CreateParameter("@ObjectType", (object)ofTableName)).ToArray();
			// Take skips the trailing @ObjectType parameter, so only the chain parameters fill the
			// IN list. Names restart at @Chain0 in each batch, which works because each batch runs
			// as its own query.
			string text = string.Join(",", array2.Take<System.Data.Common.DbParameter>(array.Length).Select<System.Data.Common.DbParameter, string>((Func<System.Data.Common.DbParameter, string>)((System.Data.Common.DbParameter parameter) => parameter.ParameterName)));
			Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetQuerier dataQuerier = dzp.DataQuerier;
			System.Data.DataTable dataTable = dataQuerier.ExecuteTable($"SELECT {(distinct ? "DISTINCT " : "")}[ObjectID] FROM [ChainElements] WHERE [ObjectType]=@ObjectType AND [ChainUniqueID] IN ({text})", dzp.DataQuerier.CreateParameterCollection(array2), new DataCacheInformation(new[]
			{
				"ChainElements"
			}));
			if (dataTable == null)
			{
				continue;
			}
			foreach (System.Data.DataRow row in dataTable.Rows)
			{
				int id = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ObjectID"]);
				// SQL DISTINCT only applies within one batch; the hash set carries object IDs
				// across batches, so an object found in two batches is loaded once.
				if (!distinct || hashSet.Add(id))
				{
					IChainElement chainElement = (IChainElement)dzp.LoadDynamicDBObject(id, ofTableName, false);
					if (chainElement != null && (!onlyWithPath || !string.IsNullOrWhiteSpace(chainElement.ChainItemVisualParentPath)))
					{
						list.Add(chainElement);
					}
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Removes the object from all its chains at once, without going through TrackLinkChange; a
	/// null object does nothing.
	/// </summary>
	public static void DeleteChainReferences(IChainElement obj)
	{
		if (obj != null)
		{
			obj.Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [ChainElements] \r\n                WHERE [ObjectID]={obj.ChainItemID} \r\n                AND [ObjectType]='{obj.ChainItemTableName}'", new DataCacheInformation(new string[1] { "ChainElements" }));
		}
	}

	private static void coreStoreToRow(System.Data.DataRow row, string chainUniqueID, IChainElement obj)
	{
		// Each row gets a fresh GUID as its own UniqueID, separate from the chain ID it records.
		row["UniqueID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(Guid.NewGuid());
		row["ObjectID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(obj.ChainItemID);
		row["ObjectType"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(obj.ChainItemTableName);
		row["ChainUniqueID"] = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.WriteField(chainUniqueID);
	}

	/// <summary>
	/// Counts the rows naming the chain, one per member row; a null or empty ID gives 0 without a
	/// query.
	/// </summary>
	private int countChainItems(string chainUniqueID)
	{
		if (!string.IsNullOrEmpty(chainUniqueID))
		{
			return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(dzp.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [ChainElements] WHERE [ChainUniqueID] = '" + sqlEscape(chainUniqueID) + "'", new DataCacheInformation(new string[1] { "ChainElements" })));
		}
		return 0;
	}

	/// <summary>
	/// Only the property is assigned; if the source has no chain IDs, the destination keeps its
	/// own.
	/// </summary>
	public static void CopyChainElementsFrom(IChainElement destinationElement, IChainElement sourceElement)
	{
		if (sourceElement != null && destinationElement != null)
		{
			string[] chainUniqueIDs = sourceElement.ChainUniqueIDs;
			if (chainUniqueIDs != null && chainUniqueIDs.Length != 0)
			{
				destinationElement.ChainUniqueIDs = chainUniqueIDs;
			}
		}
	}

	/// <summary>
	/// Runs apply, the actual ChainElements change, with versioning around it. For a requirement
	/// chapter, the affected chains are computed after the transaction opens and before apply,
	/// since apply can change which test cases those chains reach. Each non-quick test case found
	/// there that TestCaseVersionChangeScope does not already contain gets a baseline first and a
	/// new captured version afterwards, and then the review transaction is committed. Any other
	/// element goes to TestCaseVersionService.Track as a test case (null when it is not one), and
	/// the scope completes only when apply returns normally.
	/// </summary>
	internal static void TrackLinkChange(IChainElement element, Func<string[]> affectedChains, Action apply, User actor = null)
	{
		if (element is ReqChapter reqChapter)
		{
			Project project = reqChapter.Project;
			if (actor == null)
			{
				actor = project.Context.Host.CurrentUser;
			}
			// Without a known actor, or when the project lacks the TestCaseRevisions schema, the
			// change is applied with no versioning at all.
			if (actor == null || actor.ID <= 0 || !TestCaseVersionService.HasSchema(project, "TestCaseRevisions"))
			{
				apply();
				return;
			}
			// An actor from another project, or an inactive one, is refused through
			// TestCaseVersionService.Error before anything is written.
			if (actor.Project != project || !actor.IsActive)
			{
				throw TestCaseVersionService.Error("Forbidden");
			}
			using ReleaseReviewTransaction releaseTransaction = new ReleaseReviewTransaction(project);
			string[] chainUniqueIDs = affectedChains();
			TestCase[] array = new ChainingManager(project).GetChainedItems(chainUniqueIDs ?? new string[0], "TestCases", distinct: true, onlyWithPath: false).OfType<TestCase>().Where((TestCase item) => !item.IsQuick && !TestCaseVersionChangeScope.Contains(item)).ToArray();
			TestCase[] array2 = array;
			foreach (TestCase testCase in array2)
			{
				TestCaseVersionService.EnsureBaselineCore(testCase, actor.ID);
			}
			apply();
			TestCase[] array3 = array;
			foreach (TestCase testCase2 in array3)
			{
				TestCaseVersionService.CaptureCore(testCase2, actor.ID, Guid.NewGuid().ToString("D"), "", suppressChildTestCases: false, null, traceCoverage: false);
			}
			releaseTransaction.Commit();
		}
		else
		{
			using TestCaseVersionChangeScope testCaseVersionChangeScope = TestCaseVersionService.Track(element as TestCase, actor, null);
			apply();
			testCaseVersionChangeScope?.Complete();
		}
	}

	/// <summary>
	/// Moves the source element into the chains of the target. Chains where the source is the only
	/// member are dropped first, so that no empty chains are left behind. True when the source joined the target's chains.
	/// </summary>
	public bool LinkChainElementToOtherChainElement(IChainElement elementToLinkFrom, IChainElement elementToLinkTo, DBObjectStoreOptions storeOptions = null, User actor = null)
	{
		var linked = false;
		// The chain list used for versioning is the target's chains, read only when
		// TrackLinkChange asks for it. linked is set inside the delegate, so the result reflects
		// what apply actually did.
		TrackLinkChange(elementToLinkFrom, () => elementToLinkTo?.ChainUniqueIDs, delegate
		{
			if (elementToLinkFrom != null && elementToLinkTo != null)
			{
				// A target without chain IDs is stored first; the database read right after it
				// then decides whether there is anything to join.
				ensureChainUniqueID(elementToLinkTo, storeOptions);
				string[] chainUniqueIDs = GetChainUniqueIDs(elementToLinkFrom);
				string[] chainUniqueIDs2 = GetChainUniqueIDs(elementToLinkTo);
				if (chainUniqueIDs2.Length != 0)
				{
					string[] array = chainUniqueIDs;
					foreach (string chainUniqueID in array)
					{
						// A chain with one member or fewer holds only the source, so keeping it
						// would leave an empty chain behind. Chains the source shares with others
						// are kept, so the source stays in them as well. Each removal goes through
						// the public RemoveChainUniqueID and so through its own TrackLinkChange.
						if (countChainItems(chainUniqueID) <= 1)
						{
							RemoveChainUniqueID(elementToLinkFrom, chainUniqueID);
						}
					}
					((DBObjectBase)elementToLinkFrom).StoreIfEmpty(storeOptions);
					// Adds only those target chains the source is not yet a member of.
					addChainUniqueIDs(elementToLinkFrom, chainUniqueIDs2);
					linked = true;
				}
			}
		}, actor);
		return linked;
	}

	private static void ensureChainUniqueID(IChainElement chainElement, DBObjectStoreOptions storeOptions = null)
	{
		string[] chainUniqueIDs = chainElement.ChainUniqueIDs;
		if (chainUniqueIDs == null || chainUniqueIDs.Length == 0)
		{
			((DBObjectBase)chainElement).Store(storeOptions);
		}
	}

	/// <summary>
	/// Clears the ChainUniqueIDs property and stores only when store is set; an element with no
	/// chain IDs is left alone.
	/// </summary>
	public static void ResetUniqueIDs(IChainElement chainElement, bool store = false)
	{
		if (chainElement != null && chainElement.ChainUniqueIDs.Length != 0)
		{
			chainElement.ChainUniqueIDs = null;
			if (store)
			{
				((DBObjectBase)chainElement).Store((DBObjectStoreOptions)null);
			}
		}
	}

	public static void SetChainUniqueIDs(IChainElement obj, params string[] value)
	{
		// Replaces all memberships: the object's rows are deleted, then one row is added per
		// value, so an empty or null value leaves the object in no chain. For versioning, the
		// affected chains are the old ones plus the new ones. Duplicate values each get their own
		// row, since nothing checks for them here.
		TrackLinkChange(obj, () => obj.ChainUniqueIDs?.Concat(value ?? new string[0]).ToArray(), delegate
		{
			if (obj != null && obj.ChainItemID > 0)
			{
				((DBObjectBase)obj).StoreIfEmpty(null);
				obj.Project.DataQuerier.ExecuteNonQuery($"DELETE\r\n\t\t\t\t\t    FROM [ChainElements]\r\n\t\t\t\t\t    WHERE [ObjectID]={obj.ChainItemID}\r\n\t\t\t\t\t    AND [ObjectType]='{obj.ChainItemTableName}'", new DataCacheInformation(new string[1] { "ChainElements" }));
				if (value != null && value.Length != 0)
				{
					using Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetUpdater updater = obj.Project.DataQuerier.CreateUpdater();
					// The updater is opened on a query for IDs at or below zero to get the table's
					// columns; the new rows are then added and written by Update.
					updater.Open(new DataCacheInformation(new string[1] { "ChainElements" }), "SELECT * FROM [ChainElements] WHERE [ID]<=0");
					foreach (string chainUniqueID in value)
					{
						coreStoreToRow(updater.AddNewRow(), chainUniqueID, obj);
					}
					updater.Update();
				}
			}
		});
	}

	private static void addChainUniqueIDs(IChainElement obj, params string[] value)
	{
		// Objects without a positive ChainItemID are skipped. One membership query runs per value,
		// and Update runs only when at least one row was added.
		if (obj != null && obj.ChainItemID > 0)
		{
			((DBObjectBase)obj).StoreIfEmpty(null);
			if (value != null && value.Length != 0)
			{
				using Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetUpdater updater = obj.Project.DataQuerier.CreateUpdater();
				updater.Open(new DataCacheInformation(new string[1] { "ChainElements" }), "SELECT * FROM [ChainElements] WHERE [ID]<=0");
				bool flag = false;
				string[] array = value;
				foreach (string text in array)
				{
					if (!isChainMember(obj, text))
					{
						flag = true;
						System.Data.DataRow row = updater.AddNewRow();
						coreStoreToRow(row, text, obj);
					}
				}
				if (flag)
				{
					updater.Update();
				}
			}
		}
	}

	private static bool isChainMember(IChainElement obj, string chainUniqueID)
	{
		return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(obj.Project.DataQuerier.ExecuteValue($"SELECT COUNT(*)\r\n\t\t\t\t\t    FROM [ChainElements]\r\n\t\t\t\t\t    WHERE [ObjectID]={obj.ChainItemID}\r\n\t\t\t\t\t    AND [ObjectType]='{obj.ChainItemTableName}'\r\n                        AND [ChainUniqueID]='{sqlEscape(chainUniqueID)}'", new DataCacheInformation(new string[1] { "ChainElements" }))) > 0;
	}

	public static void AddChainUniqueID(IChainElement obj, string value)
	{
		TrackLinkChange(obj, () => new string[1] { value }, delegate
		{
			// Unlike addChainUniqueIDs, this runs no membership check, so adding a chain the
			// object is already in writes a second row.
			if (obj != null && !string.IsNullOrEmpty(value))
			{
				((DBObjectBase)obj).StoreIfEmpty(null);
				using Ralvenor.VoyagerLibrary.Core.Data.Abstract.IAdoNetUpdater updater = obj.Project.DataQuerier.CreateUpdater();
				updater.Open(new DataCacheInformation(new string[1] { "ChainElements" }), "SELECT * FROM [ChainElements] WHERE [ID]<=0");
				System.Data.DataRow row = updater.AddNewRow();
				coreStoreToRow(row, value, obj);
				updater.Update();
			}
		});
	}

	public static void RemoveChainUniqueID(IChainElement obj, string chainUniqueID)
	{
		TrackLinkChange(obj, () => new string[1] { chainUniqueID }, delegate
		{
			if (obj != null && !string.IsNullOrEmpty(chainUniqueID))
			{
				// Deletes only the object's row for this one chain; its other memberships stay.
				obj.Project.DataQuerier.ExecuteNonQuery($"DELETE\r\n\t\t\t\t\t    FROM [ChainElements]\r\n\t\t\t\t\t    WHERE [ObjectID]={obj.ChainItemID}\r\n\t\t\t\t\t    AND [ObjectType]='{obj.ChainItemTableName}'\r\n                        AND [ChainUniqueID]='{sqlEscape(chainUniqueID)}'", new DataCacheInformation(new string[1] { "ChainElements" }));
			}
		});
	}

	public static void RemoveElementFromChainUniqueID(IChainElement refElement, IChainElement remElement, User actor = null)
	{
		// Removes remElement from the chains it shares with refElement, while refElement itself
		// stays. Example: ref in {A, B} and rem in {B, C} leaves rem only in C.
		TrackLinkChange(remElement, () => refElement?.ChainUniqueIDs?.Intersect<string>(remElement.ChainUniqueIDs ?? new string[0]).ToArray(), delegate
		{
			if (refElement != null && remElement != null)
			{
				List<string> list = refElement.ChainUniqueIDs.Where((string cUId) => remElement.ChainUniqueIDs.Contains(cUId)).ToList();
				refElement.Project.DataQuerier.ExecuteNonQuery($"DELETE\r\n\t\t\t\t\t    FROM [ChainElements]\r\n\t\t\t\t\t    WHERE [ObjectID]={remElement.ChainItemID}\r\n\t\t\t\t\t    AND [ObjectType]='{remElement.ChainItemTableName}'\r\n                        AND [ChainUniqueID] IN ('{string.Join("', '", list.Select(sqlEscape))}')", new DataCacheInformation(new string[1] { "ChainElements" }));
			}
		}, actor);
	}
}
