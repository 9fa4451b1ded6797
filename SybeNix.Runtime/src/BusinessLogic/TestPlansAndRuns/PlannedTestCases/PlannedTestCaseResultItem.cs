/*
 * Maps one row of RunnableTestCaseResultItems, a recorded execution result for a planned test case
 * variant, to an object that the rest of the runtime can reach through many capability interfaces.
 * Load copies the row's columns into private fields. Store(DataRow) checks vendor-import locks,
 * retest evidence and prerequisites, then writes the fields back. Store() wraps that in dependency
 * checks, a change-log guard and a row updater. Staged state (pending automation evidence, retest
 * note batches, guest attribution) is held in fields, folded into the row during Store(DataRow),
 * then cleared. Most other members pass the object to a Project manager keyed by ID and TableName.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Diagnostics;
  using System.Linq;
  using System.Net;
  using System.Text;
  using BugTracker;
  using BugTracker.Settings.PropertyGridProvider;
  using Chaining;
  using ChangeLog;
  using Code.Helper;
  using Code.Sys;
  using Dependencies;
  using Hierarchy;
  using Path;
  using Attachments;
  using Attributes;
  using Attribute = Attributes.Attribute;
  using DescriptionAndAttachmentInheritanceHelper = Projects.DescriptionAndAttachmentInheritanceHelper ;

  using Ralvenor.VoyagerLibrary.Core.Data;
  using Ralvenor.VoyagerLibrary.Core.Data.Caching;
  using Base;
  using Code.Data;
  using PersistentCaching;
  using Projects;
  using Projects.Settings;
  using Quicks.Styles;
  using TestRuns;
  using TestResults;
  using TestResults.Cumulation;
  using AutomationImports;
  using UserManagement;
    using Quicks;
    using ZetaHtmlEditControl.Code.Html;
    using VelbeLio;
    using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The debugger shows the private DebuggerDisplay string, which reads TestResult and
    /// UserModified and so may trigger lookups through the project.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
  public class PlannedTestCaseResultItem: DBObjectBase,IComparable<PlannedTestCaseResultItem>, IComparable, IAttachmentAware, ISimpleAttachmentAware, Code.Sys.IDescriptionAware, IAttributeAware, ITestResultAware, IPersistentCacheAware, ICloneable, IHierarchy, IChangeLogProvider, ISimpleResultItem, IChainElement, IBugTrackerAware, IDynamicSettingsProvider
  {
    /// <summary>
    /// Set by Load and CopyFrom and written back unchanged by Store, unlike DateStarted, which
    /// Store may replace.
    /// </summary>
    private DateTime _dateFinished;
    private string _description;
    /// <summary>
    /// Source text as typed. In Markdown editor mode _description holds the HTML converted from it.
    /// </summary>
    private string _descriptionRaw;
    private TimeSpan _duration;
    private ISettingsArrayAccess _dynamicSettings;
    private ISettingsArrayAccess _dynamicSettingsUser;
    private ISettingsArrayAccess _dynamicSettingsUserMachine;
    /// <summary>
    /// The TestResultID as last loaded or stored. Store() compares it with _testResultID to decide
    /// whether the after-store dependency check is forced.
    /// </summary>
    private int _initialTestResultID;
    /// <summary>
    /// True when this item was copied from an already persisted item (source ID &gt; 0). It is
    /// passed to the retest and prerequisite checks in Store(DataRow).
    /// </summary>
    private bool _prerequisiteHistoryCopy;
    private string _parentHierarchyIDs;
    /// <summary>
    /// HTML-stripped copy of _description, kept in step by the Description and DescriptionRaw
    /// setters and by Load, and written to the PlainTextDescription column.
    /// </summary>
    private string _plainTextDescription;
    private int _plannedTestCaseID;
    private int _plannedTestCaseVariantID;
    private string _resultNotesDescription;
    private string _resultsObtainedDescription;
    private int _testResultID;
    private string _testingUserSamName;
    /// <summary>
    /// The TestResultID for which _cachedTestResult was fetched. The TestResult getter fetches
    /// again whenever the two differ.
    /// </summary>
    private int? _cachedTestResultId;
    private TestResult _cachedTestResult;
    /// <summary>
    /// Staged retest note batch, its stamp, and a stamp whose batch is to be removed.
    /// StoreRetestTrackerNotes consumes all three on the next store and resets them.
    /// </summary>
    private JObject nextRetestNoteBatch;
    private string nextRetestNoteStamp;
    private string discardedRetestNoteStamp;

    /// <summary>
    /// The serialized automation evidence that is stored in result items
    /// that are created by test automation.
    /// </summary>
    public string AutomationEvidence { get; set; }

    /// <summary>
    /// Evidence waiting to be serialized into AutomationEvidence on the next store.
    /// StoreAutomationEvidence clears it once it has been written.
    /// </summary>
    internal AutomationResultEvidence PendingAutomationEvidence { get; set; }

    /// <summary>
    /// Writes AutomationEvidence into the row, first serializing any pending evidence. It runs
    /// after the core columns have been written, so the fingerprint is taken from the row's new
    /// values.
    /// </summary>
    private void StoreAutomationEvidence(DataRow row)
    {
      // Tables without the column are left untouched, and the pending evidence stays staged.
      if (!row.Table.Columns.Contains("AutomationEvidence"))
      {
        return;
      }

      if (this.PendingAutomationEvidence != null)
      {
        // The with expression makes a copy of the pending record with ResultFingerprint replaced,
        // so the staged object itself is not changed.
        this.AutomationEvidence = Newtonsoft.Json.JsonConvert.SerializeObject(
          this.PendingAutomationEvidence with
          {
            ResultFingerprint = AutomationEvidenceService.Fingerprint(row)
          });
        // Clearing here means the same evidence is not serialized again with a newer fingerprint
        // on a later store.
        this.PendingAutomationEvidence = null;
        // Fresh automation evidence replaces any retest evidence already in the row.
        if (row.Table.Columns.Contains("RetestEvidence"))
        {
          row["RetestEvidence"] = DBNull.Value;
        }
      }

      // Empty or null evidence is stored as DBNull rather than as an empty string.
      row["AutomationEvidence"] = string.IsNullOrEmpty(this.AutomationEvidence)
        ? DBNull.Value
        : this.AutomationEvidence;
    }

    /// <summary>
    /// Copies every persisted field from another result item. Guest execution and vendor import
    /// evidence are not copied by this method.
    /// </summary>
    public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
    {
      base.CopyFrom(item,attributeMaterialization);
      var newChildItem = (PlannedTestCaseResultItem) item;
      // Example: copying from an item with ID 42 sets the flag; copying from an unsaved item with
      // ID 0 clears it.
      _prerequisiteHistoryCopy = newChildItem.ID > 0;
      // A copy starts without automation evidence, so it is never written with the source's
      // evidence.
      this.AutomationEvidence = null;
      this.PendingAutomationEvidence = null;

      _plannedTestCaseID = newChildItem._plannedTestCaseID;
      _plannedTestCaseVariantID = newChildItem._plannedTestCaseVariantID;
      _dateStarted = newChildItem._dateStarted;
      _dateFinished = newChildItem._dateFinished;
      _duration = newChildItem._duration;
      _testingUserSamName = newChildItem._testingUserSamName;
      _testResultID = newChildItem._testResultID;
      _initialTestResultID = newChildItem._initialTestResultID;
      _description = newChildItem._description;
      _descriptionRaw = newChildItem._descriptionRaw;
      _plainTextDescription = newChildItem._plainTextDescription;
      _resultsObtainedDescription = newChildItem._resultsObtainedDescription;
      _resultNotesDescription = newChildItem._resultNotesDescription;
      _parentHierarchyIDs = newChildItem._parentHierarchyIDs;
    }

    private string DebuggerDisplay => $"Result = {TestResult?.Name}, User = {UserModified?.NameIntelli}";

    bool ITestResultAware.IsReallyTestResultAware => true;

    public PlannedTestCaseResultItemDetailCollection Details => Project.TestRunManager.GetPlannedTestCaseResultItemDetails(this);
    
    public override string UserReadableObjectType => Properties.Resources.SR_PlannedTestCaseResultItem_UserReadableObjectType_PlannedTestCaseResultItem;
    
    /// <summary>
    /// While a guest execution is active (no tester name set) there is no internal user, so the
    /// getter returns null instead of looking one up.
    /// </summary>
    public User TestingUser
    {
      get =>
        ActiveGuestExecution != null
          ? null
          : Project?.UserManager.GetUserBySamName(_testingUserSamName);
      // Assigning null or an empty user stores null as the name, which makes a set GuestExecution
      // active again.
      set => _testingUserSamName = IsNullOrEmpty(value) ? null : value?.SamName;
    }

    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "PlannedTestCaseResultItem";

    public override string TableName => "RunnableTestCaseResultItems";
    
    public override string ShortTableName => "RTCRI";

    /// <summary>
    /// The stored text keeps image-folder placeholders. The getter expands them to absolute paths,
    /// and the setter stores its value as given.
    /// </summary>
    public string ResultNotesDescription
    {
      get => ExpandImageFolderPathPlaceHolders(_resultNotesDescription, ImageExpandMode.ToAbsolute);
      set => _resultNotesDescription = value;
    }

    public string ResultsObtainedDescription
    {
      get => ExpandImageFolderPathPlaceHolders(_resultsObtainedDescription, ImageExpandMode.ToAbsolute);
      set => _resultsObtainedDescription = value;
    }

    public string TestingUserSamName
    {
      get => _testingUserSamName;
      set => _testingUserSamName = value;
    }
    
    public TimeSpan Duration
    {
      get => _duration;
      set => _duration = value;
    }

    public DateTime DateFinished
    {
      get => _dateFinished;
      set => _dateFinished = value;
    }

    public DateTime DateStarted
    {
      get => _dateStarted;
      set => _dateStarted = value;
    }

    PlannedTestCaseResultItem ISimpleResultItem.RealResultItem => this;

    /// <summary>
    /// Looked up by ID on every read. The setter changes only the test case ID and leaves the
    /// variant ID alone.
    /// </summary>
    public PlannedTestCase PlannedTestCase
    {
      get => Project.TestRunManager.GetPlannedTestCaseByID(_plannedTestCaseID);
      set => _plannedTestCaseID = IsNullOrEmpty(value) ? 0 : value.ID;
    }

    /// <summary>
    /// The setter keeps both IDs consistent: a variant brings its own PlannedTestCaseID, and null
    /// or an empty variant resets both IDs to 0.
    /// </summary>
    public PlannedTestCaseVariant PlannedTestCaseVariant
    {
      get => Project.TestRunManager.GetPlannedTestCaseVariantByID(_plannedTestCaseVariantID);
      set
      {
        if (value == null || IsNullOrEmpty(value))
        {
          _plannedTestCaseID = 0;
          _plannedTestCaseVariantID = 0;
        }
        else
        {
          _plannedTestCaseID = value.PlannedTestCaseID;
          _plannedTestCaseVariantID = value.ID;
        }
      }
    }
    
    public int PlannedTestCaseID
    {
      get => _plannedTestCaseID;
      set => _plannedTestCaseID = value;
    }

    public int PlannedTestCaseVariantID
    {
      get => _plannedTestCaseVariantID; 
      set => _plannedTestCaseVariantID = value;
    }

    void IAttachmentAware.DeleteAllAttachments() => AttachmentManager.DeleteAllAttachments(this);
    public AttachmentCollection Attachments => Project.AttachmentManager.GetAttachmentsForObject(this);
    public AttachmentCollection EffectiveInheritedAttachments => DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this);
    
    /// <summary>
    /// DateStarted starts as DateTime.Now (see _dateStarted), so only a row or caller that sets
    /// DateTime.MinValue marks the result as empty.
    /// </summary>
    public bool IsEmptyResult => DateStarted == DateTime.MinValue;

    int ISimpleAttachmentAware.ID => ID;
    
    string ISimpleAttachmentAware.Type => TableName;

    /// <summary>
    /// Result items define no default style for children; the setters discard what they are given.
    /// </summary>
    AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements { get => null; set { } }
    AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements { get => null!; set { } }
    
    AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement =>
      Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCaseResultItems);

    AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement =>
      Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.PlannedTestCaseResultItems2);

    /// <summary>
    /// Child styles are kept in the global dynamic settings, so storing them means flushing those
    /// settings.
    /// </summary>
    void IAttributeAware.StoreDefaultAttributeStyleForChildElements() =>
      ((IDynamicSettingsProvider)this).DynamicSettings.Flush();
    
    int IAttributeAware.ID => ID;
    
    string IAttributeAware.Type => TableName;

    public Attribute GetAttribute(string attributeName, AttributeStyleField field) => 
      Project.AttributeManager.GetAttribute(this, attributeName, field);

    public Attribute GetAttribute(string attributeName, bool inheritedToo) =>
      Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);

    AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);
    
    void IAttributeAware.DeleteAllAttributes() => Project.AttributeManager.DeleteAllAttributes(this);
    
    AttributeCollection IAttributeAware.PromotedAttributes => Project.AttributeManager.GetPromotedAttributesForObject(this);

    AttributeCollection IAttributeAware.PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);
    public AttributeCollection PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

    Attribute IAttributeAware.GetAttribute(AttributeStyleField field) => Project.AttributeManager.GetAttribute(this,field);
    public Attribute GetAttribute(AttributeStyleField field) => Project.AttributeManager.GetAttribute(this, field);
    
    /// <summary>
    /// The attribute parent is the planned test case, while the hierarchy and test-result parents
    /// (below) are the variant.
    /// </summary>
    IAttributeAware IAttributeAware.ParentAttributeAware => this.PlannedTestCase;

    /// <summary>
    /// Each access reloads Details through the TestRunManager before casting.
    /// </summary>
    IAttributeAware[] IAttributeAware.ChildAttributeAwares => Details.Cast<IAttributeAware>().ToArray();
    
    AttributeCollection IAttributeAware.CumulatedEffectiveAttributes =>
      Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

    int IChangeLogProvider.TableID => ID;

    string IChangeLogProvider.TableName => TableName;
    
    Project IChangeLogProvider.Project => Project;

    /// <summary>
    /// Clones (copies) this object.
    /// </summary>
    /// <returns>Cloned (copied) object.</returns>
    public object Clone()
    {
      var plannedTestCaseResultItem = Project.TestRunManager.CreateNewPlannedTestCaseResultItem(Project.Context.Host.CurrentUser);
      plannedTestCaseResultItem.CopyFrom(this, AttributeMaterialization.Leave);
      return plannedTestCaseResultItem;
    }

    public int CompareTo(object obj)
    {
      var p = (PlannedTestCaseResultItem) obj;
      return CompareTo(p);
    }

    /// <summary>
    /// Sorts by ID in descending order. Example: IDs 5 and 9 give 5.CompareTo(9) = -1, times -1 =
    /// 1, so the item with ID 9 comes first.
    /// </summary>
    public int CompareTo(PlannedTestCaseResultItem other)
    {
      return -1 * ID.CompareTo(other.ID);
    }

    /// <summary>
    /// The getter expands image placeholders to absolute paths. The setter also recomputes the
    /// plain-text copy, so both fields change together.
    /// </summary>
    public string Description
    {
      get => GetDescription(ImageExpandMode.ToAbsolute); 
      set
      {
        _description = value;
        _plainTextDescription = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(value));
      }
    }

    /// <summary>
    /// Outside Markdown mode this is the same as Description. In Markdown mode it returns the raw
    /// source, or the HTML description when no raw text was stored.
    /// </summary>
    public string DescriptionRaw
    {
      get
      {
        if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
        {
          return Description;
        }

        var raw = GetDescriptionRaw(ImageExpandMode.ToAbsolute);
        if (!string.IsNullOrEmpty(raw))
        {
          return raw;
        }

        return Description;
      }
      set
      {
        // The raw value is always kept. The HTML description is derived from it: converted in
        // Markdown mode, copied as is otherwise.
        _descriptionRaw = value;

        if (Project.Settings.TextEditorMode == TextEditorMode.Markdown)
        {
          _description = MarkdownToHtmlConverter.Convert(value);
        }
        else
        {
          _description = value;
        }

        // Plain text comes from the derived HTML, not from the raw input.
        _plainTextDescription = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(_description));
      }
    }

    /// <summary>
    /// The text is taken from Description, so image paths are expanded to absolute whatever mode is
    /// passed to GetPlainTextDescription.
    /// </summary>
    public string PlainTextDescription =>  GetPlainTextDescription(ImageExpandMode.ToAbsolute);
    public string GetDescription(ImageExpandMode expandImagePaths = ImageExpandMode.ToAbsolute) => ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
    public string GetDescriptionRaw(ImageExpandMode expandImagePaths = ImageExpandMode.ToAbsolute) => ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
    
    public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);
    public string GetPlainTextDescription(ImageExpandMode expandImagePaths) => SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));

    /// <summary>
    /// Gets the final description of the result. We first take the current description. If it
    /// is empty we take the description of the associated test case.
    /// </summary>
    public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.ToAbsolute);

    public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths) => DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);

    public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

    /// <summary>
    /// Dynamic settings inherit from the test run of the planned test case, with the project as
    /// root.
    /// </summary>
    public IDynamicSettingsProvider ParentDynamicSettingsProvider => PlannedTestCase.TestRun;
    public IDynamicSettingsProvider RootSettingsProvider => Project;

    /// <summary>
    /// Each of the three settings stores is created on first access and then reused until
    /// CopyDynamicSettingsFrom replaces it.
    /// </summary>
    public ISettingsArrayAccess DynamicSettings =>
      _dynamicSettings ?? (_dynamicSettings =
        new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global));

    public ISettingsArrayAccess DynamicSettingsUser =>
      _dynamicSettingsUser ?? (_dynamicSettingsUser =
        new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User));

    public ISettingsArrayAccess DynamicSettingsUserMachine =>
      _dynamicSettingsUserMachine ?? (_dynamicSettingsUserMachine =
        new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));

    int IDynamicSettingsProvider.OwnerID => ID;
    string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;
    
    int IPersistentCacheAware.ID => ID;
    
    string IPersistentCacheAware.Type => TableName;
    
    PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems =>
      Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);

    void IPersistentCacheAware.ClearCache() => Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);

    string IPersistentCacheAware.GetCacheValueString(string key) =>
      Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);

    int IPersistentCacheAware.GetCacheValueInteger(string key) =>
      Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);

    long IPersistentCacheAware.GetCacheValueLong(string key) =>
      Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);

    decimal IPersistentCacheAware.GetCacheValueDecimal(string key) =>
      Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);

    bool IPersistentCacheAware.GetCacheValueBoolean(string key) =>
      Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);

    DateTime IPersistentCacheAware.GetCacheValueDateTime(string key) =>
      Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);

    void IPersistentCacheAware.SetCacheValueString(string key, string value) =>
      Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueInteger(string key, int value) =>
      Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueLong(string key, long value) =>
      Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueBoolean(string key, bool value) =>
      Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value) =>
      Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueDateTime(string key, DateTime value) =>
      Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);

    string[] IPersistentCacheAware.GetCacheValueStringArray(string key) =>
      Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);

    int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key) =>
      Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);

    void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value) =>
      Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);

    void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value) =>
      Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
    

    /// <summary>
    /// In the result tree the parent is the variant, so its ID is the parent ID.
    /// </summary>
    int ITestResultAware.ParentTestResultID => _plannedTestCaseVariantID;

    ITestResultAware ITestResultAware.ParentTestResultAware => PlannedTestCaseVariant;

    ITestResultAware[] ITestResultAware.ChildTestResultAwares =>
      Details.Cast<ITestResultAware>().ToArray();

    bool ITestResultAware.HasOwnTestResult => true;
    
    /// <summary>
    /// Every cumulation call builds a new info from this item alone. Nothing is cached, so the
    /// invalidate and set hooks below have no state to change.
    /// </summary>
    TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(
      object userState) =>
      TestResultCumulationInfo.Create(this);

    TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(
      object userState) =>
      TestResultCumulationInfo.Create(this);

    void ITestResultAware.InvalidateCachedCumulatedTestResult()
    {
    }

    void ITestResultAware.SetCachedCumulatedTestResult(
      TestResultCumulationInfo value)
    {
    }

    TestResultCumulationInfo ITestResultAware.GetCachedCumulatedTestResult() =>
      TestResultCumulationInfo.Create(this);

    public IsResultToAddRelevantForParent IsRelevantForParent => IsResultToAddRelevantForParent.Yes;

    public string GetDescriptionExcerpt(int maxChars) => SybeNixHtmlHelper.GetHtmlExcerpt(_description, maxChars,HtmlExcerptOptions.ReplaceLineBreaks);

    /// <summary>
    /// Gives the target its own clones of the other item's three settings stores, bound to the
    /// target's project and owner. Reading the other item's properties creates its stores first if
    /// they don't exist yet.
    /// </summary>
    public static void CopyDynamicSettingsFrom(PlannedTestCaseResultItem plannedTestCaseResultItem, PlannedTestCaseResultItem other)
    {
      plannedTestCaseResultItem._dynamicSettings = ((PersistentDynamicSettings)other.DynamicSettings).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
      plannedTestCaseResultItem._dynamicSettingsUser = ((PersistentDynamicSettings)other.DynamicSettingsUser).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
      plannedTestCaseResultItem._dynamicSettingsUserMachine = ((PersistentDynamicSettings)other.DynamicSettingsUserMachine).Clone(plannedTestCaseResultItem.Project, plannedTestCaseResultItem);
    }

    /// <summary>
    /// Returns 0 when the planned test case can't be found, instead of throwing.
    /// </summary>
    public int TestCaseID
    {
      get
      {
        var ptc = PlannedTestCase;
        if (ptc != null)
        {
          return ptc.TestCaseID;
        }

        return 0;
      }
    }

    public int TestCaseVariantID
    {
      get
      {
        var ptcVariant = PlannedTestCaseVariant;
        if (ptcVariant != null)
        {
          return ptcVariant.TestCaseVariantID;
        }

        return 0;
      }
    }

    public string VisualParentPath
    {
      get
      {
        var ptc = PlannedTestCase;
        if (ptc != null)
        {
          return ptc.VisualPath;
        }

        return string.Empty; 
      }
    }

    /// <summary>
    /// Joins the parent path, the separator with a space on each side, and Title. With no planned
    /// test case the parent path is empty, so the result starts with the separator.
    /// </summary>
    public string VisualPath
    {
      get
      {
        var parentPath = VisualParentPath;
        var s = new StringBuilder(parentPath);
        s.Append($" {VisualPathHelper.VisualPathSeparator} ");
        s.Append(Title);
        return s.ToString();
      }
    }

    /// <summary>
    /// The summary is the planned test case's title. The description is this item's HTML
    /// description with tags and entities removed, then trimmed.
    /// </summary>
    void IBugTrackerAware.GetInformation(out string summary, out string description)
    {
      var plannedTestCase = PlannedTestCase;
      summary = plannedTestCase.TitleIntelligent;
      description = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(GetDescription(ImageExpandMode.ToAbsolute)));

      if (!string.IsNullOrEmpty(description))
      {
        description = description.Trim();
      }
    }

    public BugTrackerPropertyGridProviderBase CreatePropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase) =>
      new PlannedTestCaseResultItemPropertyGridProvider(bugTrackerModuleBase, this);

    BugTrackerPropertyGridProviderBase IBugTrackerAware.CreateChildPropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase) =>
      new TestResultPropertyGridProvider(bugTrackerModuleBase, TestResult);

    void IBugTrackerAware.Store() => Store();
    
    public string Title => PlannedTestCase?.TitleIntelligent;

    /// <summary>The planned test case's test case and test run, under the names older readers use.</summary>
    public TestUnitsAndCases.TestCases.TestCase TestCase => PlannedTestCase?.TestCase;

    public TestRun TestRun => PlannedTestCase?.TestRun;

    DateTime ISimpleResultItem.CumulationRelevantDate => _dateStarted;

    string[] IChainElement.ChainUniqueIDs
    {
      get => ChainingManager.GetChainUniqueIDs(this);
      set => ChainingManager.SetChainUniqueIDs(this, value);
    }

    void IChainElement.AddChainUniqueID(string chainUniqueID) => ChainingManager.AddChainUniqueID(this, chainUniqueID);

    void IChainElement.RemoveChainUniqueID(string chainUniqueID) => ChainingManager.RemoveChainUniqueID(this, chainUniqueID);

    string IChainElement.ChainItemTableName => TableName;

    int IChainElement.ChainItemID => ID;

    string IChainElement.ChainItemName => Title;

    string IChainElement.ChainItemUserReadableType => UserReadableObjectType;

    string IChainElement.ChainItemVisualParentPath => VisualParentPath;

    string IChainElement.ChainItemCustomStatus => TestResult?.TitleIntelligent;

    /// <summary>
    /// cannot be created using a HotLink, so no alternative URL is offered either.
    /// </summary>
    bool IChainElement.IsHotLinkable => false; // cannot be created using a HotLink

    string IChainElement.GetAlternativeOpenUrl(Projects.Project project) => null;

    int IBugTrackerAware.ID => ID;
    
    string IBugTrackerAware.Type => TableName;
    
    Project IBugTrackerAware.Project => Project;

    string IBugTrackerAware.VisualPath => VisualPath;

    IDescriptionAware IBugTrackerAware.AssociatedDescriptionAware => PlannedTestCase;

    IAttributeAware IBugTrackerAware.AssociatedAttributeAware => this;

    /// <summary>
    /// Attribution of a guest execution.
    /// </summary>
    public GuestTestExecution GuestExecution { get; internal set; }

    /// <summary>
    /// The guest execution, as long as no tester name is set.
    /// </summary>
    public GuestTestExecution ActiveGuestExecution =>
      string.IsNullOrWhiteSpace(TestingUserSamName) ? GuestExecution : null;

    public string TestingUserDisplayName =>
      this.ActiveGuestExecution?.DisplayName ?? this.TestingUser?.NameIntelli;

    /// <summary>
    /// Builds a guest attribution only when the invitation column exists, holds a non-empty Guid,
    /// and the name column holds a non-blank string. A DBNull in either column fails the type
    /// pattern and leaves GuestExecution null.
    /// </summary>
    private void ReadGuestExecution(DataRow row)
    {
      GuestTestExecution execution = null;
      if (row.Table.Columns.Contains("GuestTesterInvitationId") &&
          row["GuestTesterInvitationId"] is Guid id && id != Guid.Empty &&
          row["GuestTesterName"] is string name && !string.IsNullOrWhiteSpace(name))
      {
        execution = new GuestTestExecution(id, name);
      }

      this.GuestExecution = execution;
    }

    /// <summary>
    /// Writes guest attribution only when one is set. A null execution returns early, so the row's
    /// existing guest columns stay as they are.
    /// </summary>
    private void StoreGuestExecution(DataRow row)
    {
      var execution = this.GuestExecution;
      if (execution == null)
      {
        return;
      }

      // Invariant guard: the id and name are stored together or not at all.
      if (execution.InvitationId == Guid.Empty ||
          string.IsNullOrWhiteSpace(execution.Name) ||
          execution.Name.Length > 200)
      {
        // Example: a name of 201 characters, an empty Guid or a blank name stops the whole store
        // with this exception.
        throw new InvalidOperationException("Invalid guest tester execution attribution.");
      }

      row["GuestTesterInvitationId"] = execution.InvitationId;
      row["GuestTesterName"] = execution.Name;
    }

    int IHierarchy.HierarchyItemID => ID;
    
    string IHierarchy.HierarchyItemTypeName => ShortTableName;
    
    int IHierarchy.ParentHierarchyItemID => _plannedTestCaseVariantID;

    IHierarchy[] IHierarchy.ChildHierarchyItems => Details.Cast<IHierarchy>().ToArray();
    
    IHierarchy IHierarchy.ParentHierarchyItem => PlannedTestCaseVariant;
    
    string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;
    
    bool IHierarchy.DoParticipateInResultCumulation => true;
    
    /// <summary>
    /// Recomputes the parent ID path and writes only that column with a direct parameterized
    /// UPDATE, without going through Store.
    /// </summary>
    void IHierarchy.RecalculateParentHierarchyIDs()
    {
      // The owner must be writable before anything is computed or written.
      TestRun.EnsureMetadataOwnerWritable(this.Project, this.ID, TableName);
      var ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
      this._parentHierarchyIDs = ids;
      this.Project.DataQuerier.ExecuteNonQuery($"UPDATE [RunnableTestCaseResultItems] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
        this.Project.DataQuerier.CreateParameterCollection(
          this.Project.DataQuerier.CreateParameter("@IDs", ids),
          this.Project.DataQuerier.CreateParameter("@ID", this.ID)),
        new DataCacheInformation("RunnableTestCaseResultItems"));
    }
    /// <summary>
    /// Result items can't be moved to a new parent; the call always throws.
    /// </summary>
    public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode) => throw new SybeNix.RuntimeBase.Code.Sys.NotApplicableException();
    HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestPlanSection;

    /// <summary>
    /// Loads all contents of a data row persistently. For more information read the base class definition.
    /// </summary>
    /// <param name="row">Row to load from.</param>
    public override void Load(DataRow row)
    {
      // Load conditions:
      DependencyCheckContext context =
        Project.DependencyManager.CheckDependencies(
          new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject });

      // The base fields are loaded first; the evidence and guest readers then run before the
      // item's own columns.
      base.Load(row);

      // Throws when the stored vendor evidence can't be parsed, so a bad value stops the load at
      // this point.
      this.ReadVendorImportEvidence(row);
      this.ReadGuestExecution(row);
      // Tables without the column, or a DBNull value, both give null evidence.
      this.AutomationEvidence = row.Table.Columns.Contains("AutomationEvidence") && row["AutomationEvidence"] is not DBNull
        ? Convert.ToString(row["AutomationEvidence"])
        : null;
      DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
      DBHelper.ReadField(out _plannedTestCaseVariantID, row["RunnableTestCaseVariantID"]);
      DBHelper.ReadField(out _dateStarted, row["DateStarted"]);
      DBHelper.ReadField(out _dateFinished, row["DateFinished"]);
      // Both duration columns are read into the same field. Because an out argument must be
      // assigned, the DurationSeconds value is the one that remains.
      DBHelper.ReadField(out _duration, row["DurationMinutes"],TimeSpanMode.Minutes);
      DBHelper.ReadField(out _duration, row["DurationSeconds"],TimeSpanMode.Seconds);
      DBHelper.ReadField(out _testingUserSamName, row["TestingUserSamName"]);
      DBHelper.ReadField(out _testResultID, row["TestResultID"]);
      DBHelper.ReadField(out _description, row["Description"]);
      DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
      // The plain-text copy is rebuilt from the loaded HTML instead of being read from the
      // PlainTextDescription column.
      _plainTextDescription = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(_description));
      DBHelper.ReadField(out _resultsObtainedDescription, row["ResultsObtainedDescription"]);
      DBHelper.ReadField(out _resultNotesDescription, row["ResultNotesDescription"]);
      DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);

      // Resets the baseline, so a later Store() forces dependency checks only when the result
      // changes after this load.
      _initialTestResultID = _testResultID;

      // Load conditions:
      Project.DependencyManager.CheckDependencies(
        new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, context);
    }

    /// <summary>
    /// Checks locks and validations, then writes every field into the row. The trailing helpers
    /// write evidence, guest attribution and retest notes after the core columns.
    /// </summary>
    protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
      // Refuses to change a result whose current test run was imported from a vendor.
      this.EnsureVendorResultCanChange();
      // When the row already points to another planned test case, that target's test run is
      // checked too. This covers moving a result between runs in either direction.
      if (row["RunnableTestCaseID"] is int targetTestCaseId &&
          targetTestCaseId != this._plannedTestCaseID)
      {
        this.Project.TestRunManager.GetPlannedTestCaseByID(targetTestCaseId)?.TestRun?.EnsureNotVendorImported();
      }

      // Retest evidence and prerequisite checks apply only to results that were not vendor
      // imported. Imported results instead have any retest evidence cleared.
      if (this.VendorImportEvidence == null)
      {
        RetestAnalysisService.PrepareEvidenceWrite(this, row,
          this._plannedTestCaseVariantID,
          this._prerequisiteHistoryCopy, this._testResultID,
          this._dateStarted, this._dateFinished);
        // The dictionary holds the values about to be written, so the evaluator can compare them
        // with the row's current contents before anything changes. The boolean passed after it is
        // true only when the current result's mode is Pass, Fail or Custom.
        TestPrerequisiteEvaluator.ValidateWrite(
          this.PlannedTestCaseVariant,
          row,
          new Dictionary<string, object>
          {
            ["RunnableTestCaseID"] = this._plannedTestCaseID,
            ["RunnableTestCaseVariantID"] = DBHelper.WriteField(this._plannedTestCaseVariantID, NullBehaviour.SetNull),
            ["TestResultID"] = DBHelper.WriteField(this._testResultID, NullBehaviour.SetNull),
            ["DateStarted"] = DBHelper.WriteField(this._dateStarted),
            ["DateFinished"] = DBHelper.WriteField(this._dateFinished),
            ["DurationSeconds"] = roundSeconds(this._duration),
            ["Description"] = DBHelper.WriteField(this._description),
            ["DescriptionRaw"] = DBHelper.WriteField(this._descriptionRaw),
            ["ResultsObtainedDescription"] = DBHelper.WriteField(this._resultsObtainedDescription),
            ["ResultNotesDescription"] = DBHelper.WriteField(this._resultNotesDescription)
          },
          this.Project.TestRunManager.GetTestResultByID(this._testResultID)?.Mode is
            TestResultMode.Pass or TestResultMode.Fail or TestResultMode.Custom,
          this._prerequisiteHistoryCopy,
          this.PlannedTestCase);
      }
      else if (row.Table.Columns.Contains("RetestEvidence"))
      {
        row["RetestEvidence"] = DBNull.Value;
      }

      // The base class writes its own columns before this item's columns.
      base.Store(row, storeOptions);
      
      row["RunnableTestCaseID"] = DBHelper.WriteField(_plannedTestCaseID);
      row["RunnableTestCaseVariantID"] = DBHelper.WriteField(_plannedTestCaseVariantID, NullBehaviour.SetNull);
      // May replace an unset start date with the current time; see GetDateStartedIntelligent.
      row["DateStarted"] = DBHelper.WriteField(GetDateStartedIntelligent());
      row["DateFinished"] = DBHelper.WriteField(_dateFinished);
      // Both columns are rounded up. Example: 90.2 seconds becomes 2 minutes and 91 seconds.
      row["DurationMinutes"] = DBHelper.WriteField(roundMinutes(_duration));
      row["DurationSeconds"] = DBHelper.WriteField(roundSeconds(_duration));
      // A missing tester is stored as an empty string rather than DBNull.
      row["TestingUserSamName"] = _testingUserSamName ?? string.Empty;
      row["TestResultID"] = DBHelper.WriteField(_testResultID, NullBehaviour.SetNull);
      row["Description"] = DBHelper.WriteField(_description);
      row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
      row["ResultsObtainedDescription"] = DBHelper.WriteField(_resultsObtainedDescription);
      row["ResultNotesDescription"] = DBHelper.WriteField(_resultNotesDescription);
      row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ToDBNull);
      row["PlainTextDescription"] = DBHelper.WriteField(_plainTextDescription);
      // Automation evidence must follow the core columns, because its fingerprint is computed from
      // the row.
      this.StoreAutomationEvidence(row);
      this.StoreVendorImportEvidence(row);
      this.StoreGuestExecution(row);
      this.StoreRetestTrackerNotes(row);
    }

    private void EnsureVendorResultCanChange() =>
      this.PlannedTestCase?.TestRun?.EnsureNotVendorImported();

    /// <summary>
    /// Example: with _dateStarted = MinValue and DateModified set to any other value, the current
    /// time is returned. If DateModified is also MinValue, MinValue is returned unchanged.
    /// </summary>
    private DateTime GetDateStartedIntelligent()
    {
      if (_dateStarted != DateModified && _dateStarted == DateTime.MinValue)
      {
        return DateTime.Now;
      }
      return _dateStarted;
    }

    /// <summary>
    /// Ceiling rounds any part of a unit up, so a non-zero duration below one minute is stored as
    /// 1.
    /// </summary>
    private static int roundMinutes(TimeSpan duration) {
      return (int) Math.Ceiling(duration.TotalMinutes);
    }

    private static int roundSeconds(TimeSpan duration) {
      return (int) Math.Ceiling(duration.TotalSeconds);
    }

    /// <summary>
    /// Stores the contents of this object persistently. For more information read the base class definition.
    /// </summary>
    /// <remarks>It is important to note that the local value <see cref="_initialTestResultID"/> works correctly only
    /// in this method. So never rely on this local variable in other methods like <see cref="Load"/>!</remarks>
    public override void Store(DBObjectStoreOptions storeOptions = null)
    {
      // The before-store context is kept and handed to the after-store check below, so the two
      // checks work as a pair.
      DependencyCheckContext dependencyContext = Project.DependencyManager.CheckDependencies(
        new DependencyCheckInformation {Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject});

      using (var changeLogItemGuard = new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
      {
        using (var updater = Project.DataQuerier.CreateUpdater())
        {
          // Selecting by ID returns no row for an unsaved item, so CheckGetOrAddNewRow then adds a
          // new one.
          updater.Open(new DataCacheInformation("RunnableTestCaseResultItems"),
            $@"SELECT *
                        FROM [RunnableTestCaseResultItems]
                        WHERE [ID]={ID}");
          var row = updater.CheckGetOrAddNewRow();
          Store(row, storeOptions);
          // _id is passed by reference so that the updater can set it after writing the row.
          updater.Update(ref this._id, "RunnableTestCaseResultItems");
        }
      }
      
      // Dynamic settings are flushed after the row is saved, so they are written under the item's
      // stored ID.
      base.Store(storeOptions);
      ((PersistentDynamicSettings)DynamicSettings).Flush();
      ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
      ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

      // Example: loaded with TestResultID 3 and stored with 7, Force becomes true. Stored again
      // with 7, the baseline is already 7 and Force is false.
      dependencyContext.Force = !(_initialTestResultID == _testResultID);

      Project.DependencyManager.CheckDependencies(
        new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject },
        dependencyContext);
      _initialTestResultID = _testResultID;
    }
    
    /// <summary>
    /// Deletes the contents of this object persistently. For more information read the base class definition.
    /// </summary>
    public override void Delete()
    {
      // The vendor check uses the test case ID stored in the database, not the in-memory one, so
      // changing PlannedTestCaseID in memory doesn't change which run is checked.
      if (ID > 0)
      {
        var storedTestCaseId =
          this.Project.DataQuerier.ExecuteValue($"SELECT [RunnableTestCaseID] FROM [RunnableTestCaseResultItems] WHERE [ID]={ID}");
        if (storedTestCaseId is int targetTestCaseId)
        {
          this.Project.TestRunManager.GetPlannedTestCaseByID(targetTestCaseId)?.TestRun?.EnsureNotVendorImported();
        }
      }

      // Recorded before the dependency check and before any rows are deleted.
      TestPrerequisiteEvaluator.RecordExecutionDeletion(this.PlannedTestCaseVariant);
      DependencyCheckContext dependencyContext = 
        Project.DependencyManager.CheckDependencies(
 new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject });

      // Delete dependent details
      Details.ForEach(delegate (PlannedTestCaseResultItemDetail d)
      {
        // Details are deleted before their parent row.
        d.Delete();
      });

      // Chain links are removed before the row itself is deleted.
      ChainingManager.DeleteChainReferences(this);

      // The row delete and the base delete share one change-log entry.
      using (var changeLogItemGuard = new ChangeLogItemGuard(this, ChangeLogOperationType.Delete))
      {
        Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [RunnableTestCaseResultItems] WHERE [ID]={ID}",
          new DataCacheInformation("RunnableTestCaseResultItems"));
        base.Delete();
      }

      Project.DependencyManager.CheckDependencies(
        new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, dependencyContext);
    }
    
    /// <summary>
    /// Reloads a essential informations of current item from the database.
    /// </summary>
    public override void Reload()
    {
      // Empty items are skipped. When the row no longer exists, the current field values are left
      // as they are.
      if (!IsEmpty)
      {
        DataAccessProtector.Protect(Project, delegate
          {
            var row = Project.TestRunManager.GetPlannedTestCaseResultItemByIDCore(ID);
            if (row != null)
            {
              Load(row);
            }
          });
      }
    }

    
    /// <summary>
    /// Stores the quick result.
    /// </summary>
    /// <param name="variant">The variant.</param>
    /// <param name="row">The row.</param>
    /// <param name="existingDetail">Option existing detail.</param>
    /// <param name="user">The user.</param>
    /// <param name="result">The result.</param>
    /// <param name="cells">The cells.</param>
    /// <param name="executionEvidence">Optional retest execution evidence.</param>
    /// <returns>The stored detail.</returns>
    public PlannedTestCaseResultItemDetail StoreQuickResultRow(PlannedTestCaseVariant variant,
      PlannedTestCaseQuickRow row, PlannedTestCaseResultItemDetail existingDetail,
      User user,
      TestResult result, IReadOnlyList<(SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleField StyleField, string Value)> cells,
      RetestExecutionEvidence executionEvidence = null)
    {
      // The quick row and its cells must exist before the detail and cells refer to them.
      row.StoreIfEmpty();
      row.EnsureCells();

      var m = Project.TestRunManager;
      // An existing detail is updated in place; otherwise a new one is created for the user.
      var d = existingDetail ?? m.CreateNewPlannedTestCaseResultItemDetail(user);
      d.PlannedQuickRow = row;
      d.PlannedTestCase = variant.PlannedTestCase;
      d.PlannedTestCaseVariant = variant;
      d.ResultItem = this;
      d.TestingUser = user;
      d.TestResult = result;
      d.OrderPosition = row.OrderPosition;
      // Evidence is bound before the detail is stored, so it is saved in the same store.
      if (executionEvidence != null)
      {
        RetestAnalysisService.BindExecution(d, executionEvidence);
      }

      // The detail is stored before its cells, which refer to it.
      d.Store();
      d.EnsureCells();
      // Each cell reuses the detail's cell for the same style field, or creates one; its
      // OrderPosition is its index in the list.
      for (int i = 0; i < cells.Count; i++)
      {
        var (fieldStyle, text) = cells[i];
        var pc = d.Cells.GetCellForStyleField(fieldStyle) ?? m.CreateNewPlannedTestCaseResultItemDetailCell();
        pc.PlannedTestCaseResultItemDetail = d;
        pc.QuickStyleField = fieldStyle;
        pc.PlannedTestCaseQuickCell = row.PlannedCells.GetCellForStyleField(fieldStyle);
        pc.ValueRaw = text;
        // Example: with no user and a ResultGeneric field, the text is HTML-encoded. Otherwise it
        // is converted from Markdown if the field allows it, and stored unchanged if not.
        pc.Value =
          user == null && fieldStyle.FieldMainType == QuickStyleFieldMainType.ResultGeneric
            ? WebUtility.HtmlEncode(text)
            : fieldStyle.FieldInfo.AllowMarkdown ? MarkdownToHtmlConverter.Convert(text) : text;
        pc.OrderPosition = i;
        pc.Store();
      }

      return d;
    }

    public int TestResultID
    {
      get => _testResultID;
      set => _testResultID = value;
    }

    
    /// <summary>
    /// The result is cached by ID. Changing TestResultID makes the next read fetch again, because
    /// the cached ID no longer matches.
    /// </summary>
    public TestResult TestResult
    {
      get
      {
        if (_cachedTestResult == null || _cachedTestResultId != _testResultID)
        {
          _cachedTestResult = Project?.TestRunManager.GetTestResultByID(_testResultID);
          _cachedTestResultId = _testResultID;
        }
        return _cachedTestResult;
      }
   
      set
      {
        // Clearing the cache guarantees a fetch on the next read, even when the new ID equals the
        // old one.
        _cachedTestResult = null;
        _testResultID = IsNullOrEmpty(value) ? 0 : value?.ID ?? 0;
      }
    }
    
    /// <summary>
    /// New items start with the current time, so IsEmptyResult is false until a row or caller sets
    /// DateTime.MinValue.
    /// </summary>
    DateTime _dateStarted = DateTime.Now;

    /// <summary>
    /// Stage a note batch that is added to the pending notes column
    /// when the result is stored next.
    /// </summary>
    public void BindRetestTrackerNotes(string stamp, string batch)
    {
      // The batch is parsed now, so malformed JSON throws here and not during the store.
      this.nextRetestNoteBatch = JObject.Parse(batch);
      this.nextRetestNoteStamp = stamp;
    }

    /// <summary>
    /// Drop a staged note batch and remove the batch with the given stamp on the next store.
    /// </summary>
    public void DiscardRetestTrackerNotes(string stamp)
    {
      // A later BindRetestTrackerNotes doesn't clear the discarded stamp, so a batch staged
      // afterwards is stored alongside the removal.
      this.nextRetestNoteBatch = null;
      this.nextRetestNoteStamp = null;
      this.discardedRetestNoteStamp = stamp;
    }

    /// <summary>
    /// Build or clear the durable notes fields from the staged state only.
    /// </summary>
    /// <param name="row">The row to store into.</param>
    private void StoreRetestTrackerNotes(DataRow row)
    {
      // With nothing staged the notes columns are left unchanged.
      if (this.nextRetestNoteBatch == null && this.discardedRetestNoteStamp == null)
      {
        return;
      }

      JArray betterHistoryColumn;
      // The pending column holds a JSON array of batches. DBNull or any non-string value starts a
      // new empty array.
      if (row["RetestNotesPending"] is string currentHistoryColumn)
      {
        betterHistoryColumn = JArray.Parse(currentHistoryColumn);
      }
      else
      {
        betterHistoryColumn = new JArray();
      }

      // A staged batch is appended before removals run, so a staged batch whose Revision equals
      // the discarded stamp is removed as well.
      if (this.nextRetestNoteBatch != null)
      {
        betterHistoryColumn.Add(this.nextRetestNoteBatch);
      }

      // Matching batches are collected with ToArray first, because removing tokens while
      // enumerating the array would break the enumeration.
      if (this.discardedRetestNoteStamp != null)
      {
        foreach (var batch in betterHistoryColumn.Where(batch =>
          (string)batch["Revision"] == this.discardedRetestNoteStamp).ToArray())
        {
          batch.Remove();
        }
      }

      // Example: one stored batch with Revision "a" and a discard of "a" leaves an empty array, so
      // both columns become DBNull.
      row["RetestNotesPending"] = betterHistoryColumn.Count == 0 ? DBNull.Value : betterHistoryColumn.ToString(Newtonsoft.Json.Formatting.None);
      // A non-empty array takes the staged stamp, or else a new Guid in "N" format (32 hex digits
      // without dashes).
      row["RetestNotesStamp"] = betterHistoryColumn.Count == 0 ? DBNull.Value : this.nextRetestNoteStamp ?? Guid.NewGuid().ToString("N");
      // All staged state is reset, so the next store doesn't add or remove the same batch again.
      this.discardedRetestNoteStamp = null;
      this.nextRetestNoteBatch = null;
      this.nextRetestNoteStamp = null;
    }

    /// <summary>
    /// Set only by ReadVendorImportEvidence and by internal callers; a non-null value switches
    /// Store(DataRow) away from the retest and prerequisite checks.
    /// </summary>
    public VendorImportedExecution VendorImportEvidence { get; internal set; }

    private void ReadVendorImportEvidence(DataRow row)
    {
      this.VendorImportEvidence = null;
      // A missing column or a non-string value leaves the evidence null, without any error.
      if (!row.Table.Columns.Contains("VendorImportEvidence") || row["VendorImportEvidence"] is not string raw)
      {
        return;
      }

      // The format is the outcome name, a pipe, and a round-trip ("O") timestamp. With a count of
      // 2, only the first pipe splits.
      var parts = raw.Split('|', 2);
      // Enum.TryParse also accepts numeric strings such as "99", so IsDefined is needed to reject
      // values that aren't declared in the enum.
      if (parts.Length != 2 ||
          !Enum.TryParse<VendorMigrationResultOutcome>(parts[0], out var outcome) ||
          !Enum.IsDefined(outcome) ||
          !DateTimeOffset.TryParseExact(parts[1], "O", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var recordedAt))
      {
        throw new VendorMigrationException("InvalidVendorResultEvidence");
      }

      // The timestamp is converted to UTC before it is kept.
      this.VendorImportEvidence = new VendorImportedExecution(outcome, recordedAt.ToUniversalTime());
    }

    private void StoreVendorImportEvidence(DataRow row)
    {
      // Null evidence writes nothing, so the row keeps its existing value.
      if (this.VendorImportEvidence is { } evidence)
      {
        row["VendorImportEvidence"] = evidence.ToStorageValue();
      }
    }
  }
}
