/*
 * Supplies the display texts of the test design feature, each fetched by key through
 * WorkflowText.Get, plus the current UI language code. Every property is expression-bodied, so its
 * text is looked up again on each read and follows the culture current at that moment, not the one
 * at startup. The methods turn counts, enum values and warning codes into text: CommitSuccess
 * builds a two-part summary from singular or plural keys, while the enum and code mappers fall
 * back to GenericError or to a second key for values they don't name.
 */
using RuntimeWebMain.BusinessLogic.Internationalization;

namespace RuntimeWebMain.AI.TestDesign;

public static class TestDesignLocalization
{
    /// <summary>
    /// Reads CultureInfo.CurrentUICulture.Name (for example "de-DE") on each access and hands it to
    /// LanguageHelper.SupportedLanguageOrEnglish; nothing is cached, so a culture change on the
    /// current thread shows up on the next read.
    /// </summary>
    public static string LanguageCode =>
        LanguageHelper.SupportedLanguageOrEnglish(
            System.Globalization.CultureInfo.CurrentUICulture.Name);
    /// <summary>
    /// Each key here is TestDesign_ followed by the property name; the pairing is written out by
    /// hand, so renaming a property does not rename its key.
    /// </summary>
    public static string OpenButton => WorkflowText.Get("TestDesign_OpenButton");
    public static string PanelEyebrow => WorkflowText.Get("TestDesign_PanelEyebrow");
    public static string PanelTitle => WorkflowText.Get("TestDesign_PanelTitle");
    public static string Intro => WorkflowText.Get("TestDesign_Intro");
    public static string ReadOnly => WorkflowText.Get("TestDesign_ReadOnly");
    public static string FocusLabel => WorkflowText.Get("TestDesign_FocusLabel");
    public static string FocusPlaceholder => WorkflowText.Get("TestDesign_FocusPlaceholder");
    public static string Start => WorkflowText.Get("TestDesign_Start");
    public static string Cancel => WorkflowText.Get("TestDesign_Cancel");
    public static string Close => WorkflowText.Get("TestDesign_Close");
    public static string ReadyTitle => WorkflowText.Get("TestDesign_ReadyTitle");
    public static string ReadyBody => WorkflowText.Get("TestDesign_ReadyBody");
    public static string RunningTitle => WorkflowText.Get("TestDesign_RunningTitle");
    public static string RunningBody => WorkflowText.Get("TestDesign_RunningBody");
    public static string LoadingLatestTitle => WorkflowText.Get("TestDesign_LoadingLatestTitle");
    public static string LoadingLatestBody => WorkflowText.Get("TestDesign_LoadingLatestBody");
    public static string CancelledTitle => WorkflowText.Get("TestDesign_CancelledTitle");
    public static string CancelledBody => WorkflowText.Get("TestDesign_CancelledBody");
    public static string EmptyTitle => WorkflowText.Get("TestDesign_EmptyTitle");
    public static string EmptyBody => WorkflowText.Get("TestDesign_EmptyBody");
    public static string OutdatedTitle => WorkflowText.Get("TestDesign_OutdatedTitle");
    public static string OutdatedBody => WorkflowText.Get("TestDesign_OutdatedBody");
    public static string ErrorTitle => WorkflowText.Get("TestDesign_ErrorTitle");
    public static string GenericError => WorkflowText.Get("TestDesign_GenericError");
    public static string RetryableError => WorkflowText.Get("TestDesign_RetryableError");
    public static string RateLimitedError => WorkflowText.Get("TestDesign_RateLimitedError");
    public static string Variables => WorkflowText.Get("TestDesign_Variables");
    public static string Classes => WorkflowText.Get("TestDesign_Classes");
    public static string DataSets => WorkflowText.Get("TestDesign_DataSets");
    public static string Techniques => WorkflowText.Get("TestDesign_Techniques");
    public static string Constraints => WorkflowText.Get("TestDesign_Constraints");
    public static string Rationale => WorkflowText.Get("TestDesign_Rationale");
    public static string Sources => WorkflowText.Get("TestDesign_Sources");
    public static string SourceTruncated => WorkflowText.Get("TestDesign_SourceTruncated");
    public static string SelectDataSet => WorkflowText.Get("TestDesign_SelectDataSet");
    public static string SelectionFormat => WorkflowText.Get("TestDesign_SelectionFormat");
    public static string ExpectedValidity => WorkflowText.Get("TestDesign_ExpectedValidity");
    public static string Value => WorkflowText.Get("TestDesign_Value");
    public static string DataType => WorkflowText.Get("TestDesign_DataType");
    public static string RepresentativeValues => WorkflowText.Get("TestDesign_RepresentativeValues");
    public static string Warnings => WorkflowText.Get("TestDesign_Warnings");
    public static string RequiresHumanDecision => WorkflowText.Get("TestDesign_RequiresHumanDecision");
    public static string Minimum => WorkflowText.Get("TestDesign_Minimum");
    public static string Maximum => WorkflowText.Get("TestDesign_Maximum");
    public static string MinimumLength => WorkflowText.Get("TestDesign_MinimumLength");
    public static string MaximumLength => WorkflowText.Get("TestDesign_MaximumLength");
    public static string AllowedValues => WorkflowText.Get("TestDesign_AllowedValues");
    public static string ExportExcel => WorkflowText.Get("TestDesign_ExportExcel");
    public static string ExportCsv => WorkflowText.Get("TestDesign_ExportCsv");
    public static string Exporting => WorkflowText.Get("TestDesign_Exporting");
    public static string SelectAtLeastOne => WorkflowText.Get("TestDesign_SelectAtLeastOne");
    public static string ExportTitle => WorkflowText.Get("TestDesign_ExportTitle");
    public static string ExportSubject => WorkflowText.Get("TestDesign_ExportSubject");
    public static string ExportFilePrefix => WorkflowText.Get("TestDesign_ExportFilePrefix");
    public static string VariablesAndClasses =>
        WorkflowText.Get("TestDesign_VariablesAndClasses");
    public static string Metadata => WorkflowText.Get("TestDesign_Metadata");
    public static string CurrentData => WorkflowText.Get("TestDesign_CurrentData");
    public static string DataSet => WorkflowText.Get("TestDesign_DataSet");
    public static string Variable => WorkflowText.Get("TestDesign_Variable");
    public static string Class => WorkflowText.Get("TestDesign_Class");
    public static string ClassKindLabel => WorkflowText.Get("TestDesign_ClassKindLabel");
    public static string TestCase => WorkflowText.Get("TestDesign_TestCase");
    public static string GeneratedAt => WorkflowText.Get("TestDesign_GeneratedAt");
    public static string ContractVersion => WorkflowText.Get("TestDesign_ContractVersion");
    public static string CommitButton => WorkflowText.Get("TestDesign_CommitButton");
    public static string CommitConfirmTitle => WorkflowText.Get("TestDesign_CommitConfirmTitle");
    public static string CommitConfirmFormat => WorkflowText.Get("TestDesign_CommitConfirmFormat");
    public static string CommitConfirmSingleFormat =>
        WorkflowText.Get("TestDesign_CommitConfirmSingleFormat");
    public static string CommitConfirmButton => WorkflowText.Get("TestDesign_CommitConfirmButton");
    public static string CommitWorking => WorkflowText.Get("TestDesign_CommitWorking");
    public static string CommitSuccessTitle => WorkflowText.Get("TestDesign_CommitSuccessTitle");
    public static string CommitReplay => WorkflowText.Get("TestDesign_CommitReplay");
    public static string CommitInvalid => WorkflowText.Get("TestDesign_CommitInvalid");
    public static string CommitOutdated => WorkflowText.Get("TestDesign_CommitOutdated");
    public static string CommitNotMappable => WorkflowText.Get("TestDesign_CommitNotMappable");
    public static string CommitLimitExceeded => WorkflowText.Get("TestDesign_CommitLimitExceeded");
    public static string CommitError => WorkflowText.Get("TestDesign_CommitError");
    public static string CommitReload => WorkflowText.Get("TestDesign_CommitReload");

