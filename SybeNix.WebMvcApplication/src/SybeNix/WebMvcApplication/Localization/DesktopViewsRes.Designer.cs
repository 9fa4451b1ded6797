namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
///    Eine stark typisierte Ressourcenklasse, um lokalisierte Zeichenfolgen zu suchen usw.
/// </summary>
// Diese Klasse wurde von der StronglyTypedResourceBuilder-Klasse
// über ein Tool wie ResGen oder Visual Studio automatisch generiert.
// Um einen Namen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
// mit der /str-Option erneut aus oder erstellen Sie Ihr VS-Projekt neu.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("PublicResXFileCodeGenerator", "1.0")]
public class DesktopViewsRes {
    public static global::System.Resources.ResourceManager ResourceManager {
        get;
    } = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.DesktopViewsRes", typeof(DesktopViewsRes).Assembly);


    /// <summary>
    ///    Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
    ///    Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
    /// </summary>
    public static global::System.Globalization.CultureInfo? Culture { get; set; }

    public static string AutomationOrigin => ResourceManager.GetString("AutomationOrigin", Culture)!;

    public static string AutomationCurrent => ResourceManager.GetString("AutomationCurrent", Culture)!;

    public static string AutomationChanged => ResourceManager.GetString("AutomationChanged", Culture)!;

    public static string AutomationImportedAt => ResourceManager.GetString("AutomationImportedAt", Culture)!;

    public static string AutomationImportedBy => ResourceManager.GetString("AutomationImportedBy", Culture)!;

    public static string AutomationSourceTime => ResourceManager.GetString("AutomationSourceTime", Culture)!;

    public static string AutomationSourceUnknown => ResourceManager.GetString("AutomationSourceUnknown", Culture)!;

    public static string AutomationLimit => ResourceManager.GetString("AutomationLimit", Culture)!;

    public static string TestUnit => ResourceManager.GetString("TestUnit", Culture)!;

    public static string TestPlan => ResourceManager.GetString("TestPlan", Culture)!;

    public static string TestFolder => ResourceManager.GetString("TestFolder", Culture)!;

    public static string TestUnitCount => ResourceManager.GetString("TestUnitCount", Culture)!;

    public static string TestCaseCount => ResourceManager.GetString("TestCaseCount", Culture)!;

    public static string TestUnits => ResourceManager.GetString("TestUnits", Culture)!;

    public static string TestCase => ResourceManager.GetString("TestCase", Culture)!;

    public static string TestCases => ResourceManager.GetString("TestCases", Culture)!;

    public static string Environment => ResourceManager.GetString("Environment", Culture)!;

    public static string EstimatedDuration => ResourceManager.GetString("EstimatedDuration", Culture)!;

    public static string Duration => ResourceManager.GetString("Duration", Culture)!;

    public static string DependsOnOthers => ResourceManager.GetString("DependsOnOthers", Culture)!;

    public static string DependsOnMe => ResourceManager.GetString("DependsOnMe", Culture)!;

    public static string Description => ResourceManager.GetString("Description", Culture)!;

    public static string Prerequisites => ResourceManager.GetString("Prerequisites", Culture)!;

    public static string TestSteps => ResourceManager.GetString("TestSteps", Culture)!;

    public static string ExpectedResults => ResourceManager.GetString("ExpectedResults", Culture)!;

    public static string Attachments => ResourceManager.GetString("Attachments", Culture)!;

    public static string AttachmentCount => ResourceManager.GetString("AttachmentCount", Culture)!;

    public static string File => ResourceManager.GetString("File", Culture)!;

    public static string Size => ResourceManager.GetString("Size", Culture)!;

    public static string Date => ResourceManager.GetString("Date", Culture)!;

    public static string OpenForEditing => ResourceManager.GetString("OpenForEditing", Culture)!;

    public static string FileNotFound => ResourceManager.GetString("FileNotFound", Culture)!;

    public static string Modified => ResourceManager.GetString("Modified", Culture)!;

    public static string Created => ResourceManager.GetString("Created", Culture)!;

    public static string Tags => ResourceManager.GetString("Tags", Culture)!;

    public static string Review => ResourceManager.GetString("Review", Culture)!;

