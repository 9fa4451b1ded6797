/*
 * ReqFolder models one folder in a project's requirements tree and maps it to one row of the
 * ReqFolders table. It is filled from a DataRow in Load and written back through an updater in
 * Store. Its parent, child folders and child documents are looked up through the project's
 * RequirementsManager on each access rather than held in the object. Load, Store and Delete each
 * run a Before dependency check and pass the context it returns to the matching After check. The
 * description is kept both as HTML and as raw editor text, and three scopes of dynamic settings
 * are created lazily and flushed after each store.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;

	using Attachments;
	using Attributes;
	using Attribute = Attributes.Attribute;

	using Base;

	using Data;

	using Dependencies;

	using Helper;

	using Hierarchy;

	using Path;

	using Projects;
	using Projects.Settings;

	using Properties;

	using Reporting;

	using Sys;

	using Ralvenor.VoyagerLibrary.Core.Common;
	using Ralvenor.VoyagerLibrary.Core.Data;
	using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
	using Ralvenor.VoyagerLibrary.Core.Data.Caching;

	using VelbeLio;

	using ZetaHtmlEditControl.Code.Html;

	#endregion

	public class ReqFolder : DBObjectBase, IComparable<ReqFolder>, IComparable
		, IHierarchy
		, ITitle
		, IDynamicSettingsProvider
		, IAttachmentAware, ISimpleAttachmentAware
		, IAttributeAware
		, IDescriptionAware
		, IOrderPosition
		, IVisualPathProvider
		, IReportingResultContainerAware
	{
		/// <summary>
		/// Zero means the folder has no parent folder: SetAndStoreNewParent and the ParentFolder
		/// setter both write 0 for a null parent.
		/// </summary>
		private int _parentFolderID;
		private string _title;
		/// <summary>
		/// HTML form of the description; the DescriptionRaw setter derives it from the raw text
		/// when the project is in Markdown mode.
		/// </summary>
		private string _description;
		private string _descriptionRaw;
		private int _orderPosition;
		/// <summary>
		/// Kept in the ParentHierarchyIDs column; it is changed only by Load, CopyFrom and
		/// RecalculateParentHierarchyIDs.
		/// </summary>
		private string _parentHierarchyIDs;
		/// <summary>
		/// The three settings scopes (global, user, machine) stay null until their
		/// IDynamicSettingsProvider getter first runs.
		/// </summary>
		private ISettingsArrayAccess _dynamicSettings;
		private ISettingsArrayAccess _dynamicSettingsUser;
		private ISettingsArrayAccess _dynamicSettingsUserMachine;

		/// <summary>
		/// Copies every persisted field from another ReqFolder, so the source must be a ReqFolder
		/// or the cast fails.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);

			var sourceObj = (ReqFolder)source;
			_parentFolderID = sourceObj._parentFolderID;
			_title = sourceObj._title;
			_description = sourceObj._description;
			_descriptionRaw = sourceObj._descriptionRaw;
			_orderPosition = sourceObj._orderPosition;
			_parentHierarchyIDs = sourceObj._parentHierarchyIDs;
			// Settings are cloned with this object as owner rather than shared; a source scope
			// that was never created, or isn't a PersistentDynamicSettings, leaves the copy's
			// field null so it is created fresh on first access.
			_dynamicSettings = (sourceObj._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUser = (sourceObj._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
			_dynamicSettingsUserMachine = (sourceObj._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

			// Process images embedded in the description HTML (copy to own folder and update src attributes).
			_description = InlineImageCopyController.CopyInlineImages(source, this, _description, InlineImageCopyController.RenameKind.Auto);
		}

		/// <summary>
		/// Fields are read only after base.Load, and the context returned by the BeforeLoad check
		/// is handed to the AfterLoad check so the pair brackets the whole read.
		/// </summary>
		public override void Load(DataRow row)
		{
			var otlc = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

			base.Load(row);
			DBHelper.ReadField(out _parentFolderID, row["ParentFolderID"]);
			DBHelper.ReadField(out _title, row["Title"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, otlc);
		}

		/// <summary>
		/// Does nothing for an empty object; otherwise re-reads the row by ID under
		/// DataAccessProtector.
		/// </summary>
		public override void Reload()
		{
			if (IsEmpty)
			{
				return;
			}

			DataAccessProtector.Protect(Project, delegate
			{
				DataRow row = Project.RequirementsManager.GetFolderByIDCore(ID, DataCacheUsage.Default);

				// Reload if exists.
				if (row != null)
				{
					// When the row no longer exists, the object keeps its current in-memory values
					// instead of being cleared.
					Load(row);
				}
			});
		}

		/// <summary>
		/// Deletion is recursive: each child folder's Delete first removes its own subfolders and
		/// documents, so a subtree is removed from the leaves up before this row goes.
		/// </summary>
		public override void Delete()
		{
			var dcc = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

			// First delete any child folders and documents.
			foreach (var deleteMe in ChildFolders)
			{
				deleteMe.Delete();
			}
			foreach (var deleteMe in ChildDocuments)
			{
				deleteMe.Delete();
			}

			// Then delete this folder.
			Project.DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [ReqFolders] WHERE [ID]={0}", ID), new DataCacheInformation("ReqFolders"));
			// base.Delete runs only after the table row is gone; the AfterDelete check then gets
			// the context from the BeforeDelete check.
			base.Delete();

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, dcc);
		}

		#region Public stuff

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "ReqFolder";

		public override string TableName
		{
			get
			{
				return "ReqFolders";
			}
		}

		/// <summary>
		/// Also returned as the hierarchy item type name, so the hierarchy code sees folders under
		/// this short name.
		/// </summary>
		public override string ShortTableName
		{
			get
			{
				return "ReqFol";
			}
		}

		public override string UserReadableObjectType => Resources.ReqFolder_UserReadableObjectType_Requirements_folder;

		/// <summary>
		/// Returns delete query infos.
		/// </summary>
		/// <returns>Delete query infos.</returns>
		public override DeleteQueryInfos GetDeleteQueryInfos()
		{
			DeleteQueryInfos deleteQueryInfos = new DeleteQueryInfos
			{
				QuestionToUser = string.Format(Resources.QueryDeleteReqFolder, ((ITitle)this).Title),
				DeleteButtonCaption = Resources.ButtonDeleteReqFolder
			};

			return deleteQueryInfos;
		}

		#endregion

		#region Sorting

		/// <summary>
		/// Orders by order position, then by ID, and only for equal IDs by title ignoring case.
		/// Example: positions 2 and 5 give a negative result; equal positions 3 with IDs 10 and 7
		/// give a positive result.
		/// </summary>
		int IComparable<ReqFolder>.CompareTo(ReqFolder other)
		{
			if (_orderPosition == other._orderPosition)
			{
				if (_id == other._id)
				{
					return String.Compare(_title, other._title, StringComparison.OrdinalIgnoreCase);
				}
				return _id.CompareTo(other._id);
			}
			return _orderPosition.CompareTo(other._orderPosition);
		}
		/// <summary>
		/// Against a ReqDocument a folder always sorts first (-1); any other non-folder object
		/// compares as equal (0).
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			var objAsReqFolder = obj as ReqFolder;
			if (objAsReqFolder == null)
			{
				var child = obj as ReqDocument;
				if (child != null)
				{
					return -1;
				}
				return 0;
			}
			return ((IComparable<ReqFolder>) this).CompareTo(objAsReqFolder);
		}

		#endregion

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID
		{
			get
			{
				return ID;
			}
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get
			{
				return ShortTableName;
			}
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return ParentFolder; }
		}

		/// <summary>
		/// Child folders come first, then child documents, each in the order the
		/// RequirementsManager returns them.
		/// </summary>
		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				List<IHierarchy> children = new List<IHierarchy>();
				children.AddRange(ChildFolders.ToArray());
				children.AddRange(ChildDocuments.ToArray());
				return children.ToArray();
			}
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get
			{
				return _parentHierarchyIDs;
			}
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _parentFolderID; }
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.Requirements; }
		}

		bool IHierarchy.DoParticipateInResultCumulation
		{
			get
			{
				return true; // for now requirements always participate.
			}
		}

		/// <summary>
		/// Updates the field and the stored column together with a parameterized statement; it
		/// bypasses Store, so no dependency checks run.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = parentHierarchyIDs;

			Project.DataQuerier.ExecuteNonQuery(@"UPDATE [ReqFolders] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@IDs", parentHierarchyIDs),
				Project.DataQuerier.CreateParameter("@ID", ID))
				, new DataCacheInformation("ReqFolders"));
		}

		/// <summary>
		/// A null parent makes this a top-level folder (ID 0). Only the ParentFolderID column is
		/// written; the stored ParentHierarchyIDs stays as it was, and
		/// RecalculateParentHierarchyIDs is the member that rewrites it.
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			_parentFolderID = parent != null ? parent.HierarchyItemID : 0;
			Project.DataQuerier.ExecuteNonQuery(String.Format(
				@"UPDATE [ReqFolders]
                    SET [ParentFolderID]={0}
                    WHERE [ID]={1}",
				_parentFolderID, ID), new DataCacheInformation("ReqFolders"));
			// no "DependencyManager.CheckDependencies" because no real store happened (just the FolderID).
		}

		#endregion

		#region ITitle Members

		/// <summary>
		/// The public Title and ITitle.Title read and write the same field; a change reaches the
		/// database only through Store.
		/// </summary>
		public string Title { get => _title; set => _title = value; }

		string ITitle.Title
		{
			get { return _title; }
			set
			{
				_title = value;
			}
		}

		string ITitle.TitleIntelligent
		{
			get { return _title; }
		}

		/// <summary>
		/// Unlike the name suggests, this is the plain title with no extra logic.
		/// </summary>
		public string TitleIntelligent => _title;

		#endregion

		#region IDynamicSettingsProvider Members

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
		{
			get
			{
				// Each settings store is created lazily on first access and then reused; CopyFrom
				// gives the copy its own clones of the source's instances.
				return _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
			}
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
		{
			get { return _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User)); }
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
		{
			get { return _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine)); }
		}

		/// <summary>
		/// Gives the chain parent folder, then its parent, up to the Project, which is returned
		/// when there is no parent folder.
		/// </summary>
		IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider
		{
			get
			{
				ReqFolder parentFolder = ParentFolder;
				// IsNullOrEmpty also covers a lookup for parent ID 0 that yields an empty object.
				return IsNullOrEmpty(parentFolder) ? (IDynamicSettingsProvider)Project : parentFolder;
			}
		}

		IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider
		{
			get { return Project; }
		}

		int IDynamicSettingsProvider.OwnerID => ID;
		string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

		#endregion

		#region ISimpleAttachmentAware Members

		string ISimpleAttachmentAware.Type
		{
			get { return TableName; }
		}

		#endregion

		#region IAttributeAware Members

		/// <summary>
		/// The style is kept as an ID in the global dynamic settings; a null style is stored as 0.
		/// The setter only changes the in-memory settings, and
		/// StoreDefaultAttributeStyleForChildElements or Store is needed to persist it.
		/// </summary>
		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			get
			{
				return Project.AttributeManager.GetAttributeStyleByID(ConvertHelper.ToInt32(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"]));
			}
			set
			{
				((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0;
			}
		}
		/// <summary>
		/// No alternative style is supported for folders: the getter always returns null and
		/// assigned values are discarded.
		/// </summary>
		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Comes from the project-wide default for ReqFolders, not from this folder's own setting
		/// for its children.
		/// </summary>
		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
		{
			get
			{
				return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.ReqFolders);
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

		AttributeCollection IAttributeAware.Attributes
		{
			get { return Project.AttributeManager.GetAttributesForObject(this); }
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
		/// Falls back to the Project, so attribute inheritance ends at the project for a top-level
		/// folder.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get
			{
				IAttributeAware parent = ParentFolder;
				return (parent != null) ? parent : Project;
			}
		}

		/// <summary>
		/// Same ordering as the hierarchy children: folders before documents.
		/// </summary>
		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				List<IAttributeAware> children = new List<IAttributeAware>();
				children.AddRange(ChildFolders);
				children.AddRange(ChildDocuments);
				return children.ToArray();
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

		AttachmentCollection ISimpleAttachmentAware.EffectiveInheritedAttachments
		{
			get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
		}
		#endregion

		#region IAttachmentAware Members

		AttachmentCollection IAttachmentAware.Attachments
		{
			get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
		}

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments(this);
		}
		#endregion

		#region IAttributeAware Members

		string IAttributeAware.Type
		{
			get { return TableName; }
		}

		#endregion

		#region IDescriptionAware Members

		string IDescriptionAware.Description
		{
			get
			{
				return Description;
			}
			set
			{
				Description = value;
			}
		}

		/// <summary>
		/// Tests the stored HTML as is, without expanding image placeholders.
		/// </summary>
		bool IDescriptionAware.IsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
		}

		string IDescriptionAware.PlainTextDescription
		{
			get { return ((IDescriptionAware)this).GetPlainTextDescription(ImageExpandMode.ToEmbeddedSource); }
		}

		string IDescriptionAware.EffectiveInheritedDescription
		{
			get { return ((IDescriptionAware)this).GetEffectiveInheritedDescription(ImageExpandMode.ToEmbeddedSource); }
		}

		bool IDescriptionAware.IsEffectiveInheritedDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(((IDescriptionAware) this).EffectiveInheritedDescription); }
		}

		/// <summary>
		/// Expands the image-folder placeholders in the stored HTML according to the requested
		/// mode; the Description property uses this with ToEmbeddedSource.
		/// </summary>
		string IDescriptionAware.GetDescription(ImageExpandMode expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
		}

		/// <summary>
		/// Builds the text from the Description property, stripping tags first and then resolving
		/// HTML entities.
		/// </summary>
		string IDescriptionAware.GetPlainTextDescription(ImageExpandMode expandImagePaths)
		{
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

		string IDescriptionAware.GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
		{
			return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		#endregion

		#region IOrderPosition Members

		/// <summary>
		/// Writes whatever _orderPosition currently holds, so OrderPosition must be set before this
		/// is called to persist a new position.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			Project.DataQuerier.ExecuteNonQuery(String.Format(
				@"UPDATE [ReqFolders]
                    SET [OrderPosition]={0}
                    WHERE [ID]={1}",
				_orderPosition, ID), new DataCacheInformation("ReqFolders"));
		}
		int IOrderPosition.OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				_orderPosition = value;
			}
		}
		#endregion

		#region IVisualPathProvider Members

		/// <summary>
		/// Built recursively from the root down. Example: project path "Proj", folder "Specs" at
		/// top level gives "Proj &lt;sep&gt; Specs"; a child "Child" of it gives "Proj &lt;sep&gt;
		/// Specs &lt;sep&gt; Child". With no project, a top-level folder yields just its title
		/// after Trim.
		/// </summary>
		string IVisualPathProvider.FullVisualPath => this.ParentFolder != null ? $"{((IVisualPathProvider)this.ParentFolder).FullVisualPath} {VisualPathHelper.VisualPathSeparator} {((ITitle)this).Title}" : $"{Project?.FullVisualPath} {(Project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {((ITitle)this).Title}".Trim();
		/// <summary>
		/// Path of the parent folder, or of the project for a top-level folder, or empty when
		/// neither exists.
		/// </summary>
		string IVisualPathProvider.FullVisualParentPath => this.ParentFolder != null ? ((IVisualPathProvider)ParentFolder).FullVisualPath : (Project != null ? Project.FullVisualPath : string.Empty);
		/// <summary>
		/// Folders carry no numbering, so this is the same as FullVisualPath.
		/// </summary>
		string IVisualPathProvider.NumberedFullVisualPath => ((IVisualPathProvider)this).FullVisualPath;

		#endregion

		#region IReportingResultContainerAware Members

		string IReportingResultContainerAware.ProjectName => Project.Name;

		/// <summary>
		/// Read from the project's report settings each time rather than stored on the folder.
		/// </summary>
		public string LogoImageBase64 => Project.Settings.ReportSettings.CompanyLogoBase64;

		int Reporting.IReportingResultContainerAware.ElementID => this.ID;

		string Reporting.IReportingResultContainerAware.ElementName => ((ITitle) this).Title;

		string Reporting.IReportingResultContainerAware.CumulatedResultName => null;

		#endregion

		#region Improved Datatype access (template for object extension)

		/// <summary>
		/// The getter expands image placeholders to embedded sources; the setter stores the HTML as
		/// given and leaves _descriptionRaw untouched.
		/// </summary>
		public string Description
		{
			get
			{
				return ((IDescriptionAware)this).GetDescription(ImageExpandMode.ToEmbeddedSource);
			}
			set
			{
				_description = value;
			}
		}
		/// <summary>
		/// Outside Markdown mode this is simply Description. In Markdown mode it returns the
		/// expanded raw text, falling back to Description when the raw text is empty.
		/// </summary>
		public string DescriptionRaw
		{
			get
			{
				// As Markdown, don't use _descriptionRaw directly. This field is used if user switches.
				// Normally this will contain no images.
				if (Project.Settings.TextEditorMode != Projects.Settings.TextEditorMode.Markdown)
				{
					return Description;
				}

				string r = GetDescriptionRaw(ImageExpandMode.ToEmbeddedSource);
				return string.IsNullOrEmpty(r) ? Description : r;
			}
			set
			{
				_descriptionRaw = value;
				// Keeps both forms in step: in Markdown mode the HTML is regenerated from the raw
				// text, otherwise both fields get the same value.
				_description = Project.Settings.TextEditorMode == Projects.Settings.TextEditorMode.Markdown ? Helper.MarkdownToHtmlConverter.Convert(value) : value;
			}
		}
		/// <summary>
		/// Looked up through the RequirementsManager on every read. The setter changes only the
		/// in-memory ID; unlike SetAndStoreNewParent, nothing is written until Store.
		/// </summary>
		public ReqFolder ParentFolder
		{
			get
			{
				return Project.RequirementsManager.GetFolderByID(_parentFolderID);
			}
			set
			{
				_parentFolderID = value != null ? value.ID : 0;
			}
		}
		/// <summary>
		/// Queried on each access, so a loop that reads this repeatedly issues repeated lookups.
		/// </summary>
		public ReqFolderCollection ChildFolders
		{
			get
			{
				return Project.RequirementsManager.GetFoldersByParent(this.ID);
			}
		}
		public ReqDocumentCollection ChildDocuments
		{
			get
			{
				return Project.RequirementsManager.GetDocumentsByParentFolder(this.ID);
			}
		}
		/// <summary>
		/// Fingerprint for entity fields that affect the Basics edit form — matches the HTTP edit round-trip.
		/// </summary>
		public string BasicsEditFingerprint => DBObjectEditFingerprint.Create(this._title, this._description, this._descriptionRaw, this.DateModified);

		/// <summary>
		/// Opens an updater on the row with this ID, gets that row or a new one, optionally
		/// validates the edit fingerprint, runs BeforeStore, fills the row and writes it. Only then
		/// do base.Store, the settings flushes and the AfterStore check run.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			DependencyCheckContext dcc;

			using (var updater = Project.DataQuerier.CreateUpdater())
			{
				// When a fingerprint is expected the cache is bypassed, so the comparison is made
				// against the current database row.
				updater.Open(
						new DataCacheInformation(storeOptions?.ExpectedEditFingerprint != null ? DataCacheUsage.Bypass : DataCacheUsage.Default, "ReqFolders")
						, String.Format(@"SELECT * FROM [ReqFolders] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());


				DataRow row = updater.CheckGetOrAddNewRow();
				if (storeOptions?.ExpectedEditFingerprint != null)
				{
					// Runs before the BeforeStore check and before any field is copied into the
					// row.
					DBObjectEditFingerprint.Validate(row, storeOptions.ExpectedEditFingerprint, updater.CommandBuilder);
				}
				dcc = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
				Store(row, storeOptions);
				// Passing _id by ref lets a newly inserted row give its database ID back to the
				// object.
				updater.Update(ref this._id, "ReqFolders");
			}

			base.Store(storeOptions);

			// within base store, the object is locked! So, store extendend attributes after locking.
			{
				((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettings).Flush();
				((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUser).Flush();
				((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();

				// Receives the context from the BeforeStore check made inside the updater block.
				// Reading the settings for the flushes above also creates any scope not yet
				// accessed.
				Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, dcc);

				if (storeOptions?.ExpectedEditFingerprint != null)
				{
					// After the update DateModified in the DB may differ from the value held by the object.
					// Sync it to the object so subsequent edits use the correct optimistic lock comparison.
					IAdoNetQuerier q = Project.DataQuerier;
					object dbX = q.ExecuteRow(
						"SELECT [DateModified] FROM [" + TableName + "] WHERE [ID]=@ID",
						q.CreateParameterCollection(q.CreateParameter("@ID", ID)),
						new DataCacheInformation(DataCacheUsage.Bypass, TableName))?["DateModified"];
					// If the row is missing or the column holds no DateTime, DateModified keeps
					// its previous value.
					if (dbX is DateTime dbDm)
					{
						DateModified = dbDm;
					}
				}
			}
		}

		/// <summary>
		/// Writes base columns first, then this type's columns under the same names that Load
		/// reads.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);
			row["ParentFolderID"] = DBHelper.WriteField(_parentFolderID, NullBehaviour.EmptyString);
			row["Title"] = DBHelper.WriteField(_title);
			row["Description"] = DBHelper.WriteField(_description);
			row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs);
		}

		#endregion Improved Datatype access (template for object extension)
	}
}
