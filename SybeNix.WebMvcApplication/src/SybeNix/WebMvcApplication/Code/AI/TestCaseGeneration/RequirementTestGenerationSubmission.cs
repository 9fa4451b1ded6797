using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration;

/// <summary>
/// Bundles an accepted submission receipt together with the corresponding execution binding.
/// </summary>
/// <param name="Receipt">
/// Typed receipt returned for the test case generation submission.
/// </param>
/// <param name="Binding">
/// Run binding persisted alongside the receipt.
/// </param>
public sealed record RequirementTestGenerationSubmission(
    AiExecutionReceiptModel Receipt,
    RequirementTestGenerationRunBinding Binding);
