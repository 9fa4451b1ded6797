namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// Captures the outcome of one materialization or replay attempt.
/// </summary>
/// <param name="AddedCount">Number of new variants that were inserted.</param>
/// <param name="ExistingCount">Number of combinations that were already existing.</param>
/// <param name="VariantCount">Total persisted variants for the target case.</param>
/// <param name="WasReplay">Whether the commit was an idempotent replay.</param>
public sealed record TestDesignVariantCommitResult(
    int AddedCount,
    int ExistingCount,
    int VariantCount,
    bool WasReplay);
