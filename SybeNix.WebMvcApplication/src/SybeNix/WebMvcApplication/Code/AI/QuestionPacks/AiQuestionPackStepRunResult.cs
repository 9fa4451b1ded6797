/*
 * Immutable outcome of one question pack step: status, authorized match and visible source counts,
 * tables, notes, an optional answer passport and a message.
 */
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.QuestionPacks;

public sealed record AiQuestionPackStepRunResult(
    string StepId,
    string Title,
    string Question,
    bool IsRequired,
    AiQuestionPackStepStatus Status,
    long AuthorizedMatchCount,
    int VisibleSourceCount,
    IReadOnlyList<AiQuestionPackTableResult> Tables,
    IReadOnlyList<string> Notes,
    AiAnswerPassport? AnswerPassport,
    string Message);
