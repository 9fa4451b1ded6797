
/*
 * Immutable value pairing a capability with an integer score and reason text.
 */
namespace RuntimeWebMain.AI.Workbenches {
    /// <summary>
    /// Positional record, so two matches are equal when all three values are equal.
    /// </summary>
    public sealed record AiWorkbenchIntentMatch(
        AiWorkbenchCapability Capability
        , int Score
        , string Reason
    );
}
