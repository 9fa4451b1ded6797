/*
 * Represents a planned test unit, a section that sits either in a test plan template or in a test
 * run, stored as a row of RunnableTestSuits and tied to a library test unit. Related objects are
 * held only as IDs and resolved through the project's managers on each access, so Parent, TestRun,
 * TestPlan and TestUnit reflect whatever those managers return at that moment. Which of the plan
 * and run IDs is set decides the template context. That context in turn steers result cumulation,
 * permission and hierarchy parents, sibling lists and visual paths. Store, Delete and
 * SetAndStoreNewParent check the runs they touch against vendor import before writing, and Load,
 * Store and Delete wrap their row work in paired before and after dependency checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using ZetaShortPaths;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits
{
	/// <summary>
	/// The debugger shows TitleIntelligent, which reads project settings and may compute the
	/// heading number on first display.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
	public class PlannedTestUnit: DBObjectBase, IComparable<PlannedTestUnit>, IComparable, IOrderPositionExtended, ITestResultAware, IHierarchy, IDescriptionAware, IPersistentCacheAware, ISimpleAttachmentAware, ITitle, IAutoNumbering, IVisualPathProvider, IReportingResultContainerAware
	{
		/// <summary>
		/// Cached heading number text. Null or empty means "not computed yet": HeadingNumber fills
		/// it on read, and the OrderPosition setter clears it.
		/// </summary>
		private string _headingNumbers;
		private int _orderPosition;
		/// <summary>
		/// Stored chain of ancestor IDs, read through IHierarchy and rewritten by
		/// RecalculateParentHierarchyIDs.
		/// </summary>
		private string _parentHierarchyIDs;
		/// <summary>
		/// Cached order positions of the ancestors, cleared whenever OrderPosition is set.
		/// </summary>
		private string _parentHierarchyOrderPositions;
		/// <summary>
		/// ID of the parent unit. A value of 0 means this unit sits at the root of its plan or run.
		/// </summary>
		private int _parentID;
		/// <summary>
		/// A value of 0 means "not set". Together with _testRunID, this ID decides
		/// IsTemplateContext.
		/// </summary>
		private int _testPlanID;
		private int _testRunID;
		/// <summary>
		/// HTML description with image folder placeholders. The getters expand the placeholders and
		/// leave the stored text as it is.
		/// </summary>
		private string _testUnitDescription;
		/// <summary>
		/// Markdown source of the description, used by DescriptionRaw in Markdown mode.
		/// </summary>
		private string _testUnitDescriptionRaw;
		/// <summary>
		/// Library test unit this section refers to, stored in the TestSuitID column.
		/// </summary>
		private int _testUnitID;
		/// <summary>
		/// Stored in TestSuitOrderPosition, separate from this unit's own _orderPosition.
		/// </summary>
		private int _testUnitOrderPosition;
		private string _testUnitTitle;

		/// <summary>
		/// Template sections carry no results, so result handling is switched off for them.
		/// </summary>
		bool ITestResultAware.IsReallyTestResultAware
		{
			get { return !IsTemplateContext; }
		}
		
		public override IPermittableObject ParentPermittableObject
		{
			// A nested unit takes its permissions from its parent unit. A root unit takes them
			// from its plan in template context and otherwise from its run.
			get { return Parent ?? (IsTemplateContext? (IPermittableObject)TestPlan: TestRun); }
		}

	    public override string UserReadableObjectType
	    {
	        get { return Properties.Resources.SR_PlannedTestSuit_UserReadableObjectType_PlannedTestSuit; }
	    }

	    public override DeleteQueryInfos GetDeleteQueryInfos()
        {
            var result = new DeleteQueryInfos()
                             {
                                 QuestionToUser = String.Format(Properties.Resources.QueryDeletePlannedTestUnit, Title),
                                 DeleteButtonCaption = Properties.Resources.ButtonDeletePlannedTestUnit
                             };
            return result;
        }

	    protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            // Folder name, relative to the project's image storage, that holds the inline images
            // of this type's descriptions.
            get { return "PlannedTestUnit"; }
        }

        public override string TableName
        {
            // The table is RunnableTestSuits, and the columns for the unit's own data carry the
            // TestSuit prefix.
            get { return "RunnableTestSuits"; }
        }
        
        public override string ShortTableName
        {
            // Also serves as the type name reported through IHierarchy and IOrderPositionExtended.
            get { return "RTS"; }
        }

		public PlannedTestUnit Parent
		{
            // Resolved by ID on every read, so no parent object is kept here. An ID of 0 is passed
            // to the manager as is.
            get { return Project.TestRunManager.GetPlannedTestUnitByID(_parentID); }
			// Null or empty values store 0, which means "no parent".
			set { _parentID = (IsNullOrEmpty(value) ? 0 : value.ID); }
		}

        public bool HasChildren
        {
            // Loads both child lists to answer. A section holding only test cases still counts as
            // having children.
            get { return GetChildPlannedTestUnits().Count > 0 || GetChildPlannedTestCases().Count > 0; }
        }

        public ITree<PlannedTestUnitOrCaseHolder> ChildItems
        {
            get
            {
                var childTree = NodeTree<PlannedTestUnitOrCaseHolder>.NewTree();

                // ChildItems passes no parent node, while AsTree passes the node that holds this
                // unit. Only AsTree's tree therefore contains this unit itself.
                PlannedTestUnitController.DoGetChildItems(TestPlan, TestRun, childTree, null, this);

                return childTree;
            }
        }

		public TestRun TestRun
		{
            // Looked up by ID on every access, like Parent and TestPlan.
            get { return Project.TestRunManager.GetTestRunByID(_testRunID); }
			set { _testRunID = (IsNullOrEmpty(value) ? 0 : value.ID); }            
		}
		
		public TestPlan TestPlan
		{
            get { return Project.TestPlanManager.GetTestPlanByID(_testPlanID); }
			set { _testPlanID = (IsNullOrEmpty(value) ? 0 : value.ID); }
		}

		public TestUnit TestUnit
		{
            get { return Project.TestUnitManager.GetTestUnitByID(_testUnitID); }
			set { _testUnitID = (IsNullOrEmpty(value) ? 0 : value.ID); }
		}

		public int TestUnitID
		{
			// Reads and writes the raw ID without resolving the unit, unlike the TestUnit
			// property.
			get { return _testUnitID; }
            set { _testUnitID = value; }
		}
		
		public string TestUnitTitle
		{
			get { return _testUnitTitle; }
            set { _testUnitTitle = value; }
		}

        public string TestUnitDescription
        {
            // The getter returns the text with image placeholders expanded, while the setter
            // stores its value unchanged. A value read back can therefore differ from the one that
            // was set.
            get { return GetTestUnitDescription(ImageExpandMode.Full); }
            set { _testUnitDescription = value; }
        }

        public string TestUnitDescriptionRaw
        {
            get { return GetTestUnitDescriptionRaw(ImageExpandMode.Full); }
            set { _testUnitDescriptionRaw = value; }
        }

        public int TestUnitOrderPosition
		{
			get { return _testUnitOrderPosition; }
            set { _testUnitOrderPosition = value; }
		}

        public bool IsTestUnitDescriptionEmpty
        {
            // Tests the stored text directly, without expanding image placeholders.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_testUnitDescription); }
        }

        /// <summary>
        /// Template context means belonging to a test plan only; once a run ID is set the item
        /// belongs to that run, even if a plan ID is also set.
        /// </summary>
        public bool IsTemplateContext
        {
            get { return _testPlanID > 0 && !(_testRunID > 0); }
        }

        /// <summary>
        /// Gets all <see cref="PlannedTestCase"/>s of this <see cref="PlannedTestUnit"/> in a deep flat list.
        /// </summary>
        public PlannedTestCaseCollection AllPlannedTestCasesDeepFlat
        {
            get
            {
                var result = new PlannedTestCaseCollection();
                // Each read fills a new collection, so changes in storage show up on the next
                // read.
                PlannedTestUnitController.DoGetAllPlannedTestCasesDeepFlat(this, result);
                return result;
            }
        }

        /// <summary>
        /// Gets all <see cref="PlannedTestCaseVariant"/>s of this <see cref="PlannedTestUnit"/> in a deep flat list.
        /// </summary>
        public PlannedTestCaseVariantCollection AllPlannedTestCaseVariantsDeepFlat
        {
            get
            {
                var result = new PlannedTestCaseVariantCollection();
                // Variants are gathered case by case, in the order the deep flat list yields the
                // cases. Each read rebuilds that case list.
                foreach (var c in AllPlannedTestCasesDeepFlat)
                {
                    result.AddRange(c.Variants);
                }
                return result;
            }
        }

        /// <summary>
        /// Gets all child/descendant <see cref="PlannedTestUnit"/>s of this 
        /// <see cref="PlannedTestUnit"/> in a deep flat list. 
        /// However, this 'deep flat list' also contains this very <see cref="PlannedTestUnit"/> itself.
        /// </summary>
        public PlannedTestUnitCollection AllPlannedTestUnitsDeepFlat
        {
            get
            {
                // The list begins with this unit itself, followed by its descendants.
                var result = new PlannedTestUnitCollection { this };
                PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(this, result);
                return result;
            }
        }

        public string VisualParentPath
        {
            get
            {
                var result = new StringBuilder();

                // The run is resolved once into a local, because each access to TestRun is a
                // manager lookup.
                var testRun = TestRun;
                // In a plan-only context the plan must exist, because TestPlan is used here
                // without a null check.
                result.Append(IsNullOrEmpty(testRun) ? TestPlan.FullVisualPath : testRun.FullVisualPath);
                // Fixed insertion point just after the plan or run path. Every parent title is
                // inserted here.
                var parentTitlesStart = result.Length;

                // Walking upward, each parent title goes in before the nearer ones, so the path
                // runs from the root unit down to the direct parent.
                var parentRunnableTestSuit = Parent;
                while (parentRunnableTestSuit != null)
                {
                    // Example with direct parent B under root unit A and plan path P: the first
                    // pass gives "P | B", and the second inserts at the same point to give "P | A
                    // | B", where | stands for the separator.
                    result.Insert(parentTitlesStart, $" {VisualPathHelper.VisualPathSeparator} {parentRunnableTestSuit.Title}");

	                parentRunnableTestSuit = parentRunnableTestSuit.Parent;
                }

                return result.ToString();
            }
        }

        public string VisualPath
        {
            get
            {
                var visualParentPath = VisualParentPath;

                var result = new StringBuilder(visualParentPath);
                // The own title follows the parent path: parent path "P | A" and title "B" give "P
                // | A | B".
                result.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);

                result.Append(Title);

                return result.ToString();
            }
        }

        public string VisualParentPathIntelli
        {
            get
            {
                var result = new StringBuilder();

                var testRun = TestRun;
                // Same walk as VisualParentPath, but the plan or run and each parent contribute
                // TitleIntelligent, so heading numbers appear when numbering is on.
                result.Append(IsNullOrEmpty(testRun) ? TestPlan.TitleIntelligent : testRun.TitleIntelligent);
                var parentTitlesStart = result.Length;

                var parentRunnableTestSuit = Parent;
                while (parentRunnableTestSuit != null)
                {
                    result.Insert(parentTitlesStart, $" {VisualPathHelper.VisualPathSeparator} {parentRunnableTestSuit.TitleIntelligent}");

                    parentRunnableTestSuit = parentRunnableTestSuit.Parent;
                }

                return result.ToString();
            }
        }

        public string VisualPathIntelli
        {
            get
            {
                var visualParentPath = VisualParentPathIntelli;

                var result = new StringBuilder(visualParentPath);
                // Same joining as VisualPath, using TitleIntelligent for this unit.
                result.AppendFormat(" {0} ", VisualPathHelper.VisualPathSeparator);

                result.Append(TitleIntelligent);

                return result.ToString();
            }
        }

        /// <summary>
        /// MAX over no rows gives DB null, which ConvertHelper turns into the returned value when a
        /// section has no children.
        /// </summary>
        public int HighestChildPlannedTestSuitOrderPosition
        {
            get
            {
                // Covers only child units. Child test cases are counted by
                // HighestChildPlannedTestCaseOrderPosition.
                string queryString =
                    $"SELECT MAX([OrderPosition])\r\n                            FROM [RunnableTestSuits]\r\n                            WHERE [ParentID]={ID}";

                object scalarResult = Project.DataQuerier.ExecuteValue(queryString, new DataCacheInformation("RunnableTestSuits"));

                return ConvertHelper.ToInt32(scalarResult);
            }
        }

        public int HighestChildPlannedTestCaseOrderPosition
        {
            get
            {
                // Matches RunnableTestSuitID, so only test cases directly under this unit count,
                // not those in subsections.
                string queryString =
                    $"SELECT MAX([OrderPosition])\r\n                            FROM [RunnableTestCases]\r\n                            WHERE [RunnableTestSuitID]={ID}";

                object scalarResult = Project.DataQuerier.ExecuteValue(queryString, new DataCacheInformation("RunnableTestCases"));

                return ConvertHelper.ToInt32(scalarResult);
            }
        }

        internal int TestRunID
        {
            // Raw stored ID, without a manager lookup.
            get { return _testRunID; }
        }

        internal int TestPlanID
        {
            get { return _testPlanID; }
        }

        /// <summary>
        /// Units sort before planned test cases; any other object counts as equal.
        /// </summary>
        public int CompareTo( object obj )
        {
            var other = obj as PlannedTestUnit;
            if (other == null)
            {
                if (obj is PlannedTestCase)
                    return -1;

                return 0;
            }

            return CompareTo(other);
        }

        /// <summary>
        /// Orders by OrderPosition, then by ID, and only for equal IDs by title without regard to
        /// case.
        /// </summary>
        public int CompareTo( PlannedTestUnit other )
        {
            // Units at positions 3 and 5 compare by position alone. Two units both at position 3,
            // with IDs 7 and 9, put 7 first. Only the same ID reaches the title comparison.
            if (_orderPosition == other._orderPosition)
            {
                if (_id != other._id)
                {
                    return _id.CompareTo(other._id);
                }

                return _testUnitTitle.CompareNoCase(other._testUnitTitle);
            }

            return _orderPosition.CompareTo(other._orderPosition);
        }

        public string Description
        {
            get
            {
                return GetDescription(ImageExpandMode.Full);
            }
            set
            {
                // Writes only the HTML field. The raw Markdown text is left as it was.
                TestUnitDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the markdown-RAW value for the DescriptionRaw property.
        /// </summary>
        public string DescriptionRaw
        {
            get
            {
                // Outside Markdown mode, the HTML description also serves as the raw text.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                    return Description;

                var result = GetDescriptionRaw(ImageExpandMode.Full);
                // An empty raw value falls back to the HTML description, so Markdown mode still
                // shows something for text that only has HTML.
                if (!String.IsNullOrEmpty(result))
                    return result;

                return Description;
            }
            // The raw text is always kept; the HTML description is made from it in Markdown mode
            // and otherwise equals it.
            set
            {
                TestUnitDescriptionRaw = value;
                TestUnitDescription = (Project.Settings.TextEditorMode == TextEditorMode.Markdown) ? MarkdownToHtmlConverter.Convert(value) : value;
            }
        }

        public string PlainTextDescription
        {
            get
            {
                return GetPlainTextDescription(ImageExpandMode.Full);
            }
        }

        /// <summary>
        /// The expandImagePaths argument is not used; the description is always taken with full
        /// image expansion.
        /// </summary>
        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            // Tags are stripped before entities are decoded, so text such as "&lt;b&gt;" ends up
            // as a literal "<b>" and is not removed.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        public string EffectiveInheritedDescription
        {
            get
            {
                return GetEffectiveInheritedDescription(ImageExpandMode.Full);
            }
        }

        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            // The inheritance helper decides how this unit's own description combines with what it
            // inherits.
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty
        {
            // Builds the full inherited description, with images expanded, only to test it for
            // emptiness.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
        }

        public string GetDescription(ImageExpandMode expandImagePaths)
        {
            return GetTestUnitDescription(expandImagePaths);
        }

        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return GetTestUnitDescriptionRaw(expandImagePaths);
        }

        public bool IsDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(Description); }
        }

        int IPersistentCacheAware.ID
        {
            // The IPersistentCacheAware members key cache entries by this ID and TableName, and
            // hand every read and write to the project's PersistentCacheManager.
            get { return ID; }
        }

        string IPersistentCacheAware.Type
        {
            get { return TableName; }
        }

        PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
        {
            get { return Project.PersistentCacheManager.GetPersistentCacheItemsForObject(this); }
        }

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

        public string ProjectName
        {
            get { return Project.Name; }
        }

        public string LogoImageBase64
        {
            get { return Project.Settings.ReportSettings.CompanyLogoBase64; }
        }

        public int ElementID
        {
            get { return ID; }
        }

        public string ElementName
        {
            get { return Title; }
        }

        /// <summary>
        /// Returns null when no cumulated result exists, for example in a template.
        /// </summary>
        public string CumulatedResultName
        {
            get
            {
                var cumulatedResult = (this as ITestResultAware).GetCumulatedTestResult(null);
                if (cumulatedResult.IsNullOrEmpty() == false)
                {
                    // Reads the name through the cumulation info's TestResult once a non-empty
                    // result exists.
                    return cumulatedResult.TestResult.Name;
                }

                return null;
            }    
        }

        string ISimpleAttachmentAware.Type
        {
            get { return TableName; }
        }

        public AttachmentCollection EffectiveInheritedAttachments
        {
            get { return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
        }

        #region ITestRunAware Members

        int ITestResultAware.ParentTestResultID
        {
            // The parent is cast to DBObjectBase to read its ID. A null parent gives 0.
            get { return ((DBObjectBase)(this as ITestResultAware).ParentTestResultAware)?.ID ?? 0; }
        }

        ITestResultAware ITestResultAware.ParentTestResultAware
        {
            // Same parent choice as for permissions: a nested unit reports to its parent unit, and
            // a root unit to its plan or run depending on context.
            get { return Parent?? ( IsTemplateContext? (ITestResultAware) TestPlan : TestRun); }
        }

        ITestResultAware[] ITestResultAware.ChildTestResultAwares
        {
            get
            {
                var result = new List<ITestResultAware>();
                // Units come before test cases in the returned array.
                result.AddRange(GetChildPlannedTestUnits().ToArray());
                result.AddRange(GetChildPlannedTestCases().ToArray());

                return result.ToArray();              
            }
        }

        bool ITestResultAware.HasOwnTestResult
        {
            // A section never holds a result of its own. Its result exists only as the cumulation
            // of its children.
            get { return false; }
        }

        /// <summary>
        /// Template sections return null instead of a result.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
        {
            if (IsTemplateContext)
                return null;

            // Templates were excluded above, so only run sections reach the controller.
            var result = TestResultController.IntelliGetCumulatedTestResult(this, userState);
            return result;
        }

        /// <summary>
        /// Computes results live from the children: null for templates and for a section with no
        /// children, otherwise test cases are merged first, then subsections.
        /// </summary>
        TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
        {
            if (IsTemplateContext)
                return null;

            PlannedTestUnitCollection childPlannedTestUnits = GetChildPlannedTestUnits();
            PlannedTestCaseCollection childPlannedTestCases = GetChildPlannedTestCases();

            if ((childPlannedTestUnits == null || childPlannedTestUnits.Count <= 0) &&
                (childPlannedTestCases == null || childPlannedTestCases.Count <= 0))
            {
                return null;
            }

	        // The accumulator starts from the null result, so a section whose children add nothing
	        // ends as the null result, which CheckTransformNullNull then handles.
	        var accu = TestResultCumulationInfo.Create(TestResult.GetNull(Project));
            if (childPlannedTestCases != null && childPlannedTestCases.Count > 0)
            {
                // Each child's live result is merged together with its IsRelevantForParent flag.
                // The text names this unit for the merge controller's messages.
                accu = childPlannedTestCases.Aggregate(accu,
                    (current, testCase) => TestResultMergeController.MergeTestResults(Project, current, ((ITestResultAware)testCase).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)testCase).IsRelevantForParent, $"Planned test unit {ID} '{TestUnitTitle}'."));
            }

            if (childPlannedTestUnits != null && childPlannedTestUnits.Count > 0)
            {
                // Each subsection runs this same method over its own children, so one call walks
                // the whole subtree live.
                accu = childPlannedTestUnits.Aggregate(accu,
                    (current, unit) => TestResultMergeController.MergeTestResults(Project, current, ((ITestResultAware)unit).GetLiveCalculatedCumulatedTestResult(userState), ((ITestResultAware)unit).IsRelevantForParent, $"Planned test unit {ID} '{TestUnitTitle}'."));
            }

            return TestResultController.CheckTransformNullNull(Project, accu);
        }

        public void InvalidateCachedCumulatedTestResult()
        {
            // These three methods forward to TestResultController, which keeps the cached
            // cumulated result for this object.
            TestResultController.ClearCachedCumulatedTestResult(this);
        }

        public void SetCachedCumulatedTestResult(TestResultCumulationInfo value)
        {
            TestResultController.SetCachedCumulatedTestResult(this, value);
        }

        public TestResultCumulationInfo GetCachedCumulatedTestResult()
        {
            return TestResultController.GetCachedCumulatedTestResult(this);
        }

        public IsResultToAddRelevantForParent IsRelevantForParent
        {
            // Sections always count toward their parent's cumulated result.
            get { return IsResultToAddRelevantForParent.Yes; }
        }
        #endregion

        #region ITitle Members

        public string Title
        {
            // Title is another name for TestUnitTitle, which is stored in the TestSuitTitle
            // column.
            get { return TestUnitTitle; }
            set { TestUnitTitle = value; }
        }

        /// <summary>
        /// With numbering on, a heading number of "2.1" and a title "Login" gives "2.1 – Login".
        /// </summary>
        public string TitleIntelligent
        {
            get
            {
                if (Project.Settings.ShowNumbersInTree == false)
                {
                    return Title;
                }

                // Reading HeadingNumber here can trigger its lazy recalculation.
                return HeadingNumber + " – " + Title;
            }
        }

        /// <summary>
        /// Without a parent, a missing plan or run leaves only the title; Trim removes the leading
        /// blanks left by the empty separator.
        /// </summary>
        public string FullVisualPath
        {
            get
            {
                var parent = Parent;
                // Recursing up the parent chain builds the path from the plan or run down to this
                // unit.
                if (parent != null)
                    return $"{parent.FullVisualPath} {VisualPathHelper.VisualPathSeparator} {Title}";

                if (IsTemplateContext)
                {
                    var testPlan = TestPlan;
                    return $"{(testPlan == null ? string.Empty : testPlan.FullVisualPath)} {(testPlan == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
                }

                // A unit with neither a run ID nor a plan ID is not in template context, so it
                // takes this run branch and ends as its bare title.
                var testRun = TestRun;
                return $"{(testRun == null ? string.Empty : testRun.FullVisualPath)} {(testRun == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {Title}".Trim();
            }
        }

        public string FullVisualParentPath
        {
            get
            {
                var parent = Parent;
                // A missing plan or run gives an empty string here.
                return parent != null
                    ? parent.FullVisualPath
                    : (IsTemplateContext ? TestPlan?.FullVisualPath ?? string.Empty : TestRun?.FullVisualPath ?? string.Empty);
            }
        }

        public string NumberedFullVisualPath
        {
            get
            {
                var parent = Parent;
                if (parent != null)
                    return $"{parent.NumberedFullVisualPath} {VisualPathHelper.VisualPathSeparator} {TitleIntelligent}";

                if (IsTemplateContext)
                {
                    var testPlan = TestPlan;
                    return $"{(testPlan == null ? string.Empty : testPlan.NumberedFullVisualPath)} {(testPlan == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {TitleIntelligent}".Trim();
                }

                var testRun = TestRun;
                return $"{(testRun == null ? string.Empty : testRun.NumberedFullVisualPath)} {(testRun == null ? string.Empty : VisualPathHelper.VisualPathSeparator)} {TitleIntelligent}".Trim();
            }
        }

        #endregion
		
		#region AddToPropertyGrid, Load, Reload

		public override void AddToPropertyGrid(ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);

			// The grid shows the raw stored IDs, not the resolved objects.
			grid[Properties.Resources.SR_AddToPropertyGrid_ParentID] = _parentID;
			grid[Properties.Resources.SR_AddToPropertyGrid_TestPlanID] = _testPlanID;
            grid[Properties.Resources.SR_AddToPropertyGrid_TestRunID] = _testRunID;
			grid[Properties.Resources.SR_AddToPropertyGrid_TestSuitID] = _testUnitID;
		}

		/// <summary>
		/// The BeforeLoad context is handed to the AfterLoad check so both are treated as one
		/// operation.
		/// </summary>
		public override void Load( DataRow row )
		{
	        var dependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
	        {
	            Item = this,
	            CheckMode = DependencyCheckMode.BeforeLoad,
                OperationMode = DependencyOperationMode.FullObject,
	        }, DependencyCheckContext.Empty);

		    // The base load runs between the two dependency checks and fills the common fields
		    // before this class reads its own columns.
		    base.Load( row );

		    DBHelper.ReadField(out _testPlanID, row["TestPlanID"]); 
            DBHelper.ReadField(out _testRunID, row["TestRunID"]);
		    DBHelper.ReadField(out _parentID, row["ParentID"]);
            // The unit's link, title, descriptions and order position come from the TestSuit
            // columns.
            DBHelper.ReadField(out _testUnitID, row["TestSuitID"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _parentHierarchyOrderPositions, row["ParentHierarchyOrderPositions"]);
		    // Heading numbers and hierarchy strings are loaded as stored. An empty heading number
		    // is recomputed on the next HeadingNumber read.
		    DBHelper.ReadField(out _headingNumbers, row["HeadingNumbers"]);
            DBHelper.ReadField(out _testUnitTitle, row["TestSuitTitle"]);
            DBHelper.ReadField(out _testUnitDescription, row["TestSuitDescription"]);
            DBHelper.ReadField(out _testUnitDescriptionRaw, row["TestSuitDescriptionRaw"]);
	        DBHelper.ReadField(out _testUnitOrderPosition, row["TestSuitOrderPosition"]);

            Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
	        {
	            Item = this,
	            CheckMode = DependencyCheckMode.AfterLoad,
                OperationMode = DependencyOperationMode.FullObject
	        }, dependencyCheckContext);
		}

		public override void Reload()
		{
			// An empty object has no row to reload; a row that is no longer in the database leaves
			// the fields unchanged.
			if (IsEmpty)
				return;

			DataAccessProtector.Protect(Project, () =>
			                                           {
			                                               // Reads the row by ID. The null check covers an ID
			                                               // that no longer has a row.
			                                               var row = Project.TestRunManager.GetPlannedTestUnitByIDCore(ID);
			                                               if (row != null)
			                                                   Load(row);
			                                           });
		}

		#endregion

		#region GetChildPlannedTestUnits, GetChildPlannedTestCases
		
        public PlannedTestUnitCollection GetChildPlannedTestUnits(bool lazy = false)
		{
			// The lazy flag is passed through to the manager. Delete passes true.
			return Project.TestRunManager.GetPlannedTestUnits(this, lazy);
		}

		/// <summary>
		/// With variants off, only each case's primary variant is returned.
		/// </summary>
		public PlannedTestCaseVariantCollection GetChildPlannedTestVariants()
		{
			var cases = GetChildPlannedTestCases();
		    // The setting is read once, before the loop.
		    var useTestVariants = Project.Settings.UseTestVariants;

		    var result = new PlannedTestCaseVariantCollection();
            foreach (var c in cases)
            {
                if (useTestVariants)
                {
                    result.AddRange(c.Variants.ToArray());
                }
                else
                {
                    // With variants off, a case with three variants contributes only its primary
                    // one, so three child cases give three entries.
                    result.Add(c.PrimaryVariant);
                }
            }

		    return result;
		}
		#endregion

	    private ITree<PlannedTestUnitOrCaseHolder> AsTree()
        {
            var ptTree = NodeTree<PlannedTestUnitOrCaseHolder>.NewTree();

            // This unit becomes the root node, and the controller hangs its children under that
            // node.
            var root = ptTree.AddChild(new PlannedTestUnitOrCaseHolder(this));
            PlannedTestUnitController.DoGetChildItems(TestPlan, TestRun, ptTree, root, this);

            return ptTree;
        }

        #region GetChildPlannedTestCases

        public PlannedTestCaseCollection GetChildPlannedTestCases(bool lazy = false)
		{
			return Project.TestRunManager.GetPlannedTestCases(this, lazy);
		}
		#endregion

		#region lazy loading

        public string GetTestUnitDescription(ImageExpandMode expandImagePaths)
        {
            // Placeholders are replaced according to the expand mode. The stored field keeps its
            // placeholders.
            return this.ExpandImageFolderPathPlaceHolders(_testUnitDescription, expandImagePaths);
        }


        public string GetTestUnitDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_testUnitDescriptionRaw, expandImagePaths);
        }
        
		#endregion

	    #region CopyFrom

		/// <summary>
		/// The cast throws when item is not a PlannedTestUnit. Inline images are copied after the
		/// fields, so the copied description points to this object's own image copies.
		/// </summary>
		public override void CopyFrom(DBObjectBase item, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(item, attributeMaterialization);

			var otherTestSuit = (PlannedTestUnit) item;
			_testPlanID = otherTestSuit._testPlanID;
			_testRunID = otherTestSuit._testRunID;
			_testUnitID = otherTestSuit._testUnitID;
			_orderPosition = otherTestSuit._orderPosition;
			_testUnitTitle = otherTestSuit._testUnitTitle;
			_testUnitDescription = otherTestSuit._testUnitDescription;
            _testUnitDescriptionRaw = otherTestSuit._testUnitDescriptionRaw;
            _testUnitOrderPosition = otherTestSuit._testUnitOrderPosition;
			// The parent link is copied too, so the copy sits under the same parent until it is
			// moved.
			_parentID = otherTestSuit._parentID;
            _parentHierarchyIDs = otherTestSuit._parentHierarchyIDs;
			_parentHierarchyOrderPositions = otherTestSuit._parentHierarchyOrderPositions;
			// The cached heading numbers and hierarchy strings are copied as they are, matching
			// the copied parent and order position.
			_headingNumbers = otherTestSuit._headingNumbers;

            // Copy inline images & rename them
            _testUnitDescription = InlineImageCopyController.CopyInlineImages(item, this, _testUnitDescription, InlineImageCopyController.RenameKind.Auto);
        }

		#endregion

		#region IHierarchy Members

        int IHierarchy.HierarchyItemID
        {
            get { return ID; }
        }

        string IHierarchy.HierarchyItemTypeName
        {
            get { return ShortTableName; }
        }
    
        int IHierarchy.ParentHierarchyItemID
        {
            // Goes through ParentHierarchyItem, so a root unit reports its plan or run ID here
            // instead of 0.
            get { return (this as IHierarchy).ParentHierarchyItem?.HierarchyItemID ?? 0; }
        }

        IHierarchy[] IHierarchy.ChildHierarchyItems
        {
            get
            {
                var result = new List<IHierarchy>();
                // Units come first, then test cases, the same order as in the result and
                // order-position child lists.
                result.AddRange(GetChildPlannedTestUnits().ToArray());
                result.AddRange(GetChildPlannedTestCases().ToArray());

                return result.ToArray();
            }
        }

        IHierarchy IHierarchy.ParentHierarchyItem
        {
            get 
            {
                var parent = Parent;
                // Same parent rule as for permissions and results.
                return parent != null? (IHierarchy)parent: (IsTemplateContext ? (IHierarchy) TestPlan: (IHierarchy) TestRun);
            }
        }

        string IHierarchy.ParentHierarchyIDs
        {
            // Returns the string as loaded, or as last set by RecalculateParentHierarchyIDs.
            get { return _parentHierarchyIDs; }
        }

        bool IHierarchy.DoParticipateInResultCumulation
        {
            // Sections always take part in result cumulation.
            get { return true; }
        }

        /// <summary>
        /// Writes the recalculated IDs both to the field and directly to the database, without a
        /// full Store.
        /// </summary>
        void IHierarchy.RecalculateParentHierarchyIDs()
        {
            // The writability check comes before both the recalculation and the write, so a
            // refusal leaves the field and the row unchanged.
            TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName);
            string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
            _parentHierarchyIDs = parentHierarchyIDs;

            // Only the ParentHierarchyIDs column is updated. Other in-memory changes to this
            // object stay unstored.
            Project.DataQuerier.ExecuteNonQuery(
                "UPDATE [RunnableTestSuits] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@IDs", parentHierarchyIDs),
                    Project.DataQuerier.CreateParameter("@ID", ID)
                    ), 
                    new DataCacheInformation("RunnableTestSuits")
            );
        }

	    HierarchyRootType IHierarchy.RootType
	    {
	        get { return HierarchyRootType.TestPlanSection; }
	    }

        #endregion

        #region IOrderPosition implementation

        /// <summary>
        /// Guards the run before writing OrderPosition, then pushes the new position down into all
        /// child hierarchy order strings.
        /// </summary>
        void IOrderPosition.StoreOrderPosition( OrderPositionStoreInformation storeInformation )
        {
            // The writability check runs before any database write.
            TestRun.EnsureMetadataOwnerWritable(Project, ID, TableName);

            // Writes the in-memory _orderPosition, so the OrderPosition setter must run first. The
            // setter itself writes nothing to the database.
            string queryString = $"UPDATE [RunnableTestSuits]\r\n                    SET [OrderPosition]={_orderPosition}\r\n                    WHERE [ID]={ID}";
            Project.DataQuerier.ExecuteNonQuery(queryString, new DataCacheInformation("RunnableTestSuits"));

            (this as IOrderPositionExtended).RecalculateChildHierarchyOrderPositions(storeInformation.AsynchronousMode);
        }

		/// <summary>
		/// A new position makes the cached hierarchy positions and heading numbers stale, so both
		/// are cleared and rebuilt on demand.
		/// </summary>
		public int OrderPosition
        {
			get { return _orderPosition; }
            set
            {
                _orderPosition = value;
				_parentHierarchyOrderPositions = null;
				_headingNumbers = null;
            }
		}

        /// <summary>
        /// Returns the zero-based index among sibling units, or -1 when there are no siblings or
        /// this ID is not among them.
        /// </summary>
        int IOrderPositionExtended.SiblingIndex
        {
            get
            {
                PlannedTestUnitCollection siblingItems;
                var parent = Parent;
                // The siblings come from the parent, else from the run, else from the plan. A unit
                // with both a run and a plan therefore uses its run's root units, matching
                // IsTemplateContext.
                if (IsNullOrEmpty(parent))
                {
                    var testRun = TestRun;
                    if (IsNullOrEmpty(testRun))
                    {
                        var testPlan = TestPlan;
                        // A unit with neither a run nor a plan has no sibling list and gets -1.
                        siblingItems = IsNullOrEmpty(testPlan) ? null : testPlan.TemplateRootPlannedTestUnits;
                    }
                    else
                    {
                        siblingItems = testRun.GetRootPlannedTestUnits();
                    }
                }
                else
                {
                    siblingItems = parent.GetChildPlannedTestUnits();
                }

                var result = 0;
                if (siblingItems == null)
                    return -1;

                // Only sibling units are counted, not test cases. For siblings with IDs 4, 9 and
                // 12, and this ID 9, the loop returns 1.
                foreach (var item in siblingItems)
                {
                    if (item.ID == ID)
                        return result;

                    result++;
                }

                return -1;
            }
        }

        /// <summary>
        /// Under a parent the siblings include test cases as well as units; at the root only units
        /// are returned.
        /// </summary>
        public IOrderPositionExtended[] SiblingOrderPositionItems
        {
            get
            {
                var result = new List<IOrderPositionExtended>();

                var parent = Parent;
                if (parent == null)
                {
                    // Root siblings follow IsTemplateContext. A missing plan or run leaves the
                    // array empty.
                    if (IsTemplateContext)
                    {
                        var testPlan = TestPlan;
                        if (testPlan != null)
                        {
                            result.AddRange(testPlan.TemplateRootPlannedTestUnits.ToArray());
                        }
                    }
                    else
                    {
                        var testRun = TestRun;
                        if (testRun != null)
                        {
                            result.AddRange(testRun.GetRootPlannedTestUnits().ToArray());
                        }
                    }
                }
                else
                {
                    // Units come first, then test cases, so positions in this array do not match
                    // SiblingIndex, which counts units only.
                    result.AddRange(parent.GetChildPlannedTestUnits().ToArray());
                    result.AddRange(parent.GetChildPlannedTestCases().ToArray());
                }

                return result.ToArray();
            }
        }

        string IOrderPositionExtended.ParentHierarchyOrderPositions
        {
            get
            {
                // Raw cached value. It is null after an OrderPosition change until it is
                // recalculated.
                return _parentHierarchyOrderPositions;
            }
            set
            {
                _parentHierarchyOrderPositions = value;
            }
        }

        string IOrderPositionExtended.FullOwnHierarchyOrderPositions
        {
            // Computed by OrderPositionHelper on every read.
            get { return OrderPositionHelper.GetFullOwnHierarchyOrderPositions(this); }
        }

        /// <summary>
        /// A null or empty cached value is recalculated on first read and kept until OrderPosition
        /// changes.
        /// </summary>
        public string HeadingNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_headingNumbers))
                    _headingNumbers = OrderPositionHelper.RecalculateMyselfHeadingNumbers(this);

				return _headingNumbers;
            }
            set
            {
                // Setting an empty value makes the next read recalculate.
                _headingNumbers = value;
            }
        }

        #region IOrderPositionExtended Members

        void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            // These four methods hand this unit to OrderPositionHelper, passing the asynchronous
            // mode and the callback on unchanged.
            OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull( this, asynchronousMode );
        }

        void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode)
        {
            OrderPositionHelper.RecalculateChildHierarchyOrderPositions( this, asynchronousMode );
        }

        void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished)
        {
			OrderPositionHelper.RecalculateHeadingNumbers(this, asynchronousMode, successfullyFinished);
        }

        void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
        {
			OrderPositionHelper.StoreParentHierarchyOrderPositionsAndHeadingNumbers(this, asynchronousMode);
        }

        int IOrderPositionExtended.OrderPositionExtendedItemID
        {
            get { return ID; }
        }

        string IOrderPositionExtended.OrderPositionExtendedItemTypeName
        {
            get { return ShortTableName; }
        }

        string IOrderPositionExtended.OrderPositionExtendedItemTableName
        {
            get { return TableName; }
        }

        Project IOrderPositionExtended.Project
        {
            get { return Project; }
        }

        IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem
        {
            // Only a parent unit counts here. A root unit returns null, even though IHierarchy
            // reports its plan or run as its parent.
            get { return Parent; }
        }

        IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems
        {
            get
            {
                var result = new List<IOrderPositionExtended>();
                // Units come first, then test cases.
                result.AddRange(GetChildPlannedTestUnits().ToArray());
                result.AddRange(GetChildPlannedTestCases().ToArray());

                return result.ToArray();
            }
        }
        #endregion

		#endregion
        
        #region Store, Delete
        /// <summary>
        /// Refuses the write when the current run, the parent's run, or the run named in the row
        /// being overwritten is vendor imported; this check runs before any column is set.
        /// </summary>
        protected internal override void Store( DataRow row, DBObjectStoreOptions storeOptions = null )
        {
            TestRun?.EnsureNotVendorImported();
            Parent?.TestRun?.EnsureNotVendorImported();

            // The row still holds the stored TestRunID here, so a change that moves this item to
            // another run is checked against that other run too.
            var targetRunID = row["TestRunID"];
            // Example: a row stored with run 5 for a unit now holding run 8 checks run 5 here,
            // while run 8 was already checked above as TestRun. A new row holds DB null, so the
            // pattern fails and nothing extra is checked.
            if (targetRunID is int targetRunIDAsInt32 && targetRunIDAsInt32 != _testRunID)
            {
                Project.TestRunManager.GetTestRunByID(targetRunIDAsInt32)?.EnsureNotVendorImported();
            }

            // The base fields go into the row before this class's own columns.
            base.Store(row, storeOptions);

            // The plan ID has no null behaviour, so a run-only unit stores its plan ID as given,
            // including 0.
            row["TestPlanID"] = DBHelper.WriteField(_testPlanID);
            // A zero run, parent or test suit ID is written as DB null rather than as 0.
            row["TestRunID"] = DBHelper.WriteField(_testRunID, NullBehaviour.StoreDbNullIfZeroOrEmpty);
            row["ParentID"] = DBHelper.WriteField(_parentID, NullBehaviour.StoreDbNullIfZeroOrEmpty);
			row["TestSuitID"] = DBHelper.WriteField(_testUnitID, NullBehaviour.StoreDbNullIfZeroOrEmpty);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["TestSuitTitle"] = DBHelper.WriteField(TestUnitTitle);
            row["TestSuitDescription"] = DBHelper.WriteField(_testUnitDescription);
            row["TestSuitDescriptionRaw"] = DBHelper.WriteField(_testUnitDescriptionRaw);
            row["TestSuitOrderPosition"] = DBHelper.WriteField(TestUnitOrderPosition);
            // Empty hierarchy strings and heading numbers are stored as DB null.
            row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.StoreDbNullIfEmpty);
			row["ParentHierarchyOrderPositions"] = DBHelper.WriteField(_parentHierarchyOrderPositions, NullBehaviour.StoreDbNullIfEmpty);
			row["HeadingNumbers"] = DBHelper.WriteField(_headingNumbers, NullBehaviour.StoreDbNullIfEmpty);
		}

		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// The context from this before-store check is handed to the after-store check at the
			// end.
			var dependencyCheckContext = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeStore,
                OperationMode = DependencyOperationMode.FullObject,
                AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? AdditionalDependencyOperationMode.None,
			}, DependencyCheckContext.Empty );

			// The SELECT finds no row for a new object, so CheckGetOrAddNewRow adds one and Update
			// writes the generated ID back into _id.
			using (var updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(
					new DataCacheInformation("RunnableTestSuits"),
					$"SELECT * FROM [RunnableTestSuits] WHERE [ID]={ID}",
					Project.DataQuerier.CreateParameterCollection()
				);

				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row, null);
				updater.Update(ref _id, "RunnableTestSuits");
			}

			// The base store runs after the row exists, so it sees the final ID.
			base.Store(storeOptions);

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.AfterStore,
                OperationMode = DependencyOperationMode.FullObject,
                AdditionalOperationMode = storeOptions?.DependencyCheckAdditionalOperationMode ?? AdditionalDependencyOperationMode.None,
			}, dependencyCheckContext);
		}

		/// <summary>
		/// Checks the stored row rather than the in-memory _testRunID, so an unsaved change to
		/// TestRun cannot route the delete past the vendor-import check.
		/// </summary>
		public override void Delete()
        {
            // A unit that has never been stored has no row, so no run is checked for it.
            object parentTestRunID = Project.TestRunManager.GetPlannedTestUnitByIDCore(ID)?["TestRunID"];
            if (parentTestRunID is int)
            {
                (Project.TestRunManager.GetTestRunByID((int) parentTestRunID))?.EnsureNotVendorImported();
            }

			var dependencyContextGlobal = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
				Item = this,
				CheckMode = DependencyCheckMode.BeforeDelete,
                OperationMode = DependencyOperationMode.FullObject,
			}, DependencyCheckContext.Empty );

			
			// Children are deleted first, each running its own dependency checks and recursive
			// delete, before this row is removed.
			var childs = GetChildPlannedTestUnits(true);
			foreach (PlannedTestUnit child in childs)
			{
				child.Delete();
			}

			// Both child lists are loaded with lazy set to true before their deletion begins.
			var childCases = GetChildPlannedTestCases(true);
			foreach (PlannedTestCase childCase in childCases)
			{
				childCase.Delete();
			}

		    // Deleting this row last keeps its ID valid for the child lookups above.
		    string queryString = $"DELETE FROM [RunnableTestSuits] WHERE [ID]={ID}";
			Project.DataQuerier.ExecuteNonQuery(queryString, new DataCacheInformation("RunnableTestSuits"));

			// The base delete runs after the row is gone. The after-delete check then receives the
			// context from the before-delete check.
			base.Delete();

			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation()
			{
                Item = this,
				CheckMode = DependencyCheckMode.AfterDelete,
                OperationMode = DependencyOperationMode.FullObject,
			}, dependencyContextGlobal );
		}
	    #endregion

        #region Storing of Tree

        /// <summary>
        /// Every run this move touches (current, old parent's, new parent's and the stored one)
        /// must not be vendor imported before ParentID changes.
        /// </summary>
        public void SetAndStoreNewParent( IHierarchy parent, AsynchronousMode asynchronousMode )
        {
            // Up to five runs are checked: this unit's run, its current parent's run, the run
            // stored in the row, the stored old parent's run and the new parent's run.
            TestRunManager testRunManager = Project.TestRunManager;

            DataRow existingRow = testRunManager.GetPlannedTestUnitByIDCore(ID);
            TestRun?.EnsureNotVendorImported();
            Parent?.TestRun?.EnsureNotVendorImported();

            object parentTestRunID = existingRow?["TestRunID"];
            if (parentTestRunID is int)
                (testRunManager.GetTestRunByID((int) parentTestRunID))?.EnsureNotVendorImported();

            // The stored ParentID is used rather than _parentID, so an unsaved parent change
            // cannot hide the old parent's run.
            object oldParentID = existingRow?["ParentID"];
            if (oldParentID is int)
                (testRunManager.GetPlannedTestUnitByID((int) oldParentID))?.TestRun?.EnsureNotVendorImported();

            // A null parent gives 0, which makes this a root item of its plan or run.
            int newParentID = parent?.HierarchyItemID ?? 0;
            (testRunManager.GetPlannedTestUnitByID(newParentID))?.TestRun?.EnsureNotVendorImported();

            // The field changes only after every check has passed, so a refused move leaves the
            // object unchanged.
            _parentID = newParentID;

            // Only ParentID is written; hierarchy IDs, order positions and heading numbers are not
            // recalculated here.
            string queryString = $"UPDATE [RunnableTestSuits]\r\n                    SET [ParentID]={_parentID}\r\n                    WHERE [ID]={ID}";
            // Written at once, outside Store. Other in-memory changes to this object are not saved
            // by this call.
            Project.DataQuerier.ExecuteNonQuery(queryString, new DataCacheInformation("RunnableTestSuits"));
        }
        #endregion
    }
}
