/*
 * Checks that a TestDesignModelResult which already passed TestDesignResponseParser is consistent
 * in meaning, not just in shape. Validate indexes variables and classes by id, then runs the
 * variable, class and data set checks in that order, because values can only be judged once each
 * variable's constraints are known to be well formed. Values are interpreted per data type with
 * invariant-culture parsing: integers and decimals with an optional sign, dates as yyyy-MM-dd.
 * Contradictions throw TestDesignResponseException with one fixed message, while the data set
 * check can also collect non-fatal warnings that are returned with the result.
 */
using System.Globalization;

namespace RuntimeWebMain.AI.TestDesign;

public sealed partial class TestDesignValidator
{
    /// <summary>
    /// A declined design, one with no variables, is returned as is with no warnings. The
    /// dictionaries and later indexer lookups assume unique ids and resolvable references as Parse
    /// enforces; without that, ToDictionary or the indexers throw their own exceptions instead of
    /// TestDesignResponseException.
    /// </summary>
    public TestDesignValidationResult Validate(TestDesignModelResult result)
    {
        ArgumentNullException.ThrowIfNull(result);
        if(result.Variables.Count == 0)
            return new TestDesignValidationResult
            {
                Result = result,
                Warnings = Array.Empty<TestDesignValidationWarning>()
            };
        var variables = result.Variables.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
        var classes = result.EquivalenceClasses.ToDictionary(item => item.ClassId, StringComparer.Ordinal);

        ValidateVariables(variables.Values);
        ValidateClasses(variables, classes.Values);
        var warnings = new List<TestDesignValidationWarning>();
        ValidateDataSets(result, variables, classes, warnings);
        return new TestDesignValidationResult { Result = result, Warnings = warnings };
    }

    /// <summary>
    /// Each data type may carry only its own kind of constraint: ordered bounds for numbers and
    /// dates, lengths for text, allowed values for enumerations and none for booleans.
    /// </summary>
    private static void ValidateVariables(IEnumerable<TestDesignVariable> variables)
    {
        foreach(var variable in variables)
        {
            var constraints = variable.Constraints;
            switch(variable.DataType)
            {
                // Integer, decimal and date variables take no length limits and need at least one
                // parseable bound, with the minimum not above the maximum.
                case TestDesignDataType.Integer:
                    RequireEmptyTextConstraints(constraints);
                    ValidateOrderedBounds<long>(variable, ParseInteger);
                    break;
                case TestDesignDataType.Decimal:
                    RequireEmptyTextConstraints(constraints);
                    ValidateOrderedBounds<decimal>(variable, ParseDecimal);
                    break;
                case TestDesignDataType.Date:
                    RequireEmptyTextConstraints(constraints);
                    ValidateOrderedBounds<DateOnly>(variable, ParseDate);
                    break;
                case TestDesignDataType.Text:
                    // Comparing two nullable lengths yields false when either is null, so only a
                    // minimum set above a set maximum is refused; a text variable with no limits
                    // at all is allowed.
                    if(constraints.Minimum is not null || constraints.Maximum is not null ||
                        constraints.AllowedValues.Count != 0 || constraints.MinimumLength < 0 ||
                        constraints.MinimumLength > constraints.MaximumLength)
                        throw Invalid();
                    break;
                case TestDesignDataType.Boolean:
                    RequireNoConstraints(constraints);
                    break;
                case TestDesignDataType.Enumeration:
                    // An enumeration needs at least one allowed value and no numeric bounds or
                    // length limits.
                    RequireEmptyTextConstraints(constraints);
                    if(constraints.Minimum is not null || constraints.Maximum is not null ||
                        constraints.AllowedValues.Count == 0)
                        throw Invalid();
                    break;
                default:
                    throw Invalid();
            }
        }
    }

