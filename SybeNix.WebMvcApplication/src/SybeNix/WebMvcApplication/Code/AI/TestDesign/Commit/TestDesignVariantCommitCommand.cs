namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// Carries one explicit request to materialize the current exaktes Verfahren.
/// </summary>
/// <param name="TestCaseId">Target TestCase ID selected in TestWorkOrder.</param>
/// <param name="ClientCommitId">Client idempotency UUID.</param>
/// <param name="Confirmed">Whether the user explicitly confirmed the add action.</param>
/// <param name="Selection">Current design plan.</param>
public sealed record TestDesignVariantCommitCommand(
    int TestCaseId,
    Guid ClientCommitId,
    bool Confirmed,
    TestDesignSelection Selection);
