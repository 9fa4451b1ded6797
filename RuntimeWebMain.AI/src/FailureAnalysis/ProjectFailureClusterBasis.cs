/*
 * The grounds for grouping failures into a cluster; no member is 0.
 */
#nullable disable
namespace RuntimeWebMain.AI.FailureAnalysis;

public enum ProjectFailureClusterBasis {
    SharedDefectReferences = 1,
    MatchingEvidenceSignature = 2,
    IndividualResult = 3,
    IndividualFailure = 4
}
