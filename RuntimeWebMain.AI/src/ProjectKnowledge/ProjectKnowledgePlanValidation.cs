/*
 * Turns JSON text into a project-knowledge query plan and rejects any plan that breaks the limits
 * in ProjectKnowledgeContract or the catalog schema. The parser caps the input length,
 * deserializes with strict serializer options, then passes the plan to the validator. If
 * validation fails, it throws a ProjectKnowledgeQueryException carrying the messages. The
 * validator checks version and step count, then each step's id, entity, operation, limit, fields,
 * filters, relations, grouping, sorting and search text against the catalog. Violations go into
 * one shared list rather than stopping at the first, so a caller sees them in check order.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed class ProjectKnowledgePlanJsonParser
{
    /// <summary>
    /// Built once per process and shared by every parser instance, since the options never change
    /// after creation.
    /// </summary>
    private static readonly JsonSerializerOptions Options = CreateOptions();

    private readonly ProjectKnowledgePlanValidator _validator;

    public ProjectKnowledgePlanJsonParser(ProjectKnowledgePlanValidator validator)
    {
        _validator = validator;
    }

    public ProjectKnowledgeQueryPlan Parse(string json)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(json, nameof(json));

        // The length is checked before deserializing, so oversized text never reaches the
        // serializer; the 32,000 limit counts UTF-16 characters, not bytes.
        if (json.Length > 32_000)
        {
            throw new ProjectKnowledgeQueryException([AiRuntimeLocalization.ProjectKnowledgePlanTooLarge], null);
        }

        ProjectKnowledgeQueryPlan? plan;
        try
        {
            // Deserialize returns null for the JSON literal null rather than throwing; that case
            // is caught by the validator's null check.
            plan = JsonSerializer.Deserialize<ProjectKnowledgeQueryPlan>(json, Options);
        }
        catch (JsonException ex)
        {
            throw new ProjectKnowledgeQueryException([AiRuntimeLocalization.ProjectKnowledgePlanInvalidJson], ex);
        }

        // The null-forgiving operator only silences the compiler; a null plan produces an Invalid
        // result from Validate and is thrown below.
        var validation = _validator.Validate(plan!);
        if (!validation.IsValid)
        {
            throw new ProjectKnowledgeQueryException(validation.Errors, null);
        }

        return plan!;
    }

    /// <summary>
    /// Property names must be camelCase and match case-sensitively. Unknown members, comments and
    /// trailing commas are rejected, and numbers must not arrive as strings. Enums are accepted
    /// only as camelCase names, never as integers. Missing required constructor parameters or nulls
    /// in non-nullable members raise a JsonException, which Parse reports as invalid JSON.
    /// </summary>
    private static JsonSerializerOptions CreateOptions()
    {
        return new JsonSerializerOptions
        {
            AllowTrailingCommas = false,
            MaxDepth = 16,
            NumberHandling = JsonNumberHandling.Strict,
            PropertyNameCaseInsensitive = false,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReadCommentHandling = JsonCommentHandling.Disallow,
            RespectNullableAnnotations = true,
            RespectRequiredConstructorParameters = true,
            UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: false) }
        };
    }
}

/// <summary>
/// Apart from the catalog reference it keeps no state, so one instance can validate many plans.
/// </summary>
public sealed class ProjectKnowledgePlanValidator
{
    private readonly ProjectKnowledgeCatalog _catalog;

    public ProjectKnowledgePlanValidator(ProjectKnowledgeCatalog catalog)
    {
        _catalog = catalog;
    }

    /// <summary>
    /// A null plan returns at once with a single message; otherwise every check runs and all
    /// messages are returned together.
    /// </summary>
    public ProjectKnowledgeValidationResult Validate(ProjectKnowledgeQueryPlan plan)
    {
        var errors = new List<string>();
        if (plan is null)
        {
            return ProjectKnowledgeValidationResult.Invalid("Der Projektabfrageplan fehlt.");
        }

        if (!ProjectKnowledgeContract.IsSupportedVersion(plan.Version))
        {
            errors.Add("Die Version des Projektabfrageplans wird nicht unterstützt.");
        }

        if (plan.Steps.Count < 1 || plan.Steps.Count > ProjectKnowledgeContract.MaximumSteps)
        {
            errors.Add($"Ein Projektabfrageplan muss zwischen 1 und {ProjectKnowledgeContract.MaximumSteps} Schritte enthalten.");
        }

        var stepIds = new HashSet<string>(StringComparer.Ordinal);
        // At most MaximumSteps + 1 steps are inspected, so an oversized plan still gets per-step
        // messages without walking an arbitrarily long list. For example, a 10-step plan yields
        // the count message plus checks on steps one to five.
        foreach (var step in plan.Steps.Take(ProjectKnowledgeContract.MaximumSteps + 1))
        {
            ValidateStep(plan.Version, step, stepIds, errors);
        }

        return errors.Count == 0 ? ProjectKnowledgeValidationResult.Valid() : new ProjectKnowledgeValidationResult(false, errors);
    }

    /// <summary>
    /// stepIds is shared across all steps of one plan, so duplicates are found across the whole
    /// plan using case-sensitive comparison.
    /// </summary>
    private void ValidateStep(string planVersion, ProjectKnowledgeQueryStep step, ISet<string> stepIds, ICollection<string> errors)
    {
        // Because of short-circuiting, an invalid id is never added to the set, so it cannot also
        // trigger a duplicate match later.
        if (!IsIdentifier(step.StepId) || !stepIds.Add(step.StepId))
        {
            errors.Add("Schritt-IDs müssen gültig und eindeutig sein.");
        }

        // Every later check needs the entity definition, so an unknown entity ends this step's
        // validation after one message.
        if (!_catalog.Schema.TryGetEntity(step.Entity, out var entity))
        {
            errors.Add($"Der Datentyp „{step.Entity}“ ist nicht für Projektabfragen freigegeben.");
            return;
        }

        if (!entity.Operations.Contains(step.Operation))
        {
            errors.Add($"Die Operation „{step.Operation}“ ist für „{entity.DisplayName}“ nicht freigegeben.");
        }

        if (step.Limit < 1 || step.Limit > ProjectKnowledgeContract.MaximumRowsPerStep)
        {
            errors.Add($"Das Ergebnislimit muss zwischen 1 und {ProjectKnowledgeContract.MaximumRowsPerStep} liegen.");
        }

        foreach (var field in step.Fields)
        {
            if (!entity.HasField(field))
            {
                errors.Add($"Das Feld „{field}“ ist für „{entity.DisplayName}“ nicht freigegeben.");
            }
        }

        ValidateFilters(step.Filters, entity, errors);
        ValidateRelations(planVersion, step, entity, errors);
        // GroupBy and SortBy are optional and are matched case-insensitively; a given name must
        // belong to a field marked Groupable or Sortable respectively.
        ValidateOptionalField(step.GroupBy, entity, static field => field.Groupable, "Gruppierungsfeld", errors);
        ValidateOptionalField(step.SortBy, entity, static field => field.Sortable, "Sortierfeld", errors);
        // The else-if chain reports only the first search problem: missing text, then length over
        // 500, then an entity with no searchable field.
        if (step.Operation == ProjectKnowledgeOperation.Search)
        {
            if (string.IsNullOrWhiteSpace(step.SearchText))
            {
                errors.Add("Für eine Inhaltssuche fehlt der Suchtext.");
            }
            else if (step.SearchText.Length > ProjectKnowledgeContract.MaximumSearchTextLength)
            {
                errors.Add($"Der Suchtext darf höchstens {ProjectKnowledgeContract.MaximumSearchTextLength} Zeichen enthalten.");
            }
            else if (!entity.Fields.Any(static field => field.Searchable))
            {
                errors.Add($"Der Datentyp „{entity.DisplayName}“ besitzt keine durchsuchbaren Felder.");
            }
        }
        else if (!string.IsNullOrWhiteSpace(step.SearchText))
        {
            errors.Add("Suchtext ist nur bei einer Inhaltssuche zulässig.");
        }

        if (step.Operation == ProjectKnowledgeOperation.Group && string.IsNullOrWhiteSpace(step.GroupBy))
        {
            errors.Add("Für eine Gruppierung fehlt das Gruppierungsfeld.");
        }
    }

    private void ValidateRelations(
        string planVersion,
        ProjectKnowledgeQueryStep step,
        ProjectKnowledgeEntityDefinition sourceEntity,
        ICollection<string> errors)
    {
        // A null Relations list is treated as empty, so plans without relations pass this method
        // untouched.
        var relations = step.Relations ?? Array.Empty<ProjectKnowledgeRelationConstraint>();
        if (relations.Count == 0)
        {
            return;
        }

        // Relations in a non-v2 plan add a message, but the relations are still checked so their
        // other faults are reported too.
        if (!string.Equals(planVersion, ProjectKnowledgeContract.QueryVersionV2, StringComparison.Ordinal))
        {
            errors.Add("Relationsbedingungen sind ausschließlich in Projektabfrageplänen der Version v2 zulässig.");
        }

        if (relations.Count > ProjectKnowledgeContract.MaximumRelationsPerStep)
        {
            errors.Add($"Ein Schritt darf höchstens {ProjectKnowledgeContract.MaximumRelationsPerStep} Relationsbedingungen enthalten.");
        }

        // Case-insensitive, so "Task" and "task" count as the same target and the second is
        // reported as a duplicate.
        var targetEntities = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var relation in relations.Take(ProjectKnowledgeContract.MaximumRelationsPerStep + 1))
        {
            if (!targetEntities.Add(relation.TargetEntity))
            {
                errors.Add("Eine Zielentität darf je Schritt nur einmal als Relation verwendet werden.");
            }

            // An unknown target skips the relationship and filter checks, which both need its
            // definition.
            if (!_catalog.Schema.TryGetEntity(relation.TargetEntity, out var targetEntity))
            {
                errors.Add($"Das Relationsziel „{relation.TargetEntity}“ ist nicht freigegeben.");
                continue;
            }

            // The lookup uses the catalog's own name for the target, not the spelling from the
            // plan.
            if (!sourceEntity.HasRelationship(targetEntity.Name))
            {
                errors.Add($"Die Relation „{sourceEntity.Name}“ nach „{targetEntity.Name}“ ist nicht freigegeben.");
            }

            // Without this guard, ValidateFilters would iterate a null list.
            if (relation.TargetFilters is null)
            {
                errors.Add("Die Zielfilter einer Relationsbedingung fehlen.");
                continue;
            }

            ValidateFilters(relation.TargetFilters, targetEntity, errors);
        }
    }

    /// <summary>
    /// Each filter's field is looked up case-insensitively. Checks run in the order filterable,
    /// operator, value, and each failing check uses continue, so a filter yields at most one
    /// message.
    /// </summary>
    private static void ValidateFilters(IReadOnlyList<ProjectKnowledgeFilter> filters, ProjectKnowledgeEntityDefinition entity, ICollection<string> errors)
    {
        foreach (var filter in filters)
        {
            var field = entity.Fields.FirstOrDefault(item => string.Equals(item.Name, filter.Field, StringComparison.OrdinalIgnoreCase));
            if (field is null || !field.Filterable)
            {
                errors.Add($"Das Filterfeld „{filter.Field}“ ist für „{entity.DisplayName}“ nicht freigegeben.");
                continue;
            }

            if (!IsOperatorCompatible(field.Type, filter.Operator))
            {
                errors.Add($"Der Filteroperator „{filter.Operator}“ passt nicht zum Feld „{filter.Field}“.");
                continue;
            }

            if (!IsValueCompatible(field.Type, filter.Value))
            {
                errors.Add($"Der Filterwert für „{filter.Field}“ besitzt nicht den erwarteten Datentyp.");
            }
        }
    }

    private static void ValidateOptionalField(
        string? fieldName,
        ProjectKnowledgeEntityDefinition entity,
        Func<ProjectKnowledgeFieldDefinition, bool> predicate,
        string caption,
        ICollection<string> errors)
    {
        if (string.IsNullOrWhiteSpace(fieldName))
        {
            return;
        }

        var field = entity.Fields.FirstOrDefault(item => string.Equals(item.Name, fieldName, StringComparison.OrdinalIgnoreCase));
        if (field is null || !predicate(field))
        {
            errors.Add($"Das {caption} „{fieldName}“ ist für „{entity.DisplayName}“ nicht freigegeben.");
        }
    }

    /// <summary>
    /// Contains and StartsWith fit only string fields. The four range operators fit Integer,
    /// Decimal, Date and DateTime but not Identifier or Boolean. Any other operator is accepted for
    /// every field type.
    /// </summary>
    private static bool IsOperatorCompatible(ProjectKnowledgeFieldType type, ProjectKnowledgeFilterOperator filterOperator)
    {
        return filterOperator switch
        {
            ProjectKnowledgeFilterOperator.Contains or ProjectKnowledgeFilterOperator.StartsWith
                => type == ProjectKnowledgeFieldType.String,
            ProjectKnowledgeFilterOperator.GreaterThan or ProjectKnowledgeFilterOperator.GreaterThanOrEqual
                or ProjectKnowledgeFilterOperator.LessThan or ProjectKnowledgeFilterOperator.LessThanOrEqual
                => type is ProjectKnowledgeFieldType.Integer or ProjectKnowledgeFieldType.Decimal
                    or ProjectKnowledgeFieldType.Date or ProjectKnowledgeFieldType.DateTime,
            _ => true
        };
    }

    /// <summary>
    /// Null or over-500-character values fail for every type. Integer and Identifier values must
    /// parse as a long in invariant culture, so "-7" passes and "4.2" fails. Decimal allows
    /// thousands separators and a point, so "1,234.5" passes. Boolean accepts "true" or "false" in
    /// any letter case. String, Date and any other type fall to the default and accept any text.
    /// </summary>
    private static bool IsValueCompatible(ProjectKnowledgeFieldType type, string value)
    {
        if (value is null || value.Length > 500)
        {
            return false;
        }

        return type switch
        {
            ProjectKnowledgeFieldType.Integer or ProjectKnowledgeFieldType.Identifier
                => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
            ProjectKnowledgeFieldType.Decimal
                => decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _),
            ProjectKnowledgeFieldType.Boolean
                => bool.TryParse(value, out _),
            ProjectKnowledgeFieldType.DateTime
                => DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out _),
            _ => true
        };
    }

    /// <summary>
    /// Allows 1 to 64 characters made only of ASCII letters, digits, hyphen and underscore; for
    /// example "step_1" passes while "step 1" and "schritt-ä" fail.
    /// </summary>
    private static bool IsIdentifier(string value)
    {
        return !string.IsNullOrWhiteSpace(value)
            && value.Length <= 64
            && value.All(static character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');
    }
}
