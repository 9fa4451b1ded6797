/*
 * Builds the read-only JSON context that an AI agent receives before preparing a change to test
 * environments, test folders and plans, test-run creation, test-run metadata or a test result.
 * Each builder checks the raw argument object, resolves the target through a domain service that
 * also checks the user's permission, turns the current state into a JObject, and attaches
 * McpAgentHelp guidance through WithAgentHelp. Malformed arguments raise AiActionException with
 * InvalidInput; missing items and, in most item paths, items the user may not change raise
 * NotFound; Unauthorized appears only in the policy and allowed-environment branches. The methods
 * are static, share no state, and create their services anew on each call.
 */
#nullable enable
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Logging;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class McpToolService
    {
        #region Actions

        /// <summary>
        /// Dispatches on capabilityId in a fixed order: the project-wide policy branch first, then
        /// the shared itemKind/itemId check, then the allowed-environments branch, and finally the
        /// name/description update for a single environment.
        /// </summary>
        private static JObject CreateTestEnvironmentActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            // The policy capability needs no itemKind or itemId, so it must be handled before the
            // argument check below; moving it later would reject policy requests that carry no
            // item arguments.
            if (capabilityId == "project.test-environment-policy.update")
            {
                TestEnvironmentPolicyService policyService = new TestEnvironmentPolicyService();

                // Unlike the item-based paths further down, a denied policy update reports
                // Unauthorized rather than NotFound.
                if (!policyService.CanUpdate(project, user))
                {
                    throw new AiActionException(AiActionErrorCode.Unauthorized);
                }

                // Both flags and the impact counters come from this single GetState call, so the
                // reported values belong to the same snapshot.
                TestEnvironmentPolicyState policy = policyService.GetState(project);
                JObject policyContext = new JObject();
                policyContext["allowOnlyOneActiveTestRunPerTestEnvironment"] = policy.AllowOnlyOneActiveTestRunPerTestEnvironment;
                policyContext["allowDisablingTestEnvironments"] = policy.AllowDisablingTestEnvironments;
                // The impact counters are copied unchanged from policy.Impact next to the two
                // flags, so the agent receives both the settings and their effect.
                policyContext["explicitAssignmentCount"] = policy.Impact.ExplicitAssignmentCount;
                policyContext["environmentsWithMultipleActiveRuns"] = policy.Impact.EnvironmentsWithMultipleActiveRuns;
                policyContext["activeRunsInConflictingEnvironments"] = policy.Impact.ActiveRunsInConflictingEnvironments;

                McpAgentHelp policyHelp = new McpAgentHelp();
                policyHelp.Description =
                    "Current permission-checked project test-environment policy and its non-mutating impact counters.";
                policyHelp.RecommendedNextSteps = new[]
                {
                    "Prepare both booleans explicitly and present the impact preview before commit."
                };
                policyHelp.RelatedFunctions = new[] {"garravio_project_action_prepare"};
                policyHelp.BestPractices = new[]
                {
                    "Disabling restrictions preserves stored folder and plan assignments; enabling the one-active-run rule does not finish existing runs."
                };

                return WithAgentHelp(policyContext, policyHelp);
            }

            // Both the presence and the JSON type are checked, so a numeric string such as "12" or
            // a float such as 12.0 for itemId fails as InvalidInput.
            if (arguments["itemKind"] == null || arguments["itemKind"]!.Type != JTokenType.String ||
                arguments["itemId"] == null || arguments["itemId"]!.Type != JTokenType.Integer)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            string itemKind = arguments["itemKind"]!.Value<string>();
            int itemId = arguments["itemId"]!.Value<int>();

            if (capabilityId == "project.allowed-test-environments.update")
            {
                AllowedTestEnvironmentSettingsService service = new AllowedTestEnvironmentSettingsService();
                // Resolve turns the caller's kind and ID into a domain object; a null result is
                // reported as NotFound before the permission check runs.
                DBObjectBase? item = service.Resolve(project, itemKind, itemId);

                if (item == null)
                {
                    throw new AiActionException(AiActionErrorCode.NotFound);
                }

                // CanUpdate receives the resolved item, so permission is judged for that specific
                // folder or plan and not only at project level.
                if (!service.CanUpdate(project, user, item))
                {
                    throw new AiActionException(AiActionErrorCode.Unauthorized);
                }

                // A resolved, permitted item can still produce no context; that case is reported
                // as InvalidInput, not NotFound.
                AllowedTestEnvironmentSettingsContext? settings = service.CreateContext(project, item);

                if (settings == null)
                {
                    throw new AiActionException(AiActionErrorCode.InvalidInput);
                }

                // The mode is mapped to lowercase text: Inherit becomes "inherit", All becomes
                // "all", and every other enum value becomes "selected". Both name lists are copied
                // into JSON arrays.
                JObject settingsContext = new JObject
                {
                    ["itemId"] = settings.ItemId,
                    ["itemKind"] = settings.ItemKind,
                    ["title"] = settings.Title,
                    ["path"] = settings.Path,
                    ["mode"] = settings.Mode switch
                    {
                        AllowedTestEnvironmentMode.Inherit => "inherit",
                        AllowedTestEnvironmentMode.All => "all",
                        _ => "selected"
                    },
                    ["canInherit"] = settings.CanInherit,
                    ["canResetDescendants"] = settings.CanResetDescendants,
                    ["environmentNames"] = new JArray(settings.EnvironmentNames),
                    ["allowedEnvironmentNames"] = new JArray(settings.AllowedEnvironmentNames),
                    ["explicitDescendantCount"] = settings.ExplicitDescendantCount
                };

                McpAgentHelp allowedHelp = new McpAgentHelp();
                allowedHelp.Description =
                    "Current permission-checked inheritance mode, effective assignment, available templates, and reset impact for one test folder or test plan.";
                allowedHelp.RecommendedNextSteps = new[]
                {
                    "Use inherit only when canInherit is true; selected requires one or more exact environmentNames; resetDescendants is valid only when canResetDescendants is true."
                };
                allowedHelp.RelatedFunctions = new[] {"garravio_project_action_prepare", "garravio_project_query"};
                allowedHelp.BestPractices = new[]
                {
                    "A descendant reset clears explicit overrides but never deletes test folders, plans, environments, or runs."
                };

                return WithAgentHelp(settingsContext, allowedHelp);
            }

            (string Name, string Description)?testEnvironment = capabilityId switch
            {
                "project.predefined-test-environment.update" when itemKind == "predefined-test-environment" =>
                    PredefinedEnvironmentState(project, user, itemId),
                "project.test-environment.update" when itemKind == "test-environment" =>
                    PlanEnvironmentState(project, user, itemId),
                _ => null
            };

            // A capability matches only when itemKind agrees with it; for example
            // "project.test-environment.update" paired with "predefined-test-environment", or an
            // unknown capability, yields null and ends here as NotFound. The helpers also return
            // null for a missing item or a denied update, so the caller cannot tell those cases
            // apart.
            if (!testEnvironment.HasValue)
            {
                throw new AiActionException(AiActionErrorCode.NotFound);
            }

            // itemId and itemKind echo the validated arguments, while the value stored under
            // "descriptionHtml" is the environment's DescriptionRaw.
            JObject context = new JObject
            {
                ["itemId"] = itemId,
                ["itemKind"] = itemKind,
                ["name"] = testEnvironment.Value.Name,
                ["descriptionHtml"] = testEnvironment.Value.Description
            };

            McpAgentHelp help = new McpAgentHelp();
            help.Description = "Current permission-checked name and full test-environment description.";
            help.RecommendedNextSteps = new[]
            {
                "Preserve unchanged content and prepare update with itemId, name, and descriptionHtml."
            };
            help.RelatedFunctions = new[] {"garravio_project_action_prepare", "garravio_project_query"};
            help.BestPractices = new[]
            {
                "Template changes do not retroactively alter plan environments; never clear descriptionHtml merely because it was not requested."
            };

            return WithAgentHelp(context, help);
        }

        /// <summary>
        /// Finds the predefined environment by scanning every predefined environment for a matching
        /// ID, then returns its name and raw description only if the user may update it; a null
        /// name or description becomes an empty string.
        /// </summary>
        private static (string Name, string Description)? PredefinedEnvironmentState(
            Project project,
            User user,
            int id)
        {
            PredefinedTestEnvironment? environment = project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(candidate => candidate.ID == id);

            return environment != null && new PredefinedTestEnvironmentService().CanUpdate(project, user, environment)
                ? (environment.Name ?? string.Empty, environment.DescriptionRaw ?? string.Empty)
                : null;
        }

        /// <summary>
        /// Looks the plan environment up directly by ID and applies the same null-or-permission
        /// rule as PredefinedEnvironmentState, with null text again turned into empty strings.
        /// </summary>
        private static (string Name, string Description)? PlanEnvironmentState(
            Project project,
            User user,
            int id)
        {
            TestEnvironment? environment = project.TestEnvironmentManager.GetTestEnvironmentByID(id);

            return environment != null && new TestEnvironmentService().CanUpdate(project, user, environment)
                ? (environment.Name ?? string.Empty, environment.DescriptionRaw ?? string.Empty)
                : null;
        }

        /// <summary>
        /// Follows the same pattern as the single-environment branch for test folders and plans:
        /// validate the arguments, fetch the state through a permission-checking helper, and return
        /// title and description with guidance.
        /// </summary>
        private static JObject CreateTestPlanningActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            if (arguments["itemKind"] == null || arguments["itemKind"]!.Type != JTokenType.String ||
                arguments["itemId"] == null || arguments["itemId"]!.Type != JTokenType.Integer)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            string itemKind = arguments["itemKind"]!.Value<string>();
            int itemId = arguments["itemId"]!.Value<int>();
            // One TestPlanningStructureService instance is passed to whichever helper runs, and
            // its CanUpdate does the permission check.
            TestPlanningStructureService service = new TestPlanningStructureService();

            (string Title, string Description)?state = (capabilityId, itemKind) switch
            {
                ("project.test-container.update", "test-container") => TestContainerState(project, user, service, itemId),
                ("project.test-plan.update", "test-plan") => TestPlanState(project, user, service, itemId),
                _ => null
            };

            // Only the exact pairs ("project.test-container.update", "test-container") and
            // ("project.test-plan.update", "test-plan") produce state; any other combination, a
            // missing item or a denied update all end as NotFound.
            if (!state.HasValue)
            {
                throw new AiActionException(AiActionErrorCode.NotFound);
            }

            JObject context = new JObject
            {
                ["itemId"] = itemId,
                ["itemKind"] = itemKind,
                ["title"] = state.Value.Title,
                ["descriptionHtml"] = state.Value.Description
            };

            McpAgentHelp help = new McpAgentHelp();
            help.Description = "Current permission-checked title and full test-planning description.";
            help.RecommendedNextSteps = new[]
            {
                "Preserve unchanged content and prepare the update with itemId, title, and descriptionHtml."
            };
            help.RelatedFunctions = new[] {"garravio_project_action_prepare", "garravio_project_query"};
            help.BestPractices = new[]
            {
                "Never clear descriptionHtml merely because it was not part of the requested change."
            };

            return WithAgentHelp(context, help);
        }

        /// <summary>
        /// Returns the container's title and raw description when it exists and the service allows
        /// the update, otherwise null; null text becomes an empty string.
        /// </summary>
        private static (string Title, string Description)? TestContainerState(
            Project project,
            User user,
            TestPlanningStructureService service,
            int itemId)
        {
            TestContainer? item = project.TestContainerManager.GetTestContainerByID(itemId);
            return item != null && service.CanUpdate(project, user, item)
                ? (item.Title ?? string.Empty, item.DescriptionRaw ?? string.Empty)
                : null;
        }

        /// <summary>
        /// Same rule as TestContainerState, applied to a test plan looked up by ID.
        /// </summary>
        private static (string Title, string Description)? TestPlanState(
            Project project,
            User user,
            TestPlanningStructureService service,
            int itemId)
        {
            TestPlan? item = project.TestPlanManager.GetTestPlanByID(itemId);
            return item != null && service.CanUpdate(project, user, item)
                ? (item.Title ?? string.Empty, item.DescriptionRaw ?? string.Empty)
                : null;
        }

        /// <summary>
        /// Builds the context for creating a test run from one test plan, with an optional text
        /// query and offset for paging through the plan's cases.
        /// </summary>
        private static JObject CreateTestRunCreationActionContext(
            Project project,
            User user,
            JObject arguments)
        {
            // itemKind must be exactly "test-plan" under an ordinal, case-sensitive comparison.
            // itemId is read as long first, so 3000000000 is rejected instead of overflowing int.
            // query and offset may be absent or JSON null, and an integer offset must lie between
            // 0 and int.MaxValue; offset -5, for example, fails here.
            if (arguments["itemKind"] is not { Type: JTokenType.String }
                || !string.Equals(arguments["itemKind"]!.Value<string>(), "test-plan", StringComparison.Ordinal)
                || arguments["itemId"] is not { Type: JTokenType.Integer }
                || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue
                || arguments["query"] is { Type: not (JTokenType.Null or JTokenType.String) }
                || arguments["offset"] is { Type: not (JTokenType.Null or JTokenType.Integer) }
                || arguments["offset"] is { Type: JTokenType.Integer } offsetToken && offsetToken.Value<long>() is < 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            // An absent or null offset defaults to 0, and the cast cannot overflow because the
            // range was already checked above.
            int offset = arguments["offset"] is { Type: JTokenType.Integer }
                ? (int)arguments["offset"]!.Value<long>()
                : 0;
            var service = new TestRunCreationService();
            // query is null when absent or JSON null; offset comes from the caller, and the last
            // argument is always 100.
            TestRunCreationContext? testRunContext = service.CreateContext(
                project,
                user,
                arguments["itemId"]!.Value<int>(),
                arguments["query"]?.Value<string>(),
                offset,
                100);

            // A null context, whatever its cause inside the service, is reported as NotFound.
            if (testRunContext == null)
            {
                throw new AiActionException(AiActionErrorCode.NotFound);
            }

            // The whole service context is serialized with Newtonsoft's default settings, so its
            // public members decide the keys the agent sees.
            JObject context = JObject.FromObject(testRunContext);
            McpAgentHelp help = new McpAgentHelp();
            help.Description = "Permission-checked test-run creation context with selectable template cases, variant combinations, environments, paging, and safe batch limits.";
            help.RecommendedNextSteps = new[]
            {
                "Choose All or Selected independently for cases and variants; when Selected, use only IDs returned by this context.",
                "Prepare project.test-run.create with testPlanId, title, environment, caseSelectionMode, plannedTestCaseIds, variantSelectionMode, testCaseVariantIds, and executionMode.",
                "To execute selected dataset rows separately, set optional dataRows with plannedVariantId from DataRowSources on the selected plan and dataSetId, expectedRevision, and rowIds from garravio_test_data_set_read. Confirm the included row count before committing."
            };
            help.RelatedFunctions = new[] {"garravio_project_action_prepare", "garravio_project_action_commit"};
            help.BestPractices = new[]
            {
                "Use CreateOnly for a details deep link or OpenForExecution for the runner deep link; both create an Unstarted domain object.",
                "Use query and offset to page cases; explicit arrays are limited to the returned maxima."
            };

            return WithAgentHelp(context, help);
        }

        /// <summary>
        /// Serves both the update and the clone capability; unlike the other builders it checks
        /// only itemId, which must be a positive integer within int range, and ignores itemKind.
        /// </summary>
        private static JObject CreateTestRunActionContext(
            Project project,
            User user,
            JObject arguments,
            string capabilityId)
        {
            if (arguments["itemId"] is not { Type: JTokenType.Integer } || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            // The lifecycle service returns null when it cannot build a context, and the
            // null-coalescing throw turns that into NotFound.
            TestRunLifecycleContext context = new TestRunLifecycleService().CreateContext(
                project,
                user,
                arguments["itemId"]!.Value<int>())
                ?? throw new AiActionException(AiActionErrorCode.NotFound);
            // Capability availability comes from the context's own flags; a run that cannot be
            // updated or cloned is reported as NotFound. A capabilityId other than these two
            // passes without any flag check.
            if ((capabilityId == "project.test-run.update" && !context.CanUpdate)
                || (capabilityId == "project.test-run.clone" && !context.CanClone))
            {
                throw new AiActionException(AiActionErrorCode.NotFound);
            }

            JObject result = JObject.FromObject(context);
            McpAgentHelp help = new McpAgentHelp();
            help.Description = "Current permission-checked test-run metadata, lifecycle availability, environments, and clone modes.";
            // Any capabilityId other than "project.test-run.update" receives the clone guidance.
            help.RecommendedNextSteps = capabilityId == "project.test-run.update"
                ? new[] { "Preserve the lifecycle state and submit every metadata field when preparing project.test-run.update." }
                : new[] { "Choose only a returned environment and clone mode, then prepare project.test-run.clone." };
            help.RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" };
            help.BestPractices = new[] { "Use finish and reopen commands for lifecycle transitions; never encode them as metadata updates." };
            return WithAgentHelp(result, help);
        }

        /// <summary>
        /// Builds the context for updating one regular test result; itemKind must be exactly
        /// "test-result-target" and itemId a positive integer within int range.
        /// </summary>
        private static JObject CreateTestResultActionContext(
            Project project,
            User user,
            JObject arguments)
        {
            if (arguments["itemKind"] is not { Type: JTokenType.String }
                || !string.Equals(arguments["itemKind"]!.Value<string>(), "test-result-target", StringComparison.Ordinal)
                || arguments["itemId"] is not { Type: JTokenType.Integer }
                || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            // Existence and permission are left to TestResultItemService; a null context becomes
            // NotFound.
            TestResultItemContext context = new TestResultItemService().CreateContext(
                project,
                user,
                arguments["itemId"]!.Value<int>())
                ?? throw new AiActionException(AiActionErrorCode.NotFound);

            // The context is serialized as a whole, so the status definitions and promoted fields
            // it holds are the only IDs the guidance allows the agent to use.
            JObject result = JObject.FromObject(context);
            McpAgentHelp help = new McpAgentHelp();
            help.Description = "Permission-checked regular test-result context with selectable status definitions, current findings, duration, and AI-safe promoted fields.";
            help.RecommendedNextSteps = new[] {
                "Use only result-definition and promoted-field IDs returned by this context.",
                "Prepare project.test-result.update with plannedTestCaseVariantId, resultDefinitionId, description, durationSeconds, and every returned promoted field."
            };
            help.RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_action_commit" };
            help.BestPractices = new[] {
                "Treat description as sensitive project content and do not repeat it in confirmation text.",
                "Quick-test result rows and result attachments use separate workflows."
            };
            return WithAgentHelp(result, help);
        }
        #endregion
    }
}
