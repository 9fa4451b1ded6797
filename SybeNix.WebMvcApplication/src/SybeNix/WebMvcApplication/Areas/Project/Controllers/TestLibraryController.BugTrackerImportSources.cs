/*
 * Turns bug-tracker import mapping requests into per-destination mappings and builds the raw text
 * each mapping pulls from an issue. A source field is an issue or field prefix, a "macro:" entry
 * naming a known macro, or "text:" literal text in which "$(name)" tokens are replaced. Requests
 * are normalized, filtered to supported destinations and sources, and reduced to one per
 * destination, with the last request winning. The effective mapping then adds default Title and
 * Test steps entries where they are missing. Dynamic-attribute handling rewrites new-attribute
 * destinations to concrete attribute IDs before values are formatted.
 */
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using BugTrackerApi.Common.Objects;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Mvc;
using System.Globalization;
using System.Net;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;
using static BugTrackerApi.Common.Objects.DorbevanIssueExtensions;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public sealed partial class TestLibraryController : ProjectMvcBaseController
    {
        /// <summary>
        /// Succeeds only for a "macro:" prefix, matched case-insensitively, whose trimmed remainder
        /// is in the combined host and built-in macro list. For "macro:  foo.bar " and a list
        /// holding "Foo.Bar", macroName becomes "Foo.Bar". On every failure path macroName stays
        /// empty.
        /// </summary>
        private static bool TryGetBugTrackerImportSourceMacroName(Project project, string sourceField, out string macroName)
        {
            macroName = string.Empty;

            if (string.IsNullOrWhiteSpace(sourceField) || !sourceField.StartsWith("macro:", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var candidate = sourceField["macro:".Length..].Trim();
            var availableMacroNames = CreateBugTrackerImportSourceMacroNames(project);
            if (!availableMacroNames.Contains(candidate, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            // Returns the list's own spelling rather than the user's casing, because the value
            // switch in CreateBugTrackerImportSourceMacroRawValue compares names case-sensitively.
            macroName = availableMacroNames.First(x => string.Equals(x, candidate, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        /// <summary>
        /// With a null project only the built-in names remain. Distinct keeps the first occurrence,
        /// so when host and built-in names differ only by case, the host spelling is kept.
        /// </summary>
        private static IReadOnlyList<string> CreateBugTrackerImportSourceMacroNames(Project? project)
        {
            return (project?.Context.Host.FilePathMacroNames ?? Array.Empty<string>())
                .Concat(BugTrackerImportSourceMacroNames)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The text after "text:" is kept as written, leading and trailing spaces included. A bare
        /// "text:" still returns true with an empty string, which
        /// IsBugTrackerImportSourceFieldSupported rejects separately.
        /// </summary>
        private static bool TryGetBugTrackerImportSourceTextValue(string sourceField, out string sourceText)
        {
            sourceText = string.Empty;

            if (string.IsNullOrWhiteSpace(sourceField) || !sourceField.StartsWith("text:", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            sourceText = sourceField["text:".Length..];
            return true;
        }

        private static string CreateBugTrackerImportSourceMacroRawValue(
            string projectName,
            int bugTrackerProjectId,
            string bugTrackerProjectName,
            TestLibraryBugTrackerImportIssueViewModel issue,
            string macroName,
            int rowIndex,
            int columnIndex)
        {
            // The match is exact and case-sensitive. Any other name, including host-only macro
            // names, yields an empty string. Numbers use the invariant culture, so row index 12
            // always becomes "12".
            return macroName switch
            {
                "BugTrackerImporter.RunningRowIndex" => rowIndex.ToString(CultureInfo.InvariantCulture),
                "BugTrackerImporter.RunningColumnIndex" => columnIndex.ToString(CultureInfo.InvariantCulture),
                "BugTrackerImporter.SybeNixProjectName" => projectName,
                "BugTrackerImporter.BugTrackerProjectName" => bugTrackerProjectName,
                "BugTrackerImporter.BugTrackerProjectID" => bugTrackerProjectId.ToString(CultureInfo.InvariantCulture),
                "BugTrackerImporter.ImportInformation" => CreateBugTrackerImportInformation(issue, bugTrackerProjectId, bugTrackerProjectName, rowIndex),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only the built-in macro names are substituted, using exact, case-sensitive "$(name)"
        /// tokens, and other tokens stay in the text. For example, "Row
        /// $(BugTrackerImporter.RunningRowIndex)" with rowIndex 3 becomes "Row 3" when that name is
        /// in the list. Each listed macro's value is computed on every call, even when its token
        /// does not occur.
        /// </summary>
        private static string CreateBugTrackerImportSourceTextRawValue(
            string sourceText,
            string projectName,
            int bugTrackerProjectId,
            string bugTrackerProjectName,
            TestLibraryBugTrackerImportIssueViewModel issue,
            int rowIndex,
            int columnIndex)
        {
            var result = sourceText;

            foreach (var macroName in BugTrackerImportSourceMacroNames)
            {
                result = result.Replace(
                    "$(" + macroName + ")",
                    CreateBugTrackerImportSourceMacroRawValue(projectName, bugTrackerProjectId, bugTrackerProjectName, issue, macroName, rowIndex, columnIndex),
                    StringComparison.Ordinal);
            }

            return result;
        }

        /// <summary>
        /// Hands the value to the host's placeholder expansion. When the host is null or the
        /// expansion yields null, the input comes back unchanged.
        /// </summary>
        private static string ExpandBugTrackerImportSourcePlaceholders(Project? project, string value)
        {
            return project!.Context.Host?.ExpandPlaceHolders(value) ?? value;
        }

        /// <summary>
        /// Values already held in the view model's FieldValues take precedence over the source
        /// issue. A key that is present with a null value gives an empty string and does not fall
        /// back to the issue. A blank field name or a missing issue also gives an empty string.
        /// </summary>
        private static string ReadBugTrackerImportIssueField(
            string fieldName,
            TestLibraryBugTrackerImportIssueViewModel issue,
            DorbevanIssue? sourceIssue)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                return string.Empty;
            }

            if (issue.FieldValues.TryGetValue(fieldName, out var value))
            {
                return value ?? string.Empty;
            }

            return sourceIssue?.GetFieldByName(fieldName)?.SafeGetValue() ?? string.Empty;
        }

        private static bool IsBugTrackerImportSourceFieldSupported(Project? project, string sourceField)
        {
            if (string.IsNullOrWhiteSpace(sourceField))
            {
                return false;
            }

            // Only the prefix is checked here; the field name after an issue or field prefix is
            // not validated.
            if (sourceField.StartsWith(BugTrackerImportSourceIssuePrefix, StringComparison.OrdinalIgnoreCase)
                || sourceField.StartsWith(BugTrackerImportSourceFieldPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (TryGetBugTrackerImportSourceMacroName(project!, sourceField, out _))
            {
                return true;
            }

            // Text sources must contain something other than whitespace, so "text:   " is treated
            // as unsupported.
            return TryGetBugTrackerImportSourceTextValue(sourceField, out var sourceText)
                && !string.IsNullOrWhiteSpace(sourceText);
        }

        /// <summary>
        /// Proposes mappings only for source fields that are actually offered, compared
        /// case-insensitively. Summary maps to Title with trimming and no HTML processing,
        /// regardless of the destination type. Description maps to Test steps with HTML behaviour
        /// chosen from that destination.
        /// </summary>
        private static List<TestLibraryBugTrackerImportMappingRequest> CreateBugTrackerImportDefaultMappings(
            Project? project,
            TestUnit targetUnit,
            IEnumerable<TestLibraryBugTrackerImportFieldViewModel> sourceFields)
        {
            var sourceFieldValues = sourceFields.Select(x => x.Value).ToHashSet(StringComparer.OrdinalIgnoreCase);
            var result = new List<TestLibraryBugTrackerImportMappingRequest>();

            if (sourceFieldValues.Contains(BugTrackerImportSourceSummary))
            {
                result.Add(new TestLibraryBugTrackerImportMappingRequest
                {
                    Destination = ExcelImportDestinationTitle,
                    SourceField = BugTrackerImportSourceSummary,
                    WantTrim = true,
                    WantHtmlEncode = false,
                    WantConvertLineBreaksToHtml = false,
                    WantDetectUrls = false,
                });
            }

            if (sourceFieldValues.Contains(BugTrackerImportSourceDescription))
            {
                result.Add(CreateBugTrackerImportDefaultMapping(project, targetUnit, ExcelImportDestinationTestSteps, BugTrackerImportSourceDescription));
            }

            return result;
        }

        private static TestLibraryBugTrackerImportMappingRequest CreateBugTrackerImportDefaultMapping(
            Project? project,
            TestUnit targetUnit,
            string destination,
            string sourceField)
        {
            // One flag drives both HTML encoding and line-break conversion, so a rich-text
            // destination gets both and a plain one gets neither.
            var html = IsBugTrackerImportHtmlDestination(project, targetUnit, destination);

            return new TestLibraryBugTrackerImportMappingRequest
            {
                Destination = destination,
                SourceField = sourceField,
                WantTrim = true,
                WantHtmlEncode = html,
                WantConvertLineBreaksToHtml = html,
                WantDetectUrls = false,
            };
        }

        /// <summary>
        /// Destination keys compare case-insensitively, and when several requests target the same
        /// destination the last one wins. Unsupported destinations or sources are dropped before
        /// grouping, so they can never override a valid earlier request. A null request list gives
        /// an empty dictionary.
        /// </summary>
        private static Dictionary<string, BugTrackerImportMapping> CreateBugTrackerImportMapping(
            Project? project,
            TestUnit targetUnit,
            IEnumerable<TestLibraryBugTrackerImportMappingRequest>? mappings)
        {
            return mappings?
                .Select(NormalizeBugTrackerImportMappingRequest)
                .Where(x => IsBugTrackerImportDestinationSupported(x.Destination)
                    && IsBugTrackerImportSourceFieldSupported(project, x.SourceField))
                .GroupBy(x => x.Destination, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    x => x.Key,
                    x => CreateBugTrackerImportMapping(project, targetUnit, x.Last()),
                    StringComparer.OrdinalIgnoreCase)
                ?? new Dictionary<string, BugTrackerImportMapping>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// TryAdd keeps any mapping the caller supplied. For example, if only Title is mapped, Test
        /// steps still receives the Description default while Title stays as given.
        /// </summary>
        private static Dictionary<string, BugTrackerImportMapping> CreateEffectiveBugTrackerImportMapping(
            Project? project,
            TestUnit targetUnit,
            IEnumerable<TestLibraryBugTrackerImportMappingRequest>? mappings)
        {
            var result = CreateBugTrackerImportMapping(project, targetUnit, mappings);
            result.TryAdd(ExcelImportDestinationTitle, CreateBugTrackerImportMapping(project, targetUnit, CreateBugTrackerImportDefaultMapping(project, targetUnit, ExcelImportDestinationTitle, BugTrackerImportSourceSummary)));
            result.TryAdd(ExcelImportDestinationTestSteps, CreateBugTrackerImportMapping(project, targetUnit, CreateBugTrackerImportDefaultMapping(project, targetUnit, ExcelImportDestinationTestSteps, BugTrackerImportSourceDescription)));
            return result;
        }

        /// <summary>
        /// Turns the optional request flags into concrete ones. A missing trim flag means trim,
        /// missing HTML flags follow whether the destination is HTML, and missing URL detection
        /// means off. Hierarchy destinations never get HTML encoding or line-break conversion, even
        /// when requested. A field type is kept only for new-attribute destinations; otherwise it
        /// is null.
        /// </summary>
        private static BugTrackerImportMapping CreateBugTrackerImportMapping(Project? project, TestUnit targetUnit, TestLibraryBugTrackerImportMappingRequest mapping)
        {
            var destination = NormalizeBugTrackerImportMappingDestination(mapping.Destination);
            var isHtmlDestination = IsBugTrackerImportHtmlDestination(project, targetUnit, destination);
            var isHierarchy = string.Equals(destination, ExcelImportDestinationHierarchy, StringComparison.OrdinalIgnoreCase);

            return new BugTrackerImportMapping
            {
                Destination = destination,
                SourceField = mapping.SourceField?.Trim() ?? string.Empty,
                NewAttributeFieldType = TryGetExcelImportNewAttributeName(destination, out _)
                    ? NormalizeExcelImportNewAttributeFieldType(mapping.NewAttributeFieldType)
                    : null,
                WantTrim = mapping.WantTrim ?? true,
                WantHtmlEncode = !isHierarchy && (mapping.WantHtmlEncode ?? isHtmlDestination),
                WantConvertLineBreaksToHtml = !isHierarchy && (mapping.WantConvertLineBreaksToHtml ?? isHtmlDestination),
                WantDetectUrls = mapping.WantDetectUrls ?? false,
            };
        }

        /// <summary>
        /// Applies the same normalize, filter and last-wins steps as CreateBugTrackerImportMapping
        /// but keeps request objects. Unset flags stay unset, and the result is sorted by
        /// destination. Normalizing the grouped item again is idempotent.
        /// </summary>
        private static List<TestLibraryBugTrackerImportMappingRequest> NormalizeBugTrackerImportMappings(
            Project? project,
            IEnumerable<TestLibraryBugTrackerImportMappingRequest>? mappings)
        {
            return mappings?
                .Select(NormalizeBugTrackerImportMappingRequest)
                .Where(x => IsBugTrackerImportDestinationSupported(x.Destination)
                    && IsBugTrackerImportSourceFieldSupported(project, x.SourceField))
                .GroupBy(x => x.Destination, StringComparer.OrdinalIgnoreCase)
                .Select(x => NormalizeBugTrackerImportMappingRequest(x.Last()))
                .OrderBy(x => x.Destination, StringComparer.OrdinalIgnoreCase)
                .ToList()
                ?? [];
        }

        /// <summary>
        /// Unlike the mapping conversion, this keeps null flags as null and stores the field type
        /// as its declared name string, or empty for other destinations. Only hierarchy
        /// destinations have their HTML flags forced to false.
        /// </summary>
        private static TestLibraryBugTrackerImportMappingRequest NormalizeBugTrackerImportMappingRequest(TestLibraryBugTrackerImportMappingRequest mapping)
        {
            var destination = NormalizeBugTrackerImportMappingDestination(mapping.Destination);
            var isHierarchy = string.Equals(destination, ExcelImportDestinationHierarchy, StringComparison.OrdinalIgnoreCase);

            return new TestLibraryBugTrackerImportMappingRequest
            {
                Destination = destination,
                SourceField = mapping.SourceField?.Trim() ?? string.Empty,
                NewAttributeFieldType = TryGetExcelImportNewAttributeName(destination, out _)
                    ? NormalizeExcelImportNewAttributeFieldType(mapping.NewAttributeFieldType).DeclaredName()
                    : string.Empty,
                WantTrim = mapping.WantTrim,
                WantHtmlEncode = isHierarchy ? false : mapping.WantHtmlEncode,
                WantConvertLineBreaksToHtml = isHierarchy ? false : mapping.WantConvertLineBreaksToHtml,
                WantDetectUrls = mapping.WantDetectUrls,
            };
        }

        /// <summary>
        /// New-attribute destinations are rebuilt from the prefix and the parsed field name, so
        /// different spellings that parse to the same name produce one key. Other destinations are
        /// only trimmed, and null becomes empty.
        /// </summary>
        private static string NormalizeBugTrackerImportMappingDestination(string? destination)
        {
            var normalized = destination?.Trim() ?? string.Empty;
            if (!TryGetExcelImportNewAttributeName(normalized, out var fieldName))
            {
                return normalized;
            }

            return ExcelImportDestinationNewAttributePrefix + fieldName;
        }

        /// <summary>
        /// A null raw value gives an empty string. The steps run in a fixed order: trim, HTML
        /// encode, URL detection, then line-break conversion. Because encoding comes first, any
        /// markup added by the later steps is not escaped.
        /// </summary>
        private static string FormatBugTrackerImportSourceValue(string? rawValue, BugTrackerImportMapping mapping)
        {
            if (rawValue == null)
            {
                return string.Empty;
            }

            var result = mapping.WantTrim ? rawValue.Trim() : rawValue;

            if (mapping.WantHtmlEncode)
            {
                result = WebUtility.HtmlEncode(result);
            }

            if (mapping.WantDetectUrls)
            {
                result = SybeNixStringHelper.DetectAndFormatUrlsInString(result);
            }

            if (mapping.WantConvertLineBreaksToHtml)
            {
                result = HtmlHelper.FormatMultiLine(result);
            }

            return result;
        }

        /// <summary>
        /// Returns an error response, or null when processing may continue. The out dictionary is
        /// always a case-insensitive copy of the input, so the caller's dictionary is never
        /// changed. The checks run in order: dynamic creation enabled, attributes enabled for the
        /// project, then each field's editability. An error can be returned after some destinations
        /// have already been rewritten in the copy.
        /// </summary>
        private static TestLibraryBugTrackerImportResponseViewModel? TryMaterializeBugTrackerImportDynamicAttributeMappings(
            Project project,
            TestUnit targetUnit,
            IReadOnlyDictionary<string, BugTrackerImportMapping> mappingByDestination,
            bool createDynamicAttributeFields,
            out Dictionary<string, BugTrackerImportMapping> effectiveMappingByDestination)
        {
            effectiveMappingByDestination = new Dictionary<string, BugTrackerImportMapping>(mappingByDestination, StringComparer.OrdinalIgnoreCase);
            var dynamicMappings = mappingByDestination
                .Where(x => TryGetExcelImportNewAttributeName(x.Key, out _))
                .ToList();

            // With no new-attribute destinations the copy equals the input, and neither setting
            // matters.
            if (dynamicMappings.Count <= 0)
            {
                return null;
            }

            if (!createDynamicAttributeFields)
            {
                return CreateBugTrackerImportError(WebUiRes.UiEnableDynamicFieldCreationOrRemoveTheNew_BE492CDD);
            }

            if (!project.Settings.SettingsAttributeStyles.AttributesEnabled)
            {
                return CreateBugTrackerImportError(WebUiRes.UiDynamicFieldsAreDisabledForThisProject_F901BC0B);
            }

            // The attribute style is fetched only once dynamic fields are known to be needed and
            // permitted.
            var attributeStyle = GetOrCreateExcelImportTestCaseAttributeStyle(project, targetUnit);
            foreach (var mapping in dynamicMappings)
            {
                // Parsing again recovers the field name; the filter above already ensured the
                // parse succeeds.
                if (!TryGetExcelImportNewAttributeName(mapping.Key, out var fieldName))
                {
                    continue;
                }

                // A mapping without a field type is treated as Text.
                var field = GetOrCreateExcelImportDynamicAttributeField(attributeStyle, fieldName, mapping.Value.NewAttributeFieldType ?? AttributeStyleFieldType.Text, false);
                if (!CanEditDynamicAttribute(field.FieldType))
                {
                    return CreateBugTrackerImportError(string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTheExistingDynamicField0CannotBeEdited_AEEEF958, field.Name));
                }

                // The placeholder destination is replaced by the attribute prefix plus the field
                // ID. For example, a field with ID 42 becomes the prefix followed by "42".
                var concreteDestination = ExcelImportDestinationAttributePrefix + field.ID.ToString(CultureInfo.InvariantCulture);
                effectiveMappingByDestination.Remove(mapping.Key);
                effectiveMappingByDestination[concreteDestination] = CopyBugTrackerImportMapping(mapping.Value, concreteDestination);
            }

            return null;
        }

        /// <summary>
        /// Copies every setting and swaps in the new destination, so the mapping held in the input
        /// dictionary keeps its own destination.
        /// </summary>
        private static BugTrackerImportMapping CopyBugTrackerImportMapping(BugTrackerImportMapping mapping, string destination)
        {
            return new BugTrackerImportMapping
            {
                Destination = destination,
                SourceField = mapping.SourceField,
                NewAttributeFieldType = mapping.NewAttributeFieldType,
                WantTrim = mapping.WantTrim,
                WantHtmlEncode = mapping.WantHtmlEncode,
                WantConvertLineBreaksToHtml = mapping.WantConvertLineBreaksToHtml,
                WantDetectUrls = mapping.WantDetectUrls,
            };
        }
    }
}
