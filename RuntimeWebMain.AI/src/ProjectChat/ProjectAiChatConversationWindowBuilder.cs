/*
 * Trims chat history to fit an estimated token budget. Only turns with both a question and an
 * answer count, and the newest ones up to the turn limit are kept. They are walked newest first,
 * so recent turns claim the budget before older ones. Each turn spends budget on references, then
 * its question, then its answer; the walk stops once the budget runs out. The result is then put
 * back in chronological order.
 */
namespace RuntimeWebMain.AI.ProjectChat;

public sealed class ProjectAiChatConversationWindowBuilder
{
    private const int EstimatedCharactersPerToken = 3;
    public IReadOnlyList<ProjectAiChatConversationContextTurn> Build(IEnumerable<ProjectAiChatConversationContextTurn> turns, ProjectAiChatMemoryLimits limits)
    {
        ArgumentNullException.ThrowIfNull(limits);
        if (turns is null || limits.MaximumHistoryTurns == 0)
            return [];
        var selected = turns.Where(turn => !string.IsNullOrWhiteSpace(turn.Question) && !string.IsNullOrWhiteSpace(turn.Answer))
            .TakeLast(limits.MaximumHistoryTurns).Reverse().ToArray();
        // Converts tokens to characters at about three per token, and checked makes an overflow
        // throw; for example, 1000 tokens gives 3000 characters.
        var remainingCharacters = checked(limits.MaximumHistoryTokens * EstimatedCharactersPerToken);
        var result = new List<ProjectAiChatConversationContextTurn>(selected.Length);
        foreach (var turn in selected)
        {
            var question = Limit(turn.Question, limits.MaximumPreviousQuestionCharacters);
            var answer = Limit(turn.Answer, limits.MaximumPreviousAnswerCharacters);
            if (remainingCharacters < 2)
                break;
            // References get at most a quarter of what remains, capped at 12000; with 3000
            // remaining they get 750.
            var references = SelectReferences(turn.ResultReferences, Math.Min(remainingCharacters / 4, 12000));
            remainingCharacters -= references.Sum(ReferenceLength);
            // The question gets at most a third of what remains, and never less than one, so Limit
            // is not asked for length zero.
            var questionBudget = Math.Min(question.Length, Math.Max(1, remainingCharacters / 3));
            question = Limit(question, questionBudget);
            remainingCharacters -= question.Length;
            var answerBudget = Math.Min(answer.Length, remainingCharacters);
            // Stopping here keeps any turn from being added without its answer; older turns are
            // dropped.
            if (answerBudget == 0)
                break;
            answer = Limit(answer, answerBudget);
            remainingCharacters -= answer.Length;
            result.Add(new(question, answer) { ResultReferences = references, ResultSummary = turn.ResultSummary });
        }
        result.Reverse();
        return result;
    }

    private static IReadOnlyList<ProjectAiChatConversationReference> SelectReferences(IReadOnlyList<ProjectAiChatConversationReference> references, int characterBudget)
    {
        var selected = new List<ProjectAiChatConversationReference>();
        var used = 0;
        // Only the first 40 references are tried, in order, and the loop stops at the first that
        // would exceed the budget, so shorter later ones are skipped.
        foreach (var reference in references.Take(40))
        {
            var length = ReferenceLength(reference);
            if (used + length > characterBudget)
                break;
            selected.Add(reference);
            used += length;
        }
        return selected;
    }

    /// <summary>
    /// Adds the text field lengths plus 16 per reference; null optional fields count as zero.
    /// </summary>
    private static int ReferenceLength(ProjectAiChatConversationReference reference) =>
        reference.SourceId.Length + reference.SourceKind.Length + reference.ObjectReference.Length + reference.DisplayName.Length
        + (reference.Entity?.Length ?? 0) + (reference.ObjectId?.Length ?? 0) + (reference.ResultId?.Length ?? 0) + (reference.ResultTitle?.Length ?? 0) + 16;

    /// <summary>
    /// Keeps maximumLength minus one characters plus an ellipsis, so "abcdef" limited to 4 becomes
    /// "abc…".
    /// </summary>
    private static string Limit(string value, int maximumLength) =>
        value.Length > maximumLength ? value[..(maximumLength - 1)] + "…" : value;
}
