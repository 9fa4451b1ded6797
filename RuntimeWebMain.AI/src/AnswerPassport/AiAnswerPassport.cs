using SybeNix.RuntimeClientServerShared;

namespace RuntimeWebMain.AI.AnswerPassport
{
    /// <summary>Public customer calculation disclosure without schema, formula, or restricted-data details.</summary>
    /// <remarks>Important business rule: only an output class and counts cross this boundary.</remarks>
    public sealed record AiAnswerPassportCalculation(
        int ResultNumber,
        string Title,
        AiAnswerCalculationKind Kind,
        long? AuthorizedMatchCount,
        int DisplayedRowCount,
        bool IsTruncated);

    /// <summary>Versioned customer-safe explanation of a validated runtime-evidence answer.</summary>
    /// <remarks>
    /// Important business rule: anonymous and restricted-preview sessions receive no row passport. Operational
    /// passport exists only after current authorized structured result execution exposes safe control facts;
    /// it can describe evidence and limitations but can never authorize visibility or certify an answer.
    /// </remarks>
    public sealed record AiAnswerPassport(
        string Version,
        string CapabilityId,
        string PlanFingerprint,
        string QueryContractVersion,
        AiAnswerPassportDerivation Derivation,
        DateTime EvaluatedUtc,
        DateTime? OldestSourceDataUtc,
        int StepCount,
        int AppliedConstraintCount,
        int MaximumResultLimit,
        int ContextReferenceCount,
        int FactCount,
        int DerivedMetricCount,
        int VisibleSourceCount,
        int DisplayedRowCount,
        long AuthorizedMatchCount,
        bool IsTruncated,
        AiAnswerPassportCompleteness Completeness,
        IReadOnlyList<AiAnswerPassportCalculation> Calculations,
        IReadOnlyList<AiAnswerPassportLimitation> Limitations,
        IReadOnlyList<AiAnswerClaimClass> ClaimClasses);
}
