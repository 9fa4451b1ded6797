/*
 * Immutable snapshot of an exploratory session on a test plan, with charter, timebox, state,
 * timestamps and edit permission.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting
{
    /// <summary>
    /// ActiveSeconds is not derived here from AccumulatedSeconds and ActiveSinceUtc, so whoever
    /// constructs the record must supply all three.
    /// </summary>
    public sealed record ExploratorySession(
        Guid Id,
        int TestPlanId,
        string TestPlanName,
        int CreatorId,
        string CreatorName,
        string Title,
        string Charter,
        int TimeboxMinutes,
        ExploratorySessionState State,
        DateTime CreatedUtc,
        DateTime? StartedUtc,
        DateTime? CompletedUtc,
        DateTime? ActiveSinceUtc,
        long AccumulatedSeconds,
        string Summary,
        long Revision,
        bool CanEdit,
        long ActiveSeconds);
}