    /// <summary>
    /// Every representative value must really be valid for a Valid class and really invalid for any
    /// other kind: for an integer in 1..100 inclusive, an Invalid class holding "50" is rejected.
    /// Afterwards each variable needs both a Valid and an Invalid class.
    /// </summary>
    private static void ValidateClasses(
        IReadOnlyDictionary<string, TestDesignVariable> variables,
        IEnumerable<TestDesignEquivalenceClass> classes)
    {
        var kinds = new Dictionary<string, HashSet<TestDesignClassKind>>(StringComparer.Ordinal);
        foreach(var equivalenceClass in classes)
        {
            // Lookup cannot fail after Parse, which checked every class's VariableId against the
            // variables.
            var variable = variables[equivalenceClass.VariableId];
            foreach(var value in equivalenceClass.RepresentativeValues)
                if(IsValueValid(variable, value) != (equivalenceClass.Kind == TestDesignClassKind.Valid))
                    throw Invalid();
            if(!kinds.TryGetValue(equivalenceClass.VariableId, out var values))
                kinds.Add(equivalenceClass.VariableId, values = new HashSet<TestDesignClassKind>());
            values.Add(equivalenceClass.Kind);
        }
        if(variables.Keys.Any(id => !kinds.TryGetValue(id, out var values) ||
            !values.Contains(TestDesignClassKind.Valid) ||
            !values.Contains(TestDesignClassKind.Invalid)))
            throw Invalid();
    }

    /// <summary>
    /// A data set is expected valid only if all its values are valid; its declared validity must
    /// match that. A set claiming the boundary technique needs at least one near-boundary value, no
    /// two sets may normalize to the same combination, and across all sets both validity outcomes
    /// and every declared technique must appear.
    /// </summary>
    private static void ValidateDataSets(
        TestDesignModelResult result,
        IReadOnlyDictionary<string, TestDesignVariable> variables,
        IReadOnlyDictionary<string, TestDesignEquivalenceClass> classes,
        ICollection<TestDesignValidationWarning> warnings)
    {
        var combinations = new HashSet<string>(StringComparer.Ordinal);
        var expected = new HashSet<TestDesignExpectedValidity>();
        var techniques = new HashSet<TestDesignTechnique>();

        foreach(var dataSet in result.DataSets)
        {
            var shouldBeValid = true;
            var hasBoundaryValue = false;
            foreach(var item in dataSet.Values)
            {
                var variable = variables[item.VariableId];
                var equivalenceClass = classes[item.ClassId];
                // Parse only checked that the class exists; here it must also belong to the
                // variable the value is given for.
                if(!string.Equals(equivalenceClass.VariableId, item.VariableId, StringComparison.Ordinal))
                    throw Invalid();
                var isValid = IsValueValid(variable, item.Value);
                if(isValid != (equivalenceClass.Kind == TestDesignClassKind.Valid))
                    throw Invalid();
                // One invalid value makes the whole set invalid: with values valid and invalid the
                // result is false, so ExpectedValidity must be Invalid.
                shouldBeValid &= isValid;
                hasBoundaryValue |= IsBoundaryValue(variable, item.Value);
            }

            if(shouldBeValid != (dataSet.ExpectedValidity == TestDesignExpectedValidity.Valid))
                throw Invalid();
            if(dataSet.Techniques.Contains(TestDesignTechnique.BoundaryValue) && !hasBoundaryValue)
                throw Invalid();
            // Duplicates are detected after normalization, so integer values "007" and "7" for the
            // same variable count as the same combination.
            if(!combinations.Add(NormalizedCombination(dataSet, variables)))
                throw Invalid();
            expected.Add(dataSet.ExpectedValidity);
            foreach(var technique in dataSet.Techniques) techniques.Add(technique);
            // Not rejected, but an invalid set with more than one value drawn from an Invalid
            // class is recorded as a multiple-invalid-causes warning.
            if(dataSet.ExpectedValidity == TestDesignExpectedValidity.Invalid &&
                dataSet.Values.Count(value => classes[value.ClassId].Kind == TestDesignClassKind.Invalid) > 1)
                warnings.Add(new TestDesignValidationWarning
                {
                    Code = "multiple-invalid-causes",
                    DataSetId = dataSet.DataSetId
                });
        }

        // Parse already ensured every set's techniques are declared; SetEquals additionally
        // requires each declared technique to be used by at least one set.
        if(!expected.Contains(TestDesignExpectedValidity.Valid) ||
            !expected.Contains(TestDesignExpectedValidity.Invalid) ||
            !techniques.SetEquals(result.Techniques))
            throw Invalid();
    }

