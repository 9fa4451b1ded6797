/*
 * Derives a lowercase SHA-256 hex token from a test case's id, modification time, title,
 * description and its materialized context sources. The same inputs always produce the same token,
 * and changing any hashed field produces a different one.
 */
using System.Security.Cryptography;
using System.Text;

namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>
/// Creates deterministic test-case and bounded-context version tokens.
/// </summary>
public static class TestCaseReviewObjectVersion
{
    /// <summary>Tracks the test case plus every materialized context field; authorization metadata is excluded.</summary>
    public static string Create(
        Guid uniqueId,
        DateTime dateModified,
        string title,
        string description,
        IReadOnlyList<TestCaseReviewSource>? sources = null)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(description);

        // Length prefixes keep field boundaries unambiguous. Title "ab" with description "c" gives
        // "2:ab|1:c", while title "a" with description "b|1:c" gives "1:a|5:b|1:c". ToBinary also
        // encodes the DateTime kind, and invariant culture keeps the digits stable.
        var builder = new StringBuilder(
            $"{uniqueId:N}|{dateModified.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture)}|{title.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)}:{title}|{description.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)}:{description}");
        // Sources are hashed in list order, so reordering them changes the token. ProjectReference
        // and Sensitivity are left out of the hash.
        foreach (var source in sources ?? [])
        {
            AppendLengthPrefixed(builder, source.SourceId);
            AppendLengthPrefixed(builder, source.DisplayName);
            AppendLengthPrefixed(builder, source.SourceKind);
            AppendLengthPrefixed(builder, source.ObjectReference);
            AppendLengthPrefixed(builder, source.Content);
            builder.Append(source.IsTruncated ? "|1" : "|0");
        }

        var bytes = Encoding.UTF8.GetBytes(builder.ToString());
        return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    private static void AppendLengthPrefixed(StringBuilder builder, string value)
    {
        builder.Append('|');
        builder.Append(value.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
        builder.Append(':');
        builder.Append(value);
    }
}
