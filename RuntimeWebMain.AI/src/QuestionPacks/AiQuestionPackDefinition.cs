/*
 * Defines immutable records for a question pack, its steps and its bilingual text. The text record
 * resolves the display language from the current UI culture each time it is read. The pack record
 * derives its total row budget from its steps and reports no provider calls and no writes.
 */
using System.Globalization;
using RuntimeWebMain.BusinessLogic.Internationalization;

namespace RuntimeWebMain.AI.QuestionPacks;

public sealed record AiQuestionPackText(string German, string English)
{
    /// <summary>
    /// This is evaluated on every access, so it follows whatever UI culture the calling thread has
    /// at that moment. Any supported language other than "en" produces the German text.
    /// </summary>
    public string Current =>
        string.Equals(
            LanguageHelper.SupportedLanguageOrEnglish(CultureInfo.CurrentUICulture.Name),
            "en",
            StringComparison.OrdinalIgnoreCase)
            ? English
            : German;
}

public sealed record AiQuestionPackStepDefinition(
    string Id,
    AiQuestionPackText Title,
    AiQuestionPackText Question,
    bool IsRequired,
    int MaximumRows,
    string? RelativeDateField = null,
    int? RelativeHours = null,
    string CapabilityId = "project.knowledge.query");

public sealed record AiQuestionPackDefinition(
    string Id,
    string Version,
    string Icon,
    AiQuestionPackText Title,
    AiQuestionPackText Description,
    IReadOnlyList<AiQuestionPackAudience> Audiences,
    IReadOnlyList<AiQuestionPackStepDefinition> Steps)
{
    /// <summary>
    /// This is the sum of all step caps, not the rows any run actually returns.
    /// </summary>
    public int MaximumRows => Steps.Sum(step => step.MaximumRows);
    public int ProviderCallCount => 0;
    public bool HasWriteEffects => false;
}
