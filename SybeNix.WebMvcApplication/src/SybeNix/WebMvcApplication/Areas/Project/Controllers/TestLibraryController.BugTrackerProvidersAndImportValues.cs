/*
 * Turns bug tracker issues into test library values and keeps enough information on each imported
 * test case or quick row to repeat that import later. ReadBugTrackerImportSourceValue reads a raw
 * value from a macro, fixed text, an issue member or a tracker field. GetBugTrackerImportValue
 * then formats that value for its destination. StoreBugTrackerImportAttributes writes the issue
 * identity, row index and request options as JSON into one named attribute, and
 * TryReadBugTrackerImportSyncInformation reads it back. The sync helpers work from that stored
 * information: LoadBugTrackerSyncSourceIssue fetches the issue again, CreateBugTrackerSyncContext
 * rebuilds the source context, the two Apply methods rewrite the test case or quick row, and
 * RecalculateSynchronizedTestUnits refreshes the affected units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Reading tracker issues into the library: source values, the stored link for later syncs and
/// the sync itself.
/// </summary>
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    // The attribute on an imported test case or quick row that holds its sync information as JSON.
    private const string BugTrackerImportSyncAttributeName = "BugTrackerImportSyncInformation";

    /// <summary>
    /// Yields null both when no module is given and when the module's provider is not a
    /// ProjectPropertyGridProvider, because of the as cast.
    /// </summary>
    private static ProjectPropertyGridProvider? CreateBugTrackerProjectProvider(Project project, BugTrackerModuleBase? bugTrackerModule)
    {
        return bugTrackerModule?.GetPropertyGridProvider(project) as ProjectPropertyGridProvider;
    }

    /// <summary>
    /// Unlike the project variant, the module must not be null; the provider is obtained per test
    /// case.
    /// </summary>
    private static BugTrackerPropertyGridProviderBase CreateTestCaseBugTrackerProvider(BugTrackerModuleBase bugTrackerModule, TestCase testCase)
    {
        return bugTrackerModule.GetPropertyGridProvider(testCase);
    }

    /// <summary>
    /// Copies the provider's settings into a new dictionary whose key lookups ignore case.
    /// </summary>
    private static Dictionary<string, string> CreateBugTrackerApiAdvancedSettings(BugTrackerPropertyGridProviderBase provider)
    {
        return new Dictionary<string, string>(provider.LookupBugTrackerAdvancedSettings(), StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Issue ids may be separated by commas, semicolons or white space; repeats are dropped.
    /// </summary>
    private static string[] SplitBugTrackerIssueIds(string? text)
    {
        // A null text gives an empty array. For example, "ABC-1, abc-1;ABC-2\n" gives ["ABC-1",
        // "ABC-2"]: empty entries are removed, entries are trimmed, and the first spelling of a
        // case-insensitive repeat is kept.
        return (text ?? string.Empty)
            .Split([',', ';', ' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// A profile needs a name; its mappings are normalized like those of an import.
    /// </summary>
    private static TestLibraryBugTrackerImportProfileViewModel? NormalizeBugTrackerImportProfile(Project project, TestLibraryBugTrackerImportProfileViewModel? profile)
    {
        // A missing profile or a blank name gives null instead of a profile.
        if (profile == null || string.IsNullOrWhiteSpace(profile.Name))
        {
            return null;
        }

        // The passed profile is changed in place, and the same instance is returned.
        profile.Name = NormalizeBugTrackerImportProfileName(profile.Name);
        profile.Mappings = NormalizeBugTrackerImportMappings(project, profile.Mappings);
        return profile;
    }

    /// <summary>
    /// The issue key falls back to IssueId when it is blank, and the row number is shown one-based.
    /// For example, project "Web", id 12, key "WEB-7" and rowIndex 0 give "Web (12), WEB-7, #1".
    /// </summary>
    private static string CreateBugTrackerImportInformation(TestLibraryBugTrackerImportIssueViewModel issue, int bugTrackerProjectId, string bugTrackerProjectName, int rowIndex)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1}), {2}, #{3}",
            bugTrackerProjectName, bugTrackerProjectId, string.IsNullOrWhiteSpace(issue.Key) ? issue.IssueId : issue.Key, rowIndex + 1);
    }

    /// <summary>
    /// Reads one source field: a macro, fixed text, a standard issue member ("issue:") or a tracker
    /// field ("field:"). The value is not yet formatted for its destination.
    /// </summary>
    private static string ReadBugTrackerImportSourceValue(
        string sourceField,
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue? sourceIssue,
        BugTrackerImportSourceContext context,
        int columnIndex)
    {
        // A blank source field maps to an empty value rather than to any kind of source.
        if (string.IsNullOrWhiteSpace(sourceField))
        {
            return string.Empty;
        }

        // Macros are checked first, and only when the context has a project. The macro name is
        // wrapped as $(name), built like fixed text, and then expanded.
        if (context.Project != null && TryGetBugTrackerImportSourceMacroName(context.Project, sourceField, out var macroName))
        {
            return ExpandBugTrackerImportSourcePlaceholders(context.Project, CreateBugTrackerImportSourceTextRawValue(
                "$(" + macroName + ")", context.ProjectName, context.BugTrackerProjectId, context.BugTrackerProjectName, issue, context.RowIndex, columnIndex));
        }

        // Fixed text gets its placeholders expanded only when a project is available; without a
        // project, the raw built text is returned.
        if (TryGetBugTrackerImportSourceTextValue(sourceField, out var sourceText))
        {
            var text = CreateBugTrackerImportSourceTextRawValue(sourceText, context.ProjectName, context.BugTrackerProjectId, context.BugTrackerProjectName, issue, context.RowIndex, columnIndex);
            return context.Project == null ? text : ExpandBugTrackerImportSourcePlaceholders(context.Project, text);
        }

        // The member name after the prefix is trimmed and lower-cased, so "issue: Summary" selects
        // the summary. An unknown member yields an empty value.
        if (sourceField.StartsWith(BugTrackerImportSourceIssuePrefix, StringComparison.OrdinalIgnoreCase))
        {
            return sourceField[BugTrackerImportSourceIssuePrefix.Length..].Trim().ToLowerInvariant() switch
            {
                "summary" => issue.Summary ?? string.Empty,
                "description" => issue.Description ?? string.Empty,
                "key" => issue.Key ?? string.Empty,
                "issueid" => issue.IssueId ?? string.Empty,
                "alternativeissueid" => issue.AlternativeIssueId ?? string.Empty,
                _ => string.Empty,
            };
        }

        // The field name after the prefix is trimmed before lookup. A source matching none of the
        // four forms yields an empty value.
        return sourceField.StartsWith(BugTrackerImportSourceFieldPrefix, StringComparison.OrdinalIgnoreCase)
            ? ReadBugTrackerImportIssueField(sourceField[BugTrackerImportSourceFieldPrefix.Length..].Trim(), issue, sourceIssue)
            : string.Empty;
    }

    /// <summary>
    /// The formatted value for a destination, or empty when nothing is mapped to it. The column
    /// index is the destination's position among the mappings.
    /// </summary>
    private static string GetBugTrackerImportValue(
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue? sourceIssue,
        BugTrackerImportSourceContext context,
        IReadOnlyDictionary<string, BugTrackerImportMapping> mappingByDestination,
        string destination)
    {
        // An unmapped destination gives an empty value. Callers treat an empty value as nothing to
        // write.
        if (!mappingByDestination.TryGetValue(destination, out var mapping))
        {
            return string.Empty;
        }

        // The column index counts the keys enumerated before the destination. With keys Title,
        // Attribute:5 and Quick:3, the destination Quick:3 gets index 2.
        var columnIndex = mappingByDestination.Keys.TakeWhile(x => !string.Equals(x, destination, StringComparison.OrdinalIgnoreCase)).Count();
        // The raw source value is read with that column index and then formatted according to the
        // mapping.
        return FormatBugTrackerImportSourceValue(ReadBugTrackerImportSourceValue(mapping.SourceField, issue, sourceIssue, context, columnIndex), mapping);
    }

    /// <summary>
    /// Keeps where the target came from and how it was mapped, so a later sync can repeat it.
    /// </summary>
    private static void StoreBugTrackerImportAttributes(
        Project project,
        IAttributeAware target,
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue? sourceIssue,
        int bugTrackerProjectId,
        string bugTrackerProjectName,
        int rowIndex,
        TestLibraryBugTrackerImportRequest request)
    {
        // The ids from the loaded issue take priority over those from the view model, while the
        // key comes only from the view model. The mappings are normalized the same way as a saved
        // profile's.
        var information = new BugTrackerImportSyncInformation
        {
            ProjectId = bugTrackerProjectId,
            ProjectName = bugTrackerProjectName ?? string.Empty,
            RowIndex = rowIndex,
            IssueId = sourceIssue?.IssueID ?? issue.IssueId ?? string.Empty,
            AlternativeIssueId = sourceIssue?.AlternativeIssueID ?? issue.AlternativeIssueId ?? string.Empty,
            Key = issue.Key ?? string.Empty,
            Options = new BugTrackerImportSyncOptions
            {
                TestCaseNamePrefix = request.TestCaseNamePrefix ?? string.Empty,
                TestCaseNameSuffix = request.TestCaseNameSuffix ?? string.Empty,
                ImportAttachments = request.ImportAttachments,
                CreateDynamicAttributeFields = request.CreateDynamicAttributeFields,
                QuickGroupSourceField = request.QuickGroupSourceField ?? string.Empty,
                Mappings = NormalizeBugTrackerImportMappings(project, request.Mappings),
            },
        };

        // An existing sync attribute is reused, so importing again overwrites the stored JSON
        // instead of adding a second attribute.
        var attribute = target.GetAttribute(BugTrackerImportSyncAttributeName, false) ?? project.AttributeManager.CreateNewAttribute();
        // The owner id and type are set every time so that a newly created attribute is bound to
        // this target.
        attribute.ObjectID = target.ID;
        attribute.ObjectType = target.Type;
        attribute.Name = BugTrackerImportSyncAttributeName;
        // The information is written with the serializer's default options, but it is read back
        // with BugTrackerImportSyncJsonSerializerOptions.
        attribute.Value = JsonSerializer.Serialize(information);
        attribute.Store();
    }

    private static bool TryReadBugTrackerImportSyncInformation(Project project, IAttributeAware target, out BugTrackerImportSyncInformation syncInformation)
    {
        // The out value is meaningful only when the method returns true.
        syncInformation = null!;
        var value = target.GetAttribute(BugTrackerImportSyncAttributeName, false)?.Value;
        // A target that has no sync attribute, or whose attribute value is blank, was not imported
        // from the tracker.
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        try
        {
            // Malformed JSON makes the method return false instead of throwing. Only JsonException
            // is caught here.
            syncInformation = JsonSerializer.Deserialize<BugTrackerImportSyncInformation>(value, BugTrackerImportSyncJsonSerializerOptions)!;
        }
        catch (JsonException)
        {
            return false;
        }

        // A JSON null, or information without an IssueId, counts as absent, because a sync needs
        // the id to fetch the issue again.
        return syncInformation != null && !string.IsNullOrWhiteSpace(syncInformation.IssueId);
    }

    /// <summary>
    /// Writes the values mapped to attribute fields ("Attribute:" plus the field ID); blank values
    /// leave the attribute as it is.
    /// </summary>
    private static void ApplyBugTrackerImportDynamicAttributes(
        Project project,
        TestUnit parentUnit,
        IAttributeAware target,
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue? sourceIssue,
        BugTrackerImportSourceContext context,
        IReadOnlyDictionary<string, BugTrackerImportMapping> mappingByDestination)
    {
        // Only destinations with the attribute prefix are handled here; the text after the prefix
        // must be the numeric field id.
        foreach (var destination in mappingByDestination.Keys.Where(x => x.StartsWith(ExcelImportDestinationAttributePrefix, StringComparison.OrdinalIgnoreCase)))
        {
            // A destination whose suffix is not an integer is skipped without error.
            if (!int.TryParse(destination[ExcelImportDestinationAttributePrefix.Length..], NumberStyles.Integer, CultureInfo.InvariantCulture, out var fieldId))
            {
                continue;
            }

            var field = project.AttributeManager.GetAttributeStyleFieldByID(fieldId);
            var value = GetBugTrackerImportValue(issue, sourceIssue, context, mappingByDestination, destination);
            // The attribute is looked up only when the field exists and the value is not blank.
            // Otherwise the target's attribute keeps its current value.
            var attribute = field == null || string.IsNullOrWhiteSpace(value) ? null : target.GetAttribute(field);
            if (attribute == null)
            {
                continue;
            }

            attribute.Value = value;
            attribute.Store();
        }
    }

    private static DorbevanIssue? LoadBugTrackerSyncSourceIssue(ProjectPropertyGridProvider provider, BugTrackerImportSyncInformation syncInformation)
    {
        // The request asks only for the stored issue, in the stored tracker project. Attachments
        // are fetched only when the stored options import them.
        var result = provider.BugTrackerApi.GetIssuesForProject(new IssuesForProjectInformation
        {
            AdvancedSettings = CreateBugTrackerApiAdvancedSettings(provider),
            ProjectID = syncInformation.ProjectId,
            IssueIDs = [syncInformation.IssueId],
            IncludeAttachments = syncInformation.Options.ImportAttachments,
        });
        // An issue whose id matches case-insensitively is preferred. Otherwise the first returned
        // issue is used, and null results when none are returned.
        return result.Issues?.FirstOrDefault(x => string.Equals(x.IssueID, syncInformation.IssueId, StringComparison.OrdinalIgnoreCase))
            ?? result.Issues?.FirstOrDefault();
    }

    private static TestLibraryBugTrackerImportIssueViewModel CreateBugTrackerImportIssueViewModel(DorbevanIssue issue)
    {
        // Key and ids come from the shared list view model, so they match what the issue list
        // shows.
        var listed = CreateBugTrackerIssueViewModel(issue);
        // Fields with blank names are dropped. When several fields share a name, ignoring case,
        // the first one's value is kept.
        return new TestLibraryBugTrackerImportIssueViewModel
        {
            Key = listed.Key,
            IssueId = listed.IssueId,
            AlternativeIssueId = listed.AlternativeIssueId,
            Summary = issue.Summary ?? string.Empty,
            Description = issue.Description ?? string.Empty,
            FieldValues = (issue.Fields ?? [])
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .GroupBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(x => x.Key, x => (string?)x.First().SafeGetValue(), StringComparer.OrdinalIgnoreCase),
        };
    }

    private static TestLibraryBugTrackerImportIssueResultViewModel CreateBugTrackerImportIssueResult(TestLibraryBugTrackerImportIssueViewModel issue, bool isSuccess, string message)
    {
        // The displayed key falls back to IssueId when the issue has no key.
        return new TestLibraryBugTrackerImportIssueResultViewModel
        {
            Key = string.IsNullOrWhiteSpace(issue.Key) ? issue.IssueId : issue.Key,
            Summary = issue.Summary,
            IsSuccess = isSuccess,
            Message = message,
        };
    }

    /// <summary>
    /// Applies the stored mapping again to the test case; returns the number of attachments taken
    /// over from the issue.
    /// </summary>
    private static int ApplyBugTrackerSyncToTestCase(
        Project project,
        User user,
        TestCase testCase,
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue sourceIssue,
        BugTrackerImportSyncInformation syncInformation)
    {
        // The stored mappings are turned into effective mappings for the test case's own unit.
        var mappings = CreateEffectiveBugTrackerImportMapping(project, testCase.TestUnit, syncInformation.Options.Mappings);
        var context = CreateBugTrackerSyncContext(project, syncInformation);
        // This local function makes every destination read from the same issue, context and
        // mappings.
        string Value(string destination) => GetBugTrackerImportValue(issue, sourceIssue, context, mappings, destination);

        // All changes happen inside a version-change scope. Complete is reached only when every
        // step before it finished without throwing.
        using var scope = TestLibraryVersionChange.Begin(testCase, user);
        var title = Value(ExcelImportDestinationTitle);
        // A blank title keeps the existing one. Otherwise the stored prefix and suffix are added:
        // prefix "[T] ", title "Login" and an empty suffix give "[T] Login".
        if (!string.IsNullOrWhiteSpace(title))
        {
            testCase.Title = syncInformation.Options.TestCaseNamePrefix + title + syncInformation.Options.TestCaseNameSuffix;
        }

        // Unlike the title, a mapped description is written even when its value is empty, which
        // clears it.
        if (mappings.ContainsKey("TestCaseDescription"))
        {
            testCase.Description = Value("TestCaseDescription");
        }

        // The test case is stored before its primary variant is changed.
        testCase.Store();
        var variant = testCase.PrimaryVariant;
        // Quick test cases and test cases without a primary variant skip this step. Each mapped
        // variant text overwrites the old one, even with an empty value.
        if (!DBObjectBase.IsNullOrEmpty(variant) && !testCase.IsQuick)
        {
            if (mappings.ContainsKey("TestCasePrerequisites")) variant.PrerequisitesDescription = Value("TestCasePrerequisites");
            if (mappings.ContainsKey(ExcelImportDestinationTestSteps)) variant.TestStepsDescription = Value(ExcelImportDestinationTestSteps);
            if (mappings.ContainsKey("TestCaseExpectedResults")) variant.ExpectedResultsDescription = Value("TestCaseExpectedResults");
            variant.Store();
        }

        // Attribute fields are written after the core fields, and blank values leave them
        // unchanged.
        ApplyBugTrackerImportDynamicAttributes(project, testCase.TestUnit, testCase, issue, sourceIssue, context, mappings);
        var imported = 0;
        if (syncInformation.Options.ImportAttachments)
        {
            // Existing attachments are known by their readable name, or by their file name when
            // that is missing. An issue attachment with a matching file name or empty content is
            // skipped, so running the sync again does not upload it twice.
            var known = testCase.Attachments.Select(x => x.UserReadableName ?? x.FileName).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var attachment in (sourceIssue.Attachments ?? []).Where(x => x.FileContent is { Length: > 0 } && !known.Contains(x.FileName)))
            {
                // Only successful uploads are counted. A failed upload neither stops the loop nor
                // increases the result.
                if (AttachmentMutationService.Upload(project, user, testCase.ID, attachment.FileName, attachment.FileContent).IsSuccess) imported++;
            }
        }

        scope.Complete();
        return imported;
    }

    private static void ApplyBugTrackerSyncToQuickRow(
        Project project,
        TestCase testCase,
        TestCaseQuickRow quickRow,
        TestLibraryBugTrackerImportIssueViewModel issue,
        DorbevanIssue sourceIssue,
        BugTrackerImportSyncInformation syncInformation)
    {
        // The quick row uses the same effective mappings and context as the test case path.
        var mappings = CreateEffectiveBugTrackerImportMapping(project, testCase.TestUnit, syncInformation.Options.Mappings);
        var context = CreateBugTrackerSyncContext(project, syncInformation);
        foreach (var cell in quickRow.Cells)
        {
            var field = cell.QuickStyleField;
            // Each cell's destination is the quick prefix plus its style field id. A cell without
            // a field gets an empty value and is skipped.
            var value = field == null ? string.Empty : GetBugTrackerImportValue(issue, sourceIssue, context, mappings,
                ExcelImportDestinationQuickPrefix + field.ID.ToString(CultureInfo.InvariantCulture));
            // A blank value leaves the cell unchanged.
            if (string.IsNullOrWhiteSpace(value))
            {
                continue;
            }

            // The value is normalized for the cell's field as a posted value would be, and the
            // same result goes into both ValueRaw and Value.
            var normalizedValue = ViewModelHelpers.TestLibrary.TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(field!, value);
            cell.ValueRaw = normalizedValue;
            cell.Value = normalizedValue;
            cell.Store();
        }

        // The attribute fields of the quick row itself are written last.
        ApplyBugTrackerImportDynamicAttributes(project, testCase.TestUnit, quickRow, issue, sourceIssue, context, mappings);
    }

    private static BugTrackerImportSourceContext CreateBugTrackerSyncContext(Project project, BugTrackerImportSyncInformation syncInformation)
    {
        // The project name comes from the current project, while the tracker id, tracker name and
        // row index come from the stored information. Text sources therefore see the same row
        // index as at import time.
        return new BugTrackerImportSourceContext
        {
            Project = project,
            ProjectName = project.Name,
            BugTrackerProjectId = syncInformation.ProjectId,
            BugTrackerProjectName = syncInformation.ProjectName,
            RowIndex = syncInformation.RowIndex,
        };
    }

    /// <summary>
    /// Recalculates the hierarchy and order values below each unit whose cases were changed.
    /// </summary>
    private static void RecalculateSynchronizedTestUnits(Project project, IEnumerable<TestUnit> testUnits)
    {
        // One recalculator is shared by all units.
        var recalculator = new ProjectContextRecalculatorTestUnit(project);
        foreach (var unit in testUnits)
        {
            // Every unit passed in is recalculated, and a unit passed twice is recalculated twice.
            recalculator.RecalculateCalculatedValues(unit);
        }
    }
}
