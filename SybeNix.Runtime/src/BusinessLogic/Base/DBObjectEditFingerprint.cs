/*
 * Builds a SHA-256 hex fingerprint from an item's title, descriptions, modification time and
 * optional duration. Validate recomputes the fingerprint from a current row and throws
 * DBConcurrencyException when it differs from the expected value.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public static class DBObjectEditFingerprint
{
    public static string Create(string title, string description, string descriptionRaw, DateTime modified, int? minutes = null, int? seconds = null)
    {
        // A JSON array keeps field boundaries distinct, so ("ab","c") and ("a","bc") hash
        // differently. Nulls become "", so null and empty hash alike. Ticks make the time count to
        // 100 ns.
        string content = JsonSerializer.Serialize(new object?[] { title ?? string.Empty, description ?? string.Empty, descriptionRaw ?? string.Empty, modified.Ticks, minutes, seconds });
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(content)));
    }

    public static string Create(DataRow row)
    {
        CultureInfo ci = CultureInfo.InvariantCulture;
        return Create(
            Convert.ToString(row["Title"], ci) ?? string.Empty,
            Convert.ToString(row["Description"], ci) ?? string.Empty,
            Convert.ToString(row["DescriptionRaw"], ci) ?? string.Empty,
            row["DateModified"] is DateTime modified ? modified : DateTime.MinValue,
            ReadInteger(row, "EstimatedDurationMinutes"),
            ReadInteger(row, "EstimatedDurationSeconds"));
    }

    public static void Validate(DataRow row, string? expected, DbCommandBuilder? commandBuilder = null)
    {
        // A missing or whitespace-only expected value always fails, just like a mismatch.
        if (string.IsNullOrWhiteSpace(expected) || !string.Equals(Create(row), expected, StringComparison.Ordinal))
        {
            throw new DBConcurrencyException("The edited item has changed since it was opened.");
        }

        if (commandBuilder is not null)
        {
            // Makes the generated update also compare all searchable values against the database.
            commandBuilder.ConflictOption = ConflictOption.CompareAllSearchableValues;
        }
    }

    /// <summary>
    /// Returns null when the column is absent and 0 for DBNull, so a table without duration columns
    /// hashes differently from one holding DBNull.
    /// </summary>
    private static int? ReadInteger(DataRow row, string column)
    {
        return row.Table.Columns.Contains(column)
            ? row[column] is DBNull ? 0 : Convert.ToInt32(row[column], CultureInfo.InvariantCulture)
            : null;
    }
}
