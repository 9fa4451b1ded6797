/*
 * Declares the capability description that the catalog returns, and the request that names a
 * capability by identifier together with the context envelope to launch it with.
 */
using System.Collections.Generic;
using RuntimeWebMain.AI.Context;

namespace RuntimeWebMain.AI.Workbenches;

public sealed record AiWorkbenchCapability(
    string CapabilityId,
    string InputContractVersion,
    string Title,
    string Description,
    string ScenarioId,
    bool IsProviderBacked,
    IReadOnlyList<string> AcceptedContextEntities,
    string PreferredContextEntity,
    int MinimumContextReferences,
    int MaximumContextReferences,
    bool RequiresTestCaseCreationPermission = false,
    bool RequiresProjectManagementRole = false);

public sealed record AiWorkbenchLaunchRequest(
    string CapabilityId,
    ProjectAiContextEnvelope Context);
