/*
 * Derives a deterministic fingerprint of a requirement and its review sources. Every field is
 * written with invariant culture into one pipe-separated, length-prefixed string, which is hashed
 * with SHA-256 and returned as 64 lowercase hex characters. Any change to the id, the modification
 * time, the texts, the order of the sources or their content gives a different value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace RuntimeWebMain.AI.RequirementReview;

public static class RequirementReviewObjectVersion
{
    public static string Create(
        Guid uniqueId,
        DateTime dateModified,
        string title,
        string description,
        IReadOnlyList<RequirementReviewSource>? sources = null)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(description);

        // ToBinary keeps the DateTime Kind, so equal ticks with a different Kind hash differently.
        // The length prefixes keep field boundaries unambiguous: the title "a|b" is written as
        // "3:a|b", so it cannot be mistaken for two fields.
        var builder = new StringBuilder(string.Concat(
            uniqueId.ToString("N", CultureInfo.InvariantCulture), "|",
            dateModified.ToBinary().ToString(CultureInfo.InvariantCulture), "|",
            title.Length.ToString(CultureInfo.InvariantCulture), ":", title, "|",
            description.Length.ToString(CultureInfo.InvariantCulture), ":", description));
        // A null source list hashes the same as an empty one.
        foreach (var source in sources ?? [])
        {
            AppendLengthPrefixed(builder, source.SourceId);
            AppendLengthPrefixed(builder, source.DisplayName);
            AppendLengthPrefixed(builder, source.SourceKind);
            AppendLengthPrefixed(builder, source.ObjectReference);
            AppendLengthPrefixed(builder, source.Content);
            builder.Append(source.IsTruncated ? "|1" : "|0");
        }
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString()))).ToLowerInvariant();
    }

    private static void AppendLengthPrefixed(StringBuilder builder, string value)
    {
        builder.Append('|');
        builder.Append(value.Length.ToString(CultureInfo.InvariantCulture));
        builder.Append(':');
        builder.Append(value);
    }
}
