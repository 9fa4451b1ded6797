/*
 * Turns one raw cell value from a quick result row into a QuickResultCell. It first handles null
 * against the field's required flag. It then picks a path by the field's main type: result check
 * boxes and result drop-down lists resolve a TestResult from the project's test result manager,
 * and every other field is checked by FieldType and reduced to plain text. A rejected value never
 * throws; it comes back as a cell with an error code and null text and result.
 */
using System;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public static class QuickResultRowValues
    {
        /// <summary>
        /// Checked before the required and format checks, so an overlong value reports
        /// CellTextTooLong before any other code.
        /// </summary>
        public const int MaximumCellTextLength = 100000;

        /// <summary>
        /// The value is expected to be null, a bool, an int, a long or a string, depending on the
        /// field; any other type comes back as InvalidCellValue.
        /// </summary>
        public static QuickResultCell Normalize(Project project, QuickStyleField field, object value)
        {
            // A null on an optional result check box still resolves the field's indeterminate
            // result, so the cell succeeds with null text but may carry a TestResult.
            if (value == null)
                return field.FieldInfo.IsRequired
                           ? new QuickResultCell(QuickResultCellCode.RequiredCellMissing, null, null)
                           : new QuickResultCell(QuickResultCellCode.Succeeded, null,
                                                 field.FieldMainType == QuickStyleFieldMainType.CheckBox
                                                     ? ResultForCheckBox(project, field, null)
                                                     : null);

            if (field.FieldMainType == QuickStyleFieldMainType.CheckBox)
            {
                // Only a boxed bool is accepted, so the string "true" is rejected here.
                if (value is not bool checkedValue)
                    return InvalidValue();

                return new QuickResultCell(QuickResultCellCode.Succeeded,
                                           checkedValue ? "true" : "false",
                                           ResultForCheckBox(project, field, checkedValue));
            }

            if (field.FieldMainType == QuickStyleFieldMainType.ResultAsDropDownList)
            {
                // The value is a result ID. Only results the end user may select count, so an
                // existing but unselectable ID is still invalid. The cell text is the result's
                // ObjectID, not the ID.
                if (!TryReadInteger(value, out int resultId))
                    return InvalidValue();

                TestResult result = project.TestResultManager.GetAllTestResults()
                                          .Where(item => item?.IsSelectableByEndUser == true)
                                          .FirstOrDefault(item => item.ID == resultId);
                return result == null
                           ? InvalidValue()
                           : new QuickResultCell(QuickResultCellCode.Succeeded, result.ObjectID, result);
            }

            return NormalizeGenericValue(field, value);
        }

        /// <summary>
        /// Every success from here carries no TestResult, only text.
        /// </summary>
        private static QuickResultCell NormalizeGenericValue(QuickStyleField field, object value)
        {
            if (field.FieldType == QuickStyleFieldType.NumericIntegerUpDown)
            {
                if (!TryReadInteger(value, out int number))
                    return InvalidValue();

                // If the field's settings are not the integer up-down provider, every number is
                // rejected. Bounds are inclusive: with MinValue 1 and MaxValue 10, both 1 and 10
                // pass and 11 fails.
                if (field.FieldInfo is not QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown numeric ||
                    number < numeric.MinValue || number > numeric.MaxValue)
                    return InvalidValue();

                return Success(number.ToString(CultureInfo.InvariantCulture));
            }

            if (field.FieldType == QuickStyleFieldType.CheckBox)
            {
                if (value is not bool checkedValue)
                    return InvalidValue();

                return Success(checkedValue ? "true" : "false");
            }

            if (value is not string text)
                return InvalidValue();

            if (text.Length > MaximumCellTextLength)
                return new QuickResultCell(QuickResultCellCode.CellTextTooLong, null, null);

            // On an optional field, blank text goes on to the type checks, where a date picker
            // rejects it and most other fields keep it as is.
            if (field.FieldInfo.IsRequired && string.IsNullOrWhiteSpace(text))
                return new QuickResultCell(QuickResultCellCode.RequiredCellMissing, null, null);

            if (field.FieldType == QuickStyleFieldType.DatePicker)
            {
                // The exact pattern needs two-digit months and days and allows no surrounding
                // whitespace.
                if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                                            DateTimeStyles.None, out DateTime date))
                    return InvalidValue();

                return Success(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }

            // Text is limited to the listed items only when the drop-down disallows typed text;
            // the match is ordinal, so it is case-sensitive.
            if (field.FieldType == QuickStyleFieldType.DropDownList &&
                field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericDropDownList dropDown &&
                !dropDown.TextEnterable &&
                !dropDown.DropDownItems.Contains(text, StringComparer.Ordinal))
                return InvalidValue();

            return Success(text);
        }

        /// <summary>
        /// Maps true, false and null to the checked, unchecked and indeterminate result names set
        /// on the field, then resolves that name; a check box without the result provider gives no
        /// result.
        /// </summary>
        private static TestResult ResultForCheckBox(Project project, QuickStyleField field, bool? value)
        {
            if (field.FieldInfo is not QuickStyleFieldPropertyGridProviderResultAsCheckBox resultCheckbox)
                return null;

            string resultName =
                (value == true
                    ? resultCheckbox.CheckedTestResult
                    : value == false
                        ? resultCheckbox.UncheckedTestResult
                        : resultCheckbox.IndeterminateTestResult);
            return ResolveResult(project, resultName);
        }

        private static bool TryReadInteger(object value, out int result)
        {
            switch (value)
            {
                case int intValue:
                    result = intValue;
                    return true;
                // A long inside int range is narrowed; a larger long, or any other numeric type
                // such as short or double, fails.
                case long longValue when longValue is >= int.MinValue and <= int.MaxValue:
                    result = (int)longValue;
                    return true;
                default:
                    result = default;
                    return false;
            }
        }

        private static QuickResultCell Success(string value)
        {
            return new QuickResultCell(QuickResultCellCode.Succeeded, value, null);
        }

        private static QuickResultCell InvalidValue()
        {
            return new QuickResultCell(QuickResultCellCode.InvalidCellValue, null, null);
        }

        /// <summary>
        /// Matches Name, ObjectID or the invariant ID text, all by ordinal comparison, and returns
        /// the first match in the manager's order; unlike the drop-down path, it does not filter by
        /// selectability.
        /// </summary>
        public static TestResult ResolveResult(Project project, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            return project.TestResultManager.GetAllTestResults()
                         .FirstOrDefault(result => result != null &&
                                                   (string.Equals(result.Name, value, StringComparison.Ordinal) ||
                                                    string.Equals(result.ObjectID, value, StringComparison.Ordinal) ||
                           result.ID.ToString(CultureInfo.InvariantCulture) == value));
        }
    }
}
