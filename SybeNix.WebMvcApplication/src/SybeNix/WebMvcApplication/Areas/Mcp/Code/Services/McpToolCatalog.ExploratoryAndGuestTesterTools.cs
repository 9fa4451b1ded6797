/*
 * Builds JSON Schema fragments and MCP tool definitions for exploratory-testing sessions, finding
 * conversion and guest tester invitations. ProjectActionPrepareAlternatives returns a list of
 * object schemas, one per capability group: a generic alternative whose capabilityId is an enum of
 * ids with no dedicated argument shape, then one alternative per special capability that pairs a
 * const capabilityId with its own arguments schema. ExploratoryTestingTools assembles read tool
 * definitions through ExploratoryTool, which fixes their domain, capability and agent help.
 * GuestTesterTool derives one definition from a tool name. The methods keep no state of their own;
 * each call builds new JObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.Api;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolCatalog
{
    /// <summary>
    /// Each alternative constrains capabilityId, either to an enum or to a const. Only the
    /// specialised alternatives also describe arguments, so ids that stay in the generic enum carry
    /// no argument constraint here.
    /// </summary>
    private static JArray ProjectActionPrepareAlternatives()
    {
        // The enum excludes every exploratory write id and the seven ids that get their own
        // alternative below. A newly specialised id must be added to this exclusion list as well
        // as to its own Add, or it would appear both in the enum and in a const alternative.
        // Except also removes duplicate ids from the result.
        var alternatives = new JArray(new JObject
        {
            [ "type" ] = "object",
            [ "properties" ] = new JObject { [ "capabilityId" ] = new JObject
            {
                [ "type" ] = "string",
                [ "enum" ] = new JArray(ProjectActionCapabilityIds
                .Except(ExploratoryTestingCapabilities.Writes)
                .Except(new[]
                {
                    "project.library-baseline.create",
                    "project.standards.apply",
                    "project.requirement-chapter.review-settings.update",
                    "project.requirements.promoted-attributes.update",
                    "project.requirements.object-attributes.apply",
                    "project.test-run.create",
                    "project.regression-suite.run-create",
                }))
            }
        }
        });
        // Reuses the argument shape defined by LibraryBaselineApiContract instead of restating it
        // here.
        alternatives.Add(new JObject
        {
            [ "type" ] = "object",
            [ "properties" ] = new JObject
            {
                [ "capabilityId" ] = new JObject { [ "const" ] = "project.library-baseline.create" },
                [ "arguments" ] = LibraryBaselineApiContract.CreateArguments()
            }
        });
        alternatives.Add(new JObject
        {
            [ "type" ] = "object",
            [ "properties" ] = new JObject
            {
                [ "capabilityId" ] = new JObject { [ "const" ] = "project.standards.apply" },
                [ "arguments" ] = StandardsRequestSchema()
            }
        });
        // itemId starts at 1, but reviewUserGroupId accepts 0, which the description gives the
        // inherit-default meaning. Both fields are required, so callers must send 0 explicitly to
        // inherit.
        alternatives.Add(new JObject
        {
            [ "type" ] = "object",
            [ "properties" ] = new JObject
            {
                [ "capabilityId" ] = new JObject { [ "const" ] = "project.requirement-chapter.review-settings.update" },
                [ "arguments" ] = new JObject
                {
                    [ "type" ] = "object",
                    [ "properties" ] = new JObject
                    {
                        [ "itemId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = int.MaxValue },
                        [ "reviewUserGroupId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 0, [ "maximum" ] = int.MaxValue, [ "description" ] = "0 inherits the project default review group." }
                    },
                    [ "required" ] = new JArray("itemId", "reviewUserGroupId"),
                    [ "additionalProperties" ] = false
                }
            }
        });
        // The remaining specialised ids take their shapes from shared helpers. Each helper returns
        // a complete alternative object, including its capabilityId const.
        alternatives.Add(RequirementAttributePrepareSchema("project.requirements.promoted-attributes.update"));
        alternatives.Add(RequirementAttributePrepareSchema("project.requirements.object-attributes.apply"));
        alternatives.Add(TestRunCreationPrepareSchema());
        alternatives.Add(RegressionSuiteRunPrepareSchema());
        // Each exploratory write id produces exactly one alternative, so adding an id to
        // ExploratoryTestingCapabilities.Writes adds one alternative here.
        foreach (var capabilityId in ExploratoryTestingCapabilities.Writes) {
            // Finding conversion uses its own argument schema and skips the shared build below
            // through continue.
            if (capabilityId == "project.exploratory-testing.convert-finding") {
                alternatives.Add(new JObject {
                    [ "type" ] = "object",
                    [ "properties" ] = new JObject {
                        [ "capabilityId" ] = new JObject { [ "const" ] = capabilityId },
                        [ "arguments" ] = FindingConversionArgumentsSchema()
                    }
                });
                continue;
            }
            // Any write id that is neither create, edit-planned nor transition falls through to
            // the entry branch (kind and text). That branch serves add-entry and any other
            // unmatched id.
            var creating = capabilityId == "project.exploratory-testing.create";
            var editing = capabilityId == "project.exploratory-testing.edit-planned";
            var transitioning = capabilityId == "project.exploratory-testing.transition";
            // Every write carries a requestId. The first branch adds testPlanId for create, and
            // every other id targets an existing session with a revision value of at least 0.
            var properties = new JObject {
                [ "requestId" ] = OverviewGuid()
            };
            if (creating) {
                properties [ "testPlanId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1 };
            } else {
                properties [ "sessionId" ] = OverviewGuid();
                properties [ "expectedRevision" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 0 };
            }
            if (creating || editing) {
                properties [ "title" ] = ExploratoryTextSchema(200);
                properties [ "charter" ] = ExploratoryTextSchema(8000);
                // A timebox is 1 to 480 minutes.
                properties [ "timeboxMinutes" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = 480 };
            } else if (transitioning) {
                properties [ "transition" ] = new JObject {
                    [ "type" ] = "string",
                    [ "enum" ] = new JArray("Start", "Pause", "Resume", "Complete")
                };
            } else {
                properties [ "kind" ] = new JObject {
                    [ "type" ] = "string",
                    [ "enum" ] = new JArray("Note", "Question", "Finding")
                };
                properties [ "text" ] = ExploratoryTextSchema(8000);
            }
            // The required list is captured before summary and evidence are added, so those two
            // stay optional in the base schema. For transition, requestId, sessionId,
            // expectedRevision and transition are required. For add-entry, requestId, sessionId,
            // expectedRevision, kind and text are required.
            var requiredProperties = new JArray(properties.Properties().Select(property => property.Name));
            if (transitioning) {
                properties [ "summary" ] = ExploratoryTextSchema(8000);
            }
            // Evidence is optional, but when present both fileName and contentBase64 are required
            // and no other keys are allowed. The base64 length is capped by
            // ArchiveApiMaximumBase64Length.
            if (capabilityId == "project.exploratory-testing.add-entry") {
                properties [ "evidence" ] = new JObject {
                    [ "type" ] = "object",
                    [ "additionalProperties" ] = false,
                    [ "required" ] = new JArray("fileName", "contentBase64"),
                    [ "properties" ] = new JObject {
                        [ "fileName" ] = ExploratoryTextSchema(255),
                        [ "contentBase64" ] = ExploratoryTextSchema(ArchiveApiMaximumBase64Length)
                    }
                };
            }
            var argumentsSchema = new JObject {
                [ "type" ] = "object",
                [ "properties" ] = properties,
                [ "required" ] = requiredProperties,
                [ "additionalProperties" ] = false
            };
            // The two branches split on the transition value, so valid input matches exactly one
            // of them. Complete must come with summary. Start, Pause or Resume match the second
            // branch with or without a summary. Complete without a summary matches neither branch
            // and is rejected.
            if (transitioning) {
                argumentsSchema [ "oneOf" ] = new JArray(
                    new JObject {
                        [ "type" ] = "object",
                        [ "required" ] = new JArray("summary"),
                        [ "properties" ] = new JObject { [ "transition" ] = new JObject { [ "const" ] = "Complete" } }
                    },
                    new JObject {
                        [ "type" ] = "object",
                        [ "properties" ] = new JObject {
                            [ "transition" ] = new JObject {
                                [ "type" ] = "string",
                                [ "enum" ] = new JArray("Start", "Pause", "Resume")
                            }
                        }
                    }
                );
            }
            alternatives.Add(new JObject
            {
                [ "type" ] = "object",
                [ "properties" ] = new JObject { [ "capabilityId" ] = new JObject { [ "const" ] = capabilityId }, [ "arguments" ] = argumentsSchema }
            });
        }
        return alternatives;
    }

    /// <summary>
    /// Sets only a maximum length. No minLength is given, so empty strings pass.
    /// </summary>
    private static JObject ExploratoryTextSchema(int max) => new()
    {
        [ "type" ] = "string",
        [ "maxLength" ] = max
    };

    /// <summary>
    /// The array is sized as 3 plus the conversion tools. The conversion tools come first, followed
    /// by the list, read and evidence tools. The literal 3 must match the number of assignments
    /// below: adding a tool without raising it overflows the array, and removing one leaves a null
    /// slot.
    /// </summary>
    private static McpToolDefinition[] ExploratoryTestingTools()
    {
        var conversion = FindingConversionTools();
        var result = new McpToolDefinition[3 + conversion.Length];
        var index = 0;
        conversion.CopyTo(result, index);
        index += conversion.Length;
        // No required names are passed, so both testPlanId and limit are optional. limit defaults
        // to 100 and is capped at 100.
        result [ index ] = ExploratoryTool(
            "garravio_exploratory_sessions_list",
            "List exploratory sessions",
            "List readable exploratory sessions, optionally for a test plan. LimitReached identifies truncated results; sessions do not affect test results.",
            new JObject {
                [ "testPlanId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1 },
                [ "limit" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = 100, [ "default" ] = 100 }
            });
        index++;
        result [ index ] = ExploratoryTool(
            "garravio_exploratory_session_read",
            "Read exploratory session",
            "Read the permission-checked session, current revision and chronological immutable entries, without file bytes.",
            new JObject { [ "sessionId" ] = OverviewGuid() }, "sessionId");
        index++;
        result [ index ] = ExploratoryTool(
            "garravio_exploratory_evidence_read",
            "Read exploratory evidence",
            "Read evidence belonging to the exact readable session and entry, as base64. At most 8 MiB; no local path or external URL is accepted.",
            new JObject { [ "sessionId" ] = OverviewGuid(), [ "entryId" ] = OverviewGuid() }, "sessionId", "entryId");
        return result;
    }

    /// <summary>
    /// Every tool built here gets the read capability and the exploratory domain, whatever its
    /// name, and shares the same agent help text. The params array becomes the schema's required
    /// list; with no names, that list is empty.
    /// </summary>
    private static McpToolDefinition ExploratoryTool(string name, string title, string description, JObject properties, params string[] required) => new()
    {
        Name = name,
        Title = title,
        Description = description,
        Domain = "project.exploratory-testing",
        CapabilityId = "project.exploratory-testing.read",
        RequiresProject = true,
        InputSchema = new JObject { [ "type" ] = "object", [ "additionalProperties" ] = false, [ "properties" ] = properties, [ "required" ] = new JArray(required) },
        RelatedFunctions = new[] { "garravio_exploratory_session_read", "garravio_project_action_prepare", "garravio_project_action_commit" },
        AgentHelp = new McpAgentHelp {
            Description = "Writes use project.exploratory-testing.create, edit-planned, transition, add-entry or convert-finding through prepare/commit. Supply requestId (UUID), and sessionId/expectedRevision for changes. Create: testPlanId,title,charter,timeboxMinutes (1..480). Edit-planned: title,charter,timeboxMinutes. Transition: transition (Start/Pause/Resume/Complete), summary required for Complete. Add-entry: kind (Note/Question/Finding), text, optional evidence {fileName,contentBase64}, at most 512 KiB. Title max 200; charter/text/summary max 8000. Identity always comes from the authenticated caller. Convert-finding: sessionId,entryId,requestId,targetTestUnitId,title (max 500),description,prerequisites,steps,expectedResults (max 8000 each). It copies a Finding into one normal case, including existing evidence; no expectedRevision or uploaded bytes. Read and present the preview before explicit commit; completed sessions remain immutable but their readable Findings can be copied."
        }
    };

    /// <summary>
    /// Both conversion tools are routed through ExploratoryTool, so they also get the exploratory
    /// read capability.
    /// </summary>
    private static McpToolDefinition[] FindingConversionTools() => new[]
    {
        ExploratoryTool(
            "garravio_exploratory_finding_conversion_context",
            "Read finding conversion context",
            "Read one Finding and currently permitted destination folders, or its readable existing test case. Completed sessions are allowed. Conversion copies existing evidence up to 8 MiB without changing the source; it requires explicit prepare/commit and never generates expected results.",
            new JObject {
                [ "sessionId" ] = OverviewGuid(),
                [ "entryId" ] = OverviewGuid(),
                [ "query" ] = ExploratoryTextSchema(200),
                [ "selectedTargetTestUnitId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = int.MaxValue, [ "description" ] = "Optional chosen folder, resolved independently of this search page and returned only while creation is permitted." },
                [ "skip" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 0, [ "maximum" ] = 100000, [ "default" ] = 0 },
                [ "take" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = 200, [ "default" ] = 50 }
            }, "sessionId", "entryId"),
        ExploratoryTool(
            "garravio_exploratory_finding_conversion_origin",
            "Read test case finding origin",
            "Read protected finding origin for one currently readable normal test case. Source IDs and title are returned only while the source remains readable and its conversion receipt matches. Otherwise only a generic origin hint is returned. No settings, internal actor bindings or source paths are exposed.",
            new JObject { [ "testCaseId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = int.MaxValue } },
            "testCaseId")
    };

    /// <summary>
    /// All nine properties are required, because the required list is taken from the properties
    /// object itself. title needs at least one character, while the other text fields accept empty
    /// strings up to 8000 characters.
    /// </summary>
    private static JObject FindingConversionArgumentsSchema()
    {
        var properties = new JObject {
            [ "sessionId" ] = OverviewGuid(),
            [ "entryId" ] = OverviewGuid(),
            [ "requestId" ] = OverviewGuid(),
            [ "targetTestUnitId" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = int.MaxValue },
            [ "title" ] = new JObject { [ "type" ] = "string", [ "minLength" ] = 1, [ "maxLength" ] = 500 },
            [ "description" ] = ExploratoryTextSchema(8000),
            [ "prerequisites" ] = ExploratoryTextSchema(8000),
            [ "steps" ] = ExploratoryTextSchema(8000),
            [ "expectedResults" ] = ExploratoryTextSchema(8000)
        };
        return new JObject {
            [ "type" ] = "object",
            [ "additionalProperties" ] = false,
            [ "properties" ] = properties,
            [ "required" ] = new JArray(properties.Properties().Select(property => property.Name))
        };
    }

    /// <summary>
    /// The title, description and capability follow the name, and any name other than read or
    /// revoke gets the invite values. An unrecognised name still matches none of the property
    /// branches below, so its schema holds only runId.
    /// </summary>
    private static McpToolDefinition GuestTesterTool(string name)
    {
        var (title, description, capabilityId) = name switch {
            GuestTesterRead => ("Read guest tester invitations / Gasttester-Einladungen lesen", "Lists visible planned cases, assignments and invitation progress for a run you can edit. Optionally checks freshness of a readable saved target snapshot.", "project.guest-tester.read"),
            GuestTesterRevoke => ("Revoke a guest tester invitation / Gasttester-Einladung widerrufen", "Revokes a guest tester invitation and its sessions. Previously saved results remain.", "project.guest-tester.revoke"),
            _ => ("Invite a guest tester / Gasttester einladen", "Create an invitation. Supply caseIds or allUnassigned. Treat the URL returned once as a bearer secret.", "project.guest-tester.invite")
        };
        // runId is required for all three tools. Its schema is built by HandoverInteger with 1.
        var properties = new JObject {
            [ "runId" ] = HandoverInteger(1)
        };
        var required = new JArray("runId");
        // The read tool adds only an optional snapshotId in UUID format.
        if (name == GuestTesterRead) {
            properties [ "snapshotId" ] = new JObject { [ "type" ] = "string", [ "format" ] = "uuid" };
        } else if (name == GuestTesterInvite) {
            properties [ "requestId" ] = new JObject { [ "type" ] = "string", [ "format" ] = "uuid" };
            properties [ "name" ] = new JObject { [ "type" ] = "string", [ "minLength" ] = 1, [ "maxLength" ] = 200 };
            properties [ "email" ] = new JObject { [ "type" ] = "string", [ "maxLength" ] = 254 };
            properties [ "greeting" ] = new JObject { [ "type" ] = "string", [ "maxLength" ] = 2000 };
            properties [ "validityDays" ] = new JObject { [ "type" ] = "integer", [ "minimum" ] = 1, [ "maximum" ] = 30 };
            properties [ "caseIds" ] = new JObject { [ "type" ] = "array", [ "items" ] = HandoverInteger(1) };
            properties [ "allUnassigned" ] = new JObject { [ "type" ] = "boolean" };
            properties [ "coordinated" ] = new JObject { [ "type" ] = "boolean", [ "description" ] = "Assign open cases exclusively and preserve already recorded results. With allUnassigned, also exclude internal assignments." };
            required.Add("requestId"); required.Add("name"); required.Add("validityDays");
        } else if (name == GuestTesterRevoke) {
            properties [ "invitationId" ] = new JObject { [ "type" ] = "string", [ "format" ] = "uuid" };
            required.Add("invitationId");
        }
        // ReadOnly and RequiresWriteAccess are complements of the same name check, so only the
        // read tool is read-only. These tools use the test-execution domain, unlike the
        // exploratory tools.
        return new McpToolDefinition {
            Name = name, Title = title, Description = description, CapabilityId = capabilityId,
            Domain = "project.test-execution",
            RequiresProject = true, ReadOnly = name == GuestTesterRead, RequiresWriteAccess = name != GuestTesterRead,
            RelatedFunctions = new[] { GuestTesterRead, GuestTesterInvite, GuestTesterRevoke },
            InputSchema = new JObject { [ "type" ] = "object", [ "additionalProperties" ] = false, [ "properties" ] = properties, [ "required" ] = required }
        };
    }
}
