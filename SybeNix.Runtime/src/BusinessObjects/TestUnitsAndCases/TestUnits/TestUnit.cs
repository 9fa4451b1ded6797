/*
 * Represents one persisted node of a project's test case library tree, stored as a row of the
 * TestSuits table, with its parent ID, title, HTML description, order position, default test
 * variant preset settings and cached hierarchy strings. Relations such as parent, children,
 * usages, attributes and attachments are not held as references; each read asks the project's
 * managers again, so results follow the stored IDs. Load, Store and Delete each run a dependency
 * check before the database work and pass its context to a matching check after it. Changing
 * OrderPosition clears the cached order-position and heading strings, which OrderPositionHelper
 * rebuilds later. Effective values such as the variant preset, the quick style for new test cases
 * and the dynamic settings are found by walking up the parent chain to the project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits {

  /// <summary>
  /// A test unit either sits at the root (ParentID 0) or under another test unit, and test cases
  /// hang beneath it; the many interfaces let the shared hierarchy, ordering, attribute, settings
  /// and reporting helpers treat it like the other tree items.
  /// </summary>
  [DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
  public class TestUnit : DBObjectBase, IComparable, IComparable<TestUnit>, IOrderPositionExtended, IOrderPosition, ITitle, IAttributeAware, IAutoNumbering, IHierarchy, ISimpleAttachmentAware,
                          IDescriptionAware, IVisualPathProvider, IReportingResultContainerAware, IDynamicSettingsProvider, IQuickStyleDefaultAware {

    #region Overrides

    /// <summary>
    /// Permission inheritance starts at the parent test unit; for a root unit this is whatever
    /// GetTestUnitByID returns for ID 0.
    /// </summary>
    public override IPermittableObject ParentPermittableObject {
      get { return this.Parent; }
    }

    public override string UserReadableObjectType {
      get { return Resources.SR_TestSuit_UserReadableObjectType_TestSuit; }
    }

    /// <summary>
    /// Returning true opts test units into the base class's permission-entail handling.
    /// </summary>
    protected override bool AllowPermissionEntail {
      get { return true; }
    }

    /// <summary>
    /// Relative folder name handed to the base class for images embedded in content from the HTML
    /// editor.
    /// </summary>
    protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
      get { return "TestUnit"; }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Fetched from the TestRunManager on every read, so it lists the planned test units that point
    /// to this unit at the time of the call.
    /// </summary>
    public PlannedTestUnitCollection Usages {
      get { return this.Project.TestRunManager.GetPlannedTestUnitsByTestUnit(this); }
    }

    #endregion

    #region Fields

    /// <summary>
    /// 0 means this unit has no preset of its own; EffectiveDefaultTestVariantPreset then looks at
    /// ancestors.
    /// </summary>
    int _defaultTestVariantPresetID = 0;
    string _description = null;
    /// <summary>
    /// The three settings objects are created lazily on first access through
    /// IDynamicSettingsProvider, one per scope, and set back to null by CopyFrom.
    /// </summary>
    ISettingsArrayAccess _dynamicSettings;
    ISettingsArrayAccess _dynamicSettingsUser;
    ISettingsArrayAccess _dynamicSettingsUserMachine;
    /// <summary>
    /// Only matters on an ancestor that has its own preset: true lets units below it inherit that
    /// preset.
    /// </summary>
    bool _entailDefaultTestVariantPreset = false;
    /// <summary>
    /// Cached heading number; cleared by the OrderPosition setter and rebuilt on the next
    /// HeadingNumber read.
    /// </summary>
    string _headingNumbers = null;
    int _orderPosition = 0;
    /// <summary>
    /// 0 marks a root unit; Store writes 0 as DBNull.
    /// </summary>
    int _parentID = 0;
    /// <summary>
    /// Cached ancestor ID string produced by HierarchyHelper and written back by
    /// RecalculateParentHierarchyIDs.
    /// </summary>
    string _parentHierarchyIDs = null;
    /// <summary>
    /// Cached ancestor order positions, cleared when OrderPosition changes.
    /// </summary>
    string _parentHierarchyOrderPositions = null;
    string _title = null;

    #endregion Fields

    #region Instance Construction

    public TestUnit()
      : base() {
    }

    #endregion Instance Construction

    #region Public Properties

    #region Public Properties > Overrides

    /// <inheritdoc />
    public override string TableName {
      // The same table name is spelled out in the SQL and cache invalidation below, so a change
      // must touch every place.
      get { return "TestSuits"; }
    }

    /// <inheritdoc />
    public override string ShortTableName
    {
      // Short type code, reused as the hierarchy and order-position item type name.
      get { return "TS"; }
    }


    #endregion

    #region Public Properties > Hierarchy

    /// <summary>
    /// The setter stores only the ID, turning a null or empty unit into 0 (root); the getter looks
    /// the unit up anew each time, so it follows ParentID changes at once but costs a manager call.
    /// </summary>
    public TestUnit Parent {
      get { return this.Project.TestUnitManager.GetTestUnitByID(this.ParentID); }
      set { this.ParentID = IsNullOrEmpty(value) ? 0 : value.ID; }
    }

    /// <summary>
    /// Only direct child test units; ChildTestUnitsDeepFlat below returns all descendants in one
    /// flat collection.
    /// </summary>
    public TestUnitCollection ChildTestUnits {
      get { return this.Project.TestUnitManager.GetChildTestUnits(this); }
    }

    public TestUnitCollection ChildTestUnitsDeepFlat {
      get { return this.Project.TestUnitManager.GetChildTestUnitsDeepFlat(this); }
    }

    public TestCaseCollection ChildTestCases {
      get { return this.Project.TestCaseManager.GetTestCases(this); }
    }

    public TestCaseCollection ChildTestCasesDeepFlat {
      get { return this.Project.TestCaseManager.GetTestCasesDeepFlat(this); }
    }

    public TestCaseVariantCollection ChildTestCaseVariantsDeepFlat {
      get { return this.Project.TestCaseManager.GetTestCaseVariantsDeepFlat(this); }
    }

    /// <summary>
    /// Collects ancestor titles from nearest to furthest, adds the root label, then reverses so the
    /// root comes first; for C under B under A this gives [B, A, Root] reversed to "Root » A » B".
    /// The loop ends when Parent returns null.
    /// </summary>
    public string VisualParentPath {
      get {
        List<string> list = new List<string>();
        TestUnit test = this.Parent;
        while (test != null) {
          list.Add(test.Title);
          test = test.Parent;
        }
        list.Add(Resources.SR_TestSuit_VisualParentPath_Root);
        list.Reverse();
        return string.Join(string.Format(" {0} ", VisualPathSeparator), list.ToArray());
      }
    }

    /// <summary>
    /// Adds the unit's own title to the parent path, e.g. "Root » A » B » C"; for a root unit "Root
    /// » C".
    /// </summary>
    public string VisualPath {
      get {
        StringBuilder sb = new StringBuilder(this.VisualParentPath);
        sb.AppendFormat(" {0} ", VisualPathSeparator);
        sb.Append(this.Title);
        return sb.ToString();
      }
    }

    /// <summary>
    /// A new one-character string is built from VisualPathSeparatorChar on each call.
    /// </summary>
    public static string VisualPathSeparator {
      get { return new string(VisualPathSeparatorChar, 1); }
    }

    public static char VisualPathSeparatorChar {
      get { return '»'; }
    }

    /// <summary>
    /// The returned tree has no node for this unit: children are added at the top level because the
    /// parent node passed is null, unlike AsTree, which puts this unit on top.
    /// </summary>
    public ITree<TestUnitOrCaseOrVariantHolder> ChildItems {
      get {
        ITree<TestUnitOrCaseOrVariantHolder> result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
        TestUnitController.DoGetTestUnitChildItems(this.Project, result, null, this);
        return result;
      }
    }

    /// <summary>
    /// Each Has... property fetches the full child collection just to count it.
    /// </summary>
    public bool HasChildTestUnits {
      get { return this.ChildTestUnits.Count > 0; }
    }

    public bool HasChildTestCases {
      get { return this.ChildTestCases.Count > 0; }
    }

    /// <summary>
    /// Checks test cases first, so child units are only fetched when there are no child cases.
    /// </summary>
    public bool HasChildren {
      get { return this.HasChildTestCases || this.HasChildTestUnits; }
    }

    /// <summary>
    /// Based on the effective inherited attachments, not only those attached directly to this unit.
    /// </summary>
    public bool HasAttachments {
      get { return this.EffectiveInheritedAttachments.Count > 0; }
    }

    #endregion

    #region Public Properties > DefaultTestVariantPreset

    /// <summary>
    /// The unit's own preset wins. Otherwise the first ancestor with a preset decides: if it
    /// entails, its preset is returned; if not, the walk stops and the global default is used, with
    /// no look further up. Example: A (preset 5, entail) &gt; B (preset 7, no entail) &gt; C
    /// (none): C stops at B and gets the global default, not 5.
    /// </summary>
    public TestVariantPreset EffectiveDefaultTestVariantPreset {
      get {
        if(this._defaultTestVariantPresetID > 0)
          return this.DefaultTestVariantPreset;

        TestUnit testUnit = this.Parent;
        while(testUnit != null) {
          if(testUnit._defaultTestVariantPresetID > 0) {
            if(!testUnit._entailDefaultTestVariantPreset)
              break;
            return testUnit.DefaultTestVariantPreset;
          }
          testUnit = testUnit.Parent;
        }

        return this.Project.TestVariantManager.GlobalDefaultTestVariantPreset;
      }
    }

    /// <summary>
    /// The setter keeps only the ID, using 0 for a null or empty preset.
    /// </summary>
    public TestVariantPreset DefaultTestVariantPreset {
      get { return this.Project.TestVariantManager.GetTestVariantPresetByID(this._defaultTestVariantPresetID); }
      set { this._defaultTestVariantPresetID = IsNullOrEmpty(value) ? 0 : value.ID; }
    }

    public bool EntailDefaultTestVariantPreset {
      get { return this._entailDefaultTestVariantPreset; }
      set { this._entailDefaultTestVariantPreset = value; }
    }

    /// <summary>
    /// Always 0 for a library test unit.
    /// </summary>
    public int TestRunID {
      get { return 0; }
    }

    public int ParentID {
      get { return this._parentID; }
      set { this._parentID = value; }
    }

    #endregion

    #region Public Properties > Attributes

    /// <summary>
    /// Removes every attribute the attribute manager holds for this unit.
    /// </summary>
    void IAttributeAware.DeleteAllAttributes() {
      this.Project.AttributeManager.DeleteAllAttributes(this);
    }


    /// <summary>
    /// Attributes are keyed by the table name as owner type.
    /// </summary>
    string IAttributeAware.Type {
      get { return this.TableName; }
    }

    Attribute IAttributeAware.GetAttribute(AttributeStyleField field) {
      return this.Project.AttributeManager.GetAttribute(this, field);
    }

    public Attribute GetAttribute(string attributeName, AttributeStyleField field) {
      return this.Project.AttributeManager.GetAttribute(this, attributeName, field);
    }

    public Attribute GetAttribute(string attributeName, bool inheritedToo) {
      return this.Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
    }

    AttributeCollection IAttributeAware.Attributes {
      get { return this.Project.AttributeManager.GetAttributesForObject(this); }
    }

    /// <summary>
    /// Returns null, not an empty collection, so callers must allow for null.
    /// </summary>
    AttributeCollection IAttributeAware.PromotedAttributes {
      get { return null; }
    }

    public AttributeCollection PromotedAttributesDeep { 
      get; 
      private set;
    }

    /// <summary>
    /// Attribute inheritance goes up through the parent test unit.
    /// </summary>
    IAttributeAware IAttributeAware.ParentAttributeAware {
      get { return this.Parent; }
    }

    /// <summary>
    /// Returns an empty array; child units and cases are not exposed as attribute children.
    /// </summary>
    IAttributeAware[] IAttributeAware.ChildAttributeAwares {
      get { return new IAttributeAware[0]; }
    }

    /// <summary>
    /// Falls back to 0 when the project has no default attribute style for test units.
    /// </summary>
    int IAttributeAware.AttributeStyleIDForNewAttributes {
      get {
        AttributeStyle attributeStyleForTestUnits = this.Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestUnits;
        if(!IsNullOrEmpty(attributeStyleForTestUnits))
          return attributeStyleForTestUnits.ID;
        return 0;
      }
    }

    AttributeCollection IAttributeAware.CumulatedEffectiveAttributes {
      get { return this.Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this); }
    }

    #endregion

    #region IComparable Members / Sorting

    /// <summary>
    /// Lets mixed lists sort: any test unit sorts before a test case (-1), while other non-unit
    /// objects, null included, compare as equal (0).
    /// </summary>
    public int CompareTo(object obj) {
      TestUnit testPlan = obj as TestUnit;
      if(testPlan == null) {
        if(obj is TestCase)
          return -1;
        return 0;
      }
      return this.CompareTo(testPlan);
    }

    #endregion

    #region Interfaces

    #region Interfaces > Methods

    /// <summary>
    /// Orders by order position, then by ID, and only when both match (same ID, e.g. two unsaved
    /// units with ID 0) by title, ordinal and case-insensitive. Example: positions 3 and 3, IDs 10
    /// and 12, gives -1.
    /// </summary>
    public int CompareTo(TestUnit other) {
      if(this._orderPosition == other._orderPosition) {
        if(this._id == other._id)
          return string.Compare(this._title, other._title, StringComparison.OrdinalIgnoreCase);
        return this._id.CompareTo(other._id);
      }
      return this._orderPosition.CompareTo(other._orderPosition);
    }

    #endregion

    #endregion

    #region Public Properties > Descriptions

    /// <summary>
    /// The getter returns the description with image placeholders expanded; the setter stores the
    /// given value as is.
    /// </summary>
    public string Description {
      get { return this.GetDescription(true); }
      set { this._description = value; }
    }

    public string PlainTextDescription {
      get { return this.GetPlainTextDescription(true); }
    }

    /// <summary>
    /// Strips HTML tags from the expanded Description, then turns HTML entities into plain
    /// characters.
    /// </summary>
    public string GetPlainTextDescription(bool expandImagePaths) {
      return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(this.Description));
    }

    public string EffectiveInheritedDescription {
      get {
        return this.GetEffectiveInheritedDescription(true);
      }
    }

    /// <summary>
    /// The inherited description is resolved by the TestPlanManager, not by walking Parent here.
    /// </summary>
    public string GetEffectiveInheritedDescription(bool expandImagePaths) {
      return this.Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
    }

    /// <summary>
    /// Tests the inherited form; IsDescriptionEmpty below tests only this unit's own raw
    /// description.
    /// </summary>
    public bool IsEffectiveInheritedDescriptionEmpty {
      get {
        return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectiveInheritedDescription);
      }
    }

    /// <summary>
    /// Passing false returns the stored text with its placeholders left in place.
    /// </summary>
    public string GetDescription(bool expandImagePaths) {
      return this.ExpandImageFolderPathPlaceHolders(this._description, expandImagePaths);
    }

    public bool IsDescriptionEmpty {
      get {
        return SybeNixHtmlHelper.IsHtmlEmpty(this._description);
      }
    }
    #endregion Public Properties > Descriptions

    #region Public Properties > IDynamicSettingsProvider

    /// <summary>
    /// Created once per instance and reused; Store flushes it together with the user and machine
    /// settings.
    /// </summary>
    ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettings {
      get { return this._dynamicSettings ?? (this._dynamicSettings = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.Global)); }
    }

    ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUser {
      get { return this._dynamicSettingsUser ?? (this._dynamicSettingsUser = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.User)); }
    }

    ISettingsArrayAccess IDynamicSettingsProvider.DynamicSettingsUserMachine {
      get { return this._dynamicSettingsUserMachine ?? (this._dynamicSettingsUserMachine = new PersistentDynamicSettings(this.Project, this, true, PersistentDynamicSettings.SettingsModes.Machine)); }
    }

    /// <summary>
    /// Settings lookups fall back to the parent unit, or to the project for a root unit.
    /// </summary>
    IDynamicSettingsProvider IDynamicSettingsProvider.ParentDynamicSettingsProvider {
      get {
        TestUnit parent = this.Parent;
        if(!IsNullOrEmpty(parent))
          return parent;
        return this.Project;
      }
    }

    /// <summary>
    /// The root is the project at any depth.
    /// </summary>
    IDynamicSettingsProvider IDynamicSettingsProvider.RootSettingsProvider {
      get { return this.Project; }
    }

    int IDynamicSettingsProvider.OwnerID {
      get { return this.ID; }
    }

    /// <summary>
    /// Taken from the runtime type, so a derived type would store settings under its own name.
    /// </summary>
    string IDynamicSettingsProvider.OwnerTypeName {
      get { return this.GetType().Name; }
    }

    #endregion

    #region IHierarchy members

    int IHierarchy.HierarchyItemID {
      get { return this.ID; }
    }

    string IHierarchy.HierarchyItemTypeName {
      get { return this.ShortTableName; }
    }

    /// <summary>
    /// Resolves the parent object first and returns 0 when that yields null, so it can differ from
    /// ParentID when the stored ID no longer resolves.
    /// </summary>
    int IHierarchy.ParentHierarchyItemID {
      get { 
        IHierarchy parentHierarchyItem = ((IHierarchy) this).ParentHierarchyItem;
        return parentHierarchyItem == null ? 0 : parentHierarchyItem.HierarchyItemID;
      }
    }

    /// <summary>
    /// Child units come before child cases in the array.
    /// </summary>
    IHierarchy[] IHierarchy.ChildHierarchyItems {
      get {
        List<IHierarchy> result = new List<IHierarchy>();
        result.AddRange(this.ChildTestUnits.ToArray());
        result.AddRange(this.ChildTestCases.ToArray());
        return result.ToArray();
      }
    }

    IHierarchy IHierarchy.ParentHierarchyItem {
      get { return this.Parent; }
    }

    /// <summary>
    /// Writes only the ParentID column directly instead of a full Store and invalidates the
    /// TestSuits cache; ParentHierarchyIDs and order positions are not touched here.
    /// </summary>
    void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode) {
      this.ParentID = parent == null ? 0 : parent.HierarchyItemID;
      this.Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestSuits]
					SET [ParentID]=@ParentID 
					WHERE [ID]=@ID", this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ParentID", this.ParentID), this.Project.DataQuerier.CreateParameter("@ID", this.ID)), new DataCacheInformation("TestSuits"));
    }

    /// <summary>
    /// Test units always belong to the test case library tree.
    /// </summary>
    HierarchyRootType IHierarchy.RootType {
        get { return HierarchyRootType.TestCaseLibrary; }
    }

    string IHierarchy.ParentHierarchyIDs {
      get { return this._parentHierarchyIDs; }
    }

    /// <summary>
    /// Rebuilds the ancestor ID string from the current parent chain, updates the cache field and
    /// writes only that column, so it must run after the parent is changed and stored.
    /// </summary>
    void IHierarchy.RecalculateParentHierarchyIDs() {
      string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
      this._parentHierarchyIDs = parentHierarchyIDs;
      this.Project.DataQuerier.ExecuteNonQuery("UPDATE [TestSuits] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID", this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@IDs", parentHierarchyIDs), this.Project.DataQuerier.CreateParameter("@ID", this.ID)), new DataCacheInformation("TestSuits"));
    }

    #endregion IHierarchy members

    #region Public Properties > IOrderPosition members

    /// <summary>
    /// Saves only the OrderPosition column, then recalculates the children's hierarchy order
    /// positions, since their stored paths contain this unit's position.
    /// </summary>
    void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue) {
      this.Project.DataQuerier.ExecuteNonQuery(@"UPDATE [TestSuits]
					SET [OrderPosition]=@OrderPosition 
					WHERE [ID]=@ID", this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@OrderPosition", this._orderPosition), this.Project.DataQuerier.CreateParameter("@ID", this.ID)), new DataCacheInformation("TestSuits"));
      ((IOrderPositionExtended) this).RecalculateChildHierarchyOrderPositions(asynchronousMode);
    }

    /// <summary>
    /// Zero-based index among the root units or the parent's child units, test cases excluded; e.g.
    /// the third root unit gets 2. Returns -1 when this ID is not in that list.
    /// </summary>
    int IOrderPositionExtended.SiblingIndex {
      get {
        TestUnitCollection childItems;
        TestUnit parentTestUnit = this.Parent;
        if(IsNullOrEmpty(parentTestUnit)) {
          childItems = this.Project.TestUnitManager.GetRootTestUnits();
        } else {
          childItems = parentTestUnit.ChildTestUnits;
        }
        int i = 0;
        foreach (TestUnit testUnit in childItems) {
          if(testUnit.ID == this.ID)
            return i;
          i++;
        }
        return -1;
      }
    }

    #endregion

    #endregion

    #region IOrderPositionExtended members

    /// <summary>
    /// Setting a new position clears both cached strings so they are rebuilt from the new position
    /// instead of staying stale.
    /// </summary>
    public int OrderPosition {
      get { return this._orderPosition; }
      set { this._orderPosition = value; 
        this._parentHierarchyOrderPositions = null;
        this._headingNumbers = null; }
    }

    /// <summary>
    /// For a child unit the siblings are the parent's child units followed by its child cases; for
    /// a root unit only the root units count.
    /// </summary>
    public IOrderPositionExtended[] SiblingOrderPositionItems {
      get {
        List<IOrderPositionExtended> result = new List<IOrderPositionExtended>();
        TestUnit parentItem = this.Parent;
        if(this.Parent == null) {
          result.AddRange(this.Project.TestUnitManager.GetRootTestUnits().ToArray());
        } else {
          result.AddRange(parentItem.ChildTestUnits.ToArray());
          result.AddRange(parentItem.ChildTestCases.ToArray());
        }
        return result.ToArray();
      }
    }

    string IOrderPositionExtended.ParentHierarchyOrderPositions {
      get { return this._parentHierarchyOrderPositions; }
      set { this._parentHierarchyOrderPositions = value; }
    }

    string IOrderPositionExtended.FullOwnHierarchyOrderPositions {
      get {
        return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
      }
    }

    /// <summary>
    /// Empty counts as missing, so an empty cached value is recomputed through OrderPositionHelper
    /// on each read.
    /// </summary>
    public string HeadingNumber {
      get {
        if(string.IsNullOrEmpty(this._headingNumbers))
          this._headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
        return this._headingNumbers;
      }
      set { this._headingNumbers = value; }
    }

    /// <summary>
    /// The next four methods hand the work to OrderPositionHelper, passing this unit.
    /// </summary>
    void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode) {
      OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
    }

    void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode) {
      OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
    }

    void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode) {
      OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode);
    }

    void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode) {
      OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
    }

    int IOrderPositionExtended.OrderPositionExtendedItemID {
      get { return this.ID; }
    }

    string IOrderPositionExtended.OrderPositionExtendedItemTypeName {
      get { return this.ShortTableName; }
    }

    string IOrderPositionExtended.OrderPositionExtendedItemTableName {
      get { return this.TableName; }
    }

    Project IOrderPositionExtended.Project {
      get { return this.Project; }
    }

    IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem {
      get { return this.Parent; }
    }

    /// <summary>
    /// Child units first, then child cases, as in ChildHierarchyItems.
    /// </summary>
    IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems {
      get {
        List<IOrderPositionExtended> result = new List<IOrderPositionExtended>();
        result.AddRange(this.ChildTestUnits.ToArray());
        result.AddRange(this.ChildTestCases.ToArray());
        return result.ToArray();
      }
    }

    #endregion IOrderPositionExtended members

    #region IQuickStyleDefaultAware Members

    /// <summary>
    /// Kept as a style ID under the global dynamic setting "QuickStyleForNewTestCases", 0 for null;
    /// it is only written to storage when the settings are flushed.
    /// </summary>
    QuickStyle IQuickStyleDefaultAware.DefaultQuickStyleForNewTestCases {
      get {
        return this.Project.QuickManager.GetQuickStyleByID(((IDynamicSettingsProvider)this).DynamicSettings["QuickStyleForNewTestCases"].ToInt32());
      }
      set {
        ((IDynamicSettingsProvider)this).DynamicSettings["QuickStyleForNewTestCases"] = value == null ? 0 : value.ID;
      }
    }

    /// <summary>
    /// Decides by ParentID &gt; 0 rather than by looking the parent up, and falls back to the
    /// project for a root unit.
    /// </summary>
    IQuickStyleDefaultAware IQuickStyleDefaultAware.Parent {
      get {
        if(this.ParentID > 0)
          return this.Parent;
        return this.Project;
      }
    }

    /// <summary>
    /// Only child test units take part; child test cases are left out.
    /// </summary>
    IQuickStyleDefaultAware[] IQuickStyleDefaultAware.Children {
      get { return this.ChildTestUnits.Cast<IQuickStyleDefaultAware>().ToArray(); }
    }

    /// <summary>
    /// Uses this unit's own style if set, otherwise asks the parent recursively, so the search ends
    /// at the project; null comes back only when no level sets a style.
    /// </summary>
    QuickStyle IQuickStyleDefaultAware.EffectiveDefaultQuickStyleForNewTestCases {
      get {
        QuickStyle defaultQuickStyleForNewTestCases = ((IQuickStyleDefaultAware) this).DefaultQuickStyleForNewTestCases;
        if(defaultQuickStyleForNewTestCases == null) {
          IQuickStyleDefaultAware parentItem = ((IQuickStyleDefaultAware)this).Parent;
          if(parentItem != null)
            return parentItem.EffectiveDefaultQuickStyleForNewTestCases;
          return null;
        }
        return defaultQuickStyleForNewTestCases;
      }
    }

    /// <summary>
    /// Flushes only the global settings, which hold the quick style ID.
    /// </summary>
    void IQuickStyleDefaultAware.StoreDefaultQuickStyleForNewTestCases() {
      ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
    }

    #endregion IQuickStyleDefaultAware Members

    #region ISimpleAttachmentAware Members

    string ISimpleAttachmentAware.Type {
      get { return this.TableName; }
    }

    /// <summary>
    /// Resolved by the TestPlanManager from this unit and its ancestors.
    /// </summary>
    public AttachmentCollection EffectiveInheritedAttachments {
      get { return this.Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
    }

    #endregion

    #region IReportingResultContainerAware Members

    public string ProjectName {
      get { 
        return this.Project.Name; 
      }
    }

    public int ElementID {
      get { return this.ID; }
    }

    public string ElementName {
      get { return this.Title; }
    }

    /// <summary>
    /// Returns null: a test unit has no cumulated result name of its own.
    /// </summary>
    public string CumulatedResultName {
      get { return null; }
    }

    #endregion IReportingResultContainerAware Members

    #region ITitle and ITitleIntelligent Members

    /// <inheritdoc />
    public string Title {
      get { return this._title; }
      set { this._title = value; }
    }

    /// <inheritdoc />
    public string TitleIntelligent {
      // With ShowNumbersInTree this gives e.g. "1.2 - Login" and may compute HeadingNumber on
      // first use; otherwise just the title.
      get {
        if(this.Project.Settings.ShowNumbersInTree)
          return string.Format("{0} - {1}", this.HeadingNumber, this.Title);
        return this.Title;
      }
    }

    #endregion

    #region IVisualPathProvider

    /// <summary>
    /// Builds the path recursively up to the project, e.g. "Project » A » B". For a root unit with
    /// no project, the two empty parts leave leading spaces, which Trim removes.
    /// </summary>
    public string FullVisualPath {
      get {
        TestUnit parent = this.Parent;
        if(parent == null) {
          Project project = this.Project;
          return string.Format("{0} {1} {2}", project == null ? string.Empty : project.FullVisualPath, project == null ? string.Empty : VisualPathSeparator, this.Title).Trim();
        }
        return string.Format("{0} {1} {2}", parent.FullVisualPath, VisualPathSeparator, this.Title);
      }
    }

    /// <summary>
    /// The full path of the parent, or of the project for a root unit.
    /// </summary>
    public string FullVisualParentPath {
      get {
        TestUnit parent = this.Parent;
        if(parent == null) {
          Project project = this.Project;
          return project == null ? string.Empty : project.FullVisualPath;
        }
        return parent.FullVisualPath;
      }
    }

    /// <summary>
    /// Same shape as FullVisualPath but ends at the project's numbered path; titles of test units
    /// are added without numbers here.
    /// </summary>
    public string NumberedFullVisualPath {
      get {
        TestUnit parent = this.Parent;
        if(parent == null) {
          Project project = this.Project;
          return string.Format("{0} {1} {2}", project == null ? string.Empty : project.NumberedFullVisualPath, project == null ? string.Empty : VisualPathSeparator, this.Title).Trim();
        }
        return string.Format("{0} {1} {2}", parent.NumberedFullVisualPath, VisualPathSeparator, this.Title);
      }
    }

    #endregion

    #region Load / Store / Reload / Delete

    #region Public Methods > Property Grid Support

    /// <summary>
    /// Adds all properties of this instance to the property grid.
    /// </summary>
    /// <param name="grid">The grid to add the properties to.</param>
    public override void AddToPropertyGrid(ExtendedPropertyTable grid) {
      // Adds ParentID to the rows the base class puts in the grid.
      base.AddToPropertyGrid(grid);
      grid[Resources.SR_AddToPropertyGrid_ParentID] = this.ParentID;
    }

    #endregion

    #region Load and Store Methods

    /// <summary>
    /// The BeforeLoad check returns a context that the AfterLoad check receives. The row must
    /// contain all nine columns read here, and they match the ones Store(DataRow) writes.
    /// </summary>
    public override void Load(DataRow row) {
      DependencyCheckContext dependencyCheckContext = this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
      base.Load(row);
      DBHelper.ReadField(out this._parentID, row["ParentID"]);
      DBHelper.ReadField(out this._title, row["Title"]);
      DBHelper.ReadField(out this._description, row["Description"]);
      DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
      DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
      DBHelper.ReadField(out this._entailDefaultTestVariantPreset, row["EntailDefaultTestVariantPreset"]);
      DBHelper.ReadField(out this._defaultTestVariantPresetID, row["DefaultTestVariantPresetID"]);
      DBHelper.ReadField(out this._parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
      DBHelper.ReadField(out this._headingNumbers, row["HeadingNumbers"]);
      this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, dependencyCheckContext);
    }

    /// <summary>
    /// Zero IDs and empty strings are written as DBNull; the column list must stay in step with
    /// Load.
    /// </summary>
    protected internal override void Store(DataRow row) {
      base.Store(row);
      row["ParentID"] = DBHelper.WriteField(this.ParentID, NullBehaviour.ConvertZeroToDBNull);
      row["Title"] = DBHelper.WriteField(this._title);
      row["Description"] = DBHelper.WriteField(this._description);
      row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
      row["ParentHierarchyIDs"] = DBHelper.WriteField(this._parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
      row["DefaultTestVariantPresetID"] = DBHelper.WriteField(this._defaultTestVariantPresetID, NullBehaviour.ConvertZeroToDBNull);
      row["EntailDefaultTestVariantPreset"] = DBHelper.WriteField(this._entailDefaultTestVariantPreset);
      row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(this._parentHierarchyOrderPositions, NullBehaviour.ConvertEmptyStringToDBNull);
      row["HeadingNumbers"] = DBHelper.WriteField(this._headingNumbers, NullBehaviour.ConvertEmptyStringToDBNull);
    }

    /// <summary>
    /// Opens an updater for this unit's row; CheckGetOrAddNewRow yields that row or a new one, and
    /// Update gets _id by ref so it can fill in the ID. The settings flushes and the AfterStore
    /// check run after the row is written, so OwnerID already holds the stored ID.
    /// </summary>
    public override void Store() {
      DependencyCheckContext dependencyCheckContext = this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
      using(IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater()) {
        updater.Open(new DataCacheInformation("TestSuits"), "SELECT * FROM [TestSuits] WHERE [ID]=@ID", this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", this.ID)));
        DataRow row = updater.CheckGetOrAddNewRow();
        this.Store(row);
        updater.Update(ref this._id, "TestSuits");
      }
      base.Store();
      ((PersistentDynamicSettings) ((IDynamicSettingsProvider) this).DynamicSettings).Flush();
      ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUser).Flush();
      ((PersistentDynamicSettings)((IDynamicSettingsProvider)this).DynamicSettingsUserMachine).Flush();
      this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, dependencyCheckContext);
    }

    /// <summary>
    /// An empty object has no row to reload, so nothing happens.
    /// </summary>
    public override void Reload() {
      if(!this.IsEmpty)
        this.Load(this.Project.TestUnitManager.GetTestUnitByIDCore(this.ID));
    }

    /// <summary>
    /// Deletes child units recursively and then child cases, clears test plan references to this
    /// unit or its children, and only then removes its own row, so no child row still points to
    /// this ID. The BeforeDelete context goes to the AfterDelete check.
    /// </summary>
    public override void Delete() {
      DependencyCheckContext dependencyCheckContext = this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
      foreach(TestUnit testUnit in this.ChildTestUnits)
        testUnit.Delete();
      foreach(TestCase testCase in this.ChildTestCases)
        testCase.Delete();

      // Reached through OwningManager.Project rather than this.Project.
      this.OwningManager.Project.TestUnitManager.NullifyElementOrChildrenTestPlanReferences(this);

			this.Project.DataQuerier.ExecuteNonQuery(@"DELETE FROM [TestSuits] WHERE [ID]=@ID", this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", this.ID)), new DataCacheInformation("TestSuits"));

      base.Delete();
      this.Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, dependencyCheckContext);
    }

    #endregion

    #endregion

    #region IPlannedTestUnitItem Members

    /// <summary>
    /// Looks up, through the TestUnitManager, the planned test unit that matches this unit in the
    /// given run.
    /// </summary>
    public PlannedTestUnit GetCorrespondingPlannedTestUnit(TestRun testRun) {
      return this.Project.TestUnitManager.GetCorrespondingPlannedTestUnit(testRun, this);
    }

    #endregion

    #region AsTree Generation Methods

    /// <summary>
    /// Puts this unit as the single top node and adds its child items beneath it.
    /// </summary>
    public ITree<TestUnitOrCaseOrVariantHolder> AsTree() {
      ITree<TestUnitOrCaseOrVariantHolder> result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
      INode<TestUnitOrCaseOrVariantHolder> txNode = result.AddChild(new TestUnitOrCaseOrVariantHolder(this));
      TestUnitController.DoGetTestUnitChildItems(this.Project, result, txNode, this);
      return result;
    }

    #endregion

    #region Copying Methods

    /// <summary>
    /// The cached settings objects are not taken over; they are created for this object on first access. Inline
    /// images are copied for the description that was just taken over.
    /// </summary>
    public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization) {
      base.CopyFrom(item, attributeMaterialization);
      TestUnit testUnit = (TestUnit) item;
      // Parent, order position and the cached hierarchy strings are copied as well, so the copy
      // sits in the same place as the source.
      this.ParentID = testUnit.ParentID;
      this._title = testUnit._title;
      this._description = testUnit._description;
      this._orderPosition = testUnit._orderPosition;
      this._parentHierarchyIDs = testUnit._parentHierarchyIDs;
      this._entailDefaultTestVariantPreset = testUnit._entailDefaultTestVariantPreset;
      this._defaultTestVariantPresetID = testUnit._defaultTestVariantPresetID;
      this._parentHierarchyOrderPositions = testUnit._parentHierarchyOrderPositions;
      this._headingNumbers = testUnit._headingNumbers;
      this._dynamicSettings = null;
      this._dynamicSettingsUser = null;
      this._dynamicSettingsUserMachine = null;
      InlineImageCopyController.CopyInlineImages(item, this, this._description);
    }

    #endregion

    #region Access Control Versions

    /// <summary>
    /// A user with the ProjectManager role gets every child; anyone else gets those children on
    /// which a deep permission check finds any permission. A new collection is returned and
    /// ChildTestUnits is left unchanged.
    /// </summary>
    public TestUnitCollection GetChildTestUnitsAC(User user) {
      // Rem: This code is now prepared to handle a specific
      // inheritance behaviour, where object permissions of a child object
      // may exceed those of the parent object. In other words that the
      // child object may have higher privileges (more privileges) than its
      // parent object.
      return new TestUnitCollection(this.ChildTestUnits.Where(childTestUnit =>
        this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, childTestUnit, AllowedObjectPermissions.Any, ChildCheckMode.Deep) ||
        UserManager.UserHasRole(user, UserRole.ProjectManager)));
    }

    /// <summary>
    /// Same filter as GetChildTestUnitsAC, applied to the direct child test cases.
    /// </summary>
    public TestCaseCollection GetChildTestCasesAC(User user) {
      // Rem: This code is now prepared to handle a specific
      // inheritance behaviour, where object permissions of a child object
      // may exceed those of the parent object. In other words that the
      // child object may have higher privileges (more privileges) than its
      // parent object.
      return new TestCaseCollection(this.ChildTestCases.Where(childTestCase =>
        this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, childTestCase, AllowedObjectPermissions.Any, ChildCheckMode.Deep) ||
        UserManager.UserHasRole(user, UserRole.ProjectManager)));
    }

    #endregion Access Control Versions

  } // class TestUnit

} // namespace
