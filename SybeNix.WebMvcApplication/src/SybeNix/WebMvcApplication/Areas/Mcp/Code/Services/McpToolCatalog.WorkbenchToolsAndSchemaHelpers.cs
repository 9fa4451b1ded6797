/*
 * Builds the MCP tool definitions for the AI workbench functions (describe, prepare and read
 * result), each with a JSON Schema for its input and guidance for calling agents. The static
 * constructor sets up the shared capability-id arrays and query field lists, and registers
 * CreateValidatedTools with LazyTools as a method group rather than calling it, so tool
 * construction can happen later, after those arrays are assigned. CapabilityFilter combines the
 * project settings gate with the access profile's write gate. The remaining helpers assemble small
 * JSON Schema fragments: bounded strings, required properties and action-discriminated objects
 * keyed by a constant "action" value.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed partial class McpToolCatalog
    {
        /// <summary>
        /// Returns three definitions. Describe and prepare both point at the same
        /// WorkbenchCapabilityIds array instance, so any change to that array reaches both tools.
        /// The result reader lists only the review, generation and design ids, four of the six,
        /// leaving out selection and planning. Every input schema sets additionalProperties to
        /// false, so unknown keys fail validation. Describe requires nothing, so an empty object is
        /// valid. The result reader requires both capabilityId and an executionId in uuid format.
        /// </summary>
        private static McpToolDefinition[] CreateWorkbenchTools() => new[] {
            new McpToolDefinition { Name = "garravio_ai_workbenches_describe", Title = "Describe AI workbenches",
                Description = "Describes the canonical requirement review, test review, generation, design, selection, and planning workbenches.",
                Domain = "project.ai-workbench.discovery", CapabilityIds = WorkbenchCapabilityIds,
                RequiresProject = true, InputSchema = new JObject { ["type"] = "object",
                    ["properties"] = new JObject { ["capabilityId"] = new JObject { ["type"] = "string" } },
                    ["additionalProperties"] = false },
                Keywords = new[] { "workbench", "AI workbench", "KI-Werkstatt", "review", "Anforderungsreview", "Testfallreview", "generate", "Testfälle erzeugen", "test design", "Testentwurf", "test selection", "Testauswahl", "test planning", "Testplanung" },
                RelatedFunctions = new[] { "garravio_ai_workbench_prepare", "garravio_capabilities_list" },
                AgentHelp = new McpAgentHelp { Description = "Use this before preparing a handoff when the required context contract is unknown.", RecommendedNextSteps = new[] { "Choose one capability and call garravio_ai_workbench_prepare with visible object references." }, RelatedFunctions = new[] { "garravio_ai_workbench_prepare", "garravio_project_query" }, BestPractices = new[] { "Do not duplicate workbench prompts or commits in the client; use the returned canonical capability." } } },
            new McpToolDefinition { Name = "garravio_ai_workbench_prepare", Title = "Prepare AI workbench handoff",
                Description = "Revalidates project visibility, permissions, scenario availability, and context before creating a short-lived web handoff.",
                Domain = "project.ai-workbench.prepare", CapabilityIds = WorkbenchCapabilityIds,
                RequiresProject = true, InputSchema = WorkbenchPrepareSchema(),
                Keywords = new[] { "workbench", "KI-Werkstatt", "prepare", "vorbereiten", "handoff", "deep link", "review", "planning" },
                RelatedFunctions = new[] { "garravio_ai_workbenches_describe", "garravio_ai_workbench_result_get" },
                AgentHelp = new McpAgentHelp { Description = "Prepare is read-only. The target workbench retains its own preview and commit boundary.", RecommendedNextSteps = new[] { "Present scope and dataZone to the user before opening launchUrl." }, RelatedFunctions = new[] { "garravio_ai_workbenches_describe", "garravio_project_query" }, BestPractices = new[] { "Pass stable entity/id references from permission-filtered project query results." } } },
            new McpToolDefinition { Name = "garravio_ai_workbench_result_get", Title = "Read AI workbench execution result",
                Description = "Reads an existing provider-backed workbench execution only when it belongs to the authenticated project user and capability.",
                Domain = "project.ai-workbench.result",
                CapabilityIds = new[] { "project.ai-workbench.requirement-review.prepare", "project.ai-workbench.test-case-review.prepare", "project.ai-workbench.test-generation.prepare", "project.ai-workbench.test-design.prepare" },
                RequiresProject = true, InputSchema = new JObject { ["type"] = "object", ["properties"] = new JObject { ["capabilityId"] = new JObject { ["type"] = "string" }, ["executionId"] = new JObject { ["type"] = "string", ["format"] = "uuid" } }, ["required"] = new JArray("capabilityId", "executionId"), ["additionalProperties"] = false },
                Keywords = new[] { "workbench", "KI-Werkstatt", "result", "Ergebnis", "execution", "review output", "generated tests" },
                RelatedFunctions = new[] { "garravio_ai_workbench_prepare" },
                AgentHelp = new McpAgentHelp { Description = "This never starts or commits a workbench run; it only reads a previously authorized execution.", RecommendedNextSteps = new[] { "Use the structured output parts and citations without bypassing the workbench's commit UI." }, RelatedFunctions = new[] { "garravio_ai_workbench_prepare" }, BestPractices = new[] { "Treat a not-found result as unavailable; do not infer whether another user owns the execution." } } },
        };
        /// <summary>
        /// Builds a new JObject on each call, so a caller that changes the returned schema does not
        /// affect later calls. Only capabilityId is required, and context may be left out. When
        /// context is present it holds at most four items. Each item must carry both entity and id
        /// as strings and nothing else, so a fifth item, or an item missing id, fails validation.
        /// </summary>
        private static JObject WorkbenchPrepareSchema() => new()
        {
            ["type"] = "object",
            ["properties"] = new JObject
            {
                ["capabilityId"] = new JObject { ["type"] = "string" },
                ["context"] = new JObject
                {
                    ["type"] = "array", ["maxItems"] = 4,
                    ["items"] = new JObject { ["type"] = "object", ["properties"] = new JObject
                        {
                            ["entity"] = new JObject { ["type"] = "string" },
                            ["id"] = new JObject { ["type"] = "string" }
                        }, ["required"] = new JArray("entity", "id"), ["additionalProperties"] = false }
                }
            },
            ["required"] = new JArray("capabilityId"), ["additionalProperties"] = false
        };
        /// <summary>
        /// Runs once, before the type's static members are first used. It assigns every static
        /// array that the tool factories read.
        /// </summary>
        static McpToolCatalog()
        {
            // The factory is handed over as a method group and is not invoked here. Tool
            // definitions are therefore not built while this constructor runs, and
            // WorkbenchCapabilityIds, assigned further down, is already set by the time
            // CreateWorkbenchTools reads it.
            LazyTools = new(CreateValidatedTools);
            // Write capability ids come from the runtime's reusable-step and exploratory-testing
            // capability sets, so those lists are defined outside this catalog.
            var reusableStepWrites = RuntimeWebMain.AI.Capabilities.ReusableTestStepCapabilities.Writes;
            var exploratoryWrites = RuntimeWebMain.AI.Capabilities.ExploratoryTestingCapabilities.Writes;
            // The collection expression spreads both runtime write sets first and then appends the
            // literal ids in the order written. No de-duplication happens here, so an id present
            // in a runtime set and also listed below appears twice.
            ProjectActionCapabilityIds = [.. reusableStepWrites, .. exploratoryWrites,
                "project.test-case-version.restore", "project.test-data-matrix.apply",
                "project.library-baseline.create", "project.standards.apply",
                "project.test-unit.create", "project.test-unit.update", "project.test-unit.copy", "project.test-unit.move", "project.test-unit.reorder", "project.test-unit.delete",
                "project.test-case.create", "project.test-case.update", "project.test-case.copy", "project.test-case.move", "project.test-case.reorder", "project.test-case.delete",
                "project.test-case.variants.replace", "project.test-case.variant-texts.update", "project.test-case.quick-rows.replace",
                "project.test-library.promoted-attributes.update", "project.test-library.object-attributes.apply", "project.requirements.promoted-attributes.update", "project.requirements.object-attributes.apply", "project.test-library.import-from-project",
                "project.test-case.requirement-link.create", "project.test-case.requirement-link.delete", "project.test-case.dependency.set-rule", "project.test-case.dependency.create", "project.test-case.dependency.reorder",
                "project.test-case.dependency.delete", "project.test-case.attachment.upload", "project.test-case.attachment.update", "project.test-case.attachment.delete",
                "project.defect-link.link", "project.defect-link.unlink", "project.defect.create", "project.defect.comment.add", "project.defect.status.refresh",
                "project.requirement-folder.create", "project.requirement-folder.update", "project.requirement-folder.copy", "project.requirement-folder.move", "project.requirement-folder.reorder", "project.requirement-folder.delete",
                "project.requirement-document.create", "project.requirement-document.update", "project.requirement-document.copy", "project.requirement-document.move", "project.requirement-document.reorder", "project.requirement-document.delete",
                "project.requirement-chapter.create", "project.requirement-chapter.update", "project.requirement-chapter.copy", "project.requirement-chapter.move", "project.requirement-chapter.reorder", "project.requirement-chapter.delete",
                "project.requirement.attachment.upload", "project.requirement.attachment.update", "project.requirement.attachment.delete", "project.requirement.word-import",
                "project.test-container.create", "project.test-container.update", "project.test-container.copy", "project.test-container.move", "project.test-container.reorder", "project.test-container.delete", "project.test-container.archive", "project.test-container.restore",
                "project.test-plan.create", "project.test-plan.update", "project.test-plan.copy", "project.test-plan.move", "project.test-plan.reorder", "project.test-plan.delete", "project.test-plan.archive", "project.test-plan.restore",
                "project.planned-test-unit.update", "project.planned-test-unit.copy", "project.planned-test-unit.move", "project.planned-test-unit.reorder", "project.planned-test-unit.delete",
                "project.planned-test-case.update", "project.planned-test-case.copy", "project.planned-test-case.move", "project.planned-test-case.reorder", "project.planned-test-case.delete", "project.planned-test-content.add-from-library", "project.planned-test-case.synchronize-from-library",
                "project.planned-test-case-variant.texts.update", "project.planned-test-case-variant.quick-rows.replace", "project.planned-test-case-variant.promoted-attributes.update",
                "project.regression-suite.run-create",
                "project.test-run.create", "project.test-run.update", "project.test-run.clone", "project.test-run.finish", "project.test-run.reopen", "project.test-run.delete",
                "project.test-result.update", "project.quick-test-result.update", "project.test-result.attachment.upload", "project.test-result.attachment.update", "project.test-result.attachment.delete",
                "project.release-review.snapshot-create", "project.release-review.decision-record", "project.release-review.invitation-revoke",
                "project.attachment.upload", "project.attachment.update", "project.attachment.delete",
                "project.planning.attachment.upload", "project.planning.attachment.update", "project.planning.attachment.delete",
                "project.review.start", "project.review.perform",
                "project.requirement-chapter.review-settings.update",
                "project.predefined-test-environment.create", "project.predefined-test-environment.update", "project.predefined-test-environment.reorder", "project.predefined-test-environment.delete",
                "project.test-environment.update", "project.test-environment-policy.update", "project.allowed-test-environments.update",
                "project.release-context.create", "project.release-context.update", "project.release-context.delete",
                "project.change-manifest.create", "project.change-manifest.update", "project.change-manifest.delete",
                "project.change-mapping.create", "project.change-mapping.update", "project.change-mapping.delete",
                "project.quality-lens.create", "project.quality-lens.update", "project.quality-lens.delete",
                "project.glossary.create", "project.glossary.update", "project.glossary.delete", "project.glossary.import",
                "project.knowledge-guideline.create", "project.knowledge-guideline.update", "project.knowledge-guideline.delete",
                "project.object-permission.create", "project.object-permission.update", "project.object-permission.delete", "project.presentation-settings.update",
                "project.user.create", "project.user.update", "project.user.delete", "project.user-group.create", "project.user-group.update", "project.user-group.delete", "project.user-group.members.add", "project.user-group.members.remove"];
            // This list is kept on its own and is not derived from ProjectActionCapabilityIds. An
            // id added to one list is not added to the other automatically, and each list has to
            // be edited separately. For example, this list includes test-run handover and assign,
            // which the list above does not.
            ProjectActionDetailCapabilityIds = new[]
            { "project.test-case.variants.replace", "project.test-case.variant-texts.update", "project.test-case.quick-rows.replace",
              "project.test-library.promoted-attributes.update", "project.test-library.object-attributes.apply", "project.requirements.promoted-attributes.update", "project.requirements.object-attributes.apply", "project.test-library.import-from-project",
              "project.test-case.attachment.upload", "project.test-case.attachment.update", "project.test-case.attachment.delete",
              "project.defect-link.link", "project.defect-link.unlink", "project.defect.create", "project.defect.comment.add", "project.defect.status.refresh",
              "project.test-case.dependency.set-rule", "project.test-case.dependency.create", "project.test-case.dependency.reorder", "project.test-case.dependency.delete",
              "project.requirement-folder.update", "project.requirement-document.update", "project.requirement-chapter.update", "project.requirement.attachment.upload", "project.requirement.attachment.update", "project.requirement.attachment.delete", "project.requirement.word-import",
              "project.test-container.update",
              "project.test-plan.update", "project.planned-test-unit.update", "project.planned-test-case.update", "project.planned-test-content.add-from-library", "project.planned-test-case.synchronize-from-library",
              "project.planned-test-case-variant.texts.update", "project.planned-test-case-variant.quick-rows.replace", "project.planned-test-case-variant.promoted-attributes.update",
              "project.test-run.create", "project.test-run.handover", "project.test-run.assign", "project.test-run.update", "project.test-run.clone", "project.test-result.update", "project.quick-test-result.update", "project.test-result.attachment.upload", "project.test-result.attachment.update", "project.test-result.attachment.delete",
              "project.attachment.upload", "project.attachment.update", "project.attachment.delete",
              "project.planning.attachment.upload", "project.planning.attachment.update", "project.planning.attachment.delete",
              "project.review.start",
              "project.review.perform", "project.requirement-chapter.review-settings.update", "project.predefined-test-environment.update",
              "project.test-environment.update", "project.test-environment-policy.update", "project.allowed-test-environments.update",
              "project.release-context.create", "project.release-context.update", "project.change-manifest.create", "project.change-manifest.update", "project.change-mapping.create", "project.change-mapping.update",
              "project.knowledge-guideline.create", "project.knowledge-guideline.update",
              "project.object-permission.create", "project.object-permission.update", "project.object-permission.delete", "project.presentation-settings.update",
              "project.user.create", "project.user.update", "project.user.delete", "project.user-group.create", "project.user-group.update", "project.user-group.delete", "project.user-group.members.add", "project.user-group.members.remove" };
            // Fixed field-name arrays for case rows and result rows, assigned once here. Their
            // element order follows the array literals.
            queryCaseFields = new[] { "id", "title", "testUnitId", "isQuick", "estimatedDurationSeconds" };
            queryResultFields = new[] { "id", "testCaseTitle", "testRunId", "testRunTitle", "testCaseId", "outcome", "outcomeModeCode", "completedUtc" };
            // Holds six prepare capability ids, one for each workbench kind. This single array is
            // shared by reference between the describe and prepare tool definitions.
            WorkbenchCapabilityIds = new[] { "project.ai-workbench.requirement-review.prepare", "project.ai-workbench.test-case-review.prepare", "project.ai-workbench.test-generation.prepare", "project.ai-workbench.test-design.prepare", "project.ai-workbench.test-selection.prepare", "project.ai-workbench.test-planning.prepare" };
        }
        /// <summary>
        /// Holds per-request state. Both fields are public and have to be assigned by the caller
        /// before the checks run.
        /// </summary>
        private sealed class CapabilityFilter
        {
            public ProjectSettings settings;
            public McpToolAccessProfile profile;
            /// <summary>
            /// A null settings object means no project-level restriction, so every id passes.
            /// Otherwise the decision is delegated to the feature attribute check for that id.
            /// </summary>
            internal bool IsAllowedBySettings(string id) => settings == null || ProjectFeatureAttribute.AllowsCapability(settings, id);
            /// <summary>
            /// Writing needs both gates to pass. The profile is consulted first and is dereferenced
            /// without a null check, so profile must be set, while settings may be null.
            /// </summary>
            internal bool CanWrite(string id) => profile.CanWriteCapability(id) && IsAllowedBySettings(id);
        }
        /// <summary>
        /// With Auto layout the runtime may order the two fields freely. The struct is only passed
        /// by ref, so the helper writes into the caller's JSON objects rather than into a copy.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct RequiredSchemaState
        {
            public JObject p;
            public JArray required;
        }
        /// <summary>
        /// Stores the schema under name and appends name to the required list. Calling it twice
        /// with the same name replaces the schema but lists the name twice in required.
        /// </summary>
        private static void AddRequiredSchema(string name, JObject schema, ref RequiredSchemaState a)
        {
            a.p[name] = schema;
            a.required.Add(name);
        }
        /// <summary>
        /// With the defaults, any string from 0 to 200 characters passes. For example,
        /// BoundedStringSchema(50) yields maxLength 50 and minLength 0. Nothing here checks that
        /// minimum is at most maximum.
        /// </summary>
        internal static JObject BoundedStringSchema(int maximum = 200, int minimum = 0) => new JObject { ["type"] = "string", ["maxLength"] = maximum, ["minLength"] = minimum };
        /// <summary>
        /// Has the same shape as RequiredSchemaState, with properties in place of p. It is used by
        /// AddRequiredProperty and follows the same by-ref pattern.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct RequiredPropertiesState
        {
            public JObject properties;
            public JArray required;
        }
        /// <summary>
        /// Works like AddRequiredSchema: it overwrites any existing schema for that name and adds
        /// the name to required each time it is called.
        /// </summary>
        private static void AddRequiredProperty(string name, JObject schema, ref RequiredPropertiesState a)
        { a.properties[name] = schema; a.required.Add(name); }
        /// <summary>
        /// A minLength of 1 rejects an empty source string. Values longer than 300 characters are
        /// also rejected.
        /// </summary>
        internal static JObject SourceSchema() => new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 300 };
        /// <summary>
        /// Produces an object schema whose "action" must equal the given constant, which lets
        /// several action schemas be told apart by that value. It also always requires "source".
        /// </summary>
        internal static JObject ActionSchema(string action, JObject optional = null, string requiredProperty = null)
        {
            // When optional is supplied, that same JObject is changed in place rather than copied.
            // Any existing "source" or "action" entries in it are overwritten.
            var p = optional ?? new JObject(); p["source"] = SourceSchema();
            p["action"] = new JObject { ["type"] = "string", ["const"] = action };
            // requiredProperty should name a key already defined in optional. Because
            // additionalProperties is false, a required key that has no schema in properties could
            // never be supplied, and every input would fail.
            var r = new JArray("source", "action"); if (requiredProperty != null) r.Add(requiredProperty);
            // For example, ActionSchema("delete") yields an object that requires source and
            // action, with source a string of 1 to 300 characters, action fixed to "delete", and
            // no other keys allowed.
            return new JObject { ["type"] = "object", ["additionalProperties"] = false, ["required"] = r, ["properties"] = p };
        }
    }
}
