/*
 * Signals a triage conflict as an InvalidOperationException with a fixed message text, and carries
 * the current revision the caller passes in so that handlers can read it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.FailureGroups
    {
    /// <summary>
    /// Exception for updated or deleted triage records.
    /// </summary>
    public sealed class FailureGroupTriageConflictException : InvalidOperationException
        {
        public FailureGroupTriageConflictException(int currentRevision) : base("FailureGroupTriageConflict")
            {
            CurrentRevision = currentRevision;
            }
        public int CurrentRevision { get; }
        }
    }
