/*
 * Models one persisted test plan, stored as a row of the TestPlans table and placed under a
 * TestContainer. Load and Store map its fields to that row, and each of Load, Store and Delete
 * runs a dependency check before and after its work, passing the before-context to the
 * after-check. Most queries go through Project managers and are not cached here: template planned
 * test units and cases, test runs, test environments, attachments, attributes and cached values.
 * Test results are not stored on the plan. They are cumulated from its test environments or
 * children. Description and settings are kept in memory until Store writes them, while hierarchy
 * IDs, parent and order position have their own methods that update one column directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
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
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Collections;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// The parent is found only through _testContainerID. The TestContainer it resolves to is used
    /// as the parent for permissions, attributes, hierarchy and test results. Settings also fall
    /// back to it, or to the Project when there is none.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
    public class TestPlan : DBObjectBase, IComparable<TestPlan>, IComparable, ITestResultAware, IHierarchy, IPersistentCacheAware, ITitle, IDynamicSettingsProvider, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, IDescriptionAware, IOrderPosition, IVisualPathProvider, IReportingResultContainerAware, IPlannedTestCaseVariantsDeepProvider, IAllowedEnvironmentsProvider
    {
        #region Private Properties

        /// <summary>
        /// Created lazily by the DynamicSettings property, in Global mode. Store flushes it, and
        /// CopyFrom clones it from the source or leaves it null.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        /// <summary>
        /// Created lazily by DynamicSettingsUser in User mode, and flushed by Store together with
        /// the other two settings stores.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUser;
        /// <summary>
        /// Created lazily by DynamicSettingsUserMachine in Machine mode, and flushed by Store like
        /// the other two.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUserMachine;

        /// <summary>
        /// HTML form of the description. In Markdown editor mode, the DescriptionRaw setter fills
        /// it by converting the raw text. Otherwise it holds the same text as _descriptionRaw.
        /// </summary>
        private string _description;
        /// <summary>
        /// Text as entered through DescriptionRaw. In Markdown mode this is the Markdown source
        /// that _description is derived from.
        /// </summary>
        private string _descriptionRaw;
        private string _name;
        /// <summary>
        /// Primary sort key in CompareTo. The setter changes only memory, and StoreOrderPosition or
        /// Store persist it.
        /// </summary>
        private int _orderPosition;
        /// <summary>
        /// Cached result of HierarchyHelper.RecalculateParentHierarchyIDs. It is read from the row
        /// in Load and refreshed by RecalculateParentHierarchyIDs.
        /// </summary>
        private string _parentHierarchyIDs;
        /// <summary>
        /// Zero stands for no container: the TestContainer setter and SetAndStoreNewParent both
        /// write 0 when given null. Store writes it with NullBehaviour.DBNullIfNullOrEmpty.
        /// </summary>
        private int _testContainerID;

        #endregion

        #region ITestResultAware Members

        /// <summary>
        /// The plan takes part in result handling even though HasOwnTestResult is false, because
        /// its result is always derived from children.
        /// </summary>
        bool ITestResultAware.IsReallyTestResultAware => true;

        #endregion

        /// <summary>
        /// Permission checks inherit from the container that _testContainerID resolves to.
        /// </summary>
        public override IPermittableObject ParentPermittableObject => TestContainer;

        #region DBObjectBase Members

        public override string UserReadableObjectType => Resources.SR_TestPlan_UserReadableObjectType_TestPlan;

        /// <summary>
        /// The prompt text is the QueryDeleteTestPlan resource with the current Name inserted
        /// through string.Format.
        /// </summary>
        public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            DeleteQueryInfos deleteQueryInfos = new DeleteQueryInfos();
            deleteQueryInfos.QuestionToUser = string.Format(Resources.QueryDeleteTestPlan, Name);
            deleteQueryInfos.DeleteButtonCaption = Resources.ButtonDeleteTestPlan;
            return deleteQueryInfos;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A new tree is built and filled by PlannedTestUnitController on every read, so each
        /// access queries again.
        /// </summary>
        public ITree<PlannedTestUnitOrCaseHolder> TemplateChildItems
        {
            get
            {
                ITree<PlannedTestUnitOrCaseHolder> res = NodeTree<PlannedTestUnitOrCaseHolder>.NewTree();
                PlannedTestUnitController.DoGetChildItems(this, default, res, null, null);
                return res;
            }
        }

        /// <summary>
        /// Returns the first deeply contained PlannedTestCase in this TestPlan.
        /// </summary>
        public PlannedTestCase TemplateFirstPlannedTestCase
        {
            get
            {
                // The whole deep flat list is built just to take its first element, so this costs
                // as much as TemplateAllPlannedTestCasesDeepFlat.
                PlannedTestCaseCollection plannedTestCases = TemplateAllPlannedTestCasesDeepFlat;
                if (plannedTestCases.Count > 0)
                    return plannedTestCases[0];
                return null;
            }
        }

        /// <summary>
        /// Returns a collection of all deeply contained PlannedTestCases in this TestPlan.
        /// </summary>
        public PlannedTestCaseCollection TemplateAllPlannedTestCasesDeepFlat
        {
            get
            {
                // A new collection on every read; cases are appended root unit by root unit, in
                // the order TemplateRootPlannedTestUnits returns them.
                PlannedTestCaseCollection plannedTestCases = new PlannedTestCaseCollection();

                foreach (PlannedTestUnit plannedTestUnit in TemplateRootPlannedTestUnits)
                {
                    PlannedTestUnitController.DoGetAllPlannedTestCasesDeepFlat(plannedTestUnit, plannedTestCases);
                }

                return plannedTestCases;
            }
        }

        /// <summary>
        /// Returns a collection of all deeply contained PlannedTestUnits in this TestPlan.
        /// </summary>
        public PlannedTestUnitCollection TemplateAllPlannedTestUnitsDeepFlat
        {
            get
            {
                // The result is rebuilt on every read, and the root units themselves are included.
                PlannedTestUnitCollection plannedTestUnits = new PlannedTestUnitCollection();

                foreach (PlannedTestUnit plannedTestUnit in TemplateRootPlannedTestUnits)
                {
                    // The root unit is added here, ahead of whatever the controller appends for
                    // it, so each root appears before its subtree in the flat list.
                    plannedTestUnits.Add(plannedTestUnit);
                    PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(plannedTestUnit, plannedTestUnits);
                }

                return plannedTestUnits;
            }
        }

        /// <summary>
        /// Returns the root PlannedTestUnit, i.e. the PlannedTestSuits that are directy
        /// contained in this TestPlan (i.e., without TestRun in between).
        /// </summary>
        public PlannedTestUnitCollection TemplateRootPlannedTestUnits
        {
            // Each read asks the test run manager again; nothing is held on the plan.
            get { return Project.TestRunManager.GetRootTemplatePlannedTestSuits(this); }
        }

        /// <summary>
        /// Determines if this TestPlan has a TemplateRootPlannedTestUnit list.
        /// </summary>
        public bool TemplateHasChildren
        {
            // Loads the full root unit collection only to count it.
            get { return TemplateRootPlannedTestUnits.Count > 0; }
        }

        /// <summary>
        /// Returns a collection of all deeply contained Templates PlannedTestSuits in this TestPlan.
        /// </summary>
        public PlannedTestUnitCollection TemplateAllPlannedTestUnits
        {
            get { return Project.TestRunManager.GetAllTemplatePlannedTestSuits(this); }
        }

        /// <summary>
        /// Returns a collection of all deeply contained Templates PlannedTestCases in this TestPlan.
        /// </summary>
        public PlannedTestCaseCollection TemplateAllPlannedTestCases
        {
            get { return Project.TestRunManager.GetAllTemplatePlannedTestCases(this); }
        }

        /// <summary>
        /// Gets the TestEnvironments of this TestPlan.
        /// </summary>
        public TestEnvironmentCollection TestEnvironments
        {
            get { return Project.TestEnvironmentManager.GetAllTestEnvironments(this); }
        }

        /// <summary>
        /// Gets/Sets the TestContainerID referenced by this object.
        /// </summary>
        public TestContainer TestContainer
        {
            // Resolved by ID on every read. With no container, the ID passed is 0.
            get { return Project.TestContainerManager.GetTestContainerByID(_testContainerID); }
            // Assigning null stores 0, which is the same value SetAndStoreNewParent uses for no
            // parent.
            set { _testContainerID = value == null ? 0 : value.ID; }
        }

        /// <summary>
        /// Gets the name of the database table associated with this class.
        /// </summary>
        public override string TableName
        {
            // This name is also the owner type key passed by the attachment, attribute and
            // persistent cache members below.
            get { return "TestPlans"; }
        }

        /// <summary>
        /// Gets the short name of the database table associated with this class.
        /// </summary>
        public override string ShortTableName
        {
            // Used as the hierarchy item type name in IHierarchy.HierarchyItemTypeName.
            get { return "TP"; }
        }

        /// <summary>
        /// Returns the inline image folder path of this DBObjectBase relative to the Project.InlineImagesFolderPath.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestPlan";
        /// <summary>
        /// Gets/Sets the Name property of the TestPlan.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets the TestRunCollection from this TestPlan.
        /// </summary>
        public TestRunCollection TestRuns => Project.TestRunManager.GetAllTestRuns(this);

        /// <summary>
        /// Returns the highest order position of a root TemplatePlannedTestSuit.
        /// </summary>
        public int TemplateHighestRootPlannedTestSuitOrderPosition
        {
            get
            {
                // Template root suites are RunnableTestSuits rows with no TestRunID and no
                // ParentID for this plan's ID. When none match, MAX yields NULL, and the result is
                // whatever ConvertHelper.ToInt32 makes of that.
                return ConvertHelper.ToInt32(
                    Project.DataQuerier.ExecuteValue(
                        $@"SELECT MAX([OrderPosition])
                            FROM [RunnableTestSuits]
                            WHERE [TestRunID] IS NULL AND [ParentID] IS NULL
                            AND [TestPlanID]={ID}", new DataCacheInformation("RunnableTestSuits")));
            }
        }

        /// <summary>
        /// Determines if this TestPlan has root template PlannedTestUnits.
        /// </summary>
        public bool HasTemplateRootPlannedTestUnits => TemplateRootPlannedTestUnits.Count > 0;

        /// <summary>
        /// Determines if this TestPlan has TestRuns.
        /// </summary>
        public bool HasTestRuns => TestRuns.Count > 0;

        #endregion

        #region IAllowedEnvironmentsProvider Members

        /// <summary>
        /// Delegates to AllowedTestEnvironmentHelper, which holds the allowed-environment logic for
        /// every provider.
        /// </summary>
        void IAllowedEnvironmentsProvider.RevertAllowedEnvironmentSettingsToParent() =>
            AllowedTestEnvironmentHelper.RevertAllowedEnvironmentSettingsToParent(this);

        /// <summary>
        /// AllowAll is read and written through the helper with this plan as the provider.
        /// </summary>
        bool IAllowedEnvironmentsProvider.AllowAll
        {
            get => AllowedTestEnvironmentHelper.GetAllowAll(this);
            set => AllowedTestEnvironmentHelper.SetAllowAll(this, value);
        }
        string[] IAllowedEnvironmentsProvider.AllowedEnvironmentNames
        {
            get => AllowedTestEnvironmentHelper.GetAllowedEnvironmentNames(this);
            set => AllowedTestEnvironmentHelper.SetAllowedEnvironmentNames(this, value);
        }

        /// <summary>
        /// Public twin of the explicit interface property. Both call the same helper methods, so
        /// they always see the same value.
        /// </summary>
        public string[] AllowedEnvironmentNames
        {
            get => AllowedTestEnvironmentHelper.GetAllowedEnvironmentNames(this);
            set => AllowedTestEnvironmentHelper.SetAllowedEnvironmentNames(this, value);
        }

        #endregion

        #region IAttachmentAware Members

        /// <summary>
        /// Removes every attachment whose owner is this plan.
        /// </summary>
        void IAttachmentAware.DeleteAllAttachments()
        {
            AttachmentManager.DeleteAllAttachments(this);
        }

        #endregion

        /// <summary>
        /// Gets the Attachments for this object.
        /// </summary>
        public AttachmentCollection Attachments => Project.AttachmentManager.GetAttachmentsForObject(this);

        /// <summary>
        /// Cumulates inherited attachments and attachments on this level.
        /// </summary>
        public AttachmentCollection EffectiveInheritedAttachments =>
            DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);

        /// <summary>
        /// Attachments are keyed by this ID together with Type (the table name).
        /// </summary>
        int ISimpleAttachmentAware.ID => ID;

        string ISimpleAttachmentAware.Type => TableName;

        #region IAttributeAware Members

        /// <summary>
        /// The style is kept as an ID in the Global dynamic settings under the key
        /// "DefaultAttributeStyleForChildElements". The getter resolves that ID back through the
        /// AttributeManager.
        /// </summary>
        AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
        {
            get
            {
                return Project.AttributeManager.GetAttributeStyleByID(
                    ConvertHelper.ToInt32(DynamicSettings["DefaultAttributeStyleForChildElements"]));
            }
            set
            {
                // Null is stored as 0. The change stays in the settings store until
                // StoreDefaultAttributeStyleForChildElements or Store flushes it.
                DynamicSettings["DefaultAttributeStyleForChildElements"] = value == null ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Test plans have no alternative style: the getter always returns null and the setter
        /// discards the value.
        /// </summary>
        AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
        {
            get => null;
            set { }
        }

        /// <summary>
        /// Comes from the project-wide settings for test plans, not from this plan's own dynamic
        /// settings.
        /// </summary>
        AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement => Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestPlans);

        AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

        /// <summary>
        /// Writes any pending Global dynamic settings of this plan, including the style ID set
        /// above.
        /// </summary>
        void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
        {
            DynamicSettings.Flush();
        }

        void IAttributeAware.DeleteAllAttributes()
        {
            Project.AttributeManager.DeleteAllAttributes(this);
        }

        #endregion

        /// <summary>
        /// Promoted attributes of this object only. PromotedAttributesDeep below asks the manager
        /// for the deep variant.
        /// </summary>
        AttributeCollection IAttributeAware.PromotedAttributes => Project.AttributeManager.GetPromotedAttributesForObject(this);

        public AttributeCollection PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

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

        /// <summary>
        /// Attribute inheritance goes up to the container and, through ChildAttributeAwares, down
        /// to the test runs.
        /// </summary>
        IAttributeAware IAttributeAware.ParentAttributeAware => TestContainer;

        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                // Test runs are the only attribute children, so the list holds exactly the plan's
                // current test runs.
                List<IAttributeAware> list = new List<IAttributeAware>();
                list.AddRange(TestRuns.ToArray());
                return list.ToArray();
            }
        }

        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes => Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

        int IAttributeAware.ID => ID;

        string IAttributeAware.Type => TableName;

        AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);

        #region IComparable<TestPlan> Members

        /// <summary>
        /// Another TestPlan is compared with the typed overload. A TestContainer makes this plan
        /// sort after it (returns 1), and any other object, including null, counts as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TestPlan tp) return CompareTo(tp);
            if (obj is TestContainer) return 1;
            return 0;
        }

        /// <summary>
        /// Plans are ordered by OrderPosition, then by ID, then by name ignoring case. For example,
        /// positions 2 and 5 sort by position. With both at 3 and IDs 10 and 7, ID 7 comes first.
        /// Names are compared only when both position and ID match.
        /// </summary>
        public int CompareTo(TestPlan other)
        {
            if (_orderPosition == other._orderPosition)
            {
                if (_id == other._id)
                    return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
                return _id.CompareTo(other._id);
            }

            return _orderPosition.CompareTo(other._orderPosition);
        }

        #endregion

        #region IDescriptionAware Members

        /// <summary>
        /// The getter expands image folder placeholders in Server mode. The setter stores the text
        /// unchanged, without touching _descriptionRaw.
        /// </summary>
        public string Description
        {
            get => this.GetDescription(ImageExpandMode.Server);
            set => _description = value;
        }

        public string DescriptionRaw
        {
            get
            {
#pragma warning disable CS0618
                // In any editor mode other than Markdown, the raw view is just the expanded HTML
                // description.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                    return Description;
                // Markdown mode: prefer DescriptionRaw; fall back to the HTML Description.
                var raw = GetDescriptionRaw(ImageExpandMode.Server);
                return string.IsNullOrEmpty(raw) ? Description : raw;
#pragma warning restore CS0618
            }
            set
            {
                _descriptionRaw = value;
#pragma warning disable CS0618
                // Setting the raw text keeps both fields in step. In Markdown mode the HTML is
                // regenerated from it; otherwise the same text goes into both fields.
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
#pragma warning restore CS0618
            }
        }

        #endregion

        #region IReportingResultContainerAware Members
        /// <summary>
        /// Gets a textual representation of the underlying data in the format of Plain Text.
        /// </summary>
        public string PlainTextDescription => this.GetPlainTextDescription(ImageExpandMode.Server);
        /// <summary>
        /// Strips tags from Description, which is always expanded in Server mode, and then decodes
        /// HTML entities. The expandImagePaths argument is not read in this body.
        /// </summary>
        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
#pragma warning disable CS0618
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(this.Description));
#pragma warning restore CS0618
        }

        /// <summary>
        /// Returns the description with a "cumulation" of all inherited descriptions.
        /// </summary>
        public string EffectiveInheritedDescription => this.GetEffectiveInheritedDescription(ImageExpandMode.Server);

        /// <summary>
        /// Returns the description with a "cumulation" of all inherited descriptions.
        /// </summary>
        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths) =>
            DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);

        /// <summary>
        /// Determines whether the cumulated inherited description is empty.
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

        /// <summary>
        /// Replaces image folder placeholders in the stored HTML according to the requested mode.
        /// </summary>
        public string GetDescription(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        /// <summary>
        /// Applies the same placeholder expansion as GetDescription, but to the raw text field.
        /// </summary>
        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
        }

        /// <summary>
        /// Tests the stored HTML as it is, without placeholder expansion. The raw field is not
        /// consulted.
        /// </summary>
        public bool IsDescriptionEmpty
        {
            get
            {
#pragma warning disable CS0618
                return SybeNixHtmlHelper.IsHtmlEmpty(_description);
#pragma warning restore CS0618
            }
        }

        #endregion

        #region IDynamicSettingsProvider Members

        /// <summary>
        /// Settings inherit from the container. If IsNullOrEmpty reports the container as missing,
        /// they inherit directly from the Project.
        /// </summary>
        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                TestContainer tc = TestContainer;
                if (IsNullOrEmpty(tc))
                    return Project;
                return tc;
            }
        }

        /// <summary>
        /// Returns the root Project.
        /// </summary>
        public IDynamicSettingsProvider RootSettingsProvider => Project;

        /// <summary>
        /// Gets/Sets the ISettingsArrayAccess property which allows access to dynamic setting properties
        /// of this object. Changes to this interface are committed with Commit().
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => _dynamicSettings ?? (_dynamicSettings = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

        /// <summary>
        /// Gets/Sets the ISettingsArrayAccess property which allows access to dynamic setting properties
        /// of this object. Changes to this interface are committed with Commit().
        /// </summary>
        public ISettingsArrayAccess DynamicSettingsUser => _dynamicSettingsUser ?? (_dynamicSettingsUser = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));

        /// <summary>
        /// Gets/Sets the ISettingsArrayAccess property which allows access to dynamic setting properties
        /// of this object. Changes to this interface are committed with Commit().
        /// </summary>
        public ISettingsArrayAccess DynamicSettingsUserMachine => _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine = new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));

        /// <summary>
        /// The dynamic settings are owned by the pair of this ID and OwnerTypeName.
        /// </summary>
        int IDynamicSettingsProvider.OwnerID => ID;

        /// <summary>
        /// Uses the runtime type name, so a subclass instance would get a different owner key than
        /// a plain TestPlan.
        /// </summary>
        string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

        #endregion

        #region IHierarchy Members

        /// <summary>
        /// The hierarchy uses the short table name "TP" as type, and the parent ID is taken
        /// straight from the field without loading the container.
        /// </summary>
        int IHierarchy.HierarchyItemID => ID;

        string IHierarchy.HierarchyItemTypeName => ShortTableName;

        IHierarchy IHierarchy.ParentHierarchyItem => TestContainer;

        int IHierarchy.ParentHierarchyItemID => _testContainerID;

        /// <summary>
        /// In the hierarchy the children are test environments, whereas for attributes and test
        /// results the children are test runs.
        /// </summary>
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                List<IHierarchy> list = new List<IHierarchy>();
                list.AddRange(TestEnvironments.ToArray());
                return list.ToArray();
            }
        }

        string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

        bool IHierarchy.DoParticipateInResultCumulation => true;

        /// <summary>
        /// Public entry that forwards to the explicit IHierarchy implementation below.
        /// </summary>
        public void RecalculateParentHierarchyIDs() => ((IHierarchy)this).RecalculateParentHierarchyIDs();

        /// <summary>
        /// Public access to the attribute style kept in dynamic settings; it goes through the
        /// explicit IAttributeAware property.
        /// </summary>
        public AttributeStyle DefaultAttributeStyleForChildElements
        {
            get => ((IAttributeAware)this).DefaultAttributeStyleForChildElements;
            set => ((IAttributeAware)this).DefaultAttributeStyleForChildElements = value;
        }

        /// <summary>
        /// Computes the ID chain, caches it in the field and writes only the ParentHierarchyIDs
        /// column with a parameterized UPDATE, without going through Store.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = parentHierarchyIDs;
            Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestPlans] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                                                Project.DataQuerier.CreateParameterCollection(
                                                    Project.DataQuerier.CreateParameter("@IDs",
                                                                                        parentHierarchyIDs),
                                                    Project.DataQuerier.CreateParameter("@ID", ID)), new DataCacheInformation("TestPlans"));
        }

        /// <summary>
        /// Changes the parent in memory and immediately writes only TestContainerID. A null parent
        /// stores 0. This method does not recalculate ParentHierarchyIDs itself.
        /// </summary>
        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            _testContainerID = parent == null ? 0 : parent.HierarchyItemID;

            Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [TestPlans]
                    SET [TestContainerID]={_testContainerID}
                    WHERE [ID]={ID}", new DataCacheInformation("TestPlans"));
        }

        HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

        #endregion

        #region IOrderPosition Members

        /// <summary>
        /// Setting the position changes memory only, so callers must store it afterwards.
        /// </summary>
        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        /// <summary>
        /// Persists only the OrderPosition column for this plan's row, using the value currently
        /// held in memory.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            Project.DataQuerier.ExecuteNonQuery($"UPDATE [TestPlans] SET [OrderPosition]={_orderPosition} WHERE [ID]={ID}", new DataCacheInformation("TestPlans"));
        }

        #endregion        

        #region IPersistentCacheAware Members

        /// <summary>
        /// Every persistent cache member below delegates to Project.PersistentCacheManager with
        /// this plan as owner, identified by ID and table name.
        /// </summary>
        int IPersistentCacheAware.ID => ID;

        string IPersistentCacheAware.Type => TableName;

        /// <summary>
        /// Returns all cache items stored for this owner, as reported by the manager.
        /// </summary>
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems => Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

        /// <summary>
        /// Removes every cached item of this owner. Later getters then return whatever the manager
        /// yields for missing keys.
        /// </summary>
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

        #region PlannedTestCaseVariant Methoden

        /// <summary>
        /// Only environments that AllowedTestEnvironmentHelper accepts for this plan contribute.
        /// Both cancellation checks run before each allowed environment is collected, so cancelling
        /// stops between environments by throwing.
        /// </summary>
        public PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseVariantCollection variants = new PlannedTestCaseVariantCollection();

            foreach (TestEnvironment testEnvironment in TestEnvironments)
            {
                if (AllowedTestEnvironmentHelper.IsAllowedEnvironment(testEnvironment, this))
                {
                    CancelHelper.CheckThrowCancel(itemGetInformation?.Cancelable);
                    ThreadPoolManager.Instance.CheckWantCancel();

                    variants.AddRange(testEnvironment.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
                }
            }

            return variants;
        }

        #endregion

        #region PlannedTestCaseResultItem Methoden

        /// <summary>
        /// A new controller is created on every call, and the variant result items are gathered
        /// through it.
        /// </summary>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo)
        {
            TestResultItemController resultController = new TestResultItemController(Project);
            return resultController.GetAllPlannedTestCaseVariantResultItemsDeepFlat(this, itemGetInformation, addNotTestedOnesToo);
        }

        #endregion       

        #region IReportingResultContainerAware Members

        /// <summary>
        /// Gets a string for the project name.
        /// </summary>
        public string ProjectName => Project.Name;

        /// <summary>
        /// Reports use the project's logo, not anything stored on the plan.
        /// </summary>
        public string LogoImageBase64 => Project.Settings.ReportSettings.CompanyLogoBase64;

        /// <summary>
        /// Gets a number representing this object suited for reporting.
        /// </summary>
        public int ElementID => ID;

        /// <summary>
        /// Gets a string representing this object suited for reporting.
        /// </summary>
        public string ElementName => Name;

        /// <summary>
        /// Gets a string representing the cumulated result of the objects
        /// (except sub-ReportingResultContainerAwares).
        /// </summary>
        public string CumulatedResultName
        {
            // Uses the cumulated result with no user state. It yields null when the cumulation
            // info is null or empty by TestResultCumulationInfoHelper's check, and otherwise the
            // result's name.
            get
            {
                TestResultCumulationInfo result = ((ITestResultAware)this).GetCumulatedTestResult(null);
                if (!TestResultCumulationInfoHelper.IsNullOrEmpty(result))
                    return result.TestResult.Name;
                return null;
            }
        }

        #endregion
        #region TestResult functionality

        #region ITestResultAware Members

        /// <summary>
        /// Result cumulation goes up to the container; the parent ID is read from the field without
        /// loading the container.
        /// </summary>
        int ITestResultAware.ParentTestResultID => _testContainerID;

        ITestResultAware ITestResultAware.ParentTestResultAware => TestContainer;

        /// <summary>
        /// The result children are the plan's test runs, loaded fresh on each read.
        /// </summary>
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                List<ITestResultAware> list = new List<ITestResultAware>();
                list.AddRange(TestRuns.ToArray());
                return list.ToArray();
            }
        }

        /// <summary>
        /// The plan never holds a result of its own; every result it reports is cumulated.
        /// </summary>
        bool ITestResultAware.HasOwnTestResult => false;

        /// <summary>
        /// TestResultController decides how the cumulated result is obtained. The cache getter and
        /// setter below store and read it per object.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            return TestResultController.IntelliGetCumulatedTestResult(this, userState);
        }


        /// <summary>
        /// Live cumulation over environments that have test runs. With none, the result is Empty.
        /// Otherwise it starts from a Null result and folds in each environment's live result
        /// together with its relevance flag. For environments e1 and e2 this gives
        /// Merge(Merge(Null, e1), e2), which CheckTransformNullEmpty then normalizes.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            TestEnvironmentCollection testEnvironments = Project.TestEnvironmentManager.GetAllTestEnvironmentsWithTestRuns(this);

            if (testEnvironments.Count <= 0)
            {
                return TestResultCumulationInfo.Create(TestResult.GetEmpty(Project));
            }
            else
            {
                TestResultCumulationInfo testResult = TestResultCumulationInfo.Create(TestResult.GetNull(Project));
                testResult = testEnvironments.Aggregate(testResult, (current, environment) => TestResultMergeController.MergeTestResults(Project, current,
                    ((ITestResultAware)environment).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)environment).IsRelevantForParent, $"Test plan {ID} '{Name}'."));
                return TestResultController.CheckTransformNullEmpty(Project, testResult);
            }
        }

        /// <summary>
        /// Clears the cached cumulated result so the next cumulation request cannot reuse the stale
        /// value.
        /// </summary>
        void ITestResultAware.InvalidateCachedCumulatedTestResult()
        {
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

        /// <summary>
        /// The plan's result is always counted when its parent cumulates.
        /// </summary>
        IsResultToAddRelevantForParent ITestResultAware.IsRelevantForParent => IsResultToAddRelevantForParent.Yes;

        #endregion

        #endregion

        #region ITitle Members

        /// <summary>
        /// Title and Name are the same value; setting Title sets Name.
        /// </summary>
        public string Title
        {
            get { return Name; }
            set { Name = value; }
        }

        public string TitleIntelligent
        {
            get { return Name; }
        }

        #endregion

        #region IVisualPathProvider Members

        /// <summary>
        /// Joins the container path, separator and name with spaces. Without a container the text
        /// becomes two spaces followed by Name, and Trim reduces it to just Name.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                TestContainer tc = TestContainer;
                return $"{(tc == null ? string.Empty : tc.FullVisualPath)} {(tc == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        /// <summary>
        /// With a container this is the container's own full path, otherwise an empty string.
        /// </summary>
        public string FullVisualParentPath
        {
            get
            {
                TestContainer tc = TestContainer;
                if (tc != null)
                    return tc.FullVisualPath;
                return string.Empty;
            }
        }

        /// <summary>
        /// Built like FullVisualPath, but using the container's numbered path.
        /// </summary>
        public string NumberedFullVisualPath
        {
            get
            {
                TestContainer tc = TestContainer;
                return $"{(tc == null ? string.Empty : tc.NumberedFullVisualPath)} {(tc == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Name}".Trim();
            }
        }

        #endregion

        #region ICopyableByHttp Members

        /// <summary>
        /// Adds the raw container ID, which is 0 when there is no container, after the base
        /// entries.
        /// </summary>
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            grid[Resources.SR_AddToPropertyGrid_TestContainerID] = _testContainerID;
        }

        #endregion

        #region Methods

        #region TemplatePlannedTestUnit

        /// <summary>
        /// Same freshly built tree as TemplateChildItems.
        /// </summary>
        public ITree<PlannedTestUnitOrCaseHolder> TemplateAsTree()
        {
            return TemplateChildItems;
        }

        /// <summary>
        /// The Cancelable is handed through to the test run manager, which collects the cases.
        /// </summary>
        public PlannedTestCaseCollection GetTemplateAllSynchronizablePlannedTestCasesDeepFlat(
            Cancelable cancelable)
        {
            return
                Project.TestRunManager.GetAllTemplateSynchronizablePlannedTestCasesDeepFlat(this, cancelable);
        }

        #endregion

        /// <summary>
        /// Fills the template of this TestPlan with the given test units and test cases.
        /// The result holds the first root item and tells whether empty items were deleted
        /// and whether items were copied.
        /// </summary>
        public FillTestRunWithTestUnitsAndTestCasesResult TemplateFillWithTestUnitsAndTestCases(
            ITree<TestUnitOrCaseOrVariantHolder> items,
            TestCaseVariantValueCollectionCollection testCaseVariantValues)
        {
            // When experimental performance features are on, dependency checks during the fill
            // skip order position handling and parent result invalidation. Otherwise null store
            // options leave the defaults.
            DBObjectStoreOptions storeOptions = Project.Settings.EnableExperimentalPerformanceOptimizationFeatures
                ? new DBObjectStoreOptions
                  {
                      DependencyCheckAdditionalOperationMode = AdditionalDependencyOperationMode.NoOrderPosition
                                                               | AdditionalDependencyOperationMode
                                                                     .NoInvalidateParentTestResults
                  }
                : null;

            FillTestRunWithTestUnitsAndTestCasesResult result = new FillTestRunWithTestUnitsAndTestCasesResult();

            bool someWereDeleted = false;
            bool someWereCopied = false;
            int childItemIndex = 0;

            // Each direct child node is filled in turn with this plan as target. The two ref flags
            // can be set by any node, and only the item returned for the first node becomes
            // RootItem. With no child nodes, RootItem is left unset.
            foreach (INode<TestUnitOrCaseOrVariantHolder> node in items.DirectChildren.Nodes)
            {
                DBObjectBase item = TestRunCloneController.DoFillWithTestUnitsAndTestCases(this, null, null, node,
                    testCaseVariantValues, ref someWereDeleted, ref someWereCopied, storeOptions);

                if (childItemIndex == 0)
                {
                    result.RootItem = item;
                }

                childItemIndex++;
            }

            result.SomeEmptyWereDeleted = someWereDeleted;
            result.SomeWereCopied = someWereCopied;

            return result;
        }

        /// <summary>
        /// The BeforeLoad check runs first, and its context is handed to the AfterLoad check. The
        /// fields are read after base.Load so that the base fields are filled first.
        /// </summary>
        public override void Load(DataRow row)
        {
            DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject
                },
                DependencyCheckContext.Empty);

            base.Load(row);

            DBHelper.ReadField(out _testContainerID, row["TestContainerID"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterLoad,
                    OperationMode = DependencyOperationMode.FullObject
                },
                dependencyCheckContext);
        }

        /// <summary>
        /// Maps each field to its column. ParentHierarchyIDs becomes DB null when empty, and
        /// TestContainerID is written with DBNullIfNullOrEmpty.
        /// </summary>
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            base.Store(row, storeOptions);

            row["TestContainerID"] = DBHelper.WriteField(_testContainerID, NullBehaviour.DBNullIfNullOrEmpty);

            row["Name"] = DBHelper.WriteField(_name);
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DBNullIfEmpty);

            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        }

        #endregion

        /// <summary>
        /// Unlike GetAllPlannedTestCaseVariantsDeepFlat, every environment is included without the
        /// allowed-environment filter, and only the thread pool cancellation is checked.
        /// </summary>
        public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
        {
            PlannedTestCaseCollection plannedTestCases = new PlannedTestCaseCollection();

            foreach (TestEnvironment testEnvironment in TestEnvironments)
            {
                ThreadPoolManager.Instance.CheckWantCancel();
                plannedTestCases.AddRange(testEnvironment.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
            }

            return plannedTestCases;
        }

        /// <summary>
        /// Gets a list of all underlying TestEnvironments.
        /// </summary>
        /// <returns></returns>
        public TestEnvironmentCollection GetAllTestEnvironmentsDeepFlat(ItemGetInformation itemGetInformation)
        {
            // Returns the plan's direct test environments; the argument is not read.
            return TestEnvironments;
        }

        /// <summary>
        /// Gets a list of all underlying PlannedTestUnits... the DeepFlat data structure.
        /// </summary>
        /// <returns></returns>
        public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(ItemGetInformation itemGetInformation)
        {
            // Concatenates each environment's deep flat units, checking thread pool cancellation
            // before each environment.
            PlannedTestUnitCollection plannedTestUnits = new PlannedTestUnitCollection();

            foreach (TestEnvironment testEnvironment in TestEnvironments)
            {
                ThreadPoolManager.Instance.CheckWantCancel();
                plannedTestUnits.AddRange(testEnvironment.GetAllPlannedTestUnitsDeepFlat(itemGetInformation));
            }

            return plannedTestUnits;
        }

        /// <summary>
        /// Gets a list of all underlying TestRuns... the DeepFlat data structure.
        /// </summary>
        /// <returns></returns>
        public TestRunCollection GetAllTestRunsDeepFlat(AdHocBusinessLogicCache adHocCache)
        {
            // Concatenates every environment's deep flat test runs, passing the same ad-hoc cache
            // to each, with a cancellation check before each environment.
            TestRunCollection list = new TestRunCollection();
            foreach (TestEnvironment e in TestEnvironments)
            {
                ThreadPoolManager.Instance.CheckWantCancel();
                list.AddRange(e.GetAllTestRunsDeepFlat(adHocCache));
            }
            return list;
        }

        /// <summary>
        /// The BeforeStore check runs first. Then the row selected by ID is fetched, or a new one
        /// added, and filled through Store(row). Update takes _id by ref, so the updater can write
        /// back the ID, for example for a new row. The three settings stores are flushed after
        /// that. Casting them to PersistentDynamicSettings also creates any that were never
        /// accessed.
        /// </summary>
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeStore,
                    OperationMode = DependencyOperationMode.FullObject
                },
                DependencyCheckContext.Empty);

            using (IAdoNetUpdater upd = Project.DataQuerier.CreateUpdater())
            {
                upd.Open(new DataCacheInformation("TestPlans"), $"SELECT * FROM [TestPlans] WHERE [ID]={ID}",
                         Project.DataQuerier.CreateParameterCollection());
                DataRow row = upd.CheckGetOrAddNewRow();
                Store(row);
                upd.Update(ref _id, "TestPlans");
            }
            base.Store(storeOptions);

            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            // The AfterStore check gets the context returned by the BeforeStore check at the start
            // of this method.
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterStore,
                    OperationMode = DependencyOperationMode.FullObject
                },
                dependencyCheckContext);
        }
        /// <summary>
        /// Gets a list of all underlying PlannedTestCaseResultItems as
        ///  a cumulated  list.
        /// </summary>
        /// <returns></returns>
        public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems()
        {
            // Gathers the result items of each test run in the order TestRuns returns them.
            PlannedTestCaseResultItemCollection list = new PlannedTestCaseResultItemCollection();
            foreach (TestRun run in TestRuns)
                list.AddRange(run.GetAllPlannedTestCaseResultItems());
            return list;
        }

        public override void Reload()
        {
            // An empty object is not reloaded. If the manager finds no row for this ID, the object
            // keeps its current values.
            if (!IsEmpty)
            {
                DataAccessProtector.Protect(Project, () =>
                {
                    DataRow row = Project.TestPlanManager.GetTestPlanByIDCore(ID);
                    if (row != null)
                        Load(row);
                });
            }
        }

        /// <summary>
        /// Throws InvalidCastException if source is not a TestPlan. Settings stores are cloned to
        /// belong to this plan; ones never created on the source stay null and are created lazily
        /// here.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);

            TestPlan sourceTP = (TestPlan)source;

            _description = sourceTP._description;
            _descriptionRaw = sourceTP._descriptionRaw;
            _name = sourceTP._name;
            _parentHierarchyIDs = sourceTP._parentHierarchyIDs;
            _testContainerID = sourceTP._testContainerID;
            _orderPosition = sourceTP._orderPosition;
            _dynamicSettings = (sourceTP._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUser = (sourceTP._dynamicSettingsUser as PersistentDynamicSettings)?.Clone(Project, this);
            _dynamicSettingsUserMachine = (sourceTP._dynamicSettingsUserMachine as PersistentDynamicSettings)?.Clone(Project, this);

            // Inline images referenced by the copied HTML description are copied, and _description
            // is rewritten to point at the copies; _descriptionRaw keeps the source text.
            _description = InlineImageCopyController.CopyInlineImages(source, this, _description,
                                                                      InlineImageCopyController.RenameKind.Auto);
        }

        #region IDeleteable Members

        /// <summary>
        /// All steps run inside the deletion transaction. The vendor-import check comes before any
        /// deletion, so a refused plan is left untouched. Then come the test runs, template units,
        /// template cases, the safe deleter, the row and the base cleanup. The transaction is
        /// committed only at the end when one was started; an exception leaves the using block
        /// without Commit.
        /// </summary>
        public override void Delete()
        {
            using (ReleaseReviewTransaction rrt = TestRun.BeginDeletionWithImportGuard(Project))
            {
                TestRunCollection testRuns = TestRuns;
                // Check whether the test runs can be deleted
                testRuns.EnsureNoneVendorImported();

                // The BeforeDelete check runs after the import check, and its context is passed to
                // the AfterDelete check at the end.
                DependencyCheckContext dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                    new DependencyCheckInformation
                    {
                        Item = this,
                        CheckMode = DependencyCheckMode.BeforeDelete,
                        OperationMode = DependencyOperationMode.FullObject
                    },
                    DependencyCheckContext.Empty);

                foreach (TestRun run in testRuns)
                {
                    run.Delete();
                }

                // The template collections are queried when each loop starts, so the case list is
                // built after the units have been deleted.
                foreach (PlannedTestUnit plannedTestUnit in TemplateAllPlannedTestUnitsDeepFlat)
                {
                    plannedTestUnit.Delete();
                }

                foreach (PlannedTestCase plannedTestCase in TemplateAllPlannedTestCasesDeepFlat)
                {
                    plannedTestCase.Delete();
                }

                TestPlanSafeDeleter.SafeDelete(this);

                Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestPlans] WHERE [ID]={ID}", new DataCacheInformation("TestPlans"));
                base.Delete();

                Project.DependencyManager.CheckDependencies(
                    new DependencyCheckInformation
                    {
                        Item = this,
                        CheckMode = DependencyCheckMode.AfterDelete,
                        OperationMode = DependencyOperationMode.FullObject
                    },
                    dependencyCheckContext);

                if (rrt == null) return;
                rrt.Commit();
            }
        }

        #endregion
    }
}