    /// <summary>
    /// Unparseable numbers or dates count as invalid; booleans accept only lowercase "true" or
    /// "false"; null length limits leave text length unrestricted.
    /// </summary>
    private static bool IsValueValid(TestDesignVariable variable, string value)
    {
        var constraints = variable.Constraints;
        switch(variable.DataType)
        {
            case TestDesignDataType.Integer:
                return ParseInteger(value, out var integer) && InBounds(integer, constraints, ParseInteger);
            case TestDesignDataType.Decimal:
                return ParseDecimal(value, out var number) && InBounds(number, constraints, ParseDecimal);
            case TestDesignDataType.Date:
                return ParseDate(value, out var date) && InBounds(date, constraints, ParseDate);
            case TestDesignDataType.Text:
                return (constraints.MinimumLength is null || value.Length >= constraints.MinimumLength) &&
                    (constraints.MaximumLength is null || value.Length <= constraints.MaximumLength);
            case TestDesignDataType.Boolean:
                return value is "true" or "false";
            case TestDesignDataType.Enumeration:
                return constraints.AllowedValues.Contains(value, StringComparer.Ordinal);
            default:
                return false;
        }
    }

    /// <summary>
    /// Integers and dates count when within one step of a bound, text when its length is within one
    /// of a length limit, decimals only on exact equality; booleans and enumerations never count.
    /// With integer maximum "100", the values 99, 100 and 101 qualify; a decimal 99.99 against
    /// maximum "100" does not.
    /// </summary>
    private static bool IsBoundaryValue(TestDesignVariable variable, string value)
    {
        var constraints = variable.Constraints;
        if(variable.DataType == TestDesignDataType.Integer && ParseInteger(value, out var integer))
            return NearIntegerBoundary(integer, constraints.Minimum) ||
                NearIntegerBoundary(integer, constraints.Maximum);
        if(variable.DataType == TestDesignDataType.Decimal && ParseDecimal(value, out var number))
            return EqualBoundary(number, constraints.Minimum, ParseDecimal) ||
                EqualBoundary(number, constraints.Maximum, ParseDecimal);
        if(variable.DataType == TestDesignDataType.Date && ParseDate(value, out var date))
            return NearDateBoundary(date, constraints.Minimum) ||
                NearDateBoundary(date, constraints.Maximum);
        if(variable.DataType == TestDesignDataType.Text)
            return NearLengthBoundary(value.Length, constraints.MinimumLength) ||
                NearLengthBoundary(value.Length, constraints.MaximumLength);
        return false;
    }

