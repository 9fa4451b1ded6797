namespace RuntimeWebMain.AI.Feedback;

/// <summary>Data classification of an evaluation candidate. Operational data must not be silently accepted as an evaluation case.</summary>
public enum AiEvaluationCandidateDataClassification
{
    /// <summary>Synthetic content without real project data.</summary>
    Synthetic = 1,
    /// <summary>Real data explicitly reviewed and redacted before the review action.</summary>
    ExplicitlyApprovedRedacted = 2
}
