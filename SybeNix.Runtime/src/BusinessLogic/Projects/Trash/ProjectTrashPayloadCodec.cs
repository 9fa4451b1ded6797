/*
 * Turns project trash snapshots into JSON and back, and scans a stored snapshot for a short
 * preview list of trashed items. Encode writes, for each table column, a number that indexes
 * ValueTypes, taken from that column's first non-null cell. Decode uses those numbers to turn each
 * JSON cell back into the same CLR type. ReadContents streams the same JSON with Utf8JsonReader
 * and requires properties in fixed order: Tables, then per table Name, Columns, Types and Rows.
 * Both readers reject versions outside 1..2 and payloads above MaxBytes.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal static class ProjectTrashPayloadCodec {
    internal const int Version = 2;
    private const int LegacyVersion = 1;
    internal const int MaxBytes = 256_000_000;
    /// <summary>
    /// Position here is the stored type number in each table's Types array, so reordering entries
    /// would misread existing snapshots; appending keeps earlier numbers valid.
    /// </summary>
    private static readonly Type[] ValueTypes = [
        typeof(string), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long),
        typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(Guid), typeof(byte[])];
    internal static IReadOnlyList<ProjectTrashContentItem> ReadContents(int version, byte[] bytes) {
        if(version is < LegacyVersion or > Version || bytes.Length > MaxBytes)
            throw new InvalidDataException("Unsupported project trash payload.");
        var result = new List<ProjectTrashContentItem>();
        var reader = new Utf8JsonReader(bytes);
        ReadToken(ref reader, JsonTokenType.StartObject);
        ReadProperty(ref reader, "Tables"u8);
        ReadToken(ref reader, JsonTokenType.StartArray);
        // The loop ends at the first token that is not a table object, and the check after the
        // loop requires that token to be the array end.
        while(reader.Read() && reader.TokenType == JsonTokenType.StartObject) {
            ReadProperty(ref reader, "Name"u8);
            ReadToken(ref reader, JsonTokenType.String);
            var name = reader.GetString();
            // Unlisted tables map to null and their rows are skipped, but their columns are still
            // read so the reader stays in step.
            var kind = name switch {
                "TestContainers" => "planning-folder",
                "TestPlans" => "test-plan",
                "TestRuns" => "test-run",
                "TestSuits" => "test-unit",
                "TestCases" => "test-case",
                "ReqFolders" => "requirement-folder",
                "ReqDocuments" => "requirement-document",
                "ReqChapters" => "requirement-chapter",
                _ => null };
            ReadProperty(ref reader, "Columns"u8);
            ReadToken(ref reader, JsonTokenType.StartArray);
            // Planning folder, plan and run tables keep their display text in a Name column, the
            // others in Title; if neither is found, titleIndex stays -1, which only fails for
            // known kinds.
            var nameColumn = name is "TestContainers" or "TestPlans" or "TestRuns";
            var titleIndex = -1;
            var columnIndex = 0;
            while(reader.Read() && reader.TokenType == JsonTokenType.String) {
                if(reader.ValueTextEquals(nameColumn ? "Name"u8 : "Title"u8)) titleIndex = columnIndex;
                columnIndex++;
            }
            ReadProperty(ref reader, "Types"u8);
            // Previews need only title strings, so Skip on the array start jumps past the whole
            // Types array.
            reader.Skip();
            ReadProperty(ref reader, "Rows"u8);
            ReadToken(ref reader, JsonTokenType.StartArray);
            if(kind is null) {
                reader.Skip();
            } else {
                if(titleIndex < 0) throw new InvalidDataException("Missing project trash title column.");
                // A row is an array of cells, and a non-string title cell leaves the title empty;
                // with titleIndex 2, the row [1,"x","Plan A"] yields "Plan A".
                while(reader.Read() && reader.TokenType == JsonTokenType.StartArray) {
                    var title = "";
                    var i = 0;
                    while(reader.Read() && reader.TokenType != JsonTokenType.EndArray) {
                        if(i == titleIndex && reader.TokenType == JsonTokenType.String) title = ReadBoundedTitle(ref reader);
                        // For primitive cells Skip does nothing, but for a nested array or object
                        // it moves to that value's end, so the cell count stays right.
                        reader.Skip();
                        i++;
                    }
                    result.Add(new(kind, title));
                    // At 100 items this returns at once, and the rest of the JSON is neither read
                    // nor checked.
                    if(result.Count == ContentsLimit) return result;
                }
            }
            // After Rows the table object must close, so a property placed after Rows fails here.
            ReadToken(ref reader, JsonTokenType.EndObject);
        }
        if(reader.TokenType != JsonTokenType.EndArray) throw new InvalidDataException("Invalid project trash table array.");
        return result;
    }
    private const int ContentsLimit = 100;
    private static string ReadBoundedTitle(ref Utf8JsonReader reader) {
        // ValueSpan is the raw, still-escaped UTF-8, so an oversized value returns just an
        // ellipsis without being decoded.
        if(reader.ValueSpan.Length > 8192) return "…";
        var title = reader.GetString();
        if(title.Length <= 512) return title;
        // Cutting after 512 chars would split a surrogate pair when char 511 is a high surrogate,
        // so 511 are kept; a 600-char title becomes 512 chars plus "…".
        var end = char.IsHighSurrogate(title[511]) ? 511 : 512;
        return title[..end] + "…";
    }
    private static void ReadToken(ref Utf8JsonReader reader, JsonTokenType expected) {
        if(!reader.Read() || reader.TokenType != expected) throw new InvalidDataException("Invalid project trash contents.");
    }
    private static void ReadProperty(ref Utf8JsonReader reader, ReadOnlySpan<byte> name) {
        ReadToken(ref reader, JsonTokenType.PropertyName);
        if(!reader.ValueTextEquals(name)) throw new InvalidDataException("Invalid project trash contents property.");
    }
    internal static byte[] Encode(ProjectTrashPayload payload) {
        var wire = new WirePayload([.. payload.Tables.Select(table => {
            var types = new int[table.Columns.Length];
            for(var i = 0; i < types.Length; i++) {
                // Only the first non-null cell sets the column type; an all-null column gets 0,
                // and its nulls decode back to null.
                var value = table.Rows.Select(row => row[i]).FirstOrDefault(value => value is not null);
                // IndexOf matches the exact runtime type, so any type not listed gives -1 and
                // throws.
                types[i] = value is null ? 0 : Array.IndexOf(ValueTypes, value.GetType());
                if(types[i] < 0) throw new InvalidDataException("Unsupported project trash cell type.");
            }
            return new WireTable(table.Name, table.Columns, types, table.Rows.ToArray());
        })], payload.Files, payload.PlanReferences, payload.PlanningReferences, payload.ChapterSiblingIndex);
        var bytes = JsonSerializer.SerializeToUtf8Bytes(wire);
        if(bytes.Length > MaxBytes) throw new InvalidDataException("Project trash snapshot exceeds the supported size.");
        return bytes;
    }
    internal static ProjectTrashPayload Decode(int version, byte[] bytes) {
        if(version is < LegacyVersion or > Version || bytes.Length > MaxBytes)
            throw new InvalidDataException("Unsupported project trash payload.");
        var wire = JsonSerializer.Deserialize<DecodedPayload>(bytes) ?? throw new InvalidDataException("Missing project trash payload.");
        // Version 1 payloads get an empty plan-reference list whatever they hold; version 2 must
        // carry the property or decoding fails.
        var planReferences = version == LegacyVersion ? [] :
            wire.PlanReferences ?? throw new InvalidDataException("Project trash payload is missing its plan references.");
        return new([.. wire.Tables.Select(table => {
            // Checking the counts and ranges first makes corrupt data throw InvalidDataException
            // instead of an index error below.
            if(table.Columns.Length != table.Types.Length || table.Types.Any(type => type < 0 || type >= ValueTypes.Length))
                throw new InvalidDataException("Invalid project trash column types.");
            var rows = table.Rows.Select(row => {
                if(row.Length != table.Types.Length) throw new InvalidDataException("Invalid project trash row width.");
                // JSON null stays null; other cells deserialize into the column's recorded type,
                // so type number 5 turns a JSON number into a long.
                return row.Select((value, index) => value.ValueKind == JsonValueKind.Null ? null :
                    JsonSerializer.Deserialize(value, ValueTypes[table.Types[index]])).ToArray();
            }).ToList();
            return new ProjectTrashTable(table.Name, table.Columns, rows);
        })], wire.Files, planReferences, wire.PlanningReferences, wire.ChapterSiblingIndex);
    }
    /// <summary>
    /// Rows are plain objects for writing; the Decoded records below hold JsonElement cells so they
    /// can be typed once Types is known.
    /// </summary>
    private sealed record WireTable(string Name, string[] Columns, int[] Types, object[][] Rows);
    private sealed record WirePayload(
        WireTable[] Tables, ProjectTrashFile[] Files, ProjectTrashPlanReference[]? PlanReferences,
        ProjectTrashPlanningReference[]? PlanningReferences, int? ChapterSiblingIndex);
    private sealed record DecodedTable(string Name, string[] Columns, int[] Types, JsonElement[][] Rows);
    private sealed record DecodedPayload(
        DecodedTable[] Tables, ProjectTrashFile[] Files, ProjectTrashPlanReference[]? PlanReferences,
        ProjectTrashPlanningReference[]? PlanningReferences, int? ChapterSiblingIndex);
}
