using System.Collections;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;

/// <summary>
/// An HTML Editor Text Module to insert when using the HTML Editor in SybeNix
/// </summary>
public class HtmlEditorTextModule : DBObjectBase, IComparable<HtmlEditorTextModule>, IComparable
{
  private TextModuleCategory _category;
  private string _html;
  private string _name;

  #region Properties

  /// <summary>
  /// The category of the Text Module. Used for sorting the Text Modules.
  /// </summary>
  public TextModuleCategory Category
  {
    get => _category;
    set => _category = value;
  }

  /// <summary>
  /// The <see cref="Category" /> in user readable form
  /// </summary>
  public string CategoryUserReadable => _category.GetEnumDescription(true);

  /// <summary>
  /// The name of the Text Module
  /// </summary>
  public string Name
  {
    get => _name;
    set => _name = value;
  }

  /// <summary>
  /// The inserted HTML
  /// </summary>
  public string Html
  {
    get => _html;
    set => _html = value;
  }

  /// <summary>
  /// The HTML excerpt in user readable form
  /// </summary>
  public string HtmlExcerptUserReadable => SybeNixHtmlHelper.GetHtmlExcerpt(_html, HtmlExcerptOptions.None);

  /// <summary>
  /// The table name
  /// </summary>
  public override string TableName => "HtmlEditorTextModules";

  /// <summary>
  /// The table name in a short version
  /// </summary>
  public override string ShortTableName => "HTM";

  /// <summary>
  /// The object type in user readable form
  /// </summary>
  public override string UserReadableObjectType =>
    Properties.Resources.SR_EMailText_UserReadableObjectType_HtmlEditorTextModule;

  /// <summary>
  /// The path of the folder relative to the Inline images folder
  /// </summary>
  protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "HtmlEditorTextModule";

  #endregion Properties

  #region IComparable Members

  /// <summary>
  /// Compares this instance with a specified object and indicates whether this instance precedes, follows, or
  /// appears in the same position in the sort order as the
  /// specified object.
  /// 
  /// </summary>
  /// 
  /// <returns>
  /// A signed number indicating the relative values of this instance and value.
  ///         Less than zero - This instance precedes value in the sort order. Zero - This instance occurs in the same position
  ///         in the sort order as value. Greater than zero - This instance follows value in the sort order.
  /// 
  /// </returns>
  /// <param name="obj">The object to compare</param>
  public int CompareTo(object obj)
  {
    // Any argument that is not a text module, including null, compares as equal instead of
    // throwing.
    var o = obj as HtmlEditorTextModule;
    if (o is not null)
    {
      return CompareTo(o);
    }

    return 0;
  }

  #endregion IComparable Members

  #region IComparable<HtmlEditorTextModule> Members

  /// <summary>
  /// Compares this instance with a specified <see cref="HtmlEditorTextModule" /> and indicates whether this
  /// instance precedes, follows, or appears in the same position in the sort order as the
  /// specified object.
  /// </summary>
  /// <returns>
  /// A signed number indicating the relative values of this instance and value.
  ///         Less than zero - This instance precedes value in the sort order. Zero - This instance occurs in the same position
  ///         in the sort order as value. Greater than zero - This instance follows value in the sort order.
  /// </returns>
  /// <param name="other">The object to compare</param>
  public int CompareTo(HtmlEditorTextModule other)
  {
    // Sorting goes by category description text, then name, then id, then HTML. Differing enum
    // values whose descriptions match return 0 without a tie-break.
    var anyByCategory = Category != other.Category;
    if (anyByCategory)
    {
      // Ordinal comparison is case-sensitive, so uppercase descriptions sort before lowercase
      // ones.
      return string.CompareOrdinal(CategoryUserReadable, other.CategoryUserReadable);
    }

    var anyByName = Name != other.Name;
    if (anyByName)
    {
      return string.CompareOrdinal(Name, other.Name);
    }

    // The id decides before the HTML, so two stored modules with the same category and name sort
    // by id.
    var anyById = _id != other._id;
    if (anyById)
    {
      return _id.CompareTo(other._id);
    }

    // This is reached only when category, name and id all match, which in practice means the same
    // row or unsaved copies.
    return string.Compare(_html ?? string.Empty, other._html ?? string.Empty, StringComparison.OrdinalIgnoreCase);
  }

