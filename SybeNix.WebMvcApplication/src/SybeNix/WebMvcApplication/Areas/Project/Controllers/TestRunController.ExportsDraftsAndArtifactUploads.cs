/*
 * Serves the test run details exports, the draft data for the run view, and file or manifest
 * uploads from external tools that authenticate with a bearer ticket. The two export actions
 * resolve the project, user and test run in that order. They authorize Read access on the run
 * before building CSV, XLSX or zip content. The draft helpers tie a scope to the signed-in session
 * and user; the run view stores that scope and a revision in ViewData, and a later post checks its
 * revision against the scope. The upload action takes a ticket from the header and checks it
 * against the run, result item and tool configuration. It then limits the form, stages the files
 * in a temporary directory, validates them, imports them, applies any completion manifest and
 * deletes the directory.
 */
using System.Data;
using System.Globalization;
using System.Net.Mime;
using DevExpress.XtraPrinting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeClientServerShared.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;


namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class TestRunController : ProjectMvcBaseController
    {
        /// <summary>
        /// Cleans up and trims the predefined environment names, drops blank ones and removes
        /// duplicates ignoring case, keeping the first spelling seen. The run's current environment
        /// is then added if it is missing. For example, predefined "Win", "win " and "" give
        /// ["Win"], and a run on "Linux" then gives ["Win", "Linux"].
        /// </summary>
        private static string[] GetDetailsEditEnvironmentNames(Project project, TestRun testRun)
        {
            List<string> environmentNames = new();

            foreach (PredefinedTestEnvironment predefinedEnvironment in project.TestEnvironmentManager.GetAllPredefinedEnvironments())
            {
                // CleanupName may yield null; the null-conditional Trim keeps it null, and the
                // blank check below skips it.
                string environmentName = TestEnvironment.CleanupName(predefinedEnvironment.Name)?.Trim();
                if (string.IsNullOrWhiteSpace(environmentName))
                {
                    continue;
                }

                if (environmentNames.Any(existing => string.Equals(existing, environmentName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                environmentNames.Add(environmentName);
            }

            // A run whose environment is not among the predefined ones still gets its own name in
            // the list, so the form can show its current value.
            string currentEnvironmentName = testRun.TestEnvironment?.Name?.Trim();
            if (!string.IsNullOrWhiteSpace(currentEnvironmentName) &&
                environmentNames.All(name => !string.Equals(name, currentEnvironmentName, StringComparison.OrdinalIgnoreCase)))
            {
                environmentNames.Add(currentEnvironmentName);
            }

            return environmentNames.ToArray();
        }

        /// <summary>
        /// Blank input counts as a successful parse that yields DateTime.MinValue, so callers can
        /// treat an empty field as no date rather than as a parse error. Any other text is parsed
        /// with the invariant culture and tolerates extra whitespace. A value without zone
        /// information is read as local time.
        /// </summary>
        private static bool TryParseDetailsClientDate(string value, out DateTime result)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                result = DateTime.MinValue;
                return true;
            }

            return DateTime.TryParse(
                value,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AllowLeadingWhite |
                    DateTimeStyles.AllowTrailingWhite |
                    DateTimeStyles.AllowInnerWhite |
                    DateTimeStyles.AssumeLocal,
                out result);
        }

        /// <summary>
        /// The CSV and XLSX routes share one body and differ only in the format flag.
        /// </summary>
        [HttpGet("details/{id:int}/test-unit-progress/export")]
        public Task<IActionResult> ExportTestUnitProgress(int id)
        {
            return ExportTestUnitProgressFile(id, false);
        }

        [HttpGet("details/{id:int}/test-unit-progress/export/xlsx")]
        public Task<IActionResult> ExportTestUnitProgressExcel(int id)
        {
            return ExportTestUnitProgressFile(id, true);
        }

        /// <summary>
        /// Each missing project, user or run returns its own not-found result before authorization
        /// is attempted. The file is built only inside the Read-authorized callback.
        /// </summary>
        private async Task<IActionResult> ExportTestUnitProgressFile(int id, bool excel)
        {
            return await DoCallExceptionWrapped(async () =>
            {
                Project currentProject = this.GetCurrentProject();
                if (currentProject == null)
                    return ProjectNotFound();

                User currentUser = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                if (currentUser == null)
                    return UserNotFound();

                TestRun testRun = currentProject.TestRunManager.GetTestRunByID(id);
                if (testRun == null)
                    return TestRunNotFound(id);

                return await this.AuthorizeTestRunAccess(testRun, Operations.Read, async _ =>
                {
                // The lambda is async but its body is synchronous; awaiting a completed task gives
                // it an await without changing behaviour.
                await Task.CompletedTask;
                TestRunDetailsViewModel viewModel = testRun.ToDetailsViewModel(currentUser, int.MaxValue);
                // Both formats use the same localized resource strings as column headers, so
                // changing a label here affects CSV and XLSX alike.
                TestRunDetailsTestUnitProgressCsvExportLabels labels = new(
                    Resources.TestRunRes.TestUnit,
                    Resources.TestRunRes.Path,
                    Resources.TestRunRes.Progress,
                    Resources.TestRunRes.Tested,
                    Resources.TestRunRes.OpenTestCases,
                    Resources.TestRunRes.Notable,
                    Resources.TestRunRes.AmountOfTestCases);
                byte[] fileContent = excel
                    ? TestRunDetailsTestUnitProgressCsvExportHelper.CreateXlsx(viewModel.TestUnitProgressItems, labels)
                    : TestRunDetailsTestUnitProgressCsvExportHelper.CreateCsv(viewModel.TestUnitProgressItems, labels);

                string extension = excel ? "xlsx" : "csv";
                // The run name is free text, so the whole file name is sanitized. A run "Smoke"
                // with ID 7 gives "Smoke 7 - testunit-progress.csv" before sanitizing.
                string fileName = SybeNixStringHelper.MakeValidFileName(
                    $"{testRun.Name} {testRun.ID} - testunit-progress.{extension}");

                return File(
                    fileContent,
                    excel
                        ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
                        : "text/csv; charset=utf-8",
                    fileName);
                });
            });
        }

        [HttpGet("details/{id:int}/report-data/export")]
        [Produces("application/zip")]
        public async Task<IActionResult> ExportReportData(int id)
        {
            return await DoCallExceptionWrapped(async () =>
            {
                Project project = this.GetCurrentProject();
                if (project == null)
                    return ProjectNotFound();

                User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user == null)
                    return UserNotFound();

                TestRun testRun = project.TestRunManager.GetTestRunByID(id);
                if (testRun == null)
                    return TestRunNotFound(id);

                // The helper's result, either the zip file or whatever it returns when access is
                // denied, is passed back unchanged.
                IActionResult authorization = await this.AuthorizeTestRunAccess(testRun, Operations.Read, async _ =>
                {
                    await Task.CompletedTask;
                    PerformedTestsReportDataExport export = CreateTestRunReportDataExport(project, user, testRun);
                    string fileName = SybeNixStringHelper.MakeValidFileName(
                        $"{testRun.Name} {testRun.ID} - report-data.zip");
                    return File(export.Content, "application/zip", fileName);
                });
                return authorization;
            });
        }

        /// <summary>
        /// Builds the zip from two mail-merge tables. The execute table comes from the run as a
        /// whole, while the result table uses only the variants this user may see. Variants are
        /// gathered with the run's cumulation settings applied, because
        /// IgnoreTestRunCumulationSettings is false.
        /// </summary>
        private static PerformedTestsReportDataExport CreateTestRunReportDataExport(
            Project project,
            User user,
            TestRun testRun)
        {
            ItemGetInformation getInformation = new() { IgnoreTestRunCumulationSettings = false };
            IEnumerable<PlannedTestCaseVariant> visibleVariants = GetVisibleTestRunReportVariants(
                project,
                user,
                testRun.GetAllPlannedTestCaseVariantsDeepFlat(getInformation));

            ReportingResultController reportingController = new(project);
            DataTable executeTable = reportingController.CoreGetMailMergeExecuteTable(testRun);
            DataTable resultTable = reportingController.CoreGetMailMergeExecuteWithRegionsTable(visibleVariants, testRun);

            return PerformedTestsReportDataExportHelper.CreateZip(executeTable, resultTable);
        }

        private static IEnumerable<PlannedTestCaseVariant> GetVisibleTestRunReportVariants(
            Project project,
            User user,
            IEnumerable<PlannedTestCaseVariant> variants)
        {
            // The administrator check and the tree controller are created once, outside the
            // per-variant predicate.
            bool isAdministrator = UserManager.UserHasRole(user, UserRole.ProjectAdministrator);
            PlannedTestCaseTreeController plannedCaseController = new(project, user);

            // The Where is lazy, so the filtering runs when the reporting controller enumerates
            // the variants. A variant is kept only if it and its planned test case are non-empty,
            // and the user is a project administrator or may view that planned case.
            return variants.Where(variant =>
            {
                if (DBObjectBase.IsNullOrEmpty(variant))
                    return false;

                PlannedTestCase plannedCase = variant.PlannedTestCase;
                return !DBObjectBase.IsNullOrEmpty(plannedCase) &&
                       (isAdministrator || plannedCaseController.CanViewPlannedTestCase(plannedCase));
            });
        }

        /// <summary>
        /// A scope is returned only when the sign-in info has a non-empty session ID that belongs
        /// to this same user. Otherwise the result is null, which callers treat as no draft
        /// support. The scope combines the session ID, the project's unique ID and the user ID.
        /// </summary>
        private string ResolveDraftScope(Project project, User user)
        {
            ProjectAndUserSignedInInfo signInInfo =
                ProjectSignInHelper.GetProjectAndUserInfo(this.HttpContext);

            string sessionId = signInInfo?.SessionId;
            if (sessionId == null || sessionId.Length == 0 || signInInfo.UserId != user.ID)
            {
                return null;
            }

            return TestRunDraftCondition.CreateScope(
                sessionId,
                project.UniqueID,
                user.ID);
        }

        private TestRunViewRunModel GenerateDraftCapableModel(Project project, User user, TestRun run, Func<TestRunViewRunModel> generateModel)
        {
            // The per-run mutation gate is held across the data refresh, the model generation and
            // the revision read. This keeps the three steps together with respect to other code
            // that takes the same gate.
            lock (TestResultItemService.MutationGate(project, run.ID))
            {
                TestRunDraftCondition.RefreshResultData(project);
                TestRunViewRunModel model = generateModel();
                // Read-only models and variants whose lock item does not allow editing return at
                // once, with no draft entries in ViewData.
                if (model.Infos.IsReadOnly ||
                    model.Infos.PlannedTestCaseVariant?.LockItem?.CanEdit != true)
                {
                    return model;
                }

                string scope = ResolveDraftScope(project, user);
                // A missing scope skips the variant lookup. A missing variant ID is looked up as 0
                // through GetValueOrDefault.
                PlannedTestCaseVariant variant = scope == null
                    ? null
                    : project.TestRunManager.GetPlannedTestCaseVariantByID(
                        model.Infos.PlannedTestCaseVariantId.GetValueOrDefault());
                if (variant == null)
                {
                    return model;
                }

                // Both ViewData entries are set only on this path; every earlier return leaves
                // them unset.
                ViewData["TestRunDraftScope"] = scope;
                ViewData["TestRunDraftRevision"] = TestRunDraftCondition.Revision(scope, variant);
                return model;
            }
        }

        /// <summary>
        /// A post without a DraftRevision has no draft condition and returns null. If a revision is
        /// sent but no scope can be resolved, or the revision is not exactly 64 characters, a
        /// conflict exception is thrown instead of the revision being silently ignored.
        /// </summary>
        private TestRunDraftCondition ResolveDraftCondition(Project project, User user, RunJsonPostViewModel model)
        {
            if (model.DraftRevision == null)
            {
                return null;
            }

            string scope = ResolveDraftScope(project, user);
            if (scope == null || model.DraftRevision.Length != 64)
            {
                throw new TestRunDraftConflictException();
            }

            return new TestRunDraftCondition(scope, model.DraftRevision);
        }

        /// <summary>
        /// The bearer ticket is the only credential here, so cookie authentication and antiforgery
        /// checks are switched off. The request size limit lets the body run 10 MiB beyond the
        /// artifact byte cap, which leaves room for the multipart framing and the manifest field.
        /// </summary>
        [AllowAnonymous]
        [IgnoreAntiforgeryToken]
        [HttpPost("external-tool/artifacts")]
        [Produces("application/json")]
        [RequestSizeLimit(MaximumExternalToolArtifactBytes + 10L * 1024L * 1024L)]
        public async Task<IActionResult> UploadExternalToolArtifacts()
        {
            string authorization = this.Request.Headers.Authorization.ToString();
            // A missing header, or one that does not start with "Bearer ", gives an empty string
            // to the ticket lookup. Failure there returns a plain 401 outside the exception
            // wrapper.
            string bearer = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? authorization["Bearer ".Length..]
                : string.Empty;
            if (!this.LocalBridgeArtifactTickets.TryConsume(
                    bearer,
                    out LocalBridgeArtifactTicket ticket) || ticket == null)
            {
                return this.Unauthorized();
            }

            return await this.DoCallExceptionWrapped(async () =>
            {
                IActionResult ticketValidation = this.ValidateArtifactTicket(
                    ticket,
                    out PlannedTestCaseResultItem resultItem,
                    out User uploadUser,
                    out LocalBridgeExternalToolConfiguration configuration);
                if (ticketValidation != null)
                {
                    return ticketValidation;
                }

                // The form is read only after the ticket has been validated, and reading stops if
                // the client aborts the request.
                IFormCollection form = await this.Request.ReadFormAsync(this.HttpContext.RequestAborted);
                var files = form.Files
                    .Where(static file => file != null)
                    .ToList();
                var manifestValues = form["completionManifest"];
                bool manifestProvided = manifestValues.Count == 1;
                // The request is rejected if it has several manifest values, too many files,
                // neither files nor a manifest, any empty or oversized file, or files whose total
                // size exceeds the byte cap. For example, two files that are each within the cap
                // but together exceed it are rejected.
                if (manifestValues.Count > 1 ||
                    files.Count > MaximumExternalToolArtifactCount ||
                    (files.Count == 0 && !manifestProvided) ||
                    files.Any(file => file.Length <= 0 || file.Length > MaximumExternalToolArtifactBytes) ||
                    files.Sum(file => file.Length) > MaximumExternalToolArtifactBytes)
                {
                    return this.BadRequest();
                }
                LocalBridgeExternalToolCompletionManifest completionManifest = null;
                // Files are allowed only when the configuration imports artifacts. A manifest must
                // be present exactly when the configuration imports completion manifests, and it
                // must parse. So a request that has files but omits a manifest the configuration
                // expects is rejected.
                if ((files.Count > 0 && configuration?.Completion.ImportArtifacts != true) ||
                    (manifestProvided != (configuration?.Completion.ImportCompletionManifest ?? false)) ||
                    (manifestProvided &&
                     !LocalBridgeExternalToolCompletionManifest.TryParse(
                        manifestValues[0],
                        out completionManifest)))
                {
                    return this.BadRequest();
                }

                // When no manifest was sent, null is passed here and validated along with the
                // rest.
                IActionResult manifestValidation = this.ValidateExternalToolCompletionManifest(
                    ticket.Project,
                    completionManifest,
                    out SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.TestResult manifestTestResult);
                if (manifestValidation != null)
                {
                    return manifestValidation;
                }

                // Linked attachments named in the manifest count toward the same cap as the files.
                // For example, 3 files plus 2 linked attachments count as 5.
                if (files.Count + (completionManifest?.LinkedAttachments.Length ?? 0) > MaximumExternalToolArtifactCount)
                {
                    return this.BadRequest();
                }

                // Each request gets its own GUID-named temporary directory. The finally block
                // deletes it on every exit, including the BadRequest returns inside the loop.
                DirectoryInfo uploadDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),
                    "garravio-local-bridge-artifacts-" + Guid.NewGuid().ToString("N")));
                try
                {
                    List<FileInfo> stagedFiles = new();
                    HashSet<string> names = new(StringComparer.OrdinalIgnoreCase);
                    foreach (var upload in files)
                    {
                        // GetFileName drops any directory part the client sends. Names must be
                        // non-blank, at most 255 characters, free of invalid characters and unique
                        // ignoring case, because all files share one directory.
                        string name = Path.GetFileName(upload.FileName ?? string.Empty);
                        if (string.IsNullOrWhiteSpace(name) || name.Length > 255 ||
                            name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                            !names.Add(name))
                        {
                            return this.BadRequest();
                        }

                        var stagedFile = new FileInfo(Path.Combine(uploadDirectory.FullName, name));
                        // The output stream is disposed before validation, so the validator sees
                        // the complete, closed file.
                        await using (var output = stagedFile.Create())
                        {
                            await upload.CopyToAsync(output, this.HttpContext.RequestAborted);
                        }
                        // Every file is staged and validated before any import starts, so if one
                        // file is rejected none of them are imported.
                        if (!WebAttachmentUploadValidator.TryValidate(
                                ticket.Project,
                                stagedFile,
                                out string artifactRejectionReason))
                        {
                            return this.BadRequest(artifactRejectionReason);
                        }
                        stagedFiles.Add(stagedFile);
                    }

                    foreach (var stagedFile in stagedFiles)
                    {
                        // Each staged file becomes an attachment on the ticket's result item, with
                        // the upload user passed as its user.
                        Attachment attachment = ticket.Project.AttachmentManager.ImportFile(
                            stagedFile,
                            copyFile: false,
                            attachmentAware: resultItem,
                            user: uploadUser);
                        attachment.Store();
                    }

                    // The manifest is applied after the attachments are stored, and it is called
                    // even when no manifest was sent, with null values.
                    ApplyExternalToolCompletionManifest(
                        ticket.Project,
                        uploadUser,
                        resultItem,
                        ticket.ActionId,
                        completionManifest,
                        manifestTestResult);

                    // The response reports how many files were imported and whether a manifest was
                    // received.
                    return this.Json(new
                    {
                        Ok = true,
                        AttachmentsProvided = stagedFiles.Count,
                        CompletionManifestStored = completionManifest != null
                    });
                }
                finally
                {
                    // Only IO and access errors during cleanup are logged and swallowed, so a
                    // failed delete does not replace the response; other exceptions propagate.
                    try { uploadDirectory.Delete(true); }
                    catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
                    {
                        this.Logger.LogWarning(exception, "Could not delete temporary Local Bridge artifact directory.");
                    }
                }
            });
        }

        /// <summary>
        /// Returns null when the ticket is valid and 401 otherwise. The user and run must exist,
        /// and the user must be able to view and continue the run. The ticket's variant must be in
        /// that run, with a matching result item ID and a non-quick test case, and the project must
        /// allow external tool calls during test runs. The test case's tool configuration must
        /// enable at least one kind of import and match the ticket's action ID, ignoring case.
        /// </summary>
        private IActionResult ValidateArtifactTicket(
            LocalBridgeArtifactTicket ticket,
            out PlannedTestCaseResultItem resultItem,
            out User user,
            out LocalBridgeExternalToolConfiguration configuration)
        {
            // Clearing the out values first means an early return leaves resultItem and
            // configuration null. The user is set before any check, so it may already be assigned
            // on failure.
            resultItem = null;
            configuration = null;
            user = ticket.Project.UserManager.GetUserByID(ticket.UserId);
            TestRun testRun = ticket.Project.TestRunManager.GetTestRunByID(ticket.TestRunId);
            if (user == null ||
                testRun == null ||
                !new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(ticket.Project, user)
                    .CanViewTestRun(testRun) ||
                !new TestRunUserActionsController(ticket.Project, user).CanContinueTestRun(testRun))
            {
                return this.Unauthorized();
            }

            // The variant is searched across all of the run's planned variants by the ticket's
            // variant ID. A variant that is not in this run leaves the result item null and fails
            // the check below.
            PlannedTestCaseVariant variant = testRun
                .GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
                .FirstOrDefault(item => item.ID == ticket.PlannedTestCaseVariantId);
            resultItem = variant?.ResultItem;
            TestCase testCase = variant?.TestCaseVariant?.TestCase;
            if (!ticket.Project.Settings.EnableExternalToolCallingDuringTestRuns ||
                testCase == null ||
                testCase.IsQuick ||
                resultItem?.ID != ticket.ResultItemId)
            {
                return this.Unauthorized();
            }

            ExternalToolCall externalToolCall = new ExternalToolCallManager(ticket.Project)
                .GetExternalToolCallByTestCase(testCase);
            configuration = LocalBridgeExternalToolConfiguration.Parse(externalToolCall?.StartupCode).Configuration;
            if (configuration == null ||
                (!configuration.Completion.ImportArtifacts && !configuration.Completion.ImportCompletionManifest) ||
                !string.Equals(configuration.ActionId, ticket.ActionId, StringComparison.OrdinalIgnoreCase))
            {
                return this.Unauthorized();
            }

            return null;
        }
    }
}
