/*
 * Turns one question-pack step into a bounded project-knowledge query plan. The step's question
 * text, in the current UI language, is handed to the planner, and the resulting plan is then
 * copied with each step's limit capped. For time-windowed steps, a "changed since" filter is also
 * appended.
 */
using System.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.QuestionPacks;

public sealed class AiQuestionPackPlanBuilder
{
    private readonly ProjectKnowledgeQuestionPlanner planner;

    public AiQuestionPackPlanBuilder(ProjectKnowledgeQuestionPlanner planner) => this.planner = planner;

    public ProjectKnowledgeQueryPlan? TryCreate(AiQuestionPackStepDefinition definition, DateTime nowUtc)
    {
        ArgumentNullException.ThrowIfNull(definition);
        // The question is chosen by UI culture, so the planner receives either German or English
        // text.
        var plan = planner.TryCreatePlan(definition.Question.Current);
        // When the planner cannot plan the question, the step produces no plan instead of
        // throwing.
        if (plan is null) return null;
        // An Unspecified-kind nowUtc is treated as local time by ToUniversalTime. The threshold is
        // written as a round-trip ISO 8601 string, for example 24 hours before nowUtc.
        string? threshold = definition.RelativeHours.HasValue
            ? nowUtc.ToUniversalTime().AddHours(-definition.RelativeHours.Value).ToString("O", System.Globalization.CultureInfo.InvariantCulture)
            : null;
        return plan with {
            Steps = plan.Steps.Select(step => {
                // The cap only lowers limits: a planner limit of 200 with MaximumRows 50 becomes
                // 50, while a limit of 10 stays 10.
                var bounded = step with {
                    Limit = Math.Min(step.Limit, definition.MaximumRows)
                };
                // The date filter is added after any existing filters, and only when both the
                // hours and the field name are set.
                var filters = threshold is not null && !string.IsNullOrWhiteSpace(definition.RelativeDateField)
                    ? bounded.Filters.Append(
                            new ProjectKnowledgeFilter(
                                definition.RelativeDateField,
                                ProjectKnowledgeFilterOperator.GreaterThanOrEqual,
                                threshold)).ToArray()
                    : bounded.Filters;
                return bounded with {
                    Filters = filters
                };
            }).ToArray()
        };
    }
}
