using SybeNix.RuntimeClientServerShared;

namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Persisted Project-AI conversation-memory mode and user-defined size bounds.</summary>
public sealed record ProjectAiChatMemoryConfiguration
{
    /// <summary>Current serialized configuration version.</summary>
    public const int CurrentVersion = 1;

    /// <summary>Gets the serialized configuration version.</summary>
    public int Version { get; init; } = CurrentVersion;

    /// <summary>Gets the selected context-sizing policy.</summary>
    public ProjectAiChatMemoryMode Mode { get; init; } = ProjectAiChatMemoryMode.Standard;

    /// <summary>Gets the number of recent user questions eligible for deterministic follow-up reuse (<c>0</c>–<c>20</c>).</summary>
    public int MaximumHistoryTurns { get; init; } = 6;

    /// <summary>Gets the character limit for each retained user question (<c>500</c>–<c>4000</c>).</summary>
    public int MaximumPreviousQuestionCharacters { get; init; } = 2000;

    /// <summary>Gets the character limit for each retained assistant answer (<c>1000</c>–<c>8000</c>).</summary>
    public int MaximumPreviousAnswerCharacters { get; init; } = 4000;

    /// <summary>Gets the total context-token budget reserved for prior turns (<c>2000</c>–<c>64000</c>).</summary>
    public int MaximumHistoryTokens { get; init; } = 16_000;
}

/// <summary>Resolved conversation-memory limits eligible for use in a Project-AI request or preview.</summary>
/// <param name="Mode">The mode from which these limits were resolved.</param>
/// <param name="MaximumHistoryTurns">Maximum recent user turns eligible for reuse.</param>
/// <param name="MaximumPreviousQuestionCharacters">Question character limit applied before later turns fit the total budget.</param>
/// <param name="MaximumPreviousAnswerCharacters">Answer character limit applied before later turns fit the total budget.</param>
/// <param name="MaximumHistoryTokens">Total estimated tokens reserved for prior turns.</param>
/// <param name="ProviderMaximumContextTokens">Selected model's maximum context size when known.</param>
/// <param name="UsesProviderContextWindow">Whether the provider context size informed Automatic mode.</param>
public sealed record ProjectAiChatMemoryLimits(
    ProjectAiChatMemoryMode Mode,
    int MaximumHistoryTurns,
    int MaximumPreviousQuestionCharacters,
    int MaximumPreviousAnswerCharacters,
    int MaximumHistoryTokens,
    int? ProviderMaximumContextTokens,
    bool UsesProviderContextWindow);

/// <summary>Resolves and validates Project-AI memory modes and custom limits.</summary>
public static class ProjectAiChatMemoryPolicy
{
    /// <summary>Minimum number of retained user turns.</summary>
    public const int MinimumHistoryTurns = 0;

    /// <summary>Maximum number of retained user turns accepted by configuration.</summary>
    public const int MaximumHistoryTurns = 20;

    /// <summary>Minimum per-question character limit.</summary>
    public const int MinimumPreviousQuestionCharacters = 500;

    /// <summary>Maximum per-question character limit.</summary>
    public const int MaximumPreviousQuestionCharacters = 4000;

    /// <summary>Minimum per-answer character limit.</summary>
    public const int MinimumPreviousAnswerCharacters = 1000;

    /// <summary>Maximum per-answer character limit.</summary>
    public const int MaximumPreviousAnswerCharacters = 8000;

    /// <summary>Minimum total history-token budget.</summary>
    public const int MinimumHistoryTokens = 2000;

    /// <summary>Maximum total history-token budget.</summary>
    public const int MaximumHistoryTokens = 64_000;

    /// <summary>Maximum result references evaluated from each followed-up assistant turn.</summary>
    public const int MaximumResultReferencesPerTurn = 40;

    /// <summary>Resolves limits for the selected mode and optional provider context size.</summary>
    /// <param name="configuration">Persisted configuration; <c>null</c> uses the built-in default.</param>
    /// <param name="providerMaximumContextTokens">Automatically retrieved model context size, or <c>null</c> when unknown.</param>
    /// <returns>Resolved mode limits ready for retrieval and token-budget enforcement.</returns>
    public static ProjectAiChatMemoryLimits Resolve(
        ProjectAiChatMemoryConfiguration? configuration,
        int? providerMaximumContextTokens = null)
    {
        // A null configuration means the built-in default: Standard mode with default custom
        // bounds.
        configuration ??= new ProjectAiChatMemoryConfiguration();
        // Validation runs for every mode, so out-of-range custom fields are rejected even when a
        // preset or Automatic mode would ignore them.
        Validate(configuration);

        // Only Custom mode takes its numbers from the configuration; every other mode returns
        // fixed limits.
        return configuration.Mode switch
        {
            ProjectAiChatMemoryMode.Automatic => ResolveAutomatic(providerMaximumContextTokens),
            ProjectAiChatMemoryMode.Compact => CreatePreset(
                configuration.Mode, turns: 4, questionCharacters: 1000, answerCharacters: 2000, historyTokens: 8000),
            ProjectAiChatMemoryMode.Standard => CreatePreset(
                configuration.Mode, turns: 6, questionCharacters: MinimumHistoryTokens, answerCharacters: MaximumPreviousQuestionCharacters, historyTokens: 16_000),
            ProjectAiChatMemoryMode.Extended => CreatePreset(
                configuration.Mode, turns: 12, questionCharacters: 3000, answerCharacters: 6000, historyTokens: 32_000),
            ProjectAiChatMemoryMode.Custom => new ProjectAiChatMemoryLimits(
                configuration.Mode,
                configuration.MaximumHistoryTurns,
                configuration.MaximumPreviousQuestionCharacters,
                configuration.MaximumPreviousAnswerCharacters,
                configuration.MaximumHistoryTokens,
                NormalizeProviderLimit(providerMaximumContextTokens),
                UsesProviderContextWindow: false),
            _ => throw new ArgumentOutOfRangeException(nameof(configuration), configuration.Mode, null)
        };
    }