    /// <summary>
    /// Builds the commit summary in three lookups: the added and existing phrases are formatted on
    /// their own, then passed as arguments 0 and 1 to TestDesign_CommitSummary. Only a count of
    /// exactly 1 selects the singular key; 0, negative and larger counts all use the plural one.
    /// Example: CommitSuccess(1, 3) formats TestDesign_AddedOne with 1 and TestDesign_ExistingMany
    /// with 3, then joins both phrases through the summary format.
    /// </summary>
    public static string CommitSuccess(int addedCount, int existingCount)
    {
        // Only one format argument is passed, so string.Format throws FormatException if a
        // looked-up text uses a placeholder index above 0.
        string added = string.Format(
            WorkflowText.Get(addedCount == 1
                ? "TestDesign_AddedOne"
                : "TestDesign_AddedMany"),
            addedCount);
        string existing = string.Format(
            WorkflowText.Get(existingCount == 1
                ? "TestDesign_ExistingOne"
                : "TestDesign_ExistingMany"),
            existingCount);
        // The summary text receives the finished phrases, not the counts, so its placeholders
        // stand for whole phrases.
        return string.Format(
            WorkflowText.Get("TestDesign_CommitSummary"),
            added,
            existing);
    }

    /// <summary>
    /// Only EquivalencePartition and BoundaryValue have their own captions; any other value,
    /// including an undefined cast integer, yields the GenericError text instead of throwing.
    /// </summary>
    public static string Technique(TestDesignTechnique value) => value switch
    {
        TestDesignTechnique.EquivalencePartition =>
            WorkflowText.Get("TestDesign_Technique_EquivalencePartition"),
        TestDesignTechnique.BoundaryValue =>
            WorkflowText.Get("TestDesign_Technique_BoundaryValue"),
        _ => GenericError
    };

