using System.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.HtmlEditorTextModules
	{
	/// <summary>
	/// Provides methods to load and create <see cref="HtmlEditorTextModule"/> objects
	/// </summary>
	public sealed class HtmlEditorTextModuleController : DBObjectsManagerBase
		{
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlEditorTextModuleController"/> class
		/// </summary>
		public HtmlEditorTextModuleController(Project project) : base(project)
			{
			}

		#endregion

		#region Loading methods
		/// <summary>
		/// Creates a new <see cref="HtmlEditorTextModule"/> object
		/// </summary>
		/// <returns>The new <see cref="HtmlEditorTextModule"/> object</returns>
		public HtmlEditorTextModule CreateNewHtmlEditorTextModule()
			{
			HtmlEditorTextModule newEmailText = new HtmlEditorTextModule();
			newEmailText.OwningManager = this;
			return newEmailText;
			}

		/// <summary>
		/// Returns a <see cref="HtmlEditorTextModule"/> object matching the given id or null if not available
		/// </summary>
		/// <exception cref="System.ArgumentException">The ID is invalid <br />-OR-<br />The table entry with the given ID is not a <see cref="HtmlEditorTextModule"/></exception>
		/// <returns>The HtmlEditorTextModule object or null</returns>
		public HtmlEditorTextModule GetHtmlEditorTextModuleByID(int id)
			{
			return LoadObjectFromRow<HtmlEditorTextModule>(GetHtmlEditorTextModuleByIDCore(id));
			}

		/// <summary>
		/// Returns a <see cref="HtmlEditorTextModule"/> object matching the given name or null if not available
		/// </summary>
		/// <returns>The HtmlEditorTextModule object or null</returns>
		public HtmlEditorTextModule GetHtmlEditorTextModuleByName(string name)
			{
			// The name is compared with =, so it matches without regard to case
			// where the database compares that way. With several matches, ExecuteRow decides which
			// single row comes back.
			return LoadObjectFromRow<HtmlEditorTextModule>(Project.DataQuerier.ExecuteRow(
				(
					"SELECT *\r\n" +
					"\t\t\t\t\t\tFROM [HtmlEditorTextModules]\r\n" +
					"\t\t\t\t\t\tWHERE [Name] = @Name"
				),
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@Name", name)),
					new DataCacheInformation("HtmlEditorTextModules")
				)
			);
			}

		/// <summary>
		/// Returns the <see cref="HtmlEditorTextModule"/> objects of the given <paramref name="category"/>
		/// </summary>
		/// <returns>Loaded <see cref="HtmlEditorTextModule"/> objects from that <paramref name="category"/></returns>
		public HtmlEditorTextModuleCollection GetHtmlEditorTextModulesByCategory(TextModuleCategory category)
			{
			// The category is sent as its integer value, matching how Store writes the column;
			// LIKE here works as an equality test.
			return new HtmlEditorTextModuleCollection(
				LoadArrayFromTable<HtmlEditorTextModule>(Project.DataQuerier.ExecuteTable(
					(
						"SELECT *\r\n" +
						"\t\t\t\t\t\t\tFROM [HtmlEditorTextModules]\r\n" +
						"\t\t\t\t\t\t\tWHERE [Category] LIKE @Cat"
					), Project.DataQuerier.CreateParameterCollection(
						Project.DataQuerier.CreateParameter("@Cat", (int)category)),
						new DataCacheInformation("HtmlEditorTextModules"))));
			}

		/// <summary>
		/// Returns all <see cref="HtmlEditorTextModule"/> objects
		/// </summary>
		public HtmlEditorTextModuleCollection GetHtmlEditorTextModules()
			{
			var coll = new HtmlEditorTextModuleCollection(
				LoadArrayFromTable<HtmlEditorTextModule>(Project.DataQuerier.ExecuteTable(
					(
						"SELECT *\r\n" +
						"\t\t\t\t\t\t\tFROM [HtmlEditorTextModules]"
					), new DataCacheInformation("HtmlEditorTextModules"))));
			// Re-sorts the ID-sorted result by the module order: category text, name, ID.
			coll.Sort();
			return coll;
			}

		internal DataRow GetHtmlEditorTextModuleByIDCore(int id)
			{
			return
				Project.DataQuerier.ExecuteRow(
					(
						"SELECT *\r\n" +
						"\t\t\t\t\t\tFROM [HtmlEditorTextModules]\r\n" +
						"\t\t\t\t\t\tWHERE [ID]=@ID"
					),
					Project.DataQuerier.CreateParameterCollection(
							Project.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation("HtmlEditorTextModules"));
			}
		#endregion
		}
	}
