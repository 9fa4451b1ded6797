/*
 * Builds a bug-report title and description from a planned test case variant by filling a
 * per-project template whose double-brace placeholders name six known values. The template lives
 * in the project's dynamic settings. Set normalizes it, IsValid checks it, and Resolve falls back
 * to a localized default when it is blank. Resolve picks one of four step layouts (quick rows,
 * managed sections, top-level HTML list items or plain text) and pairs the steps up to a chosen
 * step with expected text, observed result, environment, build and variant title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

internal static partial class ResultIssueTemplate
{
    private const string SettingKey = "BugTracker-ResultIssueDescriptionTemplate";
    internal const int MaximumLength = 8_000;

    /// <summary>
    /// Keys IsValid accepts and Resolve fills, under the same names.
    /// </summary>
    private static readonly string[] Placeholders =
    {
        "steps", "expected", "actual", "environment", "build", "variant"
    };

    /// <summary>
    /// Wraps each key in double braces, e.g. "{{steps}} · {{expected}} · …"; the quadrupled braces
    /// are escapes inside the interpolated string.
    /// </summary>
    internal static string PlaceholderList =>
        string.Join(" · ", Placeholders.Select(key => $"{{{{{key}}}}}"));

    internal static string Read(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) =>
        project.Settings.DynamicSettings[SettingKey] as string ?? "";

    /// <summary>
    /// Allows at most 8,000 characters and no NUL character. Each placeholder's trimmed key must
    /// match a listed name ordinally, so "{{ build }}" passes but "{{Build}}" fails.
    /// </summary>
    internal static bool IsValid(string value) =>
        value.Length <= MaximumLength
        && !value.Contains('\0')
        && Placeholder().Matches(value).All(match => Placeholders.Contains(match.Groups[1].Value, StringComparer.Ordinal));

    /// <summary>
    /// Every newline sequence becomes "\n" and outer whitespace is trimmed before storing.
    /// </summary>
    internal static void Set(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string value) =>
        project.Settings.DynamicSettings[SettingKey] = value.ReplaceLineEndings("\n").Trim();

    /// <summary>
    /// Throws ArgumentException when the variant lacks a planned case or run, or when the step kind
    /// or index doesn't fit the chosen layout.
    /// </summary>
    internal static Draft Resolve(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        PlannedTestCaseVariant variant,
        string? stepKind,
        int? stepIndex,
        string? observation,
        string? quickDraftJson)
    {
        var plannedCase = variant.PlannedTestCase ?? throw InvalidStep();
        var run = plannedCase.TestRun ?? throw InvalidStep();
        var sections = StructuredSections(variant, user);
        var listSource = Expand(variant, variant.GetEffectiveTestCaseTestStepsDescription());
        var expectedSource = Expand(variant, variant.GetEffectiveTestCaseExpectedResultsDescription());
        var listSteps = sections.Length == 0 ? ListItems(listSource) : [];
        var isQuick = plannedCase.IsQuick;
        var quickRows = isQuick
            ? variant.PlannedQuickRows.OrderBy(row => row).ToArray()
            : [];
        // Quick cases always use rows, and StructuredSections yields nothing for them. Otherwise
        // managed sections win, then top-level list items, then the whole steps text.
        var mode = isQuick ? "quick" : sections.Length != 0 ? "structured" : listSteps.Length != 0 ? "list" : "text";
        var steps = mode switch
        {
            "quick" => quickRows.Select(QuickStep).ToArray(),
            "structured" => sections.Select(section => Text(Expand(variant, section.StepsHtml))).ToArray(),
            "list" => listSteps,
            _ => [Text(listSource)]
        };

        var requestedResult = string.IsNullOrEmpty(stepKind) || stepKind == "result";
        // An empty kind or "result" forbids an index. Any other kind must equal the mode. Text
        // mode takes no index and needs non-blank steps. Other modes need 0 ≤ index < step count,
        // so a null index fails; a list of 3 items rejects index 3.
        if (requestedResult ? stepIndex is not null : stepKind != mode || (mode == "text" ? stepIndex is not null || string.IsNullOrWhiteSpace(steps[0]) : stepIndex is not >= 0 || stepIndex >= steps.Length))
            throw InvalidStep();

        // Index 1 gives step 2; with no index every step is covered, e.g. 4 of 4.
        var stepNumber = stepIndex + 1 ?? steps.Length;
        // Numbers steps from 1 through the chosen step, so index 1 yields "1. a\n2. b".
        var stepsText = mode == "text" ? steps.Single() : string.Join("\n", steps.Take(stepNumber).Select((step, number) => $"{number + 1}. {step}"));
        var expected = Text(expectedSource);
        // For one step, structured mode uses that section's expected text if it is non-empty. List
        // mode takes the matching expected item only when both lists have equal length. Otherwise
        // the whole expected text stays.
        if (stepIndex is { } index)
        {
            if (mode == "structured" && !SybeNixHtmlHelper.IsHtmlEmpty(sections[index].ExpectedHtml))
                expected = Text(Expand(variant, sections[index].ExpectedHtml));
            else if (mode == "list")
            {
                var expectedSteps = ListItems(expectedSource);
                if (expectedSteps.Length == steps.Length)
                    expected = expectedSteps[index];
            }
        }
        var resultItem = variant.ResultItem;
        // An explicit observation, even an empty one, overrides the stored result description.
        var resultText = observation ?? resultItem?.PlainTextDescription ?? "";
        if (isQuick && !string.IsNullOrWhiteSpace(quickDraftJson))
        {
            var observations = ReadQuickObservations(quickDraftJson);
            // With an index only that row's observations count; otherwise every row's do.
            var selectedRows = stepIndex is { } selectedIndex
                ? quickRows.Skip(selectedIndex).Take(1)
                : quickRows;
            var rowIds = selectedRows.Select(row => row.ID).ToHashSet();
            var rowObservations = string.Join("\n", observations
                .Where(row => row is not null && rowIds.Contains(row.RowId))
                .Select(row => row.Observation)
                .Where(value => !string.IsNullOrWhiteSpace(value)));
            // Base result and row observations go on separate lines, and blank parts are dropped.
            resultText = string.Join("\n", new[] { resultText, rowObservations }
                .Where(value => !string.IsNullOrWhiteSpace(value)));
        }
        Dictionary<string, string> values = new()
        {
            ["steps"] = stepsText,
            ["expected"] = expected,
            ["actual"] = resultText,
            ["environment"] = run.TestEnvironment?.Name ?? "",
            ["build"] = resultItem is null ? "" : AutomationEvidenceService.Read(resultItem)?.BuildId ?? "",
            ["variant"] = variant.Title ?? ""
        };
        var template = Read(project);
        if (string.IsNullOrWhiteSpace(template))
        {
            template = SybeNix.WebMvcApplication.Localization.ResultIssueTemplateText.Get("Default");
        }

        var caseTitle = plannedCase.TitleIntelligent ?? "";
        // Step issues use the localized StepTitle format with the case title and 1-based step
        // number.
        var title = stepIndex is null
            ? caseTitle
            : string.Format(CultureInfo.CurrentCulture, SybeNix.WebMvcApplication.Localization.ResultIssueTemplateText.Get("StepTitle"), caseTitle, stepNumber);
        // Placeholders without a value keep their original text, because the lookup falls back to
        // the match.
        return new(title, Placeholder().Replace(template, match => values.GetValueOrDefault(match.Groups[1].Value, match.Value)));
    }

    /// <summary>
    /// Returns nothing for quick cases, variants without managed steps, or users without read
    /// permission on the planned case. Sections with blank step HTML are dropped.
    /// </summary>
    internal static ReusableTestStepSection[] StructuredSections(
        PlannedTestCaseVariant variant,
        User user,
        ImageExpandMode images = ImageExpandMode.Local)
    {
        if (!variant.HasManagedTestSteps
            || variant.PlannedTestCase is not { IsQuick: false } plannedCase
            || !variant.Project.ObjectPermissionManager.HasUserPermissionOnObject(
                user,
                plannedCase,
                AllowedObjectPermissions.Read,
                ChildCheckMode.Check))
            return [];

        // A variant without its own managed steps inherits the primary variant's; with no primary
        // variant there are no sections.
        var owner = variant.HasOwnManagedTestSteps ? variant : plannedCase.PrimaryVariant;
        return owner is null
            ? []
            : [.. ReusableTestStepService.GetComposition(owner, user, images)
                .Sections.Where(section => !SybeNixHtmlHelper.IsHtmlEmpty(section.StepsHtml))];
    }

    /// <summary>
    /// Reads {RowId, Observation} items with case-insensitive names. JSON null gives an empty
    /// array, and malformed JSON raises the same ArgumentException as an invalid step.
    /// </summary>
    private static QuickObservation[] ReadQuickObservations(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<QuickObservation[]>(json, QuickJson) ?? [];
        }
        catch (JsonException exception)
        {
            throw new ArgumentException(SybeNix.WebMvcApplication.Localization.ResultIssueTemplateText.Get("InvalidStep"), exception);
        }
    }

    /// <summary>
    /// Joins the non-blank plain text of the row's input cells, after attribute expansion, with " ·
    /// ".
    /// </summary>
    private static string QuickStep(PlannedTestCaseQuickRow row) => string.Join(" · ", row.PlannedCells
        .Where(cell => cell.QuickStyleField?.FieldMainType == QuickStyleFieldMainType.Input)
        .Select(cell => Text(AttributeRenderer.ExpandAttributes(
            cell.GetValue(),
            row.PlannedVariant,
            AttributeMaterialization.RuntimeInstance) ?? ""))
        .Where(value => !string.IsNullOrWhiteSpace(value)));

    private static string[] ListItems(string html)
    {
        HtmlDocument document = new();
        document.LoadHtml(html ?? "");
        // Only outermost li elements count, so a nested list stays inside its parent item's text.
        // No match gives an empty array.
        return [.. document.DocumentNode.SelectNodes("//li[not(ancestor::li)]")?.Select(node => Text(node.InnerHtml)) ?? []];
    }

    private static string Expand(PlannedTestCaseVariant variant, string html) =>
        AttributeRenderer.ExpandAttributes(html, variant, AttributeMaterialization.RuntimeInstance) ?? "";

    private static string Text(string html) => SybeNixHtmlHelper.ConvertHtmlToPlainText(html ?? "").Trim();

    private static ArgumentException InvalidStep() => new(SybeNix.WebMvcApplication.Localization.ResultIssueTemplateText.Get("InvalidStep"));

    /// <summary>
    /// Captures the brace-free key with surrounding whitespace excluded.
    /// </summary>
    [GeneratedRegex(@"\{\{\s*([^{}]*?)\s*\}\}", RegexOptions.CultureInvariant)]
    private static partial Regex Placeholder();

    private static readonly JsonSerializerOptions QuickJson = new()
    {
        PropertyNameCaseInsensitive = true
    };

    private sealed record QuickObservation(int RowId, string Observation);

    internal sealed record Draft(string Title, string Description);
}