    public static string Title => ResourceManager.GetString("Title", Culture)!;

    public static string EditingState => ResourceManager.GetString("EditingState", Culture)!;

    public static string LatestComment => ResourceManager.GetString("LatestComment", Culture)!;

    public static string Statistics => ResourceManager.GetString("Statistics", Culture)!;

    public static string LinkedElements => ResourceManager.GetString("LinkedElements", Culture)!;

    public static string NoLinkedElements => ResourceManager.GetString("NoLinkedElements", Culture)!;

    public static string Id => ResourceManager.GetString("Id", Culture)!;

    public static string Name => ResourceManager.GetString("Name", Culture)!;

    public static string Type => ResourceManager.GetString("Type", Culture)!;

    public static string State => ResourceManager.GetString("State", Culture)!;

    public static string Path => ResourceManager.GetString("Path", Culture)!;

    public static string Goto => ResourceManager.GetString("Goto", Culture)!;

    public static string OpenBugtrackerItem => ResourceManager.GetString("OpenBugtrackerItem", Culture)!;

    public static string TestCaseUsage => ResourceManager.GetString("TestCaseUsage", Culture)!;

    public static string TestCaseUsageDescription => ResourceManager.GetString("TestCaseUsageDescription", Culture)!;

    public static string TestCaseUsageNone => ResourceManager.GetString("TestCaseUsageNone", Culture)!;

    public static string TestPlans => ResourceManager.GetString("TestPlans", Culture)!;

    public static string TestPlanCount => ResourceManager.GetString("TestPlanCount", Culture)!;

    public static string TestFolderCount => ResourceManager.GetString("TestFolderCount", Culture)!;

    public static string TestRunCount => ResourceManager.GetString("TestRunCount", Culture)!;

    public static string TestRun => ResourceManager.GetString("TestRun", Culture)!;

    public static string Report => ResourceManager.GetString("Report", Culture)!;

    public static string TestPlanPermissions => ResourceManager.GetString("TestPlanPermissions", Culture)!;

    public static string Permissions => ResourceManager.GetString("Permissions", Culture)!;

    public static string NoTestPlanPermissions => ResourceManager.GetString("NoTestPlanPermissions", Culture)!;

    public static string TestPlanPermissionsDescription => ResourceManager.GetString("TestPlanPermissionsDescription", Culture)!;

    public static string UserGroup => ResourceManager.GetString("UserGroup", Culture)!;

    public static string TestPlanPath => ResourceManager.GetString("TestPlanPath", Culture)!;

    public static string DisplayInTree => ResourceManager.GetString("DisplayInTree", Culture)!;

    public static string PlannedTestCaseNone => ResourceManager.GetString("PlannedTestCaseNone", Culture)!;

    public static string PlannedTestCasesNone => ResourceManager.GetString("PlannedTestCasesNone", Culture)!;

    public static string PlannedTestCase => ResourceManager.GetString("PlannedTestCase", Culture)!;

    public static string PlannedTestCases => ResourceManager.GetString("PlannedTestCases", Culture)!;

    public static string PlannedTestCasesCount => ResourceManager.GetString("PlannedTestCasesCount", Culture)!;

    public static string SybeNixManagement => ResourceManager.GetString("SybeNixManagement", Culture)!;

    public static string SybeNixManagementWelcome => ResourceManager.GetString("SybeNixManagementWelcome", Culture)!;

    public static string SybeNixManagementDescription1 => ResourceManager.GetString("SybeNixManagementDescription1", Culture)!;

    public static string SybeNixManagementDescription2 => ResourceManager.GetString("SybeNixManagementDescription2", Culture)!;

    public static string SybeNixManagementManualLink => ResourceManager.GetString("SybeNixManagementManualLink", Culture)!;

    public static string FirstSteps => ResourceManager.GetString("FirstSteps", Culture)!;

    public static string FirstStepsDescription1 => ResourceManager.GetString("FirstStepsDescription1", Culture)!;

    public static string FirstStepsDescription2 => ResourceManager.GetString("FirstStepsDescription2", Culture)!;

    public static string StepStartupCenter => ResourceManager.GetString("StepStartupCenter", Culture)!;

