#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Code.Config;
using ZetaShortPaths;
using SybeNix.AppVersion;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Modifications;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Quicks;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Strings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Data.VistaDB;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;

#endregion

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// A project. 
    /// </summary>
    /// <remarks>Create instances only via <see cref="ProjectManager"/>.</remarks>
    [System.Diagnostics.DebuggerDisplay("Path = {BaseFolderPathFlat}, is loaded = {IsLoaded}, connection string = {ConnectionString}")]
    public class Project : ProjectBase, ITitle, ILockable, IDynamicSettingsProvider, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, IVisualPathProvider, IReportingResultContainerAware, IPlannedTestCaseVariantsDeepProvider, IQuickStyleDefaultAware
    {
        #region Private Members

        /// <summary>
        /// Creation information.
        /// </summary>
        private readonly ProjectCreationInformation _creationInformation;

        /// <summary>
        /// The cache for application macros.
        /// </summary>
        private Dictionary<string, string> _cacheForApplicationMacros;

        /// <summary>
        /// Cache for configuration file path.
        /// </summary>
        private FileInfo _cacheForConfigurationFilePath;

        /// <summary>
        /// Cache for flag whether the project is loaded.
        /// </summary>
        private bool? _cacheForIsLoaded;

        /// <summary>
        /// The cache for project macros.
        /// </summary>
        private Dictionary<string, string> _cacheForProjectMacros;

        /// <summary>
        /// The cached discoverers.
        /// </summary>
        private List<IDynamicObjectDiscoverer> _discoverers;

        /// <summary>
        /// Whether the project is really loaded.
        /// </summary>
        private bool _isReallyLoaded;

        /// <summary>
        /// Load mode of this project.
        /// </summary>
        private ProjectLoadMode _loadMode;

        /// <summary>
        /// The settings.
        /// </summary>
        private ProjectSettings _settings;

        /// <summary>
        /// The Test Unit Manager.
        /// </summary>
        private TestUnitManager _testUnitManager;

        /// <summary>
        /// The Test Variant Manager.
        /// </summary>
        private TestVariantManager _testVariantManager;

        /// <summary>
        /// The Object Modifications Manager.
        /// </summary>
        private ObjectModificationsManager _objectModificationsManager;

        /// <summary>
        /// The Test Case Manager.
        /// </summary>
        private TestCaseManager _testCaseManager;

        /// <summary>
        /// The User Manager.
        /// </summary>
        private UserManager _userManager;

        /// <summary>
        /// The Test Run Manager.
        /// </summary>
        private TestRunManager _testRunManager;

        /// <summary>
        /// The Test Result Manager.
        /// </summary>
        private TestResultManager _testResultManager;

        /// <summary>
        /// The Test Environment Manager.
        /// </summary>
        private TestEnvironmentManager _testEnvironmentManager;

        /// <summary>
        /// The Test Container Manager.
        /// </summary>
        private TestContainerManager _testContainerManager;

        /// <summary>
        /// The Dependency Manager.
        /// </summary>
        private DependencyManager _dependencyManager;

        /// <summary>
        /// The Test Plan Manager.
        /// </summary>
        private TestPlanManager _testPlanManager;

        /// <summary>
        /// The In-Memory Queue Manager.
        /// </summary>
        private InMemoryQueueManager _inMemoryQueueManager;

        /// <summary>
        /// The Lock Manager.
        /// </summary>
        private LockManager _lockManager;

        /// <summary>
        /// The Object Permission Manager.
        /// </summary>
        private ObjectPermissionManager _objectPermissionManager;

        /// <summary>
        /// The Attachment Manager.
        /// </summary>
        private AttachmentManager _attachmentManager;

        /// <summary>
        /// The Change Log Manager.
        /// </summary>
        private ChangeLogManager _changeLogManager;

        /// <summary>
        /// The Attribute Manager.
        /// </summary>
        private AttributeManager _attributeManager;

        /// <summary>
        /// The Quick Manager.
        /// </summary>
        private QuickManager _quickManager;

        /// <summary>
        /// The Requirements Manager.
        /// </summary>
        private RequirementsManager _requirementsManager;

        /// <summary>
        /// The Review Manager.
        /// </summary>
        private ReviewManager _reviewManager;

        /// <summary>
        /// The Persistent Cache Manager.
        /// </summary>
        private PersistentCacheManager _persistentCacheManager;

        /// <summary>
        /// The Filter Manager.
        /// </summary>
        private FilterManager _filterManager;

        /// <summary>
        /// The E-Mail Text Manager.
        /// </summary>
        private EMailTextManager _eMailTextManager;

        /// <summary>
        /// The DB String Manager.
        /// </summary>
        private DBStringManager _dBStringManager;

        /// <summary>
        /// The Application Cache Manager.
        /// </summary>
        private ApplicationCacheManager _applicationCacheManager;

        #endregion Private Members

        /// <summary>
        /// Creates a new project with the given creation information.
        /// </summary>
        public Project(ProjectContext context) : this(new ProjectCreationInformation { Context = context }) { }

        public Project(ProjectCreationInformation creationInformation)
        {
            // Only stores the creation information; loading happens later through Load.
            this._creationInformation = creationInformation;
        }

        #region Public Events

        /// <summary>
        /// This Event is raised after the project has been loaded.
        /// </summary>
        public FastSmartWeakEvent<EventHandler<EventArgs>> Loaded { get { return this._loaded ?? (this._loaded = new FastSmartWeakEvent<EventHandler<EventArgs>>()); } }
        private FastSmartWeakEvent<EventHandler<EventArgs>> _loaded;

        /// <summary>
        /// This Event is raised just when the project is about to be closed. The project is still open.
        /// </summary>
        public FastSmartWeakEvent<EventHandler<EventArgs>> Closing { get { return this._closing ?? (this._closing = new FastSmartWeakEvent<EventHandler<EventArgs>>()); } }
        private FastSmartWeakEvent<EventHandler<EventArgs>> _closing;

        /// <summary>
        /// This Event is raised after the project has been closed.
        /// </summary>
        public FastSmartWeakEvent<EventHandler<EventArgs>> Closed { get { return this._closed ?? (this._closed = new FastSmartWeakEvent<EventHandler<EventArgs>>()); } }
        private FastSmartWeakEvent<EventHandler<EventArgs>> _closed;

        #endregion Public Events

        #region Public Properties

        // Must be accessible before project load
        /// <summary>
        /// Write-Protocol version this project uses. This is used for backward and forward compatibility.
        /// </summary>
        internal int WriteProtocolVersion { get; set; } = 185;

        /// <summary>
        /// The context of this project. Is set while creation.
        /// </summary>
        public ProjectContext Context { get { return this._creationInformation?.Context; } }

        /// <summary>
        /// The path to the host's folder. If this is null, the project is not loaded.
        /// </summary>
        public DirectoryInfo BaseFolderPath { get; private set; }

        /// <summary>
        /// The base folder of the project as string.
        /// </summary>
        public string BaseFolderPathFlat { get { return this.BaseFolderPath?.FullName; } }

        /// <summary>
        /// The path to the folder holding the attachments. If this is null, the project is not loaded. Creates the folder if it does not exist.
        /// </summary>
        public DirectoryInfo AttachmentsBaseFolderPath
        {
            get
            {
                // Reading this creates the folder as a side effect, also from display code such as
                // AddToPropertyGrid. BaseFolderPath must be set.
                DirectoryInfo result = BaseFolderPath.CombineDirectory("Attachments");
                if (!result.Exists)
                    result.Create();
                return result;
            }
        }

        /// <summary>
        /// The path to the folder holding the project type. If this is null, the project is not loaded. Creates the folder if it does not exist.
        /// </summary>
        public DirectoryInfo LocalResourcesFolderPath
        {
            get
            {
                DirectoryInfo result = BaseFolderPath.CombineDirectory("Resources");
                if (!result.Exists)
                    result.Create();
                return result;
            }
        }

        /// <summary>
        /// The path to the folder holding the images from the HTML editor inside the attachments folder. If this is null, the project is not loaded. Creates the folder if it does not exist.
        /// </summary>
        public DirectoryInfo HtmlEditorInlineImagesBaseFolderPath
        {
            get
            {
                // Builds on AttachmentsBaseFolderPath, so both the attachments folder and the
                // image folder are created when missing.
                DirectoryInfo result = this.AttachmentsBaseFolderPath.CombineDirectory("HtmlImages");
                if (!result.Exists)
                    result.Create();
                return result;
            }
        }

        /// <summary>
        /// The AdoNet updater information.
        /// </summary>
        public AdoNetUpdaterInformation DataUpdaterInfo { get; private set; }

        /// <summary>
        /// Determines if the project is loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                if (!this._cacheForIsLoaded.HasValue)
                {
                    // The ConfigFilePath getter runs before _isReallyLoaded is read below. If its
                    // cache was empty, that getter has already reset the flag. The result stays
                    // cached until Load, Close or a refill of the path cache clears it.
                    FileInfo configurationFilePath = this.ConfigFilePath;
                    this._cacheForIsLoaded = configurationFilePath != null && configurationFilePath.Exists && this._isReallyLoaded;
                }
                return this._cacheForIsLoaded.Value;
            }
        }

        /// <summary>
        /// Flag wheter this entity is empty.
        /// </summary>
        public override bool IsEmpty
        {
            get { return !this.IsLoaded; }
        }

        /// <summary>
        /// The unique ID of the project. Should never change.
        /// </summary>
        public override Guid UniqueID
        {
            // Read from the settings, so a Load that replaces the settings can change it.
            get { return this.Settings.UniqueID; }
        }

        /// <summary>
        /// The Unique ID of the project as string. Should never change.
        /// </summary>
        [AuditIgnore]
        public string UniqueIDAsString
        {
            get { return this.UniqueID.ToString(); }
        }

        /// <summary>
        /// Settings of the project.
        /// </summary>
        public ProjectSettings Settings
        {
            get { return this._settings ?? (this._settings = new ProjectSettings(this)); }
        }

        /// <summary>
        /// The name of the project.
        /// </summary>
        public string Name
        {
            get
            {
                // A non-empty configured alternative title wins. Otherwise the folder name is
                // used, e.g. "Alpha" for "...\Projects\Alpha", or null when no folder is set.
                if (!String.IsNullOrEmpty(this.Settings?.ConfigurationSettings?.AlternativeTitle))
                    return this.Settings.ConfigurationSettings?.AlternativeTitle;
                return this.BaseFolderPath?.Name;
            }
        }

        /// <summary>
        /// Retrieves the <see cref="TestUnitManager"/>.
        /// </summary>
        public TestUnitManager TestUnitManager
        {
            // Like every manager here, created on first read and dropped by Load, so each load
            // gets new instances bound to this project.
            get { return this._testUnitManager ?? (this._testUnitManager = new TestUnitManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestVariantManager"/>.
        /// </summary>
        public TestVariantManager TestVariantManager
        {
            get { return this._testVariantManager ?? (this._testVariantManager = new TestVariantManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="ObjectModificationsManager"/>.
        /// </summary>
        public ObjectModificationsManager ObjectModificationsManager
        {
            get { return this._objectModificationsManager ?? (this._objectModificationsManager = new ObjectModificationsManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestCaseManager"/>.
        /// </summary>
        public TestCaseManager TestCaseManager
        {
            get { return this._testCaseManager ?? (this._testCaseManager = new TestCaseManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="UserManager"/>.
        /// </summary>
        public UserManager UserManager
        {
            get { return this._userManager ?? (this._userManager = new UserManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestRunManager"/>.
        /// </summary>
        public TestRunManager TestRunManager
        {
            get { return this._testRunManager ?? (this._testRunManager = new TestRunManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestResultManager"/>.
        /// </summary>
        public TestResultManager TestResultManager
        {
            get { return this._testResultManager ?? (this._testResultManager = new TestResultManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestEnvironmentManager"/>.
        /// </summary>
        public TestEnvironmentManager TestEnvironmentManager
        {
            get { return this._testEnvironmentManager ?? (this._testEnvironmentManager = new TestEnvironmentManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestContainerManager"/>.
        /// </summary>
        public TestContainerManager TestContainerManager
        {
            get { return this._testContainerManager ?? (this._testContainerManager = new TestContainerManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="DependencyManager"/>.
        /// </summary>
        public DependencyManager DependencyManager
        {
            get { return this._dependencyManager ?? (this._dependencyManager = new DependencyManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="TestPlanManager"/>.
        /// </summary>
        public TestPlanManager TestPlanManager
        {
            get { return this._testPlanManager ?? (this._testPlanManager = new TestPlanManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="InMemoryQueueManager"/>.
        /// </summary>
        public InMemoryQueueManager InMemoryQueueManager
        {
            get { return this._inMemoryQueueManager ?? (this._inMemoryQueueManager = new InMemoryQueueManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="LockManager"/>.
        /// </summary>
        public LockManager LockManager
        {
            // Unlike the other managers, this one also receives the web context from the creation
            // information.
            get { return this._lockManager ?? (this._lockManager = new LockManager(this, this._creationInformation.WebContext)); }
        }

        /// <summary>
        /// Retrieves the <see cref="ObjectPermissionManager"/>.
        /// </summary>
        public ObjectPermissionManager ObjectPermissionManager
        {
            get { return this._objectPermissionManager ?? (this._objectPermissionManager = new ObjectPermissionManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="AttachmentManager"/>.
        /// </summary>
        public AttachmentManager AttachmentManager
        {
            get { return this._attachmentManager ?? (this._attachmentManager = new AttachmentManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="ChangeLogManager"/>.
        /// </summary>
        public ChangeLogManager ChangeLogManager
        {
            get { return this._changeLogManager ?? (this._changeLogManager = new ChangeLogManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="AttributeManager"/>.
        /// </summary>
        public AttributeManager AttributeManager
        {
            get { return this._attributeManager ?? (this._attributeManager = new AttributeManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="QuickManager"/>.
        /// </summary>
        public QuickManager QuickManager
        {
            get { return this._quickManager ?? (this._quickManager = new QuickManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="RequirementsManager"/>.
        /// </summary>
        public RequirementsManager RequirementsManager
        {
            get { return this._requirementsManager ?? (this._requirementsManager = new RequirementsManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="ReviewManager"/>.
        /// </summary>
        public ReviewManager ReviewManager
        {
            get { return this._reviewManager ?? (this._reviewManager = new ReviewManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="PersistentCacheManager"/>.
        /// </summary>
        public PersistentCacheManager PersistentCacheManager
        {
            get { return this._persistentCacheManager ?? (this._persistentCacheManager = new PersistentCacheManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="FilterManager"/>.
        /// </summary>
        public FilterManager FilterManager
        {
            get { return this._filterManager ?? (this._filterManager = new FilterManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="EMailTextManager"/>.
        /// </summary>
        public EMailTextManager EMailTextManager
        {
            get { return this._eMailTextManager ?? (this._eMailTextManager = new EMailTextManager(this)); }
        }

        /// <summary>
        /// Retrieves the <see cref="DBStringManager"/>.
        /// </summary>
        public DBStringManager DBStringManager
        {
            get { return this._dBStringManager ?? (this._dBStringManager = new DBStringManager(this)); }
        }

        /// <summary>
        /// Gets the application cache manager.
        /// </summary>
        /// <value>The application cache manager.</value>
        public ApplicationCacheManager ApplicationCacheManager
        {
            get { return this._applicationCacheManager ?? (this._applicationCacheManager = new ApplicationCacheManager(this)); }
        }

        /// <summary>
        /// Gets the cache manager for the data framework.
        /// </summary>
        /// <value>The cache manager.</value>
        public DataCacheManager CacheManager { get; private set; }

        /// <summary>
        /// The path to the configuration file. Must be non-null, when the project is loaded.
        /// </summary>
        public FileInfo ConfigFilePath
        {
            get
            {
                if (this._cacheForConfigurationFilePath == null)
                {
                    // Refilling this cache also resets _isReallyLoaded and the cached IsLoaded
                    // value. Any read of this property while the cache is empty therefore drops
                    // the loaded state until something sets _isReallyLoaded again.
                    this._isReallyLoaded = false;
                    this._cacheForIsLoaded = null;
                    // Null when no base folder is set or the folder no longer exists.
                    this._cacheForConfigurationFilePath = this.BaseFolderPath == null || !this.BaseFolderPath.Exists ? null : new ProjectHelper().GetConfigurationFile(this.BaseFolderPath);
                }
                return this._cacheForConfigurationFilePath;
            }
        }

        /// <summary>
        /// File name of the VistaDB Fix.
        /// </summary>
        public static string FixVistaDBFileName => "SybeNix" + Project.FixVistaDBFileExtension;

        /// <summary>
        /// File extension of the VistaDB Fix.
        /// </summary>
        public static string FixVistaDBFileExtension => ".vdbx";

        #endregion Public Properties

        #region IAttachmentAware Elements

        /// <summary>
        /// Deletes all the attachments of this object.
        /// </summary>
        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }

        /// <summary>
        /// The ID of this object.
        /// </summary>
        int ISimpleAttachmentAware.ID
        {
            get { return this.ID; }
        }

        /// <summary>
        /// Type of the object. We return the <see cref="Project"/> table name.
        /// </summary>
        string ISimpleAttachmentAware.Type
        {
            // "Projects" is the type string used for attachments, attributes and locks.
            // LoadDynamicDBObject compares table names against it to recognise a reference to the
            // project itself.
            get { return "Projects"; }
        }

        /// <summary>
        /// All the attachments of this object.
        /// </summary>
        public AttachmentCollection Attachments
        {
            get { return AttachmentManager.GetAttachmentsForObject(this); }
        }

        /// <summary>
        /// All the effectively inherited attachments of this object.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
        }

        #endregion IAttachmentAware Elements

        #region IAttributeAware Elements

        /// <summary>
        /// The default AttributeStyle for the direct child elements of this one.
        /// </summary>
        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
        {
            // The style is held as an integer ID under "DefaultAttributeStyleForChildElements" in
            // the dynamic settings, and null is stored as 0.
            // StoreDefaultAttributeStyleForChildElements persists it by flushing the dynamic
            // settings.
            get { return this.Project.AttributeManager.GetAttributeStyleByID(((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"].ToInt32()); }
            set
            {
                ((IDynamicSettingsProvider)this).DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0;
            }
        }

        /// <summary>
        /// The alternative/overridden AttributeStyle for the direct child elements of this one.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
        {
            // The project keeps no alternative style, so values set here are discarded.
            get { return null; }
            set { }
        }

        /// <summary>
        /// The AttributeStyle that is used by default for AttributeGroups created directly under this element.
        /// </summary>
        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
        {
            get { return this.Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.Projects); }
        }

        /// <summary>
        /// The AttributeStyle that is used by default for AttributeGroups created directly under this element.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
        {
            get { return null; }
        }

        /// <summary>
        /// Stores the DefaultAttributeStyleForChildElements property in the attribute system.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
        }

        /// <summary>
        /// Deletes all the attributes of this object.
        /// </summary>
        void IAttributeAware.DeleteAllAttributes()
        {
            this.Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <summary>
        /// The hash of the element. This may not be an element ID, but an element-type-specific key.
        /// </summary>
        public override int Hash
        {
            // Computed again on every read.
            get { return this.CalculateHash(); }
        }

        /// <summary>
        /// The list of promoted Attributes.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get { return this.Project.AttributeManager.GetPromotedAttributesForObject(this); }
        }

        /// <summary>
        /// The list of promoted Attributes including those of subordinated elements.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributesDeep
        {
            get { return this.Project.AttributeManager.GetPromotedAttributesForObjectDeep(this); }
        }

        /// <summary>
        /// The ID of this element.
        /// </summary>
        int IAttributeAware.ID
        {
            get { return this.ID; }
        }

        /// <summary>
        /// The element type of this element.
        /// </summary>
        string IAttributeAware.Type
        {
            get { return "Projects"; }
        }

        /// <summary>
        /// Returns the specified Attribute for this element. If there is none, returns null.
        /// </summary>
        /// <param name="attributeName">The name of the Attribute.</param>
        /// <param name="field">the field to return.</param>
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return AttributeManager.GetAttribute((IAttributeAware)this, attributeName, field);
        }

        /// <summary>
        /// Returns the specified Attribute for this element. If there is none, returns null.
        /// </summary>
        /// <param name="attributeName">The name of the Attribute.</param>
        /// <param name="inheritedToo">whether inherited attributes shall be retrieved too.</param>
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return this.Project.AttributeManager.GetAttribute((IAttributeAware)this, attributeName, inheritedToo);
        }

        /// <summary>
        /// The Attributes of this element.
        /// </summary>
        AttributeCollection IAttributeAware.Attributes
        {
            get { return AttributeManager.GetAttributesForObject(this); }
        }

        /// <summary>
        /// Gets all Attributes, how they are effectively available to this element.
        /// </summary>
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            // With no parent, the effective attributes are only the project's own.
            get { return ((IAttributeAware)this).Attributes; }
        }

        /// <summary>
        /// Returns the specified Attribute for this element. If there is none, returns null.
        /// </summary>
        /// <param name="field">the field to return.</param>
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return AttributeManager.GetAttribute((IAttributeAware)this, field);
        }

        /// <summary>
        /// When not in ROOT mode, returns the parent element's IAttributeAware.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware => null;

        /// <summary>
        /// Child elements (along with its Attribute holders.
        /// </summary>
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get { return Array.Empty<IAttributeAware>(); }
        }

        /// <summary>
        /// Flag whether this implementation can store elements to database.
        /// </summary>
        bool IAttributeAware.CanStore => true;

        /// <summary>
        /// Stores the object if it is a no-id-one.
        /// </summary>
        /// <param name="storeOptions">an extra options attribute to control what is stored and what is not.</param>
        void IAttributeAware.StoreIfEmpty(DBObjectStoreOptions storeOptions)
        {
        }

        #endregion IAttributeAware Elements

        #region IDynamicSettingsProvider Interface Members

        /// <summary>
        /// Flag whether this IDynamicSettingsProvider has a parent, whose Settings shall be used if the values from the requested container are not found or cannot be parsed.
        /// </summary>
        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the top element of this IDynamicSettingsProvider chain.
        /// </summary>
        public IDynamicSettingsProvider RootSettingsProvider
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the dynamic settings associated with this IDynamicSettingsProvider. Can return null.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings
        {
            get { return this.Settings.DynamicSettings; }
        }

        /// <summary>
        /// Gets the dynamic settings that the user associated with this IDynamicSettingsProvider has set. Can return null.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser
        {
            get { return this.Settings.DynamicSettingsUser; }
        }

        /// <summary>
        /// Gets the dynamic settings that the user associated with this IDynamicSettingsProvider for the machine associated with this IDynamicSettingsProvider. Can return null.
        /// </summary>
        ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine
        {
            get { return this.Settings.DynamicSettingsUserMachine; }
        }

        /// <summary>
        /// ID of the DBObject holding these settings.
        /// </summary>
        int IDynamicSettingsProvider.OwnerID
        {
            get { return this.ID; }
        }

        /// <summary>
        /// Table which is to access for managing these settings, i.e. the name of the element without the User or User/Machine suffix.
        /// </summary>
        string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;
        
        #endregion IDynamicSettingsProvider Interface Members

        #region ILockable Interface Members

        /// <summary>
        /// The unique ID.
        /// </summary>
        int ILockable.ID
        {
            get { return this._id; }
        }

        /// <summary>
        /// The type.
        /// </summary>
        string ILockable.Type
        {
            get { return "Projects"; }
        }

        #endregion ILockable Interface Members

        #region IPlannedTestCaseVariantsDeepProvider Members

        /// <summary>
        /// Retrieves all the PlannedTestCaseVariant objects.
        /// </summary>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            return this.TestContainerManager.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation);
        }

        /// <summary>
        /// Retrieves all the PlannedTestCaseResultItem objects.
        /// </summary>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            return new TestResultItemController(this.Project).GetAllPlannedTestCaseVariantResultItemsDeepFlat(null, itemGetInformation, addNotTestedOnesToo);
        }

        #endregion IPlannedTestCaseVariantsDeepProvider Members
        #region IQuickStyleDefaultAware Members

        /// <summary>
        /// The QuickStyle that is the default one for new TestCases.
        /// </summary>
        QuickStyle IQuickStyleDefaultAware.DefaultQuickStyleForNewTestCases
        {
            get { return this.Settings.SettingsQuickStyles.QuickStyleForNewTestCases; }
            set { this.Settings.SettingsQuickStyles.QuickStyleForNewTestCases = value; }
        }

        /// <summary>
        /// The parent IQuickStyleDefaultAware, if this one has one.
        /// </summary>
        IQuickStyleDefaultAware IQuickStyleDefaultAware.Parent
        {
            get { return null; }
        }

        /// <summary>
        /// All children, if this one has.
        /// </summary>
        IQuickStyleDefaultAware[] IQuickStyleDefaultAware.Children
        {
            // The root test units are queried on every read.
            get { return this.TestUnitManager.GetRootTestUnits().Cast<IQuickStyleDefaultAware>().ToArray(); }
        }

        /// <summary>
        /// The QuickStyle that is the effective default one for new TestCases.
        /// </summary>
        QuickStyle IQuickStyleDefaultAware.EffectiveDefaultQuickStyleForNewTestCases
        {
            get { return this.Settings.SettingsQuickStyles.QuickStyleForNewTestCases; }
        }

        public QuickStyle EffectiveDefaultQuickStyleForNewTestCases => ((IQuickStyleDefaultAware)this).EffectiveDefaultQuickStyleForNewTestCases;

        /// <summary>
        /// Stores the value in the container where it is meant to be.
        /// </summary>
        void IQuickStyleDefaultAware.StoreDefaultQuickStyleForNewTestCases()
        {
            this.Settings.SettingsQuickStyles.Store();
        }

        #endregion IQuickStyleDefaultAware Members

        #region IVisualPathProvider Members

        /// <summary>
        /// The name of the project.
        /// </summary>
        public string ProjectName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Returns the logo image of the Project in Base64 format
        /// </summary>
        public string LogoImageBase64 => this.Settings.ReportSettings.CompanyLogoBase64;

        /// <summary>
        /// The ID of this element.
        /// </summary>
        public int ElementID
        {
            get { return this.ID; }
        }

        /// <summary>
        /// The element name of this element.
        /// </summary>
        public string ElementName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// In case of e.g. a TestRun, returns the name of its resulted version.
        /// </summary>
        public string CumulatedResultName
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the title for the bar header.
        /// </summary>
        public string Title
        {
            get { return this.Name; }
            // The title always comes from Name and cannot be set.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets a hopefully useful title for an object. Some objects have to return a fake name.
        /// </summary>
        public string TitleIntelligent
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Gets the full visual path. Path is separated with " / " and build up by visual titles.
        /// </summary>
        public string FullVisualPath
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Gets the full visual path of the parent.
        /// </summary>
        [AuditIgnore]
        public string FullVisualParentPath
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the numbered full visual path. Path is separated with " / " and build up by visual identifiers and titles.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get { return this.Name; }
        }

        #endregion IVisualPathProvider Members

        /// <summary>
        /// Generates a new unique ID (<see cref="_uniqueID"/>).
        /// </summary>
        public override void ResetUniqueID()
        {
            // Both the base ID and the ID kept in the settings are reset, because UniqueID reads
            // the settings value.
            base.ResetUniqueID();
            this.Settings.ResetUniqueID();
        }
        
        /// <summary>
        /// Safely unregisters a cache (that is possibly null) from the application-wide cache manager.
        /// </summary>
        public void SafeUnregisterCache([CanBeNull] IActivatableCache cache)
        {
            // Uses the field, not the property, so no ApplicationCacheManager is created just to
            // unregister.
            this._applicationCacheManager?.UnregisterCache(cache);
        }

        #region Protected Methods

        /// <summary>
        /// This method is invoked as soon as loading finishes. Sub-classes will use these.
        /// </summary>
        protected void OnLoaded(EventArgs eventArgs)
        {
            // Runs in Normal mode only. Stale keep-alive entries and locks are cleaned up before
            // Loaded handlers run, and the project is remembered last. Other load modes skip all
            // four steps.
            if (this._loadMode == ProjectLoadMode.Normal)
                this.LockManager.CleanupKeepAlive();
            if (this._loadMode == ProjectLoadMode.Normal)
                this.LockManager.CleanupLocks();

            if (this._loadMode == ProjectLoadMode.Normal)
                this.Loaded?.Raise(this, eventArgs);

            if (this._loadMode == ProjectLoadMode.Normal)
                EveryEveryOpenedProjectUniqueCache.Instance.Remember(this);
        }

        /// <summary>
        /// This method is invoked just before the project is about to be closed.
        /// </summary>
        protected void OnClosing(EventArgs eventArgs)
        {
            // Closing and Closed are raised only for Normal loads, the same as Loaded.
            if (this._loadMode == ProjectLoadMode.Normal)
                this.Closing?.Raise(this, eventArgs);
        }

        /// <summary>
        /// This method is invoked just after the project has been closed.
        /// </summary>
        protected void OnClosed(EventArgs eventArgs)
        {
            if (this._loadMode == ProjectLoadMode.Normal)
                this.Closed?.Raise(this, eventArgs);
        }

        /// <summary>
        /// Makes the path to the folder of a template given by its relative path.
        /// </summary>
        public DirectoryInfo MakeTemplateFolderPath([NotNull] string relativeFolderPath)
        {
            DirectoryInfo ff = new DirectoryInfo(ZspPathHelper.Combine(this.LocalResourcesFolderPath.FullName, relativeFolderPath));
            // Returns null instead of a missing folder. Reading LocalResourcesFolderPath creates
            // the Resources folder even when the template is absent.
            return !ff.Exists ? null : ff;
        }

        /// <summary>
        /// Makes the path to the file of a template given by its relative path.
        /// </summary>
        public FileInfo MakeTemplateFilePath([NotNull] string relativeFilePath)
        {
            FileInfo ff = new FileInfo(ZspPathHelper.Combine(this.LocalResourcesFolderPath.FullName, relativeFilePath));
            return !ff.Exists ? null : ff;
        }

        /// <summary>
        /// Returns the Project itself.
        /// </summary>
        protected override Project GetProject()
        {
            return this;
        }

        /// <summary>
        /// Adds the properties of the object to the PropertyGrid.
        /// </summary>
        /// <param name="grid"></param>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            grid[Resources.SR_Project_AddToPropertyGrid_Name] = this.Name;
            // The Path entry shows the attachments folder, and reading it creates that folder.
            // Reading ConnectionString below also runs the VistaDB conversion check when no
            // alternative connection string is set.
            grid[Resources.SR_Project_AddToPropertyGrid_Path] = this.AttachmentsBaseFolderPath;
            grid[Resources.SR_Project_AddToPropertyGrid_String] = this.ConnectionString;
            grid[Resources.SR_Project_AddToPropertyGrid_CommandTimeout] = this.Settings.ConfigurationSettings?.CommandTimeoutSeconds;
            grid[Resources.SR_Project_AddToPropertyGrid_FolderPath] = this.BaseFolderPath;
            grid[Resources.SR_Project_AddToPropertyGrid_ConfigurationPath] = this.ConfigFilePath;
            grid[Resources.SR_Project_AddToPropertyGrid_Hash] = this.Hash;
            grid[Resources.SR_Project_AddToPropertyGrid_UniqueProjectID] = this.UniqueID;
            grid[Resources.SR_Project_AddToPropertyGrid_UniqueProjectIDShort] = this.GetUniqueIDShort();
            grid[Resources.SR_Project_AddToPropertyGrid_UrlCompatibleName] = this.GetUrlCompatibleName();

            // Usage counts are fetched again each time the grid is filled.
            UsageController.UsageInfos usageInfos = new UsageController(this).GetInfos();
            grid[Resources.SR_Project_CurrentUserCount] = usageInfos.CurrentActiveUsers;
            grid[Resources.SR_Project_HighestUserCount] = usageInfos.MaxActiveUsers;

            this.Settings.AddToPropertyGrid(grid);
        }

        /// <summary>
        /// Closes the project.
        /// </summary>
        /// <param name="cancel">An object allowing cancellation (optional).</param>
        /// <param name="thisIsThePrimaryProject">flag whether this project is the primary one of the current application. If so, shared resources are freed too.</param>
        /// <returns>True when the cancel object asked to stop, so the waiting for pending work was cut short.</returns>
        public bool Close([CanBeNull] IAsynchronousCancel cancel, bool thisIsThePrimaryProject)
        {
            // Captured before the flags are reset below. Closing, the settings store and Closed
            // happen only when the project was loaded on entry. Settings are stored while the
            // project still counts as open.
            bool wasLoaded = this.IsLoaded;
            if (wasLoaded)
            {
                // Raise closing event
                this.OnClosing(EventArgs.Empty);

                // Store settings
                this.Settings.Store();
            }

            // Reset internals
            this._isReallyLoaded = false;
            this._cacheForIsLoaded = null;

            // Clear cache of in-memory queues
            this.InMemoryQueueManager?.Clear();

            // Stop DataCache scavenger.
            this.CacheManager?.StopScavenge();

            // Only the primary project touches the shared thread pool. Pending work is finished
            // and waited for, then the pool is started again so it can be used after this project
            // closes. Only abort and cancellation exceptions are logged and swallowed; any other
            // exception ends Close at this point.
            if (thisIsThePrimaryProject)
            {
                try
                {
                    // Close threadpool
                    ThreadPoolManagerImpl threadPool = ThreadPoolManager.Instance;
                    threadPool?.Finish(cancel);
                    threadPool?.WaitForFinished(cancel);
                    threadPool?.Start();
                }
                catch (Exception ex) when (ex is ThreadAbortException || ex is OperationCanceledException)
                {
                    // Just trace, no action
                    LogCentral.Current.Warn(ex, "Ignoring exception during project closing.");
                }
            }

            // Reset internals
            this._cacheForIsLoaded = null;
            // BaseFolderPath is cleared before Closed is raised, so Closed handlers already see it
            // as null.
            this._cacheForConfigurationFilePath = null;
            this.BaseFolderPath = null;

            if (wasLoaded)
            {
                // Raise closed event
                this.OnClosed(EventArgs.Empty);
            }

            // The data cache manager is replaced by a new instance that is neither initialized nor
            // scavenging. Load creates and initializes its own.
            if (this.CacheManager != null)
            {
                this.CacheManager.StopScavenge();
                this.CacheManager = new DataCacheManager();
            }
            // The ApplicationCacheManager getter creates a manager on demand, so this clear always
            // runs.
            this.ApplicationCacheManager?.ClearAll();
            // This nulls only the backing field. DataQuerier can still return a transaction or
            // migration querier.
            this.DataQuerier = null;
            this.DataUpdaterInfo = new AdoNetUpdaterInformation(false);

            // VistaDB is closed for the whole process only when the primary project is closed.
            if (thisIsThePrimaryProject)
                VistaDBHelper.CloseVistaDB(null);
            return cancel != null && cancel.WantCancel;
        }

        /// <summary>
        /// Closes a project that is not the primary one of the application.
        /// </summary>
        /// <param name="refreshUICache">flag whether the cached data that the UI shows of this project (cumulated results and the like) is dropped too, so it is calculated anew.</param>
        public bool Close(bool refreshUICache)
        {
            if (refreshUICache)
                this.ClearAllCaches(false);
            return this.Close(null, false);
        }

        /// <summary>
        /// A project's own values (its unique ID, mail server and the other options its forms change) live in its
        /// settings, so storing the project stores them.
        /// </summary>
        public override void Store(DBObjectStoreOptions storeOptions = null) => this.Settings.Store();

        /// <summary>
        /// Expands the macros of the project.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string expandProjectMacros(string text)
        {
            // Text without "$(" is returned unchanged.
            if (text.Contains("$("))
            {
                if (this._cacheForProjectMacros == null)
                {
                    // Built once per instance and not cleared by Load or Close, so the title,
                    // folder and connection string are the values at first expansion. This needs
                    // BaseFolderPath to be set. Reading ConnectionString also runs the VistaDB
                    // conversion check when no alternative connection string is configured.
                    this._cacheForProjectMacros = new Dictionary<string, string>
                    {
                        {"$(ProjectTitle)", this.Title},
                        {"$(ProjectFolder)", this.BaseFolderPath.FullName},
                        {"$(ProjectConnectionString)", this.ConnectionString.ToString()},
                    };
                }
                foreach (string s in this._cacheForProjectMacros.Keys)
                {
                    // Stops early once no macro start is left. Replacements are ordinal and
                    // case-sensitive, and unknown macros stay in the text.
                    if (!text.Contains("$("))
                        break;

                    if (text.Contains(s))
                    {
                        text = text.Replace(s, this._cacheForProjectMacros[s]);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Completes the paths. It expands the macros, but returns the original string.
        /// </summary>
        public string CompletePaths(string text)
        {
            // Null and empty text are returned as given.
            if (string.IsNullOrEmpty(text))
                return text;

            // Expand installation path
            text = ((IPlaceholdersExpander)this.Context.Host).ExpandPlaceHolders(text);

            // Expand macros
            if (text.Contains("$("))
            {
                // Host placeholders are expanded first, then application macros, then project
                // macros, then the time macros. A value inserted by an earlier stage that itself
                // contains "$(" can be expanded by a later stage.
                text = this.expandApplicationMacros(text);
                text = this.expandProjectMacros(text);

                // "$(Now)" does not match inside "$(NowDate)" or "$(NowTime)" because of the
                // closing parenthesis, so the replacement order does not matter. All three use one
                // DateTime.Now value. The time uses underscores instead of colons, e.g. 14:05:09
                // becomes "14_05_09", so the result can be used in Windows file names.
                if (text.Contains("$(Now"))
                {
                    DateTime now = DateTime.Now;
                    string n1 = now.ToString("yyyy-MM-dd HH_mm_ss");
                    string n2 = now.ToString("yyyy-MM-dd");
                    string n3 = now.ToString("HH_mm_ss");
                    text = text.Replace("$(Now)", n1);
                    text = text.Replace("$(NowDate)", n2);
                    text = text.Replace("$(NowTime)", n3);
                }
                return text;
            }

            return text;
        }

        /// <summary>
        /// Expands SybeNix macros.
        /// </summary>
        private string expandApplicationMacros(string text)
        {
            if (text.Contains("$("))
            {
                if (this._cacheForApplicationMacros == null)
                {
                    // Built once per instance and never cleared, so all values, including the
                    // culture-dependent date strings, stay as they were at first use.
                    this._cacheForApplicationMacros = new Dictionary<string, string>
                    {
                        {"$(AppName)", AppVersionInfo.AppName}
                    };
                    DateTime buildDateTime;
                    Version v;
                    // Without an entry assembly location, the build time is the current time and
                    // the version is new Version(). That version has Major and Minor 0 and Build
                    // -1, so $(AppVersion) becomes "0.0" and $(AppBuildNumber) becomes "-1".
                    if (AppVersionInfo.Location == null)
                    {
                        // This case is just for unit tests. We return fake values then.
                        buildDateTime = DateTime.Now;
                        v = new Version();
                    }
                    else
                    {
                        FileInfo ff = new FileInfo(AppVersionInfo.Location);
                        // The build time is the last write time of the entry assembly file.
                        buildDateTime = ff.LastWriteTime;
                        v = AppVersionInfo.Version;
                    }
                    // Only major and minor are used; version 5.3.1200 gives "5.3", and its build
                    // part gives $(AppBuildNumber) "1200".
                    this._cacheForApplicationMacros["$(AppVersion)"] = $"{v.Major}.{v.Minor}";
                    // The full date and time use the invariant culture, while the separate date
                    // and time macros below follow the current culture.
                    this._cacheForApplicationMacros["$(AppBuildDateTime)"] = buildDateTime.ToString(CultureInfo.InvariantCulture);
                    this._cacheForApplicationMacros["$(AppBuildDate)"] = buildDateTime.ToShortDateString();
                    this._cacheForApplicationMacros["$(AppBuildTime)"] = buildDateTime.ToShortTimeString();
                    this._cacheForApplicationMacros["$(AppBuildNumber)"] = v.Build.ToString(CultureInfo.InvariantCulture);
                    this._cacheForApplicationMacros["$(AppBuildFlavour)"] = this.Context.Host.ApplicationBuildFlavour;

                    // Windows Environment
                    this._cacheForApplicationMacros["$(WindowsMachineName)"] = Environment.MachineName;
                    this._cacheForApplicationMacros["$(WindowsUserName)"] = Environment.UserName;
                    this._cacheForApplicationMacros["$(WindowsUserDomainName)"] = Environment.UserDomainName;

                    // SybeNix Environment
                    this._cacheForApplicationMacros["$(ZTRootFolder)"] = this.Context.Host.RootInstallationFolder.FullName;
                    this._cacheForApplicationMacros["$(ZTPlugInsFolder)"] = this.Context.Host.ApplicationPlugInsFolder.FullName;
                    this._cacheForApplicationMacros["$(ZTApplicationsFolder)"] = this.Context.Host.ApplicationsFolder.FullName;
                    this._cacheForApplicationMacros["$(ZTResourcesFolder)"] = this.Context.Host.ResourcesFolder.FullName;
                    this._cacheForApplicationMacros["$(ZTProjectsFolder)"] = this.Context.Host.ProjectsFolder.FullName;
                    this._cacheForApplicationMacros["$(ZTStationaryFolder)"] = this.Context.Host.StationaryFolder.FullName;
                    // These three folder macros are defined only when the location is known;
                    // otherwise their placeholders stay in the text.
                    if (RuntimeAppBaseHost.CallingAssemblyLocation != null)
                        this._cacheForApplicationMacros["$(CallingModuleFolder)"] = ZspPathHelper.SplitPath(RuntimeAppBaseHost.CallingAssemblyLocation).DriveOrShareAndDirectory;
                    if (AppVersionInfo.Location != null)
                        this._cacheForApplicationMacros["$(EntryModuleFolder)"] = ZspPathHelper.SplitPath(AppVersionInfo.Location).DriveOrShareAndDirectory;
                    if (RuntimeAppBaseHost.ExecutingAssemblyLocation != null)
                        this._cacheForApplicationMacros["$(ExecutingModuleFolder)"] = ZspPathHelper.SplitPath(RuntimeAppBaseHost.ExecutingAssemblyLocation).DriveOrShareAndDirectory;

                    // Windows system folders
                    this._cacheForApplicationMacros["$(AppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    this._cacheForApplicationMacros["$(CommonAppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    this._cacheForApplicationMacros["$(CookiesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                    this._cacheForApplicationMacros["$(HistoryFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.History);
                    this._cacheForApplicationMacros["$(InternetCacheFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    this._cacheForApplicationMacros["$(LocalAppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    this._cacheForApplicationMacros["$(MyPicturesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    this._cacheForApplicationMacros["$(PersonalFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    this._cacheForApplicationMacros["$(ProgramFilesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    this._cacheForApplicationMacros["$(ProgramFilesCommonFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    this._cacheForApplicationMacros["$(SystemFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.System);
                }
                foreach (string s in this._cacheForApplicationMacros.Keys)
                {
                    if (!text.Contains("$("))
                        break;
                    // "$(AppBuildDate)" is not a substring of "$(AppBuildDateTime)" because of the
                    // closing parenthesis, so dictionary order does not change the result.
                    if (text.Contains(s))
                    {
                        text = text.Replace(s, this._cacheForApplicationMacros[s]);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Cleans internal caches.
        /// </summary>
        public void Clear()
        {
            // Closes VistaDB the same way Close does for the primary project, whether or not this
            // project is loaded.
            VistaDBHelper.CloseVistaDB(null);
        }

        /// <summary>
        /// Translates the FilePath of an element like a Project to the path of the containing folder.
        /// </summary>
        [ContractAnnotation("path:null=>null"), CanBeNull, Pure]
        public static DirectoryInfo TranslateFilePathToFolderPath(FileInfo path)
        {
            // E.g. "...\Projects\Alpha\SybeNix.vdbx" gives the folder "...\Projects\Alpha"; null
            // gives null.
            if (path != null)
                return new DirectoryInfo(System.IO.Path.GetDirectoryName(path.FullName));
            return null;
        }

        /// <summary>
        /// Initializes the project. This method is optional but if called it has to be called first.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Uses a discoverer to load a dynamic object.
        /// </summary>
        /// <param name="id">ID of the object</param>
        /// <param name="tableName">Database table name of it</param>
        /// <param name="throwOnNotFound">Flag indicating whether an exception should be thrown if the object is not found.</param>
        public DBObjectBase LoadDynamicDBObject(int id, string tableName, bool throwOnNotFound = false)
        {
            // Handle own reference.
            if ((id <= 0 || id == this.ID) && tableName.EqualsNoCase(((ISimpleAttachmentAware)this).Type))
                return this;

            // The check above returns this project for table name "Projects", in any letter case,
            // when the ID is its own or not positive. Any other non-positive ID, or a missing
            // table name, counts as not found.
            if (id <= 0 || string.IsNullOrEmpty(tableName))
            {
                if (throwOnNotFound)
                    throw new Exception(string.Format(Properties.Resources.ObjectWithTypeAndIdNotFound, tableName, id));
                return null;
            }

            // We must cache discoverers, because we are iterating multiple times over it and boxing a lot
            this._discoverers ??= new List<IDynamicObjectDiscoverer>(13)
            {
                this.AttachmentManager,
                this.AttributeManager,
                this.QuickManager,
                this.RequirementsManager,
                this.ObjectPermissionManager,
                this.TestCaseManager,
                this.TestContainerManager,
                this.TestEnvironmentManager,
                this.TestPlanManager,
                this.TestRunManager,
                this.TestUnitManager,
                this.TestVariantManager,
                new BugTrackerItemManager(this),
            };
            // Discoverers are asked in list order, and Select is lazy. The first one returning a
            // non-empty object wins, and later ones are not asked. The list is filled once per
            // load, and its capacity of 13 matches its entries.
            DBObjectBase result = this._discoverers.Select(discoverer => discoverer.LoadDynamicDBObject(id, tableName)).FirstOrDefault(result => !IsNullOrEmpty(result));

            // Every lookup is logged at Info level, whether it finds an object or not.
            LogCentral.Current.Info(result == null
                                        ? $"[LoadDynamicDBObject] Object with ID '{id}' of type '{tableName}' was NOT found."
                                        : $"[LoadDynamicDBObject] Object with ID '{id}' of type '{tableName}' WAS found.");

            if (throwOnNotFound && result == null)
                throw new Exception(string.Format(Properties.Resources.ObjectWithTypeAndIdNotFound, tableName, id));

            return result;
        }

        /// <summary>
        /// Returns true if a file exists which also has the FixVistaDBFileName as name.
        /// </summary>
        public static bool IsValidDatabaseFilePath(string filePath)
        {
            // The name check is a case-insensitive suffix match. "...\SybeNix.vdbx" and
            // "...\OldSybeNix.vdbx" both pass; a ".vdbx" file with any other ending name does
            // not.
            return ZspSafeFileOperations.SafeFileExists(filePath) && filePath.EndsWithNoCase(FixVistaDBFileName);
        }

        /// <summary>
        /// Returns whether the current write protocol of this project version uses PasswordVerifiers.
        /// </summary>
        public bool UsesPasswordVerifiers => this.WriteProtocolVersion >= 186;

        /// <summary>
        /// Returns whether the current write protocol of this project version supports password synchronization.
        /// </summary>
        public bool SupportsPasswordSynchronization => this.WriteProtocolVersion == 187;

        /// <summary>
        /// ConnectionString of the project.
        /// </summary>
        public SmartConnectionString ConnectionString
        {
            get
            {
                // Default behaviour? => Guess connection string from path.
                SmartConnectionString cs = this.Settings.ConfigurationSettings?.AlternativeConnectionString;
                // A configured alternative connection string takes precedence; otherwise one is
                // generated for the VistaDB file in the project folder. Either way the string is
                // marked with the current WriteProtocolVersion, so a different version yields a
                // different string.
                return ProjectWriteProtocol.MarkConnectionString(SmartConnectionString.IsNullOrEmpty(cs) ? this.generateVistaDBConnectionString() : cs, this.WriteProtocolVersion);
            }
        }

        /// <summary>
        /// Data Querier.
        /// </summary>
        public IAdoNetQuerier DataQuerier
        {
            get
            {
                // Precedence is the querier of the current release review transaction, then a
                // migration querier, then the project's own querier.
                return ReleaseReviewTransaction.Current(this)?.Querier
                    ?? ProjectWriteProtocol.MigrationQuerier(this) // So that we never respond with a non-compatible querier for example during synchronization or when in a transaction.
                    ?? this.dataQuerier;
            }
            private set { this.dataQuerier = value; }
        }

        #region PreOpenCheck Event

        /// <summary>
        /// Gets a value indicating whether this <see cref="Project"/> has a CheckOpen event handler.
        /// </summary>
        /// <value>Whether there is a CheckOpen event handler.</value>
        public FastSmartWeakEvent<EventHandler<ProjectCheckOpenEventArgs>> CheckOpen => this._checkOpen ?? (this._checkOpen = new FastSmartWeakEvent<EventHandler<ProjectCheckOpenEventArgs>>());
        /// <summary>
        /// The field stays null until CheckOpen is read; Load uses this to tell whether the event
        /// has been accessed.
        /// </summary>
        private FastSmartWeakEvent<EventHandler<ProjectCheckOpenEventArgs>> _checkOpen;

        #endregion PreOpenCheck Event

        /// <summary>
        /// The data querier object.
        /// </summary>
        private IAdoNetQuerier dataQuerier;

        #region Private methods

        /// <summary>
        /// Assembles the connection string to open the database file at a certain folder.
        /// </summary>
        /// <returns>the connection string.</returns>
        private SmartConnectionString generateVistaDBConnectionString()
        {
            // This runs on every ConnectionString read when no alternative connection string is
            // set. It requires BaseFolderPath to be set.
            VistaDBConvertHelper.CheckConvertToVistaDBLatest(this.BaseFolderPath);

            // The database file is always "SybeNix.vdbx" directly inside the project folder.
            string vistaDbFilePath = this.BaseFolderPath.CombineFile(FixVistaDBFileName).FullName;

            // Pooling follows the "vistaDb.allowConnectionPooling" app setting, with true passed
            // as the fallback value.
            var builder = new VistaDB.Provider.VistaDBConnectionStringBuilder()
            {
                DataSource = vistaDbFilePath,
                OpenMode = (VistaDB.VistaDBDatabaseOpenMode)7,
                Pooling = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["vistaDb.allowConnectionPooling"], true),
            };
            return new SmartConnectionString(builder.ConnectionString);
        }


        #endregion Private methods

        /// <summary>
        /// Gets the permittable object type.
        /// </summary>
        protected override string GetPermittableObjectType()
        {
            return this.TableName;
        }

        /// <summary>
        /// Loads the project.
        /// </summary>
        [PublicAPI]
        public void Load(DirectoryInfo baseFolderPath, ProjectLoadMode loadMode = ProjectLoadMode.Normal)
        {
            LogCentral.Current.Info($"Loading project from folder '{baseFolderPath}' with load mode '{loadMode}'.");

            // Reset caches
            this._isReallyLoaded = false;
            this._cacheForIsLoaded = null;
            this._cacheForConfigurationFilePath = null;
            // Dropping the settings makes the next read build a new ProjectSettings for the new
            // folder. Nothing from a previously loaded project reaches ConnectionString or the
            // timeout below.
            this._settings = null;

            // Store load mode
            this._loadMode = loadMode;

            // Reset it first until configuration files are loaded
            this.WriteProtocolVersion = 185;

            // Store base folder path
            this.BaseFolderPath = baseFolderPath;

            // Configure cache manager
            this.CacheManager = new DataCacheManager();
            this.CacheManager.Initialize(new DataCacheManagerConfiguration());
            // Caching follows the "dataCache.IsActive" app setting, with true passed as the
            // fallback value.
            this.CacheManager.IsActive = ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["dataCache.IsActive"], true);

            // Initialize data access
            SmartConnectionString sConnectionString = this.ConnectionString;

            // The connection string read just above is marked with WriteProtocolVersion, which was
            // reset to 185 first. When no alternative is configured, it is built from the new
            // BaseFolderPath. Both of these must be set before that read.
            SybeNixConnectionStringInfo dataSourceInformation = new SybeNixConnectionStringInfo(sConnectionString, loadMode == ProjectLoadMode.Quick);

            // The querier is created by the connection string info, which is told whether this is
            // a Quick load. It lands in the backing field, which the DataQuerier getter consults
            // last.
            this.DataQuerier = dataSourceInformation.CreateQuerierInstance();
            this.DataQuerier.Initialize(this.CacheManager);
            this.DataQuerier.ConnectionString = sConnectionString;
            ProjectSettings settings = this.Settings;
            // The timeout is 0 when there are no configuration settings.
            this.DataQuerier.CommandTimeoutSeconds = settings.ConfigurationSettings?.CommandTimeoutSeconds ?? 0;

            // Tests the field instead of the property so that no event object is created here. The
            // field is non-null only after CheckOpen has been read, usually to subscribe. In Quick
            // mode the write protocol is initialized only in that case; every other mode always
            // initializes it.
            if (loadMode != ProjectLoadMode.Quick || this._checkOpen != null)
                ProjectWriteProtocol.InitializeLoaded(this);

            this.DataUpdaterInfo = new AdoNetUpdaterInformation(false);

            // Reset managers
            if (loadMode == ProjectLoadMode.Normal)
                this.CacheManager.StartScavenge();

            // Every manager is dropped so that the next access builds a fresh one for the newly
            // loaded folder and querier. The discoverer list in LoadDynamicDBObject is reset too,
            // so it captures the new instances on next use.
            this._discoverers = null;
            this._applicationCacheManager = null;
            this._testUnitManager = null;
            this._testVariantManager = null;
            this._objectModificationsManager = null;
            this._testCaseManager = null;
            this._userManager = null;
            this._testRunManager = null;
            this._testResultManager = null;
            this._testEnvironmentManager = null;
            this._testContainerManager = null;
            this._dependencyManager = null;
            this._testPlanManager = null;
            this._inMemoryQueueManager = null;
            this._lockManager = null;
            this._objectPermissionManager = null;
            this._attachmentManager = null;
            this._changeLogManager = null;
            this._attributeManager = null;
            this._quickManager = null;
            this._requirementsManager = null;
            this._reviewManager = null;
            this._persistentCacheManager = null;
            this._filterManager = null;
            this._eMailTextManager = null;
            this._dBStringManager = null;

            // This runs after the reset above, so the settings are registered with a new
            // ApplicationCacheManager. Only Normal loads register them.
            if (loadMode == ProjectLoadMode.Normal)
                this.ApplicationCacheManager.RegisterCache(this.Settings);

            // The loaded flag is raised before the checks so that CheckOpen handlers and
            // ProjectWriteProtocol.CheckLoaded see the project as loaded. If either throws, the
            // catch below clears the loaded flags, folder, querier and updater info, then
            // rethrows.
            try
            {
                // Mark as loaded.
                this._isReallyLoaded = true;

                // Call check open if needed.
                this.doCheckOpen(true, true);

                ProjectWriteProtocol.CheckLoaded(this);
            }
            catch (Exception)
            {
                this._isReallyLoaded = false;
                this._cacheForIsLoaded = null;
                this._cacheForConfigurationFilePath = null;
                this.BaseFolderPath = null;
                this.DataQuerier = null;
                this.DataUpdaterInfo = null;
                throw;
            }

            // Mark as loaded.
            this._isReallyLoaded = true;
            // Clears any IsLoaded value cached during the checks, so the next read reflects the
            // final state.
            this._cacheForIsLoaded = null;

            // Reached only after every step above succeeded. For load modes other than Normal,
            // OnLoaded does nothing.
            this.OnLoaded(EventArgs.Empty);
        }

        /// <summary>
        /// Calls the CheckOpen event, if there is no check passed by.
        /// </summary>
        /// <param name="alert">Optional flag indicating whether to display e.g. an error or warning message.</param>
        /// <param name="select">Optional flag indicating whether e.g. the erroneous input field shall be marked.</param>
        private void doCheckOpen(bool alert, bool select)
        {
            if (this._loadMode == ProjectLoadMode.Normal && this.CheckOpen == null)
                throw new ApplicationException(Properties.Resources.NoCheckOpenHandler);

            // The flags tell handlers whether to alert and whether to select; Load passes true for
            // both.
            ProjectCheckOpenEventArgs e = new ProjectCheckOpenEventArgs(alert, select);
            this.CheckOpen?.Raise(this, e);
        }

        #endregion Protected Methods
    }
}
