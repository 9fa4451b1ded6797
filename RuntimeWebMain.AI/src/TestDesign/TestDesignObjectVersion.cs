/*
 * Derives a version string for a list of sources: baseVersion is followed by each source's five
 * text fields and its truncation flag, and the SHA-256 of that UTF-8 text is returned as 64
 * lowercase hex digits. A change in any field, in source order or in a flag gives a different
 * value; a null or blank baseVersion and null sources throw.
 */
using System.Security.Cryptography;
using System.Text;

namespace RuntimeWebMain.AI.TestDesign;

public static class TestDesignObjectVersion
{
    public static string Create(
        string baseVersion,
        IReadOnlyList<TestDesignSource> sources)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(baseVersion);
        ArgumentNullException.ThrowIfNull(sources);

        StringBuilder builder = new(baseVersion);
        foreach (TestDesignSource source in sources)
        {
            Append(builder, source.SourceId);
            Append(builder, source.DisplayName);
            Append(builder, source.SourceKind);
            Append(builder, source.ObjectReference);
            Append(builder, source.Content);
            builder.Append(source.IsTruncated ? "|1" : "|0");
        }

        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString()));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>
    /// The length prefix keeps fields apart even when they contain '|': "ab","c" gives |2:ab|1:c
    /// while "a","bc" gives |1:a|2:bc.
    /// </summary>
    private static void Append(StringBuilder builder, string value)
    {
        builder.Append('|');
        builder.Append(value.Length.ToString(
            System.Globalization.CultureInfo.InvariantCulture));
        builder.Append(':');
        builder.Append(value);
    }
}
