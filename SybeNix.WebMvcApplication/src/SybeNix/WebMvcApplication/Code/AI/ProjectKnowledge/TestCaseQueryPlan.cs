/*
 * Validates and normalizes client-supplied JSON query plans, serializes plans back to JSON, and
 * builds a plan directly from a narrow family of German or English title questions. Parse checks
 * the input against the query plan tool's schema, runs the shared parser, and then rejects List
 * steps that have no fields. It also requires each relation to carry one outcome filter and one
 * completion cutoff, and rewrites every completedUtc value into a single UTC form. All input
 * faults surface as McpInvalidParamsException.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

internal static partial class TestCaseQueryPlan
{
    /// <summary>
    /// Read once when the type initializes, so every Parse call validates against the same schema.
    /// </summary>
    private static readonly JObject schema = McpToolCatalog.CreateQueryPlanTool().InputSchema;
    /// <summary>
    /// Matches a term in „…“, “…” or straight double quotes, whose content excludes those quote
    /// marks and control characters, or else a single unquoted word of letters, marks, digits,
    /// underscores and hyphens. Every branch captures into the group named title.
    /// </summary>
    private const string TitleTermPattern = "(?:„(?<title>[^„“”\"\\p{Cc}]+)“|“(?<title>[^„“”\"\\p{Cc}]+)”|\"(?<title>[^„“”\"\\p{Cc}]+)\"|(?<title>[\\p{L}\\p{M}\\p{N}_-]+))";

    internal static ProjectKnowledgeQueryPlan Parse(JObject input, ProjectKnowledgePlanJsonParser parser)
    {
        // The schema describes the tool's arguments, so the plan is wrapped under a plan property.
        // A copy is wrapped so that the caller's object is not attached to the wrapper.
        McpInputSchemaValidator.Validate(schema, new JObject { ["plan"] = input.DeepClone() }, false);
        ProjectKnowledgeQueryPlan plan;
        try
        {
            plan = parser.Parse(input.ToString(Formatting.None));
        }
        catch (ProjectKnowledgeQueryException exception)
        {
            throw new McpInvalidParamsException("The query plan is invalid.", exception);
        }

        // A List step must name its fields; one empty Fields collection rejects the whole plan.
        if (plan.Steps.Any(step =>
                step.Operation == ProjectKnowledgeOperation.List && step.Fields.Count == 0))
        {
            throw new McpInvalidParamsException("List steps require explicit fields.");
        }

        // The steps are rebuilt with with-expressions rather than modified. A null Relations stays
        // null, and every relation that is present must pass NormalizeExecutionRelation.
        return plan with
        {
            Steps = plan.Steps
                .Select(step => step with
                {
                    Filters = step.Filters.Select(NormalizeExecutionDate).ToArray(),
                    Relations = step.Relations?.Select(NormalizeExecutionRelation).ToArray()
                })
                .ToArray()
        };
    }

    private static ProjectKnowledgeRelationConstraint NormalizeExecutionRelation(
        ProjectKnowledgeRelationConstraint relation)
    {
        // Zero or duplicate outcomeModeCode Equal "None" filters, or zero or duplicate
        // completedUtc filters, fail here, whatever operator the completedUtc filter uses.
        if (relation.TargetFilters.Count(filter =>
                filter.Field == "outcomeModeCode" &&
                filter.Operator == ProjectKnowledgeFilterOperator.Equal &&
                filter.Value == "None") != 1 ||
            relation.TargetFilters.Count(filter => filter.Field == "completedUtc") != 1)
        {
            throw new McpInvalidParamsException(
                "An execution relation requires a UTC cutoff and excludes untested outcomes.");
        }

        var cutoff = relation.TargetFilters.Single(filter => filter.Field == "completedUtc");
        // && binds tighter than ||, so any comparator outside the four listed is rejected, and
        // Count relations also reject Before and OnOrAfter. For example, a Count relation with an
        // OnOrAfter cutoff fails, while a non-Count relation with the same cutoff passes.
        if (cutoff.Operator is not (ProjectKnowledgeFilterOperator.OnOrBefore
            or ProjectKnowledgeFilterOperator.Before
            or ProjectKnowledgeFilterOperator.Between
            or ProjectKnowledgeFilterOperator.OnOrAfter)
            || relation.Operator == ProjectKnowledgeRelationOperator.Count &&
            cutoff.Operator is not ProjectKnowledgeFilterOperator.OnOrBefore
            and not ProjectKnowledgeFilterOperator.Between)
        {
            throw new McpInvalidParamsException(
                "An execution relation requires a supported cutoff comparator.");
        }

        return relation with
        {
            TargetFilters = relation.TargetFilters.Select(NormalizeExecutionDate).ToArray()
        };
    }

    private static ProjectKnowledgeFilter NormalizeExecutionDate(ProjectKnowledgeFilter filter)
    {
        if (filter.Field != "completedUtc")
        {
            return filter;
        }

        string[] formats =
        [
            "yyyy-MM-dd",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK",
            "yyyy-MM-dd'T'HH:mmK"
        ];
        // Accepts a bare date, a timestamp with up to seven optional fraction digits, or a
        // timestamp to the minute. Values without a zone are taken as UTC and offsets are shifted
        // to UTC, so a bare date becomes midnight UTC. The value is rewritten in round-trip "O"
        // form ending in Z.
        if (!DateTimeOffset.TryParseExact(filter.Value, formats,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal |
                System.Globalization.DateTimeStyles.AdjustToUniversal, out var value))
        {
            throw new McpInvalidParamsException(
                "Execution dates must be ISO 8601 dates or timestamps.");
        }

        return filter with
        {
            Value = value.UtcDateTime.ToString("O",
                System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// Emits camelCase property names and enum values as camelCase strings and drops null
    /// properties, so a step whose Relations is null has no relations key.
    /// </summary>
    internal static JObject ToWire(ProjectKnowledgeQueryPlan plan)
    {
        var serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
            Converters =
            [
                new Newtonsoft.Json.Converters.StringEnumConverter(
                    new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy(), false)
            ]
        });
        return JObject.FromObject(plan, serializer);
    }

    internal static ProjectKnowledgeQueryPlan? FromTitleQuestion(string question)
    {
        var match = GermanTitleQuestion().Match(question);
        if (!match.Success)
        {
            match = EnglishTitleQuestion().Match(question);
        }

        // When neither pattern matches, the title group is empty and the method returns null.
        // Trimming also turns a quoted term made only of spaces into null.
        var title = match.Groups["title"].Value.Trim();
        if (title.Length == 0)
        {
            return null;
        }

        // For example, Which test cases contain "login page" in the title? yields one List step
        // over test_case that returns id and title where the title contains login page.
        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep("primary",
                    ProjectKnowledgeOperation.List,
                    "test_case",
                    ["id", "title"],
                    [new ProjectKnowledgeFilter("title",
                        ProjectKnowledgeFilterOperator.Contains, title)])
            ]);
    }

    /// <summary>
    /// Anchored to the whole string and case-insensitive, with one or more spaces between words and
    /// an optional question mark at the end. Any extra words make the match fail.
    /// </summary>
    [GeneratedRegex(
        "\\AWelche +Testfälle +enthalten +" + TitleTermPattern +
        " +im +Titel *\\??\\z",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex GermanTitleQuestion();

    [GeneratedRegex(
        "\\AWhich +test +cases +contain +" + TitleTermPattern +
        " +in +the +title *\\??\\z",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex EnglishTitleQuestion();
}
