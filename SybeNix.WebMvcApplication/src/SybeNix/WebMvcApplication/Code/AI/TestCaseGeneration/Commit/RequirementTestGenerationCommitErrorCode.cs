/*
 * Reasons a commit of generated requirement tests can fail, numbered from 1.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

public enum RequirementTestGenerationCommitErrorCode
{
    InvalidRequest = 1,
    Outdated = 2,
    NotAvailable = 3,
    ReviewChanged = 4
}
