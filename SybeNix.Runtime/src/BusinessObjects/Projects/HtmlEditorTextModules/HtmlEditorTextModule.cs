using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.HtmlEditorTextModules
	{
	/// <summary>
	/// Represents a text module containing commonly used text
	/// </summary>
	public class HtmlEditorTextModule : DBObjectBase, IComparable<HtmlEditorTextModule>, IComparable
		{

		#region Properties

		/// <summary>
		/// Stored as its integer value in the Category column; an unparsable value loads as
		/// TextModuleCategory.General.
		/// </summary>
		TextModuleCategory _category;
		/// <summary>
		/// Gets or sets the category this text module belongs to
		/// </summary>
		public TextModuleCategory Category
			{
			get { return _category; }
			set { _category = value; }
			}

		/// <summary>
		/// Used for data binding: Returns the category as user readable string
		/// </summary>
		public string CategoryUserReadable
			{
			// Used for sorting as well as display, so categories order by their description text,
			// not by their enum value.
			get { return StringHelper.GetEnumDescription(_category); }
			}

		string _name;
		/// <summary>
		/// Gets or sets the name of this text module
		/// </summary>
		public string Name
			{
			get { return _name; }
			set { _name = value; }
			}

		string _html;
		/// <summary>
		/// Gets or sets the actual text of this text module, may contain html formatting
		/// </summary>
		public string Html
			{
			get { return _html; }
			set { _html = value; }
			}

		/// <summary>
		/// Gets the short excerpt of the html text
		/// </summary>
		public string HtmlExcerptUserReadable
			{
			get
				{
				// Recomputed on every get; nothing is cached, so binding many rows costs one
				// excerpt computation per read.
				return SybeNixHtmlHelper.GetHtmlExcerpt(_html, HtmlExcerptOptions.None);
				}
			}

		#endregion

		#region Methods
		/// <summary>
		/// Gets the name of the table the object is stored in.
		/// This overridable property is required by the base class <see cref="DBObjectsManagerBase"/>
		/// </summary>
		public override string TableName
			{
			get
				{
				return "HtmlEditorTextModules";
				}
			}

		/// <summary>
		/// Gets the short (usually 2 or 3 letters) identifier for the table the object is stored in.
		/// This overridable property is required by the base class <see cref="DBObjectsManagerBase"/>
		/// </summary>
		public override string ShortTableName
			{
			get
				{
				return "HTM";
				}
			}

		/// <summary>
		/// Gets the object type string which is used for debug output routines
		/// </summary>
		public override string UserReadableObjectType
			{
			get
				{
				return Resources.SR_EMailText_UserReadableObjectType_HtmlEditorTextModule;
				}
			}

		/// <summary>
		/// Gets the relative folder path of the inline images of the html editor
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
			{
			get
				{
				return "HtmlEditorTextModule";
				}
			}

		#region IComparable<HtmlEditorTextModule> Members
		/// <summary>
		/// Implements the <see cref="IComparable"/> interface
		/// </summary>
		public int CompareTo(object obj)
			{
			HtmlEditorTextModule email = obj as HtmlEditorTextModule;
			if (email != null)
				{
				// Non-module or null arguments compare as equal (0) instead of throwing.
				return CompareTo(email);
				}
			return 0;
			}

		/// <summary>
		/// Implements the <see cref="IComparable&lt;HtmlEditorTextModule&gt;"/> interface
		/// </summary>
		public int CompareTo(HtmlEditorTextModule other)
			{
			// Throws NullReferenceException when other is null. Order is category text, then name,
			// then ID, then html ignoring case.
			if (Category != other.Category)
				{
				// Ordinal comparison of the descriptions, so upper-case letters sort before
				// lower-case ones.
				return string.CompareOrdinal(CategoryUserReadable, other.CategoryUserReadable);
				}
			if( Name != other.Name )
				{
				return string.CompareOrdinal( Name, other.Name );
				}
			// Two different stored modules always differ by ID, so the html comparison only
			// decides between objects sharing an ID.
			if (_id != other._id)
				{
				return _id.CompareTo(other._id);
				}
			return string.Compare(_html ?? string.Empty, other._html ?? string.Empty, StringComparison.OrdinalIgnoreCase);
			}

		#endregion

		/// <summary>
		/// Fills the DataRow with values from this <see cref="DBObjectBase"/>
		/// </summary>
		/// <param name="row">Row to insert the values</param>
		/// <exception cref="ArgumentNullException"><paramref name="row"/> is null</exception>
		protected internal override void Store(DataRow row)
			{
			base.Store(row);
			row["Category"] = DBHelper.WriteField((int)_category);
			row["Name"] = DBHelper.WriteField(_name);
			row["Html"] = DBHelper.WriteField(_html);
			}

		/// <summary>
		/// Saves all properties of this <see cref="HtmlEditorTextModule"/> object to database.
		/// </summary>
		public override void Store()
			{
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
				{
				// An ID with no row yet selects nothing, so the next call adds a new row instead
				// of updating one.
				updater.Open(new DataCacheInformation(TableName), string.Format("SELECT * FROM [{0}] WHERE [ID]={1}", TableName, ID));
				DataRow row = updater.CheckGetOrAddNewRow();
				this.Store(row);
				// Passed by ref so a newly inserted row's database ID is written back into _id.
				updater.Update(ref _id, TableName);
				}
			// Runs after the database write, so the base only sees the object once its ID is
			// final.
			base.Store();
			}

		
		/// <summary>
		/// Read the values of this <see cref="DBObjectBase"/> from a <paramref name="row"/>.
		/// </summary>
		/// <param name="row">Row from which we read the values</param>
		/// <exception cref="ArgumentNullException"><paramref name="row"/> is null!</exception>
		public override void Load(DataRow row)
			{
			base.Load(row);
			// Missing or unparsable values fall back to TextModuleCategory.General instead of
			// failing the load.
			DBHelper.ReadField<TextModuleCategory>(out _category, row["Category"], EnumMode.Parse, TextModuleCategory.General);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _html, row["Html"]);
			}

		/// <summary>
		/// Deletes this <see cref="HtmlEditorTextModule"/> object and all corresponding sub objects (if any!) from database.
		/// </summary>
		public override void Delete()
			{
			Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [{0}] WHERE [ID]={1}", TableName, ID), new DataCacheInformation(TableName));
			base.Delete();
			}


		/// <summary>
		/// Copies all values of <paramref name="source"/> into this object
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
			{
			// Let base copy first
			base.CopyFrom(source, attributeMaterialization);


			// Cast the reference
			HtmlEditorTextModule typecastedSource = (HtmlEditorTextModule)source;

			// Attributes:
			_category = typecastedSource._category;
			// Strings are immutable, so sharing the references is the same as copying them.
			_name = typecastedSource._name;
			_html = typecastedSource._html;
			}

		/// <summary>
		/// Clone this <see cref="HtmlEditorTextModule"/>
		/// </summary>
		public object Clone()
			{
			HtmlEditorTextModule clone = new HtmlEditorTextModule();
			// The ID is copied only as far as the base CopyFrom copies it; nothing here resets it.
			clone.CopyFrom(this, AttributeMaterialization.Leave);
			return clone;
			}

		#endregion

		}
	}
