namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Text;

	using VelbeLio;

	using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
	using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
	using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
	using SybeNix.Runtime.Code.BusinessObjects.Attachments;
	using SybeNix.Runtime.Code.BusinessObjects.Attributes;
	using SybeNix.Runtime.Code.BusinessObjects.Base;
	using SybeNix.Runtime.Code.BusinessObjects.Projects;
	using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
	using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants;
	using SybeNix.Runtime.Code.Helper;
	using SybeNix.Runtime.Code.Sys.Properties;
	using SybeNix.Runtime.Properties;
	using SybeNix.RuntimeBase.Code.Sys;

	using Ralvenor.VoyagerLibrary.Data;
	using Ralvenor.VoyagerLibrary.Data.Base;
	using Ralvenor.VoyagerLibrary.Data.Caching;

	/// <summary>
	/// The <see cref="TestCaseVariant"/> class represents a map(variant) of a <see cref="TestCase"/> in the library.  
	/// 
	/// </summary>
	public class TestCaseVariant : 
		DBObjectBase, ITitle, IComparable<TestCaseVariant>, IComparable, IHierarchy, 
		IOrderPositionExtended, ITestCaseVariantInformation, IVisualPathProvider
	{
		#region Public Properties

		/// <summary>
		/// Gets all quick rows.
		/// </summary>
		/// <value>
		/// All quick rows.
		/// </value>
		public TestCaseQuickRowCollection QuickRows
		{
			get
			{
				return this.Project.TestCaseManager.GetTestCaseQuickRows(this);
			}
		}

		/// <summary>
		/// Gets the test variant values.
		/// </summary>
		/// <value>The test variant values.</value>
		public TestVariantValueCollection TestVariantValues
		{
			get
			{
				return this.Project.TestVariantManager.GetTestVariantValues(this);
			}
		}

		/// <summary>
		/// Gets the array of <see cref="TestVariantValueIDs"/>s that are refered to by this <see cref="TestCaseVariant"/>.
		/// </summary>
		public int[] TestVariantValueIDs
		{
			get
			{
				return this.Project.TestVariantManager.GetTestVariantValueIDs(this);
			}
		}

		/// <summary>
		/// Gets the test case variant values.
		/// </summary>
		public TestCaseVariantValueCollection TestCaseVariantValues
		{
			get { return this.Project.TestCaseManager.GetTestCaseVariantValues(this); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is primary.
		/// </summary>
		/// <value><c>true</c> if this instance is primary; otherwise, <c>false</c>.</value>
		public bool IsPrimary
		{
			get { return _isPrimary; }
			set { _isPrimary = value; }
		}

		#endregion

		#region Public Overrides Properties

		/// <summary>
		/// Gets the name of the table.
		/// </summary>
		/// <value>The name of the table.</value>
		public override string TableName
		{
			get { return "TestCaseVariants"; }
		}

		/// <summary>
		/// Gets the name of the short table.
		/// </summary>
		/// <value>The name of the short table.</value>
		public override string ShortTableName
		{
			get { return "TCV"; }
		}

		/// <summary>
		/// Gets the type of the user readable object.
		/// </summary>
		/// <value>The type of the user readable object.</value>
		public override string UserReadableObjectType
		{
			get { return Resources.SR_TestCaseVariant_UserReadableObjectType_TestCaseVariant; }
		}

		#endregion

		#region TestCase

		/// <summary>
		/// Gets (and sets) the <see cref="TestCase"/> that this <see cref="TestCaseVariant"/> refers to.
		/// </summary>
		public TestCase TestCase
		{
			get
			{
				return this.Project.TestCaseManager.GetTestCaseByID(this._testCaseID);
			}
			set
			{
				// Assigning null or an empty test case stores 0, leaving the variant without a
				// parent.
				this._testCaseID = IsNullOrEmpty(value) ? 0 : value.ID;
			}
		}

		#endregion

		#region IVisualPathSection Members

		/// <summary>
		/// <see cref="IVisualPathProvider"/>
		/// </summary>
		/// <value></value>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestCase"; }
		}

		#endregion

		#region Description Combinations

		/// <summary>
		/// Gets all test steps as strings.
		/// </summary>
		/// <value>All test steps.</value>
		public string TestStepsDescription
		{
			get { return GetTestStepsDescription(true); }
			set { _testStepsDescription = value; }
		}

		/// <summary>
		/// Gets the prerequisites as a string.
		/// </summary>
		/// <value>The prerequisites.</value>
		public string PrerequisitesDescription
		{
			get { return GetPrerequisitesDescription(true); }
			set { _prerequisitesDescription = value; }
		}

		/// <summary>
		/// Gets all expected results
		/// </summary>
		/// <value>All expected results.</value>
		public string ExpectedResultsDescription
		{
			get { return GetExpectedResultsDescription(true); }
			set { _expectedResultsDescription = value; }
		}

		/// <summary>
		/// Gets the raw test variant value i.ds.
		/// </summary>
		/// <value>The raw test variant value I ds.</value>
		public string RawTestVariantValueIDs
		{
			get { return _testVariantValueIDs; }
		}

		/// <summary>
		/// Gets all test steps.
		/// If this variant does not contain any test steps, but inherit them, those are taken.
		/// </summary>
		/// <value>All test steps (maybe inherited).</value>
		public string EffectiveTestStepsDescription
		{
			get { return GetEffectiveTestStepsDescription(true); }
		}

		/// <summary>
		/// Gets all prerequisites.
		/// If this variant does not contain any prerequisites, but inherit them, those are taken.
		/// </summary>
		/// <value>All prerequisites (maybe inherited).</value>
		public string EffectivePrerequisitesDescription
		{
			get { return GetEffectivePrerequisitesDescription(true); }
		}

		/// <summary>
		/// Gets all expected results.
		/// If this variant does not contain any expected results, but inherit them, those are taken.
		/// </summary>
		/// <value>All expected results (maybe inherited).</value>
		public string EffectiveExpectedResultsDescription
		{
			get { return GetEffectiveExpectedResultsDescription(true); }
		}

		#endregion

		#region Description empty indicators

		/// <summary>
		/// Gets a value indicating whether this instance's test steps description is empty.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance test steps description is empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsTestStepsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_testStepsDescription); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance's prerequisites description is empty.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance prerequisites description is empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsPrerequisitesDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_prerequisitesDescription); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance's success criteria description is empty.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance success criteria description is empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsExpectedResultsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_expectedResultsDescription); }
		}

		/// <summary>
		/// Gets a value indicating whether the effective test steps description, taking into considerating the fact of whether 
		/// inherited work instructions are present, is empty or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is effective test steps description empty]; otherwise, <c>false</c>.
		/// </value>
		public bool IsEffectiveTestStepsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectiveTestStepsDescription); }
		}

		/// <summary>
		/// Gets a value indicating whether the effective prerequisites description, taking into considerating the fact of whether 
		/// inherited work instructions are present, is empty or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is effective prerequisites description empty]; otherwise, <c>false</c>.
		/// </value>
		public bool IsEffectivePrerequisitesDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectivePrerequisitesDescription); }
		}

		/// <summary>
		/// Gets a value indicating whether the effective success criteria description, taking into considerating the fact of whether 
		/// inherited work instructions are present, is empty or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is effective success criteria description empty]; otherwise, <c>false</c>.
		/// </value>
		public bool IsEffectiveExpectedResultsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectiveExpectedResultsDescription); }
		}

		#endregion

		#region Title
		/// <summary>
		/// Gets the long title of this object.
		/// </summary>
		/// <value>The full title.</value>
		public string TitleLong
		{
			get
			{
				return this.getTitle(", ", true);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// A non-TestCaseVariant argument becomes null here, and the typed overload then throws
			// when it reads other's fields.
			TestCaseVariant other = obj as TestCaseVariant;
			return this.CompareTo(other);
		}

		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public int CompareTo(TestCaseVariant other)
		{
			// The order is by order position first. On a tie the primary variant comes first; the
			// minus sign turns false<true around so that true sorts first. The ID is the final
			// tie-breaker. This gives a strict order, so recalculating order positions is stable.
			// A null argument throws, because other's fields are read directly.
			int comparison = this._orderPosition.CompareTo(other._orderPosition);
			if (comparison == 0)
			{
				comparison = -this._isPrimary.CompareTo(other._isPrimary);
				if (comparison != 0)
				{
					return comparison;
				}
				else
				{
					// last resort, because a certain order must be provided at all costs,
					// otherwise recalculations of the order positions do not work.
					return this._id.CompareTo(other._id);
				}
			}
			else
			{
				return comparison;
			}
		}

		#endregion

		#region IHierarchy Members

		/// <summary>
		/// <see cref="IHierarchy"/>
		/// </summary>
		int IHierarchy.HierarchyItemID
		{
			get { return this.ID; }
		}

		/// <summary>
		/// <see cref="IHierarchy"/>
		/// </summary>
		string IHierarchy.HierarchyItemTypeName
		{
			get { return this.ShortTableName; }
		}

		/// <summary>
		/// <see cref="IHierarchy"/>
		/// </summary>
		int IHierarchy.ParentHierarchyItemID
		{
			get { return this._testCaseID; }
		}

		/// <summary>
		/// <see cref="IHierarchy"/>
		/// </summary>
		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get { return Array.ConvertAll(this.QuickRows.ToArray(), delegate(TestCaseQuickRow x) { return (IHierarchy)x; }); }
		}

		/// <summary>
		/// <see cref="IHierarchy"/>
		/// </summary>
		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return this.TestCase; }
		}

		/// <summary>
		/// Gets the parent hierarchy IDs.
		/// </summary>
		/// <value>The parent hierarchy IDs.</value>
		string IHierarchy.ParentHierarchyIDs
		{
			get { return this._parentHierarchyIDs; }
		}

		/// <summary>
		/// Recalculates the parent hierarchy IDs.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			string ids = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			this._parentHierarchyIDs = ids;
			// The in-memory field is set before the database is written, so this instance reflects
			// the new path even if other code reads it during the update.
			this.Project.DataQuerier.ExecuteNonQuery(
				"UPDATE [TestCaseVariants] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				this.Project.DataQuerier.CreateParameterCollection(
					this.Project.DataQuerier.CreateParameter("@IDs", ids),
					this.Project.DataQuerier.CreateParameter("@ID", this.ID)
				),
				new DataCacheInformation("TestCaseVariants"));
			return;
		}

		/// <summary>
		/// Not applicable for test case variants.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="asynchronousMode">The asynchronous mode.</param>
		/// <exception cref="NotApplicableException">Always.</exception>
		public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			// A variant cannot be moved under another parent through the hierarchy interface. This
			// always throws.
			throw new NotApplicableException();
		}

		/// <summary>
		/// Gets the type of the root.
		/// </summary>
		/// <value>
		/// The type of the root.
		/// </value>
		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestCaseLibrary; }
		}

		#endregion

		#region IOrderPositionExtended Members

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		int IOrderPosition.OrderPosition
		{
			get { return _orderPosition; }
			set 
			{ 
				// A new position makes the cached parent positions and heading numbers stale.
				// Clearing them to null makes HeadingNumber recompute on the next read.
				_orderPosition = value;
				this._parentHierarchyOrderPositions = null;
				this._headingNumbers = null;
			}
		}

		/// <summary>
		/// This method updates the order position of this hierarchy item on the database level
		/// and re-calculates the order positions of the children.
		/// </summary>
		/// <param name="threadPoolManager">Not used.</param>
		/// <param name="postExecuteCallback">Not used.</param>
		/// <param name="asynchronousMode">The asynchronous mode.</param>
		/// <param name="userValue">Not used.</param>
		void IOrderPosition.StoreOrderPosition(
			object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// just store the order position - done, reloading is not necessary, because this is the only thing
			// this instance wants to change.
			this.Project.DataQuerier.ExecuteNonQuery(
				string.Format(
					@"UPDATE [TestCaseVariants]
					SET [OrderPosition]={0} 
					WHERE [ID]={1}", this._orderPosition, this.ID),
				new DataCacheInformation("TestCaseVariants"));

			((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(asynchronousMode);
		}


		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		public IOrderPositionExtended[] SiblingOrderPositionItems
		{
			get
			{
				return Array.ConvertAll(
					this.TestCase.Variants.ToArray(),
					delegate(TestCaseVariant x) { return (IOrderPositionExtended)x; });
			}
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		string IOrderPositionExtended.ParentHierarchyOrderPositions
		{
			get { return this._parentHierarchyOrderPositions; }
			set { this._parentHierarchyOrderPositions = value; }
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		string IOrderPositionExtended.FullOwnHierarchyOrderPositions
		{
			get 
			{
				return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
			}
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		string IOrderPositionExtended.HeadingNumber
		{
			get
			{
				// This lazily recalculates an empty or null cache. A value that is stored but
				// empty can therefore never be kept.
				if (string.IsNullOrEmpty(this._headingNumbers))
				{
					this._headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
				}
				return this._headingNumbers;
			}
			set { this._headingNumbers = value; }
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended.SiblingIndex"/>
		/// </summary>
		int IOrderPositionExtended.SiblingIndex
		{
			get
			{
				TestCase parent = this.TestCase;
				// A variant with no test case gets an empty sibling list, so the result is -1
				// rather than an exception. -1 also means this ID was not found among the
				// siblings.
				TestCaseVariantCollection siblings = IsNullOrEmpty(parent) ? new TestCaseVariantCollection() : parent.Variants;
				int index = 0;
				foreach (TestCaseVariant sibling in siblings)
				{
					if (sibling.ID == this.ID)
					{
						return index;
					}
					index++;
				}
				return -1;
			}
		}

		/// <summary>
		/// Re-calculates and stores all <see cref="IOrderPositionExtended.ParentHierarchyOrderPositions"/> for <b>this</b>
		/// instance only.
		/// </summary>
		/// <param name="asynchronousMode">The asynchronous mode.</param>
		void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
		}

		/// <summary>
		/// Re-calculates and stores all <see cref="IOrderPositionExtended.ChildOrderPositionItems"/> for <b>this</b> and
		/// storing the new values immediately to the table.
		/// </summary>
		void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
		}


		/// <summary>
		/// Re-calculates and stores the heading numbers for <b>this</b> instance.
		/// </summary>
		/// <param name="asynchronousMode">The asynchronous mode.</param>
		void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode);
		}

		/// <summary>
		/// Stores the parent hierarchy order positions and headings.
		/// </summary>
		/// <param name="asynchronousMode">The asynchronous mode.</param>
		void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
		{
			OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
		}



		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		int IOrderPositionExtended.OrderPositionExtendedItemID
		{
			get { return this.ID; }
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		string IOrderPositionExtended.OrderPositionExtendedItemTypeName
		{
			get { return this.ShortTableName; }
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		string IOrderPositionExtended.OrderPositionExtendedItemTableName
		{
			get { return this.TableName; }
		}

		/// <summary>
		/// <see cref="IOrderPositionExtended"/>
		/// </summary>
		Project IOrderPositionExtended.Project
		{
			get { return this.Project; }
		}
		/// <summary>
		///  <see cref="IOrderPositionExtended"/>
		/// </summary>
		IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
		{
			get { return this.TestCase; }
		}

		/// <summary>
		///  <see cref="IOrderPositionExtended"/>
		/// </summary>
		IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
		{
			// Variants have no order-position children. Quick rows are only exposed as hierarchy
			// children.
			get { return new IOrderPositionExtended[] { }; }
		}

		#endregion

		#region ITestCaseVariantInformation Members

		/// <summary>
		/// <see cref="ITestCaseVariantInformation.TitleLong"/>
		/// </summary>
		string ITestCaseVariantInformation.TitleLong
		{
			get
			{
				// This form uses "," with no space, unlike the public TitleLong, which uses ", ".
				return this.getTitle(",", true);
			}
		}


		/// <summary>
		/// <see cref="ITestCaseVariantInformation.TitleShort"/>
		/// </summary>
		string ITestCaseVariantInformation.TitleShort
		{
			get { return this.getTitle(",", false); }
		}

		#endregion

		#region ITitle Members

		/// <summary>
		/// Gets the title.
		/// </summary>
		public string Title
		{
			get
			{
				return this.getTitle(", ", false);
			}
			set
			{
				// The title comes from the variant values, so it cannot be set directly.
				throw new NotApplicableException();
			}
		}

		/// <summary>
		/// Gets the title intelligent.
		/// </summary>
		/// <value>
		/// The title intelligent.
		/// </value>
		public string TitleIntelligent
		{
			get
			{
				return this.Title;
			}
		}

		#endregion

		#region IVisualPathProvider Members

		/// <summary>
		/// Gets a string with the full visual path of this instance, including
		/// the parent(s) with separators.
		/// This is something very similar to the full file name of an object in
		/// a real file system.
		/// </summary>
		/// <value>The full visual path.</value>
		public string FullVisualPath
		{
			get
			{
				TestCase parent = this.TestCase;
				// The parts are joined with spaces and then trimmed. Without a parent, the two
				// empty leading parts would leave spaces in front of the title. The trim removes
				// them, so only the title remains.
				return string.Format("{0} {1} {2}", 
					parent == null ? string.Empty : parent.FullVisualPath, 
					parent == null ? string.Empty : TestUnit.VisualPathSeparator,
					this.Title).Trim();
			}
		}

		/// <summary>
		/// Gets a string with the full visual path of this instance, including
		/// the parent(s) with separators - without its own name at the end.
		/// </summary>
		/// <value>
		/// The full visual parent path.
		/// </value>
		public string FullVisualParentPath
		{
			get 
			{
				TestCase parent = this.TestCase;
				return parent == null ? string.Empty : parent.FullVisualPath;
			}
		}

		/// <summary>
		/// Gets a string with the full visual path, including the numbered (outline) 
		/// hierarchy of this instance same as <see cref="FullVisualPath"/> , but
		/// each item will have its hierarchy number (i.e. 4.2.3) as a prefix (in brackets)
		/// </summary>
		/// <value>
		/// The numbered full visual path.
		/// </value>
		public string NumberedFullVisualPath
		{
			get
			{
				TestCase parent = this.TestCase;
				return
					string.Format("{0} {1} {2}", parent == null ? string.Empty : parent.NumberedFullVisualPath,
					              parent == null ? string.Empty : TestUnit.VisualPathSeparator,
					              this.TitleIntelligent).Trim();
			}
		}

		#endregion

		/// <summary>
		/// Recalculates the variant value IDs.
		/// </summary>
		public void RecalculateVariantValueIDs()
		{
			// An empty instance keeps its stored string unchanged, because it has no identity to
			// look values up by.
			if (!this.IsEmpty)
			{
				int[] ids = this.TestVariantValueIDs;
				if (ids.Length > 0)
				{
					StringBuilder result = new StringBuilder();
					// This builds the "-ID-ID-ID-" form. For example, IDs 3 and 17 give "-3-17-".
					// The dash at each end lets a search for "-3-" match whole IDs only, so 3 does
					// not match inside 13 or 31. Having no IDs stores null instead of "-".
					result.Append('-');
					foreach (int part in ids)
					{
						result.Append(part);
						result.Append('-');
					}
					this._testVariantValueIDs = result.ToString();
				}
				else
				{
					this._testVariantValueIDs = null;
				}
			}
		}

		#region IDBObjectBase Members
		/// <summary>
		/// Adds all public properties to the given <paramref name="grid"/>.
		/// </summary>
		/// <param name="grid">The grid.</param>
		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);

			grid[Resources.SR_AddToPropertyGrid_IsPrimary] = this._isPrimary;
		}

		/// <summary>
		/// reloads <b>this</b> instance.
		/// </summary>
		public override void Reload()
		{
			if (!this.IsEmpty)
			{
				this.Load(this.Project.TestCaseManager.GetTestCaseVariantByIDCore(this.ID));
			}
		}

		/// <summary>
		/// Loads this instance from the specified row.
		/// </summary>
		/// <param name="row">The row.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out this._testCaseID, row["TestCaseID"]);
			DBHelper.ReadField(out this._testStepsDescription, row["TestStepsDescription"]);
			DBHelper.ReadField(out this._prerequisitesDescription, row["PrerequisitesDescription"]);
			DBHelper.ReadField(out this._expectedResultsDescription, row["ExpectedResultsDescription"]);
			DBHelper.ReadField(out this._testVariantValueIDs, row["VariantValueIDs"]);
			DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out this._isPrimary, row["IsPrimary"]);
			DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out this._parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
			DBHelper.ReadField(out this._headingNumbers, row["HeadingNumbers"]);
		}

		/// <summary>
		/// Stores this instance in the specified row.
		/// </summary>
		/// <param name="row">The row.</param>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);

			row["TestCaseID"] = DBHelper.WriteField(this._testCaseID);
			row["TestStepsDescription"] = DBHelper.WriteField(this._testStepsDescription);
			row["PrerequisitesDescription"] = DBHelper.WriteField(this._prerequisitesDescription);
			row["ExpectedResultsDescription"] = DBHelper.WriteField(this._expectedResultsDescription);
			// An empty ID string is stored as null, matching the null that
			// RecalculateVariantValueIDs sets when there are no values.
			row["VariantValueIDs"] = DBHelper.WriteField(this._testVariantValueIDs, NullBehaviour.NullOnEmptyNonBlank);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(this._parentHierarchyIDs, NullBehaviour.NullOnEmptyNonBlank);
			row["IsPrimary"] = DBHelper.WriteField(this._isPrimary);
			row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
			row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(this._parentHierarchyOrderPositions, NullBehaviour.NullOnEmptyNonBlank);
			row["HeadingNumbers"] = DBHelper.WriteField(this._headingNumbers, NullBehaviour.NullOnEmptyNonBlank);
		}

		/// <summary>
		/// Stores this instance (synchronously).
		/// </summary>
		public override void Store()
		{
			using (IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater())
			{
				updater.Open(
					new DataCacheInformation("TestCaseVariants"),
					string.Format("SELECT * FROM [TestCaseVariants] WHERE [ID]={0}", this.ID),
					this.Project.DataQuerier.CreateParameterCollection());

				// The ID string must be recalculated before the row is filled, because Store(row)
				// writes the cached string. It comes after Open, so the value lookup sees the same
				// data as the update.
				this.RecalculateVariantValueIDs();

				DataRow row = updater.CheckGetOrAddNewRow();
				this.Store(row);
				// For a new row, the update sets _id by ref. base.Store() runs afterwards and so
				// sees the final ID.
				updater.Update(ref this._id, "TestCaseVariants");
			}
			base.Store();
		}

		/// <summary>
		/// Deletes this object.
		/// </summary>
		public override void Delete()
		{
			// The dependent rows are deleted first: the variant-value links, then the quick rows,
			// then the test plan references. Only after that is the variant row itself deleted, so
			// nothing is left pointing at a removed ID.
			this.Project.DataQuerier.ExecuteNonQuery(
				string.Format(
					@"DELETE FROM [TestCaseVariantValues] 
					WHERE [TestCaseVariantID]={0}", this.ID),
				new DataCacheInformation("TestCaseVariantValues"));

			// delete the child quickRow
			TestCaseQuickRowCollection quickRows = this.QuickRows;
			// A null collection is skipped, so deleting a variant without quick rows does not
			// fail.
			if (quickRows != null)
			{
				foreach (TestCaseQuickRow quickRow in quickRows)
				{ 
					quickRow.Delete();
				}
			}
			OwningManager.Project.TestCaseManager.NullifyElementOrChildrenTestPlanReferences(this);
			
			this.Project.DataQuerier.ExecuteNonQuery(
				string.Format(
					@"DELETE FROM [TestCaseVariants] WHERE [ID]={0}", this.ID),
				new DataCacheInformation("TestCaseVariants"));
			base.Delete();
		}

		/// <summary>
		/// Gets all test steps as string.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>The Html text.</returns>
		public string GetTestStepsDescription(bool expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(this._testStepsDescription, expandImagePaths);
		}
		#endregion

		#region IAttributeSource Members

		/// <summary>
		/// Copy all substitutable content from an input source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="attributeMaterialization">Specifies which attributes in the texts
		/// are to expand. Works recursively.</param>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			
			// The source must be a TestCaseVariant, or the cast throws. Attributes are expanded in
			// the context of the source's test case, which must not be null when attributes have
			// to be resolved.
			TestCaseVariant tcv = (TestCaseVariant)source;
			TestCase tc = tcv.TestCase;

			this._testStepsDescription = AttributeRenderer.ExpandAttributes(tcv._testStepsDescription, tc, attributeMaterialization);
			this._prerequisitesDescription = AttributeRenderer.ExpandAttributes(tcv._prerequisitesDescription, tc, attributeMaterialization);
			this._expectedResultsDescription = AttributeRenderer.ExpandAttributes(tcv._expectedResultsDescription, tc, attributeMaterialization);

			this._testVariantValueIDs = tcv._testVariantValueIDs;
			this._parentHierarchyIDs = tcv._parentHierarchyIDs;
			this._isPrimary = tcv._isPrimary;
			this._orderPosition = tcv._orderPosition;
			this._parentHierarchyOrderPositions = tcv._parentHierarchyOrderPositions;
			this._headingNumbers = tcv._headingNumbers;

			// The inline images are copied after the texts are assigned, so they are found from
			// this instance's new description text.
			InlineImageCopyController.CopyInlineImages(source, this, this._testStepsDescription);
			InlineImageCopyController.CopyInlineImages(source, this, this._prerequisitesDescription);
			InlineImageCopyController.CopyInlineImages(source, this, this._expectedResultsDescription);
		}

		#endregion

		#region Description Getters

		/// <summary>
		/// Gets all prerequisites as string.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>The Html text.</returns>
		public string GetPrerequisitesDescription(bool expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(this._prerequisitesDescription, expandImagePaths);
		}

		/// <summary>
		/// Gets all expected results as string.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>The Html text.</returns>
		public string GetExpectedResultsDescription(bool expandImagePaths)
		{
			return this.ExpandImageFolderPathPlaceHolders(this._expectedResultsDescription, expandImagePaths);
		}

		/// <summary>
		/// Gets all test steps as string. 
		/// If this variant does not contain any test steps, but inherit them, those are found and taken.
		/// Only the "primary" variant can hold no description at all.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>All test steps (maybe inherited) as string.</returns>
		public string GetEffectiveTestStepsDescription(bool expandImagePaths)
		{
			// Inheritance is decided by content, not by null. HTML that renders empty counts as
			// missing here. A primary variant, or a variant whose test case has no primary
			// variant, returns its own empty text. Any other variant takes the primary variant's
			// text, one level only, with no further chain. TestCase must not be null here, because
			// its PrimaryVariant is read without a check.
			if (SybeNixHtmlHelper.IsHtmlEmpty(this._testStepsDescription))
			{
				if (this._isPrimary)
				{
					// this one will be empty in any case
					return this.ExpandImageFolderPathPlaceHolders(this._testStepsDescription, expandImagePaths);
				}
				else
				{
					// "my" variant does not contain any information at all
					TestCaseVariant primeVariant = this.TestCase.PrimaryVariant;
					if (IsNullOrEmpty(primeVariant))
					{
						// "my" variant does not contain any information at all and has not
						// a primary variant to query information from
						return this.ExpandImageFolderPathPlaceHolders(this._testStepsDescription, expandImagePaths);
					}
					else
					{
						// the called method expands the image folder path placeholders as requested
						return primeVariant.GetTestStepsDescription(expandImagePaths);
					}
				}
			}
			// The description has content - so there's no need to
			// check whether "my" variant inherits this or not
			// (containmnent does always overwrite inheritance)
			return this.ExpandImageFolderPathPlaceHolders(this._testStepsDescription, expandImagePaths);
		}

		/// <summary>
		/// Gets all prerequisites as string. 
		/// If this variant does not contain any prerequisites, but inherit them, those are found and taken.
		/// Only the "primary" variant can hold no description at all.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>All prerequisites (maybe inherited) as string.</returns>
		public string GetEffectivePrerequisitesDescription(bool expandImagePaths)
		{
			// The same inheritance rule as for test steps applies here to prerequisites. Own
			// content, even one character that is not empty HTML, always wins over the primary
			// variant's text.
			if (SybeNixHtmlHelper.IsHtmlEmpty(this._prerequisitesDescription))
			{
				if (this._isPrimary)
				{
					// this one will be empty in any case
					return this.ExpandImageFolderPathPlaceHolders(this._prerequisitesDescription, expandImagePaths);
				}
				else
				{
					// "my" variant does not contain any information at all
					TestCaseVariant primeVariant = this.TestCase.PrimaryVariant;
					if (IsNullOrEmpty(primeVariant))
					{
						// "my" variant does not contain any information at all and has not
						// a primary variant to query information from
						return this.ExpandImageFolderPathPlaceHolders(this._prerequisitesDescription, expandImagePaths);
					}
					else
					{
						// the called method expands the image folder path placeholders as requested
						return primeVariant.GetPrerequisitesDescription(expandImagePaths);
					}
				}
			}
			// The description has content - so there's no need to
			// check whether "my" variant inherits this or not
			// (containmnent does always overwrite inheritance)
			return this.ExpandImageFolderPathPlaceHolders(this._prerequisitesDescription, expandImagePaths);
		}

		/// <summary>
		/// Gets all expected results as string. 
		/// If this variant does not contain any expected results, but inherit them, those are found and taken.
		/// Only the "primary" variant can hold no description at all.
		/// </summary>
		/// <param name="expandImagePaths">if set to <c>true</c>, image file paths in the Html placeholders <c>%InlineImagePath%</c>
		/// are expanded to be absolute ones when text is rendered for an automatically generated report.</param>
		/// <returns>All expected results (maybe inherited) as string.</returns>
		public string GetEffectiveExpectedResultsDescription(bool expandImagePaths)
		{
			// The same inheritance rule as for test steps applies here to expected results.
			if (SybeNixHtmlHelper.IsHtmlEmpty(this._expectedResultsDescription))
			{
				if (this._isPrimary)
				{
					// this one will be empty in any case
					return this.ExpandImageFolderPathPlaceHolders(this._expectedResultsDescription, expandImagePaths);
				}
				else
				{
					// "my" variant does not contain any information at all
					TestCaseVariant primeVariant = this.TestCase.PrimaryVariant;
					if (IsNullOrEmpty(primeVariant))
					{
						// "my" variant does not contain any information at all and has not
						// a primary variant to query information from
						return this.ExpandImageFolderPathPlaceHolders(this._expectedResultsDescription, expandImagePaths);
					}
					else
					{
						// the called method expands the image folder path placeholders as requested
						return primeVariant.GetExpectedResultsDescription(expandImagePaths);
					}
				}
			}
			// The description has content - so there's no need to
			// check whether "my" variant inherits this or not
			// (containmnent does always overwrite inheritance)
			return this.ExpandImageFolderPathPlaceHolders(this._expectedResultsDescription, expandImagePaths);
		}

		#endregion

		#region getTitle

		/// <summary>
		/// Gets the title with options.
		/// </summary>
		/// <param name="separator">The separator.</param>
		/// <param name="longFormat">if set to <c>true</c> [long format].</param>
		/// <returns></returns>
		public string GetTitleWithOptions(string separator, bool longFormat)
		{
			return 
				this.getTitle(separator, longFormat);
		}

		/// <summary>
		/// Builds up the title by concatenaing all test variant value names with
		/// a given separator.
		/// </summary>
		/// <param name="separator">The separator, e.g. "/" or ",".</param>
		/// <param name="longFormat">If true, all variant information is printed
		/// with their titles, so the result looks like [Title1]: [Value1], [Title2]: [Value2] etc.
		/// If false, only the values are printed, as [Value1], [Value2], etc.</param>
		/// <returns></returns>
		private string getTitle(string separator, bool longFormat)
		{
			// The title is rebuilt on every call from the current variant values. The sort keeps
			// the order of the values the same no matter how they are stored, so the same
			// combination always gives the same title. An empty result falls back to the project's
			// primary variant name, so a variant with no values still gets a title.
			TestVariantValueCollection values = this.TestVariantValues;
			values.Sort(
				delegate(TestVariantValue x, TestVariantValue y)
				{
					return TestCaseVariantController.CompareIntelligent(x.TestVariant, y.TestVariant);
				});

			string result = string.Empty;
			foreach (TestVariantValue tvv in values)
			{
				// The separator goes in only after the first part, so a single value has no
				// leading or trailing separator. A value whose name is empty does not start the
				// result, so the next value gets no separator in front of it.
				if (!string.IsNullOrEmpty(result))
				{
					result += separator;
				}
				if (longFormat)
				{
					// The long format gives "Name: Value". Trimming the colons covers a value
					// whose TestVariant is null. With no variant name the text would be ": Value",
					// and the trim leaves " Value". Only colons are trimmed, so the leading space
					// stays.
					result += 
						string.Format("{0}: {1}",
							tvv.TestVariant == null ? string.Empty : tvv.TestVariant.Name, 
							tvv.Name)
						.Trim(new char[] { ':' });
				}
				else
				{
					result += tvv.Name;
				}
			}


			if (string.IsNullOrEmpty(result))
			{
				// An empty result means there are no values with names, so the primary variant's
				// display name is used.
				return this.Project.Settings.GetPrimaryTestCaseVariantName();
			}
			return result;
		}
		#endregion

		private string _testStepsDescription;
		private string _prerequisitesDescription;
		private string _expectedResultsDescription;

		// Follows the scheme:
		// "-ID-ID-ID-"
		// OR
		// empty
		private string _testVariantValueIDs;
		private int _testCaseID;

		private string _parentHierarchyIDs;

		private bool _isPrimary;
		private int _orderPosition;

		/// <summary>
		/// Collection of all order positions for the parent hierarchy, including
		/// this own order position.
		/// </summary>
		private string _parentHierarchyOrderPositions;

		/// <summary>
		/// The outline numbering of all headings in the test project.
		/// </summary>
		private string _headingNumbers;
	}
}
