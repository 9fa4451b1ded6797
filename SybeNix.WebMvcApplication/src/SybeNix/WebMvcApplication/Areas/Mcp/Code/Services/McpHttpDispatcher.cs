/*
 * Checks MCP tool input schemas against a restricted subset of JSON Schema and then validates
 * tool-call argument objects against those schemas. ValidateSchema walks a schema tree and throws
 * InvalidOperationException on unsupported shapes. Validate walks schema and value together
 * through ValidateValue, which hands off to per-type checks and reports failures as
 * McpInvalidParamsException with a path such as "$.items[2]". Root-level project routing
 * properties can be admitted even when a schema forbids extra properties, under their own string
 * and length rules. McpProjectAccessContext bundles a loaded project, its user and key id with a
 * case-insensitive set of write capabilities, and disposes the loaded project when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class McpInputSchemaValidator
{
    /// <summary>
    /// Keywords accepted by ValidateSchemaNode; any other key in a visited schema node makes the
    /// whole schema invalid.
    /// </summary>
    private static readonly HashSet<string> SupportedSchemaProperties = new(StringComparer.Ordinal)
    {
        "type", "properties", "required", "additionalProperties", "items", "enum", "format",
        "minimum", "maximum", "minLength", "maxLength", "minItems", "maxItems", "uniqueItems",
        "description", "default", "const", "pattern", "oneOf"
    };

    /// <summary>
    /// Names exempt from additionalProperties only at the argument root, and only when Validate is
    /// called with allowProjectRoutingProperties; matching is case-sensitive.
    /// </summary>
    private static readonly HashSet<string> ProjectRoutingProperties = new(StringComparer.Ordinal)
    {
        "projectUniqueId", "projectPath", "projectFolderPath", "projectFilePath"
    };

    public static void ValidateSchema(JObject schema)
    {
        ArgumentNullException.ThrowIfNull(schema);
        ValidateSchemaNode(schema, path: "$");
    }

    public static void Validate(JObject schema, JObject arguments, bool allowProjectRoutingProperties)
    {
        ArgumentNullException.ThrowIfNull(schema);
        ArgumentNullException.ThrowIfNull(arguments);
        // The routing set reaches the root object and oneOf alternatives at the root, but
        // ValidateObject does not pass it to nested values, so nested objects never get the
        // exemption.
        ValidateValue(schema, arguments, path: "$",
            allowedRootProperties: allowProjectRoutingProperties ? ProjectRoutingProperties : null);
    }

    private static void ValidateSchemaNode(JObject schema, string path)
    {
        var unsupportedProperty = schema.Properties()
            .FirstOrDefault(property => !SupportedSchemaProperties.Contains(property.Name));
        if (unsupportedProperty != null)
            throw new InvalidOperationException($"Unsupported MCP input-schema keyword '{unsupportedProperty.Name}' at {path}.");

        string? type = schema["type"]?.Value<string>();
        // A node must declare a type, a const or a oneOf, so {"description":"x"} alone is
        // rejected; a type outside the seven listed names is rejected even when const or oneOf is
        // present.
        bool hasTypedContract = !string.IsNullOrWhiteSpace(type) || schema["const"] != null
            || schema["oneOf"] != null;
        if (!hasTypedContract || (!string.IsNullOrWhiteSpace(type)
            && type is not "object" and not "string" and not "number" and not "array" and not "integer"
            and not "boolean" and not "null"))
        {
            throw new InvalidOperationException($"Unsupported or missing MCP input-schema type at {path}.");
        }

        // properties is only allowed with type "object", and each child must be an object schema,
        // checked recursively with its name appended to the path.
        if (schema["properties"] is JObject properties)
        {
            if (type != "object")
                throw new InvalidOperationException($"properties requires object at {path}.");
            foreach (var property in properties.Properties())
            {
                if (property.Value is not JObject childSchema)
                    throw new InvalidOperationException($"Invalid property schema at {path}.{property.Name}.");
                ValidateSchemaNode(childSchema, path + "." + property.Name);
            }
        }
        // Only the kind of each required entry is checked here; the names are not compared with
        // the declared properties.
        if (schema["required"] is JArray required && required.Any(item => item.Type != JTokenType.String))
            throw new InvalidOperationException($"required must contain strings at {path}.");
        // oneOf must be a non-empty array of object schemas; each alternative is checked with its
        // index in the path, e.g. "$.oneOf[1]".
        if (schema["oneOf"] is { } oneOf)
        {
            if (oneOf is not JArray alternatives || alternatives.Count == 0
                || alternatives.Any(alternative => alternative is not JObject))
            {
                throw new InvalidOperationException($"oneOf must contain object schemas at {path}.");
            }
            for (int i = 0; i < alternatives.Count; i++)
                ValidateSchemaNode((JObject)alternatives[i]!, $"{path}.oneOf[{i}]");
        }
        if (schema["items"] is JObject itemSchema)
        {
            if (type != "array")
                throw new InvalidOperationException($"items requires array at {path}.");
            ValidateSchemaNode(itemSchema, path + "[]");
        }
        if (schema["enum"] is JArray values && values.Count == 0)
            throw new InvalidOperationException($"enum must not be empty at {path}.");
        // "uuid" is the only format accepted, and this check does not tie it to a string type.
        string? format = schema["format"]?.Value<string>();
        if (format != null && !string.Equals(format, "uuid", StringComparison.Ordinal))
            throw new InvalidOperationException($"Unsupported MCP input-schema format '{format}' at {path}.");
        if (schema["pattern"] != null && type != "string")
            throw new InvalidOperationException($"pattern requires string at {path}.");
    }

    private static void ValidateValue(JObject schema, JToken value, string path,
        IReadOnlySet<string>? allowedRootProperties = null)
    {
        // Alternatives are tried against the same value and root set; the node's own const, type
        // and other keywords are still applied after the oneOf check.
        if (schema["oneOf"] is JArray alternatives)
        {
            // Only McpInvalidParamsException counts as a non-match; any other exception
            // propagates. A value accepted by two alternatives fails just like one accepted by
            // none.
            int matches = 0;
            foreach (var alternative in alternatives.Cast<JObject>())
            {
                try
                {
                    ValidateValue(alternative, value, path, allowedRootProperties);
                    matches++;
                }
                catch (McpInvalidParamsException)
                {
                }
            }
            if (matches != 1)
                throw Invalid(path, "must match exactly one allowed argument shape");
        }
        // DeepEquals compares structure, so an object constant matches any object with the same
        // properties and values.
        if (schema["const"] is { } expected && !JToken.DeepEquals(expected, value))
            throw Invalid(path, "does not match the required constant");
        string? type = schema["type"]?.Value<string>();
        if (type == null)
            return;

        // The type check runs before enum and before the switch, whose casts rely on the token
        // kind having been confirmed here.
        if (!MatchesType(value, type))
            throw Invalid(path, "must be " + type);
        if (schema["enum"] is JArray values && !values.Any(candidate => JToken.DeepEquals(candidate, value)))
            throw Invalid(path, "contains a value outside the allowed set");

        switch (type)
        {
            case "object":
                ValidateObject(schema, (JObject)value, path, allowedRootProperties);
                break;
            case "array":
                ValidateArray(schema, (JArray)value, path);
                break;
            case "string":
                ValidateString(schema, value.Value<string>()!, path);
                break;
            case "integer":
            case "number":
                // Integers and floats are compared as decimal; a float outside decimal range is
                // reported as an invalid argument.
                decimal number;
                try { number = value.Value<decimal>(); }
                catch (OverflowException) { throw Invalid(path, "is outside the supported numeric range"); }
                ValidateNumber(schema, number, path);
                break;
        }
    }

    private static void ValidateObject(JObject schema, JObject value, string path,
        IReadOnlySet<string>? allowedRootProperties)
    {
        // Without properties every argument is undeclared, so with additionalProperties false only
        // routing properties can pass.
        JObject properties = schema["properties"] as JObject ?? new JObject();
        if (schema["required"] is JArray required)
        {
            // Required names are checked before any property is validated, with ordinal lookup; a
            // missing name fails as e.g. "$.name is required".
            foreach (string? name in required.Values<string>())
            {
                if (!value.TryGetValue(name!, StringComparison.Ordinal, out _))
                    throw Invalid(path + "." + name, "is required");
            }
        }
        // Only a literal false rejects extras; if the keyword is absent, extra properties are
        // accepted without any check.
        bool rejectsAdditionalProperties = schema["additionalProperties"] is JValue flag && flag.Value<bool?>() == false;
        foreach (var property in value.Properties())
        {
            // A routing property gets its own checks and, if it is also declared in properties, is
            // validated against that schema as well.
            bool projectRoutingProperty = allowedRootProperties?.Contains(property.Name) == true;
            if (projectRoutingProperty)
                ValidateProjectRoutingProperty(property);
            if (properties[property.Name] is JObject childSchema)
                ValidateValue(childSchema, property.Value, path + "." + property.Name);
            else if (rejectsAdditionalProperties && !projectRoutingProperty)
                throw Invalid(path + "." + property.Name, "is not allowed");
        }
    }

    private static void ValidateProjectRoutingProperty(JProperty property)
    {
        if (property.Value.Type != JTokenType.String)
            throw Invalid("$." + property.Name, "must be string");
        string value = property.Value.Value<string>()!;
        // Limits are 200 characters for projectUniqueId and 2048 for the path-style names; a
        // 201-character id fails, and whitespace-only values are rejected before the length check.
        int maxLength = property.Name == "projectUniqueId" ? 200 : 2048;
        if (string.IsNullOrWhiteSpace(value))
            throw Invalid("$." + property.Name, "must not be empty");
        if (value.Length > maxLength)
            throw Invalid("$." + property.Name, $"must contain at most {maxLength} character(s)");
    }

    private static void ValidateArray(JObject schema, JArray value, string path)
    {
        int count = value.Count;
        if (schema["minItems"]?.Value<int?>() is { } minimum && count < minimum)
            throw Invalid(path, $"must contain at least {minimum} item(s)");
        if (schema["maxItems"]?.Value<int?>() is { } maximum && count > maximum)
            throw Invalid(path, $"must contain at most {maximum} item(s)");
        // Uniqueness compares compact JSON text ordinally, so {"a":1,"b":2} and {"b":2,"a":1}
        // count as distinct, and "1" and 1 differ.
        if (schema["uniqueItems"]?.Value<bool?>() == true
            && value.Select(item => item.ToString(Formatting.None)).Distinct(StringComparer.Ordinal).Count() != count)
        {
            throw Invalid(path, "must contain unique items");
        }
        if (schema["items"] is not JObject itemSchema)
            return;
        // Each item is validated against the single item schema, with its index in the error path,
        // e.g. "$.tags[2]".
        for (int i = 0; i < count; i++)
            ValidateValue(itemSchema, value[i], $"{path}[{i}]");
    }

    private static void ValidateString(JObject schema, string value, string path)
    {
        // Lengths are counted in UTF-16 code units, as string.Length reports them.
        if (schema["minLength"]?.Value<int?>() is { } minimum && value.Length < minimum)
            throw Invalid(path, $"must contain at least {minimum} character(s)");
        if (schema["maxLength"]?.Value<int?>() is { } maximum && value.Length > maximum)
            throw Invalid(path, $"must contain at most {maximum} character(s)");
        // The value must parse with Guid.TryParse and must not equal Guid.Empty.
        if (schema["format"]?.Value<string>() == "uuid"
            && (!Guid.TryParse(value, out var guid) || guid == Guid.Empty)) {
            throw Invalid(path, "must be a non-empty UUID");
        }
        string? pattern = schema["pattern"]?.Value<string>();
        // A match exceeding 100 ms throws RegexMatchTimeoutException, which is not an
        // McpInvalidParamsException, so it propagates out of oneOf matching too.
        if (pattern != null && !Regex.IsMatch(value, pattern, RegexOptions.CultureInvariant,
            TimeSpan.FromMilliseconds(100))) {
            throw Invalid(path, "does not match the required pattern");
        }
    }

    private static void ValidateNumber(JObject schema, decimal value, string path)
    {
        // Both bounds are inclusive: with minimum 1, the value 1 passes and 0.5 fails.
        if (schema["minimum"]?.Value<decimal?>() is { } minimum && value < minimum)
            throw Invalid(path, $"must be at least {minimum}");
        if (schema["maximum"]?.Value<decimal?>() is { } maximum && value > maximum)
            throw Invalid(path, $"must be at most {maximum}");
    }

    /// <summary>
    /// "integer" requires an Integer token, so a number written as 2.0 and read as Float fails it
    /// while passing "number"; "null" also accepts Undefined tokens.
    /// </summary>
    private static bool MatchesType(JToken value, string type) => type switch
    {
        "object" => value.Type == JTokenType.Object,
        "array" => value.Type == JTokenType.Array,
        "string" => value.Type == JTokenType.String,
        "integer" => value.Type == JTokenType.Integer,
        "number" => value.Type is JTokenType.Integer or JTokenType.Float,
        "boolean" => value.Type == JTokenType.Boolean,
        "null" => value.Type is JTokenType.Null or JTokenType.Undefined,
        _ => false
    };

    /// <summary>
    /// Produces messages like "Invalid tool arguments: $.count must be at least 1."
    /// </summary>
    private static McpInvalidParamsException Invalid(string path, string reason)
        => new($"Invalid tool arguments: {path} {reason}.");
}

/// <summary>
/// Carries argument validation failures; ValidateValue also uses it to tell a failed oneOf
/// alternative apart from other errors.
/// </summary>
[Serializable]
public sealed class McpInvalidParamsException : Exception
{
    public McpInvalidParamsException(string message) : base(message)
    {
    }

    public McpInvalidParamsException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// Holds the project, user and key a request runs under, plus the write capabilities it may use; it
/// owns the loaded project it is given.
/// </summary>
public sealed class McpProjectAccessContext : IDisposable
{
    public McpProjectAccessContext(FullLoadedProjectInfo loadedProject, Project project, User user,
        string keyId, bool authenticatedViaGlobalAdminKey = false,
        IEnumerable<string>? allowedWriteCapabilities = null,
        bool allowAdministrativeCapabilities = false)
    {
        LoadedProject = loadedProject;
        Project = project;
        User = user;
        KeyId = keyId;
        AuthenticatedViaGlobalAdminKey = authenticatedViaGlobalAdminKey;
        // The capabilities are normalized by McpWriteCapabilityPolicy and then stored with a
        // case-insensitive comparer, so AllowsWriteCapability ignores case.
        AllowedWriteCapabilities = McpWriteCapabilityPolicy.Normalize(
            allowedWriteCapabilities, allowAdministrativeCapabilities)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
    }

    public FullLoadedProjectInfo LoadedProject { get; }
    public Project Project { get; }
    public User User { get; }
    public string KeyId { get; }
    public bool AuthenticatedViaGlobalAdminKey { get; }

    public IReadOnlySet<string> AllowedWriteCapabilities { get; }

    public bool AllowsWriteCapability(string capabilityId) => AllowedWriteCapabilities.Contains(capabilityId);

    /// <summary>
    /// Disposing the context disposes LoadedProject, so the owner must dispose it only once all use
    /// of the project is finished.
    /// </summary>
    public void Dispose() => LoadedProject.Dispose();
}