    /// <summary>
    /// Inclusive flags decide equality: with minimum "1" and MinimumInclusive false, the value 1
    /// compares equal and is rejected. A bound that does not parse is skipped, which
    /// ValidateOrderedBounds rules out beforehand.
    /// </summary>
    private static bool InBounds<T>(T value, TestDesignConstraints constraints, TryParse<T> parser)
        where T : IComparable<T>
    {
        if(constraints.Minimum is not null && parser(constraints.Minimum, out var minimum))
        {
            var comparison = value.CompareTo(minimum);
            if(comparison < 0 || (comparison == 0 && !constraints.MinimumInclusive))
                return false;
        }
        if(constraints.Maximum is not null && parser(constraints.Maximum, out var maximum))
        {
            var comparison = value.CompareTo(maximum);
            if(comparison > 0 || (comparison == 0 && !constraints.MaximumInclusive))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Needs at least one bound and no allowed values; each bound that is set must parse, and equal
    /// bounds are allowed, only a minimum above the maximum is refused.
    /// </summary>
    private static void ValidateOrderedBounds<T>(TestDesignVariable variable, TryParse<T> parser)
        where T : IComparable<T>
    {
        var constraints = variable.Constraints;
        if((constraints.Minimum is null && constraints.Maximum is null) ||
            constraints.AllowedValues.Count != 0)
            throw Invalid();
        if(constraints.Minimum is not null && !parser(constraints.Minimum, out _)) throw Invalid();
        if(constraints.Maximum is not null && !parser(constraints.Maximum, out _)) throw Invalid();
        if(constraints.Minimum is not null && constraints.Maximum is not null &&
            parser(constraints.Minimum, out var minimum) && parser(constraints.Maximum, out var maximum) &&
            minimum.CompareTo(maximum) > 0)
            throw Invalid();
    }

    private static void RequireEmptyTextConstraints(TestDesignConstraints constraints)
    {
        if(constraints.MinimumLength is not null || constraints.MaximumLength is not null)
            throw Invalid();
    }

    private static void RequireNoConstraints(TestDesignConstraints constraints)
    {
        if(constraints.Minimum is not null || constraints.Maximum is not null ||
            constraints.MinimumLength is not null || constraints.MaximumLength is not null ||
            constraints.AllowedValues.Count != 0)
            throw Invalid();
    }

    /// <summary>
    /// Sorting by variable id makes the key independent of value order; the separator U+001F is a
    /// control character, which ValidValue refuses inside values, so separate values cannot merge
    /// into the same key.
    /// </summary>
    private static string NormalizedCombination(
        TestDesignDataSet dataSet,
        IReadOnlyDictionary<string, TestDesignVariable> variables)
    {
        return string.Join(
            '\u001F',
            dataSet.Values.OrderBy(item => item.VariableId, StringComparer.Ordinal).Select(
                item => item.VariableId + "=" + NormalizeValue(variables[item.VariableId], item.Value)));
    }

    /// <summary>
    /// Integers lose leading zeros and a plus sign ("+007" becomes "7"), decimals lose trailing
    /// zeros ("1.50" becomes "1.5"), dates are rewritten in their only accepted format; text,
    /// boolean and enumeration values stay unchanged and compare case-sensitively.
    /// </summary>
    private static string NormalizeValue(TestDesignVariable variable, string value)
    {
        return variable.DataType switch
        {
            TestDesignDataType.Integer when ParseInteger(value, out var integer) =>
                integer.ToString(CultureInfo.InvariantCulture),
            TestDesignDataType.Decimal when ParseDecimal(value, out var number) =>
                number.ToString("0.############################", CultureInfo.InvariantCulture),
            TestDesignDataType.Date when ParseDate(value, out var date) =>
                date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            _ => value
        };
    }

    /// <summary>
    /// The guards keep parsed + 1 and parsed - 1 from overflowing at long.MaxValue and
    /// long.MinValue.
    /// </summary>
    private static bool NearIntegerBoundary(long value, string? boundary)
    {
        return boundary is not null && ParseInteger(boundary, out var parsed) &&
            (value == parsed || (parsed < long.MaxValue && value == parsed + 1) ||
                (parsed > long.MinValue && value == parsed - 1));
    }

    /// <summary>
    /// Compares day numbers, so 2024-02-29 and 2024-03-01 are one day apart across the month
    /// change.
    /// </summary>
    private static bool NearDateBoundary(DateOnly value, string? boundary)
    {
        return boundary is not null && ParseDate(boundary, out var parsed) &&
            Math.Abs(value.DayNumber - parsed.DayNumber) <= 1;
    }

    /// <summary>
    /// A missing length limit is never a boundary.
    /// </summary>
    private static bool NearLengthBoundary(int value, int? boundary)
    {
        return boundary is not null && Math.Abs(value - boundary.Value) <= 1;
    }

    /// <summary>
    /// Used for decimals, where no neighbouring step is defined, so only the bound itself counts.
    /// </summary>
    private static bool EqualBoundary<T>(T value, string? boundary, TryParse<T> parser)
        where T : IComparable<T>
    {
        return boundary is not null && parser(boundary, out var parsed) && value.CompareTo(parsed) == 0;
    }

    /// <summary>
    /// Accepts digits with an optional leading sign only; whitespace, group separators and
    /// exponents fail, so "+5" parses and " 5" does not.
    /// </summary>
    private static bool ParseInteger(string value, out long parsed)
    {
        return long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parsed);
    }

    /// <summary>
    /// Adds a decimal point to the integer rules; exponents and group separators still fail.
    /// </summary>
    private static bool ParseDecimal(string value, out decimal parsed)
    {
        return decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
            CultureInfo.InvariantCulture, out parsed);
    }

    /// <summary>
    /// Exact four-digit-year, two-digit month and day form; "2024-1-5" fails.
    /// </summary>
    private static bool ParseDate(string value, out DateOnly parsed)
    {
        return DateOnly.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out parsed);
    }

    /// <summary>
    /// Carries no inner exception, as these failures come from cross-field rules rather than from
    /// parsing.
    /// </summary>
    private static TestDesignResponseException Invalid()
    {
        return new TestDesignResponseException("Die KI-Antwort enthält inkonsistente Testentwurfsdaten.");
    }

    /// <summary>
    /// Matches the signature of the three Parse methods so the generic helpers can take them as
    /// arguments.
    /// </summary>
    private delegate bool TryParse<T>(string value, out T parsed);
}
