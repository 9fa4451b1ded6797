/*
 * Risk levels start at 1, so a default zero value matches no named member.
 */
namespace RuntimeWebMain.AI.ReleaseRisk;

public enum ProjectReleaseRiskLevel
{
    Clear = 1,
    Elevated = 2,
    High = 3,
    Unknown = 4,
    Warning = 5,
    NeedsAttention = 6,
    Blocking = 7,
    Review = 8,
    Low = 9,
    Moderate = 10,
    Medium = 11,
    Critical = 12,
    Blocked = 13
}
