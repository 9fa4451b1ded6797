/*
 * Runs AI-requested test-run lifecycle actions (update, clone, finish, reopen, delete) in two
 * phases, a preview and a commit. PrepareTestRunLifecycle validates the raw arguments, asks
 * TestRunLifecycleService to prepare the operation, builds a preview document (summary, field
 * changes, impact, risk) and stores a draft holding normalized arguments plus a fingerprint of the
 * run. CommitTestRunLifecycle later re-reads those normalized arguments through the same
 * ReadTestRunPreparation path and revalidates the preparation. It checks the stored fingerprint
 * against the current run before executing and returns a result document.
 * NormalizedTestRunArguments must emit exactly the keys ReadTestRunPreparation requires, or
 * commits fail.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Orders the fingerprint objects by table name (ordinal) then ID before hashing, so the
        /// hash does not depend on enumeration order. It then combines them with the allowed
        /// environment names and the two project setting flags.
        /// </summary>
        private static string TestRunCreationFingerprint(Project project, TestRunCreationPreparation preparation)
        {
            string sourceFingerprint = HashFingerprint(
                HashFingerprint(preparation.FingerprintObjects
                    .OrderBy(item => item.TableName, StringComparer.Ordinal)
                    .ThenBy(item => item.ID)
                    .Select(StructuralObjectFingerprint).ToArray()),
                HashFingerprint(TestRunCreationService.GetAllowedEnvironmentNames(preparation.TestPlan)),
                project.Settings.AllowOnlyOneActiveTestRunPerTestEnvironment.ToString(),
                project.Settings.UseTestVariants.ToString());
            // Without data rows the source hash is returned alone; with them the rows are
            // serialized as compact JSON so formatting whitespace cannot change the hash.
            if (preparation.DataRows != null)
            {
                return HashFingerprint(sourceFingerprint, JToken.FromObject(preparation.DataRows).ToString(Newtonsoft.Json.Formatting.None));
            }
            return sourceFingerprint;
        }

        private JObject CommitTestRunLifecycle(string capabilityId, Project project, User user, AiActionPreviewDraft draft)
        {
            TestRunLifecyclePreparation preparation;
            try
            {
                preparation = ReadTestRunPreparation(capabilityId, project, user, draft.Arguments);
            }
            catch (AiActionException exception)
            {
                // Logs only argument names and JSON token types, not their values, then rethrows
                // with the original stack trace.
                _logger.LogWarning(exception, "Could not read prepared test-run action arguments during commit. Capability='{CapabilityId}', TokenShapes='{TokenShapes}'.", capabilityId, string.Join(", ", draft.Arguments.Properties().Select(property => $"{property.Name}:{property.Value.Type}")));
                throw;
            }
            // Commit repeats the preview checks against the stored arguments, because the run may
            // have changed or vanished since the preview was taken.
            if (preparation.Code != TestRunLifecycleCode.Succeeded || preparation.TestRun == null)
            {
                // The ID comes from the draft arguments rather than preparation.TestRun, which may
                // be null here.
                _logger.LogWarning("A prepared test-run action failed commit revalidation. Capability='{CapabilityId}', TestRunID='{TestRunId}', LifecycleCode='{LifecycleCode}'.", capabilityId, draft.Arguments["itemId"]?.Value<int>(), preparation.Code);
                ThrowForTestRunCode(preparation.Code);
            }
            // Captured before execution so delete results still carry a title when the service
            // returns no run.
            string title = preparation.TestRun.TitleIntelligent;
            TestRunLifecycleResult result;
            // Updates are checked inside ExecuteEditedHeader against the target fingerprint using
            // the same TestRunEditPreviewFingerprint formula the preview used. Other operations
            // compare TestRunFingerprint directly before executing.
            if (preparation.Operation == TestRunLifecycleOperation.Update)
            {
                try
                {
                    PlanningEditSnapshot snapshot;
                    result = TestRunLifecycleService.ExecuteEditedHeader(project, user, preparation,
                        draft.TargetFingerprint, null, out snapshot, TestRunEditPreviewFingerprint);
                    // A snapshot coming back from the commit-time call is treated as a
                    // state-transition failure rather than a success.
                    if (snapshot != null) throw new AiActionException(AiActionErrorCode.StateTransition);
                }
                catch (SybeNix.Runtime.Code.BusinessLogic.Locking.LockException exception)
                {
                    // Lock conflicts surface as a state-transition error, keeping the lock
                    // exception as the inner exception.
                    throw new AiActionException(AiActionErrorCode.StateTransition, exception);
                }
            }
            else
            {
                EnsureStructureUnchanged(TestRunFingerprint(preparation.TestRun), draft.TargetFingerprint);
                result = TestRunLifecycleService.Execute(project, user, preparation);
            }
            // Delete is the only operation allowed to finish without a resulting run; every other
            // operation must return one.
            if (result.Code != TestRunLifecycleCode.Succeeded || (preparation.Operation != TestRunLifecycleOperation.Delete && result.TestRun == null))
            {
                _logger.LogWarning("A prepared test-run action failed during locked execution. Capability='{CapabilityId}', TestRunID='{TestRunId}', LifecycleCode='{LifecycleCode}'.", capabilityId, preparation.TestRun.ID, result.Code);
                ThrowForTestRunCode(result.Code);
            }
            var run = result.TestRun;
            // For delete, the ID comes from the prepared run, state and objectVersion are null and
            // the URL is the plain list. Otherwise, run ID 42 yields
            // "/project/performed-tests?focusKind=run&focusId=42" and objectVersion is the new run
            // fingerprint.
            return new JObject
            {
                ["message"] = TestRunResultMessage(preparation.Operation, run?.TitleIntelligent ?? title),
                ["entityType"] = "test-run",
                ["itemId"] = preparation.Operation == TestRunLifecycleOperation.Delete ? preparation.TestRun.ID : run.ID,
                ["itemKind"] = "test-run",
                ["title"] = run?.TitleIntelligent ?? title,
                ["state"] = preparation.Operation == TestRunLifecycleOperation.Delete ? null : run.State.DeclaredName(),
                ["impact"] = TestRunImpactJson(result.Impact),
                ["url"] = preparation.Operation == TestRunLifecycleOperation.Delete
                    ? "/project/performed-tests"
                    : $"/project/performed-tests?focusKind=run&focusId={run.ID}",
                ["objectVersion"] = preparation.Operation == TestRunLifecycleOperation.Delete ? null : TestRunFingerprint(run)
            };
        }

        /// <summary>
        /// Used both when storing the update preview and when committing it, so the two
        /// fingerprints only match if neither the run nor the expected edit state changed.
        /// </summary>
        private static string TestRunEditPreviewFingerprint(TestRun run, PlanningEditSnapshot snapshot) =>
            HashFingerprint(TestRunFingerprint(run), snapshot.ExpectedEditFingerprint);

        /// <summary>
        /// The default arm covers Delete, the only operation not listed.
        /// </summary>
        private static string TestRunResultMessage(TestRunLifecycleOperation operation, string title) =>
            operation switch
            {
                TestRunLifecycleOperation.Update => AiActionLocalization.UpdatedTestRun(title),
                TestRunLifecycleOperation.Clone => AiActionLocalization.ClonedTestRun(title),
                TestRunLifecycleOperation.Finish => AiActionLocalization.FinishedTestRun(title),
                TestRunLifecycleOperation.Reopen => AiActionLocalization.ReopenedTestRun(title),
                _ => AiActionLocalization.DeletedTestRun(title)
            };

        /// <summary>
        /// Produces the argument set stored in the draft, in the exact key shapes
        /// ReadTestRunPreparation demands: seven keys for update, four for clone, only itemId
        /// otherwise. Dates become ISO "O" strings or JSON null, and cloneMode is the enum name,
        /// which the case-sensitive parse reads back.
        /// </summary>
        private static JObject NormalizedTestRunArguments(TestRunLifecyclePreparation preparation)
        {
            var metadata = preparation.MetadataRequest;
            if (metadata != null) return new JObject
            {
                ["itemId"] = metadata.TestRunId,
                ["title"] = metadata.Title,
                ["environment"] = metadata.Environment,
                ["dateStarted"] = DateToken(metadata.DateStarted),
                ["dateFinished"] = DateToken(metadata.DateFinished),
                ["validFrom"] = DateToken(metadata.ValidFrom),
                ["validTo"] = DateToken(metadata.ValidTo)
            };
            var clone = preparation.CloneRequest;
            if (clone != null) return new JObject
            {
                ["itemId"] = clone.TestRunId, ["title"] = clone.Title, ["environment"] = clone.Environment,
                ["cloneMode"] = clone.CloneMode.ToString()
            };
            // Finish, reopen and delete keep only the ID of the resolved run.
            return new JObject { ["itemId"] = preparation.TestRun.ID };
        }

        private static JToken DateToken(DateTime? value) => value.HasValue ? new JValue(DateValue(value)) : JValue.CreateNull();

        /// <summary>
        /// All impact counters are copied whatever the operation, so callers see the same shape for
        /// every action.
        /// </summary>
        private static JObject TestRunImpactJson(TestRunLifecycleImpact impact) => new()
        {
            ["plannedUnitCount"] = impact.PlannedUnitCount, ["plannedCaseCount"] = impact.PlannedCaseCount,
            ["variantCount"] = impact.VariantCount, ["resultCount"] = impact.ResultCount,
            ["effectiveCloneUnitCount"] = impact.EffectiveCloneUnitCount, ["effectiveCloneCaseCount"] = impact.EffectiveCloneCaseCount,
            ["effectiveCloneVariantCount"] = impact.EffectiveCloneVariantCount
        };

        private AiActionPreviewHandle PrepareTestRunLifecycle(string capabilityId, Project project, User user,
            AiActionActorBinding actor, string key, JObject arguments)
        {
            TestRunLifecyclePreparation preparation;
            PlanningEditSnapshot snapshot = null;
            try
            {
                preparation = ReadTestRunPreparation(capabilityId, project, user, arguments);
                // For updates the first preparation is replaced by ReadEditedHeader's result,
                // which also yields the snapshot whose expected edit fingerprint goes into the
                // draft fingerprint.
                if (preparation.MetadataRequest != null)
                    (preparation, snapshot) = TestRunLifecycleService.ReadEditedHeader(project, user, preparation.MetadataRequest);
            }
            catch (AiActionException exception)
            {
                _logger.LogWarning(exception, "Could not read test-run action arguments during preview. Capability='{CapabilityId}', TokenShapes='{TokenShapes}'.", capabilityId, string.Join(", ", arguments.Properties().Select(property => $"{property.Name}:{property.Value.Type}")));
                throw;
            }
            // Preview additionally requires Impact, since the summary, impact JSON and affected
            // count all dereference it.
            if (preparation.Code != TestRunLifecycleCode.Succeeded || preparation.TestRun == null || preparation.Impact == null)
            {
                _logger.LogWarning("A test-run action failed preview validation. Capability='{CapabilityId}', TestRunID='{TestRunId}', LifecycleCode='{LifecycleCode}'.", capabilityId, arguments["itemId"]?.Value<int>(), preparation.Code);
                ThrowForTestRunCode(preparation.Code);
            }
            var run = preparation.TestRun;
            var result = new JObject
            {
                ["summary"] = TestRunPreviewSummary(preparation),
                ["operation"] = preparation.Operation.ToString().ToLowerInvariant(),
                ["entityType"] = "test-run",
                ["itemId"] = run.ID,
                ["itemKind"] = "test-run",
                ["title"] = run.TitleIntelligent,
                ["state"] = run.State.DeclaredName(),
                ["changes"] = TestRunChanges(preparation),
                ["impact"] = TestRunImpactJson(preparation.Impact),
                ["affectedObjectCount"] = TestRunAffectedCount(preparation),
                ["executionSemantics"] = TestRunExecutionSemantics(preparation.Operation),
                ["riskClass"] = TestRunRisk(preparation.Operation).ToString(),
                ["requiresExplicitCommit"] = true
            };
            // Update drafts are fingerprinted with the edit snapshot folded in; other operations
            // use the plain run fingerprint that EnsureStructureUnchanged compares at commit.
            var draft = new AiActionPreviewDraft(actor, capabilityId, key, NormalizedTestRunArguments(preparation),
                snapshot == null ? TestRunFingerprint(run) : TestRunEditPreviewFingerprint(run, snapshot), result, PreviewLifetime);
            return _previewStore.Prepare(draft);
        }

        private static string TestRunPreviewSummary(TestRunLifecyclePreparation preparation) =>
            preparation.Operation switch
            {
                TestRunLifecycleOperation.Update => AiActionLocalization.PreviewUpdateTestRun(preparation.TestRun.TitleIntelligent),
                TestRunLifecycleOperation.Clone => AiActionLocalization.PreviewCloneTestRun(preparation.TestRun.TitleIntelligent, preparation.CloneRequest.Title, preparation.CloneRequest.Environment, preparation.Impact.EffectiveCloneCaseCount),
                TestRunLifecycleOperation.Finish => AiActionLocalization.PreviewFinishTestRun(preparation.TestRun.TitleIntelligent),
                TestRunLifecycleOperation.Reopen => AiActionLocalization.PreviewReopenTestRun(preparation.TestRun.TitleIntelligent),
                _ => AiActionLocalization.PreviewDeleteTestRun(preparation.TestRun.TitleIntelligent, preparation.Impact.PlannedCaseCount, preparation.Impact.ResultCount)
            };

        /// <summary>
        /// Only updates report field changes. Each field compares the current run value with the
        /// requested one as strings, with a missing environment read as empty.
        /// </summary>
        private static JArray TestRunChanges(TestRunLifecyclePreparation preparation)
        {
            if (preparation.Operation != TestRunLifecycleOperation.Update) return new JArray();
            var run = preparation.TestRun;
            var request = preparation.MetadataRequest;
            var changes = new JArray();
            AddChange(changes, "title", run.TitleIntelligent, request.Title);
            AddChange(changes, "environment", run.TestEnvironment?.Name ?? string.Empty, request.Environment);
            AddChange(changes, "dateStarted", DateValue(run.DateStarted), DateValue(request.DateStarted));
            AddChange(changes, "dateFinished", DateValue(run.DateFinished), DateValue(request.DateFinished));
            AddChange(changes, "validFrom", DateValue(run.ValidFrom), DateValue(request.ValidFrom));
            AddChange(changes, "validTo", DateValue(run.ValidTo), DateValue(request.ValidTo));
            return changes;
        }

        private static void AddChange(JArray changes, string field, string before, string after)
        {
            // Ordinal comparison, so "Run A" versus "run a" records a change; identical values add
            // nothing.
            if (!string.Equals(before, after, StringComparison.Ordinal))
                changes.Add(new JObject { ["field"] = field, ["before"] = before, ["after"] = after });
        }

        /// <summary>
        /// DateTime.MinValue is treated as unset and becomes null, so an unset run date against a
        /// null requested date produces no change.
        /// </summary>
        private static string DateValue(DateTime value) => value == DateTime.MinValue ? null : DateValue((DateTime?)value);

        /// <summary>
        /// The "O" round-trip format keeps the full precision and kind, so equal instants give
        /// equal strings.
        /// </summary>
        private static string DateValue(DateTime? value) => value?.ToString("O");

        /// <summary>
        /// Finish, reopen and clone fall into the default state-transition class.
        /// </summary>
        private static AiActionRiskClass TestRunRisk(TestRunLifecycleOperation operation) =>
            operation switch
            {
                TestRunLifecycleOperation.Update => AiActionRiskClass.LowRiskMutation,
                TestRunLifecycleOperation.Delete => AiActionRiskClass.Destructive,
                _ => AiActionRiskClass.StateTransition
            };

        /// <summary>
        /// Update counts 1 only if any field differs. Clone with 2 units, 10 cases and 0 variants
        /// gives 1+2+10+0 = 13. Delete with 2 units, 10 cases, 3 variants and 40 results gives
        /// 1+2+10+3+40 = 56. Finish and reopen count the run alone.
        /// </summary>
        private static int TestRunAffectedCount(TestRunLifecyclePreparation preparation) =>
            preparation.Operation switch
            {
                TestRunLifecycleOperation.Update => TestRunChanges(preparation).Count == 0 ? 0 : 1,
                TestRunLifecycleOperation.Clone => 1 + preparation.Impact.EffectiveCloneUnitCount + preparation.Impact.EffectiveCloneCaseCount + preparation.Impact.EffectiveCloneVariantCount,
                TestRunLifecycleOperation.Delete => 1 + preparation.Impact.PlannedUnitCount + preparation.Impact.PlannedCaseCount + preparation.Impact.VariantCount + preparation.Impact.ResultCount,
                _ => 1
            };

        /// <summary>
        /// Fixed semicolon-separated tokens returned in the preview; the default arm covers Update.
        /// </summary>
        private static string TestRunExecutionSemantics(TestRunLifecycleOperation operation) =>
            operation switch
            {
                TestRunLifecycleOperation.Clone => "revalidate-before-commit; clone-structure; do-not-copy-execution-results",
                TestRunLifecycleOperation.Delete => "revalidate-before-commit; permanent-cascade-delete; no-archive-or-restore",
                TestRunLifecycleOperation.Finish => "revalidate-before-commit; require-complete-results; lock-test-run",
                TestRunLifecycleOperation.Reopen => "revalidate-before-commit; require-project-reopen-policy; lock-test-run",
                _ => "revalidate-before-commit; preserve-lifecycle-state; lock-test-run"
            };

        /// <summary>
        /// The capability ID picks the operation, and each operation accepts a fixed key set. Title
        /// and environment are bounded to 500 characters and the ID must be positive before the
        /// service prepares anything.
        /// </summary>
        private static TestRunLifecyclePreparation ReadTestRunPreparation(string capabilityId, Project project, User user, JObject arguments)
        {
            var operation = TestRunOperation(capabilityId);
            if (operation == TestRunLifecycleOperation.Update)
            {
                RequireExactProperties(arguments, "itemId", "title", "environment", "dateStarted", "dateFinished", "validFrom", "validTo");
                return TestRunLifecycleService.PrepareUpdate(project, user, new TestRunMetadataRequest(
                    ReadPositiveId(arguments, "itemId"), ReadBoundedString(arguments, "title", 500), ReadBoundedString(arguments, "environment", 500),
                    ReadOptionalDate(arguments, "dateStarted"), ReadOptionalDate(arguments, "dateFinished"), ReadOptionalDate(arguments, "validFrom"), ReadOptionalDate(arguments, "validTo")));
            }
            if (operation == TestRunLifecycleOperation.Clone)
            {
                RequireExactProperties(arguments, "itemId", "title", "environment", "cloneMode");
                var modeToken = arguments["cloneMode"];
                // cloneMode must be a JSON string naming a member exactly (case-sensitive).
                // IsDefined also rejects numeric strings such as "7", which Enum.TryParse would
                // otherwise accept.
                if (modeToken == null || modeToken.Type != JTokenType.String ||
                    !Enum.TryParse<TestRunCloneMode>(arguments["cloneMode"].Value<string>(), false, out var mode) ||
                    !Enum.IsDefined(mode))
                    throw new AiActionException(AiActionErrorCode.InvalidArguments);
                return TestRunLifecycleService.PrepareClone(project, user, new TestRunCloneRequest(
                    ReadPositiveId(arguments, "itemId"), ReadBoundedString(arguments, "title", 500),
                    ReadBoundedString(arguments, "environment", 500), mode));
            }
            // Finish, reopen and delete take only the run ID and share one service entry point.
            RequireExactProperties(arguments, "itemId");
            return TestRunLifecycleService.PrepareCommand(project, user, ReadPositiveId(arguments, "itemId"), operation);
        }

        /// <summary>
        /// Any capability ID outside these five throws UnsupportedCapability.
        /// </summary>
        private static TestRunLifecycleOperation TestRunOperation(string capabilityId) =>
            capabilityId switch
            {
                "project.test-run.update" => TestRunLifecycleOperation.Update,
                "project.test-run.clone" => TestRunLifecycleOperation.Clone,
                "project.test-run.finish" => TestRunLifecycleOperation.Finish,
                "project.test-run.reopen" => TestRunLifecycleOperation.Reopen,
                "project.test-run.delete" => TestRunLifecycleOperation.Delete,
                _ => throw new AiActionException(AiActionErrorCode.UnsupportedCapability)
            };

        private static void RequireExactProperties(JObject arguments, params string[] names)
        {
            EnsureProperties(arguments, names);
            // After EnsureProperties, every listed name must also exist as a property; a missing
            // one throws InvalidArguments.
            if (names.Any(name => arguments.Property(name) == null))
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
    }
}
