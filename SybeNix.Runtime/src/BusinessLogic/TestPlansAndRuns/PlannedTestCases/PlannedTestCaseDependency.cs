/*
 * Persists a dependency between two planned test cases as a row of RunnableTestCaseDependencies,
 * mapping its rule, both endpoint IDs and its order position to and from a DataRow. Every write
 * path (Store, Delete and StoreOrderPosition) first calls EnsureVendorEndpointsWritable. That
 * method checks the test runs of the current endpoints and, for an already stored row, also the
 * endpoints the database still holds. Store writes the row inside a change-log guard and calls the
 * base Store afterwards. Instances sort by order position, then by ID.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.ChangeLog;
using SybeNix.Runtime.Properties;
using VelbeLio;
using System.Diagnostics;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{

	/// <summary>
	/// Dependency of a planned test case on another planned test case.
	/// </summary>
	[DebuggerDisplay("ID = {ID}; dependency = '{PlannedTestCaseID}', '{DependsOnPlannedTestCaseID}'")]
	public class PlannedTestCaseDependency : DBObjectBase, IChangeLogProvider, IOrderPosition, IComparable, IComparable<PlannedTestCaseDependency>
	{
		#region Members

		private int _plannedTestCaseID;
		private int _dependsOnPlannedTestCaseID;
        private int _orderPosition;

		#endregion

        #region Business properties

        /// <summary>
        /// Test case dependency rule.
        /// </summary>
        public TestCaseDependencyRule Rule { get; set; }

        #endregion

        #region Properties

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                return @"PlannedTestCaseDependency";
            }
        }

        /// <summary>
        /// The change log identifies this object by its own database ID.
        /// </summary>
        int IChangeLogProvider.TableID
		{
			get
			{
				return ID;
			}
		}

		public override string TableName
		{
			get
			{
				return "RunnableTestCaseDependencies";
			}
		}

		public override string ShortTableName
		{
			get
			{
				return "PTCD";
			}
		}

		public override string UserReadableObjectType
		{
			get
			{
				return Resources.SR_TestCaseDependency_UserReadableObjectType_TestCaseDependency;
			}
		}

        /// <summary>
        /// PlannedTestCase.
        /// </summary>
        public int PlannedTestCaseID
		{
			get
			{
				return _plannedTestCaseID;
			}
			set
			{
				_plannedTestCaseID = value;
			}
		}

        /// <summary>
        /// PlannedTestCase to depend on.
        /// </summary>
        public int DependsOnPlannedTestCaseID
		{
			get
			{
				return _dependsOnPlannedTestCaseID;
			}
			set
			{
				_dependsOnPlannedTestCaseID = value;
			}
		}

        /// <summary>
        /// Order position.
        /// </summary>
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

		/// <summary>
		/// PlannedTestCase to depend on.
		/// </summary>
		public PlannedTestCase DependsOnTestCase
		{
			get
			{
				// Looked up through the project's test run manager on every read and not cached,
				// so a new DependsOnPlannedTestCaseID takes effect at once.
				PlannedTestCase plannedTestCase = Project.TestRunManager.GetPlannedTestCaseByID(this.DependsOnPlannedTestCaseID);

				return plannedTestCase;
			}
		}

		/// <summary>
		/// Planned test case.
		/// </summary>
		public PlannedTestCase TestCase
		{
			get
			{
				PlannedTestCase plannedTestCase = Project.TestRunManager.GetPlannedTestCaseByID(this.PlannedTestCaseID);

				return plannedTestCase;
			}
		}

		#endregion

		/// <summary>
		/// Checks the test runs on both sides of the dependency, as they are now and as they were
		/// stored, so a change cannot move an edge onto or away from a vendor-imported run. Where a
		/// test case or its run does not resolve, the null-conditional chain skips that check.
		/// </summary>
		private void EnsureVendorEndpointsWritable()
		{
			this.TestCase?.TestRun?.EnsureNotVendorImported();
			this.DependsOnTestCase?.TestRun?.EnsureNotVendorImported();

			// An unsaved object (ID zero or below) has no stored row, so only the current
			// endpoints above apply.
			if (this.ID <= 0)
			{
				return;
			}

			DataRow row = this.Project.DataQuerier.ExecuteRow(
				@"SELECT [RunnableTestCaseID], [DependsOnRunnableTestCaseID]
                FROM [RunnableTestCaseDependencies] WHERE [ID]=@ID",
				this.Project.DataQuerier.CreateParameterCollection(this.Project.DataQuerier.CreateParameter("@ID", this.ID)),
				new DataCacheInformation("RunnableTestCaseDependencies"));

			// The pattern match also skips a missing row or a DBNull column. A stored endpoint
			// equal to the current one was already checked above, so it is not checked again.
			if (row?["RunnableTestCaseID"] is int existingPlannedTestCaseID
				&& existingPlannedTestCaseID != this.PlannedTestCaseID)
			{
				this.Project.TestRunManager.GetPlannedTestCaseByID(existingPlannedTestCaseID)?.TestRun?.EnsureNotVendorImported();
			}

			if (row?["DependsOnRunnableTestCaseID"] is int existingDependsOnID
				&& existingDependsOnID != this.DependsOnPlannedTestCaseID)
			{
				this.Project.TestRunManager.GetPlannedTestCaseByID(existingDependsOnID)?.TestRun?.EnsureNotVendorImported();
			}
		}

		/// <summary>
		/// Save the test case dependency order to the database
		/// </summary>
		/// <param name="storeInformation"></param>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
        {
			this.EnsureVendorEndpointsWritable();
			// Only the OrderPosition column is written; no change-log guard is used here.
			this.Project.DataQuerier.ExecuteNonQuery(
                @$"UPDATE [RunnableTestCaseDependencies]
                    SET [OrderPosition]={this.OrderPosition}
                    WHERE [ID]={this.ID}",
                new DataCacheInformation("RunnableTestCaseDependencies"));
        }

		public override void Load(DataRow row)
		{
			base.Load(row);

            // The rule is stored as its integer value and cast back to the enum on load.
            this.Rule = (TestCaseDependencyRule)DBHelper.ReadFieldInteger(row["Rule"]);

			DBHelper.ReadField(out _plannedTestCaseID, row["RunnableTestCaseID"]);
			DBHelper.ReadField(out _dependsOnPlannedTestCaseID, row["DependsOnRunnableTestCaseID"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
        }

		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

            row["Rule"] = (int)this.Rule;

			row["RunnableTestCaseID"] = DBHelper.WriteField(this.PlannedTestCaseID);
			row["DependsOnRunnableTestCaseID"] = DBHelper.WriteField(this.DependsOnPlannedTestCaseID);
            row["OrderPosition"] = DBHelper.WriteField(this.OrderPosition);
        }

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			this.EnsureVendorEndpointsWritable();
			// The guard records a create-or-update entry around the row write.
			using (new ChangeLogItemGuard(this, ChangeLogOperationType.CreateOrUpdate))
			{
				using (IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater())
				{
					updater.Open(new DataCacheInformation("RunnableTestCaseDependencies"), @$"SELECT * FROM [RunnableTestCaseDependencies] WHERE [ID]={this.ID}", Project.DataQuerier.CreateParameterCollection());

					// The query selects by ID; this call gives the row to fill.
					DataRow row = updater.CheckGetOrAddNewRow();

					// Fills the row through the protected overload, which runs the base field
					// mapping first.
					this.Store(row);

					// _id is passed by ref, so Update can assign the key of a newly written row.
					updater.Update(ref this._id, "RunnableTestCaseDependencies");
				}
			}

			// The base Store runs only after the guard and the updater have been disposed.
			base.Store(storeOptions);
		}

		public int CompareTo(object obj)
		{
			// Any object that is not a dependency compares as equal (0).
			if (obj is not PlannedTestCaseDependency tcd)
			{
				return 0;
			}

			return this.CompareTo(tcd);
		}

		/// <summary>
		/// Comparer sorts by the order position.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(PlannedTestCaseDependency other)
		{
			// For example, positions 2 and 5 give -1. With equal positions of 3, IDs 10 and 7
			// decide the order, so this one sorts after.
			if (this._orderPosition != other._orderPosition)
			{
				return this._orderPosition.CompareTo(other._orderPosition);
			}

			return this._id.CompareTo(other._id);
		}

		public override void Delete()
		{
			this.EnsureVendorEndpointsWritable();
			// The endpoint check runs before the row is removed, and base.Delete runs after it.
			this.Project.DataQuerier.ExecuteNonQuery(@$"DELETE FROM [RunnableTestCaseDependencies] WHERE [ID]={this.ID}", new DataCacheInformation("RunnableTestCaseDependencies"));

			base.Delete();
		}
	}
}