    public static string StepOpenProject => ResourceManager.GetString("StepOpenProject", Culture)!;

    public static string ReadUsersManual => ResourceManager.GetString("ReadUsersManual", Culture)!;

    public static string Result => ResourceManager.GetString("Result", Culture)!;

    public static string Tester => ResourceManager.GetString("Tester", Culture)!;

    public static string Variant => ResourceManager.GetString("Variant", Culture)!;

    public static string Variants => ResourceManager.GetString("Variants", Culture)!;

    public static string Details => ResourceManager.GetString("Details", Culture)!;

    public static string NotAssignedTestCases => ResourceManager.GetString("NotAssignedTestCases", Culture)!;

    public static string NotAssignedTestCasesNone => ResourceManager.GetString("NotAssignedTestCasesNone", Culture)!;

    public static string NotAssignedTestCasesDescription => ResourceManager.GetString("NotAssignedTestCasesDescription", Culture)!;

    public static string NotAssignedTestCasesCount => ResourceManager.GetString("NotAssignedTestCasesCount", Culture)!;

    public static string ElementCount => ResourceManager.GetString("ElementCount", Culture)!;

    public static string TestFolderProgress => ResourceManager.GetString("TestFolderProgress", Culture)!;

    public static string TestPlanProgress => ResourceManager.GetString("TestPlanProgress", Culture)!;

    public static string Export => ResourceManager.GetString("Export", Culture)!;

    public static string Empty2 => ResourceManager.GetString("Empty2", Culture)!;

    public static string Start => ResourceManager.GetString("Start", Culture)!;

    public static string End => ResourceManager.GetString("End", Culture)!;

    public static string EstimatedTotalDuration => ResourceManager.GetString("EstimatedTotalDuration", Culture)!;

    public static string StartDate => ResourceManager.GetString("StartDate", Culture)!;

    public static string FinishDate => ResourceManager.GetString("FinishDate", Culture)!;

    public static string Total => ResourceManager.GetString("Total", Culture)!;

    public static string Open => ResourceManager.GetString("Open", Culture)!;

    public static string TestRunCount1 => ResourceManager.GetString("TestRunCount1", Culture)!;

    public static string TestEnvironmentsNone => ResourceManager.GetString("TestEnvironmentsNone", Culture)!;

    public static string TestPlansNone => ResourceManager.GetString("TestPlansNone", Culture)!;

    public static string Requirements => ResourceManager.GetString("Requirements", Culture)!;

    public static string ReqDocumentCount => ResourceManager.GetString("ReqDocumentCount", Culture)!;

    public static string ReqDocument => ResourceManager.GetString("ReqDocument", Culture)!;

    public static string ReqChapter => ResourceManager.GetString("ReqChapter", Culture)!;

    public static string ReqchapterTestcoverage => ResourceManager.GetString("ReqchapterTestcoverage", Culture)!;

    public static string ReqchapterNone => ResourceManager.GetString("ReqchapterNone", Culture)!;

    public static string ReqchapterTestcoverageAllassigned => ResourceManager.GetString("ReqchapterTestcoverageAllassigned", Culture)!;

    public static string ReqchapterTestcoverageNotassigned => ResourceManager.GetString("ReqchapterTestcoverageNotassigned", Culture)!;

    public static string ReqChapterChildCount => ResourceManager.GetString("ReqChapterChildCount", Culture)!;

    public static string ReqFolderCount => ResourceManager.GetString("ReqFolderCount", Culture)!;

    public static string ReqFolder => ResourceManager.GetString("ReqFolder", Culture)!;

    public static string TemplateForTestPlan => ResourceManager.GetString("TemplateForTestPlan", Culture)!;

    public static string Workbook => ResourceManager.GetString("Workbook", Culture)!;

    public static string Parent => ResourceManager.GetString("Parent", Culture)!;

    public static string ReviewState => ResourceManager.GetString("ReviewState", Culture)!;

    public static string ReqChapterCount => ResourceManager.GetString("ReqChapterCount", Culture)!;

    public static string ApplicationTitle => ResourceManager.GetString("ApplicationTitle", Culture)!;
}
