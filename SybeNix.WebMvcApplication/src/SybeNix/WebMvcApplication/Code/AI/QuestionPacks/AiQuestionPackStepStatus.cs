/*
 * Outcome of one step in an AI question pack, numbered from 1.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

public enum AiQuestionPackStepStatus
{
    Complete = 1,
    Empty = 2,
    Limited = 3,
    Unavailable = 4
}
