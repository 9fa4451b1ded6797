/*
 * Declares an InvalidOperationException subtype that only forwards its message, plus three
 * positional records whose properties are init-only and whose equality compares every listed
 * value.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting
{
    public class RetestValidationException : InvalidOperationException
    {
        /// <summary>
        /// Only a message constructor is declared, so no inner exception can be attached through
        /// this type.
        /// </summary>
        public RetestValidationException(string message) : base(message)
        {
        }
    }

    public sealed record DashboardRetestAssignment(
        int TesterId,
        int CreatorId,
        string Environment,
        bool IncludeUntested,
        bool IncludeFailed,
        bool IncludeBlocked,
        string ComparisonToken,
        bool AcceptOldTemplate);

    public sealed record RetestHistoricalEvidence(
        int ItemID,
        string TableName,
        string PayloadHash,
        string Evidence);

    public sealed record RetestCreationStatus(
        Guid CreationID,
        int TestPlanID,
        int TestRunID,
        bool Completed);
}