  #endregion IComparable<HtmlEditorTextModule> Members

  #region Methods

  /// <summary>
  /// Stores the instance into the given <see cref="DataRow" />
  /// </summary>
  /// <param name="row">The <see cref="DataRow" />. Must not be null</param>
  /// <param name="storeOptions">Optional options for storing</param>
  protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
  {
    // The base fields are written first; afterwards the module's own three columns are added to
    // the same row.
    base.Store(row, storeOptions);
    row["Category"] = DBHelper.WriteField((int)_category);
    row["Name"] = DBHelper.WriteField(_name);
    row["Html"] = DBHelper.WriteField(_html);
  }

  /// <summary>
  /// Stores the instance into the database and creates a cache entry for every changed row
  /// </summary>
  /// <param name="storeOptions">Options for the store-operation. Can be <see langword="null" /> to use defaults.</param>
  public override void Store(DBObjectStoreOptions? storeOptions = null)
  {
    // The updater loads the row by ID or adds a new one. After Update, _id holds the
    // database-assigned id for new modules.
    using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
    {
      updater.Open(
        new DataCacheInformation(new[]
        {
          TableName
        }),
        $"SELECT * FROM [{TableName}] WHERE [ID]={ID}"
      );
      DataRow row = updater.CheckGetOrAddNewRow();
      Store(row);
      updater.Update(ref _id, TableName);
    }

    // The base Store runs only after the row is written, so it sees the final id.
    base.Store(storeOptions);
  }

  /// <summary>
  /// Loads the object from the given <see cref="DataRow" /> into this instance.
  /// </summary>
  /// <param name="row">The <see cref="DataRow" />.</param>
  public override void Load(DataRow row)
  {
    base.Load(row);
    // An unreadable or missing category falls back to General instead of failing the load.
    DBHelper.ReadField(out _category, row["Category"], EnumMode.Value, TextModuleCategory.General);
    DBHelper.ReadField(out _name, row["Name"]);
    DBHelper.ReadField(out _html, row["Html"]);
  }

  /// <summary>
  /// Deletes all data of the current instance from the database and the backup files
  /// </summary>
  public override void Delete()
  {
    // The row is deleted before the base cleanup. The cache entry for the table is named so cached
    // reads of it are refreshed.
    Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [{TableName}] WHERE [ID]={ID}", new DataCacheInformation(new[]
    {
      TableName
    }));
    base.Delete();
  }

  /// <summary>
  /// Copies the field and custom properties from the source to this instance
  /// </summary>
  /// <param name="source">The source object to copy the fields from</param>
  /// <param name="attributeMaterialization">
  /// Controls how normal fields and custom attribute values are materialized in
  /// <paramref name="source" /> copies
  /// </param>
  public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
  {
    base.CopyFrom(source, attributeMaterialization);
    // The cast throws when the source is a different DBObjectBase type.
    var s = (HtmlEditorTextModule)source;
    _category = s._category;
    _name = s._name;
    _html = s._html;
  }

  /// <summary>
  /// Creates a new object that is a copy of the current instance.
  /// </summary>
  public object Clone()
  {
    var result = new HtmlEditorTextModule();
    result.CopyFrom(this,AttributeMaterialization.Leave);
    return result;
  }

  #endregion Methods
}

/// <summary>
/// Represents a collection of <see cref="HtmlEditorTextModule" />
/// </summary>
public class HtmlEditorTextModuleCollection : DBObjectCollectionBase<HtmlEditorTextModule>
{
  /// <summary>
  /// Initializes a new instance of the <see cref="HtmlEditorTextModuleCollection" /> class.
  /// </summary>
  public HtmlEditorTextModuleCollection()
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="HtmlEditorTextModuleCollection" /> class.
  /// </summary>
  /// <param name="collection">The collection of object to add to this collection upon creation</param>
  public HtmlEditorTextModuleCollection(IEnumerable<HtmlEditorTextModule> collection) : base(collection, true)
  {
    // Collections built from rows are sorted by ID; only GetHtmlEditorTextModules re-sorts with
    // the category and name order.
    Sort((a, b) => a.ID.CompareTo(b.ID));
  }
}

