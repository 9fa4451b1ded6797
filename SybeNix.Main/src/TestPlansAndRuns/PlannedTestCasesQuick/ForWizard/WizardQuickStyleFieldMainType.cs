namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCasesQuick.ForWizard;

using MainType = SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldMainType;

/// <summary>
/// The run wizard's names for a quick style field's main type, which its grid and row storer use: the check box and
/// drop-down results the tester sets, the text or error result, and "Result", the planned result data of the row (the
/// generic input field), shown read-only and not stored. The web's quick results call the drop-down result "Result";
/// the project's enum keeps that name for them. The grid's and storer's files name this class QuickStyleFieldMainType.
/// </summary>
internal static class WizardQuickStyleFieldMainType
{
    public const MainType Check = MainType.ResultAsCheckBox;
    public const MainType List = MainType.ResultAsDropDownList;
    public const MainType TextOrError = MainType.ResultGeneric;
    public const MainType Result = MainType.InputGeneric;
}