    /// <summary>Validates that every limit is within its documented inclusive range.</summary>
    /// <param name="configuration">Configuration to validate.</param>
    /// <exception cref="ArgumentNullException"><paramref name="configuration"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">The version or mode is unsupported.</exception>
    /// <exception cref="ArgumentOutOfRangeException">A numeric limit is outside its allowed range.</exception>
    public static void Validate(ProjectAiChatMemoryConfiguration configuration)
    {
        // Resolve never passes null here, but this method is public and can be called directly.
        ArgumentNullException.ThrowIfNull(configuration);

        // Only version 1 is accepted, and there is no migration path; any other stored version
        // throws.
        if (configuration.Version != ProjectAiChatMemoryConfiguration.CurrentVersion)
            throw new ArgumentException(null, nameof(configuration));

        // This catches enum values cast from out-of-range integers, for example ones read from
        // persisted data.
        if (!Enum.IsDefined(configuration.Mode))
            throw new ArgumentException(null, nameof(configuration));

        // All four ranges are inclusive. A zero history-turn count is allowed and means no prior
        // questions are reused.
        EnsureRange(configuration.MaximumHistoryTurns, MinimumHistoryTurns, MaximumHistoryTurns,
            nameof(configuration.MaximumHistoryTurns));
        EnsureRange(configuration.MaximumPreviousQuestionCharacters, MinimumPreviousQuestionCharacters,
            MaximumPreviousQuestionCharacters, nameof(configuration.MaximumPreviousQuestionCharacters));
        EnsureRange(configuration.MaximumPreviousAnswerCharacters, MinimumPreviousAnswerCharacters,
            MaximumPreviousAnswerCharacters, nameof(configuration.MaximumPreviousAnswerCharacters));
        EnsureRange(configuration.MaximumHistoryTokens, MinimumHistoryTokens, MaximumHistoryTokens,
            nameof(configuration.MaximumHistoryTokens));
    }

    /// <summary>
    /// Automatic mode ignores every configured custom value and depends only on the provider
    /// context size.
    /// </summary>
    private static ProjectAiChatMemoryLimits ResolveAutomatic(int? providerMaximumContextTokens)
    {
        var providerLimit = NormalizeProviderLimit(providerMaximumContextTokens);
        // An unknown provider size gets the same numbers as the Standard preset, but
        // UsesProviderContextWindow is false.
        if (providerLimit is null)
        {
            return new ProjectAiChatMemoryLimits(
                ProjectAiChatMemoryMode.Automatic,
                MaximumHistoryTurns: 6,
                MaximumPreviousQuestionCharacters: 2000,
                MaximumPreviousAnswerCharacters: 4000,
                MaximumHistoryTokens: 16_000,
                ProviderMaximumContextTokens: null,
                UsesProviderContextWindow: false);
        }

        // The budget is one quarter of the context, clamped to 250 to 32,000 and never above the
        // context itself. Examples: 128,000 gives 32,000; 8,000 gives 2,000; 500 gives 250; 100
        // gives 100. This value is not checked against MinimumHistoryTokens, so small models can
        // fall below 2,000.
        var historyTokens = Math.Min(
            providerLimit.Value,
            Math.Clamp(providerLimit.Value / 4, 250, 32_000));

        // The tiers are inclusive upper bounds: up to 32,000 gives the compact sizes, up to 64,000
        // the standard sizes, and anything larger the wider sizes.
        return providerLimit.Value switch
        {
            <= 32_000 => new(
                ProjectAiChatMemoryMode.Automatic,
                MaximumHistoryTurns: 4,
                MaximumPreviousQuestionCharacters: 1000,
                MaximumPreviousAnswerCharacters: 2000,
                historyTokens,
                providerLimit,
                UsesProviderContextWindow: true),
            <= 64_000 => new(
                ProjectAiChatMemoryMode.Automatic,
                MaximumHistoryTurns: 6,
                MaximumPreviousQuestionCharacters: 2000,
                MaximumPreviousAnswerCharacters: 4000,
                historyTokens,
                providerLimit,
                UsesProviderContextWindow: true),
            _ => new(
                ProjectAiChatMemoryMode.Automatic,
                MaximumHistoryTurns: 8,
                MaximumPreviousQuestionCharacters: 2500,
                MaximumPreviousAnswerCharacters: 5000,
                historyTokens,
                providerLimit,
                UsesProviderContextWindow: true)
        };
    }

    /// <summary>
    /// Preset limits never carry a provider size, even when the caller supplied one.
    /// </summary>
    private static ProjectAiChatMemoryLimits CreatePreset(
        ProjectAiChatMemoryMode mode,
        int turns,
        int questionCharacters,
        int answerCharacters,
        int historyTokens)
    {
        return new ProjectAiChatMemoryLimits(
            mode, turns, questionCharacters, answerCharacters, historyTokens,
            ProviderMaximumContextTokens: null, UsesProviderContextWindow: false);
    }

    /// <summary>
    /// Zero or negative sizes are treated as unknown, the same as null.
    /// </summary>
    private static int? NormalizeProviderLimit(int? value)
        => value is > 0 ? value : null;

    private static void EnsureRange(int value, int minimum, int maximum, string parameterName)
    {
        // Both bounds are inclusive.
        if (value < minimum || value > maximum)
        {
            throw new ArgumentOutOfRangeException(
                parameterName,
                value,
                null);
        }
    }
}
