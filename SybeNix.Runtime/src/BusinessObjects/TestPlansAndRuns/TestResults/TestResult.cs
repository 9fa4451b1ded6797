/*
 * Defines one test result definition (its name, mode, colors, icon, numeric value and cumulation
 * bounds) and moves it to and from a row of the TestResults table. Load and the row-level Store
 * copy the same set of columns between the fields and a DataRow. The public Store and Delete wrap
 * their database work in paired Before and After dependency checks that share the context returned
 * by the first check. Equality and hashing rest on the ObjectID string alone, while ordering uses
 * order position, then ID, then name. Empty and Null build fresh placeholder instances on every
 * read, and the three lazily created settings stores are flushed after each Store.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Statistics;
using VelbeLio;
using SybeNix.PlugInConnector;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults
{
    [DebuggerDisplay(" Mode = {_mode}, name = \"{_name}\"")]
    public class TestResult : DBObjectBase, ITitle, IComparable<TestResult>, IOrderPosition, IDynamicSettingsProvider, IDescriptionAware, ICloneable
    {
        #region variables

        /// <summary>
        /// Both cumulation bounds are plain integers stored in the columns spelled
        /// CummulationMinValue and CummulationMaxValue; Load and Store must keep that spelling to
        /// match the table.
        /// </summary>
        private int _cummulationMaxValue;
        private int _cummulationMinValue;
        private string _description;
        /// <summary>
        /// The three settings fields stay null until their property is first read; CopyFrom assigns
        /// the source's objects directly, so a copy and its source then hold the same settings
        /// instances.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        private ISettingsArrayAccess _dynamicSettingsUser;
        private ISettingsArrayAccess _dynamicSettingsUserMachine;
        /// <summary>
        /// The image is held only as Base64 text of PNG bytes; the Image property encodes or
        /// decodes it on every access, and this text is what Store writes to the ImageBase64
        /// column.
        /// </summary>
        private string _imageBase64;
        private string _imageKey;
        private TestResultMode _mode;
        private string _name;
        private int _numericValue;
        private string _objectID;
        private int _orderPosition;
        private string _shortName;

        #endregion    //variables

        #region constructor

        /// <summary>
        /// Both color infos start with a null color code, so they are never null before Load or
        /// CopyFrom replaces them.
        /// </summary>
        public TestResult()
        {
            TextColorInfo = new TestResultColorInfo(null);
            ChartColorInfo = new TestResultColorInfo(null);
        }

        #endregion    //constructor

        public override string UserReadableObjectType
        {
            get { return Resources.SR_TestResult_UserReadableObjectType_TestResult; }
        }

        public override string TableName
        {
            get { return "TestResults"; }
        }

        public override string ShortTableName
        {
            get { return "TRS"; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ShortName
        {
            get { return _shortName; }
            set { _shortName = value; }
        }

        public TestResultColorInfo TextColorInfo { get; private set; }

        public TestResultColorInfo ChartColorInfo { get; private set; }

        public Image Image
        {
            get
            {
                // Null or empty text means no image, so the getter returns null instead of
                // decoding an empty string.
                if (String.IsNullOrEmpty(_imageBase64))
                {
                    return null;
                }
                // GDI+ needs the source stream to stay open for an image read with
                // Image.FromStream, so the image is copied into a new Bitmap before both usings
                // dispose; each call returns a new Bitmap that the caller owns.
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(_imageBase64)))
                using (Image streamImage = Image.FromStream(memoryStream))
                {
                    return new Bitmap(streamImage);
                }
            }
            set
            {
                if (value == null)
                {
                    _imageBase64 = null;
                    return;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Whatever format the incoming image has, it is re-encoded as PNG.
                    value.Save(memoryStream, ImageFormat.Png);
                    // Saving leaves the position at the end, so the stream is rewound before its
                    // full length is read back into the byte array.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    byte[] memoryBytes = new byte[memoryStream.Length];
                    memoryStream.Read(memoryBytes, 0, memoryBytes.Length);
                    // InsertLineBreaks wraps the text every 76 characters;
                    // Convert.FromBase64String in the getter ignores that whitespace when
                    // decoding.
                    _imageBase64 = Convert.ToBase64String(memoryBytes, Base64FormattingOptions.InsertLineBreaks);
                }
            }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "TestResult"; }
        }

        public int NumericValue
        {
            get { return _numericValue; }
            set { _numericValue = value; }
        }

        public int CumulationMinValue
        {
            get { return _cummulationMinValue; }
            set { _cummulationMinValue = value; }
        }

        public int CumulationMaxValue
        {
            get { return _cummulationMaxValue; }
            set { _cummulationMaxValue = value; }
        }

        public string ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        public static TestResult Empty
        {
            get
            {
                // Each read builds a new instance through the manager and then overwrites its
                // name, description, mode, icon key and identity, so callers never share one
                // object.
                TestResult testResult = Host.Current.CurrentProject.TestRunManager.CreateNewTestResult();
                testResult.Name = Resources.SR_TestResult_Empty_Empty;
                testResult.Description = Resources.SR_TestResult_Empty_EmptyTestResult;
                testResult.Mode = TestResultMode.None;
                testResult.ImageKey = "none";
                // Equality compares ObjectID, so this fixed value makes separate Empty instances
                // equal to each other; the ID -5 also differs from Null's -6, which matters in
                // CompareTo.
                testResult._objectID = "ea41b911-9498-4100-a569-2f445ba25400";
                testResult._id = -5;
                return testResult;
            }
        }

        public static TestResult Null
        {
            get
            {
                // This is built like Empty and shows the same name and description, but its own
                // ObjectID and ID -6 mean Null and Empty never compare equal.
                TestResult testResult = Host.Current.CurrentProject.TestRunManager.CreateNewTestResult();
                testResult.Name = Resources.SR_TestResult_Empty_Empty;
                testResult.Description = Resources.SR_TestResult_Empty_EmptyTestResult;
                testResult.Mode = TestResultMode.None;
                testResult.ImageKey = "none";
                testResult._objectID = "078a619f-4eed-4f04-a58d-bdaf326e0239";
                testResult._id = -6;
                return testResult;
            }
        }

        public static TestResult Partially
        {
            // Unlike Empty and Null, this looks up an existing result by its mode through the
            // manager instead of building one.
            get { return Host.Current.CurrentProject.TestRunManager.GetTestResultWithMode(TestResultMode.Partially); }
        }

        public string ImageKey
        {
            get { return _imageKey; }
            set { _imageKey = value; }
        }

        public string ImageKeyIntelligent
        {
            get { return ImageKey; }
        }

        public TestResultMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public bool IsClosable
        {
            // Closability is derived from the mode alone, through the controller's browsability
            // check.
            get { return TestResultController.IsTestResultModeBrowsable(_mode); }
        }

        #region ICloneable Members

        public object Clone()
        {
            // The clone receives every field, ObjectID included, so it compares equal to its
            // source; attribute handling is passed to the base copy as Leave.
            TestResult testResultClone = new TestResult();
            testResultClone.CopyFrom(this, AttributeMaterialization.Leave);
            return testResultClone;
        }

        #endregion

        #region IComparable<TestResult> Members

        public int CompareTo(TestResult other)
        {
            // Order position decides first. On a tie the numeric ID decides, and only equal IDs
            // fall back to a case-insensitive ordinal name comparison. Example: positions 3 and 3
            // with IDs 8 and 5 give a positive result for the ID 8 object, so ID 5 sorts first.
            int compareOrderPosition = _orderPosition.CompareTo(other._orderPosition);
            if (compareOrderPosition == 0)
            {
                if (_id != other._id)
                {
                    return _id.CompareTo(other._id);
                }
                return String.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
            }
            return compareOrderPosition;
        }

        #endregion

        public string Description
        {
            // The getter expands image folder placeholders in the stored HTML, but the setter
            // stores the text as given, so reading after a set can return different text.
            get { return GetDescription(true); }
            set { _description = value; }
        }

        public string PlainTextDescription
        {
            get { return GetPlainTextDescription(true); }
        }

        public string GetDescription(bool expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        public bool IsDescriptionEmpty
        {
            // This checks the raw stored field, not the expanded Description.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
        }

        public string GetPlainTextDescription(bool expandImagePaths)
        {
            // Tags are stripped first and entities cleaned afterwards, working from the expanded
            // Description property.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        #region IDescriptionAware members

        public string EffectiveInheritedDescription
        {
            get { return GetEffectiveInheritedDescription(true); }
        }

        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            // Inheritance is resolved by the test plan manager, which is handed this object and
            // the expansion flag.
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
        }

        #endregion

        #region IDynamicSettingsProvider Members

        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            // No parent provider is reported; the project, returned by RootSettingsProvider, is
            // the only other provider this object names.
            get { return null; }
        }

        public IDynamicSettingsProvider RootSettingsProvider
        {
            get { return Project; }
        }

        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                // The settings object is created on first access with Global mode and then reused;
                // the two properties below do the same with User and Machine mode.
                if (_dynamicSettings == null)
                {
                    _dynamicSettings = new
                      PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global);
                }
                return _dynamicSettings;
            }
        }

        public ISettingsArrayAccess DynamicSettingsUser
        {
            get
            {
                if (_dynamicSettingsUser == null)
                {
                    _dynamicSettingsUser =
                      new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.User);
                }
                return _dynamicSettingsUser;
            }
        }

        public ISettingsArrayAccess DynamicSettingsUserMachine
        {
            get
            {
                if (_dynamicSettingsUserMachine == null)
                {
                    _dynamicSettingsUserMachine =
                      new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Machine);
                }
                return _dynamicSettingsUserMachine;
            }
        }

        #region IDynamicSettingsProvider Members

        int IDynamicSettingsProvider.OwnerID
        {
            // OwnerID and OwnerTypeName expose the row ID and the runtime type name as this
            // provider's owner identity.
            get { return ID; }
        }

        string IDynamicSettingsProvider.OwnerTypeName
        {
            get { return GetType().Name; }
        }

        #endregion       //IDynamicSettingsProvider Members

        #endregion

        #region IOrderPosition members

        void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            // Only the OrderPosition column of this row is updated, so other pending field changes
            // are not written here; the TestResults cache information is passed along with the
            // statement.
            Project.DataQuerier.ExecuteNonQuery(
              String.Format("UPDATE [TestResults] SET [OrderPosition]={0} WHERE [ID]={1}", _orderPosition, ID),
              new DataCacheInformation("TestResults"));
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        #endregion

        #region ITitle Members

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

        #region ToString, Equals and hash code

        public override string ToString()
        {
            return TitleIntelligent;
        }

        /// <summary>
        /// Both operators go through the static Equals: two null references are equal, a single
        /// null is unequal, and otherwise the ObjectIDs decide.
        /// </summary>
        public static bool operator ==(TestResult a, TestResult b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(TestResult a, TestResult b)
        {
            return !Equals(a, b);
        }

        public static bool Equals(TestResult a, TestResult b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && equalsHelper(a, b));
        }

        /// <summary>
        /// The hash follows equality because both come from ObjectID; a null ObjectID hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectID == null ? 0 : ObjectID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            TestResult other = obj as TestResult;
            // The null test uses the overloaded operator, which settles a null operand by
            // ReferenceEquals alone and so never recurses into equalsHelper.
            return other != null && equalsHelper(this, other);
        }

        private static bool equalsHelper(TestResult strA, TestResult strB)
        {
            // Two results without an ObjectID count as equal, and one missing ObjectID makes them
            // unequal; otherwise the strings are compared with ordinal, case-sensitive equality.
            if (strA.ObjectID == null && strB.ObjectID == null)
            {
                return true;
            }

            if (strA.ObjectID == null || strB.ObjectID == null)
            {
                return false;
            }

            return strA.ObjectID == strB.ObjectID;
        }

        #endregion

        #region Persistence

        public override void Load(DataRow row)
        {
            // The context from the BeforeLoad check is handed to the AfterLoad check at the end,
            // pairing the two; Store and Delete follow the same pattern.
            DependencyCheckContext ctx = Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

            // The base class reads its own columns first, and this class's fields are read after
            // it.
            base.Load(row);

            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _shortName, row["ShortName"]);
            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            DBHelper.ReadField(out _imageBase64, row["ImageBase64"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _numericValue, row["NumericValue"]);
            DBHelper.ReadField(out _cummulationMinValue, row["CummulationMinValue"]);
            DBHelper.ReadField(out _cummulationMaxValue, row["CummulationMaxValue"]);
            DBHelper.ReadField(out _imageKey, row["ImageKey"]);
            // Mode is read with EnumMode.Value while Store writes it through WriteField, so both
            // sides must agree on how the enum is stored.
            DBHelper.ReadField(out _mode, row["Mode"], EnumMode.Value);

            // The color infos are rebuilt from the stored color code strings; Store writes their
            // RawColorCode back to the same two columns.
            TextColorInfo = new TestResultColorInfo(DBHelper.ReadFieldString(row["ColorCode"]));
            ChartColorInfo = new TestResultColorInfo(DBHelper.ReadFieldString(row["ChartColorCode"]));

            Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, ctx);
        }

        protected internal override void Store(DataRow row)
        {
            // The base class writes its columns first; this method then fills every column that
            // Load reads, so the two lists must change together.
            base.Store(row);

            row["Description"] = DBHelper.WriteField(_description);
            row["Name"] = DBHelper.WriteField(_name);
            row["ShortName"] = DBHelper.WriteField(_shortName);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ImageBase64"] = DBHelper.WriteField(_imageBase64);
            row["ColorCode"] = DBHelper.WriteField(TextColorInfo.RawColorCode);
            row["ChartColorCode"] = DBHelper.WriteField(ChartColorInfo.RawColorCode);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["NumericValue"] = DBHelper.WriteField(_numericValue);
            row["CummulationMinValue"] = DBHelper.WriteField(_cummulationMinValue);
            row["CummulationMaxValue"] = DBHelper.WriteField(_cummulationMaxValue);
            row["ImageKey"] = DBHelper.WriteField(_imageKey);
            row["Mode"] = DBHelper.WriteField(_mode);
        }

        public override void Store()
        {
            DependencyCheckContext ctx = Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // The SELECT is filtered by the current ID. CheckGetOrAddNewRow returns the
                // matching row or adds a new one, and the fields are written into that row before
                // Update.
                updater.Open(new DataCacheInformation("TestResults"),
                             String.Format("SELECT * FROM [TestResults] WHERE [ID]={0}", ID),
                             Project.DataQuerier.CreateParameterCollection());
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);

                // _id is passed by reference, so the steps after this line see whatever ID Update
                // leaves there; base.Store, the settings flushes and the AfterStore check all run
                // after it.
                updater.Update(ref _id, "TestResults");
            }

            base.Store();

            // store the dynamic settings information
            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

            Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, ctx);
        }

        public override void Delete()
        {
            DependencyCheckContext ctx = Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

            // The row is deleted before base.Delete and before the AfterDelete check, which
            // receives the context from BeforeDelete.
            Project.DataQuerier.ExecuteNonQuery(
              String.Format("DELETE FROM [TestResults] WHERE [ID]={0}", ID),
              new DataCacheInformation("TestResults"));

            base.Delete();

            Project.DependencyManager.CheckDependencies(
              new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, ctx);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // A null or non-TestResult argument compares as equal and returns 0 instead of
            // throwing.
            TestResult other = obj as TestResult;
            if (other != null)
            {
                return CompareTo(other);
            }
            return 0;
        }

        #endregion

        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            // The base copy runs first; the cast then throws InvalidCastException if source is not
            // a TestResult.
            base.CopyFrom(source, attributeMaterialization);
            TestResult sourceTestResult = (TestResult)source;
            _name = sourceTestResult._name;
            _shortName = sourceTestResult._shortName;
            _description = sourceTestResult._description;
            // The color infos are cloned rather than shared, unlike the settings objects assigned
            // below.
            TextColorInfo = TestResultColorInfo.Clone(sourceTestResult.TextColorInfo);
            ChartColorInfo = TestResultColorInfo.Clone(sourceTestResult.ChartColorInfo);
            _imageBase64 = sourceTestResult._imageBase64;
            _orderPosition = sourceTestResult._orderPosition;
            _numericValue = sourceTestResult._numericValue;
            _cummulationMinValue = sourceTestResult._cummulationMinValue;
            _cummulationMaxValue = sourceTestResult._cummulationMaxValue;
            // ObjectID is copied too, so the copy equals its source under Equals and ==.
            _objectID = sourceTestResult._objectID;
            _imageKey = sourceTestResult._imageKey;
            _mode = sourceTestResult._mode;
            _dynamicSettings = sourceTestResult._dynamicSettings;
            _dynamicSettingsUser = sourceTestResult._dynamicSettingsUser;
            _dynamicSettingsUserMachine = sourceTestResult._dynamicSettingsUserMachine;

            // Inline images referenced by the copied description HTML are copied for this object
            // as well.
            InlineImageCopyController.CopyInlineImages(source, this, _description);
        }
    }
}
