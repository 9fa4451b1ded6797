 /*
  * Columns a universal test case export can contain; each takes its caption from a
  * LocalizableDescription key in UniversalResources, and every key is
  * SR_TestCaseUniversalExportColumn_ followed by the member name.
  */
 using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;

// Warnings about obsolete enum values are disabled in order to give obsolete enum values unique names.
#pragma warning disable 612
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal
{
    public enum TestCaseUniversalExportColumn
    {
        /// <summary>
        /// No values are assigned, so TestUnitTitle is 0 and each later member is one more, up to
        /// ReviewUserGroup at 17; inserting a member shifts every number after it.
        /// </summary>
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestUnitTitle", typeof(UniversalResources))]
        TestUnitTitle,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestUnitDescription", typeof(UniversalResources))]
        TestUnitDescription,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseHierarchy", typeof(UniversalResources))]
        TestCaseHierarchy,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseTitle", typeof(UniversalResources))]
        TestCaseTitle,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseDescription", typeof(UniversalResources))]
        TestCaseDescription,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseDateModified", typeof(UniversalResources))]
        TestCaseDateModified,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCasePrerequisites", typeof(UniversalResources))]
        TestCasePrerequisites,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseTestSteps", typeof(UniversalResources))]
        TestCaseTestSteps,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseExpectedResults", typeof(UniversalResources))]
        TestCaseExpectedResults,
        
        /// <summary>
        /// TestCaseVariantTitle, value 9, sits between the test case text columns and TestCaseID at
        /// 10.
        /// </summary>
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseVariantTitle", typeof(UniversalResources))]
        TestCaseVariantTitle,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseID", typeof(UniversalResources))]
        TestCaseID,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_Attributes", typeof(UniversalResources))]
        Attributes,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_QuickRows", typeof(UniversalResources))]
        QuickRows,
        
        /// <summary>
        /// TestCaseUserCreated (13) and TestCaseUserModified (14) come after QuickRows, while
        /// TestCaseDateModified sits much earlier at 5.
        /// </summary>
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseUserCreated", typeof(UniversalResources))]
        TestCaseUserCreated,
        
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_TestCaseUserModified", typeof(UniversalResources))]
        TestCaseUserModified,

        /// <summary>
        /// ReqChapterID is 15 here but 9 in ExcelImportDestinationFieldType, so the two enums match
        /// by name and not by number.
        /// </summary>
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_ReqChapterID", typeof(UniversalResources))]
        ReqChapterID,
        
        [LocalizableDescription("SR_TestCaseUniversalExportColumn_ReviewState", typeof(UniversalResources))]
        ReviewState,

        [LocalizableDescription("SR_TestCaseUniversalExportColumn_ReviewUserGroup", typeof(UniversalResources))]
        ReviewUserGroup
    }
}
#pragma warning restore 612
