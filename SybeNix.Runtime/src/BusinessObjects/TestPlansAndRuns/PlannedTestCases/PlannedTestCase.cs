/*
 * Maps one row of the RunnableTestCases table to an object that sits under a planned test unit and
 * owns variant rows in RunnableTestCaseVariants. Links to the test plan, test run, test case,
 * planned test unit and quick style are kept as integer IDs, and properties resolve them through
 * the Project managers on each read, with 0 standing for none. Load and Store move the fields to
 * and from a DataRow between dependency checks before and after the operation, and Delete clears
 * rows that refer to this case before removing the case itself. Order position and hierarchy
 * members hand their work to helper classes; heading numbers and parent order positions are cached
 * strings that the OrderPosition setter clears. Test results are merged from the variants when the
 * object belongs to a run, while template context (plan ID set, no run ID) yields null or no
 * children.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Text;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;
    using Ralvenor.VoyagerLibrary.Logging;
    using Ralvenor.VoyagerLibrary.Tools;
    using VelbeLio;
    using SybeNix.Runtime.Code;
    using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
    using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
    using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
    using SybeNix.Runtime.Code.BusinessObjects;
    using SybeNix.Runtime.Code.BusinessObjects.Attachments;
    using SybeNix.Runtime.Code.BusinessObjects.Attributes;
    using SybeNix.Runtime.Code.BusinessObjects.Base;
    using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
    using SybeNix.Runtime.Code.BusinessObjects.Projects;
    using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;
    using SybeNix.Runtime.Code.BusinessObjects.Reporting;
    using SybeNix.Runtime.Code.BusinessObjects.Sys;
    using SybeNix.Runtime.Code.BusinessObjects.Tags;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
    using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
    using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
    using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
    using SybeNix.Runtime.Code.Helper;
    using SybeNix.Runtime.Code.Sys.Properties;
    using SybeNix.Runtime.Code.Sys.Tools;
    using SybeNix.Runtime.Properties;
    using SybeNix.RuntimeBase.Code;
    using SybeNix.RuntimeBase.Code.Sys;
    using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

    /// <summary>
    /// A planned test case is a test case definition
    /// that is planned for later execution.
    /// It may be part of several (complex) variants.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
    public class PlannedTestCase : DBObjectBase, IComparable<PlannedTestCase>, IComparable, IHierarchy
        , ITestResultAware, IPersistentCacheAware, IOrderPosition, IOrderPositionExtended
        , IAttributeAware, IAutoNumbering, ITitle, IAttachmentAware, ISimpleAttachmentAware
        , IDescriptionAware, IVisualPathProvider
        , IReportingResultContainerAware
        , ITaggable
        , IDynamicSettingsProvider
    {
        /// <summary>
        /// Created lazily by the DynamicSettings properties. CopyFrom clears them, so a copy
        /// creates its own settings objects bound to itself.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        /// <summary>
        /// Per-user settings object, created on first read of DynamicSettingsUser and reset to null
        /// by CopyFrom so a copy builds its own.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUser;
        /// <summary>
        /// Per-machine settings object, created on first read of DynamicSettingsUserMachine;
        /// CopyFrom resets it to null as well.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettingsUserMachine;

        /// <summary>
        /// Cached heading number string, filled from the HeadingNumbers column on Load, recomputed
        /// by the HeadingNumber getter when null or empty, and cleared by the OrderPosition setter.
        /// </summary>
        private string _headingNumbers;
        /// <summary>
        /// Persisted in the IsQuick column; CopyFrom(TestCase) takes it from the source test case.
        /// </summary>
        private bool _isQuick;
        /// <summary>
        /// Position of this case among its siblings; StoreOrderPosition writes it straight to the
        /// OrderPosition column without a full Store.
        /// </summary>
        private int _orderPosition;
        /// <summary>
        /// Parent ID path produced by HierarchyHelper; RecalculateParentHierarchyIDs sets it and
        /// writes it to the database at once, and Load and Store also carry it.
        /// </summary>
        private string _parentHierarchyIDs;
        /// <summary>
        /// Cached parent order position string, set through IOrderPositionExtended and cleared to
        /// null whenever OrderPosition is assigned.
        /// </summary>
        private string _parentHierarchyOrderPositions;
        /// <summary>
        /// ID of the containing planned test unit, read from and written to the RunnableTestSuitID
        /// column; it also serves as the parent ID in both the hierarchy and the test result trees.
        /// </summary>
        private int _plannedTestUnitID;
        /// <summary>
        /// Backs both the QuickStyle property and the QuickStyleID property, so either one changes
        /// the same value.
        /// </summary>
        private int _quickStyleID;
        /// <summary>
        /// HTML description copied from the test case; Description, TestCaseDescription and
        /// GetDescription all read or write this one field.
        /// </summary>
        private string _testCaseDescription;
        /// <summary>
        /// Estimated duration held as whole minutes; the TestCaseEstimatedDuration setter
        /// truncates, so 90 minutes 40 seconds is stored as 90.
        /// </summary>
        private int _testCaseEstimatedDurationMinutes;
        /// <summary>
        /// ID of the source test case, 0 when none; read by TestCaseID and resolved into an object
        /// by the TestCase property.
        /// </summary>
        private int _testCaseID;
        /// <summary>
        /// Order position copied from the source test case, kept apart from _orderPosition, which
        /// places this case inside the planned tree.
        /// </summary>
        private int _testCaseOrderPosition;
        /// <summary>
        /// Backs Title and TestCaseTitle, and serves as the final tie-breaker in CompareTo when
        /// order position and ID are both equal.
        /// </summary>
        private string _testCaseTitle;
        /// <summary>
        /// ID of the owning test plan; together with _testRunID it decides IsTemplateContext.
        /// </summary>
        private int _testPlanID;
        /// <summary>
        /// ID of the owning test run, 0 when the case belongs only to a plan template.
        /// </summary>
        private int _testRunID;

        /// <inheritdoc />
        public override SybeNix.Runtime.Code.BusinessObjects.Permissions.IPermittableObject ParentPermittableObject
        {
            // Permission checks climb to the planned test unit that holds this case, the same
            // object used as parent in the hierarchy and result trees.
            get
            {
                var result = this.PlannedTestUnit;
                return result;
            }
        }

        /// <inheritdoc />
        public override string UserReadableObjectType
        {
            get
            {
                // Display name taken from the resource file, so it follows the resource culture
                // rather than a fixed string.
                var result = Resources.SR_PlannedTestCase_UserReadableObjectType_PlannedTestCase;
                return result;
            }
        }

        /// <inheritdoc />
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                // Every planned test case returns the same fixed folder name, so they all share
                // one relative inline image folder segment.
                var result = "PlannedTestCase";
                return result;
            }
        }

        /// <summary>Gets a value indicating whether test case will create a quick or not.
        /// Depends on the overall preference at [Show/Hide Quicks].
        /// When a quick is created, that quick can be executed on Dashboard.
        /// </summary>
        /// <value><c>true</c> if quick; otherwise, <c>false</c>.</value>
        public bool IsQuick
        {
            get
            {
                return this._isQuick;
            }
            set
            {
                // Changes only the in-memory field; the value reaches the IsQuick column on the
                // next Store.
                this._isQuick = value;
            }
        }

        /// <summary>
        /// Gets the primary variant for the current test case.
        /// </summary>
        /// <value>The primary variant.</value>
        public PlannedTestCaseVariant PrimaryVariant
        {
            get
            {
                // Each read runs at least one database query; nothing is cached on this object, so
                // callers that need the variant more than once should keep the result.
                var testRunManager = this.Project.TestRunManager;
                var querier = this.Project.DataQuerier;
                var query =
                    @"SELECT *
							FROM [RunnableTestCaseVariants]
							WHERE [IsPrimary]=$(true) 
							AND [RunnableTestCaseID]=@ID";
                // The parameter binds @ID to this case's ID; the cast is needed because
                // CreateParameter is reached through the IAdoNetParameterCreator interface.
                var parameterCollection = this.Project.DataQuerier.CreateParameterCollection(
                    ((IAdoNetParameterCreator)this.Project.DataQuerier).CreateParameter("@ID", this.ID)
                    );
                // The read is tagged with the RunnableTestCaseVariants table through
                // DataCacheInformation, which the querier's data cache uses for this result.
                var variantRow = querier.ExecuteRow(
                    query, parameterCollection,
                         new DataCacheInformation("RunnableTestCaseVariants")
                    );
                var primaryVariant = testRunManager.LoadObjectFromRow<PlannedTestCaseVariant>(
                    variantRow);

                // Fallback when no row is flagged IsPrimary: the variant with the lowest
                // OrderPosition is taken, so for unflagged variants at positions 3, 1 and 2 the
                // one at 1 is returned. With no variants at all, whatever LoadObjectFromRow yields
                // for the missing row is returned.
                if (IsNullOrEmpty(primaryVariant))
                {
                    // Get first variant instead, if there is no primary.
                    var testRunManager2 = this.Project.TestRunManager;
                    var querier2 = this.Project.DataQuerier;
                    var query2 =
                        @"SELECT TOP 1 *
							FROM [RunnableTestCaseVariants]
							WHERE [RunnableTestCaseID]=@ID
							ORDER BY [OrderPosition]";
                    var parameterCollection2 = this.Project.DataQuerier.CreateParameterCollection(
                        ((IAdoNetParameterCreator)this.Project.DataQuerier).CreateParameter("@ID", this.ID)
                        );
                    var variantRow2 = querier2.ExecuteRow(
                        query2, parameterCollection2,
                        new DataCacheInformation("RunnableTestCaseVariants")
                        );
                    var variant = testRunManager2.LoadObjectFromRow<PlannedTestCaseVariant>(
                        variantRow2);
                    // The fallback variant is returned without being marked primary; nothing in
                    // the database changes.
                    return variant;
                }
                else
                {
                    return primaryVariant;
                }
            }
        }

        /// <inheritdoc />
        public override string TableName
        {
            get
            {
                // Besides naming the table, this string is returned as the Type for the
                // attachment, attribute, persistent cache and tag interfaces and as the order
                // position table name.
                var result = "RunnableTestCases";
                return result;
            }
        }

        /// <inheritdoc />
        public override string ShortTableName
        {
            get
            {
                // Returned as the hierarchy and order position item type name, so both helpers
                // identify this class by it.
                var result = "RTC";
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the test run object.
        /// </summary>
        /// <value>The test run.</value>
        public TestRun TestRun
        {
            get
            {
                // Resolved from the stored ID on every read; with an ID of 0 the result is
                // whatever the manager returns for that ID.
                var result = this.Project.TestRunManager.GetTestRunByID(this._testRunID);
                return result;
            }

            set
            {
                // Only the ID is kept; assigning null or an empty object stores 0.
                this._testRunID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Gets the test container object.
        /// </summary>
        /// <value>The test container.</value>
        public TestContainer TestContainer
        {
            get
            {
                // Follows the chain plan then container, returning null when the plan cannot be
                // resolved.
                var testPlan = this.TestPlan;
                if (IsNullOrEmpty(testPlan))
                {
                    return null;
                }

                var result = testPlan.TestContainer;
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the test plan.
        /// </summary>
        /// <value>The test plan.</value>
        public TestPlan TestPlan
        {
            get
            {
                // Looked up anew on each read through the test plan manager from _testPlanID.
                var result = this.Project.TestPlanManager.GetTestPlanByID(this._testPlanID);
                return result;
            }

            set
            {
                // Null or empty plans store 0, which also makes IsTemplateContext false.
                this._testPlanID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        /// <value>The test case.</value>
        public TestCase TestCase
        {
            get
            {
                // The live test case is fetched each time; the copied title, description and
                // duration fields on this object are not refreshed by this read.
                var result = this.Project.TestCaseManager.GetTestCaseByID(this._testCaseID);
                return result;
            }

            set
            {
                // Stores only the ID; the copied title and description stay as they are until
                // CopyFrom or SynchronizeFromOriginalTestCase runs.
                this._testCaseID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Gets or sets the quick style object.
        /// </summary>
        /// <value>The quick style.</value>
        public QuickStyle QuickStyle
        {
            get
            {
                // Resolved through the quick manager from _quickStyleID on each read.
                var result = this.Project.QuickManager.GetQuickStyleByID(this._quickStyleID);
                return result;
            }

            set
            {
                // Null or empty stores 0; QuickStyleID writes the same field directly.
                this._quickStyleID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Gets or sets the test case title.
        /// </summary>
        /// <value>The test case title.</value>
        public string TestCaseTitle
        {
            get
            {
                return this._testCaseTitle;
            }

            set
            {
                // Same field as Title, so setting either changes both.
                this._testCaseTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the test case description.
        /// </summary>
        /// <value>The test case description.</value>
        public string TestCaseDescription
        {
            get
            {
                return this._testCaseDescription;
            }

            set
            {
                this._testCaseDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the test case estimated duration.
        /// </summary>
        /// <value>The test case estimated duration.</value>
        public TimeSpan TestCaseEstimatedDuration
        {
            get
            {
                // Minutes become a TimeSpan, for example 45 becomes 00:45:00.
                return TimeSpan.FromMinutes(_testCaseEstimatedDurationMinutes);
            }

            set
            {
                // The cast drops the fraction of TotalMinutes: 1 h 30 min 40 s gives 90.67 and
                // stores 90.
                _testCaseEstimatedDurationMinutes = (int)value.TotalMinutes;
            }
        }

        /// <summary>
        /// Gets or sets the test case order position.
        /// </summary>
        /// <value>The test case order position.</value>
        public int TestCaseOrderPosition
        {
            get
            {
                return this._testCaseOrderPosition;
            }

            set
            {
                this._testCaseOrderPosition = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the test case description is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if the test case description is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsTestCaseDescriptionEmpty
        {
            get
            {
                // Checks the raw stored HTML, while IsDescriptionEmpty checks the description
                // after GetDescription has handled image paths.
                var result = SybeNixHtmlHelper.IsHtmlEmpty(this._testCaseDescription);
                return result;
            }
        }

        /// <summary>
        /// Gets the planned test unit's numbered full visual path.
        /// </summary>
        /// <value>
        /// The planned test unit's numbered full visual path.
        /// </value>
        public string PlannedTestUnitNumberedFullVisualPath
        {
            get
            {
                // Returns null rather than an empty string when the planned test unit cannot be
                // resolved.
                var plannedTestUnit = this.PlannedTestUnit;
                if (plannedTestUnit != null)
                {
                    return plannedTestUnit.NumberedFullVisualPath;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the planned test unit.
        /// </summary>
        /// <value>
        /// The planned test unit.
        /// </value>
        public PlannedTestUnit PlannedTestUnit
        {
            get
            {
                // Resolved through the test run manager from _plannedTestUnitID on every read.
                var result = this.Project.TestRunManager.GetPlannedTestUnitByID(this._plannedTestUnitID);
                return result;
            }

            set
            {
                // Null or empty units store 0, which also becomes the parent ID seen by the
                // hierarchy and result interfaces.
                this._plannedTestUnitID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is template context,
        /// which is when this object is a child of a test plan.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is template context; otherwise, <c>false</c>.
        /// </value>
        public bool IsTemplateContext
        {
            get
            {
                // True only with a positive plan ID and no positive run ID: plan 7 with run 0
                // gives true, plan 7 with run 12 gives false, and plan 0 with run 0 gives false.
                var result = (this._testPlanID > 0) && !(this._testRunID > 0);
                return result;
            }
        }

        /// <summary>Gets or sets the title.</summary>
        /// <value>The title.</value>
        /// <inheritdoc />
        public string Title
        {
            get
            {
                // Title and TestCaseTitle share _testCaseTitle, so there is only one title per
                // planned test case.
                return this.TestCaseTitle;
            }

            set
            {
                this.TestCaseTitle = value;
            }
        }

        /// <inheritdoc />
        string ITitle.Title
        {
            get
            {
                // The explicit interface member forwards to the public Title, so both paths read
                // and write the same field.
                return this.Title;
            }

            set
            {
                this.Title = value;
            }
        }

        /// <summary>Intelligently gets the title.
        /// May be the title or a title with an ID.
        /// Like:
        /// "123 - 456 - MyTitle"
        /// or
        /// "456 - MyTitle"
        /// </summary>
        /// <value>The title intelligent.</value>
        /// <inheritdoc />
        public string TitleIntelligent
        {
            get
            {
                // Four layouts follow from two settings. With numbers and IDs shown, heading
                // "2.3", ID 456 and title "Login" give "2.3 - 456 - Login"; with numbers only,
                // "2.3 - Login". Reading HeadingNumber may compute and cache it.
                if (this.Project.Settings.ShowNumbersInTree)
                {
                    if (this.Project.Settings.ShowTestCaseIDs)
                    {
                        // Case: Show number based title AND ID.
                        var resultStructure = string.Format(
                            "{0} - {1} - {2}", ((IOrderPositionExtended)this).HeadingNumber, this.TestCaseID, this.Title);
                        return resultStructure;
                    }
                    else
                    {
                        // Case: Show number based title.
                        var resultStructure = string.Format(
                            "{0} - {1}", ((IOrderPositionExtended)this).HeadingNumber, this.Title);
                        return resultStructure;
                    }
                }

                // Normal result structures start here:
                if (this.Project.Settings.ShowTestCaseIDs)
                {
                    // Without tree numbers but with IDs shown, the same case gives "456 - Login";
                    // the ID is the source test case ID, not this row's ID.
                    var resultStructure = string.Format("{0} - {1}", this.TestCaseID, this.Title);
                    return resultStructure;
                }
                else
                {
                    // With neither setting on, the plain title is returned unchanged, including
                    // null.
                    return this.Title;
                }
            }
        }

        /// <summary>
        /// Gets the full visual path of one single planned test case.
        /// All [PUS] tree items to this object are included.
        /// </summary>
        /// <value>The full visual path.</value>
        public string FullVisualPath
        {
            get
            {
                string result;
                // The unit is read once into a local so its lookup runs only once for both uses
                // below.
                PlannedTestUnit localPlannedTestUnit = PlannedTestUnit;
                // Joins unit path, separator and title with single spaces; with no unit the two
                // leading parts are empty and Trim turns "  Login" into "Login".
                result = string.Format("{0} {1} {2}", localPlannedTestUnit == null ? string.Empty : localPlannedTestUnit.FullVisualPath, localPlannedTestUnit == null ? string.Empty : TestUnit.VisualPathSeparator, Title).Trim();
                return result;
            }
        }

        /// <summary>
        /// Gets sequence of full visual parent path elements.
        /// All [PUS] tree items to this object are included, but not the current object itself.
        /// </summary>
        /// <value>The full visual parent path.</value>
        public string FullVisualParentPath
        {
            get
            {
                // Returns an empty string, not null, when there is no planned test unit.
                PlannedTestUnit localPlannedTestUnit = PlannedTestUnit;
                if (localPlannedTestUnit != null)
                    return localPlannedTestUnit.FullVisualPath;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the full numbered visual path of one single planned test case.
        /// All [PUS] tree items to this object are included.
        /// </summary>
        /// <value>The full numbered visual path.</value>
        public string NumberedFullVisualPath
        {
            get
            {
                string result;
                PlannedTestUnit localPlannedTestUnit = PlannedTestUnit;

                // Same join as FullVisualPath, but from the unit's numbered path and
                // TitleIntelligent, so numbers and IDs appear as the project settings choose.
                result = string.Format("{0} {1} {2}", localPlannedTestUnit == null ? string.Empty : localPlannedTestUnit.NumberedFullVisualPath, localPlannedTestUnit == null ? string.Empty : TestUnit.VisualPathSeparator, TitleIntelligent).Trim();
                return result;
            }
        }

        /// <summary>
        /// Gets the test plan's ID.
        /// </summary>
        /// <value>The test plan's ID.</value>
        internal int TestPlanID
        {
            // Internal read-only access to the plan ID; the plan is only changed through the
            // TestPlan setter or by copying.
            get { return this._testPlanID; }
        }

        /// <summary>
        /// Gets all associated test run planned test cases.
        /// Should only be called from a template planned test case context.
        /// </summary>
        /// <value>The associated test run planned test cases.</value>
        public PlannedTestCaseCollection TemplateAllAssociatedTestRunPlannedTestCases
        {
            get
            {
                // The manager does the lookup from this object; this getter itself does not check
                // IsTemplateContext.
                var result = Project.TestRunManager.GetAllTemplateAssociatedTestRunPlannedTestCases(this);
                return result;
            }
        }

        /// <summary>
        /// Gets the real test case ID.
        /// </summary>
        /// <value>The real test case ID.</value>
        public int TestCaseID
        {
            // Read-only here; the ID changes only through the TestCase setter, Load or CopyFrom.
            get { return this._testCaseID; }
        }

        #region *** Flattered PlannedTestCases

        /// <summary>
        /// Returns all planned test cases as a deeply flat collection.
        /// </summary>
        public PlannedTestCaseCollection AllPlannedTestCasesDeepFlat
        {
            get
            {
                // A planned test case has no child cases, so its deep flat list holds exactly one
                // item, itself.
                var result = new PlannedTestCaseCollection { this };

                return result;
            }
        }

        /// <summary>
        /// Returns all planned test case variants as a deeply flat collection.
        /// </summary>
        public PlannedTestCaseVariantCollection AllPlannedTestCaseVariantsDeepFlat
        {
            get
            {
                // Variants are the leaves below a case, so the deep flat variant list is simply
                // Variants.
                var result = this.Variants;
                return result;
            }
        }

        /// <summary>
        /// Returns the number of all planned test case variants as a deeply flat collection.
        /// </summary>
        public int AllPlannedTestCaseVariantsCountDeepFlat
        {
            get
            {
                // Count comes from the manager's count call rather than from loading the
                // collection.
                var result = this.VariantsCount;
                return result;
            }
        }

        #endregion *** Flattered PlannedTestCases

        #region *** Generic style for tree items ***

        /// <summary>
        /// Gets the variants.
        /// </summary>
        /// <value>The variants.</value>
        public PlannedTestCaseVariantCollection Variants
        {
            get
            {
                // Fetched from the manager on each read; HasVariants, HasMoreThanOneVariant and
                // the child lists each trigger a new fetch.
                var result = Project.TestRunManager.GetPlannedTestCaseVariants(this);
                return result;
            }
        }

        /// <summary>
        /// Gets the variants count.
        /// </summary>
        /// <value>The variants count.</value>
        public int VariantsCount
        {
            get
            {
                // Uses the manager's dedicated count call, which may differ in cost from loading
                // Variants and counting.
                var result = Project.TestRunManager.GetPlannedTestCaseVariantsCount(this);
                return result;
            }
        }

        /// <summary>
        /// Gets the variants excluding primary.
        /// </summary>
        /// <value>The variants excluding primary.</value>
        public PlannedTestCaseVariantCollection VariantsExcludingPrimary
        {
            get
            {
                // The manager decides which variant counts as primary; HasVariantsExcludingPrimary
                // builds on this list.
                var result = this.Project.TestRunManager.GetPlannedTestCaseVariantsExcludingPrimary(this);
                return result;
            }
        }

        /// <summary>
        /// Gets the visual parent path.
        /// </summary>
        /// <value>The visual parent path.</value>
        public string VisualParentPath
        {
            // Uses the unit's VisualPath, not its FullVisualPath, so it can be shorter than
            // FullVisualParentPath.
            get { return PlannedTestUnit.VisualPath; }
        }

        /// <summary>
        /// Gets the visual path.
        /// </summary>
        /// <value>The visual path.</value>
        public string VisualPath
        {
            get
            {
                // Builds "parent separator title" with one space on each side of the separator;
                // unlike FullVisualPath the result is not trimmed.
                StringBuilder value = new StringBuilder(VisualParentPath);
                value.AppendFormat(" {0} ", TestUnit.VisualPathSeparator);
                value.Append(Title);
                return value.ToString();
            }
        }

        /// <summary>
        /// Determines whether this instance has variants.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has variants; otherwise, <c>false</c>.
        /// </returns>
        public bool HasVariants
        {
            get
            {
                // One variant gives true here but false for HasMoreThanOneVariant.
                return this.Variants.Count > 0;
            }
        }

        /// <summary>
        /// Determines whether this instance has more than one variant (incl. primary).
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has more than one variant (incl. primary); otherwise, <c>false</c>.
        /// </returns>
        public bool HasMoreThanOneVariant
        {
            get
            {
                // Counts the primary too, so two variants of which one is primary give true.
                return this.Variants.Count > 1;
            }
        }

        /// <summary>
        /// Determines whether this instance has test case variants excluding primary.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has test case variants excluding primary; otherwise, <c>false</c>.
        /// </returns>
        public bool HasVariantsExcludingPrimary
        {
            get
            {
                // A case whose only variant is the primary gives false here.
                return this.VariantsExcludingPrimary.Count > 0;
            }
        }

        /// <summary>
        /// Gets the test run ID.
        /// </summary>
        /// <value>The test run ID.</value>
        public int TestRunID
        {
            // Read-only; the run is changed only through the TestRun setter, Load or CopyFrom.
            get { return this._testRunID; }
        }

        /// <summary>
        /// Gets the estimated duration of the original test case.
        /// </summary>
        /// <value>The estimated duration.</value>
        public TimeSpan EstimatedDuration
        {
            get
            {
                // Reads the duration from the live test case, while TestCaseEstimatedDuration
                // returns the copy stored on this object; the two differ until the copy is
                // refreshed.
                return this.TestCase.EstimatedDuration;
            }
        }

        #endregion *** Generic style for tree items ***

        #region ITestResultAware Members

        /// <inheritdoc />
        int ITestResultAware.ParentTestResultID
        {
            // In the result tree the parent is the planned test unit, the same ID used in the
            // hierarchy.
            get { return this._plannedTestUnitID; }
        }

        /// <inheritdoc />
        ITestResultAware ITestResultAware.ParentTestResultAware
        {
            get { return this.PlannedTestUnit; }
        }

        /// <inheritdoc />
        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                // A template case exposes no children for result calculation; only run cases
                // report their variants.
                if (this.IsTemplateContext)
                {
                    return new ITestResultAware[0];
                }

                List<ITestResultAware> result = new List<ITestResultAware>();
                // Every variant is added as a child, with the primary among them.
                result.AddRange(this.Variants.ToArray());

                return result.ToArray();
            }
        }

        /// <inheritdoc />
        bool ITestResultAware.HasOwnTestResult
        {
            // This object holds no result of its own; its result comes from its variants, as the
            // live calculation below shows.
            get { return false; }
        }

        /// <inheritdoc />
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(
            object userState)
        {
            // Template cases have no result, so null is returned; run cases hand the work to
            // TestResultController.
            if (this.IsTemplateContext)
            {
                return null;
            }
            else
            {
                return TestResultController.IntelliGetCumulatedTestResult(this, userState);
            }
        }

        /// <inheritdoc />
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            // Template cases return null, as in GetCumulatedTestResult.
            if (this.IsTemplateContext)
            {
                return null;
            }

            var runnableTestCaseVariants = this.Variants;
            // With no variants the empty result is returned, cast to the cumulation type, instead
            // of a merged one.
            if (runnableTestCaseVariants.Count <= 0)
            {
                return (TestResultCumulationInfo)TestResult.Empty;
            }

            // The running result starts from TestResult.Null with no related items, so the first
            // merge decides the first real value.
            var resultCurrent = TestResultCumulationInfoHelper.Create(
                TestResult.Null,
                new SimpleTestResultCumulationInfo[] { });
            var simpleResultCumulationInfos = new List<SimpleTestResultCumulationInfo>();

            foreach (var item in runnableTestCaseVariants)
            {
                // Each variant's own live result is merged into the running total, and the
                // variant's IsRelevantForParent flag is passed so the merge controller can weigh
                // it.
                resultCurrent = TestResultMergeController.MergeTestResults(
                    this.Project,
                    resultCurrent,
                    ((ITestResultAware)item).GetLiveCalculatedCumulatedTestResult(userState),
                    item.IsRelevantForParent);

                // One simple entry per variant is recorded, so two variants give two related items
                // in the order Variants returns them.
                simpleResultCumulationInfos.Add(
                    new SimpleTestResultCumulationInfo(item.ResultItem));
            }

            {
                // The merged result is checked and possibly transformed for null or empty before
                // the related items list is attached to it.
                var resultCurrent2 = TestResultController.CheckTransformNullEmpty(resultCurrent);

                resultCurrent2.RelatedResultItems = simpleResultCumulationInfos;

                return resultCurrent2;
            }
        }

        /// <inheritdoc />
        public void InvalidateCachedCumulatedTestResult()
        {
            // The cached result is held by TestResultController for this object; clearing it there
            // forces the next read to compute again.
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        /// <inheritdoc />
        public void SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            // Stores a precomputed result through the controller for later reads by
            // GetCachedCumulatedTestResult.
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        /// <inheritdoc />
        public TestResultCumulationInfo GetCachedCumulatedTestResult()
        {
            // Returns whatever the controller holds for this object.
            return TestResultController.GetCachedCumulatedTestResult(this);
        }

        /// <inheritdoc />
        public bool IsRelevantForParent
        {
            get
            {
                // -- Test cases are always relevant.
                return true;
            }
        }

        /// <inheritdoc />
        void IOrderPosition.StoreOrderPosition(
            object threadPoolManager,
            object postExecuteCallback,
            AsynchronousMode asynchronousMode,
            object userValue)
        {
            // Writes only the OrderPosition column for this ID, without Store and without
            // dependency checks, then recalculates the child order positions so the variants
            // follow the new position.
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [RunnableTestCases] 
					SET [OrderPosition]={this._orderPosition} 
					WHERE [ID]={ID}",
                new DataCacheInformation("RunnableTestCases"));

            ((IOrderPositionExtended)this).RecalculateChildHierarchyOrderPositions(asynchronousMode);
        }

        /// <inheritdoc />
        int IOrderPositionExtended.SiblingIndex
        {
            get
            {
                // Child units come before child cases, so the index is the unit count plus the
                // position among cases: with 3 child units and this as the second case the result
                // is 4. Returns -1 when there is no unit or this ID is not found.
                PlannedTestUnit pus = this.PlannedTestUnit;
                if (pus != null)
                {
                    var testUnits = pus.GetChildPlannedTestUnits();
                    var testCases = pus.GetChildPlannedTestCases();
                    int puCount = testUnits.Count;
                    int index = 0;

                    foreach (PlannedTestCase item in testCases)
                    {
                        if (item.ID == this.ID)
                        {
                            return puCount + index;
                        }

                        index++;
                    }
                }

                return -1;
            }
        }

        /// <inheritdoc />
        public IOrderPositionExtended[] SiblingOrderPositionItems
        {
            get
            {
                // Built in the same order SiblingIndex assumes: all child units first, then all
                // child cases.
                List<IOrderPositionExtended> result = new List<IOrderPositionExtended>();
                var testUnit = this.PlannedTestUnit;

                // With no parent unit the result is an empty array, not null.
                if (testUnit != null)
                {
                    result.AddRange(testUnit.GetChildPlannedTestUnits().ToArray());
                    result.AddRange(testUnit.GetChildPlannedTestCases().ToArray());
                }

                return result.ToArray();
            }
        }

        /// <summary>Gets or sets the order position.</summary>
        /// <value>The order position.</value>
        /// <seealso cref="IOrderPositionExtended.OrderPosition"/>
        /// <seealso cref="IOrderPosition.OrderPosition"/>
        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }

            set
            {
                // Only the field changes here; the OrderPosition column is written by
                // StoreOrderPosition or Store.
                this._orderPosition = value;

                // Make sure the calculated properties are now invalid and recalculated on-demand.
                this._parentHierarchyOrderPositions = null;
                this._headingNumbers = null;
            }
        }

        /// <inheritdoc />
        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get
            {
                // Returns the stored value, which is null after OrderPosition was set until
                // something recalculates and assigns it.
                return _parentHierarchyOrderPositions;
            }

            set
            {
                this._parentHierarchyOrderPositions = value;
            }
        }

        /// <inheritdoc />
        string IOrderPositionExtended.FullOwnHierarchyOrderPositions
        {
            get
            {
                // Computed by OrderPositionHelper from this object on each read; nothing is cached
                // here.
                var result = OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this);
                return result;
            }
        }

        /// <inheritdoc />
        string IOrderPositionExtended.HeadingNumber
        {
            get
            {
                // Null or empty triggers a new calculation, which is then cached; a value loaded
                // from the row is used as is.
                if (string.IsNullOrEmpty(_headingNumbers))
                {
                    _headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);
                }

                return _headingNumbers;
            }

            set
            {
                // Assigning replaces the cached value, so later reads return it without
                // recalculation.
                _headingNumbers = value;
            }
        }

        /// <inheritdoc />
        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(
            AsynchronousMode asynchronousMode)
        {
            // The helper works from this object's parent chain and honours the asynchronous mode
            // passed in.
            OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(this, asynchronousMode);
        }

        /// <inheritdoc />
        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(
            AsynchronousMode asynchronousMode)
        {
            // Also called by StoreOrderPosition after the new position has been written.
            OrderPositionHelper.RecalculateChildHierarchyOrderPositions(this, asynchronousMode);
        }

        /// <inheritdoc />
        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode)
        {
            // Heading number calculation is left entirely to OrderPositionHelper.
            OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode);
        }

        /// <inheritdoc />
        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(
            AsynchronousMode asynchronousMode)
        {
            // Persisting the hierarchy strings goes through the helper, not through Store.
            OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
        }

        /// <inheritdoc />
        int IOrderPositionExtended.OrderPositionExtendedItemID
        {
            // The order position helpers identify this item by its database ID.
            get { return this.ID; }
        }

        /// <inheritdoc />
        string IOrderPositionExtended.OrderPositionExtendedItemTypeName
        {
            // The short table name is the type name the order position helpers see.
            get { return this.ShortTableName; }
        }

        /// <inheritdoc />
        string IOrderPositionExtended.OrderPositionExtendedItemTableName
        {
            // The full table name, for the helpers that need it.
            get { return this.TableName; }
        }

        /// <inheritdoc />
        Project IOrderPositionExtended.Project
        {
            // Exposes the project so helpers can reach its data querier and managers.
            get { return this.Project; }
        }

        /// <inheritdoc />
        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
        {
            // The order position parent is the planned test unit, as in the hierarchy.
            get { return this.PlannedTestUnit; }
        }

        /// <inheritdoc />
        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
        {
            get
            {
                // Variants are the order position children; each is cast to
                // IOrderPositionExtended.
                var result = Array.ConvertAll(Variants.ToArray(), x => (IOrderPositionExtended)x);
                return result;
            }
        }

        /// <inheritdoc />
        int IHierarchy.HierarchyItemID { get { return this.ID; } }

        /// <inheritdoc />
        string IHierarchy.HierarchyItemTypeName
        {
            // The same short name used for order positions identifies this item in the hierarchy.
            get { return this.ShortTableName; }
        }

        /// <inheritdoc />
        int IHierarchy.ParentHierarchyItemID
        {
            // Taken from the stored unit ID, without resolving the unit object.
            get { return this._plannedTestUnitID; }
        }

        /// <inheritdoc />
        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                // Variants form the hierarchy children, fetched anew on each read.
                var result = Array.ConvertAll(this.Variants.ToArray(), x => (IHierarchy)x);
                return result;
            }
        }

        /// <inheritdoc />
        IHierarchy IHierarchy.ParentHierarchyItem
        {
            // Resolves the planned test unit object each time.
            get { return this.PlannedTestUnit; }
        }

        /// <inheritdoc />
        string IHierarchy.ParentHierarchyIDs
        {
            // Returns the cached path, set by Load, CopyFrom or RecalculateParentHierarchyIDs.
            get { return this._parentHierarchyIDs; }
        }

        /// <inheritdoc />
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            // The path is computed first and kept in the field, then written to the database at
            // once with a parameterized update, so memory and row agree without a full Store.
            var resultPath = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            this._parentHierarchyIDs = resultPath;

            var querier = Project.DataQuerier;
            var query = "UPDATE [RunnableTestCases] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID";
            var parameters = Project.DataQuerier.CreateParameterCollection(
                ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@IDs", resultPath),
                ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                );
            querier.ExecuteNonQuery(query, parameters, new DataCacheInformation("RunnableTestCases"));
        }

        /// <inheritdoc />
        public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
        {
            // A planned test case cannot be moved through this interface; callers always get
            // NotApplicableException.
            throw new NotApplicableException();
        }

        /// <inheritdoc />
        HierarchyRootType IHierarchy.RootType
        {
            // Places this item's hierarchy under the test plan section root.
            get { return HierarchyRootType.TestPlanSection; }
        }

        #endregion ITestResultAware Members

        #region IAttachmentAware Members

        /// <inheritdoc />
        void IAttachmentAware.DeleteAllAttachments()
        {
            // Deletion of attachments is done by the static AttachmentManager for this object.
            AttachmentManager.DeleteAllAttachments(this);
        }

        /// <inheritdoc />
        public AttachmentCollection Attachments
        {
            get
            {
                // Attachments are looked up for this object through the project's attachment
                // manager on every read.
                AttachmentCollection attachments = Project.AttachmentManager.GetAttachmentsForObject(this);
                return attachments;
            }
        }

        /// <inheritdoc />
        public AttachmentCollection EffectiveInheritedAttachments
        {
            get
            {
                // The test plan manager computes the inherited attachments for this case.
                AttachmentCollection attachments
                    = this.Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this);
                return attachments;
            }
        }

        #endregion IAttachmentAware Members

        #region ISimpleAttachmentAware Members

        /// <inheritdoc />
        int ISimpleAttachmentAware.ID
        {
            // Attachments are keyed by this object's ID together with the Type below.
            get { return this.ID; }
        }

        /// <inheritdoc />
        string ISimpleAttachmentAware.Type
        {
            // The table name is the attachment owner type.
            get { return TableName; }
        }

        #endregion ISimpleAttachmentAware Members

        #region IAttributeAware Members

        /// <inheritdoc />
        void IAttributeAware.DeleteAllAttributes()
        {
            // Attribute deletion goes through the project attribute manager.
            this.Project.AttributeManager.DeleteAllAttributes(this);
        }

        /// <inheritdoc />
        AttributeCollection IAttributeAware.PromotedAttributes
        {
            get
            {
                // Promoted attributes come from the attribute manager on every read.
                AttributeCollection promotedAttributes
                    = this.Project.AttributeManager.GetPromotedAttributesForObject(this);

                return promotedAttributes;
            }
        }

        /// <summary>
        /// Gets the deep promoted attributes.
        /// </summary>
        public AttributeCollection PromotedAttributesDeep { get; private set; }

        /// <inheritdoc />
        int IAttributeAware.AttributeStyleIDForNewAttributes
        {
            get
            {
                // New attributes use the project's default style for planned test cases, and 0
                // when no such style is set.
                AttributeStyle attributeStyle
                    = this.Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForPlannedTestCases;

                if (!IsNullOrEmpty(attributeStyle))
                {
                    return attributeStyle.ID;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <inheritdoc />
        Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
        {
            // Looks up the attribute for one style field through the attribute manager.
            return Project.AttributeManager.GetAttribute(this, field);
        }

        /// <inheritdoc />
        public Attribute GetAttribute(string attributeName, AttributeStyleField field)
        {
            // Looks up a named attribute for a given style field.
            return Project.AttributeManager.GetAttribute(this, attributeName, field);
        }

        /// <inheritdoc />
        public Attribute GetAttribute(string attributeName, bool inheritedToo)
        {
            // With inheritedToo the manager may also search parent objects.
            return this.Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
        }

        /// <inheritdoc />
        IAttributeAware IAttributeAware.ParentAttributeAware
        {
            // For attributes the parent is the test run, unlike the hierarchy and result trees,
            // where it is the planned test unit.
            get { return TestRun; }
        }

        /// <inheritdoc />
        IAttributeAware[] IAttributeAware.ChildAttributeAwares
        {
            get
            {
                List<IAttributeAware> childAttributeAwares = new List<IAttributeAware>();
                // All variants are attribute children, fetched anew on each read.
                childAttributeAwares.AddRange(Variants.ToArray());
                return childAttributeAwares.ToArray();
            }
        }

        /// <inheritdoc />
        AttributeCollection IAttributeAware.CumulatedEffectiveAttributes
        {
            get
            {
                // The attribute manager computes the cumulated effective attributes for this
                // object.
                AttributeCollection promotedAttributes
                    = this.Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

                return promotedAttributes;
            }
        }

        /// <inheritdoc />
        int IAttributeAware.ID
        {
            // Attributes are keyed by this ID together with the table name below.
            get { return this.ID; }
        }

        /// <inheritdoc />
        string IAttributeAware.Type
        {
            // The table name is the attribute owner type.
            get { return TableName; }
        }

        /// <inheritdoc />
        AttributeCollection IAttributeAware.Attributes
        {
            get
            {
                // Returns the object's own attributes from the manager.
                AttributeCollection attributes
                    = this.Project.AttributeManager.GetAttributesForObject(this);

                return attributes;
            }
        }

        #endregion IAttributeAware Members

        #region IPersistentCacheAware Members

        /// <inheritdoc />
        int IPersistentCacheAware.ID
        {
            // Persistent cache entries are keyed by this ID together with the Type below.
            get { return this.ID; }
        }

        /// <inheritdoc />
        string IPersistentCacheAware.Type
        {
            // The table name is the cache owner type.
            get { return TableName; }
        }

        /// <inheritdoc />
        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
        {
            get
            {
                // Every cache member below passes this object, and the key where one is given, to
                // the matching ForObject method of the project's persistent cache manager.
                return this.Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this);
            }
        }

        /// <inheritdoc />
        void IPersistentCacheAware.ClearCache()
        {
            // Removes every persistent cache entry held for this object.
            this.Project.PersistentCacheManager.ClearPersistentCacheItemsForObject(this);
        }

        /// <inheritdoc />
        string IPersistentCacheAware.GetCacheValueString(string key)
        {
            // Typed reads return the value stored under the key for this object.
            return this.Project.PersistentCacheManager.GetCacheValueStringForObject(this, key);
        }

        /// <inheritdoc />
        int IPersistentCacheAware.GetCacheValueInteger(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueIntegerForObject(this, key);
        }

        /// <inheritdoc />
        long IPersistentCacheAware.GetCacheValueLong(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueLongForObject(this, key);
        }

        /// <inheritdoc />
        decimal IPersistentCacheAware.GetCacheValueDecimal(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueDecimalForObject(this, key);
        }

        /// <inheritdoc />
        bool IPersistentCacheAware.GetCacheValueBoolean(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueBooleanForObject(this, key);
        }

        /// <inheritdoc />
        DateTime IPersistentCacheAware.GetCacheValueDateTime(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueDateTimeForObject(this, key);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueString(string key, string value)
        {
            // Typed writes store the value under the key for this object.
            this.Project.PersistentCacheManager.SetCacheValueStringForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueInteger(string key, int value)
        {
            this.Project.PersistentCacheManager.SetCacheValueIntegerForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueLong(string key, long value)
        {
            this.Project.PersistentCacheManager.SetCacheValueLongForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueBoolean(string key, bool value)
        {
            this.Project.PersistentCacheManager.SetCacheValueBooleanForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueDecimal(string key, decimal value)
        {
            this.Project.PersistentCacheManager.SetCacheValueDecimalForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueDateTime(string key, DateTime value)
        {
            this.Project.PersistentCacheManager.SetCacheValueDateTimeForObject(this, key, value);
        }

        /// <inheritdoc />
        string[] IPersistentCacheAware.GetCacheValueStringArray(string key)
        {
            // Array values go through separate methods from the single values.
            return this.Project.PersistentCacheManager.GetCacheValueStringArrayForObject(this, key);
        }

        /// <inheritdoc />
        int[] IPersistentCacheAware.GetCacheValueIntegerArray(string key)
        {
            return this.Project.PersistentCacheManager.GetCacheValueIntegerArrayForObject(this, key);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueStringArray(string key, string[] value)
        {
            this.Project.PersistentCacheManager.SetCacheValueStringArrayForObject(this, key, value);
        }

        /// <inheritdoc />
        void IPersistentCacheAware.SetCacheValueIntegerArray(string key, int[] value)
        {
            this.Project.PersistentCacheManager.SetCacheValueIntegerArrayForObject(this, key, value);
        }

        #endregion IPersistentCacheAware Members

        #region IReportingResultContainerAware Members

        /// <inheritdoc />
        public string ProjectName
        {
            // Taken from the owning project's name.
            get { return this.Project.Name; }
        }

        /// <inheritdoc />
        public int ElementID
        {
            // Reports use the database ID of this row.
            get { return this.ID; }
        }

        /// <inheritdoc />
        public string ElementName
        {
            // Reports use the title, which is the copied test case title.
            get { return this.Title; }
        }

        /// <inheritdoc />
        public string CumulatedResultName
        {
            get
            {
                // Passes a null user state; template cases get null from GetCumulatedTestResult,
                // so this returns null for them as it does for an empty result.
                var cumulatedResult = ((ITestResultAware)this).GetCumulatedTestResult(null);
                if (TestResultCumulationInfoHelper.IsNullOrEmpty(cumulatedResult))
                {
                    return null;
                }

                return cumulatedResult.TestResult.Name;
            }
        }

        #endregion IReportingResultContainerAware Members

        #region ITaggable Members

        /// <inheritdoc />
        string ITaggable.Type
        {
            // The table name is the tag owner type.
            get { return TableName; }
        }

        /// <inheritdoc />
        TagCollection ITaggable.Tags
        {
            // Tags are gathered by TagHelper on each read.
            get { return TagHelper.GetAllTags(this); }
        }

        #endregion ITaggable Members

        #region Comparing functions ***

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // Planned test units always sort before planned test cases, because comparing a case
            // with a unit returns 1. Null or any other type throws.
            if (obj is PlannedTestCase)
            {
                return CompareTo((PlannedTestCase)obj);
            }
            else if (obj is PlannedTestUnit)
            {
                return 1;
            }
            else
            {
                throw new Exception("Other type to compare with is unexpected.");
            }
        }

        /// <inheritdoc />
        public int CompareTo(PlannedTestCase other)
        {
            // Orders by OrderPosition, then by row ID, then by title ignoring case. For positions
            // 2 and 2 with IDs 10 and 14 the result is negative; the title is compared only when
            // both IDs match.
            if (this.OrderPosition == other.OrderPosition)
            {
                if (this._id != other._id)
                {
                    return this._id.CompareTo(other._id);
                }
                else
                {
                    return string.Compare(this._testCaseTitle, other._testCaseTitle,
                        StringComparison.OrdinalIgnoreCase);
                }
            }
            else
            {
                return this.OrderPosition.CompareTo(other.OrderPosition);
            }
        }

        #endregion Comparing functions ***

        #region IDescriptionAware Members

        /// <inheritdoc />
        public string Description
        {
            // Reading goes through GetDescription with image paths expanded, while writing stores
            // the raw value in the same field as TestCaseDescription.
            get { return GetDescription(true); }
            set
            {
                this._testCaseDescription = value;
            }
        }

        /// <inheritdoc />
        public string PlainTextDescription
        {
            // Plain text is derived from the expanded description.
            get { return GetPlainTextDescription(true); }
        }

        /// <inheritdoc />
        public string GetPlainTextDescription(bool expandImagePaths)
        {
            // HTML tags are stripped first, then entities are cleaned up.
            string result = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(GetDescription(expandImagePaths)));
            return result;
        }

        /// <inheritdoc />
        public string EffectiveInheritedDescription
        {
            get
            {
                // Always requests image path expansion.
                return GetEffectiveInheritedDescription(true);
            }
        }

        /// <inheritdoc />
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            // The test plan manager works out the inherited description for this case.
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        /// <inheritdoc />
        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get
            {
                // Tested after inheritance, so an empty own description can still give false here.
                return SybeNixHtmlHelper.IsHtmlEmpty(this.EffectiveInheritedDescription);
            }
        }

        /// <inheritdoc />
        public string GetDescription(bool expandImagePaths)
        {
            // The stored HTML goes through ExpandImageFolderPathPlaceHolders, with
            // expandImagePaths deciding its mode.
            return ExpandImageFolderPathPlaceHolders(this._testCaseDescription, expandImagePaths);
        }

        /// <inheritdoc />
        public bool IsDescriptionEmpty
        {
            get
            {
                // Tests the expanded Description, not the raw field used by
                // IsTestCaseDescriptionEmpty.
                return SybeNixHtmlHelper.IsHtmlEmpty(Description);
            }
        }

        #endregion IDescriptionAware Members

        #region *** IDynamicSettingsProvider Members

        /// <inheritdoc />
        public IDynamicSettingsProvider ParentDynamicSettingsProvider
        {
            get
            {
                // Settings are inherited from the test plan when it can be resolved, and otherwise
                // directly from the project.
                var testPlan = this.TestPlan;
                if (IsNullOrEmpty(testPlan))
                {
                    return this.Project;
                }

                var result = testPlan;
                return result;
            }
        }

        /// <inheritdoc />
        public IDynamicSettingsProvider RootSettingsProvider
        {
            get
            {
                // The project is the root settings provider, whatever the plan.
                var result = this.Project;
                return result;
            }
        }

        /// <inheritdoc />
        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                // Created on first read in Global mode and kept for later reads; Store flushes it.
                return this._dynamicSettings
                    ?? (this._dynamicSettings = new PersistentDynamicSettings(
                    this.Project, this, true, PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        /// <inheritdoc />
        public ISettingsArrayAccess DynamicSettingsUser
        {
            get
            {
                // Same lazy creation in User mode.
                return this._dynamicSettingsUser
                    ?? (this._dynamicSettingsUser = new PersistentDynamicSettings(
                    this.Project, this, true, PersistentDynamicSettings.SettingsModes.User));
            }
        }

        /// <inheritdoc />
        public ISettingsArrayAccess DynamicSettingsUserMachine
        {
            get
            {
                // Same lazy creation in Machine mode.
                return this._dynamicSettingsUserMachine
                    ?? (this._dynamicSettingsUserMachine = new PersistentDynamicSettings(
                    this.Project, this, true, PersistentDynamicSettings.SettingsModes.Machine));
            }
        }

        /// <inheritdoc />
        int IDynamicSettingsProvider.OwnerID { get { return ID; } }

        /// <inheritdoc />
        string IDynamicSettingsProvider.OwnerTypeName { get { return this.GetType().Name; } }

        #endregion *** IDynamicSettingsProvider Members

        #region Table Storage ***

        /// <inheritdoc />
        public override void Load(DataRow row)
        {
            // Check dependencies.
            var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeLoad,
                    OperationMode = DependencyOperationMode.FullObject
                },
                DependencyCheckContext.Empty);

            // Operate.
            base.Load(row);

            // These reads run after base.Load and between the BeforeLoad and AfterLoad dependency
            // checks; the context returned by the first check is passed to the second.
            DBHelper.ReadField(out this._testPlanID, row["TestPlanID"]);
            DBHelper.ReadField(out this._testRunID, row["TestRunID"]);
            DBHelper.ReadField(out this._testCaseID, row["TestCaseID"]);
            DBHelper.ReadField(out this._quickStyleID, row["QuickStyleID"]);
            // The parent unit ID comes from the RunnableTestSuitID column.
            DBHelper.ReadField(out this._plannedTestUnitID, row["RunnableTestSuitID"]);
            DBHelper.ReadField(out this._isQuick, row["IsQuick"]);
            DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out this._testCaseTitle, row["TestCaseTitle"]);
            DBHelper.ReadField(out this._testCaseDescription, row["TestCaseDescription"]);
            DBHelper.ReadField(out this._testCaseEstimatedDurationMinutes, row["TestCaseEstimatedDurationMinutes"]);
            DBHelper.ReadField(out this._testCaseOrderPosition, row["TestCaseOrderPosition"]);
            DBHelper.ReadField(out this._parentHierarchyIDs, row["ParentHierarchyIDs"]);
            DBHelper.ReadField(out this._parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
            // The loaded heading numbers become the cached value; HeadingNumber recomputes only if
            // this comes back null or empty.
            DBHelper.ReadField(out this._headingNumbers, row["HeadingNumbers"]);

            // Check dependencies.
            this.Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterLoad,
                    OperationMode = DependencyOperationMode.FullObject
                },
                dependencyCheckContext);
        }

        /// <inheritdoc />
        protected internal override void Store(DataRow row)
        {
            // The base class fills its own columns first, then this class adds its fields to the
            // same row.
            base.Store(row);

            row["TestPlanID"] = DBHelper.WriteField(this._testPlanID);
            // TestRunID, TestCaseID and QuickStyleID are written with a NullBehaviour option,
            // while TestPlanID and RunnableTestSuitID use the default write.
            row["TestRunID"] = DBHelper.WriteField(this._testRunID, NullBehaviour.DBVistaNullIsDefaultValueZeroCreateZero);
            row["TestCaseID"] = DBHelper.WriteField(this._testCaseID, NullBehaviour.DBVistaNullIsDefaultValueZeroCreateZero);
            row["QuickStyleID"] = DBHelper.WriteField(this._quickStyleID, NullBehaviour.DBVistaNullIsDefaultValueZeroCreateZero);
            row["RunnableTestSuitID"] = DBHelper.WriteField(this._plannedTestUnitID);
            row["IsQuick"] = DBHelper.WriteField(this._isQuick);
            row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
            row["TestCaseTitle"] = DBHelper.WriteField(this._testCaseTitle);
            row["TestCaseDescription"] = DBHelper.WriteField(this._testCaseDescription);
            row["TestCaseEstimatedDurationMinutes"] = DBHelper.WriteField(this._testCaseEstimatedDurationMinutes);
            row["TestCaseOrderPosition"] = DBHelper.WriteField(this._testCaseOrderPosition);
            // The three cached hierarchy strings are written with the DBVistaNullIsEmptyString
            // option.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(this._parentHierarchyIDs, NullBehaviour.DBVistaNullIsEmptyString);
            row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(this._parentHierarchyOrderPositions, NullBehaviour.DBVistaNullIsEmptyString);
            row["HeadingNumbers"] = DBHelper.WriteField(this._headingNumbers, NullBehaviour.DBVistaNullIsEmptyString);
        }

        /// <inheritdoc />
        public override void Store()
        {
            // Check dependencies.
            var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeStore,
                    OperationMode = DependencyOperationMode.FullObject
                },
                DependencyCheckContext.Empty);

            // Operate.
            var updater = this.Project.DataQuerier.CreateUpdater();
            // The updater is disposed in the finally block, so it is released even when opening or
            // updating throws.
            try
            {
                // Opens the single row for this ID from RunnableTestCases, tagged for the data
                // cache with the same table.
                updater.Open(new DataCacheInformation("RunnableTestCases"),
                    $"SELECT * FROM [RunnableTestCases] WHERE [ID]={ID}",
                    this.Project.DataQuerier.CreateParameterCollection());
                // Takes the existing row for this ID or a new one, which Store(DataRow) then
                // fills.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // _id is passed by ref, so the updater can write back the key, as when a new row
                // is inserted.
                updater.Update(ref this._id, "RunnableTestCases");
            }
            finally
            {
                updater?.Dispose();
            }

            // Runs after this class's row is written; the three settings objects are then flushed,
            // and reading them here creates any that were never used before the AfterStore check.
            base.Store();

            // Store all dynamic settings.
            ((PersistentDynamicSettings)this.DynamicSettings).Flush();
            ((PersistentDynamicSettings)this.DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)this.DynamicSettingsUserMachine).Flush();

            // Check dependencies.
            this.Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterStore,
                    OperationMode = DependencyOperationMode.FullObject
                },
                dependencyCheckContext);
        }

        /// <inheritdoc />
        public override void Delete()
        {
            // Check dependencies.
            var dependencyCheckContext = Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.BeforeDelete,
                    OperationMode = DependencyOperationMode.FullObject
                },
                DependencyCheckContext.Empty);

            // Operate.
            // Reset the last run, so that new tests can be performed.
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [TestRuns] 
					SET [LastPerformedRunnableTestCaseVariantID] = NULL 
					WHERE [LastPerformedRunnableTestCaseVariantID] IN
					(
						SELECT [RunnableTestCaseVariants].[ID]
						FROM [RunnableTestCaseVariants] 
						WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]={ID}
					)",
                new DataCacheInformation("TestRuns", "RunnableTestCaseVariants"));

            // Delete variant values first
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE FROM [RunnableTestCaseVariantValues] 
					WHERE [RunnableTestCaseVariantID] IN
					(
						SELECT [RunnableTestCaseVariants].[ID]
						FROM [RunnableTestCaseVariants] 
						WHERE [RunnableTestCaseVariants].[RunnableTestCaseID]={ID}
					)",
                new DataCacheInformation("RunnableTestCaseVariants", "RunnableTestCaseVariantValues"));

            // Remove the variants.
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE FROM [RunnableTestCaseVariants] 
					WHERE [RunnableTestCaseID]={ID}",
                new DataCacheInformation("RunnableTestCaseVariants"));

            // Reset the test case LastPerformedRunnableTestCaseID, so that we can delete the object itself.
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"UPDATE [TestRuns] 
					SET [LastPerformedRunnableTestCaseID] = NULL 
					WHERE [LastPerformedRunnableTestCaseID]={ID}",
                new DataCacheInformation("TestRuns"));

            // Delete this item.
            this.Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE FROM [RunnableTestCases] WHERE [ID]={ID}",
                new DataCacheInformation("RunnableTestCases"));

            // Delete sub classes.
            base.Delete();

            // Check dependencies.
            this.Project.DependencyManager.CheckDependencies(
                new DependencyCheckInformation
                {
                    Item = this,
                    CheckMode = DependencyCheckMode.AfterDelete,
                    OperationMode = DependencyOperationMode.FullObject
                },
                dependencyCheckContext);
        }

        /// <inheritdoc />
        public override void Reload()
        {
            // An empty object is not reloaded; otherwise the row is fetched again through the
            // manager and passed to Load, with its dependency checks.
            if (!IsEmpty)
            {
                Load(Project.TestRunManager.GetPlannedTestCaseByIDCore(ID));
            }
        }

        /// <inheritdoc />
        public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
        {
            // The base class copies its part first; the cast then fails with InvalidCastException
            // if the item is not a PlannedTestCase.
            base.CopyFrom(item, attributeMaterialization);

            var source = (PlannedTestCase)item;
            this.CopyFrom(source);
        }

        /// <summary>
        /// Copies the attributes of the source object into the target object.
        /// </summary>
        /// <param name="source">The source.</param>
        public void CopyFrom(PlannedTestCase source)
        {
            // Copies every stored field, including the plan, run, unit and test case links and the
            // cached hierarchy strings; _id is not assigned here.
            this._testPlanID = source._testPlanID;
            this._testRunID = source._testRunID;
            this._testCaseID = source._testCaseID;
            this._quickStyleID = source._quickStyleID;
            this._plannedTestUnitID = source._plannedTestUnitID;
            this._isQuick = source._isQuick;
            this._orderPosition = source._orderPosition;
            this._testCaseTitle = source._testCaseTitle;
            this._testCaseDescription = source._testCaseDescription;
            this._testCaseEstimatedDurationMinutes = source._testCaseEstimatedDurationMinutes;
            this._testCaseOrderPosition = source._testCaseOrderPosition;
            this._parentHierarchyIDs = source._parentHierarchyIDs;
            this._parentHierarchyOrderPositions = source._parentHierarchyOrderPositions;
            this._headingNumbers = source._headingNumbers;
            // Does not take over the source's settings objects. New ones bound to this object are
            // created on next access.
            this._dynamicSettings = null;
            // These resets follow the same reasoning as the one above, so all three settings
            // objects are rebuilt for the copy.
            this._dynamicSettingsUser = null;
            this._dynamicSettingsUserMachine = null;

            // Copy embedded images too.
            InlineImageCopyController.CopyInlineImages(source, this, source._testCaseDescription);
        }

        /// <summary>
        /// Copies the properties of the testcase to the planned test case.
        /// </summary>
        /// <param name="testCase">The test case.</param>
        public void CopyFrom(TestCase testCase)
        {
            // Goes through the OrderPosition setter, which also clears the cached parent order
            // positions and heading numbers.
            this.OrderPosition = testCase.OrderPosition;

            // Description and TestCaseDescription write the same field, both with the unexpanded
            // description, so the field ends with that value.
            this.Description = testCase.GetDescription(false);
            // Only the test case link is set; the plan, run and unit IDs stay as they were and
            // must be set separately.
            this.TestCase = testCase;
            this.TestCaseDescription = testCase.GetDescription(false);
            // The duration passes through the minutes truncation of TestCaseEstimatedDuration.
            this.TestCaseEstimatedDuration = testCase.EstimatedDuration;
            // Both position fields start from the test case's OrderPosition.
            this.TestCaseOrderPosition = testCase.OrderPosition;
            this.TestCaseTitle = testCase.Title;
            // Copies the raw style ID without resolving the QuickStyle object.
            this.QuickStyleID = testCase.QuickStyleID;
            this.IsQuick = testCase.IsQuick;

            // Copy embedded images too.
            InlineImageCopyController.CopyInlineImages(testCase, this, testCase.GetDescription(false));
        }

        #endregion Table Storage ***

        #region QuickStyleID

        /// <summary>
        /// Gets or sets the quick style ID.
        /// </summary>
        /// <value>The quick style ID.</value>
        public int QuickStyleID
        {
            // Shares _quickStyleID with the QuickStyle property.
            get { return this._quickStyleID; }
            set { this._quickStyleID = value; }
        }

        #endregion QuickStyleID

        #region *** Extended PropertyGrid ***

        /// <inheritdoc />
        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            // The base entries are added first, then the raw link IDs of this object.
            base.AddToPropertyGrid(grid);

            // The parent row is shown as the planned test unit ID.
            grid[Resources.SR_AddToPropertyGrid_ParentID] = this._plannedTestUnitID;
            grid[Resources.SR_AddToPropertyGrid_TestPlanID] = this._testPlanID;
            grid[Resources.SR_AddToPropertyGrid_TestRunID] = this._testRunID;
            grid[Resources.SR_AddToPropertyGrid_TestCaseID] = this._testCaseID;
            grid[Resources.SR_AddToPropertyGrid_QuickStyleID] = this._quickStyleID;
        }

        #endregion *** Extended PropertyGrid ***

        /// <summary>
        /// Synchronizes the meta data for a planned test case from the test case,
        /// so that the planned test case looks like having the same structure as
        /// the original test case, so that there are no differences in ID, title, description,
        /// etc. anymore.
        /// </summary>
        public void SynchronizeFromOriginalTestCase()
        {
            // PlannedTestCaseSynchronizeController receives the live test case resolved from the
            // stored ID, together with this object.
            var testCase = this.TestCase;
            PlannedTestCaseSynchronizeController.SynchronizePlannedTestCaseFromTestCase(
                testCase, this);
        }

        /// <summary>
        /// Removes all variants for the current planned test case from the system.
        /// </summary>
        public void RemoveAllVariants()
        {
            // Only the RunnableTestCaseVariants rows are deleted here; Delete also removes their
            // value rows and clears TestRuns references first.
            Project.DataQuerier.ExecuteNonQuery(
                $@"DELETE 
					FROM [RunnableTestCaseVariants] 
					WHERE [RunnableTestCaseID]={ID}",
                new DataCacheInformation("RunnableTestCaseVariants"));
        }
    }
}
