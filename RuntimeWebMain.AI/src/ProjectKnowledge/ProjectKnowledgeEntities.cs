namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>Stable vocabulary that WMS may query before real project data exists.</summary>
public static class ProjectKnowledgeEntities
{
    /// <summary>Project root folder.</summary>
    public const string Project = "project";
    /// <summary>Hierarchical requirement folder.</summary>
    public const string RequirementFolder = "requirement_folder";
    /// <summary>Optional requirement source document.</summary>
    public const string RequirementDocument = "requirement_document";
    /// <summary>Requirement.</summary>
    public const string Requirement = "requirement";
    /// <summary>Test case container.</summary>
    public const string TestUnit = "test_unit";
    /// <summary>Test case.</summary>
    public const string TestCase = "test_case";
    /// <summary>Concrete executable case variant.</summary>
    public const string TestCaseVariant = "test_case_variant";
    /// <summary>Canonical test container.</summary>
    public const string TestContainer = "test_container";
    /// <summary>Test plan.</summary>
    public const string TestPlan = "test_plan";
    /// <summary>Project-local Predefined Test Environment policy.</summary>
    public const string TestEnvironmentPolicy = "test_environment_policy";
    /// <summary>One fixed Predefined Test Environment.</summary>
    public const string PredefinedTestEnvironment = "predefined_test_environment";
    /// <summary>One actual actor, flow, and environment combination.</summary>
    public const string TestEnvironment = "test_environment";
    /// <summary>Test execution batch.</summary>
    public const string TestRun = "test_run";
    /// <summary>Historical test execution batch.</summary>
    public const string TestRunHistory = "test_run_history";
    /// <summary>Historical test case statistics.</summary>
    public const string TestCaseHistory = "test_case_history";
    /// <summary>Failure cluster metadata.</summary>
    public const string TestFailureCluster = "test_failure_cluster";
    /// <summary>Persistent failure recurrence lineage.</summary>
    public const string TestFailureRecurrence = "test_failure_recurrence";
    /// <summary>GARRAVIO-owned release risk result and bounded evidence.</summary>
    public const string ReleaseRiskSignal = "release_risk_signal";
    /// <summary>Deterministic GARRAVIO-owned release risk counterfactual.</summary>
    public const string ReleaseRiskCounterfactual = "release_risk_counterfactual";
    /// <summary>GARRAVIO-owned implicit-unknown knowledge-gap signal.</summary>
    public const string BlindSpotSignal = "blind_spot_signal";
    /// <summary>Logical release context including the synchronized release and its explicit release scope.</summary>
    public const string ReleaseContext = "release_context";
    /// <summary>One authenticated, immutable change manifest version. Its structured content is intentionally not readable through AI tools.</summary>
    public const string ChangeManifest = "change_manifest";
    /// <summary>One proposed, validated, or manually resolved change mapping.</summary>
    public const string ChangeMapping = "change_mapping";
    /// <summary>Conservative requirement, test case, or environment impact candidate.</summary>
    public const string ChangeImpact = "change_impact";
    /// <summary>Test unit of a planning-only proposal, disconnected from etalons.</summary>
    public const string PlannedTestUnit = "planned_test_unit";
    /// <summary>Test case of a planning-only proposal, disconnected from etalons.</summary>
    public const string PlannedTestCase = "planned_test_case";
    /// <summary>Einzeltest of a planning-only proposal.</summary>
    public const string PlannedTestCaseVariant = "planned_test_case_variant";
    /// <summary>Execution or test-case outcome lookup table.</summary>
    public const string TestResultDefinition = "test_result_definition";
    /// <summary>Execution outcome.</summary>
    public const string TestResult = "test_result";
    /// <summary>Requirement-error detail of an execution outcome.</summary>
    public const string TestResultDetail = "test_result_detail";
    /// <summary>Configurable attributes.</summary>
    public const string CustomAttribute = "custom_attribute";
    /// <summary>Manual quick rows.</summary>
    public const string QuickRow = "quick_row";
    /// <summary>Manual reviews.</summary>
    public const string Review = "review";
    /// <summary>Requirement links that are explicitly available as exactly one typed target.</summary>
    public const string Dependency = "dependency";
    /// <summary>Explicit test-case-to-test-case links that are available independently from Requirement Traceability.</summary>
    public const string TestCaseDependency = "test_case_dependency";
    /// <summary>Accepted Runtime change log.</summary>
    public const string ChangeLog = "change_log";
    /// <summary>Project user without login authority.</summary>
    public const string ProjectUser = "project_user";
    /// <summary>Project user group.</summary>
    public const string ProjectUserGroup = "project_user_group";
    /// <summary>Project configuration without ApplicationUser or password.</summary>
    public const string ProjectConfiguration = "project_configuration";
    /// <summary>Project email template without echoing its HTML body.</summary>
    public const string EmailTemplate = "email_template";
    /// <summary>Project object permissions.</summary>
    public const string ProjectObjectPermission = "project_object_permission";
    /// <summary>Project search hits.</summary>
    public const string ProjectSearchResult = "project_search_result";
    /// <summary>Defect links.</summary>
    public const string DefectLink = "defect_link";
    /// <summary>WebServer main-database attachment metadata whose bytes remain behind the dedicated binary API.</summary>
    public const string Attachment = "attachment";
}