/// <summary>
/// Controls the <see cref="HtmlEditorTextModule" />-objects
/// </summary>
public sealed class HtmlEditorTextModuleController : DBObjectsManagerBase
{
  /// <summary>
  /// Creates a new instance of the <see cref="HtmlEditorTextModuleController" /> class
  /// </summary>
  /// <param name="project">The project where this instance belongs to</param>
  public HtmlEditorTextModuleController(Project project) : base(project)
  {
  }

  /// <summary>
  /// Creates a new instances of <see cref="HtmlEditorTextModule" />.
  /// </summary>
  /// <returns>The new <see cref="HtmlEditorTextModule" /></returns>
  public HtmlEditorTextModule CreateNewHtmlEditorTextModule()
  {
    var result = new HtmlEditorTextModule
    {
      OwningManager = this
    };
    return result;
  }

  /// <summary>
  /// Retrieves an <see cref="HtmlEditorTextModule" /> with an ID equal to <paramref name="id" />
  /// </summary>
  /// <param name="id">
  /// The ID to check. If this is higher than zero, the invoking method expects to find a
  /// <see cref="HtmlEditorTextModule" /> and gets <see langword="null" /> if none was found.
  /// </param>
  /// <returns>The object or <see langword="null" />.</returns>
  public HtmlEditorTextModule GetHtmlEditorTextModuleByID(int id)
  {
    return LoadObjectFromRow<HtmlEditorTextModule>(GetHtmlEditorTextModuleByIDCore(id));
  }

  /// <summary>
  /// Retrieves the first instance of an <see cref="HtmlEditorTextModule" /> with a specific name.
  /// </summary>
  /// <param name="name">The Name of the <see cref="HtmlEditorTextModule" />.</param>
  public HtmlEditorTextModule GetHtmlEditorTextModuleByName(string name)
  {
    // The name is compared for equality, and only the first matching row is used.
    return LoadObjectFromRow<HtmlEditorTextModule>(Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [HtmlEditorTextModules]
						WHERE [Name] = @Name",
      Project.DataQuerier.CreateParameterCollection(
        Project.DataQuerier.CreateParameter("@Name", name)
      ),
      new DataCacheInformation(new[]
      {
        "HtmlEditorTextModules"
      })));
  }

  /// <summary>
  /// Gets all <see cref="HtmlEditorTextModule" />s of a specific
  /// category
  /// </summary>
  /// <param name="category">The category to check.</param>
  /// <returns>A collection containing all matching text modules.</returns>
  public HtmlEditorTextModuleCollection GetHtmlEditorTextModulesByCategory(TextModuleCategory category)
  {
    // The category is compared as its integer value; Any is the pattern that matches every category.
    return new HtmlEditorTextModuleCollection(LoadArrayFromTable<HtmlEditorTextModule>(
      Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [HtmlEditorTextModules]
							WHERE [Category] LIKE @Cat",
        Project.DataQuerier.CreateParameterCollection(
          Project.DataQuerier.CreateParameter("@Cat", category == TextModuleCategory.Any ? "%" : (object)(int)category)
        ), new DataCacheInformation(new[]
        {
          "HtmlEditorTextModules"
        }))));
  }

  /// <summary>
  /// Gets an <see cref="HtmlEditorTextModuleCollection" /> containing all
  /// <see cref="HtmlEditorTextModule" />s sorted by the built-in sorting.
  /// </summary>
  /// <returns>The list of all text modules</returns>
  public HtmlEditorTextModuleCollection GetHtmlEditorTextModules()
  {
    HtmlEditorTextModuleCollection o = new(LoadArrayFromTable<HtmlEditorTextModule>(
      Project.DataQuerier.ExecuteTable(@"SELECT *
							FROM [HtmlEditorTextModules]", new DataCacheInformation(new[]
      {
        "HtmlEditorTextModules"
      }))));
    // Sort here uses the CompareTo order and replaces the ID order set by the constructor.
    o.Sort();
    return o;
  }

  internal DataRow GetHtmlEditorTextModuleByIDCore(int id)
  {
    return Project.DataQuerier.ExecuteRow(
      "SELECT *\r\n\t\t\t\t\t\tFROM [HtmlEditorTextModules]\r\n\t\t\t\t\t\tWHERE [ID]=@ID",
      Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)),
      new DataCacheInformation(new[]
      {
        "HtmlEditorTextModules"
      })
    );
  }
}
