/*
 * String names for the kinds of tree element a report can be attached to, such as the value set in
 * ForTreeElementType when a report is registered. Each value is spelled exactly like its field
 * name.
 */
namespace SybeNix.BuiltInReportsLibrary.Helper
{
    public static class ForTreeElementTypes
    {
        /// <summary>
        /// These are const, so their values are compiled into every assembly that uses them, and
        /// changing a value means rebuilding those assemblies.
        /// </summary>
        public const string Empty = "Empty";
        public const string PlannedTestCase = "PlannedTestCase";
        public const string PlannedTestCaseVariant = "PlannedTestCaseVariant";
        public const string PlannedTestUnit = "PlannedTestUnit";
        public const string ReqChapter = "ReqChapter";
        public const string ReqDocument = "ReqDocument";
        public const string ReqFolder = "ReqFolder";
        public const string ReqRoot = "ReqRoot";
        public const string TestCase = "TestCase";
        public const string TestCaseVariant = "TestCaseVariant";
        public const string TestContainer = "TestContainer";
        public const string TestEnvironment = "TestEnvironment";
        public const string TestPlan = "TestPlan";
        public const string TestPlanRoot = "TestPlanRoot";
        public const string TestRun = "TestRun";
        public const string TestTemplate = "TestTemplate";
        public const string TestUnit = "TestUnit";
        public const string TestUnitRoot = "TestUnitRoot";
        public const string Workbook = "Workbook";
    }
}
