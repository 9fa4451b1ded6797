/*
 * Lists text module categories, each with a localized description from Resources.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules
{
    /// <summary>
    /// Values are implicit: General is 0, TestCases is 1 and PlannedTestCaseResultItems is 2, so
    /// inserting a member shifts the later ones.
    /// </summary>
    public enum TextModuleCategory
    {
        [LocalizableDescription("TextModuleCategory_General", typeof(Resources))]
        General,

        [LocalizableDescription("TextModuleCategory_TestCases", typeof(Resources))]
        TestCases,

        [LocalizableDescription("TextModuleCategory_PlannedTestCaseResultItems", typeof(Resources))]
        PlannedTestCaseResultItems
    }
}
