/*
 * Represents one requirements document stored as a row in the ReqDocuments table. A document sits
 * under a folder, or at project level when its folder ID is 0, and it owns chapters. Load, Store
 * and Delete surround their row work with a Before and an After dependency check, and the context
 * returned by the first check is handed to the second. Most interface members hand off to the
 * project's requirements, attribute and attachment managers or to shared helpers. Order position,
 * parent hierarchy IDs and folder moves are written with narrow UPDATE statements instead of a
 * full Store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using VelbeLio;
using RalvenorHtmlEditControl.Code.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models
{
	public class ReqDocument
		: DBObjectBase
		, IComparable
		, IComparable<ReqDocument>
		, IOrderPositionExtended
		, IOrderPosition
		, ITitle
		, IAttributeAware
		, IAutoNumbering
		, IHierarchy
		, IDescriptionAware
		, IVisualPathProvider
		, IReportingResultContainerAware
		, IDynamicSettingsProvider
		, IAttachmentAware
		, ISimpleAttachmentAware
	{

		#region Non Serialized

		#region OrderPositionExtended

		/// <summary>
		/// Finds this document's index among its siblings by a linear scan that compares IDs, so it
		/// returns -1 when no sibling has this ID. For example, siblings with IDs [7, 3, 9] and
		/// this ID 9 give 2.
		/// </summary>
		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				IOrderPositionExtended[] items =
					((IOrderPositionExtended)this).SiblingOrderPositionItems;

				int count = 0;
				foreach (IOrderPositionExtended item in items)
				{
					if (((DBObjectBase)item).ID == this.ID)
					{
						return count;
					}
					count++;
				}
				return -1;
			}
		}

		/// <summary>
		/// Uses the folder's child documents as siblings, or the project's root documents when
		/// Folder is null. The array keeps whatever order those manager calls return.
		/// </summary>
		IOrderPositionExtended[] IOrderPositionExtended.SiblingOrderPositionItems
		{
			get
			{
				IOrderPositionExtended[] items =
					Folder?.ChildDocuments.Cast<IOrderPositionExtended>().ToArray()
					?? Project.RequirementsManager.GetRootDocuments().Cast<IOrderPositionExtended>().ToArray();
				return items;
			}
		}

		/// <summary>
		/// Documents expose no parent order-position string through this interface. The getter
		/// returns an empty string and the setter discards its value.
		/// </summary>
		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get { return string.Empty; }
			set { }
		}

		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			get
			{
				return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
			}
		}

		/// <summary>
		/// The heading number behaves the same way: it always reads as empty and assignments are
		/// dropped. For this reason NumberedFullVisualPath falls back to the plain path.
		/// </summary>
		string IOrderPositionExtended.HeadingNumber
		{
			get { return string.Empty; }
			set
			{ }
		}

		void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
		}

		void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
		{
			OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode, successfullyFinished);
		}

		void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
		}

		#endregion

		#endregion

		#region Fields

		/// <summary>
		/// Holds 0 when the document has no folder. The Folder setter and SetAndStoreNewParent keep
		/// to this rule.
		/// </summary>
		private int _folderID;
		private string _title;
		private string _importedFromFilePath;
		private string _description;
		private string _descriptionRaw;
		private int _orderPosition;
		private string _parentHierarchyIDs;
		private string _parentHierarchyOrderPositions;
		private string _headingNumbers;

		/// <summary>
		/// These are created lazily by the DynamicSettings getters and cloned by CopyFrom. Store
		/// flushes all three.
		/// </summary>
		private ISettingsArrayAccess _dynamicSettings;
		private ISettingsArrayAccess _dynamicSettingsUser;
		private ISettingsArrayAccess _dynamicSettingsUserMachine;

		#endregion

		#region Functions

		#region Interface ISearchable

		/// <summary>
		/// Adds the import source path after the base entries, so it shows next to the common
		/// properties.
		/// </summary>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);
			grid[Resources.SR_AddToPropertyGrid_ImportedFromFilePath] = _importedFromFilePath;
		}

		/// <summary>
		/// Settings objects are cloned from the source's rather than shared, and inline images are
		/// copied last so the description points at this item's own image copies.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			ReqDocument sourceItem = (ReqDocument)source;
			_folderID = sourceItem._folderID;
			_title = sourceItem._title;
			_importedFromFilePath = sourceItem._importedFromFilePath;
			_orderPosition = sourceItem._orderPosition;
			_description = sourceItem._description;
			_descriptionRaw = sourceItem._descriptionRaw;
			_parentHierarchyIDs = sourceItem._parentHierarchyIDs;
			_parentHierarchyOrderPositions = sourceItem._parentHierarchyOrderPositions;
			_headingNumbers = sourceItem._headingNumbers;
			// The clone happens only when the source settings are PersistentDynamicSettings.
			// Otherwise the field becomes null and the getter recreates it on first access.
			_dynamicSettings = (sourceItem._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUser = (sourceItem._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUserMachine = (sourceItem._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);
			_description = InlineImageCopyController.CopyInlineImages(source, this, _description, InlineImageCopyController.RenameKind.Auto);
		}

		/// <summary>
		/// The context returned by the BeforeLoad check is passed to the AfterLoad check so the two
		/// calls form a pair. All fields are read between them.
		/// </summary>
		public override void Load(DataRow row)
		{
			var dependencyCheckInfo = new DependencyCheckInformation
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeLoad,
				OperationMode = DependencyOperationMode.FullObject
			};

			var dependencyContext = Project.DependencyManager.CheckDependencies(dependencyCheckInfo, DependencyCheckContext.Empty);
			base.Load(row);
			DBHelper.ReadField(out _folderID, row["FolderID"]);
			DBHelper.ReadField(out _title, row["Title"]);
			DBHelper.ReadField(out _importedFromFilePath, row["ImportedFromFilePath"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
			DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterLoad,
					OperationMode = DependencyOperationMode.FullObject
				},
				dependencyContext);
		}

		/// <summary>
		/// Does nothing for an empty object. If the manager returns no row, for example because the
		/// document was deleted, the in-memory state is left as it was.
		/// </summary>
		public override void Reload()
		{
			if (!IsEmpty)
			{
				DataAccessProtector.Protect(Project, () =>
				{
					DataRow row = Project.RequirementsManager.GetDocumentByIDCore(ID, DataCacheUsage.ReturnDataSetBeforeUpdate);

					if (row != null)
					{
						Load(row);
					}
				});
			}
		}
		#endregion

		/// <summary>
		/// Names the subfolder under which this type's inline editor images are kept.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath => @"ReqDocument";

		/// <summary>
		/// This name appears in SQL text, in DataCacheInformation tags and as the Type string for
		/// attributes and attachments. Changing it affects all of these.
		/// </summary>
		public override string TableName
		{
			get
			{
				return @"ReqDocuments";
			}
		}

		/// <summary>
		/// Serves as the type name in the hierarchy and order-position interfaces.
		/// </summary>
		public override string ShortTableName
		{
			get
			{
				return @"ReqDoc";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.ReqDocument_UserReadableObjectType_Requirements_document;
			}
		}

		/// <summary>
		/// Builds the delete confirmation by placing the document title into the resource text.
		/// </summary>
		public override DeleteQueryInfos GetDeleteQueryInfos()
		{
			DeleteQueryInfos result =
				new DeleteQueryInfos
				{
					QuestionToUser = String.Format(Resources.QueryDeleteReqDocument, ((ITitle)this).Title),
					DeleteButtonCaption = Resources.ButtonDeleteReqDocument
				};
			return result;
		}

		#endregion

		#region Interface IComparable

		/// <summary>
		/// Compares documents through the generic CompareTo. A ReqFolder yields 1, so documents
		/// sort after folders. Any other object, null included, yields 0.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			var item = obj as ReqDocument;
			if (item == null)
			{
				return obj is ReqFolder
					? 1
					: 0;
			}
			return ((IComparable<ReqDocument>) this).CompareTo(item);
		}

		#endregion

		#region Interface IComparable<ReqDocument>

		/// <summary>
		/// Orders by order position first, then by ID, and compares titles case-insensitively only
		/// when both position and ID are equal. For example, positions 2 and 5 give a negative
		/// result, and position 3 with IDs 10 and 4 gives a positive one. A null other throws.
		/// </summary>
		int IComparable<ReqDocument>.CompareTo(ReqDocument other)
		{
			if (_orderPosition == other._orderPosition)
			{
				if (_id != other._id)
				{
					return _id.CompareTo(other._id);
				}

				return string.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
			}
			return _orderPosition.CompareTo(other._orderPosition);
		}

		#endregion

		#region Interface IOrderPosition

		/// <summary>
		/// Writes only the OrderPosition column for this ID and tags the write with this table's
		/// cache information. The other columns are left untouched.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			Project.DataQuerier.ExecuteNonQuery(
				$@"UPDATE [ReqDocuments]
                    SET [OrderPosition]={_orderPosition}
                    WHERE [ID]={ID}", new DataCacheInformation(TableName));
		}

		#endregion

		#region Interface IOrderPosition

		/// <summary>
		/// The setter changes only memory. The value reaches the database through
		/// StoreOrderPosition or Store.
		/// </summary>
		int IOrderPosition.OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		#endregion

		#region Interface ITitle

		/// <summary>
		/// The public Title and ITitle.Title share one field. TitleIntelligent is just the plain
		/// title.
		/// </summary>
		public string Title { get => _title; set => _title = value; }

		string ITitle.Title
		{
			get { return _title; }
			set { _title = value; }
		}

		string ITitle.TitleIntelligent
		{
			get { return _title; }
		}

		public string TitleIntelligent => _title;

		#endregion

		#region Interface IAttributeAware

		/// <summary>
		/// Keeps the child default style as an ID in the global dynamic settings under this key,
		/// with 0 written for null. The setter changes only the in-memory settings until
		/// StoreDefaultAttributeStyleForChildElements or Store flushes them.
		/// </summary>
		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			get
			{
				return Project.AttributeManager.GetAttributeStyleByID(
						ConvertHelper.ToInt32(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"]));
			}
			set
			{
				((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0;
			}
		}

		/// <summary>
		/// Documents have no alternative style. Reads return null and writes are ignored.
		/// </summary>
		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Takes the style from project-wide settings for ReqDocuments, not from the folder or from
		/// this document's own settings.
		/// </summary>
		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
		{
			get
			{
				return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.ReqDocuments);
			}
		}

		AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
		{
			get { return null; }
		}

		void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
		{
			((IDynamicSettingsProvider)this).DynamicSettings.Flush();
		}

		string IAttributeAware.Type
		{
			get
			{
				return TableName;
			}
		}

		/// <summary>
		/// Inherited attachments are computed by the shared inheritance helper from this object's
		/// parent chain.
		/// </summary>
		AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
		{
			get
			{
				return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
			}
		}

		AttachmentCollection IAttachmentAware.Attachments
		{
			get
			{
				return Project.AttachmentManager.GetAttachmentsForObject(this);
			}
		}

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments(this);
		}



		AttributeCollection IAttributeAware.Attributes
		{
			get
			{
				return Project.AttributeManager.GetAttributesForObject(this);
			}
		}

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get
			{
				return Project.AttributeManager.GetPromotedAttributesForObject(this);
			}
		}

		AttributeCollection IAttributeAware.PromotedAttributesDeep
		{
			get
			{
				return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
			}
		}

		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
		{
			get
			{
				return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
			}
		}

		/// <summary>
		/// At root level the project acts as the parent, so attribute inheritance always has a
		/// parent. IHierarchy.ParentHierarchyItem, by contrast, is null at root.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get
			{
				IAttributeAware result = Folder ?? (IAttributeAware)Project;
				return result;
			}
		}

		/// <summary>
		/// The children are the chapters, fetched fresh on each access.
		/// </summary>
		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				IAttributeAware[] result = Chapters.Cast<IAttributeAware>().ToArray();
				return result;
			}
		}

		Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, field);
		}

		Attribute IAttributeAware.GetAttribute(string attributeName, AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, field);
		}

		Attribute IAttributeAware.GetAttribute(string attributeName, bool inheritedToo)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
		}

		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}

		#endregion

		#region Interface IHierarchy

		int IHierarchy.HierarchyItemID
		{
			get { return this.ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return this.ShortTableName; }
		}

		/// <summary>
		/// Returns null for a document with no folder. ParentHierarchyItemID still returns the raw
		/// folder ID, which is 0 in that case.
		/// </summary>
		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return this.Folder; }
		}

		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get { return this.Chapters.Cast<IHierarchy>().ToArray(); }
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentHierarchyIDs; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _folderID; }
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.Requirements; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			get { return true; }
		}


		/// <summary>
		/// Updates the cached field first and then writes only the ParentHierarchyIDs column, using
		/// parameters instead of interpolated values.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			string parentHierarchyIDs
				= HierarchyHelper.RecalculateParentHierarchyIDs(this);

			_parentHierarchyIDs = parentHierarchyIDs;

			Project.DataQuerier.ExecuteNonQuery(
				$"UPDATE [ReqDocuments] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", parentHierarchyIDs),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation(TableName));
		}

		/// <summary>
		/// A null parent stores folder ID 0. Only FolderID is written. _parentHierarchyIDs is not
		/// recalculated here; RecalculateParentHierarchyIDs does that separately.
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(
			IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			_folderID = parent != null ? parent.HierarchyItemID : 0;
			Project.DataQuerier.ExecuteNonQuery(
				$@"UPDATE [ReqDocuments]
                    SET [FolderID]={_folderID}
                    WHERE [ID]={ID}", new DataCacheInformation(TableName));
		}

		#endregion
		#region Interface ISimpleAttachmentAware

		string ISimpleAttachmentAware.Type
		{
			get
			{
				return TableName;
			}
		}

		#endregion

		#region Interface IDescriptionAware

		string IDescriptionAware.Description
		{
			get { return this.Description; }
			set { this.Description = value; }
		}

		/// <summary>
		/// Tests the stored HTML as it is, without expanding image placeholders first.
		/// </summary>
		bool IDescriptionAware.IsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
		}

		string IDescriptionAware.PlainTextDescription
		{
			get { return ((IDescriptionAware) this).GetPlainTextDescription(ImageExpandMode.ItemIDsToUrls); }
		}

		string IDescriptionAware.EffectiveInheritedDescription
		{
			get { return ((IDescriptionAware)this).GetEffectiveInheritedDescription(ImageExpandMode.ItemIDsToUrls); }
		}

		bool IDescriptionAware.IsEffectiveInheritedDescriptionEmpty
		{
			get
			{
				return SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware) this).EffectiveInheritedDescription);
			}
		}

		/// <summary>
		/// Expands the image folder placeholders in the stored HTML according to the mode.
		/// GetDescriptionRaw does the same for the raw text.
		/// </summary>
		string IDescriptionAware.GetDescription(ImageExpandMode expandImagePaths)
		{
			return
				this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
		}

		/// <summary>
		/// Strips the tags from the Description property, which always expands with ItemIDsToUrls,
		/// and then decodes the HTML entities.
		/// </summary>
		string IDescriptionAware.GetPlainTextDescription(ImageExpandMode expandImagePaths)
		{
			return SybeNixHtmlHelper.CleanupHtmlEntities(
				SybeNixHtmlHelper.StripHtmlTags(this.Description));
		}

		string IDescriptionAware.GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
		{
			return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		#endregion

		#region Interface IVisualPathProvider

		/// <summary>
		/// Uses the folder as parent, or the project at root, and builds "parent separator title".
		/// The fallback branch drops the missing parts and lets Trim remove the spaces left behind.
		/// </summary>
		string IVisualPathProvider.FullVisualPath
		{
			get
			{
				IVisualPathProvider parent = (IVisualPathProvider)Folder
					?? (IVisualPathProvider)Project;
				if (parent == null)
				{
					var project = Project;
					return $"{(project == null ? string.Empty : project.FullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {((ITitle)this).Title}".Trim();
				}
				return $"{parent.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {((ITitle) this).Title}";
			}
		}

		string IVisualPathProvider.FullVisualParentPath
		{
			get
			{
				IVisualPathProvider parent = (IVisualPathProvider)Folder
					?? (IVisualPathProvider)Project;
				if (parent == null)
				{
					var project = Project;
					return project != null ? project.FullVisualPath : string.Empty;
				}
				return parent.FullVisualPath;
			}
		}

		/// <summary>
		/// Matches FullVisualPath, since documents carry no heading number.
		/// </summary>
		string IVisualPathProvider.NumberedFullVisualPath
		{
			get
			{
				return ((IVisualPathProvider)this).FullVisualPath;
			}

		}
		#endregion

		#region Interface IReportingResultContainerAware

		string IReportingResultContainerAware.ProjectName
		{
			get { return Project.Name; }
		}

		/// <summary>
		/// Reads the logo from the project's report settings, so every document in a project
		/// returns the same logo.
		/// </summary>
		public string LogoImageBase64
		{
			get { return Project.Settings.ReportSettings.CompanyLogoBase64; }
		}

		int IReportingResultContainerAware.ElementID
		{
			get { return this.ID; }
		}

		string IReportingResultContainerAware.ElementName
		{
			get { return ((ITitle)this).Title; }
		}

		/// <summary>
		/// Documents supply no cumulated result name, so this is null.
		/// </summary>
		string IReportingResultContainerAware.CumulatedResultName
		{
			get { return null; }
		}

		#endregion

		#region Interface ISettingsProvider

		/// <summary>
		/// Each getter builds its settings object once per instance, in Global, User or Machine
		/// mode, and returns the cached object after that.
		/// </summary>
		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
		{
			get
			{
				return _dynamicSettings
					   ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
			}
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
		{
			get
			{
				return _dynamicSettingsUser
					   ?? (_dynamicSettingsUser =
						   new PersistentDynamicSettings(Project, this, true,
							PersistentDynamicSettings.SettingsModes.User));
			}
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
		{
			get
			{
				return _dynamicSettingsUserMachine
					   ?? (_dynamicSettingsUserMachine =
						   new PersistentDynamicSettings(Project, this, true,
							PersistentDynamicSettings.SettingsModes.Machine));
			}
		}

		/// <summary>
		/// The parent provider is the folder, or the project at root. The root provider is always
		/// the project.
		/// </summary>
		IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
		{
			get
			{
				IDynamicSettingsProvider result = Folder
					?? (IDynamicSettingsProvider)Project;
				return result;
			}
		}

		IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider
		{
			get { return Project; }
		}

		int IDynamicSettingsProvider.OwnerID
		{
			get { return ID; }
		}

		/// <summary>
		/// Uses the runtime type name, so a subclass reports its own name.
		/// </summary>
		string IDynamicSettingsProvider.OwnerTypeName
		{
			get { return GetType().Name; }
		}

		#endregion
		#region Functions

		/// <summary>
		/// The getter returns the description with images expanded as URLs. The setter stores the
		/// text unchanged and leaves _descriptionRaw alone.
		/// </summary>
		public string Description
		{
			get { return ((IDescriptionAware) this).GetDescription(ImageExpandMode.ItemIDsToUrls); }
			set { _description = value; }
		}

		/// <summary>
		/// Outside Markdown mode this is simply Description. In Markdown mode it returns the
		/// expanded raw Markdown, falling back to Description when the raw text is null or empty,
		/// such as when only Description was ever set. The setter keeps the raw text and derives
		/// the HTML from it by conversion in Markdown mode, or by copying it unchanged otherwise.
		/// </summary>
		public string DescriptionRaw
		{
			get
			{
				if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
				{
					return Description;
				}

				string markdown = GetDescriptionRaw(ImageExpandMode.ItemIDsToUrls);
				return string.IsNullOrEmpty(markdown) ? Description : markdown;
			}
			set
			{
				_descriptionRaw = value;
				_description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
					? MarkdownToHtmlConverter.Convert(value)
					: value;
			}
		}

		/// <summary>
		/// The getter looks the folder up by ID on every access. The setter changes the ID only in
		/// memory; Store or SetAndStoreNewParent persists it.
		/// </summary>
		public ReqFolder Folder
		{
			get
			{
				return Project.RequirementsManager.GetFolderByID(_folderID);
			}
			set
			{
				_folderID = value != null ? value.ID : 0;
			}
		}

		#region Chapters

		/// <summary>
		/// Asks the manager for the chapters, found by deep search under this document, that have
		/// no assignment.
		/// </summary>
		public ReqChapterCollection GetAllNonAssignedChaptersDeep()
		{
			return Project.RequirementsManager.GetAllNonAssignedChaptersDeepByParentDocument(ID);
		}

		/// <summary>
		/// Queried anew on every access, so repeated use within one method costs repeated lookups.
		/// </summary>
		public ReqChapterCollection Chapters
		{
			get { return Project.RequirementsManager.GetChaptersByParentDocument(ID); }
		}

		#endregion

		#region OrderPositionExtended

		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			get
			{
				return Chapters.Cast<IOrderPositionExtended>().ToArray();
			}
		}

		int IOrderPositionExtended.OrderPositionExtendedItemID
		{
			get { return ID; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTypeName
		{
			get { return this.ShortTableName; }
		}

		string IOrderPositionExtended.OrderPositionExtendedItemTableName
		{
			get { return this.TableName; }
		}

		Project IOrderPositionExtended.Project
		{
			get { return Project; }
		}
		/// <summary>
		/// Documents are the top of the order-position chain. Their siblings come from the folder
		/// or the project root instead.
		/// </summary>
		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
		{
			get { return null; }
		}

		#endregion
		#region NonPersistent

		/// <summary>
		/// Walks the folder chain upward collecting titles, reverses the list so the root comes
		/// first, and joins the titles with the separator. For example, folder B inside folder A
		/// gives "A sep B". At root the result is empty.
		/// </summary>
		public string VisualParentPath
		{
			get
			{
				List<string> pathElements = new List<string>();
				var folder = Folder;
				while (folder != null)
				{
					pathElements.Add(((ITitle)folder).Title);
					folder = folder.ParentFolder;
				}
				pathElements.Reverse();
				string result = String.Join(" " + VisualPathHelper.VisualPathSeparator + " ", pathElements.ToArray());
				return result;
			}
		}

		/// <summary>
		/// Adds the separator only when a parent path exists, so a root-level document yields just
		/// its title.
		/// </summary>
		public string VisualPath
		{
			get
			{
				StringBuilder resultBuilder = new StringBuilder(this.VisualParentPath);
				if (resultBuilder.Length > 0)
				{
					resultBuilder.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);
				}

				resultBuilder.Append(((ITitle)this).Title);
				return resultBuilder.ToString();
			}
		}

		#endregion

		#region Permitting

		protected override bool AllowPermissionEntail
		{
			get { return true; }
		}

		#region Interface IPermissionDeep

		/// <summary>
		/// Only chapters count as child permission objects.
		/// </summary>
		public override IPermittableObject[] ChildPermittableObjects
		{
			get
			{
				List<IPermittableObject> result = new List<IPermittableObject>();

				result.AddRange(this.Chapters.ToArray());

				return result.ToArray();
			}
		}

		#endregion

		#endregion

		#endregion

		#region Functions

		/// <summary>
		/// Deletes the chapters as well. TryDeleteImportedLeaf, by contrast, refuses when anything
		/// still hangs under the document.
		/// </summary>
		public override void Delete()
		{
			this.DeleteCore(true);
		}

		public virtual bool TryDeleteImportedLeaf()
		{
			return this.DeleteCore(false);
		}

		/// <summary>
		/// Leaf mode first checks in memory for chapters or attachments. The DELETE then repeats
		/// that check with NOT EXISTS, so the row survives if either appeared in the meantime. The
		/// COUNT query detects that case and returns false after BeforeDelete has already run but
		/// before base.Delete and AfterDelete.
		/// </summary>
		private bool DeleteCore(bool deleteChildren)
		{
			if (!deleteChildren)
			{
				if (Chapters.Count > 0 || ((IAttachmentAware)this).Attachments.Count > 0)
				{
					return false;
				}
			}

			var dependencyCheckInfo = new DependencyCheckInformation
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeDelete,
				OperationMode = DependencyOperationMode.FullObject
			};

			var dependencyContext = Project.DependencyManager.CheckDependencies(dependencyCheckInfo, DependencyCheckContext.Empty);

			if (deleteChildren)
			{
				foreach (ReqChapter reqChapter in Chapters)
				{
					reqChapter.Delete();
				}
			}

			string conditionalDeletion = deleteChildren
				? string.Empty
				: $" AND NOT EXISTS (SELECT [ID] FROM [ReqChapters] WHERE [DocumentID]={ID})\r\n" +
				  $"                AND NOT EXISTS (SELECT [ID] FROM [Attachments] WHERE [ObjectID]={ID} AND [ObjectType]='{this.TableName}')";

			Project.DataQuerier.ExecuteNonQuery(
					$"DELETE FROM [ReqDocuments] WHERE [ID]={ID}" + conditionalDeletion,
				new DataCacheInformation(TableName));

			if (!deleteChildren)
			{
				if (Convert.ToInt32(Project.DataQuerier.ExecuteValue($"SELECT COUNT(*) FROM [ReqDocuments] WHERE [ID]={ID}")) > 0)
				{
					return false;
				}
			}

			base.Delete();

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation
				{
					Item = this,
					CheckMode = DependencyCheckMode.AfterDelete,
					OperationMode = DependencyOperationMode.FullObject
				},
				dependencyContext);

			return true;
		}

		/// <summary>
		/// Combines the edited text fields with DateModified. Store validates this value against
		/// the current row when an expected fingerprint is given.
		/// </summary>
		public string BasicsEditFingerprint
		{
			get
			{
				return DBObjectEditFingerprint.Create(_title, _description, _descriptionRaw, DateModified);
			}
		}

		/// <summary>
		/// Opens an updater on this ID's row. When a fingerprint is expected, it validates the row
		/// before the BeforeStore check, fills the row, and writes it back. _id is passed by ref so
		/// the updater can set it.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
				DependencyCheckContext dependencyContext;
				using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
				{
					updater.Open(
						new DataCacheInformation(
							(storeOptions?.ExpectedEditFingerprint) != null
								? DataCacheUsage.ReturnDataSetAfterUpdate
								: DataCacheUsage.ReturnDataSetBeforeUpdate,
							TableName),
						$"SELECT * FROM [ReqDocuments] WHERE [ID]={this.ID}",
						Project.DataQuerier.CreateParameterCollection());

					DataRow row = updater.CheckGetOrAddNewRow();
					if (storeOptions?.ExpectedEditFingerprint != null)
					{
						DBObjectEditFingerprint.Validate(row, storeOptions.ExpectedEditFingerprint, updater.CommandBuilder);
					}
					var dependencyCheckInfo = new DependencyCheckInformation
					{
						Item = this,
						CheckMode = DependencyCheckMode.BeforeStore,
						OperationMode = DependencyOperationMode.FullObject
					};

					dependencyContext = Project.DependencyManager.CheckDependencies(dependencyCheckInfo, DependencyCheckContext.Empty);

					this.Store(row, storeOptions);
					updater.Update(ref this._id, TableName);
				}

			// Base storage and the settings flush come after the updater is disposed, so they see
			// the _id set by Update, which OwnerID returns. Each getter creates its settings
			// object if it is missing, so all three flushes always run.
			base.Store(storeOptions);

			((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettings).Flush();
			((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettingsUser).Flush();
			((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();


			Project.DependencyManager.CheckDependencies
					(
					new DependencyCheckInformation
						{
							Item = this,
							CheckMode = DependencyCheckMode.AfterStore,
							OperationMode = DependencyOperationMode.FullObject
						},
					dependencyContext);

			// Rereads DateModified from the stored row so that a later BasicsEditFingerprint
			// matches the database value.
			if (storeOptions?.ExpectedEditFingerprint != null)
			{
				IAdoNetQuerier querier = Project.DataQuerier;

				object dateModified = querier.ExecuteRow($"SELECT [DateModified] FROM [{TableName}] WHERE [ID]=@ID", querier.CreateParameterCollection(((IAdoNetParameterCreator)querier).CreateParameter("@ID", ID)), new DataCacheInformation(DataCacheUsage.ReturnDataSetAfterUpdate,TableName))?["DateModified"];

				if (dateModified is DateTime)
				{
					DateTime lastTableModified = (DateTime) dateModified;
					this.DateModified = lastTableModified;
				}
			}
		}

		/// <summary>
		/// Writes the base columns first and then this type's columns, using the same column names
		/// that Load reads.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);
			row[@"FolderID"] = DBHelper.WriteField(_folderID, NullBehaviour.LeaveDataSetNull);
			row[@"Title"] = DBHelper.WriteField(_title);
			row[@"ImportedFromFilePath"] = DBHelper.WriteField(_importedFromFilePath);
			row[@"OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row[@"ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs);
			row[@"Description"] = DBHelper.WriteField(_description);
			row[@"DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
			row[@"ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions);
			row[@"HeadingNumbers"] = DBHelper.WriteField(_headingNumbers);
		}

		#endregion
	}
}
