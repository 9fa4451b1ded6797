/*
 * Uploads test report files to an operations service in batches, turning each batch into a
 * preview, a mapping of its cases to planned variants and result definitions, and a commit whose
 * response is checked against the preview. Run drives the flow: LoadMappings and
 * DefaultDefinitions are read once, then each batch goes through Preview, ProjectMapping or
 * FileMapping, ImportId and the commit call in that order. Each preview and commit response must
 * echo the expected import ID and run before ParseRows reads its rows. The records at the end
 * carry choices, requests, rows and receipts between these steps and into the written report.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.Ci;

internal sealed class ImportCommand
{
    private const string Prefix = "garravio_automation_import_";
    private const string Unmapped = "Unmapped";
    private CliOptions options;
    private OperationsClient client;

    public ImportCommand(CliOptions options, OperationsClient client)
    {
        this.options = options;
        this.client = client;
    }

    /// <summary>
    /// "results upload": each report file, split into batches, is previewed once without mappings to
    /// learn its cases, mapped (from the mapping file or the project's saved rules), previewed again
    /// with those mappings under an import ID made from its content, and committed unless it is a dry
    /// run. One receipt per batch goes to <paramref name="writeReport"/>; unmapped cases fail the run
    /// afterwards when --fail-on-unmapped is given.
    /// </summary>
    public async Task Run(Action<object> writeReport)
    {
        var files = ReportFiles.Match(options.Files).ToArray();
        var selection = LoadMappings();
        // Defaults are fetched only when the mapping file supplied choices; with an empty
        // selection FileMapping returns null for every row, so the extra read is not needed.
        var defaultDefinitions = selection.Count == 0 ? new Dictionary<string, int>() : await DefaultDefinitions();
        var receipts = new List<Receipt>();
        foreach (var file in files)
            foreach (var xml in ReportFiles.Batches(file, options.Format))
            {
                // The discovery ID hashes the batch with an empty mapping list, so it equals the
                // final ID whenever no mappings result.
                var discoveryId = ImportId(xml, []);
                var discovery = await Preview(xml, discoveryId, [], options.ProjectMappings);
                // OfType drops the nulls returned for rows that are not mapped.
                var mappings = ParseRows(discovery).Select(row => options.ProjectMappings ? ProjectMapping(row) : FileMapping(row, selection, defaultDefinitions))
                    .OfType<Mapping>().ToArray();
                var id = ImportId(xml, mappings);
                // Without mappings the discovery preview is already the one to commit.
                var preview = mappings.Length == 0 && !options.ProjectMappings ? discovery : await Preview(xml, id, mappings);
                var batch = new Batch(xml, id, mappings, ParseRows(preview));
                if (options.Preview)
                {
                    receipts.Add(new Receipt(id, batch.PreviewRows));
                    continue;
                }
                // The commit names the preview only by its token, so the response is checked for
                // the same import ID and run and then row by row against the preview.
                var outcome = await client.Post(Prefix + "commit", new { PreviewToken = preview.GetProperty("Token").GetString() });
                VerifyIdentity(outcome, id);
                var outcomes = ParseRows(outcome);
                if (!MatchesOutcome(batch, outcomes))
                    throw new TransferException(CliText.Get("InvalidResponse"), null);
                receipts.Add(new Receipt(id, outcomes));
            }
        writeReport(new { run = options.Run, dryRun = options.Preview, receipts });
        // The unmapped check runs over all batches only after the report is written, so receipts
        // are still output when the run fails.
        if (options.FailOnUnmapped && receipts.Any(receipt => receipt.Rows.Any(row => row.Code == Unmapped)))
            throw new WorkloadException(CliText.Get("UnmappedCases"));
    }

    /// <summary>
    /// The run's result definition taken for a mapped case without its own: the first success
    /// definition for "Success", the first failure definition for "Failure".
    /// </summary>
    private async Task<Dictionary<string, int>> DefaultDefinitions()
    {
        var context = await client.Post(Prefix + "read", new { TestRunId = options.Run });
        // Sorting by OrderPosition before grouping makes First the lowest position in each mode,
        // and other modes are dropped. Example: Failure definitions at positions 3 (Id 9) and 1
        // (Id 4) give Failure → 4.
        return context.GetProperty("ResultDefinitions").EnumerateArray()
            .OrderBy(definition => definition.GetProperty("OrderPosition").GetInt32())
            .GroupBy(definition => definition.GetProperty("Mode").GetString() ?? "")
            .Where(group => group.Key is "Success" or "Failure")
            .ToDictionary(group => group.Key, group => group.First().GetProperty("Id").GetInt32());
    }

    private static Mapping? ProjectMapping(ResultRow row)
    {
        // Rows with any other code yield null and stay out of the mappings.
        if (row.Code is not ("Ready" or "AlreadyImported" or "ExistingResult"))
            return null;
        // A row with one of those codes but a missing or non-positive ID is treated as a malformed
        // response, not skipped.
        if (row.PlannedVariantId is not > 0 || row.ResultDefinitionId is not > 0)
            throw new TransferException(CliText.Get("InvalidResponse"), null);
        return new(row.ExternalCaseId, row.PlannedVariantId.Value,
            row.ResultDefinitionId.Value);
    }

    private static Mapping? FileMapping(ResultRow row,
        Dictionary<string, MappingChoice> selection, Dictionary<string, int> defaultDefinitions)
    {
        // Skipped rows and cases absent from the selection are left unmapped.
        if (row.Code == "Skipped"
            || !selection.TryGetValue(row.ExternalCaseId, out MappingChoice? choice))
            return null;
        // An explicit ResultDefinitionId wins, then the ID for the row's status, then the run
        // default; GetValueOrDefault yields 0 when none apply. Example: a choice with only
        // SuccessResultDefinitionId 7 on a Failure row falls to the Failure default, say 4; with
        // no Failure default the result is 0 and the check below throws.
        int id = choice.ResultDefinitionId ?? (row.Status switch {
            "Success" => choice.SuccessResultDefinitionId,
            "Failure" => choice.FailureResultDefinitionId,
            _ => null
        }) ?? defaultDefinitions.GetValueOrDefault(row.Status);
        if (id <= 0) throw new InputException(CliText.Get("AmbiguousDefinition"), null);
        return new(row.ExternalCaseId, choice.PlannedVariantId, id);
    }

    /// <summary>
    /// Fails when the echoed import ID, run, source or build differs from what was sent.
    /// </summary>
    private async Task<JsonElement> Preview(string xml, Guid id, Mapping[] mappings, bool useProjectMappings = false)
    {
        JsonElement result = await client.Post(Prefix + "preview", new PreviewRequest(id, options.Run, xml, options.Source,
            options.Build, mappings, useProjectMappings));
        VerifyIdentity(result, id);
        if (result.GetProperty("Source").GetString() != options.Source || result.GetProperty("BuildId").GetString() != options.Build)
            throw new TransferException(CliText.Get("WrongBuild"), null);
        return result;
    }

    private void VerifyIdentity(JsonElement json, Guid importId)
    {
        if (json.GetProperty("ImportId").GetGuid() != importId || json.GetProperty("TestRunId").GetInt32() != options.Run)
            throw new TransferException(CliText.Get("WrongReceipt"), null);
    }

    /// <summary>
    /// ExternalCaseId and Code are required, Status defaults to empty, and Attempts is kept as raw
    /// JSON only for a non-empty array, otherwise null.
    /// </summary>
    private static ResultRow[] ParseRows(JsonElement json) => json.GetProperty("Rows").EnumerateArray().Select(row =>
        new ResultRow(row.GetProperty("ExternalCaseId").GetString()!,
            row.GetProperty("Name").GetString() ?? "",
            row.TryGetProperty("Status", out JsonElement status) ? status.GetString() ?? "" : "",
            row.GetProperty("Code").GetString()!,
            OptionalId(row, "PlannedVariantId"), OptionalId(row, "ResultDefinitionId"),
            OptionalId(row, "ResultItemId"),
            row.TryGetProperty("Attempts", out JsonElement attempts) && attempts.ValueKind == JsonValueKind.Array && attempts.GetArrayLength() > 0 ? attempts.GetRawText() : null)).ToArray();

    private static int? OptionalId(JsonElement row, string key)
    {
        // A non-numeric value such as JSON null counts as absent.
        return row.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : null;
    }

    private static bool MatchesOutcome(Batch batch, ResultRow[] outcomes)
    {
        // Rows are compared in order and the counts must match. A Ready preview row must come back
        // Imported or AlreadyImported, any other code must come back unchanged, and every Imported
        // or AlreadyImported outcome needs a positive ResultItemId. Example: Ready → Imported with
        // ResultItemId 12 passes; Skipped → Imported fails.
        return batch.PreviewRows.Length == outcomes.Length && batch.PreviewRows.Zip(outcomes).All(pair =>
            pair.First.ExternalCaseId == pair.Second.ExternalCaseId
                && pair.First.PlannedVariantId == pair.Second.PlannedVariantId
                && (pair.First.Code != "Ready" || pair.Second.Code is "Imported" or "AlreadyImported")
                && (pair.First.Code == "Ready" || pair.First.Code == pair.Second.Code)
                && (pair.Second.Code is not ("Imported" or "AlreadyImported") || pair.Second.ResultItemId > 0));
    }

    private Dictionary<string, MappingChoice> LoadMappings()
    {
        string path = options.Mappings ?? "garravio-mappings.json";
        // Project mode ignores any mapping file, and a missing default file means no choices; an
        // explicitly named file must exist, since reading its length throws otherwise.
        if (options.ProjectMappings || options.Mappings is null && !File.Exists(path))
            return new(StringComparer.Ordinal);
        // 4 × 1,048,576 bytes: files over 4 MiB are refused before reading.
        if (new FileInfo(path).Length > 4 * 1_048_576L)
            throw new InputException(CliText.Get("OversizedMapping"), null);
        MappingChoice[] choices;
        try
        {
            // A document that is the JSON literal null deserializes to null and is reported as
            // having no mappings; syntax errors are wrapped as input errors.
            choices = JsonSerializer.Deserialize<MappingChoice[]>(File.ReadAllText(path),
                JsonSerializerOptions.Web) ?? throw new InputException(CliText.Get("NoMappings"), null);
        }
        catch (JsonException exception)
        {
            throw new InputException(CliText.Get("InvalidMappingFile"), exception);
        }
        // Each choice needs a 64-character hex case ID and a positive variant; the optional
        // definition IDs may be null but must be positive when present.
        if (choices.Any(choice => choice is null || choice.ExternalCaseId?.Length != 64
                || !choice.ExternalCaseId.All(Uri.IsHexDigit) || choice.PlannedVariantId <= 0
                || choice.ResultDefinitionId is <= 0 || choice.SuccessResultDefinitionId is <= 0 || choice.FailureResultDefinitionId is <= 0))
            throw new InputException(CliText.Get("InvalidMapping"), null);
        Dictionary<string, MappingChoice> result = new(StringComparer.Ordinal);
        foreach (MappingChoice choice in choices)
            if (!result.TryAdd(choice.ExternalCaseId.ToLowerInvariant(), choice))
                throw new InputException(CliText.Get("DuplicateMapping"), null);
        return result;
    }

    private Guid ImportId(string xml, Mapping[] mappings)
    {
        // The key covers endpoint, project, run, source, build, a SHA-256 of the XML and the
        // mappings in order, so an identical batch and mapping list always give the same ID and
        // any change gives another.
        byte[] data = JsonSerializer.SerializeToUtf8Bytes(new { Endpoint = options.BaseUrl.AbsoluteUri, options.Project, options.Run, options.Source, options.Build, Hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))), Mappings = mappings });
        // Version 5 UUID: SHA-1 over the URL namespace and the serialized import key.
        byte[] input = [.. Guid.Parse("6ba7b811-9dad-11d1-80b4-00c04fd430c8").ToByteArray(true), .. data];
        // The high nibble of byte 6 becomes 5 for the version and the top two bits of byte 8
        // become 10 for the RFC 4122 variant; only the first 16 of SHA-1's 20 bytes are kept, read
        // big-endian like the namespace bytes.
        byte[] bytes = SHA1.HashData(input); bytes[6] = (byte)((bytes[6] & 0x0f) | 0x50); bytes[8] = (byte)((bytes[8] & 0x3f) | 0x80);
        return new Guid(bytes[..16], true);
    }

    /// <summary>
    /// Shape of one mapping file entry, read with web defaults, so property names match
    /// case-insensitively.
    /// </summary>
    private sealed record MappingChoice(string ExternalCaseId, int PlannedVariantId, int? ResultDefinitionId,
        int? SuccessResultDefinitionId, int? FailureResultDefinitionId);

    private sealed record Mapping(string ExternalCaseId, int PlannedVariantId, int ResultDefinitionId);

    /// <summary>
    /// UseProjectMappings is omitted from the request body when false.
    /// </summary>
    private sealed record PreviewRequest(Guid ImportId, int TestRunId, string Xml, string Source, string BuildId, Mapping[] Mappings, [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] bool UseProjectMappings);
    private sealed record Batch(string Xml, Guid Id, Mapping[] Mappings, ResultRow[] PreviewRows);
    internal sealed record ResultRow(string ExternalCaseId, string Name, string Status, string Code, int? PlannedVariantId, int? ResultDefinitionId, int? ResultItemId, [property: JsonIgnore] string? AttemptsJson)
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public JsonElement? Attempts => AttemptsJson is null ? null : JsonSerializer.Deserialize<JsonElement>(AttemptsJson);
    }
    internal sealed record Receipt(Guid ImportId, ResultRow[] Rows);
}
