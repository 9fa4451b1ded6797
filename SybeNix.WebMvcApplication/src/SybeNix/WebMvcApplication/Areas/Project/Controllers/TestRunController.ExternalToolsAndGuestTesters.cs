/*
 * Serves the server side of running an external tool through a local bridge during a test run,
 * plus the guest tester management page. ExecuteExternalTool checks the request, access and the
 * stored tool configuration, but runs nothing itself. It answers with an "local_bridge_execute"
 * payload carrying the action id, context values and, when needed, an artifact upload URL with a
 * ticket, so the client can run the tool locally. CompleteExternalTool takes the client's report
 * of that run, checks it against the same stored configuration, then maps success or failure to a
 * test result, appends HTML-encoded output to the result remarks and records the exit code as an
 * attribute. ValidateExternalToolCompletionManifest resolves the test result that
 * ApplyExternalToolCompletionManifest later takes as input, so validation comes first.
 * GuestTesters renders invitation management only over secure transport and never for shared demo
 * visitors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.RuntimeClientServerShared.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestRunController : ProjectMvcBaseController
{
    /// <summary>
    /// Most rejections here come back as JSON with success=false and the same generic failure
    /// message. Only an unresolvable result name, and the project, user and test run lookups,
    /// answer differently.
    /// </summary>
    [HttpPost("external-tool/complete")]
    [Produces("application/json")]
    public async Task<IActionResult> CompleteExternalTool(
        [FromBody] CompleteExternalToolRequest request)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            // Checks only the shape of the request, before any project or test run is loaded.
            if (!IsValidProcessResult(request))
            {
                return Json(new { success = false, message = WebUiRes.UiExternalProgramExecutionFailed_Manual });
            }

            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            var testRun = project.TestRunManager.GetTestRunByID(request.TestRunId);
            if (testRun == null)
            {
                return TestRunNotFound(request.TestRunId);
            }

            // All reads and writes happen inside this callback, and whatever
            // AuthorizeContinuableTestRunUpdateAccess returns is sent back as the response.
            var authorizationResult = await AuthorizeContinuableTestRunUpdateAccess(project, user, testRun, async () =>
            {
                // request.TestCaseId is matched against the planned variant's ID, the value
                // ExecuteExternalTool sends as plannedTestCaseVariantId, not against the test case
                // ID.
                var runCase = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                    .FirstOrDefault(x => x.ID == request.TestCaseId);
                var testCase = runCase?.TestCaseVariant?.TestCase;
                var resultItem = runCase?.ResultItem;
                // Re-applies the gate from ExecuteExternalTool, because this request arrives on
                // its own and nothing ties it to an earlier execute call.
                if (runCase == null ||
                    !project.Settings.EnableExternalToolCallingDuringTestRuns ||
                    testCase == null ||
                    testCase.IsQuick ||
                    resultItem == null)
                {
                    return Json(new
                    {
                        success = false,
                        message = WebUiRes.UiExternalProgramExecutionFailed_Manual,
                    });
                }

                var call = new ExternalToolCallManager(project).GetExternalToolCallByTestCase(testCase);
                // Parse is given the stored startup code, which may be null when the test case has
                // no call. Any status other than Valid is rejected below.
                var parseResult = LocalBridgeExternalToolConfiguration.Parse(call?.StartupCode);
                var configuration = parseResult.Configuration;
                // The reported action id must match the configured one, ignoring case. For
                // example, a configured "Build" accepts "build" but rejects "Deploy".
                if (parseResult.Status != LocalBridgeExternalToolParseStatus.Valid ||
                    configuration == null ||
                    !string.Equals(configuration.ActionId, request.Result.ActionId, StringComparison.OrdinalIgnoreCase))
                {
                    return Json(new
                    {
                        success = false,
                        message = WebUiRes.UiExternalProgramExecutionFailed_Manual,
                    });
                }

                // Keeps manifest and configuration consistent. A manifest is refused when manifest
                // import is off. When import is on, a missing manifest is allowed only for a
                // timed-out run. Example: import on, TimedOut=false, HasCompletionManifest=false
                // is rejected.
                if ((request.Result.HasCompletionManifest &&
                     !configuration.Completion.ImportCompletionManifest) ||
                    (configuration.Completion.ImportCompletionManifest &&
                     !request.Result.TimedOut &&
                     !request.Result.HasCompletionManifest))
                {
                    return Json(new
                    {
                        success = false,
                        message = WebUiRes.UiExternalProgramExecutionFailed_Manual,
                    });
                }

                var completion = configuration.Completion;
                // When the manifest carries its own result, no result is mapped here. Otherwise
                // success selects SuccessResult and failure selects FailureResult. A timed-out run
                // is never successful (see IsValidProcessResult), so timeouts map to
                // FailureResult.
                var resultName = request.Result.CompletionManifestHasResult
                    ? null
                    : request.Result.WasSuccessful
                        ? completion.SuccessResult
                        : completion.FailureResult;
                // Matches Name or ShortName, ignoring case, and takes the first hit in
                // GetAllTestResults order. A blank configured name means the result is left
                // unchanged.
                var importedResult = string.IsNullOrWhiteSpace(resultName)
                    ? null
                    : project.TestResultManager.GetAllTestResults()
                        .FirstOrDefault(x =>
                            string.Equals(x.Name, resultName, StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(x.ShortName, resultName, StringComparison.OrdinalIgnoreCase));
                // A configured name with no matching result fails with a message that names it.
                // Nothing has been written yet at this point, so the result item is left
                // untouched.
                if (!string.IsNullOrWhiteSpace(resultName) && importedResult == null)
                {
                    return Json(new
                    {
                        success = false,
                        message = string.Format(CultureInfo.CurrentUICulture, WebUiRes.UiLocalBridgeExternalToolResultNotFound_Manual, resultName),
                    });
                }

                var resultChanged = false;
                if (importedResult != null)
                {
                    resultItem.TestResultID = importedResult.ID;
                    resultChanged = true;
                }

                var remarks = CreateExternalToolRemarks(configuration.ActionId, completion, request.Result);
                if (!string.IsNullOrEmpty(remarks))
                {
                    // Output is appended to the existing description, never replacing it. A null
                    // description counts as empty.
                    resultItem.DescriptionRaw = (resultItem.DescriptionRaw ?? string.Empty) + remarks;
                    resultChanged = true;
                }

                // One Store call persists both the result change and the remarks, and only when at
                // least one of them changed.
                if (resultChanged)
                {
                    resultItem.Store();
                }

                // A new attribute is created on every completion. Nothing here looks for an
                // existing attribute with the same name. The value is the exit code in invariant
                // culture, e.g. "-1".
                if (!string.IsNullOrWhiteSpace(completion.ExitCodeAttribute))
                {
                    var attribute = project.AttributeManager.CreateNewAttribute();
                    attribute.Parent = resultItem;
                    attribute.Name = completion.ExitCodeAttribute.Trim();
                    attribute.Value = request.Result.ExitCode.ToString(CultureInfo.InvariantCulture);
                    attribute.Store();
                }

                // Only gives the async lambda an await. It completes at once.
                await Task.CompletedTask;
                return Json(new
                {
                    success = true,
                    message = WebUiRes.UiExternalProgramExecuted_Manual,
                    reload = true,
                });
            });

            return authorizationResult;
        });
    }

    /// <summary>
    /// Null-safe: a null request or a null Result returns false before any member is read. Output
    /// and Error must be non-null but may be empty. The duration is bounded in milliseconds, and
    /// the last two lines enforce two implications: a manifest result needs a manifest, and a
    /// timeout cannot be successful.
    /// </summary>
    private static bool IsValidProcessResult(CompleteExternalToolRequest request)
    {
        var result = request?.Result;
        return request != null &&
               request.TestRunId > 0 &&
               request.TestCaseId > 0 &&
               result != null &&
               !string.IsNullOrEmpty(result.ActionId) &&
               result.ActionId.Length <= 64 &&
               !result.ActionId.Contains('\0') &&
               result.Output != null &&
               result.Output.Length <= MaximumExternalToolOutputLength &&
               result.Error != null &&
               result.Error.Length <= MaximumExternalToolOutputLength &&
               result.DurationMilliseconds >= 0 &&
               result.DurationMilliseconds <= 3_700_000 &&
               result.ArtifactCount >= 0 &&
               result.ArtifactCount <= MaximumExternalToolArtifactCount &&
               (!result.CompletionManifestHasResult || result.HasCompletionManifest) &&
               (!result.TimedOut || !result.WasSuccessful);
    }

    /// <summary>
    /// Output section first, then error. Returns an empty string when both are disabled or empty,
    /// which CompleteExternalTool treats as nothing to append.
    /// </summary>
    private static string CreateExternalToolRemarks(
        string actionId,
        LocalBridgeExternalToolCompletion completion,
        ExecuteExternalToolBridgeResult result)
    {
        var builder = new StringBuilder();
        AppendExternalToolRemark(builder, actionId, "output", completion.AppendOutputToRemarks, result.Output);
        AppendExternalToolRemark(builder, actionId, "error", completion.AppendErrorToRemarks, result.Error);
        return builder.ToString();
    }

    private static void AppendExternalToolRemark(
        StringBuilder builder,
        string actionId,
        string stream,
        bool enabled,
        string value)
    {
        // Disabled streams and empty streams add nothing, so no empty heading is produced.
        if (!enabled || string.IsNullOrEmpty(value))
        {
            return;
        }

        // The description holds HTML, so both the action id and the stream text are encoded, e.g.
        // output "a<b" becomes "a&lt;b" inside the pre block. The stream name is a fixed literal
        // and is not encoded.
        builder
            .Append("<p><strong>Local Bridge ")
            .Append(stream)
            .Append(" (")
            .Append(WebUtility.HtmlEncode(actionId))
            .Append(")</strong></p><pre>")
            .Append(WebUtility.HtmlEncode(value))
            .Append("</pre>");
    }

    /// <summary>
    /// Every JSON response built in this action carries success=false. The normal outcome is the
    /// "local_bridge_execute" error code, which hands the actual run to the client.
    /// </summary>
    [HttpPost("external-tool/execute")]
    [Produces("application/json")]
    public async Task<IActionResult> ExecuteExternalTool(
        [FromBody] ExecuteExternalToolRequest request)
    {
        return await DoCallExceptionWrapped(async () =>
        {
            // Ids must be positive. Zero or negative ids are rejected before any project access.
            if (request == null || request.TestRunId <= 0 || request.TestCaseId <= 0)
            {
                return Json(new { success = false, message = WebUiRes.UiInvalidId_4D1CE6D5 });
            }

            var project = this.GetCurrentProject();
            if (project == null)
            {
                return ProjectNotFound();
            }

            var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
            if (user == null)
            {
                return UserNotFound();
            }

            var testRun = project.TestRunManager.GetTestRunByID(request.TestRunId);
            if (testRun == null)
            {
                return TestRunNotFound(request.TestRunId);
            }

            var authorizationResult = await AuthorizeContinuableTestRunUpdateAccess(project, user, testRun, async () =>
            {
                var testRunCase = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                    .FirstOrDefault(x => x.ID == request.TestCaseId);
                if (testRunCase == null)
                {
                    return Json(new { success = false, message = WebUiRes.UiInvalidId_4D1CE6D5 });
                }

                // The prerequisite check is made only here. CompleteExternalTool does not repeat
                // it.
                var prerequisiteAssessment = TestPrerequisiteEvaluator.Evaluate(testRunCase);
                if (prerequisiteAssessment.IsBlocked)
                {
                    return Json(new { success = false, message = prerequisiteAssessment.Message });
                }

                var testCase = testRunCase.TestCaseVariant?.TestCase;
                var resultItem = testRunCase.ResultItem;
                // A missing result item gets its own message asking the user to save first. The
                // other failed conditions share the "not enabled" message.
                if (!project.Settings.EnableExternalToolCallingDuringTestRuns ||
                    testCase == null ||
                    testCase.IsQuick ||
                    resultItem == null)
                {
                    return Json(new
                    {
                        success = false,
                        message = resultItem == null
                            ? WebUiRes.UiSaveTheCurrentTestCaseBeforeRunningExternalProgram_Manual
                            : WebUiRes.UiExternalToolsAreNotEnabledForThisTest_0C722B2D,
                    });
                }

                var call = new ExternalToolCallManager(project).GetExternalToolCallByTestCase(testCase);
                if (string.IsNullOrWhiteSpace(call?.StartupCode))
                {
                    return Json(new
                    {
                        success = false,
                        message = WebUiRes.UiExternalToolsAreNotEnabledForThisTest_0C722B2D,
                    });
                }

                // Legacy and Invalid configurations get distinct error codes so the client can
                // tell migration apart from a broken configuration.
                var parseResult = LocalBridgeExternalToolConfiguration.Parse(call.StartupCode);
                if (parseResult.Status == LocalBridgeExternalToolParseStatus.Legacy)
                {
                    return Json(new
                    {
                        success = false,
                        errorCode = "local_bridge_legacy_migration_required",
                        message = WebUiRes.UiLocalBridgeLegacyExternalToolRequiresMigration_Manual,
                    });
                }

                if (parseResult.Status == LocalBridgeExternalToolParseStatus.Invalid)
                {
                    return Json(new
                    {
                        success = false,
                        errorCode = "local_bridge_configuration_invalid",
                        message = WebUiRes.UiLocalBridgeExternalToolConfigurationInvalid_Manual,
                    });
                }

                var completion = parseResult.Configuration.Completion;
                object artifactUpload = null;
                // An upload target is prepared only when artifacts or a manifest will be imported.
                // Otherwise artifactUpload stays null in the response.
                if (completion.ImportArtifacts || completion.ImportCompletionManifest)
                {
                    // Built as an absolute URL from the current request's scheme and host, so the
                    // client receives a full address rather than a relative path.
                    var uploadUrl = Url.Action(
                        nameof(UploadExternalToolArtifacts),
                        Cnh.Cn(nameof(TestRunController)),
                        new { area = "Project" },
                        Request.Scheme,
                        Request.Host.Value);
                    // If no route resolves, the action fails before any ticket is issued.
                    if (string.IsNullOrWhiteSpace(uploadUrl))
                    {
                        return Json(new
                        {
                            success = false,
                            message = WebUiRes.UiExternalProgramExecutionFailed_Manual,
                        });
                    }

                    // The ticket is issued for this project, user, test run, planned variant,
                    // result item and action id. Whatever Issue returns is passed to the client
                    // unchanged.
                    var ticket = LocalBridgeArtifactTickets.Issue(new LocalBridgeArtifactTicket(
                        project,
                        user.ID,
                        testRun.ID,
                        testRunCase.ID,
                        resultItem.ID,
                        parseResult.Configuration.ActionId));
                    artifactUpload = new
                    {
                        url = uploadUrl,
                        ticket,
                    };
                }

                await Task.CompletedTask;

                // cancellable is true only when the script is cancellable and the program is
                // killed on cancel. In context, ids are invariant-culture strings and null names
                // become empty strings.
                return Json(new
                {
                    success = false,
                    errorCode = "local_bridge_execute",
                    actionId = parseResult.Configuration.ActionId,
                    cancellable = call.ScriptIsCancellable && call.KillExternalProgramOnCancel,
                    artifactUpload,
                    importArtifacts = completion.ImportArtifacts,
                    importCompletionManifest = completion.ImportCompletionManifest,
                    context = new Dictionary<string, string>
                    {
                        ["projectUniqueId"] = project.UniqueIDAsString,
                        ["projectName"] = project.Name ?? string.Empty,
                        ["testRunId"] = testRun.ID.ToString(CultureInfo.InvariantCulture),
                        ["testRunName"] = testRun.Name ?? string.Empty,
                        ["testCaseId"] = testCase.ID.ToString(CultureInfo.InvariantCulture),
                        ["testCaseName"] = testCase.Title ?? string.Empty,
                        ["plannedTestCaseVariantId"] = testRunCase.ID.ToString(CultureInfo.InvariantCulture),
                        ["resultItemId"] = resultItem.ID.ToString(CultureInfo.InvariantCulture),
                        ["userId"] = user.ID.ToString(CultureInfo.InvariantCulture),
                        ["userName"] = user.NameIntelli ?? string.Empty,
                    },
                    message = WebUiRes.UiLocalBridgeRequiredForExternalTool_Manual,
                });
            });

            return authorizationResult;
        });
    }

    /// <summary>
    /// Returns null when the manifest is acceptable, otherwise a BadRequest result. testResult is
    /// set only when the manifest names a result that resolves. A null manifest passes with a null
    /// testResult. Attributes are not checked here.
    /// </summary>
    private IActionResult ValidateExternalToolCompletionManifest(
        Runtime.Code.BusinessLogic.Projects.Project project,
        LocalBridgeExternalToolCompletionManifest manifest,
        out Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResult testResult)
    {
        testResult = null;
        if (manifest == null)
        {
            return null;
        }

        // Uses the same Name-or-ShortName, case-insensitive lookup as CompleteExternalTool. An
        // unknown name rejects the whole manifest.
        if (!string.IsNullOrWhiteSpace(manifest.Result))
        {
            testResult = project.TestResultManager.GetAllTestResults()
                .FirstOrDefault(item =>
                    string.Equals(item.Name, manifest.Result, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.ShortName, manifest.Result, StringComparison.OrdinalIgnoreCase));
            if (testResult == null)
            {
                return BadRequest();
            }
        }

        // Any linked attachment rejects the manifest when the project does not allow attachment
        // linking.
        if (manifest.LinkedAttachments.Length > 0 && !project.Settings.AllowAttachmentLinking)
        {
            return BadRequest();
        }

        foreach (var linked in manifest.LinkedAttachments)
        {
            // Stops at the first file name that fails validation and returns that reason as the
            // response body.
            if (!Code.BusinessLogic.Attachments.WebAttachmentUploadValidator
                .TryValidateFileName(project, linked.FileName, out var ignoredReason))
            {
                return BadRequest(ignoredReason);
            }
        }

        return null;
    }

    /// <summary>
    /// Expects a manifest already passed through ValidateExternalToolCompletionManifest, with
    /// testResult as that method resolved it. Result and remarks are stored together first, then
    /// each attribute and each linked file is stored on its own.
    /// </summary>
    private static void ApplyExternalToolCompletionManifest(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem resultItem,
        string actionId,
        LocalBridgeExternalToolCompletionManifest manifest,
        Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResult testResult)
    {
        if (manifest == null)
        {
            return;
        }

        var resultChanged = false;
        if (testResult != null)
        {
            resultItem.TestResultID = testResult.ID;
            resultChanged = true;
        }

        if (!string.IsNullOrEmpty(manifest.Remarks))
        {
            // The manifest remarks are appended after any existing description, under their own
            // encoded "completion" heading.
            resultItem.DescriptionRaw = (resultItem.DescriptionRaw ?? string.Empty) +
                                        CreateCompletionManifestRemarks(actionId, manifest.Remarks);
            resultChanged = true;
        }

        if (resultChanged)
        {
            resultItem.Store();
        }

        // Each manifest attribute becomes a new attribute on the result item, so a repeated name
        // produces a second attribute.
        foreach (var imported in manifest.Attributes)
        {
            var attribute = project.AttributeManager.CreateNewAttribute();
            attribute.Parent = resultItem;
            attribute.Name = imported.Name;
            attribute.Value = imported.Value;
            attribute.Store();
        }

        foreach (var linked in manifest.LinkedAttachments)
        {
            // The file is imported from its FilePath, and the display name is then set from
            // FileName, which is the name the validator checked.
            var attachment = project.AttachmentManager.ImportFile(
                new FileInfo(linked.FilePath),
                true,
                resultItem,
                user);
            attachment.UserReadableName = linked.FileName;
            attachment.Store();
        }
    }

    /// <summary>
    /// Same encoded heading-plus-pre layout as AppendExternalToolRemark, so manifest remarks appear
    /// alongside tool output in the same form.
    /// </summary>
    private static string CreateCompletionManifestRemarks(string actionId, string remarks)
    {
        var builder = new StringBuilder();
        builder
            .Append("<p><strong>Local Bridge completion (")
            .Append(WebUtility.HtmlEncode(actionId))
            .Append(")</strong></p><pre>")
            .Append(WebUtility.HtmlEncode(remarks))
            .Append("</pre>");
        return builder.ToString();
    }


    /// <summary>
    /// Marked no-store so that invitation management pages are not cached.
    /// </summary>
    [HttpGet("guest-testers/{id:int}")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public async Task<IActionResult> GuestTesters(int id, [FromServices] WebMvcApplication.Code.GuestTesting.GuestTesterInvitations invitations, Guid? snapshotId = null)
    {
        // Shared demo visitors and requests without secure transport are refused before any
        // project data is read.
        var isPublicDemoVisitor = await WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(HttpContext);
        if (isPublicDemoVisitor || !WebMvcApplication.Code.Services.AcceptanceInvitationSession.IsSecureTransport(Request))
        {
            return HttpForbiddenResult();
        }

        var project = this.GetCurrentProject();
        if (project == null)
        {
            return ProjectNotFound();
        }

        var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
            return UserNotFound();
        }

        // Only access denials and pending schema upgrades become a forbidden response, logged at
        // information level. Any other exception propagates.
        try
        {
            return View("GuestTesters", invitations.ReadManagement(project, user, id, snapshotId));
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException or Runtime.Code.BusinessLogic.Projects.Upgrading.ProjectSchemaUpgradeRequiredException)
        {
            HttpContext.RequestServices.GetRequiredService<ILogger<TestRunController>>()
                .LogInformation(exception, "Guest tester management was unavailable.");
            return HttpForbiddenResult();
        }
    }
}
