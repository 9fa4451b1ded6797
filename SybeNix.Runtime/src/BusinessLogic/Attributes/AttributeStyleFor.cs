/*
 * Kinds of object an attribute style can target, each described from AttributeResources under a
 * key that is mostly the singular member name. Values are implicit, from Projects 0 through
 * ReqChapters 17, so inserting a member shifts all later values.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public enum AttributeStyleFor
    {
        [LocalizableDescription("Project", typeof(AttributeResources))]
        Projects,

        [LocalizableDescription("TestContainer", typeof(AttributeResources))]
        TestContainers,

        [LocalizableDescription("TestPlan", typeof(AttributeResources))]
        TestPlans,

        [LocalizableDescription("TestRun", typeof(AttributeResources))]
        TestRuns,

        [LocalizableDescription("TestEnvironment", typeof(AttributeResources))]
        TestEnvironments,

        [LocalizableDescription("TestCase", typeof(AttributeResources))]
        TestCases,

        [LocalizableDescription("TestCaseVariant", typeof(AttributeResources))]
        TestCaseVariants,

        [LocalizableDescription("TestCaseQuickRow", typeof(AttributeResources))]
        TestCaseQuickRows,

        [LocalizableDescription("TestUnit", typeof(AttributeResources))]
        TestUnits,

        [LocalizableDescription("PlannedTestCase", typeof(AttributeResources))]
        PlannedTestCases,

        /// <summary>
        /// Its key is the plural "PlannedTestCaseVariants", unlike the singular keys elsewhere, so
        /// the resource entry must use that exact name.
        /// </summary>
        [LocalizableDescription("PlannedTestCaseVariants", typeof(AttributeResources))]
        PlannedTestCasesVariants,

        [LocalizableDescription("PlannedTestUnit", typeof(AttributeResources))]
        PlannedTestUnits,

        [LocalizableDescription("PlannedTestCaseResultItem", typeof(AttributeResources))]
        PlannedTestCaseResultItems,

        /// <summary>
        /// Second result-item kind, value 13, described under "PlannedTestCaseResultItem2".
        /// </summary>
        [LocalizableDescription("PlannedTestCaseResultItem2", typeof(AttributeResources))]
        PlannedTestCaseResultItems2,

        [LocalizableDescription("User", typeof(AttributeResources))]
        Users,

        [LocalizableDescription("ReqFolder", typeof(AttributeResources))]
        ReqFolders,

        [LocalizableDescription("ReqDocument", typeof(AttributeResources))]
        ReqDocuments,

        [LocalizableDescription("ReqChapter", typeof(AttributeResources))]
        ReqChapters
    }
}
