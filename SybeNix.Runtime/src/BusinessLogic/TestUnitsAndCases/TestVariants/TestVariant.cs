using System;
using System.Data;

using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;

using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using ZetaHtmlEditControl.Code.Html;
using VelbeLio;

using Trans = SybeNix.Runtime.Properties.Resources;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

/// <summary>
/// Represents a named test variant with its set of values.
/// </summary>
[System.Diagnostics.DebuggerDisplay("ID = {ID}, '{Title}'")]
public class TestVariant : DBObjectBase, IComparable<TestVariant>, IComparable, ITitle, IDescriptionAware, IOrderPosition
{
	string? _description;
	string? _descriptionRaw;
	string? _name;
	int _orderPosition;

	#region DBObjectBase implementation ...

	public override string UserReadableObjectType => Trans.SR_TestVariant_UserReadableObjectType_TestVariant;

	public override string TableName => "TestVariants";

	public override string ShortTableName => "TVA";

	protected internal override string RelativeHtmlEditorInlineImagesFolderPath
	{
		get { return "TestVariant"; }
	}

	/// <summary>
	/// Gets the value collection of this variant from the project.
	/// </summary>
	public TestVariantValueCollection Values
	{
		get
		{
			return Project.TestVariantManager.GetTestVariantValues(this);
		}
	}

	/// <summary>
	/// Gets the number of values this variant contains.
	/// </summary>
	public int ValuesCount
	{
		get
		{
			return Values.Count;
		}
	}

	public string? Name
	{
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>
	/// Compares this test variant with another object by order position, ID and name.
	/// </summary>
	/// <param name="obj">The other test variant to compare to.</param>
	/// <returns>The result of the comparison.</returns>
	public int CompareTo(object? obj)
	{
		// A non-TestVariant argument becomes null and is dereferenced below; no null handling
		// exists.
		var testVariant = obj as TestVariant;
		return CompareTo(testVariant);
	}

	/// <summary>
	/// Compares this test variant with another test variant by order position, ID and name.
	/// </summary>
	/// <param name="other">The other test variant to compare to.</param>
	/// <returns>The result of the comparison.</returns>
	public int CompareTo(TestVariant? other)
	{
		#pragma warning disable CS8602 // Dereference of a possibly null reference. (can not be null)

		// Ordered by position, then ID, then ordinal name; e.g. two variants at position 2 with
		// IDs 5 and 9 sort 5 first.
		var result = _orderPosition.CompareTo(other._orderPosition);
		if (result == 0)
		{
			if (_id != other._id)
				return _id.CompareTo(other._id);

			return string.CompareOrdinal(_name, other._name);
		}

		return result;

		#pragma warning restore CS8602 // Dereference of a possibly null reference.
	}

	/// <summary>
	/// Copies the content from a given source object.
	/// </summary>
	/// <param name="source">The source object.</param>
	/// <exception cref="System.InvalidCastException">When <paramref name="source"/> is not of same type.</exception>
	public override void CopyFrom(DBObjectBase source, SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeMaterialization attributeMaterialization)
	{
		base.CopyFrom(source, attributeMaterialization);
		// Throws InvalidCastException when the source is another type, after the base copy has
		// already run.
		var src = (TestVariant)source;

		_description = src._description;
		_descriptionRaw = src._descriptionRaw;
		_name = src._name;
		_orderPosition = src._orderPosition;
	}

	/// <summary>
	/// Gets or sets the description. On reading, image folder path placeholders are expanded.
	/// </summary>
	/// <value>
	/// The description.
	/// </value>
	public string? Description
	{
		get => GetDescription(ImageExpandMode.Expand);
		set => _description = value;
	}

	public string? DescriptionRaw
	{
		get
		{
			// Outside Markdown mode the raw text is the HTML description itself.
			if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
				return Description;

			var raw = GetDescriptionRaw(ImageExpandMode.Expand);
			// An empty raw value in Markdown mode falls back to the HTML description, e.g. for
			// content written before raw text was stored.
			if (!string.IsNullOrEmpty(raw))
				return raw;

			return Description;
		}
		set
		{
			_descriptionRaw = value;
			// Both fields are set together, so the HTML stays derived from the Markdown source in
			// Markdown mode.
			_description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
				? Helper.MarkdownToHtmlConverter.Convert(value)
				: value;
		}
	}

	/// <summary>
	/// Gets the plain text description with the HTML markup tags removed.
	/// </summary>
	/// <returns>The description as plain text.</returns>
	public string? PlainTextDescription
	{
		get
		{
			return GetPlainTextDescription(ImageExpandMode.Expand);
		}
	}

	public string? GetDescription(ImageExpandMode expandImagePaths)
	{
		return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
	}

	public string? GetDescriptionRaw(ImageExpandMode expandImagePaths)
	{
		return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
	}

	public bool IsDescriptionEmpty
	{
		get
		{
			return SybeNixHtmlHelper.IsHtmlEmpty(_description);
		}
	}

	/// <summary>
	/// Converts the Html content to string without any formatting.
	/// </summary>
	/// <returns>Converted string.</returns>
	public string? GetPlainTextDescription(ImageExpandMode expandImagePaths)
	{
		// The argument is ignored; Description always expands image paths.
		return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
	}

	/// <summary>
	/// Gets the effective inherited description of this <see cref="TestVariant"/>.
	/// This consists of all the description of the object and all its parents.
	/// </summary>
	public string EffectiveInheritedDescription
	{
		get
		{
			return GetEffectiveInheritedDescription(ImageExpandMode.Expand);
		}
	}

	/// <summary>
	/// Gets the effective inherited description of this <see cref="TestVariant"/>.
	/// This consists of all the description of the object and all its parents.
	/// </summary>
	public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
	{
		return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
	}

	public bool IsEffectiveInheritedDescriptionEmpty
	{
		get
		{
			return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);
		}
	}

