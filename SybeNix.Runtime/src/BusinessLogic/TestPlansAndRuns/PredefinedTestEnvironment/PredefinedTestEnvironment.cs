/*
 * A database-backed project object for a predefined test environment, holding a name, an HTML
 * description with an optional raw source text, and an order position. Load, Store and Delete each
 * run a before-check and an after-check through the project's dependency manager. The context
 * returned by the before-check is passed to the after-check. Description getters expand image
 * folder placeholders in the stored text. Instances sort by order position and then by name, and
 * Reload re-reads the row for the current ID through the test environment manager.
 */
using System;
using System.Data;
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;
using ZetaHtmlEditControl.Code.Html;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;

[DebuggerDisplay("{Name}")]
public class PredefinedTestEnvironment : DBObjectBase, IComparable<PredefinedTestEnvironment>, IComparable, IDescriptionAware, IOrderPosition
{
	#region Fields
	private string _name;
	private string _description;
	/// <summary>
	/// Receives whatever is assigned through DescriptionRaw; in Markdown mode it is the source that
	/// _description was converted from.
	/// </summary>
	private string _descriptionRaw;
	private int _orderPosition;
	#endregion

	#region Properties
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public string PlainTextDescription
	{
		get { return GetPlainTextDescription(ImageExpandMode.Expand); }
	}

	/// <summary>
	/// Tests the stored field directly, without expanding image placeholders first.
	/// </summary>
	public bool IsDescriptionEmpty
	{
		get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
	}

	public string Description
	{
		get { return GetDescription(ImageExpandMode.Expand); }
		set { _description = value; }
	}

	public string DescriptionRaw
	{
		get
		{
			// Outside Markdown mode the HTML description is the editable text, so the raw field is
			// not consulted.
			if (base.Project.Settings.TextEditorMode != TextEditorMode.Markdown)
			{
				return Description;
			}
			string raw = GetDescriptionRaw(ImageExpandMode.Expand);
			if (!string.IsNullOrEmpty(raw))
			{
				return raw;
			}
			// In Markdown mode an empty or null raw text falls back to the HTML description, for
			// example when only HTML was ever stored.
			return Description;
		}
		set
		{
			// The value always lands in _descriptionRaw; in Markdown mode _description gets the
			// converted HTML, otherwise both fields hold the same text.
			_descriptionRaw = value;
			_description = base.Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value;
		}
	}

	public string EffectiveInheritedDescription
	{
		get { return GetEffectiveInheritedDescription(ImageExpandMode.Expand); }
	}

	public bool IsEffectiveInheritedDescriptionEmpty
	{
		get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
	}

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath
	{
		get { return "PredefinedTestEnvironment"; }
	}

	public override string TableName
	{
		get { return "PredefinedTestEnvironments"; }
	}

	public override string ShortTableName
	{
		get { return "PTE"; }
	}

	public override string UserReadableObjectType
	{
		get { return Resources.SR_TestEnvironment_UserReadableObjectType_PredefinedEnvironment; }
	}

	/// <summary>
	/// The explicit interface setter is the only way to change the position; the public
	/// OrderPosition below is read-only.
	/// </summary>
	int IOrderPosition.OrderPosition
	{
		get { return _orderPosition; }
		set { _orderPosition = value; }
	}

	public int OrderPosition => _orderPosition;
	#endregion

	#region Methods
	public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
	{
		base.CopyFrom(source, attributeMaterialization);
		// Copies base state first; a source of any other type fails this cast with an
		// InvalidCastException.
		PredefinedTestEnvironment obj = (PredefinedTestEnvironment)source;
		_name = obj._name;
		_orderPosition = obj._orderPosition;
		_description = obj._description;
		_descriptionRaw = obj._descriptionRaw;
	}

	public override string ToString()
	{
		return Name;
	}

	public string GetDescription(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
	{
		return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
	}

	public string GetDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.DontExpand)
	{
		return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
	}

	public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
	{
		return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
	}

	public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
	{
		return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
	}

	public override void Load(DataRow row)
	{
		// The returned context is handed to the after-load check so the two checks form one pair.
		DependencyCheckContext dependencyCheckContext = base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeLoad,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);
		// Base columns are read before this type's four columns.
		base.Load(row);
		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _description, row["Description"]);
		DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
		DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
		base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterLoad,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyCheckContext);
	}

	public override void Store(DBObjectStoreOptions storeOptions = null)
	{
		DependencyCheckContext dependencyCheckContext = base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeStore,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);
		// The updater opens the row for this ID, or adds a new one, and fills it through
		// Store(DataRow). Update takes _id by reference so the ID can be changed by the write.
		using (IAdoNetUpdater adoNetUpdater = base.Project.DataQuerier.CreateUpdater())
		{
			adoNetUpdater.Open(new DataCacheInformation("PredefinedTestEnvironments"), $"SELECT * FROM [PredefinedTestEnvironments] WHERE [ID]={ID}", base.Project.DataQuerier.CreateParameterCollection());
			DataRow row = adoNetUpdater.CheckGetOrAddNewRow();
			Store(row);
			adoNetUpdater.Update(ref _id, "PredefinedTestEnvironments");
		}
		// Base storing runs only after this table's row has been written.
		base.Store(storeOptions);
		base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterStore,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyCheckContext);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
	{
		// Base columns are written first, then Name, both descriptions and OrderPosition.
		base.Store(row, storeOptions);
		row["Name"] = DBHelper.WriteField(_name);
		row["Description"] = DBHelper.WriteField(_description);
		row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
		row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
	}

	public override void Delete()
	{
		DependencyCheckContext dependencyCheckContext = base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);
		// The table row is removed before base deletion, and the after-delete check runs last with
		// the before-delete context.
		base.Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [PredefinedTestEnvironments] WHERE [ID]={ID}", new DataCacheInformation("PredefinedTestEnvironments"));
		base.Delete();
		base.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyCheckContext);
	}

	int IComparable.CompareTo(object obj)
	{
		// Null or objects of another type compare as equal (0) rather than throwing.
		if (!(obj is PredefinedTestEnvironment other))
		{
			return 0;
		}
		return ((IComparable<PredefinedTestEnvironment>)this).CompareTo(other);
	}

	int IComparable<PredefinedTestEnvironment>.CompareTo(PredefinedTestEnvironment other)
	{
		// Example: positions 1 and 2 give -1, so position 1 sorts first. With equal positions,
		// "alpha" sorts before "Beta" because case is ignored.
		if (_orderPosition != other._orderPosition)
		{
			return _orderPosition.CompareTo(other._orderPosition);
		}
		return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
	}

	void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
	{
		// Writes only the OrderPosition column for this ID, leaving every other column as it is.
		base.Project.DataQuerier.ExecuteNonQuery($"UPDATE [PredefinedTestEnvironments]\r\n\t\t\t\t\tSET [OrderPosition]={_orderPosition} \r\n\t\t\t\t\tWHERE [ID]={ID}", new DataCacheInformation("PredefinedTestEnvironments"));
	}

	public override void Reload()
	{
		// Empty objects are skipped; if no row is found for the ID, the current field values stay
		// unchanged.
		if (!IsEmpty)
		{
			DataAccessProtector.Protect(base.Project, delegate
			{
				DataRow predefinedTestEnvironmentByIDCore = base.Project.TestEnvironmentManager.GetPredefinedTestEnvironmentByIDCore(ID);
				if (predefinedTestEnvironmentByIDCore != null)
				{
					Load(predefinedTestEnvironmentByIDCore);
				}
			});
		}
	}
	#endregion
}
