/*
 * Applies a batch of one to eight edits to one test case as a single versioned change, and holds
 * the static services, serializer settings, name lists and request types used across the partial
 * controller. SaveVersionedCase checks the request shape, then loads the project, the user and the
 * test case, and checks edit rights. It then opens a request scope and a version change keyed on
 * the expected head revision and operation id. Each operation's target id is checked against the
 * case or its variants, and the operation is sent through ExecuteVersionedCaseOperation to an
 * existing per-action save method. Complete is called only after every operation returns a
 * successful JSON result.
 */
#nullable enable
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

#pragma warning disable CA1848
#pragma warning disable ZetaGuards_S1067
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/test-library")]
[ExperimentalWebArea("test-library")]
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    /// <summary>
    /// Returns JSON with the new edit revision id and every operation's result object, or the first
    /// failing operation's own result.
    /// </summary>
    [HttpPost("case/save-versioned")]
    [ValidateAntiForgeryToken]
    public IActionResult SaveVersionedCase([FromBody] VersionedCaseSaveRequest request) =>
        DoCallExceptionWrapped(() =>
        {
            // Rejects the whole batch with 400 before any lookup unless all of these hold: the id
            // is positive, a head is given, OperationID parses as a Guid, there are 1 to 8
            // operations, and each operation has a payload and a non-blank action.
            if (request == null
                || request.TestCaseID <= 0
                || request.ExpectedHead == null
                || Guid.TryParse(request.OperationID, out var operationId) == false
                || request.Operations == null
                || request.Operations.Length < 1
                || request.Operations.Length > 8
                || request.Operations.Any(operation => operation == null || operation.Payload == null || string.IsNullOrWhiteSpace(operation.Action)))
            {
                return BadRequest();
            }

            // The lookups run in a fixed order, and each one returns its own not-found result, so
            // a missing project is reported before a missing user or test case.
            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (currentUser == null)
            {
                return UserNotFound();
            }

            var testCase = project.TestCaseManager.GetTestCaseByID(request.TestCaseID);
            if (testCase == null)
            {
                return TestCaseNotFound(request.TestCaseID);
            }

            // Quick test cases are refused with a plain 400 before rights are checked, so a user
            // without edit rights still gets 400 rather than forbidden for them.
            if (testCase.IsQuick)
            {
                return BadRequest();
            }
            // A single CanEditBasics check covers every action in the batch, including attributes,
            // external tool and bug tracker operations.
            if (!CanEditBasics(project, currentUser, testCase))
            {
                return HttpForbiddenResult();
            }

            try
            {
                // Both scopes are disposed when the try block exits, on success or on any return
                // or exception, with versionScope disposed before requestScope. The original
                // OperationID string is passed on, not the parsed Guid.
                using var requestScope = new ProjectRequestOperationScope(HttpContext, project, currentUser.ID);
                using var versionScope = TestCaseVersionService.BeginChange(
                    testCase,
                    currentUser,
                    request.ExpectedHead,
                    request.OperationID);

                // Holds each successful operation's JSON result, in request order, for the
                // ChangedItems array of the response.
                var changedItems = new List<JObject>();
                foreach (var operation in request.Operations)
                {
                    var payload = operation.Payload;
                    // ItemKind may be missing, null or a string. Any other token type, such as the
                    // number 3, rejects the batch. Returning here skips Complete even if earlier
                    // operations already ran.
                    var itemKindToken = payload["ItemKind"];
                    if (itemKindToken != null
                        && itemKindToken.Type != JTokenType.String
                        && itemKindToken.Type != JTokenType.Null)
                    {
                        return BadRequest();
                    }

                    // The explicit string cast turns both a missing key and a JSON null into C#
                    // null.
                    var itemKind = (string?)payload["ItemKind"];
                    // TestCaseId wins over Id. A TestCaseId key holding JSON null is a Null token,
                    // not C# null, so Id is not used and the check fails. TryParse also rejects
                    // integer tokens outside int range, such as 3000000000.
                    var idToken = payload["TestCaseId"] ?? payload["Id"];
                    if (idToken?.Type != JTokenType.Integer || !int.TryParse(idToken.ToString(), out var itemId))
                    {
                        return BadRequest();
                    }

                    // With ItemKind "case-variant" the id must belong to one of this case's
                    // variants. Otherwise the id must equal the case id and ItemKind must be null
                    // or "case". For case 42, {"Id":42,"ItemKind":"case"} passes, and
                    // {"Id":42,"ItemKind":"unit"} fails.
                    var targetsVariant = itemKind == "case-variant"
                        ? testCase.Variants.Any(variant => variant.ID == itemId)
                        : itemId == testCase.ID && (itemKind == null || itemKind == "case");
                    if (!targetsVariant)
                    {
                        return BadRequest();
                    }

                    // A result that is not JSON, such as a 400 or forbidden result from the
                    // action, or a JSON result with a null value, is returned unchanged and ends
                    // the batch without Complete.
                    var result = ExecuteVersionedCaseOperation(operation);
                    if (result is not JsonResult jsonResult || jsonResult.Value == null)
                    {
                        return result;
                    }

                    // The result value, usually an anonymous object, is read back as a JObject. A
                    // missing, null or false IsSuccess stops the batch and returns that result as
                    // the response.
                    var resultObject = JObject.FromObject(jsonResult.Value);
                    if ((bool?)resultObject["IsSuccess"] != true)
                    {
                        return result;
                    }

                    changedItems.Add(resultObject);
                }

                // Reached only after every operation succeeded. If the scope produced no revision,
                // the response echoes ExpectedHead as EditRevisionId.
                versionScope.Complete();
                return Json(new
                {
                    IsSuccess = true,
                    EditRevisionId = versionScope.Revision?.ID ?? request.ExpectedHead,
                    ChangedItems = changedItems,
                });
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                // Covers Newtonsoft errors raised anywhere in the try block, including payload
                // conversion in ExecuteVersionedCaseOperation and JObject.FromObject. They are
                // logged and answered with 400.
                Logger.LogWarning(ex, "Invalid versioned test case operation payload");
                return BadRequest();
            }
            catch (TestCaseVersionException ex)
            {
                // Any TestCaseVersionException from the try block, including one from BeginChange,
                // is logged with its Code and answered with the localized conflict message as a
                // JSON error.
                Logger.LogWarning(ex, "Versioned test case save rejected: {Code}", ex.Code);
                return JsonError(WebEditLocalization.Conflict);
            }
        });

    /// <summary>
    /// Converts the payload to the request type of the named action and calls that save action
    /// directly. Action names are matched exactly and case-sensitively, and an unknown action gives
    /// 400. Conversion errors propagate to the caller's JsonException handler.
    /// </summary>
    private IActionResult ExecuteVersionedCaseOperation(VersionedCaseSaveOperation operation)
    {
        return operation.Action switch
        {
            "basics" => SaveBasics(operation.Payload.ToObject<TestLibraryItemSaveBasicsRequest>()),
            "attributes" => SaveDynamicAttributes(operation.Payload.ToObject<TestLibraryDynamicAttributesSaveRequest>()),
            "object-attributes" => SaveObjectAttributes(operation.Payload.ToObject<TestLibraryObjectAttributesSaveRequest>()),
            "variant-texts" => SaveCaseVariantTexts(operation.Payload.ToObject<TestLibraryCaseVariantTextsSaveRequest>()),
            "external-tool" => SaveExternalTool(operation.Payload.ToObject<TestLibraryExternalToolSaveRequest>()),
            "bugtracker" => SaveBugTrackerConfiguration(operation.Payload.ToObject<TestLibraryBugTrackerConfigurationSaveRequest>()),
            _ => BadRequest(),
        };
    }

    /// <summary>
    /// Created once per type and shared by all controller instances and concurrent requests.
    /// </summary>
    private static readonly
        TestLibraryAttachmentService AttachmentMutationService = new TestLibraryAttachmentService();

    private static readonly
        TestLibraryAttributeService AttributeService = new TestLibraryAttributeService();

    /// <summary>
    /// System.Text.Json options that match bug tracker sync option property names regardless of
    /// case.
    /// </summary>
    private static readonly JsonSerializerOptions BugTrackerImportSyncJsonSerializerOptions = new()
    {
        PropertyNameCaseInsensitive = true
    };

    /// <summary>
    /// Source field names that an import may use to find the assignee of an issue.
    /// </summary>
    private static readonly string[] BugTrackerAssignedToSourceFieldNames =
    [
        "Assigned To",
        "AssignedTo",
        "Assigned",
        "Assignee",
        "Owner",
        "Bugzilla-AssignedTo",
        "Trac-Owner",
        "Jira-Assignee",
        "Redmine-AssignedTo",
        "RequestTracker-Owner"
    ];

    /// <summary>
    /// Macro names offered as import sources during bug tracker imports, alongside the issue
    /// fields.
    /// </summary>
    private static readonly string[] BugTrackerImportSourceMacroNames =
    [
        "BugTrackerImporter.RunningRowIndex",
        "BugTrackerImporter.RunningColumnIndex",
        "BugTrackerImporter.SybeNixProjectName",
        "BugTrackerImporter.BugTrackerProjectName",
        "BugTrackerImporter.BugTrackerProjectID",
        "BugTrackerImporter.ImportInformation"
    ];

    /// <summary>
    /// Writes bug tracker import profiles as indented JSON.
    /// </summary>
    private static readonly JsonSerializerOptions BugTrackerImportProfilesJsonSerializerOptions = new()
    {
        WriteIndented = true
    };

    /// <summary>
    /// Newtonsoft settings that write property names in camelCase for bulk responses.
    /// </summary>
    private static readonly JsonSerializerSettings BulkJsonSettings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver()
    };

    /// <summary>
    /// Shared service instance, created once like the other static services.
    /// </summary>
    private static readonly TestCaseDependencyService DependencyService = new TestCaseDependencyService();

    private static readonly
        TestLibraryBasicsService TestLibraryBasicsService = new TestLibraryBasicsService();

    /// <summary>
    /// Action names built with nameof, so renaming a method keeps the set in step. The set uses the
    /// default string comparer, which is ordinal and case-sensitive.
    /// </summary>
    private static readonly
        HashSet<string>
        LibraryEditorActions = new()
        {
            nameof(SaveBasics),
            nameof(SaveVersionedCase),
            nameof(SaveDynamicAttributes),
            nameof(SaveObjectAttributes),
            nameof(SaveCaseVariantTexts),
            nameof(SaveQuickRows),
            nameof(SaveUnitDefaults),
            nameof(ResetUnitQuickStyleDefaults),
            nameof(SaveExternalTool),
            nameof(SaveBugTrackerConfiguration),
            nameof(SaveCaseVariants),
            nameof(ApplyCaseVariantPreset),
            nameof(SetPrimaryVariant),
        };

    /// <summary>
    /// Writes Excel import profiles as indented JSON.
    /// </summary>
    private static readonly JsonSerializerOptions ExcelImportProfilesJsonSerializerOptions = new()
    {
        WriteIndented = true
    };

    /// <summary>
    /// Macro names offered as import sources during Excel imports.
    /// </summary>
    private static readonly string[] ExcelImportSourceMacroNames =
    [
        "ExcelImporter.SourceFileName",
        "ExcelImporter.SourceFilePath",
        "ExcelImporter.SourceFolderPath",
        "ExcelImporter.WorkbookOrRangeName",
        "ExcelImporter.RunningRowIndex",
        "ExcelImporter.RunningColumnIndex"
    ];

    /// <summary>
    /// Builds the canonical column metadata for the universal export designer.
    /// </summary>
    private static readonly TestLibraryUniversalExportColumnDefinition[] TestLibraryUniversalExportColumnDefinitions =
    [
        new("TestUnitTitle", "UiTestLibraryExportColumnTestUnitTitle_Manual", "TestUnit_Title", "TestUnit_Title"),
        new("TestUnitDescription", "UiTestLibraryExportColumnTestUnitDescription_Manual", "TestUnit_DescriptionFull", "TestUnit_DescriptionFullHtml", Html: true),
        new("TestCaseHierarchy", "UiTestLibraryExportColumnTestCaseHierarchy_Manual", "TestCase_Path", "TestCase_Path"),
        new("TestCaseTitle", "UiTestLibraryExportColumnTestCaseTitle_Manual", "TestCase_Title", "TestCase_Title"),
        new("TestCaseDescription", "UiTestLibraryExportColumnTestCaseDescription_Manual", "TestCase_DescriptionFull", "TestCase_DescriptionFullHtml", Html: true),
        new("TestCaseDateModified", "UiTestLibraryExportColumnTestCaseDateModified_Manual", "TestVariant_DateModified", "TestVariant_DateModified"),
        new("TestCasePrerequisites", "UiTestLibraryExportColumnTestCasePrerequisites_Manual", "TestVariant_PrerequisitesFull", "TestVariant_PrerequisitesFullHtml", Html: true),
        new("TestCaseTestSteps", "UiTestLibraryExportColumnTestCaseTestSteps_Manual", "TestVariant_TestStepsFull", "TestVariant_TestStepsFullHtml", Html: true),
        new("TestCaseExpectedResults", "UiTestLibraryExportColumnTestCaseExpectedResults_Manual", "TestVariant_ExpectedResultsFull", "TestVariant_ExpectedResultsFullHtml", Html: true),
        new("TestCaseVariantTitle", "UiTestLibraryExportColumnTestCaseVariantTitle_Manual", "TestVariant_Title", "TestVariant_Title"),
        new("TestCaseID", "UiTestLibraryExportColumnTestCaseID_Manual", "TestCase_ID", "TestCase_ID"),
        new("Attributes", "UiTestLibraryExportColumnAttributes_Manual", null, null, Attribute: true),
        new("QuickRows", "UiTestLibraryExportColumnQuickRows_Manual", null, null, QuickRow: true),
        new("TestCaseUserCreated", "UiTestLibraryExportColumnTestCaseUserCreated_Manual", "TestVariant_UserCreated", "TestVariant_UserCreated"),
        new("TestCaseUserModified", "UiTestLibraryExportColumnTestCaseUserModified_Manual", "TestVariant_UserModified", "TestVariant_UserModified"),
        new("ReqChapterID", "UiTestLibraryExportColumnReqChapterID_Manual", "ReqChapter_ID", "ReqChapter_ID"),
        new("ReviewState", "UiTestLibraryExportColumnReviewState_Manual", "Review_EditState", "Review_EditState"),
        new("ReviewUserGroup", "UiTestLibraryExportColumnReviewUserGroup_Manual", "Review_UserGroup", "Review_UserGroup")
    ];

    /// <summary>
    /// Shared service instance used by project import actions.
    /// </summary>
    private static readonly
        TestLibraryProjectImportService ProjectImportService = new TestLibraryProjectImportService();

    /// <summary>
    /// Writes project import profiles as indented JSON.
    /// </summary>
    private static readonly JsonSerializerOptions ProjectImportProfilesJsonSerializerOptions = new()
    {
        WriteIndented = true
    };

    /// <summary>
    /// Shared service instance used by requirement link actions.
    /// </summary>
    private static readonly
        TestLibraryRequirementLinkService RequirementLinkService = new TestLibraryRequirementLinkService();

    /// <summary>
    /// Shared service instance used by structure actions.
    /// </summary>
    private static readonly
        TestLibraryStructureService StructureService = new TestLibraryStructureService();

    /// <summary>
    /// Shared service instance used by variant actions.
    /// </summary>
    private static readonly
        TestLibraryVariantService VariantService = new TestLibraryVariantService();

    /// <summary>
    /// Shared service instance used by quick row actions.
    /// </summary>
    private static readonly
        TestLibraryQuickRowsService QuickRowsService = new TestLibraryQuickRowsService();

    /// <summary>
    /// Stores known versioned mutations that do not create an editRevisionId.
    /// </summary>
    private static readonly
        HashSet<string> VersionedImmediateActions = new()
        {
            nameof(UploadAttachment),
            nameof(UpdateAttachment),
            nameof(DeleteAttachment),
            nameof(DeleteSelectedAttachments),
            nameof(AddDependency),
            nameof(AddBulkDependencies),
            nameof(DeleteDependency),
            nameof(MoveDependency),
            nameof(SetDependencyRule),
            nameof(SaveCaseVariants),
            nameof(ApplyCaseVariantPreset),
            nameof(SetPrimaryVariant)
        };

    /// <summary>
    /// Sync options read with the case-insensitive settings above. The string defaults and the
    /// empty list keep these properties non-null when a key is missing.
    /// </summary>
    private sealed class BugTrackerImportSyncOptions
    {
        /// <summary>
        /// Empty by default, so nothing is prepended to imported test case names unless set.
        /// </summary>
        public string TestCaseNamePrefix { get; set; } = string.Empty;

        public string TestCaseNameSuffix { get; set; } = string.Empty;

        public bool ImportAttachments { get; set; }

        public bool CreateDynamicAttributeFields { get; set; }

        /// <summary>
        /// Empty by default, which leaves no source field chosen for quick groups.
        /// </summary>
        public string QuickGroupSourceField { get; set; } = string.Empty;

        public List<TestLibraryBugTrackerImportMappingRequest> Mappings { get; set; } = new();
    }

    /// <summary>
    /// Values used to resolve the import macros for one imported row.
    /// </summary>
    private sealed class BugTrackerImportSourceContext
    {
        public SybeNix.Runtime.Code.BusinessLogic.Projects.Project? Project { get; set; }

        public string ProjectName { get; set; } = string.Empty;

        public int BugTrackerProjectId { get; set; }

        public string BugTrackerProjectName { get; set; } = string.Empty;

        /// <summary>
        /// Row position of the current issue within the import.
        /// </summary>
        public int RowIndex { get; set; }
    }

    /// <summary>
    /// One mapping from a source field to a destination, with init-only settings for how the value
    /// is transformed before it is written.
    /// </summary>
    private sealed class BugTrackerImportMapping
    {
        public string Destination { get; init; } = string.Empty;

        public string SourceField { get; init; } = string.Empty;

        /// <summary>
        /// Null unless the mapping should create a new attribute field of this type.
        /// </summary>
        public AttributeStyleFieldType? NewAttributeFieldType { get; init; }

        public bool WantTrim { get; init; }

        public bool WantHtmlEncode { get; init; }

        public bool WantConvertLineBreaksToHtml { get; init; }

        public bool WantDetectUrls { get; init; }
    }

    /// <summary>
    /// Pairs the raw tracker issue, when one is available, with its view model and its row
    /// position.
    /// </summary>
    private sealed class BugTrackerImportIssueSource
    {
        public BugTrackerApi.Common.Objects.DorbevanIssue? SourceIssue { get; set; }

        public TestLibraryBugTrackerImportIssueViewModel Issue { get; set; } = new();

        public int RowIndex { get; set; }
    }

    /// <summary>
    /// Sync data for one imported issue: the tracker project, the row, the issue ids and key, and
    /// the options used.
    /// </summary>
    private sealed class BugTrackerImportSyncInformation
    {
        public int ProjectId { get; set; }

        public string ProjectName { get; set; } = string.Empty;

        public int RowIndex { get; set; }

        public string IssueId { get; set; } = string.Empty;

        /// <summary>
        /// Empty unless the issue has a second id.
        /// </summary>
        public string AlternativeIssueId { get; set; } = string.Empty;

        public string Key { get; set; } = string.Empty;

        public BugTrackerImportSyncOptions Options { get; set; } = new();
    }

    /// <summary>
    /// Represents one automation attachment draft request sent as a JSON body.
    /// </summary>
    /// <param name="TestCaseId">The library test case id.</param>
    /// <param name="VariantId">The selected test case variant id.</param>
    /// <param name="Framework">The optional automation framework.</param>
    /// <param name="Hints">Additional generator hints.</param>
    /// <param name="ClientRequestId">The client-side request id.</param>
    public sealed record AutomationDraftRequest(
        int TestCaseId,
        int VariantId,
        string Framework,
        string Hints,
        Guid ClientRequestId);

    /// <summary>
    /// Represents a request for the prepared automation draft file.
    /// </summary>
    /// <param name="SaveToken">The save token of the prepared draft.</param>
    public sealed record AutomationDraftAttachmentRequest(string SaveToken);

    /// <summary>
    /// Represents one client job lookup request.
    /// </summary>
    /// <param name="JobId">The job id.</param>
    public sealed record LibraryBulkJobRequest(Guid JobId);
}
#pragma warning restore CA1848
#pragma warning restore ZetaGuards_S1067
