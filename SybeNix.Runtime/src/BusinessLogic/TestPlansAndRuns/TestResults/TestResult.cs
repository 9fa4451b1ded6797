/*
 * Holds one row of the TestResults table: name, short name, HTML description with optional raw
 * Markdown, base64 image, text and chart colors, order position and cumulation bounds. Load reads
 * a DataRow into the fields and Store(DataRow) writes them back. Load, the parameterless Store and
 * Delete each wrap their database work in a Before and an After dependency check that share one
 * reference tracker. Equality and hashing use ObjectID alone, while sorting uses OrderPosition,
 * then ID, then Name. GetEmpty and GetNull build in-memory placeholders that are recognised by
 * fixed ObjectID markers.
 */
using System;
using System.Data;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Strings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Helper.Colors;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

[System.Diagnostics.DebuggerDisplay("Mode = {_mode}, name = \"{_name}\", tree = \"{_mode}\"")]
public class TestResult : DBObjectBase, ITitle, IComparable<TestResult>, IOrderPosition, IDynamicSettingsProvider, IDescriptionAware,
    ICloneable
{
    #region ICloneable

    /// <summary>
    /// The copy gets its state through CopyFrom, including ObjectID, so it compares equal to the
    /// original under == and Equals.
    /// </summary>
    public object Clone()
    {
        var testResultCloned = new TestResult();
        testResultCloned.CopyFrom(this, AttributeMaterialization.Leave);
        return testResultCloned;
    }

    #endregion

    #region IComparable<TestResult>

    /// <summary>
    /// Orders by OrderPosition first. On a tie the lower ID wins: positions 3 and 3 with IDs 7 and
    /// 9 give a negative result, so ID 7 sorts first. Name, compared case-insensitively, decides
    /// only when the IDs are also equal.
    /// </summary>
    public int CompareTo(TestResult other)
    {
        var v = _orderPosition.CompareTo(other._orderPosition);
        if (v == 0)
        {
            if (_id != other._id)
                return _id.CompareTo(other._id);
            return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
        }

        return v;
    }

    #endregion

    #region IComparable

    /// <summary>
    /// Any object that is not a TestResult, null included, compares as equal (0) instead of
    /// throwing.
    /// </summary>
    public int CompareTo(object obj)
    {
        var v = obj as TestResult;
        if (v != null)
            return CompareTo(v);
        return 0;
    }

    #endregion

    #region Equals/==/

    public static bool operator ==(TestResult a, TestResult b) => Equals(a, b);

    public static bool operator !=(TestResult a, TestResult b) => !Equals(a, b);

    /// <summary>
    /// Two null references are equal, and a null never equals a non-null. Otherwise the ObjectID
    /// rule in equalsHelper decides.
    /// </summary>
    public static bool Equals(TestResult a, TestResult b)
    {
        if (ReferenceEquals(a, b))
            return true;
        if (a is not null && b is not null)
            return equalsHelper(a, b);
        return false;
    }

    /// <summary>
    /// Hash follows ObjectID so it agrees with Equals; changing ObjectID while the object sits in a
    /// hash set or dictionary strands it. A null ObjectID hashes to 0.
    /// </summary>
    public override int GetHashCode() => ObjectID?.GetHashCode() ?? 0;

    public override bool Equals(object obj)
    {
        var strB = obj as TestResult;
        return strB != null && equalsHelper(this, strB);
    }

    /// <summary>
    /// Two results whose ObjectID are both null count as equal. The placeholders from GetEmpty
    /// share one marker ObjectID, so any two of them are equal even though they are separate
    /// instances.
    /// </summary>
    private static bool equalsHelper(TestResult strA, TestResult strB)
    {
        if (strA.ObjectID is null && strB.ObjectID is null)
            return true;
        if (strA.ObjectID is null || strB.ObjectID is null)
            return false;
        return strA.ObjectID == strB.ObjectID;
    }

    #endregion

    #region Konstruktor

    /// <summary>
    /// Both color infos start with a null code, so their Color reads as Color.Empty rather than
    /// failing on a null reference.
    /// </summary>
    public TestResult()
    {
        TextColorInfo = new TestResultColorInfo(null);
        ChartColorInfo = new TestResultColorInfo(null);
    }

    #endregion

    #region class Properties

    public override string UserReadableObjectType => Resources.SR_TestResult_UserReadableObjectType_TestResult;

    public override string TableName => "TestResults";

    public override string ShortTableName => "TRS";

    private string _name;

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    private string _shortName;

    public string ShortName
    {
        get => _shortName;
        set => _shortName = value;
    }

    public TestResultColorInfo TextColorInfo { get; private set; }

    public TestResultColorInfo ChartColorInfo { get; private set; }

    /// <summary>
    /// Reading Image converts the stored base64 on each access. The using statement disposes that
    /// image once its size has been read, and a missing image gives Size.Empty.
    /// </summary>
    public Size ImageSize
    {
        get
        {
            using var image = Image;
            if (image is null)
                return Size.Empty;
            return image.Size;
        }
    }

    /// <summary>
    /// Returns an empty string, never null, when no image is stored.
    /// </summary>
    public string ImageSrcAsBase64 => _imageBase64 ?? string.Empty;

    protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestResult";

    private string _imageBase64;

    /// <summary>
    /// Only the base64 string is kept. The setter serialises the given image, and the getter
    /// rebuilds an image from the string on each read.
    /// </summary>
    public Image Image
    {
        get => ReportImageHelper.GetImageFromBase64(_imageBase64);
        set => _imageBase64 = ReportImageHelper.GetBase64FromImage(value);
    }

    private int _numericValue;

    public int NumericValue
    {
        get => _numericValue;
        set => _numericValue = value;
    }

    private int _cummulationMinValue;

    public int CumulationMinValue
    {
        get => _cummulationMinValue;
        set => _cummulationMinValue = value;
    }

    public int CumulationMaxValue { get; set; }

    private string _objectID;

    public string ObjectID
    {
        get => _objectID;
        set => _objectID = value;
    }

    /// <summary>
    /// Kept in the global dynamic settings rather than in a column. The getter passes true as the
    /// fallback for when no value is stored.
    /// </summary>
    public bool IsSelectableByEndUser
    {
        get => ConvertHelper.ToBoolean(DynamicSettings["IsSelectableByEndUser"], true);
        set => DynamicSettings["IsSelectableByEndUser"] = value;
    }

    /// <summary>
    /// Fixed ObjectID values that mark the in-memory placeholders made by GetEmpty and GetNull.
    /// IsEmptyResult and IsNullResult test for them.
    /// </summary>
    private const string OidEmpty = "ea41b911-9498-4100-a569-2f445ba25400";
    private const string OidNull = "078a619f-4eed-4f04-a58d-bdaf326e0239";

    /// <summary>
    /// A null ObjectID is treated as an empty string, so it matches neither marker.
    /// </summary>
    public bool IsNullResult => string.Equals(_objectID ?? string.Empty, OidNull);

    public bool IsEmptyResult => string.Equals(_objectID ?? string.Empty, OidEmpty);

    public bool IsNullOrEmptyResult => IsNullResult || IsEmptyResult;

    private string _imageKey;

    public string ImageKey
    {
        get => _imageKey;
        set => _imageKey = value;
    }

    public string ImageKeyIntelligent => ImageKey;

    private TestResultMode _mode;

    public TestResultMode Mode
    {
        get => _mode;
        set => _mode = value;
    }

    public bool IsClosable => TestResultController.IsTestResultModeBrowsable(_mode);

    #region IDynamicSettinsProvider

    /// <summary>
    /// Has no parent provider. Settings lookup goes straight to the Project as root.
    /// </summary>
    public IDynamicSettingsProvider ParentDynamicSettingsProvider => null;

    public IDynamicSettingsProvider RootSettingsProvider => Project;

    private ISettingsArrayAccess _dynamicSettings;

    /// <summary>
    /// Created on first access. The global, user and machine stores all have this result as owner
    /// and differ only by mode.
    /// </summary>
    public ISettingsArrayAccess DynamicSettings =>
        _dynamicSettings ??= new PersistentDynamicSettings(Project, this, true,
            PersistentDynamicSettings.SettingsModes.Global);

    private ISettingsArrayAccess _dynamicSettingsUser;

    public ISettingsArrayAccess DynamicSettingsUser =>
        _dynamicSettingsUser ??= new PersistentDynamicSettings(Project, this, true,
            PersistentDynamicSettings.SettingsModes.User);

    private ISettingsArrayAccess _dynamicSettingsUserMachine;

    public ISettingsArrayAccess DynamicSettingsUserMachine =>
        _dynamicSettingsUserMachine ??= new PersistentDynamicSettings(Project, this, true,
            PersistentDynamicSettings.SettingsModes.Machine);

    /// <summary>
    /// Settings are keyed by the database ID. A new object gets its ID only once Store has run.
    /// </summary>
    int IDynamicSettingsProvider.OwnerID => ID;

    string IDynamicSettingsProvider.OwnerTypeName => GetType().Name;

    #endregion

    #region IOrderPositionStoreProvider

    /// <summary>
    /// Writes only the OrderPosition column of this row, not the whole object.
    /// </summary>
    void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
    {
        Project.DataQuerier.ExecuteNonQuery(
            $@"UPDATE [TestResults] SET [OrderPosition]={_orderPosition} WHERE [ID]={ID}",
            new DataCacheInformation("TestResults"));
    }

    private int _orderPosition;

    public int OrderPosition
    {
        get => _orderPosition;
        set => _orderPosition = value;
    }

    #endregion

    public string Title
    {
        get => Name;
        set => Name = value;
    }

    public string TitleIntelligent => Name;

    public override string ToString() => TitleIntelligent;

    #region IDescriptionAware

    private string _description;

    /// <summary>
    /// The getter expands image folder placeholders for web use. The setter changes only the HTML
    /// text and leaves _descriptionRaw as it was.
    /// </summary>
    public string Description
    {
        get => GetDescription(ImageExpandMode.Web);
        set => _description = value;
    }

    private string _descriptionRaw;

    /// <summary>
    /// In Markdown mode, the stored raw text is returned when it is non-empty, and otherwise the
    /// HTML description is the fallback. In the other editor modes this is the HTML description.
    /// </summary>
    public string DescriptionRaw
    {
        get
        {
            if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                return Description;

            var raw = GetDescriptionRaw(ImageExpandMode.Web);
            return !string.IsNullOrEmpty(raw) ? raw : Description;
        }
        set
        {
            // In Markdown mode the HTML is derived from the Markdown, so both fields stay in step.
            // In the other modes the same text goes into both fields.
            _descriptionRaw = value;
            _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                ? MarkdownToHtmlConverter.Convert(value)
                : value;
        }
    }

    public string PlainTextDescription => GetPlainTextDescription(ImageExpandMode.Web);

    public string GetDescription(ImageExpandMode expandImagePaths) =>
        this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);

    public string GetDescriptionRaw(ImageExpandMode expandImagePaths) =>
        this.ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);

    public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

    /// <summary>
    /// Derives plain text from the web-expanded Description by stripping tags and then cleaning up
    /// HTML entities.
    /// </summary>
    public string GetPlainTextDescription(ImageExpandMode expandImagePaths) =>
        SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));

    public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.Web);

    public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths) =>
        DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);

    public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

    #endregion

    #endregion

    /// <summary>
    /// The BeforeLoad check returns a tracker that must be passed to the AfterLoad check at the
    /// end. Fields are read only after base.Load has run.
    /// </summary>
    public override void Load(DataRow row)
    {
        var referenceTracker =
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation {Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject});

        base.Load(row);

        DBHelper.ReadField(out _description, row["Description"]);
        DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
        DBHelper.ReadField(out _name, row["Name"]);
        DBHelper.ReadField(out _shortName, row["ShortName"]);
        DBHelper.ReadField(out _objectID, row["ObjectID"]);
        DBHelper.ReadField(out _imageBase64, row["ImageBase64"]);
        DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
        DBHelper.ReadField(out _numericValue, row["NumericValue"]);
        DBHelper.ReadField(out _cummulationMinValue, row["CummulationMinValue"]);
        // CumulationMaxValue is an auto-property and cannot be an out argument, so it is read into
        // a local and then assigned.
        DBHelper.ReadField(out int cumulationMaxValue, row["CummulationMaxValue"]);
        CumulationMaxValue = cumulationMaxValue;
        DBHelper.ReadField(out _imageKey, row["ImageKey"]);
        DBHelper.ReadField(out _mode, row["Mode"]);

        // The color infos are rebuilt from the stored raw codes, which replaces the instances set
        // by the constructor.
        TextColorInfo = new TestResultColorInfo(DBHelper.ReadFieldString(row["ColorCode"]));
        ChartColorInfo = new TestResultColorInfo(DBHelper.ReadFieldString(row["ChartColorCode"]));
        Project.DependencyManager.CheckDependencies(
            new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, referenceTracker);
    }

    /// <summary>
    /// Fills the given row only and does no database I/O. The columns match the ones Load reads,
    /// and colors are written as their raw codes.
    /// </summary>
    protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
        base.Store(row, storeOptions);

        row["Description"] = DBHelper.WriteField(_description);
        row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
        row["Name"] = DBHelper.WriteField(_name);
        row["ShortName"] = DBHelper.WriteField(_shortName);
        row["ObjectID"] = DBHelper.WriteField(_objectID);
        row["ImageBase64"] = DBHelper.WriteField(_imageBase64);
        row["ColorCode"] = DBHelper.WriteField(TextColorInfo.RawColorCode);
        row["ChartColorCode"] = DBHelper.WriteField(ChartColorInfo.RawColorCode);
        row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
        row["NumericValue"] = DBHelper.WriteField(_numericValue);
        row["CummulationMinValue"] = DBHelper.WriteField(_cummulationMinValue);
        row["CummulationMaxValue"] = DBHelper.WriteField(CumulationMaxValue);
        row["ImageKey"] = DBHelper.WriteField(_imageKey);
        row["Mode"] = DBHelper.WriteField(_mode);
    }

    /// <summary>
    /// Selects the row by ID and reuses it if found, otherwise adds a new one. Update takes _id by
    /// reference so it can write the ID back. The three settings stores are flushed afterwards, so
    /// they use the ID that Update has left in _id. The casts hold because the lazy getters create
    /// PersistentDynamicSettings instances.
    /// </summary>
    public override void Store(DBObjectStoreOptions storeOptions = null)
    {
        var referenceTracker =
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation {Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject});

        using (var adoNetUpdater = Project.DataQuerier.CreateUpdater())
        {
            adoNetUpdater.Open(new DataCacheInformation("TestResults"),
                $"SELECT * FROM [TestResults] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
            var row = adoNetUpdater.CheckGetOrAddNewRow();
            Store(row);
            adoNetUpdater.Update(ref _id, "TestResults");
        }

        base.Store(storeOptions);

        ((PersistentDynamicSettings) DynamicSettings).Flush();
        ((PersistentDynamicSettings) DynamicSettingsUser).Flush();
        ((PersistentDynamicSettings) DynamicSettingsUserMachine).Flush();
        // Reuses the tracker from the BeforeStore check so the two checks are paired.
        Project.DependencyManager.CheckDependencies(
            new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject
            }, referenceTracker);
    }

    /// <summary>
    /// Deletes the table row before base.Delete, inside the Before/After dependency pair, with the
    /// same tracker passed to both checks.
    /// </summary>
    public override void Delete()
    {
        var referenceTracker =
            Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation {Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject});

        Project.DataQuerier.ExecuteNonQuery($@"DELETE FROM [TestResults] WHERE [ID]={ID}",
            new DataCacheInformation("TestResults"));
        base.Delete();

        Project.DependencyManager.CheckDependencies(
            new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, referenceTracker);
    }

    /// <summary>
    /// The cast throws InvalidCastException when the source is not a TestResult. Color infos are
    /// cloned, so changing a color on the copy leaves the source alone. The three settings store
    /// references are shared with the source, not duplicated. ObjectID is copied too, so the copy
    /// equals the source.
    /// </summary>
    public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
        base.CopyFrom(source, attributeMaterialization);

        var testResultSource = (TestResult) source;
        _name = testResultSource._name;
        _shortName = testResultSource._shortName;
        _description = testResultSource._description;
        _descriptionRaw = testResultSource._descriptionRaw;
        TextColorInfo = TestResultColorInfo.Clone(testResultSource.TextColorInfo);
        ChartColorInfo = TestResultColorInfo.Clone(testResultSource.ChartColorInfo);
        _imageBase64 = testResultSource._imageBase64;
        _orderPosition = testResultSource._orderPosition;
        _numericValue = testResultSource._numericValue;
        _cummulationMinValue = testResultSource._cummulationMinValue;
        CumulationMaxValue = testResultSource.CumulationMaxValue;
        _objectID = testResultSource._objectID;
        _imageKey = testResultSource._imageKey;
        _mode = testResultSource._mode;
        _dynamicSettings = testResultSource._dynamicSettings;
        _dynamicSettingsUser = testResultSource._dynamicSettingsUser;
        _dynamicSettingsUserMachine = testResultSource._dynamicSettingsUserMachine;

        // Inline images in the description are copied for this object, and _description is
        // replaced with the text that CopyInlineImages returns.
        _description = InlineImageCopyController.CopyInlineImages(source, this, _description,
            InlineImageCopyController.RenameKind.Auto);
    }

    /// <summary>
    /// Builds an unsaved placeholder with ID -5 and the empty marker ObjectID. Each call makes a
    /// new instance, but all of them compare equal through ObjectID.
    /// </summary>
    public static TestResult GetEmpty(Project project)
    {
        var testResultEmpty = project.TestResultManager.CreateNewTestResult();
        testResultEmpty.Name = project.DBStringManager.GetStringValueIntelli(DBStringPredefines.EmptyTestResult);
        testResultEmpty.Description = Resources.SR_TestResult_Empty_EmptyTestResult;
        testResultEmpty.Mode = TestResultMode.None;
        testResultEmpty.ImageKey = "none";
        testResultEmpty._objectID = OidEmpty;
        testResultEmpty._id = -5;
        return testResultEmpty;
    }

    /// <summary>
    /// Works like GetEmpty but uses ID -6, the null marker ObjectID and the predefined null-result
    /// name.
    /// </summary>
    public static TestResult GetNull(Project project)
    {
        var testResultNull = project.TestResultManager.CreateNewTestResult();
        testResultNull.Name = project.DBStringManager.GetStringValueIntelli(DBStringPredefines.NullTestResult);
        testResultNull.Description = Resources.SR_TestResult_Empty_EmptyTestResult;
        testResultNull.Mode = TestResultMode.None;
        testResultNull.ImageKey = "none";
        testResultNull._objectID = OidNull;
        testResultNull._id = -6;
        return testResultNull;
    }

    /// <summary>
    /// Not built here. It asks the test run manager for the result whose mode is Partially.
    /// </summary>
    public static TestResult GetPartially(Project project) =>
        project.TestRunManager.GetTestResultWithMode(TestResultMode.Partially);
}
