/*
 * Represents one node of a project's test-plan tree: a container that holds child containers and
 * test plans, is persisted as a row of the TestContainers table, and answers hierarchy, attribute,
 * attachment, cache, settings and test-result questions by delegating to managers reached through
 * Project. Children are never held in fields and the parent is held only as _parentID, so every
 * navigation property asks the managers again and each deep walk re-queries the subtree. Load
 * fills the fields from a DataRow and Store writes them back, each bracketed by a before and an
 * after dependency check, with the context from the first check passed to the second. Cumulated
 * results, inherited flags and visual paths are derived by recursing up through Parent or down
 * through ChildTestContainers and ChildTestPlans. Delete goes through CoreDelete, which removes
 * descendants before the container's own row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    /// <summary>
    /// The debugger shows the ID and TitleIntelligent, which returns Name.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
    public class TestContainer : DBObjectBase,
        IComparable<TestContainer>, IComparable, ITestResultAware,
        IHierarchy, IPersistentCacheAware, ITitle,
        IDynamicSettingsProvider, IAttachmentAware, ISimpleAttachmentAware,
        IAttributeAware, IDescriptionAware, IOrderPosition,
        IVisualPathProvider, IReportingResultContainerAware,
        IPlannedTestCaseVariantsDeepProvider, IAllowedEnvironmentsProvider
    {
        #region private fields

        /// <summary>
        /// HTML form of the description, possibly holding image folder placeholders that
        /// GetDescription expands on read; in Markdown mode the DescriptionRaw setter derives it
        /// from _descriptionRaw.
        /// </summary>
        private string _description;
        /// <summary>
        /// Markdown source as entered; it can be empty for descriptions stored without one, and
        /// DescriptionRaw then falls back to Description.
        /// </summary>
        private string _descriptionRaw;
        private bool _displayOptionalWebViewColumns;
        /// <summary>
        /// Created on first access by DynamicSettings, as are its User and UserMachine siblings
        /// below, and cloned per instance by CopyFrom.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        private bool _enableBatchFinishTestCases;
        private bool _enableInlineFinishTestCases;
        /// <summary>
        /// Starts as true, so a new container is active; Load passes true for this column as well.
        /// </summary>
        private bool _isActive = true;
        private bool _isArchive;
        private bool _isPackage;
        private string _name;
        private int _orderPosition;
        /// <summary>
        /// Ancestor ID string computed by HierarchyHelper; only RecalculateParentHierarchyIDs, Load
        /// and CopyFrom change it.
        /// </summary>
        private string _parentHierarchyIDs;
        /// <summary>
        /// 0 marks a root container; the inherited-setting walks stop at any value that is not
        /// above 0.
        /// </summary>
        private int _parentID;
        /// <summary>
        /// Semicolon-joined column names; the WebViewColumnsToDisplay property splits and joins
        /// this string.
        /// </summary>
        private string _rawWebViewColumnsToDisplay;
        /// <summary>
        /// Image encoded as PNG and then base64 with line breaks, or null or empty when there is no
        /// image.
        /// </summary>
        private string _imageBase64;
        private string _imageKey;
        /// <summary>
        /// Decimal text of the base64 string's hash code, refreshed whenever Image is set and
        /// cleared to empty when it is set to null.
        /// </summary>
        private string _imageHashCode;
        private bool _bold;
        /// <summary>
        /// Stored inverted, so the default false means the container takes part in result
        /// cumulation.
        /// </summary>
        private bool _doNotParticipateInResultCumulation;

        #endregion

        #region public properties

        

        /// <summary>
        /// Containers count as result-aware even though HasOwnTestResult is false: their result
        /// exists only as a cumulation of their children.
        /// </summary>
        bool ITestResultAware.IsReallyTestResultAware => true;

        /// <summary>
        /// Builds a flag value in which Archive and Package can both be set, giving Archive |
        /// Package, and Normal is added only when neither is. None is only the starting value and
        /// is never returned. Example: IsArchive true and IsPackage false give Archive alone.
        /// </summary>
        public TestContainerTypes TestContainerType
        {
            get
            {
                TestContainerTypes result = TestContainerTypes.None;
                if (IsArchive || IsPackage)
                {
                    if (IsArchive)
                    {
                        result = result | TestContainerTypes.Archive;
                    }

                    if (IsPackage)
                    {
                        result = result | TestContainerTypes.Package;
                    }
                }
                else
                {
                    result = result | TestContainerTypes.Normal;
                }

                return result;
            }
        }

        /// <summary>
        /// Permissions are inherited from the parent container, or from the project for a root
        /// container.
        /// </summary>
        public override IPermittableObject ParentPermittableObject => (IPermittableObject)Parent ?? Project;

        /// <summary>
        /// This container's own plans come first, then each child container's deep list in the
        /// order the manager returns the children. Example: plan P1 here, child B holding P2 and
        /// child C holding P3 give P1, P2, P3.
        /// </summary>
        public TestPlanCollection ChildTestPlansDeepFlat
        {
            get
            {
                TestPlanCollection result = new TestPlanCollection();
                result.AddRange(ChildTestPlans);
                foreach (TestContainer childTestContainer in ChildTestContainers)
                {
                    result.AddRange(childTestContainer.ChildTestPlansDeepFlat);
                }

                return result;
            }
        }

        /// <summary>
        /// Runs of every plan in the deep-flat plan list, in that order; nothing is cached, so each
        /// read walks the whole subtree again.
        /// </summary>
        public TestRunCollection ChildTestRunsDeepFlat
        {
            get
            {
                TestRunCollection result = new TestRunCollection();
                foreach (TestPlan childTestPlan in ChildTestPlansDeepFlat)
                {
                    result.AddRange(childTestPlan.TestRuns);
                }

                return result;
            }
        }

        /// <summary>
        /// Each child is added just before its own descendants, and this container itself is not
        /// included. Example: children B and C, with D under B, give B, D, C.
        /// </summary>
        public TestContainerCollection ChildTestContainersDeepFlat
        {
            get
            {
                TestContainerCollection result = new TestContainerCollection();
                foreach (TestContainer childTestContainer in ChildTestContainers)
                {
                    result.Add(childTestContainer);
                    result.AddRange(childTestContainer.ChildTestContainersDeepFlat);
                }

                return result;
            }
        }

        public override string UserReadableObjectType => Properties.Resources.SR_TestContainer_UserReadableObjectType_TestContainer;

        /// <summary>
        /// The confirmation question embeds Name through the resource format string.
        /// </summary>
        public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            DeleteQueryInfos result = new DeleteQueryInfos();
            result.QuestionToUser = string.Format(Properties.Resources.QueryDeleteTestContainer, Name);
            result.DeleteButtonCaption = Properties.Resources.ButtonDeleteTestContainer;

            return result;
        }

        protected override bool AllowPermissionEntail => true;

        /// <summary>
        /// Also serves as the Type key for the attachment, attribute and persistent cache
        /// interfaces below, and as the cache table passed by Store.
        /// </summary>
        public override string TableName => "TestContainers";

        /// <summary>
        /// Also returned as IHierarchy.HierarchyItemTypeName.
        /// </summary>
        public override string ShortTableName => "TCN";

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestContainer";

        #endregion

        #region public custom properties

        /// <summary>
        /// Title, TitleIntelligent and ElementName all return this value.
        /// </summary>
        public string Name
        {
            get { return _name; }

            set
            {
                _name = value;
            }
        }

        public bool IsActive
        {
            get { return _isActive; }

            set { _isActive = value; }
        }

        public bool IsArchive
        {
            get { return _isArchive; }

            set { _isArchive = value; }
        }

        public bool IsPackage
        {
            get { return _isPackage; }

            set { _isPackage = value; }
        }

        public bool EnableBatchFinishTestCases
        {
            get { return _enableBatchFinishTestCases; }

            set { _enableBatchFinishTestCases = value; }
        }

        /// <summary>
        /// True when this container or any ancestor reached while ParentID is above 0 has the flag
        /// set; a false on this container never overrides a true higher up. Example: root true and
        /// child false give true for the child.
        /// </summary>
        public bool InheritedEnableBatchFinishTestCases { get { return getInheritedEnableBatchFinishTestCases(this); } }

        public bool EnableInlineFinishTestCases
        {
            get { return _enableInlineFinishTestCases; }

            set { _enableInlineFinishTestCases = value; }
        }

        /// <summary>
        /// Same upward OR-walk as the batch flag, over EnableInlineFinishTestCases.
        /// </summary>
        public bool InheritedEnableInlineFinishTestCases { get { return getInheritedEnableInlineFinishTestCases(this); } }

        public bool DisplayOptionalWebViewColumns
        {
            get { return _displayOptionalWebViewColumns; }

            set { _displayOptionalWebViewColumns = value; }
        }

        /// <summary>
        /// Same upward OR-walk, over DisplayOptionalWebViewColumns.
        /// </summary>
        public bool InheritedDisplayOptionalWebViewColumns { get { return getInheritedDisplayOptionalWebViewColumns(this); } }

        public string[] WebViewColumnsToDisplay
        {
            get
            {
                // Splits on ';' and drops empty entries, so "Name;;Status" yields two columns;
                // without stored text an empty array is returned, never null.
                if (!string.IsNullOrEmpty(_rawWebViewColumnsToDisplay))
                {
                    return _rawWebViewColumnsToDisplay.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return Array.Empty<string>();
            }

            set
            {
                // Null clears the list to an empty string; a column name that itself contains ';'
                // comes back as separate entries after the getter's split.
                _rawWebViewColumnsToDisplay = value == null ? string.Empty : string.Join(";", value);
            }
        }

        /// <summary>
        /// This container's columns followed by each ancestor's, nearest ancestor first; duplicates
        /// are kept.
        /// </summary>
        public string[] EffectiveInheritedWebViewColumnsToDisplay
        {
            get { return getEffectiveInheritedWebViewColumnsToDisplay(this); }
        }

        public TestContainer Parent
        {
            get
            {
                // Resolved through the container manager by _parentID on every read rather than
                // held as an object.
                return Project.TestContainerManager.GetTestContainerByID(_parentID);
            }

            set
            {
                // A null or empty parent stores 0, making this a root. Only the field changes;
                // Store or SetAndStoreNewParent writes it to the database.
                _parentID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Raw ID access with no lookup; the Parent setter and the hierarchy code write the same
        /// field.
        /// </summary>
        public int ParentID
        {
            get { return _parentID; }

            set { _parentID = value; }
        }

        /// <summary>
        /// Returns the highest position in the test report or 0 if not existant
        /// </summary>
        public int TemplateHighestRootPlannedTestSuitOrderPosition
        {
            get
            {
                // Takes the MAX order position over suites that belong to no test run and have no
                // parent suite, that is the top-level template suites of this container; the query
                // result is cached under the RunnableTestSuits table.
                return ConvertHelper.ToInt32(Project.DataQuerier.ExecuteValue("SELECT MAX([OrderPosition])" + Environment.NewLine +
                                              "FROM [RunnableTestSuits]" + Environment.NewLine +
                                              "WHERE [TestRunID] IS NULL AND [ParentID] IS NULL" + Environment.NewLine +
                                              "AND [TestContainerID]=" + ID, new DataCacheInformation(new[] { "RunnableTestSuits" })));
            }
        }

        public TestPlanCollection ChildTestPlans
        {
            get
            {
                // Fetched from the plan manager on each read.
                return Project.TestPlanManager.GetChildTestPlans(this);
            }
        }

        public TestContainerCollection ChildTestContainers
        {
            get
            {
                return Project.TestContainerManager.GetChildTestContainers(this);
            }
        }

        /// <summary>
        /// Package children as the container manager selects them.
        /// </summary>
        public TestContainerCollection ChildPackages
        {
            get
            {
                return Project.TestContainerManager.GetChildPackages(this);
            }
        }

        public override IPermittableObject[] ChildPermittableObjects
        {
            get
            {
                // Child containers precede child plans; ChildAttributeAwares, ChildHierarchyItems
                // and ChildTestResultAwares build their lists in the same order.
                List<IPermittableObject> list = new List<IPermittableObject>();
                list.AddRange(ChildTestContainers.ToArray());
                list.AddRange(ChildTestPlans.ToArray());

                return list.ToArray();
            }
        }

        /// <summary>
        /// Fetches the whole child collection just to test its count; the two properties below do
        /// the same.
        /// </summary>
        public bool HasChildTestContainers
        {
            get
            {
                return ChildTestContainers.Count > 0;
            }
        }

        public bool HasChildPackages
        {
            get
            {
                return ChildPackages.Count > 0;
            }
        }

        public bool HasChildTestPlans
        {
            get
            {
                return ChildTestPlans.Count > 0;
            }
        }

        #endregion

        /// <summary>
        /// Allowed-environment settings for this container are read, written and reverted by
        /// AllowedTestEnvironmentHelper.
        /// </summary>
        void IAllowedEnvironmentsProvider.RevertAllowedEnvironmentSettingsToParent()
        {
            AllowedTestEnvironmentHelper.RevertAllowedEnvironmentSettingsToParent(this);
        }

        bool IAllowedEnvironmentsProvider.AllowAll
        {
            get
            {
                return AllowedTestEnvironmentHelper.GetAllowAll(this);
            }

            set
            {
                AllowedTestEnvironmentHelper.SetAllowAll(this, value);
            }
        }

        string[] IAllowedEnvironmentsProvider.AllowedEnvironmentNames
        {
            get
            {
                return AllowedTestEnvironmentHelper.GetAllowedEnvironmentNames(this);
            }

            set
            {
                AllowedTestEnvironmentHelper.SetAllowedEnvironmentNames(this, value);
            }
        }

        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }

        /// <summary>
        /// Resolved by the inheritance helper from this container and its ancestors.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get
            {
                return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
            }
        }

        public AttachmentCollection Attachments
        {
            // Queried from the attachment manager on each read.
            get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
        }

        int ISimpleAttachmentAware.ID
        {
            get
            {
                return ID;
            }
        }

        string ISimpleAttachmentAware.Type
        {
            get
            {
                return TableName;
            }
        }

        #region IAttributeAware Members

        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
        {
            get
            {
                // Stored in the Global dynamic settings as the style ID, with 0 written for null.
                // A change only reaches storage when StoreDefaultAttributeStyleForChildElements or
                // Store flushes the settings.
                return Project.AttributeManager.GetAttributeStyleByID(ConvertHelper.ToInt32(DynamicSettings["DefaultAttributeStyleForChildElements"]));
            }

            set
            {
                DynamicSettings["DefaultAttributeStyleForChildElements"] = value != null ? value.ID : 0;
            }
        }

        /// <summary>
        /// Containers have no alternative style: the getter returns null and the setter discards
        /// the value.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
        {
            get => null;
            set
            {
            }
        }

        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement
        {
            get
            {
                // Comes from the project-wide default for the TestContainers kind, not from this
                // container's own settings.
                return Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestContainers);
            }
        }

        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement
        {
            get { return null; }
        }

        /// <summary>
        /// Flushes the Global settings, which hold the DefaultAttributeStyleForChildElements key
        /// written by the setter above.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            (this as IDynamicSettingsProvider).DynamicSettings.Flush();
        }

        void IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObject(this);
            }
        }

        public AttributeCollection PromotedAttributesDeep
        {
            get
            {
                return Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
            }
        }

        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, field);
        }

        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        IAttributeAware IAttributeAware.ParentAttributeAware
        {
            get
            {
                // A root container hands attribute inheritance to the project.
                TestContainer parent = Parent;
                if (!IsNullOrEmpty(parent))
                {
                    return parent;
                }

                return Project;
            }
        }

        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> list = new List<IAttributeAware>();
                list.AddRange(ChildTestContainers.ToArray());
                list.AddRange(ChildTestPlans.ToArray());

                return list.ToArray();
            }
        }

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get
            {
                return Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);
            }
        }

        int IAttributeAware.ID
        {
            get
            {
                return ID;
            }
        }

        string IAttributeAware.Type
        {
            get
            {
                return TableName;
            }
        }

        AttributeCollection IAttributeAware.Attributes
        {
            get
            {
                return Project.AttributeManager.GetAttributesForObject(this);
            }
        }

        #endregion

        public int CompareTo(object obj)
        {
            // Supports sorting mixed lists: another container goes through
            // CompareTo(TestContainer), a TestPlan makes this container sort first (-1), and
            // anything else counts as equal (0).
            if (obj is not TestContainer)
            {
                return obj is TestPlan ? -1 : 0;
            }

            return CompareTo((TestContainer)obj);
        }

        public int CompareTo(TestContainer other)
        {
            // Orders by OrderPosition, then by ID; the case-insensitive ordinal Name comparison
            // breaks the tie only when both have the same ID. Example: equal positions with IDs 10
            // and 7 give a positive result, so ID 7 sorts first. A null other throws
            // NullReferenceException.
            if (_orderPosition == other._orderPosition)
            {
                if (_id == other._id)
                {
                    return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
                }

                return _id.CompareTo(other._id);
            }
            else
            {
                return _orderPosition.CompareTo(other._orderPosition);
            }
        }

        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            // Built from Description, whose image placeholders are already replaced; tags are
            // stripped first and HTML entities cleaned up afterwards.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        /// <summary>
        /// The inheritance helper decides whether ancestors' descriptions apply; Replace mode
        /// expands image placeholders.
        /// </summary>
        public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.Replace);

        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Tests the inherited description, not this container's own Description.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

        public string Description
        {
            get
            {
                // Returns _description with placeholders expanded in Replace mode. The setter
                // stores the text as given and leaves _descriptionRaw unchanged.
                return GetDescription(ImageExpandMode.Replace);
            }

            set
            {
                _description = value;
            }
        }

        public string DescriptionRaw
        {
            get
            {
                // Outside Markdown mode the HTML Description doubles as the raw text.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                {
                    return Description;
                }

                // Raw descriptions may be missing:
                string result = GetDescriptionRaw(ImageExpandMode.Replace);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                return Description;
            }

            set
            {
                _descriptionRaw = value;

                // In Markdown mode the HTML form is regenerated from the new source, keeping both
                // fields in step; in other modes both fields hold the same text.
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value;
            }
        }

        public string PlainTextDescription => GetPlainTextDescription(ImageExpandMode.Replace);

        public string GetDescription(ImageExpandMode expandImagePaths)
        {
            // Expansion happens only on read; the field keeps its placeholders, so Store writes
            // them unexpanded.
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
        }

        /// <summary>
        /// Checks the stored field without expanding placeholders.
        /// </summary>
        public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                // Settings lookups fall back to the parent container, or to the project for a root
                // container.
                TestContainer parent = Parent;
                if (!IsNullOrEmpty(parent))
                {
                    return parent;
                }

                return Project;
            }
        }


        public IDynamicSettingsProvider RootSettingsProvider => Project;

        /// <summary>
        /// Each of the three settings objects is created once per instance on first access and
        /// bound to this container, in Global, User and Machine mode. Store flushes all three, so
        /// it also creates any that were never read.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => _dynamicSettings ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global);

        public ISettingsArrayAccess DynamicSettingsUser => _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));

        public ISettingsArrayAccess DynamicSettingsUserMachine => _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));

        /// <summary>
        /// Settings are owned by ID and runtime type name, so a new container's settings need the
        /// ID that Store assigns.
        /// </summary>
        int IDynamicSettingsProvider.OwnerID => ID;

        string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

        #region IHierarchy implementation

        /// <summary>
        /// Hierarchy identity is ID plus ShortTableName, and the parent link reads _parentID
        /// directly.
        /// </summary>
        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        int IHierarchy.ParentHierarchyItemID => _parentID;

        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                // Child containers first, then child plans.
                List<IHierarchy> list = new List<IHierarchy>();
                list.AddRange(ChildTestContainers.ToArray());
                list.AddRange(ChildTestPlans.ToArray());

                return list.ToArray();
            }
        }

        IHierarchy IHierarchy.ParentHierarchyItem => Parent;

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        /// <summary>
        /// Public shortcut to the explicit interface implementation below.
        /// </summary>
        public void RecalculateParentHierarchyIDs() => ((IHierarchy)this).RecalculateParentHierarchyIDs();

        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            // Computes the ancestor ID string, keeps it in the field and writes only that column
            // at once with a parameterized UPDATE, so no full Store is needed; the statement is
            // tagged with the TestContainers cache table.
            string IDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = IDs;

            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestContainers] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@IDs", IDs), Project.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation(new[] { "TestContainers" }));
        }

        void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            // A null parent makes this a root with ID 0. Only the ParentID column is written;
            // _parentHierarchyIDs keeps its old value until RecalculateParentHierarchyIDs runs.
            _parentID = parent != null ? parent.HierarchyItemID : 0;
            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestContainers]" + Environment.NewLine +
                          "SET [ParentID]=" + _parentID + Environment.NewLine +
                          "WHERE [ID]=" + ID,
                          new DataCacheInformation(new[] { "TestContainers" }));
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion

        #region IOrderPosition

        public int OrderPosition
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

        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            // Writes only the OrderPosition column from the in-memory value, so OrderPosition must
            // be set before this call.
            Project.DataQuerier.ExecuteNonQuery("UPDATE [TestContainers] SET [OrderPosition]=" + _orderPosition + " WHERE [ID]=" + ID, new DataCacheInformation(new[] { "TestContainers" }));
        }

        #endregion

        #region IPersistentCacheAware

        /// <summary>
        /// Every cache member below delegates to the project's persistent cache manager with this
        /// container as owner, identified by ID and TableName.
        /// </summary>
        int IPersistentCacheAware.ID => ID;

        string IPersistentCacheAware.Type => TableName;

        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

        void IPersistentCacheAware.ClearCache()
        {
            Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
        }

        string IPersistentCacheAware.GetCacheValueString(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);
        }

        int IPersistentCacheAware.GetCacheValueInteger(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);
        }

        long IPersistentCacheAware.GetCacheValueLong(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);
        }

        decimal IPersistentCacheAware.GetCacheValueDecimal(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
        }

        bool IPersistentCacheAware.GetCacheValueBoolean(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
        }

        DateTime IPersistentCacheAware.GetCacheValueDateTime(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);
        }

        void IPersistentCacheAware.SetCacheValueString(string key, string value)
        {
            Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueInteger(string key, int value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueLong(string key, long value)
        {
            Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueBoolean(string key, bool value)
        {
            Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value)
        {
            Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueDateTime(string key, DateTime value)
        {
            Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);
        }

        string[] IPersistentCacheAware.GetCacheValueStringArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
        }

        int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key)
        {
            return Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
        }

        void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
        {
            Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
        }

        void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
        {
            Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
        }

        #endregion

        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseVariantCollection result = new PlannedTestCaseVariantCollection();
            // Nothing is collected when this container opts out of cumulation, unless the request
            // says to ignore cumulation settings.
            if (itemGetInformation.IgnoreTestRunCumulationSettings || DoParticipateInResultCumulation)
            {
                // Plans come flat from the container manager, sharing the request's ad-hoc cache;
                // cancellation is checked before each plan, both on the request's cancelable and
                // on the thread pool.
                foreach (TestPlan childTestPlanDeepFlat in OwningManager.Project.TestContainerManager.GetAllTestPlansDeepFlat(this, itemGetInformation.AdHocCache))
                {
                    CancelHelper.CheckThrowCancel(itemGetInformation.Cancelable);
                    ThreadPoolManager.Instance.CheckWantCancel();
                    TestContainer currentPlanContainer = childTestPlanDeepFlat.TestContainer;
                    // Only the plan's direct container is tested: a plan whose container opts out
                    // is skipped, and a plan with no container is kept. Example: with settings
                    // honoured, a plan inside an opted-out subcontainer contributes no variants.
                    if (currentPlanContainer == null || itemGetInformation.IgnoreTestRunCumulationSettings || currentPlanContainer.DoParticipateInResultCumulation)
                    {
                        result.AddRange(childTestPlanDeepFlat.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
                    }
                }
            }

            return result;
        }

        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            // A new controller is created for each call and collects the result items for this
            // container.
            var controller = new TestResultItemController(Project);
            var result = controller.GetAllPlannedTestCaseVariantResultItemsDeepFlat(this, itemGetInformation, addNotTestedOnesToo);

            return result;
        }

        public string ProjectName => Project.Name;

        /// <summary>
        /// Report header data comes from the project, not from the container.
        /// </summary>
        public string LogoImageBase64 => Project.Settings.ReportSettings.CompanyLogoBase64;

        public int ElementID => ID;

        public string ElementName => Name;

        public string CumulatedResultName
        {
            get
            {
                // Goes through the cache-aware cumulated result; null is returned when that result
                // is null or empty by TestResultCumulationInfoHelper.
                var result = (this as ITestResultAware).GetCumulatedTestResult(null);
                if (!TestResultCumulationInfoHelper.IsNullOrEmpty(result))
                {
                    return result.TestResult.Name;
                }

                return null;
            }
        }

        int ITestResultAware.ParentTestResultID => _parentID;

        ITestResultAware ITestResultAware.ParentTestResultAware => Parent;

        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                List<ITestResultAware> list = new List<ITestResultAware>();
                list.AddRange(ChildTestContainers.ToArray());
                list.AddRange(ChildTestPlans.ToArray());

                return list.ToArray();
            }
        }

        /// <summary>
        /// Containers have no result of their own; every result here is derived from children.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;

        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            // An opted-out container reports an empty result instead of consulting the cache-aware
            // controller.
            if (!DoParticipateInResultCumulation)
            {
                return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
            }

            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }

        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            // Recomputes without the cache by asking each child for its own live result, so the
            // whole subtree is evaluated on each call.
            if (!DoParticipateInResultCumulation)
            {
                return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
            }

            TestContainerCollection childTestContainers = ChildTestContainers;
            TestPlanCollection childTestPlans = ChildTestPlans;

            // A container with no children gives the empty result, not the null seed used below.
            if (childTestContainers.Count <= 0 && childTestPlans.Count <= 0)
            {
                return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
            }

            // The seed is the null result; plans are merged first, then containers, each child's
            // IsRelevantForParent passed to the merge along with a label naming this container.
            TestResultCumulationInfo childResult = TestResultCumulationInfo.Create(TestResult.GetNull(Project));
            childResult = childTestPlans.Cast<ITestResultAware>()
                .Aggregate(childResult, (current, plan) => TestResultMergeController.MergeTestResults(Project, current, plan.GetLiveCalculatedCumulatedTestResult(userState), plan.IsRelevantForParent, $"Test container {ID} '{Name}'."));

            childResult = childTestContainers
                .Aggregate(childResult, (current, container) => TestResultMergeController.MergeTestResults(Project, current, ((ITestResultAware)container).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)container).IsRelevantForParent, $"Test container {ID} '{Name}'."));

            // The merged result goes through CheckTransformNullEmpty before it is returned.
            return TestResultController.CheckTransformNullEmpty(Project, childResult);
        }

        void ITestResultAware.InvalidateCachedCumulatedTestResult()
        {
            // Cached cumulated results for this container are kept and cleared by
            // TestResultController.
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        void ITestResultAware.SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult()
        {
            return TestResultController.GetCachedCumulatedTestResult(this);
        }

        IsResultToAddRelevantForParent ITestResultAware.IsRelevantForParent
        {
            get
            {
                // Parents leave out an opted-out container's result (No); otherwise it counts
                // (Yes).
                if (!DoParticipateInResultCumulation)
                {
                    return IsResultToAddRelevantForParent.No;
                }

                return IsResultToAddRelevantForParent.Yes;
            }
        }

        public string Title
        {
            // Title is an alias for Name in both directions.
            get => Name;
            set => Name = value;
        }

        public string TitleIntelligent => Name;

        public string FullVisualPath
        {
            get
            {
                // Built recursively from the root down: each level joins the parent's path, the
                // separator and Name with spaces, so parent path Root and name Child give Root,
                // separator, Child. A root container yields its Name alone, trimmed.
                TestContainer parent = Parent;
                if (parent == null)
                {
                    Project project = null;
                    return $"{(project == null ? string.Empty : project.FullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
                }

                return $"{parent.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {Name}";
            }
        }

        public string FullVisualParentPath
        {
            get
            {
                // Parent's full path, or empty for a root container.
                TestContainer parent = Parent;
                if (parent != null)
                {
                    return parent.FullVisualPath;
                }

                return string.Empty;
            }
        }

        public string NumberedFullVisualPath
        {
            get
            {
                // Same construction as FullVisualPath, recursing through each parent's
                // NumberedFullVisualPath.
                TestContainer parent = Parent;
                if (parent == null)
                {
                    Project project = null;
                    return $"{(project == null ? string.Empty : project.NumberedFullVisualPath)} {(project == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
                }

                return $"{parent.NumberedFullVisualPath} {VisualPathHelper.VisualPathSeparator} {Name}";
            }
        }

        #region IParentChildExtendedPropertyGridAware Members

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            // Adds the raw ParentID after the base class entries.
            base.AddToPropertyGrid(grid);
            grid[Properties.Resources.SR_AddToPropertyGrid_ParentID] = _parentID;
        }

        #endregion

        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseCollection result = new PlannedTestCaseCollection();
            // Only this container's participation is checked; descendants are walked regardless,
            // unlike the variant collection, which checks each plan's container.
            if (itemGetInformation.IgnoreTestRunCumulationSettings || DoParticipateInResultCumulation)
            {
                doGetAllPlannedTestCasesDeepFlat(itemGetInformation, result, this);
            }

            return result;
        }

        static private void doGetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation, List<PlannedTestCase> result, TestContainer container)
        {
            // Depth-first: this container's plans, then each child container in turn, all appended
            // to the shared result list.
            foreach (TestPlan testPlan in container.ChildTestPlans)
            {
                result.AddRange(testPlan.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
            }

            foreach (TestContainer child in container.ChildTestContainers)
            {
                doGetAllPlannedTestCasesDeepFlat(itemGetInformation, result, child);
            }
        }

        /// <summary>
        /// Empty when there is no image; set together with the image data.
        /// </summary>
        public string ImageHashCode => _imageHashCode;

        public Image Image
        {
            get
            {
                // A null or empty base64 string means no image.
                if (string.IsNullOrEmpty(_imageBase64))
                {
                    return null;
                }

                // The stream stays open for the lifetime of the returned image, and a new image is
                // decoded on every read.
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(_imageBase64));
                Image img = Image.FromStream(stream);

                return img;
            }
            set
            {
                // Null clears both the image data and its hash.
                if (value == null)
                {
                    _imageBase64 = null;
                    _imageHashCode = string.Empty;
                    return;
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    // Always stored as PNG, whatever the source format.
                    value.Save(stream, ImageFormat.Png);

                    // Save leaves the position at the end of the stream; without rewinding, Read
                    // would return no bytes.
                    stream.Seek(0, SeekOrigin.Begin);
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    // InsertLineBreaks breaks the text every 76 characters; FromBase64String in
                    // the getter accepts the line breaks.
                    _imageBase64 = Convert.ToBase64String(buffer, 0, buffer.Length, Base64FormattingOptions.InsertLineBreaks);
                    calcImageHashCode();
                }
            }
        }

        private void calcImageHashCode()
        {
            // The hash is the decimal text of the base64 string's GetHashCode, or empty when there
            // is no image.
            _imageHashCode = string.IsNullOrEmpty(_imageBase64) ? string.Empty : _imageBase64.GetHashCode().ToString();
        }

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }

            set
            {
                _imageKey = value;
            }
        }

        /// <summary>
        /// Same value as ImageKey.
        /// </summary>
        public string ImageKeyIntelligent => ImageKey;

        public bool Bold
        {
            get
            {
                return _bold;
            }

            set
            {
                _bold = value;
            }
        }

        bool IHierarchy.DoParticipateInResultCumulation => DoParticipateInResultCumulation;

        public bool DoParticipateInResultCumulation
        {
            get
            {
                // Inverts the stored opt-out flag in both directions.
                return !_doNotParticipateInResultCumulation;
            }

            set
            {
                _doNotParticipateInResultCumulation = !value;
            }
        }

        #region methods

        public override void Load(DataRow row)
        {
            // The BeforeLoad check runs before any field changes; its context is handed to the
            // AfterLoad check at the end.
            DependencyCheckContext ownCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

            // Base fields, ID among them, are read before the container's own columns.
            base.Load(row);

            DBHelper.ReadField(out _parentID, row["ParentID"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _name, row["Name"]);
            // Passes true here, the same value the field starts with.
            DBHelper.ReadField(out _isActive, row["IsActive"], true);
            DBHelper.ReadField(out _isArchive, row["IsArchive"]);
            DBHelper.ReadField(out _isPackage, row["IsPackage"]);
            DBHelper.ReadField(out _enableBatchFinishTestCases, row["EnableBatchFinishTestCases"]);
            DBHelper.ReadField(out _enableInlineFinishTestCases, row["EnableInlineFinishTestCases"]);
            DBHelper.ReadField(out _displayOptionalWebViewColumns, row["DisplayOptionalWebViewColumns"]);
            DBHelper.ReadField(out _rawWebViewColumnsToDisplay, row["WebViewColumnsToDisplay"]);
            DBHelper.ReadField(out _imageBase64, row["ImageBase64"]);
            DBHelper.ReadField(out _imageKey, row["ImageKey"]);
            DBHelper.ReadField(out _imageHashCode, row["ImageHashCode"]);
            DBHelper.ReadField(out _bold, row["Bold"]);
            DBHelper.ReadField(out _doNotParticipateInResultCumulation, row["DoNotParticipateInResultCumulation"]);

            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, ownCheckContext);
        }

        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            // Fills a row for the updater after the base class writes its columns; Description is
            // stored with its placeholders, not expanded.
            base.Store(row, storeOptions);

            row["OrderPosition"] = DBHelper.WriteField(OrderPosition);
            // ParentID and ParentHierarchyIDs pass a NullBehaviour, unlike the other columns, so
            // their empty values are written differently.
            row["ParentID"] = DBHelper.WriteField(_parentID, NullBehaviour.DBNull);
            row["Name"] = DBHelper.WriteField(_name);
            row["IsActive"] = DBHelper.WriteField(_isActive);
            row["IsArchive"] = DBHelper.WriteField(_isArchive);
            row["IsPackage"] = DBHelper.WriteField(_isPackage);
            row["EnableBatchFinishTestCases"] = DBHelper.WriteField(_enableBatchFinishTestCases);
            row["EnableInlineFinishTestCases"] = DBHelper.WriteField(_enableInlineFinishTestCases);
            row["DisplayOptionalWebViewColumns"] = DBHelper.WriteField(_displayOptionalWebViewColumns);
            row["WebViewColumnsToDisplay"] = DBHelper.WriteField(_rawWebViewColumnsToDisplay);
            row["ImageBase64"] = DBHelper.WriteField(_imageBase64);
            row["ImageKey"] = DBHelper.WriteField(_imageKey);
            row["ImageHashCode"] = DBHelper.WriteField(_imageHashCode);
            row["Bold"] = DBHelper.WriteField(_bold);
            row["DoNotParticipateInResultCumulation"] = DBHelper.WriteField(_doNotParticipateInResultCumulation);

            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DefaultValue);
        }

        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            // The BeforeStore check runs first and its context is passed to the AfterStore check
            // at the end.
            DependencyCheckContext persistentCheckCache = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // Selecting by ID returns the existing row, or none for a container that was never
                // stored.
                updater.Open(new DataCacheInformation(new[] { TableName }), "SELECT * FROM [TestContainers] WHERE [ID]=" + ID, Project.DataQuerier.CreateParameterCollection());

                // Reuses the selected row or adds a new one, so the same path serves insert and
                // update.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // _id is passed by reference, so a new container receives its database ID here.
                updater.Update(ref _id, TableName);
            }

            // Base store and the settings flushes come after the row update, so settings are
            // written under the ID just assigned.
            base.Store(storeOptions);

            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, persistentCheckCache);
        }

        private bool getInheritedEnableBatchFinishTestCases(TestContainer container)
        {
            // Recursive OR up the parent chain; recursion stops at the first true or at a
            // container whose ParentID is 0 or less.
            if (container.EnableBatchFinishTestCases)
            {
                return true;
            }

            if (container.ParentID > 0)
            {
                return getInheritedEnableBatchFinishTestCases(container.Parent);
            }

            return false;
        }
        private bool getInheritedEnableInlineFinishTestCases(TestContainer container)
        {
            // Same walk as the batch flag, for the inline flag.
            if (container.EnableInlineFinishTestCases)
            {
                return true;
            }

            if (container.ParentID > 0)
            {
                return getInheritedEnableInlineFinishTestCases(container.Parent);
            }

            return false;
        }

        private bool getInheritedDisplayOptionalWebViewColumns(TestContainer container)
        {
            // Same walk, for the optional web view columns flag.
            if (container.DisplayOptionalWebViewColumns)
            {
                return true;
            }

            if (container.ParentID > 0)
            {
                return getInheritedDisplayOptionalWebViewColumns(container.Parent);
            }

            return false;
        }

        private string[] getEffectiveInheritedWebViewColumnsToDisplay(TestContainer container)
        {
            // Own columns first, then the parent's effective list, so entries run toward the root.
            // Example: own A, parent B and grandparent A give A, B, A.
            List<string> result = new List<string>();

            if (container.WebViewColumnsToDisplay != null)
            {
                result.AddRange(container.WebViewColumnsToDisplay);
            }

            if (container.ParentID > 0)
            {
                result.AddRange(getEffectiveInheritedWebViewColumnsToDisplay(container.Parent));
            }

            return result.ToArray();
        }

        public override void Reload()
        {
            // An empty object has no row to reload.
            if (IsEmpty)
            {
                return;
            }

            // Reads the current row inside DataAccessProtector; when no row exists the fields keep
            // their values.
            DataAccessProtector.Protect(Project, new Action(() =>
                                                {
                                                    DataRow row = Project.TestContainerManager.GetTestContainerByIDCore(ID);
                                                    if (row != null)
                                                    {
                                                        Load(row);
                                                    }
                                                }));
        }


        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            // Base fields are copied before the container's own.
            base.CopyFrom(source, attributeMaterialization);

            // A source of another type throws InvalidCastException here.
            TestContainer src = (TestContainer)source;
            // Every persisted field is copied, and the three settings objects are copied and bound
            // to this container rather than shared with the source.
            _description = src._description;
            _descriptionRaw = src._descriptionRaw;
            _name = src._name;
            _parentID = src._parentID;
            _orderPosition = src._orderPosition;
            _parentHierarchyIDs = src._parentHierarchyIDs;
            _isActive = src._isActive;
            _isArchive = src._isArchive;
            _isPackage = src._isPackage;
            _enableBatchFinishTestCases = src._enableBatchFinishTestCases;
            _enableInlineFinishTestCases = src._enableInlineFinishTestCases;
            _displayOptionalWebViewColumns = src._displayOptionalWebViewColumns;
            _rawWebViewColumnsToDisplay = src._rawWebViewColumnsToDisplay;
            _imageBase64 = src._imageBase64;
            _imageKey = src._imageKey;
            _imageHashCode = src._imageHashCode;
            _bold = src._bold;
            _doNotParticipateInResultCumulation = src._doNotParticipateInResultCumulation;
            _dynamicSettings = (src._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUser = (src._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUserMachine = (src._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

            // Inline images referenced by the copied description are copied for this container,
            // and the description returned by the controller replaces the copied one.
            _description = InlineImageCopyController.CopyInlineImages(source, this, _description, InlineImageCopyController.RenameKind.Auto);
        }

        public override void Delete()
        {
            // The deletion runs inside an import guard that is committed only after every step
            // succeeds; a null guard skips the commit.
            using (var importGuard = TestRun.BeginDeletionWithImportGuard(Project))
            {
                DependencyCheckContext persistentCheckCache = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

                // CoreDelete(true) removes child containers, plans and this row before the base
                // class deletion runs.
                CoreDelete(true);

                base.Delete();

                Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, persistentCheckCache);
                importGuard?.Commit();
            }
        }

        public void CoreDelete(bool deleteChildTestContainers)
        {
            // Opens its own guard, so when called from Delete the two guards nest.
            using (var importGuard = TestRun.BeginDeletionWithImportGuard(Project))
            {
                // Every run under this container is checked for vendor import before anything is
                // deleted.
                ChildTestRunsDeepFlat.EnsureNoneVendorImported();

                if (deleteChildTestContainers)
                {
                    foreach (TestContainer childTestContainer in ChildTestContainers)
                    {
                        // Each child's Delete runs its own dependency checks and recursion.
                        childTestContainer.Delete();
                    }
                }

                // Computed after child containers are handled; with deleteChildTestContainers
                // false it still includes plans inside child containers, since the list is deep.
                foreach (TestPlan childTestPlan in ChildTestPlansDeepFlat)
                {
                    childTestPlan.Delete();
                }

                // The container's own row is removed last, after its children and plans.
                Project.DataQuerier.ExecuteNonQuery("DELETE FROM [TestContainers] WHERE [ID]=" + ID, new DataCacheInformation(new[] { "TestContainers" }));
                importGuard?.Commit();
            }
        }

        #endregion
    }
}
