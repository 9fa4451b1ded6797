/*
 * Turns the quick rows of a quick-style test case variant, either a library variant or a planned
 * one, into grid row dictionaries. Each row gets the row ID under "_ZT_HIDDEN_COLUMN" plus one
 * entry per Normal-type style field. Entries are keyed by the name from
 * QuickStyleViewModelHelper.MakeStableNameForGrid and hold the cell value converted in editing
 * mode. Blank values become null for dates and an empty string for text-like fields.
 * NormalizePostedValue goes the other way for values posted back from the grid, rewriting
 * parseable dates to yyyy-MM-dd.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
    public static class TestLibraryQuickRowsViewModelHelper
    {
        public static List<Dictionary<string, object>> CreateRows(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase, TestCaseVariant variant)
        {
            // A non-quick case, a case without a style or a null variant yields an empty list,
            // never null.
            if (!testCase.IsQuick || testCase.QuickStyle == null || variant == null)
            {
                return new List<Dictionary<string, object>>();
            }

            // The field list is materialized once so the filter and sort do not run again for
            // every row.
            var inputFields = GetInputFields(testCase.QuickStyle).ToList();

            var result = new List<Dictionary<string, object>>();

            // Rows are sorted by their own comparison on the row type.
            foreach (var row in variant.QuickRows.OrderBy(x => x))
            {
                var item = new Dictionary<string, object>
                {
                    ["_ZT_HIDDEN_COLUMN"] = row.ID
                };

                var cells = row.Cells;

                foreach (var field in inputFields)
                {
                    var cell = cells.GetCellForStyleField(field);

                    // When a row has no cell for a field, the field's expanded default value is
                    // shown instead.
                    var rawValue =
                        cell == null
                            ? field.FieldInfo.DefaultValueExpanded
                            : cell.ValueRaw;

                    item[QuickStyleViewModelHelper.MakeStableNameForGrid(field)] = ConvertValueForGrid(field, rawValue);
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Same steps as the test-case overload, but reading PlannedQuickRows and PlannedCells.
        /// </summary>
        public static List<Dictionary<string, object>> CreateRows(PlannedTestCase plannedCase, PlannedTestCaseVariant variant)
        {
            if (!plannedCase.IsQuick || plannedCase.QuickStyle == null || variant == null)
            {
                return new List<Dictionary<string, object>>();
            }

            var inputFields = GetInputFields(plannedCase.QuickStyle).ToList();

            var result = new List<Dictionary<string, object>>();

            foreach (var row in variant.PlannedQuickRows.OrderBy(x => x))
            {
                var item = new Dictionary<string, object>
                {
                    ["_ZT_HIDDEN_COLUMN"] = row.ID
                };

                var cells = row.PlannedCells;

                foreach (var field in inputFields)
                {
                    var cell = cells.GetCellForStyleField(field);

                    var rawValue =
                        cell == null
                            ? field.FieldInfo.DefaultValueExpanded
                            : cell.ValueRaw;

                    item[QuickStyleViewModelHelper.MakeStableNameForGrid(field)] = ConvertValueForGrid(field, rawValue);
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Only fields whose main type is Normal are included. ID breaks ties between equal
        /// OrderPosition values, so the column order is deterministic.
        /// </summary>
        public static IEnumerable<QuickStyleField> GetInputFields(QuickStyle quickStyle)
        {
            return quickStyle.Fields
                .Where(x => x.FieldMainType == QuickStyleFieldMainType.Normal)
                .OrderBy(x => x.OrderPosition)
                .ThenBy(x => x.ID);
        }

        private static object ConvertValueForGrid(QuickStyleField field, string rawValue)
        {
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                var expanded = field.ConvertValue(rawValue, CreateConvertInformation());

                // A converted date at or before DateTime.MinValue counts as no date and is shown
                // as an empty (null) cell.
                if (expanded is DateTime dt && dt <= DateTime.MinValue)
                {
                    return null;
                }

                return expanded;
            }

            // This handles blank input: dates give null, while Text, Memo, Dropdown and Radio give
            // an empty string. Any other type is still passed through ConvertValue with the blank
            // raw value.
            return field.FieldType switch
            {
                QuickStyleFieldType.Date => null,

                QuickStyleFieldType.Text => string.Empty,
                QuickStyleFieldType.Memo => string.Empty,
                QuickStyleFieldType.Dropdown => string.Empty,
                QuickStyleFieldType.Radio => string.Empty,

                _ => field.ConvertValue(rawValue, CreateConvertInformation())
            };
        }

        /// <summary>
        /// A new instance is built on every call, set up for editing with markdown disabled and
        /// Convert off.
        /// </summary>
        private static ConvertFormFormatInformation CreateConvertInformation()
        {
            return new ConvertFormFormatInformation
            {
                AllowMarkdown = false,
                Convert = false,
                IsDuringEditing = true
            };
        }

        /// <summary>
        /// Blank input becomes an empty string. For a Date field, text parsed with the invariant
        /// culture keeps only its year-month-day part. Unparseable dates and values of other field
        /// types are returned unchanged.
        /// </summary>
        public static string NormalizePostedValue(QuickStyleField field, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            if (field.FieldType == QuickStyleFieldType.Date && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt))
            {
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            return value;
        }
    }
}
