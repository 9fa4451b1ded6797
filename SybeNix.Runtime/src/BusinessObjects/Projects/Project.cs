/*
 * Represents one opened project: a base folder on disk plus a database reached through a querier,
 * with one manager object per business area. Load points the object at a folder, starts the data
 * cache and querier, creates every manager, then raises CheckOpen so subscribers can validate or
 * reject the project before Loaded fires. Close undoes this in reverse order and leaves the object
 * reusable for another Load. IsLoaded and ConfigFilePath share lazily cached state that both
 * methods reset. The class also expands "$(...)" macros in paths and finds a database object
 * across several managers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.ChangeLog;
using SybeNix.Runtime.Code.BusinessObjects.EMail;
using SybeNix.Runtime.Code.BusinessObjects.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Quicks;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;
using ZetaLongPaths;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
	/// <summary>
	/// The project is its own root: parent links return null, and GetProject returns this, so
	/// members reached through Project refer back to this same instance.
	/// </summary>
	[DebuggerDisplay("Path = {BaseFolderPathFlat}, is loaded = {IsLoaded}, " +
	                 "connection string = {ConnectionString}")]
	public class Project : DBObjectBase, ITitle, ILockable, IDynamicSettingsProvider,
	                       IAttachmentAware, ISimpleAttachmentAware, IAttributeAware,
	                       IVisualPathProvider, IReportingResultContainerAware,
	                       IPlannedTestCaseVariantsDeepProvider, IQuickStyleDefaultAware
	{
		#region Constructors

		/// <summary>
		/// Settings exist before Load so that members reading Settings (Name, UniqueID) work on an
		/// unloaded project; Load replaces this instance with a fresh one.
		/// </summary>
		public Project()
		{
			Settings = new ProjectSettings( this );
		}

		#endregion

		#region Variables

		/// <summary>
		/// Weak events keep this long-lived object from holding subscribers alive; each property
		/// below hands out the same readonly instance.
		/// </summary>
		private readonly FastSmartWeakEvent< EventHandler< ProjectCheckOpenEventArgs > >
			_checkOpen =
				new FastSmartWeakEvent< EventHandler< ProjectCheckOpenEventArgs > >();

		private readonly FastSmartWeakEvent< EventHandler< EventArgs > >
			_closed =
				new FastSmartWeakEvent< EventHandler< EventArgs > >();

		private readonly FastSmartWeakEvent< EventHandler< EventArgs > >
			_closing =
				new FastSmartWeakEvent< EventHandler< EventArgs > >();

		private readonly FastSmartWeakEvent< EventHandler< EventArgs > >
			_loaded =
				new FastSmartWeakEvent< EventHandler< EventArgs > >();

		/// <summary>
		/// Both macro dictionaries are built on first use and never rebuilt, so their values stay
		/// as first computed for the life of this object.
		/// </summary>
		private Dictionary< string, string > _cacheForApplicationMacros;
		/// <summary>
		/// Null means "not computed yet"; the ConfigFilePath getter fills it and resets the load
		/// flags when it does.
		/// </summary>
		private FileInfo _cacheForConfigurationFilePath;
		/// <summary>
		/// Cached result of IsLoaded; null forces the next read to recompute it from ConfigFilePath
		/// and _isReallyLoaded.
		/// </summary>
		private bool? _cacheForIsLoaded;
		private Dictionary< string, string > _cacheForProjectMacros;
		/// <summary>
		/// Built on the first LoadDynamicDBObject call from the manager properties as they are at
		/// that moment.
		/// </summary>
		private List< IDynamicObjectDiscoverer > _discoverers;
		private EMailTextManager _eMailTextManager;
		/// <summary>
		/// Set only by Load once the managers exist, and cleared by Close or by a fresh
		/// ConfigFilePath lookup.
		/// </summary>
		private bool _isReallyLoaded;
		#endregion

		#region Overrides of DBObjectBase

		public override string UserReadableObjectType
		{
			get { return Resources.SR_Project_UserReadableObjectType_Project; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Created in Load; Settings is registered with it there, and Close clears all of its
		/// caches.
		/// </summary>
		public ApplicationCacheManager ApplicationCacheManager { get; private set; }

		public FastSmartWeakEvent< EventHandler< ProjectCheckOpenEventArgs > > CheckOpen
		{
			get { return _checkOpen; }
		}

		public FastSmartWeakEvent< EventHandler< EventArgs > > Loaded
		{
			get { return _loaded; }
		}

		public FastSmartWeakEvent< EventHandler< EventArgs > > Closing
		{
			get { return _closing; }
		}

		public FastSmartWeakEvent< EventHandler< EventArgs > > Closed
		{
			get { return _closed; }
		}

		#endregion

		public DirectoryInfo BaseFolderPath { get; private set; }

		public string BaseFolderPathFlat
		{
			get
			{
				if ( BaseFolderPath != null )
					return BaseFolderPath.FullName;
				return null;
			}
		}

		/// <summary>
		/// Reading this property creates the Attachments subfolder if it is missing, and throws if
		/// BaseFolderPath is null, as on an unloaded project.
		/// </summary>
		public DirectoryInfo AttachmentsBaseFolderPath
		{
			get
			{
				DirectoryInfo ret =
					new DirectoryInfo(
						PathHelper.Combine( BaseFolderPath.FullName, "Attachments" ) );
				if ( !ret.Exists )
					ret.Create();
				return ret;
			}
		}

		/// <summary>
		/// Like the attachments folder, this creates the Resources subfolder on read, so the
		/// template lookups below always have a folder to search.
		/// </summary>
		public DirectoryInfo LocalResourcesFolderPath
		{
			get
			{
				DirectoryInfo ret =
					new DirectoryInfo(
						PathHelper.Combine( BaseFolderPath.FullName, "Resources" ) );
				if ( !ret.Exists )
					ret.Create();
				return ret;
			}
		}

		/// <summary>
		/// Nested under the attachments folder, so reading it may create both the Attachments and
		/// HtmlImages folders.
		/// </summary>
		public DirectoryInfo HtmlEditorInlineImagesBaseFolderPath
		{
			get
			{
				DirectoryInfo ret =
					new DirectoryInfo(
						PathHelper.Combine( AttachmentsBaseFolderPath.FullName, "HtmlImages" ) );
				if ( !ret.Exists )
					ret.Create();
				return ret;
			}
		}

		public TestUnitManager TestUnitManager { get; private set; }
		public TestVariantManager TestVariantManager { get; private set; }
		public IAdoNetQuerier DataQuerier { get; private set; }
		public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

		/// <summary>
		/// An alternative connection string from the configuration wins; otherwise the result
		/// points at the fixed VistaDB file inside the base folder.
		/// </summary>
		public SmartConnectionString ConnectionString
		{
			get
			{
				SmartConnectionString connectionString =
					Settings.ConfigurationSettings.AlternativeConnectionString;

				if ( !SmartConnectionString.IsNullOrEmpty( connectionString ) )
					return connectionString;

				return generateVistaDBConnectionString();
			}
		}

		/// <summary>
		/// The config-file lookup runs before _isReallyLoaded is read, and a fresh lookup sets that
		/// flag to false. So if the path cache was empty, the first read yields false and caches
		/// it. Load primes the path cache before setting the flag for this reason.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				if ( _cacheForIsLoaded == null )
				{
					FileInfo cfp = ConfigFilePath;
					_cacheForIsLoaded = ( cfp != null ) && cfp.Exists && _isReallyLoaded;
				}
				return _cacheForIsLoaded.Value;
			}
		}

		/// <summary>
		/// An unloaded project counts as empty, which is what IsNullOrEmpty checks elsewhere rely
		/// on.
		/// </summary>
		public override bool IsEmpty
		{
			get { return !IsLoaded; }
		}

		/// <summary>
		/// The identity comes from the project settings rather than the database row, so it follows
		/// the project folder.
		/// </summary>
		public override Guid UniqueID
		{
			get { return Settings.UniqueID; }
		}

		public ProjectSettings Settings { get; private set; }

		/// <summary>
		/// An alternative title from the configuration wins; otherwise the folder name is used,
		/// e.g. a base folder "D:\Projects\Alpha" gives "Alpha".
		/// </summary>
		public string Name
		{
			get
			{
				if ( ( Settings != null ) && ( Settings.ConfigurationSettings != null ) &&
				     !string.IsNullOrEmpty( Settings.ConfigurationSettings.AlternativeTitle ) )
					return Settings.ConfigurationSettings.AlternativeTitle;
				if ( BaseFolderPath != null )
					return BaseFolderPath.Name;
				return null;
			}
		}

		public TestCaseManager TestCaseManager { get; private set; }
		public UserManager UserManager { get; private set; }
		public TestPlanManager TestPlanManager { get; private set; }
		public InMemoryQueueManager InMemoryQueueManager { get; private set; }
		public TestRunManager TestRunManager { get; private set; }
		public TestEnvironmentManager TestEnvironmentManager { get; private set; }
		public TestContainerManager TestContainerManager { get; private set; }
		public DependencyManager DependencyManager { get; private set; }

		/// <summary>
		/// This table name also serves as the permittable object type, and the same literal is the
		/// Type for attachments, attributes and locks.
		/// </summary>
		public override string TableName
		{
			get { return "Projects"; }
		}

		public override string ShortTableName
		{
			get { return "P"; }
		}

		public LockManager LockManager { get; private set; }
		public ObjectPermissionManager ObjectPermissionManager { get; private set; }
		public AttachmentManager AttachmentManager { get; private set; }
		public ChangeLogManager ChangeLogManager { get; private set; }
		public FilterManager FilterManager { get; private set; }
		public AttributeManager AttributeManager { get; private set; }
		public QuickManager QuickManager { get; private set; }
		public PersistentCacheManager PersistentCacheManager { get; private set; }

		/// <summary>
		/// Returns null when there is no base folder or the folder is missing. Any recomputation
		/// also clears the load flags, so it must not run after Load has marked the project loaded
		/// unless a reload is intended.
		/// </summary>
		public FileInfo ConfigFilePath
		{
			get
			{
				if ( _cacheForConfigurationFilePath == null )
				{
					_isReallyLoaded = false;
					_cacheForIsLoaded = null;
					if ( ( BaseFolderPath == null ) || !BaseFolderPath.Exists )
						_cacheForConfigurationFilePath = null;
					else
						_cacheForConfigurationFilePath =
							new ProjectHelper().GetConfigurationFile( BaseFolderPath );
				}
				return _cacheForConfigurationFilePath;
			}
		}

		/// <summary>
		/// The database file name is fixed; IsValidDatabaseFilePath and the generated connection
		/// string both depend on it.
		/// </summary>
		public static string FixVistaDBFileName
		{
			get { return @"SybeNix.vdb4"; }
		}

		public static string FixVistaDBFileExtension
		{
			get { return ".vdb4"; }
		}

		public DataCacheManager CacheManager { get; private set; }

		/// <summary>
		/// Folder name under which inline HTML editor images for the project are kept, relative to
		/// the HTML images folder.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "Project"; }
		}

		public EMailTextManager EMailTextManager
		{
			get { return _eMailTextManager; }
			set { _eMailTextManager = value; }
		}

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments( this );
		}

		int ISimpleAttachmentAware.ID
		{
			get { return ID; }
		}

		string ISimpleAttachmentAware.Type
		{
			get { return "Projects"; }
		}

		/// <summary>
		///     Retrieves the attachments of this project.
		/// </summary>
		/// <value>The attachments.</value>
		public AttachmentCollection Attachments
		{
			get { return AttachmentManager.GetAttachmentsForObject( this ); }
		}

		/// <summary>
		/// Inherited attachments are resolved by the test plan manager, which receives this project
		/// as the starting object.
		/// </summary>
		public AttachmentCollection EffectiveInheritedAttachments
		{
			get
			{
				return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments( this );
			}
		}

		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes( this );
		}

		/// <summary>
		/// The base folder's full path is hashed with its sign removed; an unloaded project hashes
		/// to 0.
		/// </summary>
		public override int Hash
		{
			get
			{
				if ( BaseFolderPath == null )
					return 0;
				return Math.Abs( BaseFolderPath.FullName.GetHashCode() );
			}
		}

		AttributeCollection IAttributeAware.PromotedAttributes
		{
			get { return Project.AttributeManager.GetPromotedAttributesForObject( this ); }
		}

		/// <summary>
		/// A project has no child attribute-aware objects (ChildAttributeAwares is empty), so there
		/// is no deep promoted collection to return.
		/// </summary>
		AttributeCollection IAttributeAware.PromotedAttributesDeep
		{
			get { return null; }
		}

		/// <summary>
		/// Uses the configured default attribute style for projects, or 0 when none is set or the
		/// style is empty.
		/// </summary>
		int IAttributeAware.AttributeStyleIDForNewAttributes
		{
			get
			{
				AttributeStyle attributeStyle =
					Settings.SettingsAttributeStyles.DefaultAttributeStyleForProjects;
				if ( !IsNullOrEmpty( attributeStyle ) )
					return attributeStyle.ID;
				return 0;
			}
		}

		int IAttributeAware.ID
		{
			get { return ID; }
		}

		string IAttributeAware.Type
		{
			get { return "Projects"; }
		}

		public Attribute GetAttribute( string attributeName,
		                               AttributeStyleField field )
		{
			return AttributeManager.GetAttribute( this, attributeName, field );
		}

		public Attribute GetAttribute( string attributeName,
		                               bool inheritedToo )
		{
			return
				Project.AttributeManager.GetAttribute( this, attributeName, inheritedToo );
		}

		AttributeCollection IAttributeAware.Attributes
		{
			get { return AttributeManager.GetAttributesForObject( this ); }
		}

		/// <summary>
		/// With no parent to inherit from, the cumulated attributes are just the project's own
		/// attributes.
		/// </summary>
		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
		{
			get
			{
				AttributeCollection attributeAwareAttributes =
					( this as IAttributeAware ).Attributes;
				return attributeAwareAttributes;
			}
		}

		Attribute IAttributeAware.GetAttribute( AttributeStyleField field )
		{
			return AttributeManager.GetAttribute( this, field );
		}

		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get { return null; }
		}

		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get { return new IAttributeAware[ 0 ]; }
		}

		bool IAttributeAware.CanStore
		{
			get { return true; }
		}

		/// <summary>
		/// Storing is left as a no-op on purpose.
		/// </summary>
		void IAttributeAware.StoreIfEmpty()
		{
			// NOTE: Do NOT store attributes automatically simply because
			//       they are NOT there. This would e.g. cause projects
			//       to have a stupid empty project object-type attribute.
		}

		/// <summary>
		/// The project is the top of the dynamic settings chain: no parent, and it is its own root.
		/// </summary>
		public IDynamicSettingsProvider ParentDynamicSettingsProvider
		{
			get { return null; }
		}

		public IDynamicSettingsProvider RootSettingsProvider
		{
			get { return this; }
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
		{
			get { return Settings.DynamicSettings; }
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
		{
			get { return Settings.DynamicSettingsUser; }
		}

		ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
		{
			get { return Settings.DynamicSettingsUserMachine; }
		}

		int IDynamicSettingsProvider.OwnerID
		{
			get { return ID; }
		}

		string IDynamicSettingsProvider.OwnerTypeName
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// Reads the backing field directly, where the other interface IDs go through the ID
		/// property.
		/// </summary>
		int ILockable.ID
		{
			get { return _id; }
		}

		string ILockable.Type
		{
			get { return "Projects"; }
		}

		public PlannedTestCaseVariantCollection
			GetAllPlannedTestCaseVariantsDeepFlat(
			ItemGetInformation itemGetInformation )
		{
			return
				TestContainerManager.GetAllPlannedTestCaseVariantsDeepFlat(
					itemGetInformation );
		}

		/// <summary>
		/// Delegates to a result item controller built for this project, passing null as the first
		/// argument to cover the whole project.
		/// </summary>
		public PlannedTestCaseResultItemCollection
			GetAllPlannedTestCaseResultItemsDeepFlat(
			ItemGetInformation itemGetInformation,
			bool addNotTestedOnesToo )
		{
			return
				new TestResultItemController( Project ).
					GetAllPlannedTestCaseVariantResultItemsDeepFlat(
						null, itemGetInformation, addNotTestedOnesToo );
		}

		QuickStyle IQuickStyleDefaultAware.DefaultQuickStyleForNewTestCases
		{
			get { return Settings.SettingsQuickStyles.QuickStyleForNewTestCases; }
			set { Settings.SettingsQuickStyles.QuickStyleForNewTestCases = value; }
		}

		IQuickStyleDefaultAware IQuickStyleDefaultAware.Parent
		{
			get { return null; }
		}

		/// <summary>
		/// A project's quick-style children are its root test units only; deeper units are reached
		/// through those children.
		/// </summary>
		IQuickStyleDefaultAware[] IQuickStyleDefaultAware.Children
		{
			get { return TestUnitManager.GetRootTestUnits().Cast< IQuickStyleDefaultAware >().ToArray(); }
		}

		QuickStyle IQuickStyleDefaultAware.EffectiveDefaultQuickStyleForNewTestCases
		{
			get { return Settings.SettingsQuickStyles.QuickStyleForNewTestCases; }
		}

		void IQuickStyleDefaultAware.StoreDefaultQuickStyleForNewTestCases()
		{
			Settings.SettingsQuickStyles.Store();
		}

		public string ProjectName
		{
			get { return Name; }
		}

		public int ElementID
		{
			get { return ID; }
		}

		public string ElementName
		{
			get { return Name; }
		}

		public string CumulatedResultName
		{
			get { return null; }
		}

		/// <summary>
		/// The title is derived from Name, so setting it is rejected.
		/// </summary>
		public string Title
		{
			get { return Name; }
			set { throw new NotSupportedException(); }
		}

		public string TitleIntelligent
		{
			get { return Name; }
		}

		public string FullVisualPath
		{
			get { return Name; }
		}

		public string FullVisualParentPath
		{
			get { return null; }
		}

		public string NumberedFullVisualPath
		{
			get { return Name; }
		}

		/// <summary>
		/// Both the base object's identity and the identity held in the settings are reset, keeping
		/// UniqueID consistent with the base identity.
		/// </summary>
		public override void ResetUniqueID()
		{
			base.ResetUniqueID();
			Settings.ResetUniqueID();
		}

		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat( ItemGetInformation itemGetInformation )
		{
			return TestContainerManager.GetAllPlannedTestCasesDeepFlat( itemGetInformation );
		}

		/// <summary>
		/// Does nothing when there is no host, no current project, or no cache manager yet, so it
		/// can be called during startup or after closing.
		/// </summary>
		public static void SafeUnregisterCache( IActivatableCache cache )
		{
			Host host = Host.Current;
			if ( host != null )
			{
				Project project = host.CurrentProject;
				if ( project != null )
				{
					ApplicationCacheManager cacheManager = project.ApplicationCacheManager;
					if ( cacheManager != null )
						cacheManager.UnregisterCache( cache );
				}
			}
		}

		/// <summary>
		/// Stale lock keep-alive entries and locks are removed before subscribers are told the
		/// project is loaded, so handlers see a clean lock state.
		/// </summary>
		protected void OnLoaded( EventArgs eventArgs )
		{
			LockManager.CleanupKeepAlive();
			LockManager.CleanupLocks();

			if ( Loaded != null )
				Loaded.Raise( this, eventArgs );
		}

		protected void OnClosing( EventArgs eventArgs )
		{
			if ( Closing != null )
				Closing.Raise( this, eventArgs );
		}

		protected void OnClosed( EventArgs eventArgs )
		{
			if ( Closed != null )
				Closed.Raise( this, eventArgs );
		}

		/// <summary>
		/// Resolves a path relative to the Resources folder and returns null, not a missing
		/// directory, when it does not exist.
		/// </summary>
		public DirectoryInfo MakeTemplateFolderPath( string relativeFolderPath )
		{
			DirectoryInfo xpath =
				new DirectoryInfo(
					PathHelper.Combine( LocalResourcesFolderPath.FullName,
					                    relativeFolderPath ) );

			if ( xpath.Exists )
				return xpath;
			return null;
		}

		/// <summary>
		/// Same lookup for files: a missing template yields null, so callers must check the result.
		/// </summary>
		public FileInfo MakeTemplateFilePath( string relativeFilePath )
		{
			FileInfo xpath =
				new FileInfo(
					PathHelper.Combine( LocalResourcesFolderPath.FullName,
					                    relativeFilePath ) );

			if ( xpath.Exists )
				return xpath;
			return null;
		}

		protected override Project GetProject()
		{
			return this;
		}

		/// <summary>
		/// Reading the path and connection values here has side effects, since the attachments
		/// folder is created if it is missing.
		/// </summary>
		public override void AddToPropertyGrid( ExtendedPropertyTable grid )
		{
			base.AddToPropertyGrid( grid );
			grid[ Resources.SR_Project_AddToPropertyGrid_Name ] = Name;
			grid[ Resources.SR_Project_AddToPropertyGrid_Path ] = AttachmentsBaseFolderPath;
			grid[ Resources.SR_Project_AddToPropertyGrid_String ] = ConnectionString;
			grid[ Resources.SR_Project_AddToPropertyGrid_CommandTimeout ] = Settings.ConfigurationSettings.CommandTimeoutSeconds;
			grid[ Resources.SR_Project_AddToPropertyGrid_FolderPath ] = BaseFolderPath;
			grid[ Resources.SR_Project_AddToPropertyGrid_ConfigurationPath ] = ConfigFilePath;
			grid[ Resources.SR_Project_AddToPropertyGrid_Hash ] = Hash;
			grid[ Resources.SR_Project_AddToPropertyGrid_UniqueProjectID ] = UniqueID;

			Settings.AddToPropertyGrid( grid );
		}

		/// <summary>
		/// Opens the database non-exclusively for reading and writing with pooling on, so several
		/// connections can use the file at once. Throws if BaseFolderPath is null.
		/// </summary>
		private SmartConnectionString generateVistaDBConnectionString()
		{
			VistaDBConnectionStringBuilder vistaDBConnectionStringBuilder =
				new VistaDBConnectionStringBuilder
					{
						DataSource = PathHelper.Combine( BaseFolderPath.FullName, FixVistaDBFileName ),
						OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
						Pooling = true,
					};
			SmartConnectionString ret =
				new SmartConnectionString( vistaDBConnectionStringBuilder.ConnectionString );
			return ret;
		}

		protected override string GetPermittableObjectType()
		{
			return TableName;
		}

		/// <summary>
		/// The order matters: the data cache must exist before the querier is initialized with it,
		/// and the managers must exist before CheckOpen handlers run, since handlers may use them.
		/// </summary>
		public void Load( DirectoryInfo baseFolderPath )
		{
			// All cached state from any earlier project is dropped first, so the getters recompute
			// against the new folder.
			_isReallyLoaded = false;
			_cacheForIsLoaded = null;
			_cacheForConfigurationFilePath = null;
			BaseFolderPath = baseFolderPath;

			// Thread pool start happens before any manager is created.
			Host.Current.ThreadPoolManager.Start();

			CacheManager = new DataCacheManager();
			CacheManager.Initialize( new DataCacheManagerConfiguration() );

			// The data cache is active unless the "dataCache.IsActive" app setting says otherwise;
			// a missing setting defaults to true.
			CacheManager.IsActive =
				ConvertHelper.ToBoolean(
					ConfigurationManager.AppSettings[ "dataCache.IsActive" ], true );

			// The connection string selects which querier implementation is created; it is
			// computed here after BaseFolderPath is set, since the fallback path depends on it.
			SmartConnectionString cs = ConnectionString;
			SybeNixConnectionStringInfo sybeNixConnectionStringInfo =
				new SybeNixConnectionStringInfo( cs );
			DataQuerier = sybeNixConnectionStringInfo.CreateQuerierInstance();
			DataQuerier.Initialize( CacheManager );
			DataQuerier.ConnectionString = ConnectionString;
			DataQuerier.CommandTimeoutSeconds = Settings.ConfigurationSettings.CommandTimeoutSeconds;
			DataUpdaterInfo = new AdoNetUpdaterInformation( false );

			CacheManager.StartScavenge();

			// Settings are recreated so they bind to the newly set folder; the one from the
			// constructor is discarded.
			Settings = new ProjectSettings( this );
			ApplicationCacheManager = new ApplicationCacheManager( this );
			TestUnitManager = new TestUnitManager( this );
			TestVariantManager = new TestVariantManager( this );
			TestCaseManager = new TestCaseManager( this );
			UserManager = new UserManager( this );
			TestRunManager = new TestRunManager( this );
			TestEnvironmentManager = new TestEnvironmentManager( this );
			TestContainerManager = new TestContainerManager( this );
			DependencyManager = new DependencyManager( this );
			TestPlanManager = new TestPlanManager( this );
			InMemoryQueueManager = new InMemoryQueueManager( this );
			LockManager = new LockManager( this );
			ObjectPermissionManager = new ObjectPermissionManager( this );
			AttachmentManager = new AttachmentManager( this );
			ChangeLogManager = new ChangeLogManager( this );
			AttributeManager = new AttributeManager( this );
			QuickManager = new QuickManager( this );
			PersistentCacheManager = new PersistentCacheManager( this );
			FilterManager = new FilterManager( this );
			_eMailTextManager = new EMailTextManager( this );

			// Registering Settings lets ApplicationCacheManager.ClearAll in Close reset them with
			// the other application caches.
			ApplicationCacheManager.RegisterCache( Settings );

			try
			{
				// The flag must be true while CheckOpen handlers run, since they may check
				// IsLoaded or use data access gated on it.
				_isReallyLoaded = true;
				doCheckOpen( true, true );
			}
			catch ( Exception )
			{
				// A failing open check returns the folder, flags and data access to the unloaded
				// state before the exception is passed on to the caller.
				_isReallyLoaded = false;
				_cacheForIsLoaded = null;
				_cacheForConfigurationFilePath = null;
				BaseFolderPath = null;
				DataQuerier = null;
				DataUpdaterInfo = null;

				throw;
			}

			// Set again, and the IsLoaded cache cleared, because reading ConfigFilePath during the
			// open check may have turned the flag back to false. ConfigFilePath is computed first,
			// so a later read does not reset the flag. After this, IsLoaded becomes true as long as
			// the configuration file exists.
			FileInfo configFilePath = ConfigFilePath;
			_isReallyLoaded = true;
			_cacheForIsLoaded = null;
			OnLoaded( EventArgs.Empty );
		}

		/// <summary>
		/// Raises CheckOpen with the alert and select flags; an exception thrown by any handler
		/// aborts Load through its catch block.
		/// </summary>
		private void doCheckOpen( bool alert, bool select )
		{
			if ( CheckOpen == null )
				throw new ApplicationException(
					"Str_Project_ProvideAnEventHandlerForTheCheckOpenEvent" );

			ProjectCheckOpenEventArgs eventArgs = new ProjectCheckOpenEventArgs( alert, select );

			CheckOpen.Raise( this, eventArgs );
		}

		/// <summary>
		/// Only a project that was loaded raises Closing and Closed and stores its settings. The
		/// thread pool is finished only for the primary project, since it is shared through the
		/// host.
		/// </summary>
		public void Close( IAsynchronousCancel cancel,
		                   bool thisIsThePrimaryProject )
		{
			// Captured before the flags are cleared so both events fire consistently even though
			// IsLoaded becomes false partway through.
			bool wasLoaded = IsLoaded;
			if ( wasLoaded )
			{
				OnClosing( EventArgs.Empty );
				Settings.Store();
			}

			_isReallyLoaded = false;
			_cacheForIsLoaded = null;

			// Queued items are discarded, not processed, when the project closes.
			if ( InMemoryQueueManager != null )
				InMemoryQueueManager.Clear();
			if ( CacheManager != null )
				CacheManager.StopScavenge();
			if ( thisIsThePrimaryProject )
				Host.Current.ThreadPoolManager.Finish( cancel );

			_cacheForIsLoaded = null;
			_cacheForConfigurationFilePath = null;
			BaseFolderPath = null;

			// Closed fires after the folder is cleared, so handlers already see BaseFolderPath as
			// null.
			if ( wasLoaded )
				OnClosed( EventArgs.Empty );

			Settings.CurrentUser = null;
			Settings.CurrentUserSamName = null;

			// A fresh, uninitialized cache manager replaces the old one; Load initializes a new
			// one anyway.
			if ( CacheManager != null )
			{
				CacheManager.StopScavenge();
				CacheManager = new DataCacheManager();
			}

			if ( ApplicationCacheManager != null )
				ApplicationCacheManager.ClearAll();

			// Data access is cut off last, after every event handler has had its chance to run
			// queries.
			DataQuerier = null;
			DataUpdaterInfo = new AdoNetUpdaterInformation( false );
		}

		/// <summary>
		/// Expands project and current-user placeholders such as "$(ProjectTitle)". With no current
		/// user at first use, the user macros expand to empty strings.
		/// </summary>
		private string expandProjectMacros( string text )
		{
			if ( text.Contains( "$(" ) )
			{
				// Built once, so a user who logs in later still sees the values captured on the
				// first call.
				if ( _cacheForProjectMacros == null )
				{
					_cacheForProjectMacros = new Dictionary< string, string >();
					_cacheForProjectMacros[ "$(ProjectTitle)" ] = Title;
					_cacheForProjectMacros[ "$(ProjectFolder)" ] = BaseFolderPath.FullName;
					_cacheForProjectMacros[ "$(ProjectConnectionString)" ] = ConnectionString + "";
					{
						User currentUser = Settings.CurrentUser;
						if ( currentUser == null )
						{
							_cacheForProjectMacros[ "$(CurrentUserSamName)" ] = string.Empty;
							_cacheForProjectMacros[ "$(CurrentUserDomainName)" ] = string.Empty;
							_cacheForProjectMacros[ "$(CurrentUserEMail)" ] = string.Empty;
							_cacheForProjectMacros[ "$(CurrentUserName)" ] = string.Empty;
						}
						else
						{
							_cacheForProjectMacros[ "$(CurrentUserSamName)" ] = currentUser.SamName;
							_cacheForProjectMacros[ "$(CurrentUserEMail)" ] = currentUser.EMail;
							_cacheForProjectMacros[ "$(CurrentUserName)" ] = currentUser.NameIntelli;
						}
					}
				}

				// Each key is replaced everywhere it appears; the loop stops early as soon as no
				// "$(" remains. For example "$(ProjectFolder)\out" with folder "D:\P" becomes
				// "D:\P\out".
				foreach ( string key in _cacheForProjectMacros.Keys )
				{
					if ( !text.Contains( "$(" ) )
						break;

					if ( text.Contains( key ) )
						text = text.Replace( key, _cacheForProjectMacros[ key ] );
				}
			}

			return text;
		}

		/// <summary>
		/// Null or empty input is returned as is. Expansion runs host placeholders first, then
		/// application macros, then project macros, then the "$(Now...)" macros. Unknown "$(...)"
		/// tokens are left in the text.
		/// </summary>
		public string CompletePaths( string text )
		{
			if ( string.IsNullOrEmpty( text ) )
				return text;

			// Host placeholders are expanded unconditionally; only the later steps are skipped
			// when no "$(" is present.
			text = Host.Current.ExpandPlaceHolders( text );

			if ( text.Contains( "$(" ) )
			{
				text = expandApplicationMacros( text );
				text = expandProjectMacros( text );

				// The time formats use underscores instead of colons so the result contains no
				// colons, which Windows file names reject.
				if ( text.Contains( "$(Now" ) )
				{
					DateTime dt = DateTime.Now;
					string now = dt.ToString( "yyyy-MM-dd HH_mm_ss" );
					string date = dt.ToString( "yyyy-MM-dd" );
					string time = dt.ToString( "HH_mm_ss" );
					text = text.Replace( "$(Now)", now );
					text = text.Replace( "$(NowDate)", date );
					text = text.Replace( "$(NowTime)", time );
				}

				return text;
			}
			return text;
		}

		/// <summary>
		/// Expands application, user-environment and special-folder placeholders, building the
		/// table once and reusing it for the life of this project object.
		/// </summary>
		private string expandApplicationMacros( string text )
		{
			if ( text.Contains( "$(" ) )
			{
				if ( _cacheForApplicationMacros == null )
				{
					_cacheForApplicationMacros = new Dictionary< string, string >();
					_cacheForApplicationMacros[ "$(AppName)" ] = "SybeNix Management";
					// Without a known entry-module location, the build time falls back to the
					// current time and the version stays at the parameterless Version, so
					// "$(AppVersion)" becomes "0.0" and "$(AppBuildNumber)" becomes "-1".
					DateTime applicationBuildDateTime;
					Version version = new Version();
					if ( AppVersionInfo.Location == null )
						applicationBuildDateTime = DateTime.Now;
					else
					{
						FileInfo fi =
							new FileInfo( AppVersionInfo.Location );
						applicationBuildDateTime = fi.LastWriteTime;
						version = AppVersionInfo.Version;
					}
					_cacheForApplicationMacros[ "$(AppVersion)" ] =
						string.Format( "{0}.{1}", version.Major, version.Minor );
					_cacheForApplicationMacros[ "$(AppBuildDateTime)" ] =
						applicationBuildDateTime.ToString( CultureInfo.InvariantCulture );
					_cacheForApplicationMacros[ "$(AppBuildDate)" ] =
						applicationBuildDateTime.ToShortDateString();
					_cacheForApplicationMacros[ "$(AppBuildTime)" ] =
						applicationBuildDateTime.ToShortTimeString();
					_cacheForApplicationMacros[ "$(AppBuildNumber)" ] =
						version.Build.ToString( CultureInfo.InvariantCulture );
					_cacheForApplicationMacros[ "$(AppBuildFlavour)" ] =
						Host.Current.ApplicationBuildFlavour;
					_cacheForApplicationMacros[ "$(WindowsMachineName)" ] =
						Environment.MachineName;
					_cacheForApplicationMacros[ "$(WindowsUserName)" ] = Environment.UserName;
					_cacheForApplicationMacros[ "$(WindowsUserDomainName)" ] =
						Environment.UserDomainName;
					_cacheForApplicationMacros[ "$(ZTRootFolder)" ] =
						Host.Current.RootInstallationFolder.FullName;
					_cacheForApplicationMacros[ "$(ZTPlugInsFolder)" ] =
						Host.Current.ApplicationPlugInsFolder.FullName;
					_cacheForApplicationMacros[ "$(ZTApplicationsFolder)" ] =
						Host.Current.ApplicationsFolder.FullName;
					_cacheForApplicationMacros[ "$(ZTResourcesFolder)" ] =
						Host.Current.ResourcesFolder.FullName;
					_cacheForApplicationMacros[ "$(ZTProjectsFolder)" ] =
						Host.Current.ProjectsFolder.FullName;
					_cacheForApplicationMacros[ "$(ZTStationaryFolder)" ] =
						Host.Current.StationaryFolder.FullName;
					// The module folder macros are added only when the location is known;
					// otherwise those placeholders stay unexpanded in the text.
					if ( Host.CallingAssemblyLocation != null )
						_cacheForApplicationMacros[ "$(CallingModuleFolder)" ] =
							PathHelper.SplitPath( Host.CallingAssemblyLocation ).
								DriveOrShareAndDirectory;
					if ( AppVersionInfo.Location != null )
						_cacheForApplicationMacros[ "$(EntryModuleFolder)" ] =
							PathHelper.SplitPath( AppVersionInfo.Location ).
								DriveOrShareAndDirectory;
					if ( Host.ExecutingAssemblyLocation != null )
						_cacheForApplicationMacros[ "$(ExecutingModuleFolder)" ] =
							PathHelper.SplitPath( Host.ExecutingAssemblyLocation ).
								DriveOrShareAndDirectory;
					_cacheForApplicationMacros[ "$(AppDataFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
					_cacheForApplicationMacros[ "$(CommonAppDataFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
					_cacheForApplicationMacros[ "$(CookiesFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.Cookies );
					_cacheForApplicationMacros[ "$(HistoryFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.History );
					_cacheForApplicationMacros[ "$(InternetCacheFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.InternetCache );
					_cacheForApplicationMacros[ "$(LocalAppDataFolder)" ] =
						Environment.GetFolderPath(
							Environment.SpecialFolder.LocalApplicationData );
					_cacheForApplicationMacros[ "$(MyPicturesFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
					_cacheForApplicationMacros[ "$(PersonalFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.Personal );
					_cacheForApplicationMacros[ "$(ProgramFilesFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles );
					_cacheForApplicationMacros[ "$(ProgramFilesCommonFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles );
					_cacheForApplicationMacros[ "$(SystemFolder)" ] =
						Environment.GetFolderPath( Environment.SpecialFolder.System );
				}

				// Same early-exit replacement loop as for project macros.
				foreach ( string key in _cacheForApplicationMacros.Keys )
				{
					if ( !text.Contains( "$(" ) )
						break;

					if ( text.Contains( key ) )
						text = text.Replace( key, _cacheForApplicationMacros[ key ] );
				}
			}

			return text;
		}

		/// <summary>
		/// Present with an empty body; calling it changes nothing.
		/// </summary>
		public void Clear()
		{
			// nothing
		}

		/// <summary>
		/// Null in gives null out; otherwise the containing directory of the file is returned.
		/// </summary>
		public static DirectoryInfo TranslateFilePathToFolderPath( FileInfo path )
		{
			if ( path != null )
				return new DirectoryInfo( System.IO.Path.GetDirectoryName( path.FullName ) );
			return null;
		}

		public static DirectoryInfo TranslateFilePathToFolderPath( ZlpFileInfo path )
		{
			if ( path != null )
				return new DirectoryInfo( System.IO.Path.GetDirectoryName( path.FullName ) );
			return null;
		}

		/// <summary>
		/// Empty or null input is returned unchanged. "C:\a\b.txt" gives "C:\a", while a root such
		/// as "C:\" gives null.
		/// </summary>
		public static string TranslateFilePathToFolderPath( string path )
		{
			if ( !string.IsNullOrEmpty( path ) )
				return System.IO.Path.GetDirectoryName( path );
			return path;
		}

		/// <summary>
		/// Present with an empty body; project setup happens in Load, not here.
		/// </summary>
		public void Initialize()
		{
			// nothing
		}

		/// <summary>
		/// Asks each manager in turn to load the object with this ID and table name. Returns the
		/// first non-empty result, or null when no manager recognizes it.
		/// </summary>
		public DBObjectBase LoadDynamicDBObject( int id,
		                                         string tableName )
		{
			if ( _discoverers == null )
				_discoverers = new List< IDynamicObjectDiscoverer >
					{
						AttachmentManager,
						AttributeManager,
						QuickManager,
						ObjectPermissionManager,
						TestCaseManager,
						TestContainerManager,
						TestEnvironmentManager,
						TestPlanManager,
						TestRunManager,
						TestUnitManager,
						TestVariantManager,
					};
			// Select is evaluated lazily, so managers after the first match are never queried.
			DBObjectBase ret = _discoverers.
				Select( discoverer => discoverer.LoadDynamicDBObject( id, tableName ) ).
				FirstOrDefault( result => !IsNullOrEmpty( result ) );
			return ret;
		}

		/// <summary>
		/// Besides existing on disk, the file name must end with the fixed database name, ignoring
		/// case. "SybeNix.vdb4" passes; "Other.vdb4" fails even though it has the right extension.
		/// </summary>
		public static bool IsValidDatabaseFilePath( string filePath )
		{
			// The checks short-circuit, so null or empty input returns false without touching the
			// disk.
			bool ret =
				!string.IsNullOrEmpty( filePath ) &&
				File.Exists( filePath ) &&
				filePath.EndsWith( FixVistaDBFileName, StringComparison.InvariantCultureIgnoreCase );

			return ret;
		}
	}
}
