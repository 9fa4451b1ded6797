/*
 * Checks a commit command against a stored generation result and returns cleaned copies of the
 * chosen candidates, in input order. The command must be confirmed, carry positive ids and hold
 * one to ten candidates. Each candidate id must be non-blank, unique and present in the
 * generation. Every text field is normalized and bounded, and any failure throws the commit
 * exception with InvalidRequest.
 */
using RuntimeWebMain.AI.TestCaseGeneration;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

/// <summary>
/// Validates client-visible commit input against the immutable generation
/// result.
/// </summary>
public static class RequirementTestGenerationCommitValidator
{
    public static IReadOnlyList<RequirementTestGenerationValidatedCandidate> Validate(
        RequirementTestGenerationCommitCommand command,
        RequirementTestGenerationModelResult generation)
    {
        ArgumentNullException.ThrowIfNull(command);
        ArgumentNullException.ThrowIfNull(generation);

        // Any failed check rejects the whole command, so no partial list is ever returned.
        if (!command.Confirmed ||
            command.RequirementId <= 0 ||
            command.TargetTestUnitId <= 0 ||
            command.Candidates is null ||
            command.Candidates.Count is < 1 or > 10)
            throw Invalid();

        // Keys compare ordinally, so candidate ids must match exactly, including case.
        Dictionary<string, RequirementTestGenerationCandidate> generated = generation.Candidates.ToDictionary(
            candidate => candidate.CandidateId,
            StringComparer.Ordinal);
        HashSet<string> seen = new(StringComparer.Ordinal);
        List<RequirementTestGenerationValidatedCandidate> valid = new(command.Candidates.Count);

        foreach (RequirementTestGenerationCommitCandidateCommand input in command.Candidates)
        {
            // A false result from seen.Add means the id was already sent, so a candidate repeated
            // in one command is rejected.
            if (input is null ||
                string.IsNullOrWhiteSpace(input.CandidateId) ||
                !seen.Add(input.CandidateId) ||
                !generated.ContainsKey(input.CandidateId))
            {
                throw Invalid();
            }

            string title = Normalize(input.Title, 300, required: true);
            string description = Normalize(input.Description, 2000, required: true);
            // Preconditions may be empty (0 to 10 entries), but steps need 1 to 20.
            if (input.Preconditions is null || input.Preconditions.Count > 10 ||
                input.Steps is null || input.Steps.Count is < 1 or > 20)
                throw Invalid();

            // Each precondition is required, so an entry that is blank after trimming rejects the
            // command.
            string[] preconditions = input.Preconditions.Select(value =>
                Normalize(value, 500, required: true)).ToArray();
            // ToArray runs the projection here, so a null step or bad text throws during
            // validation and not later.
            RequirementTestGenerationCommitStepCommand[] steps = input.Steps.Select(step =>
                step is null
                    ? throw Invalid()
                    : new RequirementTestGenerationCommitStepCommand(
                        Normalize(step.Action, 1000, required: true),
                        Normalize(step.ExpectedResult, 1000, required: true)))
                .ToArray();

            valid.Add(new RequirementTestGenerationValidatedCandidate(
                input.CandidateId,
                title,
                description,
                preconditions,
                steps));
        }
        return valid;
    }

    /// <summary>
    /// Line endings are unified before trimming and measuring, so "  a\r\nb\rc " becomes "a\nb\nc"
    /// with length 5. Other control characters than tab and newline are rejected.
    /// </summary>
    private static string Normalize(string? value, int maximumLength, bool required)
    {
        string normalized = (value ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n')
            .Trim();
        if (normalized.Length > maximumLength ||
            required && normalized.Length == 0 ||
            normalized.Any(character => char.IsControl(character) &&
                character is not '\t' and not '\n') ||
            ContainsMarkup(normalized))
            throw Invalid();
        return normalized;
    }

    /// <summary>
    /// Text counts as markup when '&lt;' is followed by a letter, '!' or '/' and some '&gt;'
    /// appears later. So "&lt;b&gt;" fails, while "a &lt; b &gt; c" passes because a space follows
    /// '&lt;'. The bound leaves room for at least one character after that next one.
    /// </summary>
    private static bool ContainsMarkup(string value)
    {
        for (int index = 0; index < value.Length - 2; index++)
        {
            if (value[index] != '<')
                continue;
            char next = value[index + 1];
            if (!(char.IsLetter(next) || next is '!' or '/'))
                continue;
            if (value.IndexOf('>', index + 2) >= 0)
                return true;
        }
        return false;
    }

    private static RequirementTestGenerationCommitException Invalid()
        => new(RequirementTestGenerationCommitErrorCode.InvalidRequest);
}