	#endregion

	#region IOrderPosition implementation ...

	/// <summary>
	/// Stores the order position of this test variant.
	/// </summary>
	/// <param name="storeInformation">The store information object.</param>
	void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
	{
		// Only the order position column is written, without dependency checks or a full store.
		Project.DataQuerier.ExecuteNonQuery($"UPDATE [TestVariants] SET [OrderPosition]={_orderPosition} WHERE [ID]={ID}", new DataCacheInformation("TestVariants"));
	}

	public int OrderPosition
	{
		get => _orderPosition;
		set => _orderPosition = value;
	}

	#endregion

	#region ITitle implementation ...

	public string? Title
	{
		get => Name;
		set => _name = value;
	}

	public string TitleIntelligent
	{
		get
		{
			return Title!;
		}
	}

	#endregion

	public override void Reload()
	{
		// An empty object has no row to read; a missing row leaves the current fields as they
		// were.
		if (!IsEmpty)
		{
			DataAccessProtector.Protect(Project, () =>
			{
				var row = Project.TestVariantManager.GetTestVariantByIDCore(ID);
				if (row != null)
				{
					Load(row);
				}
			});
		}
	}

	public override void Load(DataRow row)
	{
		// The context from the before-load check is handed to the after-load check, so the two
		// form one pair.
		var dependencyContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeLoad,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);

		base.Load(row);
		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _description, row["Description"]);
		DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
		DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterLoad,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyContext);
	}

	protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
	{
		base.Store(row, storeOptions);
		row["Name"] = DBHelper.WriteField(_name);
		row["Description"] = DBHelper.WriteField(_description);
		row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
		row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
	}

	public override void Store(DBObjectStoreOptions? storeOptions = null)
	{
		var dependencyContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeStore,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);

		using (var updater = Project.DataQuerier.CreateUpdater())
		{
			// For a new object no row matches, so CheckGetOrAddNewRow adds one; Update then writes
			// the assigned ID back into _id.
			updater.Open(new DataCacheInformation("TestVariants"), $"SELECT * FROM [TestVariants] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
			var row = updater.CheckGetOrAddNewRow();
			Store(row);
			updater.Update(ref _id, "TestVariants");
		}

		base.Store(storeOptions);

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterStore,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyContext);
	}

	public override void Delete()
	{
		var dependencyContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.BeforeDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, DependencyCheckContext.Empty);

		// The row is removed before the base delete and before the after-delete check.
		Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestVariants] WHERE [ID]={ID}", new DataCacheInformation("TestVariants"));

		base.Delete();

		Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
		{
			Item = this,
			CheckMode = DependencyCheckMode.AfterDelete,
			OperationMode = DependencyOperationMode.FullObject
		}, dependencyContext);
	}
}
