/*
 * Models one value of a test variant as a database object that holds a name, an order position and
 * the ID of its owning variant. Load and Reload fill the fields from a DataRow, Store writes them
 * back through an updater that selects the row by ID, and Delete removes that row. Load, Store and
 * Delete each run a Before dependency check and then an After check, and the context from the
 * Before check is passed into the After check. CompareTo orders values by order position, then by
 * ID, then by name.
 */
using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Represents one value of a test variant.
    /// </summary>
    [DebuggerDisplay("ID = {_id}, '{Title}', Test variant ID = {_testVariantID}")]
    public class TestVariantValue : DBObjectBase, IComparable<TestVariantValue>, IComparable, IOrderPosition, ITitle
    {
        #region IAttribute implementation

        /// <inheritdoc cref="DBObjectBase.UserReadableObjectType" />
        public override string UserReadableObjectType
        {
            get { return Resources.SR_TestVariantValue_UserReadableObjectType_TestVariantValue; }
        }
        #endregion

        #region IBizObject Member

        /// <inheritdoc cref="DBObjectBase.TableName" />
        public override string TableName
        {
            get { return "TestVariants"; }
        }
        /// <inheritdoc cref="DBObjectBase.ShortTableName" />
        public override string ShortTableName
        {
            get { return "TV"; }
        }
        #endregion

        /// <inheritdoc cref="DBObjectBase.RelativeHtmlEditorInlineImagesFolderPath" />
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                return "TestVariantValue";
            }
        }

        private string _name;
        /// <summary>
        /// Gets or sets the name of the instance.
        /// </summary>
        public string Name { set { _name = value; } get { return _name; } }

        private int _testVariantID;
        /// <summary>
        /// Gets or sets the ID of the <see cref="TestVariant"/> to which this test variant value belongs to.
        /// </summary>
        public int TestVariantID
        {
            get { return _testVariantID; }
            set { _testVariantID = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TestVariant"/> to which this test variant value belongs to.
        /// </summary>
        public TestVariant TestVariant
        {
            set
            {
                // A null or empty variant clears the link by storing ID 0 instead of dereferencing
                // the value.
                _testVariantID = DBObjectBase.IsNullOrEmpty(value) ? 0 : value.ID;
            }
            get
            {
                // No variant reference is kept, so the getter looks the variant up by ID through
                // the project on every call, and a changed TestVariantID takes effect at once.
                return Project.TestVariantManager.GetTestVariantByID(_testVariantID);
            }
        }

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // An argument that is not a TestVariantValue becomes null through the as-cast, so the
            // typed overload returns 1 and this instance sorts after it.
            return CompareTo(obj as TestVariantValue);
        }

        /// <inheritdoc />
        public int CompareTo(TestVariantValue other)
        {
            if (other == null)
                return 1;

            // Equal positions fall back to ID and then to name. For example, a value at position 3
            // with ID 7 compared with one at position 3 with ID 4 returns 7.CompareTo(4), which is
            // positive, so the first value sorts after the second. The names are compared,
            // ignoring case, only when both the position and the ID are equal.
            if (OrderPosition == other?.OrderPosition)
            {
                if (ID != other.ID)
                    return ID.CompareTo(other.ID);

                return string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
            }

            return OrderPosition.CompareTo(other.OrderPosition);
        }

        /// <inheritdoc />
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            // Base fields are copied first. The cast throws InvalidCastException when the source
            // is some other DBObjectBase type.
            TestVariantValue typedSource = (TestVariantValue)source;

            _name = typedSource._name;
            _orderPosition = typedSource._orderPosition;
            _testVariantID = typedSource._testVariantID;
        }

        private int _orderPosition;
        /// <inheritdoc cref="IOrderPosition.OrderPosition" />
        public int OrderPosition
        {
            set { _orderPosition = value; }
            get { return _orderPosition; }
        }

        /// <inheritdoc cref="IOrderPosition.StoreOrderPosition" />
        void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
            // Writes only the OrderPosition column for this ID and tags the TestVariantValues
            // cache. It runs no dependency checks and does not go through Store.
            Project.DataQuerier.ExecuteNonQuery($"UPDATE [TestVariantValues] SET [OrderPosition]={_orderPosition} WHERE [ID]={ID}", new DataCacheInformation("TestVariantValues"));
        }

        #region Implementaion of IBaseObject

        /// <summary>
        /// Gets or sets the title of the instance. Title and name is the same variable.
        /// Title is introduced for reason to have consistent GUI langugage.
        /// </summary>
        public string Title { set { _name = value; } get { return _name; } }
        /// <summary>
        /// Returns the same text as Title and Name, which all share the _name field.
        /// </summary>
        public string TitleIntelligent { get { return Title; } }
        #endregion


        /// <inheritdoc />
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            // Adds the owning variant's ID to the grid under a resource-based label, after the
            // entries the base class adds.
            grid[Resources.SR_TestVariantValue_AddToPropertyGrid_TestVariantID] = _testVariantID;
        }

        /// <inheritdoc />
        public override void Reload()
        {
            // An empty object has no row to read, so Reload does nothing for it. When no row
            // exists for the ID, the current field values stay unchanged.
            if (IsEmpty == false)
            {
                DataAccessProtector.Protect(Project, delegate
                {
                    DataRow row = Project.TestVariantManager.GetTestVariantValueByIDCore(ID);

                    if (row != null)
                        Load(row);
                });
            }
        }

        /// <inheritdoc />
        public override void Load(DataRow row)
        {
            // The context returned by this BeforeLoad check is handed to the AfterLoad check
            // below, which pairs the two checks for one load.
            DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            base.Load(row);

            // The column names read here must match the ones that the protected Store writes.
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _testVariantID, row["TestVariantID"]);


            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
            }, context);
        }

        /// <inheritdoc />
        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            // The base class writes its columns first, then this object's own columns are set. The
            // public Store calls this method with the row it gets from the updater.
            base.Store(row, storeOptions);
            row["Name"] = DBHelper.WriteField(_name);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["TestVariantID"] = DBHelper.WriteField(_testVariantID);
        }

        /// <inheritdoc />
        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            // The context from this BeforeStore check is passed to the AfterStore check once the
            // row and the base state have been stored.
            DependencyCheckContext contextBeforeStore = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // The query selects at most the row whose ID equals this object's ID.
                // CheckGetOrAddNewRow then returns the row that receives the field values.
                updater.Open(new DataCacheInformation("TestVariantValues"), $"SELECT * FROM [TestVariantValues] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
                DataRow row = updater.CheckGetOrAddNewRow();

                // Beginn Storing process.
                Store(row);

                // Execute the update.
                updater.Update(ref _id, "TestVariantValues");
            }

            // Runs after the database update, so base store logic sees the ID that the updater may
            // have written back into _id through the ref argument.
            base.Store(storeOptions);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject
            }, contextBeforeStore);
        }

        /// <inheritdoc />
        public override void Delete()
        {
            DependencyCheckContext contextBeforeDelete = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, DependencyCheckContext.Empty);

            // The row is removed by ID before base.Delete and before the AfterDelete check runs.
            // The removal also tags the TestVariantValues cache.
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestVariantValues] WHERE [ID]={ID}", new DataCacheInformation("TestVariantValues"));
            base.Delete();

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation
            {
                Item = this,
                CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject
            }, contextBeforeDelete);
        }
    }
}
