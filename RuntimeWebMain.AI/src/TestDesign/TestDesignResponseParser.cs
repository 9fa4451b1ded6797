/*
 * Turns a model's JSON reply into a TestDesignModelResult and rejects anything outside a strict
 * contract. Parse first checks size and the primary source id, then parses the text once as a
 * JsonDocument to refuse duplicate property names at any depth, then deserializes it with strict
 * serializer options, and finally runs Validate for counts, identifier formats, unique ids,
 * references between variables, classes and data sets, and source id lists. Every failure, JSON
 * errors included, ends as a TestDesignResponseException with the same localized message. The only
 * shared state is the static serializer options.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RuntimeWebMain.AI.TestDesign;

public sealed class TestDesignResponseParser
{
    /// <summary>
    /// Built once by CreateOptions and used by every Parse call.
    /// </summary>
    private static readonly JsonSerializerOptions Options = CreateOptions();
    /// <summary>
    /// Length limit checked before any parsing work is done.
    /// </summary>
    private const int MaximumJsonCharacters = 192_000;

    /// <summary>
    /// Throws ArgumentNullException only for a null set; every other rejection, including a primary
    /// id missing from the allowed set, is a TestDesignResponseException.
    /// </summary>
    public TestDesignModelResult Parse(string json, IReadOnlySet<string> allowedSourceIds, string primarySourceId)
    {
        ArgumentNullException.ThrowIfNull(allowedSourceIds);
        if(string.IsNullOrWhiteSpace(json) || json.Length > MaximumJsonCharacters || string.IsNullOrWhiteSpace(primarySourceId) ||
            !allowedSourceIds.Contains(primarySourceId))
            throw Invalid();

        TestDesignModelResult result;
        try
        {
            // Same depth limit as the serializer options; this pass exists so that
            // EnsureNoDuplicateProperties can inspect every object before the serializer maps
            // names onto properties.
            using var document = JsonDocument.Parse(json, new JsonDocumentOptions
            {
                AllowTrailingCommas = false,
                CommentHandling = JsonCommentHandling.Disallow,
                MaxDepth = 24
            });
            EnsureNoDuplicateProperties(document.RootElement);
            // A bare JSON null literal deserializes to null and is rejected here.
            result = JsonSerializer.Deserialize<TestDesignModelResult>(json, Options) ?? throw Invalid();
        }
        catch(TestDesignResponseException)
        {
            // Keeps the contract exception from the duplicate check as it is instead of wrapping
            // it.
            throw;
        }
        catch(Exception exception) when(exception is JsonException or NotSupportedException)
        {
            // Syntax errors, depth overflow, unknown members, unknown enum names and type
            // mismatches all become the contract exception, with the original kept as inner
            // exception.
            throw Invalid(exception);
        }

        // Runs only after deserialization succeeded, so no unchecked result is ever returned.
        Validate(result, allowedSourceIds, primarySourceId);
        return result;
    }

    private static void Validate(
        TestDesignModelResult result,
        IReadOnlySet<string> allowedSourceIds,
        string primarySourceId)
    {
        // Exact contract version, a non-blank summary and RequiresHumanDecision set to true are
        // required even for a rejection; all four lists must be present.
        if(!string.Equals(result.ContractVersion, "test-design-data/v1", StringComparison.Ordinal) ||
            !ValidPlainText(result.Summary, 2_000) ||
            result.RequiresHumanDecision != true || result.Techniques is null ||
            result.Variables is null || result.EquivalenceClasses is null || result.DataSets is null)
            throw Invalid();

        // Empty variables, classes and data sets mean the model declined; such a reply is accepted
        // only if it also names no technique.
        var isRejection = result.Variables.Count == 0 && result.EquivalenceClasses.Count == 0 &&
            result.DataSets.Count == 0;
        if(isRejection)
        {
            if(result.Techniques.Count != 0)
                throw Invalid();
            return;
        }

        // Size limits for a real design: 1–2 distinct techniques, 1–8 variables, 2–48 classes and
        // 2–24 data sets.
        if(result.Techniques.Count is < 1 or > 2 || !UniqueDefined(result.Techniques) ||
            result.Variables.Count is < 1 or > 8 || result.EquivalenceClasses.Count is < 2 or > 48 ||
            result.DataSets.Count is < 2 or > 24)
            throw Invalid();

        // Ordinal comparison, so "amount" and "Amount" count as two different ids; a failed Add
        // means a duplicate id.
        var variableIds = new HashSet<string>(StringComparer.Ordinal);
        foreach(var variable in result.Variables)
        {
            // Length constraints are nullable: a null passes the range pattern, so only set values
            // outside 0–10000 are refused; Minimum and Maximum may be null but otherwise must be
            // valid values of up to 100 characters.
            if(variable is null || !ValidIdentifier(variable.VariableId, 80) ||
                !variableIds.Add(variable.VariableId) || !ValidPlainText(variable.Name, 120) ||
                !ValidPlainText(variable.Description, 1_000) || !Enum.IsDefined(variable.DataType) ||
                variable.Constraints is null || variable.Constraints.AllowedValues is null ||
                variable.Constraints.AllowedValues.Count > 30 ||
                variable.Constraints.AllowedValues.Any(value => !ValidValue(value, 200)) ||
                !ValidOptionalValue(variable.Constraints.Minimum, 100) ||
                !ValidOptionalValue(variable.Constraints.Maximum, 100) ||
                variable.Constraints.MinimumLength is < 0 or > 10_000 ||
                variable.Constraints.MaximumLength is < 0 or > 10_000 ||
                !ValidSources(variable.SourceIds, allowedSourceIds, primarySourceId))
                throw Invalid();
        }

        var classIds = new HashSet<string>(StringComparer.Ordinal);
        // Counts classes per variable id to enforce the 2–12 rule after the loop.
        var classesPerVariable = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach(var equivalenceClass in result.EquivalenceClasses)
        {
            // Variables are checked first, so a class pointing at an unknown variable id is caught
            // here.
            if(equivalenceClass is null || !ValidIdentifier(equivalenceClass.ClassId, 80) ||
                !classIds.Add(equivalenceClass.ClassId) || !variableIds.Contains(equivalenceClass.VariableId) ||
                !Enum.IsDefined(equivalenceClass.Kind) || !ValidPlainText(equivalenceClass.Label, 200) ||
                !ValidPlainText(equivalenceClass.Rationale, 1_000) ||
                equivalenceClass.RepresentativeValues is null ||
                equivalenceClass.RepresentativeValues.Count is < 1 or > 8 ||
                equivalenceClass.RepresentativeValues.Any(value => !ValidValue(value, 500)) ||
                equivalenceClass.RepresentativeValues.Distinct(StringComparer.Ordinal).Count() !=
                    equivalenceClass.RepresentativeValues.Count ||
                !ValidSources(equivalenceClass.SourceIds, allowedSourceIds, primarySourceId))
                throw Invalid();
            classesPerVariable[equivalenceClass.VariableId] =
                classesPerVariable.GetValueOrDefault(equivalenceClass.VariableId) + 1;
        }
        // Each variable needs between 2 and 12 classes; a variable with no class at all has no
        // entry and is rejected.
        if(variableIds.Any(id => !classesPerVariable.TryGetValue(id, out var count) || count is < 2 or > 12))
            throw Invalid();

        var dataSetIds = new HashSet<string>(StringComparer.Ordinal);
        foreach(var dataSet in result.DataSets)
        {
            // A data set must hold exactly one value per variable: with variables A, B, C the
            // values A, A, B pass the count of 3 but only 2 distinct ids, so they fail. A ClassId
            // only has to exist here; TestDesignValidator.ValidateDataSets checks that it belongs
            // to the same variable.
            if(dataSet is null || !ValidIdentifier(dataSet.DataSetId, 80) ||
                !dataSetIds.Add(dataSet.DataSetId) || !Enum.IsDefined(dataSet.ExpectedValidity) ||
                dataSet.Techniques is null || dataSet.Techniques.Count is < 1 or > 2 ||
                !UniqueDefined(dataSet.Techniques) ||
                dataSet.Techniques.Any(technique => !result.Techniques.Contains(technique)) ||
                !ValidPlainText(dataSet.Rationale, 1_000) || dataSet.Values is null ||
                dataSet.Values.Count != result.Variables.Count ||
                dataSet.Values.Any(value => value is null || !variableIds.Contains(value.VariableId) ||
                    !classIds.Contains(value.ClassId) || !ValidValue(value.Value, 500)) ||
                dataSet.Values.Select(value => value.VariableId).Distinct(StringComparer.Ordinal).Count() !=
                    variableIds.Count ||
                !ValidSources(dataSet.SourceIds, allowedSourceIds, primarySourceId))
                throw Invalid();
        }
    }

    /// <summary>
    /// A source list needs 1–6 distinct ids, must contain the primary id and may use only allowed
    /// ids; a null list fails.
    /// </summary>
    private static bool ValidSources(
        IReadOnlyList<string> sourceIds,
        IReadOnlySet<string> allowed,
        string primary)
    {
        return sourceIds is not null && sourceIds.Count is >= 1 and <= 6 &&
            sourceIds.Distinct(StringComparer.Ordinal).Count() == sourceIds.Count &&
            sourceIds.Contains(primary, StringComparer.Ordinal) && sourceIds.All(allowed.Contains);
    }

    /// <summary>
    /// Every entry must be a named enum member and none may repeat.
    /// </summary>
    private static bool UniqueDefined<T>(IReadOnlyList<T> values) where T : struct, Enum
    {
        return values.All(Enum.IsDefined) && values.Distinct().Count() == values.Count;
    }

    /// <summary>
    /// Non-blank, within the length limit, and made only of Unicode letters or digits plus '-',
    /// '_', '.' and ':'; "var-1" passes, "var 1" fails on the space.
    /// </summary>
    private static bool ValidIdentifier(string value, int maximumLength)
    {
        return !string.IsNullOrWhiteSpace(value) && value.Length <= maximumLength &&
            value.All(character => char.IsLetterOrDigit(character) ||
                character is '-' or '_' or '.' or ':');
    }

    /// <summary>
    /// Null passes, for optional bounds.
    /// </summary>
    private static bool ValidOptionalValue(string value, int maximumLength)
    {
        return value is null || ValidValue(value, maximumLength);
    }

    /// <summary>
    /// Rejects null, overlong text, control characters other than tab, line feed and carriage
    /// return, tag-like markup and path or URL forms; an empty string passes.
    /// </summary>
    internal static bool ValidValue(string value, int maximumLength)
    {
        return value is not null && value.Length <= maximumLength &&
            !value.Any(character => char.IsControl(character) &&
                character is not '\t' and not '\n' and not '\r') &&
            !ContainsMarkup(value) && !ContainsPathOrUrl(value);
    }

    /// <summary>
    /// Same as ValidValue but also refuses empty or whitespace-only text.
    /// </summary>
    private static bool ValidPlainText(string value, int maximumLength)
    {
        return !string.IsNullOrWhiteSpace(value) && ValidValue(value, maximumLength);
    }

    /// <summary>
    /// Counts as markup only when '&lt;' is followed by a letter, '!' or '/' and a '&gt;' appears
    /// later: "&lt;b&gt;" matches, "a &lt; b &gt; c" and "x&lt;5&gt;" do not. The loop bound keeps
    /// index + 1 in range, so "&lt;a" of length 2 is never checked.
    /// </summary>
    private static bool ContainsMarkup(string value)
    {
        for(var index = 0; index < value.Length - 2; index++)
            if(value[index] == '<' &&
                (char.IsLetter(value[index + 1]) || value[index + 1] is '!' or '/') &&
                value.IndexOf('>', index + 2) >= 0)
                return true;
        return false;
    }

    /// <summary>
    /// Flags "://" anywhere, a leading UNC "\\" and drive paths such as "C:\" or "C:/"; "a: b" does
    /// not match because of the space after the colon.
    /// </summary>
    private static bool ContainsPathOrUrl(string value)
    {
        return value.Contains("://", StringComparison.OrdinalIgnoreCase) ||
            value.StartsWith(@"\\", StringComparison.Ordinal) ||
            (value.Length >= 3 && char.IsLetter(value[0]) && value[1] == ':' &&
                value[2] is '/' or '\\');
    }

    /// <summary>
    /// Recurses through objects and arrays with ordinal names, matching the case-sensitive
    /// serializer; depth is already bounded by the document's MaxDepth of 24.
    /// </summary>
    private static void EnsureNoDuplicateProperties(JsonElement element)
    {
        switch(element.ValueKind)
        {
            case JsonValueKind.Object:
                var names = new HashSet<string>(StringComparer.Ordinal);
                foreach(var property in element.EnumerateObject())
                {
                    if(!names.Add(property.Name)) throw Invalid();
                    EnsureNoDuplicateProperties(property.Value);
                }
                break;
            case JsonValueKind.Array:
                foreach(var item in element.EnumerateArray()) EnsureNoDuplicateProperties(item);
                break;
        }
    }

    /// <summary>
    /// Case-sensitive camelCase names, an error on unknown properties, numbers only as JSON
    /// numbers, and enums only as camelCase strings, since integer enum values are turned off.
    /// </summary>
    private static JsonSerializerOptions CreateOptions()
    {
        return new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = false,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
            NumberHandling = JsonNumberHandling.Strict,
            MaxDepth = 24,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, false) }
        };
    }

    /// <summary>
    /// One shared localized message for every contract failure, so callers never see which rule
    /// failed except through the inner exception.
    /// </summary>
    private static TestDesignResponseException Invalid(Exception? innerException = null)
    {
        return new TestDesignResponseException(AiRuntimeLocalization.TestDesignContractInvalid, innerException);
    }
}
