/*
 * Returns the gateway's execution snapshot for a workbench run only after confirming that the run
 * belongs to the given project and user. The capability id chooses which of four run stores to
 * ask. That store is queried with the execution id plus the project and user references, and a
 * non-null record counts as ownership. Unknown capability ids, or runs missing from the chosen
 * store, yield null without calling the gateway. Otherwise the gateway is asked with the same
 * references and the backend caller kind.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Context;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public sealed class AiWorkbenchResultReader(
    IRequirementReviewRunStore requirementReviews,
    ITestCaseReviewRunStore testCaseReviews,
    IRequirementTestGenerationRunStore testGenerations,
    ITestDesignRunStore testDesigns,
    IAiGateway gateway)
{
    public Task<AiExecutionSnapshotModel?> GetAsync(string capabilityId, Guid executionId, Project project, User user)
        => GetAsync(capabilityId, executionId, project, user, CancellationToken.None);

    public async Task<AiExecutionSnapshotModel?> GetAsync(string capabilityId, Guid executionId,
        Project project, User user, CancellationToken cancellationToken)
    {
        var projectReference = project.UniqueIDAsString;
        // Formatting with the invariant culture keeps the user reference string independent of the
        // server's culture settings.
        var userReference = user.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Only the store that matches the capability is awaited. For example,
        // "project.ai-workbench.test-design.prepare" queries the test design store. Any id outside
        // the four listed ones maps straight to false and performs no lookup at all.
        bool belongs = capabilityId switch
        {
            "project.ai-workbench.requirement-review.prepare" =>
                await requirementReviews.GetAsync(executionId, projectReference, userReference,
                    cancellationToken) != null,
            "project.ai-workbench.test-case-review.prepare" =>
                await testCaseReviews.GetAsync(executionId, projectReference, userReference,
                    cancellationToken) != null,
            "project.ai-workbench.test-generation.prepare" =>
                await testGenerations.GetAsync(executionId, projectReference, userReference,
                    cancellationToken) != null,
            "project.ai-workbench.test-design.prepare" =>
                await testDesigns.GetAsync(executionId, projectReference, userReference,
                    cancellationToken) != null,
            _ => false
        };
        if (!belongs) return null;

        // The gateway receives the same project and user references that were used for the
        // ownership check.
        return await gateway.GetAsync(executionId, new AiRequestContext
        {
            CallerKind = AiCallerKind.BackendPreAi,
            ProjectReference = projectReference,
            UserReference = userReference
        }, cancellationToken);
    }
}
