/*
 * Holds the request and response shapes for previewing bug tracker issues, importing or syncing
 * them into the test library as test cases, listing tracker projects, reading and saving tracker
 * configuration values, and keeping named import profiles. Every type is a property bag with
 * public setters and no behavior. Responses pair an IsSuccess flag with a Message. List properties
 * start as empty lists, so a new object holds no null collection until a setter assigns one.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportRequest
{
    public int ProjectId { get; set; }

    public string TestCaseNamePrefix { get; set; }

    public string TestCaseNameSuffix { get; set; }

    public string QuickGroupSourceField { get; set; }

    public bool ImportAttachments { get; set; }

    public bool CreateDynamicAttributeFields { get; set; }

    /// <summary>
    /// Mappings and Issues start empty, so an import request built without them iterates nothing
    /// instead of hitting null. The public setters can still assign null.
    /// </summary>
    public List<TestLibraryBugTrackerImportMappingRequest> Mappings { get; set; } =
        new List<TestLibraryBugTrackerImportMappingRequest>();

    public List<TestLibraryBugTrackerImportIssueViewModel> Issues { get; set; } =
        new List<TestLibraryBugTrackerImportIssueViewModel>();
}

public sealed class TestLibraryBugTrackerImportPreviewRequest
{
    /// <summary>
    /// Mode is a plain string, so these constants only name the expected values, and nothing in
    /// this class rejects other text. TestLibraryBugTrackerIssueSearchRequest declares the same
    /// four strings separately, so changing one set leaves the other as it is.
    /// </summary>
    public const string IssueIdsMode = "ids";
    public const string SearchTextMode = "search";
    public const string ManualQueryMode = "manual";
    public const string StoredQueryMode = "stored";

    public int ProjectId { get; set; }

    public string Mode { get; set; }

    public string Query { get; set; }

    public string IssueType { get; set; }
}

public sealed class TestLibraryBugTrackerImportProjectsResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public List<TestLibraryBugTrackerImportProjectViewModel> Projects { get; set; } =
        new List<TestLibraryBugTrackerImportProjectViewModel>();

    /// <summary>
    /// Capabilities starts as an empty view model, not null, so a response that sets only IsSuccess
    /// and Message still carries a capabilities object.
    /// </summary>
    public TestLibraryBugTrackerImportCapabilitiesViewModel Capabilities { get; set; } =
        new TestLibraryBugTrackerImportCapabilitiesViewModel();
}

public sealed class TestLibraryBugTrackerImportResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// The counts are separate values set by whoever fills the response, and nothing here keeps
    /// them in step with IssueResults.
    /// </summary>
    public int ImportedTestCaseCount { get; set; }

    public int ImportedAttachmentCount { get; set; }

    public int FailedIssueCount { get; set; }

    public List<TestLibraryBugTrackerImportIssueResultViewModel> IssueResults { get; set; } =
        new List<TestLibraryBugTrackerImportIssueResultViewModel>();
}

public sealed class TestLibraryBugTrackerSyncResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Same shape as the import response, with SynchronizedTestCaseCount in place of
    /// ImportedTestCaseCount, and the same issue result type in IssueResults.
    /// </summary>
    public int SynchronizedTestCaseCount { get; set; }

    public int ImportedAttachmentCount { get; set; }

    public int FailedIssueCount { get; set; }

    public List<TestLibraryBugTrackerImportIssueResultViewModel> IssueResults { get; set; } =
        new List<TestLibraryBugTrackerImportIssueResultViewModel>();
}

public sealed class TestLibraryBugTrackerConfigurationListValuesRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; }

    public int ProjectId { get; set; }

    public string SettingKey { get; set; }

    public List<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } =
        new List<TestLibraryBugTrackerAdvancedSettingViewModel>();

    /// <summary>
    /// The run details' editor asks by field instead of by setting key: Target "components" lists the tracker's
    /// components, any other target its generic field values.
    /// </summary>
    public string Target { get; set; }
    public string Name { get; set; }
    public string FieldId { get; set; }
    public string Project { get; set; }
    public string Issuetype { get; set; }
    public string RequiredIssueTypeFieldId { get; set; }
    /// <summary>
    /// ValuesOnlyForAnyOfTheseNames and RecordCount have no initializer, so they are null when not
    /// supplied, unlike AdvancedSettings, which starts empty.
    /// </summary>
    public List<string> ValuesOnlyForAnyOfTheseNames { get; set; }
    public string SearchFilter { get; set; }
    public int? RecordCount { get; set; }
}

public sealed class TestLibraryBugTrackerConfigurationListValueOption
{
    public string Value { get; set; }
    public string Label { get; set; }
}

public sealed class TestLibraryBugTrackerConfigurationListValuesResponse
{
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Message has no default here, unlike the other response types, so it stays null until set.
    /// Values and Options are separate lists, and either may be empty.
    /// </summary>
    public string Message { get; set; }

    public List<TestLibraryBugTrackerConfigurationListValueViewModel> Values { get; set; } =
        new List<TestLibraryBugTrackerConfigurationListValueViewModel>();

    public List<TestLibraryBugTrackerConfigurationListValueOption> Options { get; set; } =
        new List<TestLibraryBugTrackerConfigurationListValueOption>();

    // Workflow lists as JSON objects of value to text.
    public string StatesStatus { get; set; }
    public string ResolutionsStatus { get; set; }
    public string PrioritiesStatus { get; set; }
    public string SeveritiesStatus { get; set; }
}

public sealed class TestLibraryBugTrackerConfigurationSaveRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; }

    public int ProjectId { get; set; }

    /// <summary>
    /// Carries the same identifying fields as the list values request, without the field lookup
    /// properties.
    /// </summary>
    public List<TestLibraryBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } =
        new List<TestLibraryBugTrackerAdvancedSettingViewModel>();
}

public sealed class TestLibraryBugTrackerImportProfileSaveRequest
{
    /// <summary>
    /// Profile has no initializer and can be null. The delete request identifies a profile only by
    /// its Name.
    /// </summary>
    public TestLibraryBugTrackerImportProfileViewModel Profile { get; set; }
}

public sealed class TestLibraryBugTrackerImportProfileDeleteRequest
{
    public string Name { get; set; }
}

public sealed class TestLibraryBugTrackerImportProfilesResponseViewModel
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; } = string.Empty;

    public List<TestLibraryBugTrackerImportProfileViewModel> Profiles { get; set; } =
        new List<TestLibraryBugTrackerImportProfileViewModel>();
}
