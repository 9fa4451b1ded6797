using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using VelbeLio;
using System.Data;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Test variant account class
    /// </summary>
    [DebuggerDisplay("ID = {ID}, '{Title}'")]
    public class TestVariant : 
        DBObjectBase, 
        IComparable<TestVariant>,
        IComparable,
        ITitle, 
        IDescriptionAware,
        IOrderPosition
    {
        #region Fields

        string _description;
		string _name;
	    int _orderPosition;

        #endregion

        #region User readable object description

        /// <summary>
        /// Returns user readable object type
        /// </summary>
        public override string UserReadableObjectType
        {
            get { return Resources.SR_TestVariant_UserReadableObjectType_TestVariant; }
        }

        #endregion        

        #region Db-Operations

        /// <summary>
        /// Returns table name for objects of this type
        /// </summary>
        public override string TableName
        {
            get { return "TestVariants"; }
        }

        /// <summary>
        /// Returns namespace for objects of this type
        /// </summary>
        public override string ShortTableName
        {
            get { return "TVA"; }
        }

  	  	/// <summary>
        /// Returns setting for Relative Image Folder
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
	  	  	get { return "TestVariant"; }
  	  	}

        #endregion

        /// <summary>
        /// Provides the values of this test variant
        /// </summary>
        public TestVariantValueCollection Values
        {
            get
            {
                return Project.TestVariantManager.GetTestVariantValues(this);
            }
        }

        /// <summary>
        /// Provides the number of variant values
        /// </summary>
        public int ValuesCount
        {
            get
            {
                return Values.Count;
            }
        }

        /// <summary>
        /// provides the test variant name
        /// </summary>
        public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Compares this instance with another object
		/// </summary>
		public int CompareTo(object obj)
		{
			// A non-TestVariant argument becomes null and is passed on to the typed overload.
			TestVariant other = obj as TestVariant;

			return CompareTo(other);
		}

		/// <summary>
		/// Compares this instance with another
		/// </summary>
		public int CompareTo(TestVariant other)
		{
			// Ordering is by OrderPosition, then by ID, then by name ordinally, so two different
			// stored variants never compare equal. A null other is not allowed here.
			int positionCompare = _orderPosition.CompareTo(other._orderPosition);

        		if (positionCompare == 0)
			{
                if (this._id != other._id)
                    return _id.CompareTo(other._id);

                return string.CompareOrdinal(_name, other._name);
			}

			return positionCompare;
		}

		/// <summary>
		/// Contains the description of the test variant
		/// </summary>
        public string Description
		{
			// Reading Description always expands image placeholders; use GetDescription(false) for
			// the stored form.
			get { return GetDescription(true); }
			set
			{
				_description = value;
			}
		}

		/// <summary>
		/// Contains the description of the test variant in plain text
		/// </summary>
		public string PlainTextDescription
		{
			get { return GetPlainTextDescription(true); }
		}

		/// <summary>
		/// Returns the description
		/// </summary>
		public string GetDescription(bool expandImagePaths)
		{
			return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		/// <summary>
		/// Returns true when description is empty
		/// </summary>
		public bool IsDescriptionEmpty
		{
			// Checks the raw stored HTML, not the expanded text, so markup with no visible content
			// counts as empty.
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
		}

		/// <summary>
		/// Returns the description of the test variant in plain text
		/// </summary>
		public string GetPlainTextDescription(bool expandImagePaths)
		{
			// Always works on the expanded Description, so the expandImagePaths argument has no
			// effect on the result.
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

        /// <summary>
        /// Contains the actual description to be applied for this test variant
        /// </summary>
        public string EffectiveInheritedDescription
        {
            get { return GetEffectiveInheritedDescription(true); }
        }

        /// <summary>
        /// Returns the actual description to be applied for this test variant
        /// </summary>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <summary>
        /// Returns true, if the effective inherited description is empty
        /// </summary>
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
        }

        /// <summary>
		/// Stores the current order position
		/// </summary>
		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// Writes only the OrderPosition column, leaving the other fields as they are, so
			// reordering does not require a full Store. The threading arguments are not used; the
			// update runs at once on the calling thread.
			Project.DataQuerier.ExecuteNonQuery(
				string.Format("UPDATE [TestVariants] SET [OrderPosition]={0} WHERE [ID]={1}",
							  _orderPosition, ID), new DataCacheInformation("TestVariants"));
		}

        
		/// <summary>
		/// Contains the position of the test variant in the tree
		/// </summary>
		public int OrderPosition
		{
			get { return _orderPosition; }
			set
			{
				_orderPosition = value;
			}
		}

		#region ITitle Members

		/// <summary>
		/// Returns the title of the element
		/// </summary>
		public string Title
		{
			get
			{
				return Name;
			}
			set
			{
				// Title and Name share the same field, so setting either changes both.
				_name = value;
			}
		}

        /// <summary>
        /// Returns the intelligent title of the element
        /// </summary>
        public string TitleIntelligent
        {
            get
            {
                return Title;
            }
        }

        #endregion

		#region Database mapping

		/// <summary>
		/// Reloads the current instance from the database
		/// </summary>
		public override void Reload()
		{
		    // An empty instance has no row to reload from, so it is left unchanged.
		    if (!IsEmpty)
                Load(Project.TestVariantManager.GetTestVariantByIDCore(ID));
		}

        /// <summary>
        /// Fills the current instance from the DataRow
        /// </summary>
        /// <param name="row">Row contents of table access</param>
        public override void Load(DataRow row)
		{
			// The BeforeLoad context is handed on to the AfterLoad check so the two checks form a
			// pair around the field reads.
			DependencyCheckContext context = 
				Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, 
				DependencyCheckContext.Empty);

			base.Load(row);

            DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            
			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, 
				context);
			}
		
		/// <summary>
		/// Stores the current instance into the database
		/// </summary>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);

            row["Name"] = DBHelper.WriteField(_name);
			row["Description"] = DBHelper.WriteField(_description);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		}

		/// <summary>
		/// Stores the current instance into the database
		/// </summary>
		public override void Store()
		{
			DependencyCheckContext context = 
				Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, 
				DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// For a new variant the ID matches no row, so CheckGetOrAddNewRow adds a row and
				// Update writes the assigned ID back into _id.
				updater.Open(new DataCacheInformation("TestVariants"), "SELECT * FROM [TestVariants] WHERE [ID]=" + ID, Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();

				Store(row);
				updater.Update(ref _id, "TestVariants");
			}			

            // Runs after the row update, so base logic sees the final ID.
            base.Store();
            
			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, 
				context);
		}

		/// <summary>
		/// Deletes the current instance from the database
		/// </summary>
		public override void Delete()
		{
			DependencyCheckContext context = 
				Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, 
				DependencyCheckContext.Empty);

			// The row is deleted before base.Delete and before the AfterDelete check, so both run
			// with the row already gone.
			Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [TestVariants] WHERE [ID]={0}", ID), new DataCacheInformation("TestVariants"));

            base.Delete();

            Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, 
				context);
		}

		#endregion
	}

    /// <summary>
    /// collection of test variant objects
    /// </summary>
    public class TestVariantCollection : DBObjectCollectionBase<TestVariant>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TestVariantCollection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection"></param>
        public TestVariantCollection(System.Collections.Generic.IEnumerable<TestVariant> collection) 
            : base(collection)
        {
        	// Sorting uses CompareTo, so variants come out in OrderPosition order with ID as the
        	// tie-breaker.
        	Sort();
        }
    }
}
