/*
 * Names the outcomes a release acceptance decision can record, each pinned to a fixed number.
 */
using System.Numerics;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>
/// Values start at 1, so default(ReleaseAcceptanceOutcome), which is 0, matches no named outcome.
/// </summary>
public enum ReleaseAcceptanceOutcome
{
    Accepted = 1,
    AcceptedWithConditions = 2,
    Rejected = 3,
    Revoked = 4,
    AcceptedWithKnownRisk = 5,
    NotAccepted = 6,
    Approved = 7,
    ApprovedWithConditions = 8,
}
