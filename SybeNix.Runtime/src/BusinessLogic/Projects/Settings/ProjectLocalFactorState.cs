/*
 * Immutable snapshot of one user's stored factor row, revision included.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

public sealed record ProjectLocalFactorState(
    Guid Revision,
    string ProtectedSeed,
    long LastStep,
    string RecoveryHashes);
