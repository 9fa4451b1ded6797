/*
 * Flattens one test case for display: its title, paths, texts, result, review state, attributes,
 * attachments and lock. Dates and durations are held as preformatted strings, except Duration,
 * which stays a TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.WebMvcApplication.ViewModels.Attribute;

namespace SybeNix.WebMvcApplication.ViewModels.TestCase
{
    public class TestCaseModel
    {
        public String HexColor { get; set; }
        /// <summary>
        /// Stored as text, so any formatting happens before the model is filled; DateModifiedAgo
        /// holds a separate relative form.
        /// </summary>
        public string DateModified { get; set; }
        public string Title { get; set; }
        public string FullVisualParentPath { get; set; }
        public string DateFinished { get; set; }
        public string ResultDescription { get; set; }
        public string CumulatedResultName { get; set; }
        public int ElementId { get; set; }
        // ReSharper disable once InconsistentNaming
        public string HierarchyString { get; set; }
        public string DateModifiedAgo { get; set; }
        public string DateFinishedAgo { get; set; }
        public string PlannedTestUnitVisualPath { get; set; }
        public string EffectiveTestCaseEstimatedDuration { get; set; }
        public string Description { get; set; }
        public string TestVariantHeadline { get; set; }
        public string EffectiveTestCasePrerequisitesDescription { get; set; }
        public string EffectiveTestCaseTestStepsDescription { get; set; }

        public string EffectiveTestCaseExpectedResultsDescription { get; set; }
        public bool ReviewEnabled { get; set; }
        public String ReviewState { get; set; }
        public String ReviewMostRecentComment { get; set; }
        public List<AttributeModel> Attributes { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Marks a quick test case, whose row data sits in PlannedQuickRows and whose look sits in
        /// QuickStyle.
        /// </summary>
        public bool IsQuick { get; set; }
        /// <summary>
        /// JavaScriptSerializer skips this DataTable, so JSON built from this model carries no
        /// quick rows.
        /// </summary>
        [ScriptIgnore]
        public DataTable PlannedQuickRows { get; set; }
        public QuickStyle QuickStyle { get; set; }
        public int TestResultID { get; set; }
        public TimeSpan Duration { get; set; }
        public List<AttachmentModel> Attachments { get; set; }
        public LockItemModel LockItem { get; set; }
    }
}
