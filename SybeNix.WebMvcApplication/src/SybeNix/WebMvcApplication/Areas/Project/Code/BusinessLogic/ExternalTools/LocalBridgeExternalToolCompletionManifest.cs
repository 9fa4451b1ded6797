/*
 * Parses and validates the JSON a bridge helper leaves behind when it exits. TryParse rejects
 * blank or oversized input and deserializes strictly. Validate then checks the schema tag, text
 * lengths, item counts, attribute names and attachment paths. It also normalizes names and Result
 * in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;

/// <summary>
/// Bounded terminal evidence that the bridge may consume after its helper exits.
/// </summary>
public sealed class LocalBridgeExternalToolCompletionManifest
{
    public const string CurrentSchema = "garravio-local-bridge-completion/v1";

    /// <summary>
    /// Property names must match their camelCase form exactly, and any unknown property raises a
    /// JsonException, which TryParse turns into false.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = false,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow
    };

    [JsonPropertyName("$schema")]
    public string Schema { get; set; } = string.Empty;

    public LocalBridgeExternalToolCompletionAttribute[] Attributes {
        get; set;
    } = [];

    public LocalBridgeExternalToolLinkedAttachment[] LinkedAttachments {
        get; set;
    } = [];

    public string Result { get; set; }

    public string Remarks { get; set; }

    public static bool TryParse(
        string json,
        out LocalBridgeExternalToolCompletionManifest manifest)
    {
        manifest = null;
        // 262,144 characters is the limit on the raw JSON before any parsing.
        if (string.IsNullOrWhiteSpace(json) || json.Length > 262_144)
        {
            return false;
        }

        try
        {
            manifest = JsonSerializer.Deserialize<
                LocalBridgeExternalToolCompletionManifest>(
                json,
                JsonOptions);
        }
        catch (JsonException)
        {
            return false;
        }

        // When Validate fails, manifest still holds the partly normalized object, so read it only
        // when this returns true.
        return manifest is not null && manifest.Validate();
    }

    private bool Validate()
    {
        // Any of these fails the whole manifest: a wrong or missing $schema, a Result over 200 or
        // Remarks over 65,536 characters, a NUL in either, more than 20 attributes, more than 10
        // attachments, or a null array.
        if (!string.Equals(
                Schema,
                CurrentSchema,
                StringComparison.Ordinal) ||
            !IsOptionalTextValid(Result, limit: 200) ||
            !IsOptionalTextValid(Remarks, limit: 65536) ||
            Attributes is not { Length: <= 20 } ||
            LinkedAttachments is not { Length: <= 10 })
        {
            return false;
        }

        var attributeNames = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase);
        foreach (LocalBridgeExternalToolCompletionAttribute attribute in
                 Attributes)
        {
            // Names are compared trimmed and case-insensitively, so "Build" and " build " count as
            // duplicates. A value may be empty but not null.
            if (attribute is null ||
                string.IsNullOrWhiteSpace(attribute.Name) ||
                attribute.Name.Length > 200 ||
                attribute.Name.Contains('\0') ||
                attribute.Value is null ||
                attribute.Value.Length > 16_384 ||
                attribute.Value.Contains('\0') ||
                !attributeNames.Add(attribute.Name.Trim()))
            {
                return false;
            }

            // The trimmed name is written back, so consumers see the same form that was checked
            // for duplicates.
            attribute.Name = attribute.Name.Trim();
        }

        foreach (LocalBridgeExternalToolLinkedAttachment file in
                 LinkedAttachments)
        {
            // FilePath must be fully qualified, and FileName must be a bare name with the same
            // extension as the path. For a path ending in ".txt", "report.txt" passes, while
            // "logs/report.txt" or "report.zip" fails.
            if (file is null ||
                string.IsNullOrWhiteSpace(file.FilePath) ||
                file.FilePath.Length > 32_767 ||
                file.FilePath.Contains('\0') ||
                !Path.IsPathFullyQualified(file.FilePath) ||
                string.IsNullOrWhiteSpace(file.FileName) ||
                file.FileName.Length > 255 ||
                file.FileName.Contains('\0') ||
                !string.Equals(
                    Path.GetFileName(file.FileName),
                    file.FileName,
                    StringComparison.Ordinal) ||
                !string.Equals(
                    Path.GetExtension(file.FilePath),
                    Path.GetExtension(file.FileName),
                    StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        // A blank Result becomes null and any other Result is trimmed, while Remarks is left as
        // given.
        Result = string.IsNullOrWhiteSpace(Result) ? null : Result.Trim();
        return true;
    }

    private static bool IsOptionalTextValid(string value, int limit)
    {
        return value is null ||
               (value.Length <= limit && !value.Contains('\0'));
    }
}

public sealed class LocalBridgeExternalToolCompletionAttribute
{
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}

public sealed class LocalBridgeExternalToolLinkedAttachment
{
    public string FilePath { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
}
