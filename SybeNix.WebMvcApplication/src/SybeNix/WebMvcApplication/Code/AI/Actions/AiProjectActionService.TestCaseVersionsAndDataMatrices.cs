/*
 * Implements prepare and commit steps for four AI-driven project writes: restoring a test case
 * revision, adding test data matrix combinations, changing the project's test environment policy,
 * and changing the allowed test environments of an item. Each Prepare method parses and
 * bounds-checks the arguments and asks the matching service for current state or a preview. It
 * then builds a review object and stores a draft through _previewStore with a target fingerprint.
 * The matching Commit method reads only the stored draft. It either compares a freshly computed
 * fingerprint with the draft's or passes the draft's fingerprint to the service as the expected
 * state, then performs the write and returns a result object. Service failures are turned into
 * AiActionException codes.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    // Produces typed action plans from backend permissions and coherent data.
    public sealed partial class AiProjectActionService
    {
        private AiActionPreviewHandle PrepareTestCaseVersion(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "testCaseID", "revisionID", "expectedHead", "note", "options");
            try
            {
                // Missing values fall back to 0 or an empty string, so PreviewRestore, not this
                // method, decides whether the ids and head are acceptable.
                int testCaseId = arguments["testCaseID"]?.Value<int>() ?? 0;
                string revisionId = arguments["revisionID"]?.Value<string>() ?? "";
                string expectedHead = arguments["expectedHead"]?.Value<string>() ?? "";
                // options is null when the property is absent, and that null is passed straight to
                // the service.
                TestCaseVersionRestoreOptions options = arguments["options"]?.ToObject<TestCaseVersionRestoreOptions>();
                TestCaseVersionRestorePreview preview = TestCaseVersionService.PreviewRestore(project, user, testCaseId, revisionId, expectedHead, options);
                // A blocked restore throws with code "RestoreBlocked", which
                // VersionActionException maps to InvalidInput because it is neither "Conflict" nor
                // "Forbidden".
                if (!preview.CanRestore)
                {
                    throw new TestCaseVersionException("RestoreBlocked");
                }
                // before is the version at the caller's expected head and after is the revision
                // being restored, so the review shows the change as a pair alongside the service's
                // differences.
                JObject review = new JObject
                {
                    ["title"] = WebUiRes.TestCaseVersionsTitle,
                    ["summary"] = WebUiRes.TestCaseVersionsRestoreHint,
                    ["before"] = JToken.FromObject(TestCaseVersionService.Get(project, user, testCaseId, expectedHead)),
                    ["after"] = JToken.FromObject(TestCaseVersionService.Get(project, user, testCaseId, revisionId)),
                    ["differences"] = JToken.FromObject(preview.Differences),
                    ["affectedObjectCount"] = 1,
                    ["requiresExplicitCommit"] = true,
                    ["riskClass"] = AiActionRiskClass.ReversibleWrite.ToString()
                };
                // The arguments are deep-cloned so the stored draft cannot change through the
                // caller's JObject. expectedHead becomes the draft's target fingerprint, which
                // CommitTestCaseVersion later uses as the expected head.
                return _previewStore.Prepare(new AiActionPreviewDraft(
                    actor,
                    "project.test-case-version.restore",
                    key,
                    (JObject)arguments.DeepClone(),
                    expectedHead,
                    review,
                    PreviewLifetime));
            }
            catch (TestCaseVersionException exception)
            {
                throw VersionActionException(exception);
            }
        }

        private static JObject CommitTestCaseVersion(Project project, User user, AiActionPreviewDraft draft)
        {
            try
            {
                JObject arguments = draft.Arguments;
                // Read without fallbacks because these come from the clone stored by
                // PrepareTestCaseVersion, not from fresh input.
                int testCaseId = arguments["testCaseID"].Value<int>();
                string revisionId = arguments["revisionID"].Value<string>();
                // The head comes from the draft fingerprint, so the restore is checked against the
                // same head the preview was built on.
                string expectedHead = draft.TargetFingerprint;
                // The token is deterministic. SHA-256 of the actor text, "|" and the idempotency
                // key gives 32 bytes, and the first 16 become a Guid in hyphenated "D" form.
                // Repeating a commit with the same actor and key therefore always sends Restore
                // the same token.
                string idempotencyToken = new Guid(SHA256.HashData(Encoding.UTF8.GetBytes(draft.Actor.ToString() + "|" + draft.IdempotencyKey)).AsSpan(0, 16)).ToString("D");
                string note = arguments["note"]?.Value<string>() ?? "";
                TestCaseRevision revision = TestCaseVersionService.Restore(project, user, testCaseId, revisionId, expectedHead, idempotencyToken, note, arguments["options"]?.ToObject<TestCaseVersionRestoreOptions>());
                return new JObject
                {
                    ["message"] = WebUiRes.TestCaseVersionsRestored,
                    ["model"] = JToken.FromObject(revision)
                };
            }
            catch (TestCaseVersionException exception)
            {
                throw VersionActionException(exception);
            }
        }

        private static AiActionException VersionActionException(TestCaseVersionException exception)
        {
            // Maps "Conflict" to Conflict and "Forbidden" to Forbidden; every other code becomes
            // InvalidInput. The service message is kept, and the original exception is attached as
            // the inner exception.
            return new AiActionException(exception.Code == "Conflict" ? AiActionErrorCode.Conflict : exception.Code == "Forbidden" ? AiActionErrorCode.Forbidden : AiActionErrorCode.InvalidInput, exception.Message, exception);
        }

        private AiActionPreviewHandle PrepareTestDataMatrix(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            var action = ReadTestDataMatrixAction(project, arguments);
            // ValidateApply receives the parsed combinations and the caller's expected
            // fingerprint, and returns the code, counts and context used in the review.
            var preview = new TestDataMatrixService().ValidateApply(project, user, action.TestCase, action.RowCombinations, action.ExpectedFingerprint);
            // The preview code is checked before any draft is stored.
            TestDataMatrixApiContract.EnsureSuccess(preview.Code);
            // affectedObjectCount equals AddedCount, so combinations that already exist add
            // nothing to the count.
            var review = new JObject
            {
                ["title"] = TestDataMatrixLocalization.Get("Title"),
                ["summary"] = string.Format(CultureInfo.CurrentCulture, TestDataMatrixLocalization.Get("ApplyPreview"), preview.AddedCount),
                ["selectedCombinations"] = JArray.FromObject(action.RowCombinations),
                ["context"] = JToken.FromObject(preview.Context),
                ["addedCount"] = preview.AddedCount,
                ["existingCount"] = preview.ExistingCount,
                ["affectedObjectCount"] = preview.AddedCount,
                ["requiresExplicitCommit"] = true,
                ["riskClass"] = AiActionRiskClass.ReversibleWrite.ToString()
            };
            // The caller's expected fingerprint is stored as the target, and CommitTestDataMatrix
            // hands it to Apply unchanged.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-data-matrix.apply", key, (JObject)arguments.DeepClone(), action.ExpectedFingerprint, review, PreviewLifetime));
        }

        private static JObject CommitTestDataMatrix(Project project, User user, AiActionPreviewDraft draft)
        {
            // The stored arguments go through the same parsing and limits again. The test case is
            // looked up anew, so one removed since preparing yields NotFound.
            var action = ReadTestDataMatrixAction(project, draft.Arguments);
            // The fingerprint passed to Apply is the one recorded at prepare time, not one read
            // now.
            var result = new TestDataMatrixService().Apply(project, user, action.TestCase, action.RowCombinations, draft.TargetFingerprint);
            TestDataMatrixApiContract.EnsureSuccess(result.Code);
            return new JObject
            {
                ["entityType"] = "test-case",
                ["itemId"] = action.TestCase.ID,
                ["message"] = string.Format(CultureInfo.CurrentCulture, TestDataMatrixLocalization.Get("Applied"), result.AddedCount, result.ExistingCount),
                ["model"] = JObject.FromObject(result)
            };
        }

        /// <summary>
        /// Checks run in a fixed order: a missing test case or context gives NotFound, then a lack
        /// of edit rights gives Forbidden, then a disabled matrix gives Unavailable.
        /// </summary>
        private static void ValidateTestDataMatrixReplay(Project project, User user, AiActionPreviewDraft draft)
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(ReadPositiveId(draft.Arguments, "testCaseId"));
            var context = testCase is null ? null : new TestDataMatrixService().GetContext(project, user, testCase);
            if (context is null) throw new AiActionException(AiActionErrorCode.NotFound);
            if (!context.CanEdit) throw new AiActionException(AiActionErrorCode.Forbidden);
            if (!context.IsEnabled) throw new AiActionException(AiActionErrorCode.Unavailable);
        }

        /// <summary>
        /// The property is named testCaseId here, while the version actions read testCaseID.
        /// </summary>
        private static (TestCase TestCase, int[][] RowCombinations, string ExpectedFingerprint) ReadTestDataMatrixAction(Project project, JObject args)
        {
            EnsureProperties(args, "testCaseId", "selectedCombinations", "expectedFingerprint");
            int testCaseId = ReadPositiveId(args, "testCaseId");
            // The whole compact JSON payload must fit within AiStructuredPayloadLimit.
            // expectedFingerprint must be a JSON string of 1 to 128 characters, and
            // selectedCombinations must be an array with 1 to AiQuickRowLimit rows.
            if (((JToken)args).ToString(Newtonsoft.Json.Formatting.None).Length > AiStructuredPayloadLimit || args["expectedFingerprint"]?.Type != JTokenType.String ||
                args["expectedFingerprint"].Value<string>() is not { Length: > 0 and <= 128 } expected ||
                args["selectedCombinations"] is not JArray rows || rows.Count is <= 0 or > AiQuickRowLimit)
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            // Each row must itself be an array of 1 to 1000 values, each read by ReadArrayId. For
            // example, [[4,7],[9]] becomes two int arrays of lengths 2 and 1, while a row such as
            // 5 or [] throws InvalidInput.
            int[][] combinations = rows.Select(row => row is JArray values && values.Count is > 0 and <= 1000
                ? values.Select(ReadArrayId).ToArray()
                : throw new AiActionException(AiActionErrorCode.InvalidInput)).ToArray();
            // The test case is looked up only after every shape check has passed.
            return (project.TestCaseManager.GetTestCaseByID(testCaseId) ?? throw new AiActionException(AiActionErrorCode.NotFound), combinations, expected);
        }

        private AiActionPreviewHandle PrepareTestEnvironmentPolicyUpdate(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "allowOnlyOneActiveTestRunPerTestEnvironment", "allowDisablingTestEnvironments");
            bool allowOnly = ReadBoolean(arguments, "allowOnlyOneActiveTestRunPerTestEnvironment");
            bool allowDisabling = ReadBoolean(arguments, "allowDisablingTestEnvironments");
            // The permission check comes after both booleans are read, so the input is parsed
            // before the service is consulted.
            if (!EnvironmentPolicyService.CanUpdate(project, user)) throw new AiActionException(AiActionErrorCode.Forbidden);
            var current = EnvironmentPolicyService.GetState(project);
            var changes = new JArray();
            // Only flags that differ from the current state are listed. For example, current
            // (true, false) against requested (true, true) gives one change, for
            // allowDisablingTestEnvironments.
            if (current.AllowOnlyOneActiveTestRunPerTestEnvironment != allowOnly)
                changes.Add(BooleanChange("allowOnlyOneActiveTestRunPerTestEnvironment", current.AllowOnlyOneActiveTestRunPerTestEnvironment, allowOnly));
            if (current.AllowDisablingTestEnvironments != allowDisabling)
                changes.Add(BooleanChange("allowDisablingTestEnvironments", current.AllowDisablingTestEnvironments, allowDisabling));
            // The impact counts describe the current state. affectedObjectCount is 1 when any flag
            // changes and 0 when the request matches what is already set.
            var review = new JObject
            {
                ["summary"] = AiActionLocalization.PreviewUpdateTestEnvironmentPolicy(current.Impact.ExplicitAssignmentCount, current.Impact.EnvironmentsWithMultipleActiveRuns),
                ["operation"] = "update",
                ["entityType"] = TestEnvironmentPolicyEntityType,
                ["changes"] = changes,
                ["savedAssignmentOverrideCount"] = current.Impact.ExplicitAssignmentCount,
                ["environmentsWithMultipleActiveRuns"] = current.Impact.EnvironmentsWithMultipleActiveRuns,
                ["activeRunsInConflictingEnvironments"] = current.Impact.ActiveRunsInConflictingEnvironments,
                ["storedAssignmentsRemainUnchanged"] = true,
                ["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
                ["riskClass"] = AiActionRiskClass.StructuralWrite.ToString(),
                ["requiresExplicitCommit"] = true
            };
            // The stored arguments are rebuilt from the parsed booleans rather than cloned, and
            // the fingerprint is that of the policy as it stands now.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-environment-policy.update", key, new JObject
            {
                ["allowOnlyOneActiveTestRunPerTestEnvironment"] = allowOnly,
                ["allowDisablingTestEnvironments"] = allowDisabling
            }, TestEnvironmentPolicyFingerprint(project), review, PreviewLifetime));
        }

        private AiActionPreviewHandle PrepareAllowedTestEnvironmentsUpdate(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
        {
            EnsureProperties(arguments, "itemKind", "itemId", "mode", "allowedEnvironmentNames", "resetDescendants");
            string kind = ReadRequiredString(arguments, "itemKind", 40);
            int id = ReadItemId(arguments);
            var mode = ReadAllowedEnvironmentMode(arguments);
            bool resetDescendants = ReadBoolean(arguments, "resetDescendants");
            string[] requested = ReadAllowedEnvironmentNames(arguments);
            // The edit target supplies both the item and the fingerprint that is later combined
            // into the stored target fingerprint.
            var target = ReadAllowedEnvironmentEditTarget(project, kind, id);
            var item = target.Item;
            string fingerprint = target.EditFingerprint;
            if (!AllowedEnvironmentService.CanUpdate(project, user, item)) throw new AiActionException(AiActionErrorCode.Forbidden);
            var current = AllowedEnvironmentService.CreateContext(project, item);
            // A null context means the item cannot be edited this way, and it is reported as
            // invalid input.
            if (current is null) throw new AiActionException(AiActionErrorCode.InvalidInput);
            // && binds tighter than ||, so the request is rejected when Inherit is asked for but
            // not allowed, or when a descendant reset is asked for but not allowed.
            if (mode == AllowedTestEnvironmentMode.Inherit && !current.CanInherit || resetDescendants && !current.CanResetDescendants)
                throw new AiActionException(AiActionErrorCode.InvalidInput);

            string[] normalized = NormalizeRequestedEnvironmentNames(current, requested, mode);
            // Explicit descendants are counted only when a reset is requested.
            int resetDescendantCount = resetDescendants ? current.ExplicitDescendantCount : 0;
            // For example, current Selected [A, B] against requested Selected [A, B] without a
            // reset is no change, and affectedObjectCount is 0. The same request with a reset and
            // 3 explicit descendants gives 1 + 3 = 4 and the DestructiveExplicit risk class.
            bool rootChanged = current.Mode != mode ||
                mode == AllowedTestEnvironmentMode.Selected && !SameNames(current.AllowedEnvironmentNames, normalized) ||
                resetDescendantCount > 0;
            string modeLabel = AiActionLocalization.AllowedTestEnvironmentMode(ToModeValue(mode));
            var review = new JObject
            {
                ["summary"] = AiActionLocalization.PreviewUpdateAllowedTestEnvironments(current.Title, modeLabel, resetDescendantCount),
                ["operation"] = "update",
                ["entityType"] = AllowedTestEnvironmentsEntityType,
                ["itemKind"] = kind,
                ["itemId"] = id,
                ["title"] = current.Title,
                ["previousMode"] = ToModeValue(current.Mode),
                ["mode"] = ToModeValue(mode),
                ["allowedEnvironmentNames"] = new JArray(normalized),
                ["resetDescendantCount"] = resetDescendantCount,
                ["affectedObjectCount"] = rootChanged ? 1 + resetDescendantCount : 0,
                ["riskClass"] = (resetDescendantCount > 0 ? AiActionRiskClass.DestructiveExplicit : AiActionRiskClass.StructuralWrite).ToString(),
                ["requiresExplicitCommit"] = true
            };
            // The draft stores the normalized names and the mode's string value, so the commit
            // applies exactly what the review showed.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.allowed-test-environments.update", key, new JObject
            {
                ["itemKind"] = kind,
                ["itemId"] = id,
                ["mode"] = ToModeValue(mode),
                ["allowedEnvironmentNames"] = new JArray(normalized),
                ["resetDescendants"] = resetDescendants
            }, AllowedEnvironmentPreviewFingerprint(project, item, fingerprint), review, PreviewLifetime));
        }

        private static JObject CommitTestEnvironmentPolicyUpdate(Project project, User user, AiActionPreviewDraft draft)
        {
            // The policy fingerprint is compared with the draft's before anything is written.
            EnsureStructureUnchanged(TestEnvironmentPolicyFingerprint(project), draft.TargetFingerprint);
            var result = EnvironmentPolicyService.Update(project, user,
                draft.Arguments["allowOnlyOneActiveTestRunPerTestEnvironment"].Value<bool>(),
                draft.Arguments["allowDisablingTestEnvironments"].Value<bool>());
            // Any result code other than the default is reported as Forbidden.
            if (result.Code != default) throw new AiActionException(AiActionErrorCode.Forbidden);
            return new JObject
            {
                ["message"] = AiActionLocalization.UpdatedTestEnvironmentPolicy(),
                ["entityType"] = TestEnvironmentPolicyEntityType,
                ["changed"] = result.WasChanged,
                ["url"] = "/project/environments",
                ["objectVersion"] = TestEnvironmentPolicyFingerprint(project)
            };
        }

        private static JObject CommitAllowedTestEnvironmentsUpdate(Project project, User user, AiActionPreviewDraft draft)
        {
            string kind = draft.Arguments["itemKind"].Value<string>();
            int id = draft.Arguments["itemId"].Value<int>();
            // The item is resolved and its permission checked first. For test plans only, a
            // planning edit lock is then taken; for other kinds the using holds null.
            var resolved = AllowedEnvironmentService.Resolve(project, kind, id) ?? throw new AiActionException(AiActionErrorCode.NotFound);
            if (!AllowedEnvironmentService.CanUpdate(project, user, resolved)) throw new AiActionException(AiActionErrorCode.Forbidden);
            using IDisposable lockHolder = kind == TestPlanEntityType ? AcquirePlanningEditLock(project, resolved) : null;
            // The target is read again after the lock is acquired, and permission and fingerprint
            // are checked again, so the checks and the write see the same state.
            var target = ReadAllowedEnvironmentEditTarget(project, kind, id);
            var item = target.Item;
            if (!AllowedEnvironmentService.CanUpdate(project, user, item)) throw new AiActionException(AiActionErrorCode.Forbidden);
            EnsureStructureUnchanged(AllowedEnvironmentPreviewFingerprint(project, item, target.EditFingerprint), draft.TargetFingerprint);
            // The mode is parsed back from the string that ToModeValue wrote into the draft.
            var mode = ParseAllowedEnvironmentMode(draft.Arguments["mode"].Value<string>());
            string[] names = draft.Arguments["allowedEnvironmentNames"].Values<string>().ToArray();
            var result = AllowedEnvironmentService.Apply(project, user, item, mode, names, draft.Arguments["resetDescendants"].Value<bool>(), true);
            // A non-default code or a missing context is handed to ThrowForAllowedEnvironmentCode.
            if (result.Code != default || result.Context is null) ThrowForAllowedEnvironmentCode(result.Code);
            // The message, title and URL are built from the context the service returns after
            // applying, and objectVersion is recomputed for the item.
            return new JObject
            {
                ["message"] = AiActionLocalization.UpdatedAllowedTestEnvironments(result.Context.Title, AiActionLocalization.AllowedTestEnvironmentMode(ToModeValue(result.Context.Mode))),
                ["entityType"] = AllowedTestEnvironmentsEntityType,
                ["itemKind"] = result.Context.ItemKind,
                ["itemId"] = result.Context.ItemId,
                ["title"] = result.Context.Title,
                ["changed"] = result.WasChanged,
                ["resetDescendantCount"] = result.ResetDescendantCount,
                ["url"] = AllowedEnvironmentUrl(result.Context.ItemKind, result.Context.ItemId),
                ["objectVersion"] = AllowedEnvironmentAssignmentFingerprint(project, item)
            };
        }
    }
}
