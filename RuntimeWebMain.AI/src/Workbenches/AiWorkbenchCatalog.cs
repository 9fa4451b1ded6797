/*
 * Defines the fixed set of AI workbench capabilities and looks one up by identifier. GetAll builds
 * the six entries anew on each call. Get runs GetAll and returns the first entry whose
 * CapabilityId matches. Each entry states which context entity kinds it accepts and which it
 * prefers, how many references it needs, whether a provider backs it, and any extra permission or
 * role it requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RuntimeWebMain.AI.Workbenches;

public static class AiWorkbenchCatalog
{
    /// <summary>
    /// All entries share the launch contract ai-workbench-launch/v1. The four provider-backed
    /// entries accept exactly one reference of a single kind. Test selection and test planning are
    /// not provider-backed and may start with zero references.
    /// </summary>
    public static IReadOnlyList<AiWorkbenchCapability> GetAll()
    {
        // Only test generation sets RequiresTestCaseCreationPermission, and only test planning
        // sets RequiresProjectManagementRole; the other entries take the false defaults. Test
        // selection is the one entry that takes several kinds, allowing up to three references and
        // preferring test_plan.
        return
        [
            new(
                CapabilityId: "project.ai-workbench.requirement-review.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.RequirementReviewTitle,
                Description: AiWorkbenchLocalization.RequirementReviewDescription,
                ScenarioId: "review/requirements-v1",
                IsProviderBacked: true,
                AcceptedContextEntities: ["requirement"],
                PreferredContextEntity: "requirement",
                MinimumContextReferences: 1,
                MaximumContextReferences: 1),
            new(
                CapabilityId: "project.ai-workbench.test-case-review.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.TestCaseReviewTitle,
                Description: AiWorkbenchLocalization.TestCaseReviewDescription,
                ScenarioId: "review/tests-v1",
                IsProviderBacked: true,
                AcceptedContextEntities: ["test_case"],
                PreferredContextEntity: "test_case",
                MinimumContextReferences: 1,
                MaximumContextReferences: 1),
            new(
                CapabilityId: "project.ai-workbench.test-generation.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.TestGenerationTitle,
                Description: AiWorkbenchLocalization.TestGenerationDescription,
                ScenarioId: "generate/tests-from-requirement-v1",
                IsProviderBacked: true,
                AcceptedContextEntities: ["requirement"],
                PreferredContextEntity: "requirement",
                MinimumContextReferences: 1,
                MaximumContextReferences: 1,
                RequiresTestCaseCreationPermission: true),
            new(
                CapabilityId: "project.ai-workbench.test-design.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.TestDesignTitle,
                Description: AiWorkbenchLocalization.TestDesignDescription,
                ScenarioId: "design/test-data-v1",
                IsProviderBacked: true,
                AcceptedContextEntities: ["test_case"],
                PreferredContextEntity: "test_case",
                MinimumContextReferences: 1,
                MaximumContextReferences: 1),
            new(
                CapabilityId: "project.ai-workbench.test-selection.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.TestSelectionTitle,
                Description: AiWorkbenchLocalization.TestSelectionDescription,
                ScenarioId: "project-ai-test-selection",
                IsProviderBacked: false,
                AcceptedContextEntities: ["test_plan", "release_context", "requirement"],
                PreferredContextEntity: "test_plan",
                MinimumContextReferences: 0,
                MaximumContextReferences: 3),
            new(
                CapabilityId: "project.ai-workbench.test-planning.prepare",
                InputContractVersion: "ai-workbench-launch/v1",
                Title: AiWorkbenchLocalization.TestPlanningTitle,
                Description: AiWorkbenchLocalization.TestPlanningDescription,
                ScenarioId: "test-planning",
                IsProviderBacked: false,
                AcceptedContextEntities: ["release_context"],
                PreferredContextEntity: "release_context",
                MinimumContextReferences: 0,
                MaximumContextReferences: 1,
                RequiresProjectManagementRole: true)
        ];
    }

    /// <summary>
    /// Returns null for a null, empty or whitespace identifier, and for an identifier that no entry
    /// has.
    /// </summary>
    public static AiWorkbenchCapability? Get(string capabilityId)
    {
        // The comparison is ordinal and ignores case, so
        // "PROJECT.AI-WORKBENCH.TEST-PLANNING.PREPARE" finds the test-planning entry. If two
        // identifiers ever differed only by case, the earlier entry would win.
        return string.IsNullOrWhiteSpace(capabilityId)
            ? null
            : GetAll().FirstOrDefault(
                item => string.Equals(item.CapabilityId, capabilityId, StringComparison.OrdinalIgnoreCase));
    }
}