    /// <summary>
    /// Six data types are named; any other value falls back to GenericError, as in Technique.
    /// </summary>
    public static string DataTypeCaption(TestDesignDataType value) => value switch
    {
        TestDesignDataType.Integer => WorkflowText.Get("TestDesign_DataTypeCaption_Integer"),
        TestDesignDataType.Decimal => WorkflowText.Get("TestDesign_DataTypeCaption_Decimal"),
        TestDesignDataType.Date => WorkflowText.Get("TestDesign_DataTypeCaption_Date"),
        TestDesignDataType.Text => WorkflowText.Get("TestDesign_DataTypeCaption_Text"),
        TestDesignDataType.Boolean => WorkflowText.Get("TestDesign_DataTypeCaption_Boolean"),
        TestDesignDataType.Enumeration =>
            WorkflowText.Get("TestDesign_DataTypeCaption_Enumeration"),
        _ => GenericError
    };

    /// <summary>
    /// A two-way choice: Valid gets TestDesign_ClassKind, and every other value, not only an
    /// invalid kind, gets TestDesign_ClassKind2.
    /// </summary>
    public static string ClassKind(TestDesignClassKind value) =>
        value == TestDesignClassKind.Valid
            ? WorkflowText.Get("TestDesign_ClassKind")
            : WorkflowText.Get("TestDesign_ClassKind2");

    /// <summary>
    /// Same two-way pattern as ClassKind: Valid selects TestDesign_Validity and any other value
    /// TestDesign_Validity2.
    /// </summary>
    public static string Validity(TestDesignExpectedValidity value) =>
        value == TestDesignExpectedValidity.Valid
            ? WorkflowText.Get("TestDesign_Validity")
            : WorkflowText.Get("TestDesign_Validity2");

    /// <summary>
    /// The constant pattern compares strings ordinally and case-sensitively; only
    /// "multiple-invalid-causes" has its own text, and any other code, null included, falls to
    /// TestDesign_Warning2.
    /// </summary>
    public static string Warning(string code) => code switch
    {
        "multiple-invalid-causes" => WorkflowText.Get("TestDesign_Warning"),
        _ => WorkflowText.Get("TestDesign_Warning2")
    };
}
