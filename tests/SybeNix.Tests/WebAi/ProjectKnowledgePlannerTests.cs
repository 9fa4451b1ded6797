/*
 * Checks that the semantic planner reads a finished execution's result only when that result
 * belongs to the same execution and the same attempt as the snapshot it polled. FinishedGateway
 * receives every submit and poll; each poll reports success with sequence number 2 and a result
 * carrying a chosen execution id and attempt. PlanAsync wires the planner with the real request
 * factory, parsers, validator and normalizer over an empty catalog, with default options. When the
 * ids match, the result is read, and its null plan yields NotMapped. When they don't match, the
 * plan is Unavailable with a retryable error.
 */
using Microsoft.Extensions.Logging.Abstractions;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using Xunit;

namespace SybeNix.Tests.WebAi;

public sealed class ProjectKnowledgePlannerTests
{
    /// <summary>An execution that has finished with a result made by the given execution and attempt.</summary>
    sealed class FinishedGateway(Guid resultExecutionId, int resultAttempt) : IAiGateway
    {
        /// <summary>
        /// Each gateway hands out one fixed id on submit. GetAsync echoes back whatever id it is
        /// asked for.
        /// </summary>
        readonly Guid executionId = Guid.NewGuid();

        public Task<AiExecutionReceiptModel> SubmitAsync(AiExecutionRequestModel request, AiRequestContext context, CancellationToken cancellationToken)
            => Task.FromResult(new AiExecutionReceiptModel { ExecutionId = executionId });

        public Task<AiExecutionSnapshotModel> GetAsync(Guid id, AiRequestContext context, CancellationToken cancellationToken)
            => Task.FromResult(new AiExecutionSnapshotModel
            {
                ExecutionId = id, SequenceNumber = 2, Status = AiExecutionStatus.Succeeded,
                Result = new AiExecutionResultModel
                {
                    ExecutionId = resultExecutionId == Guid.Empty ? id : resultExecutionId, SequenceNumber = resultAttempt,
                    LogicalResultId = "result", OutputParts = [new() { Kind = AiOutputPartKind.Json, Json = """{"plan":null}""" }]
                }
            });

        public Task CancelAsync(Guid id, AiRequestContext context, CancellationToken cancellationToken) => Task.CompletedTask;
    }

    static Task<ProjectKnowledgeSemanticPlanningResult> PlanAsync(IAiGateway gateway)
    {
        var catalog = new ProjectKnowledgeCatalog();
        var planner = new ProjectKnowledgeSemanticPlanner(gateway, new ProjectKnowledgeSemanticPlanRequestFactory(catalog),
            new ProjectKnowledgeSemanticPlanJsonParser(new ProjectKnowledgePlanJsonParser(new ProjectKnowledgePlanValidator(catalog))),
            new ProjectKnowledgeSemanticPlanNormalizer(), new ProjectKnowledgeSemanticPlannerOptions(), TimeProvider.System,
            NullLogger<ProjectKnowledgeSemanticPlanner>.Instance);
        // The question is planned with an empty second argument, as a web caller.
        return planner.CreatePlanAsync("Which test cases failed?", [], new AiRequestContext { CallerKind = AiCallerKind.Web }, CancellationToken.None);
    }

    [Fact]
    public async Task OnlyAResultOfTheExecutionsOwnAttemptIsRead()
    {
        // Matching execution and attempt: the result is read, and its null plan gives NotMapped
        // rather than an error.
        Assert.Equal(ProjectKnowledgeSemanticPlanningStatus.NotMapped, (await PlanAsync(new FinishedGateway(Guid.Empty, 2))).Status);

        // A result of an earlier attempt, or of another execution, counts as incomplete and may be retried.
        foreach (var gateway in new[] { new FinishedGateway(Guid.Empty, 1), new FinishedGateway(Guid.NewGuid(), 2) })
        {
            // Gateway one returns an attempt of 1; gateway two returns another execution's id.
            // Both must be treated as having no usable result.
            var planned = await PlanAsync(gateway);
            Assert.Equal(ProjectKnowledgeSemanticPlanningStatus.Unavailable, planned.Status);
            Assert.True(planned.Error!.IsRetryable);
        }
    }
}
