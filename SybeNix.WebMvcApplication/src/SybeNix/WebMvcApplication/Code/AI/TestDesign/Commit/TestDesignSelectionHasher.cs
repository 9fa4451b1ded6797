using System;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// Derives canonical SHA-256 identities for one committed design plan and combination.
/// </summary>
public static class TestDesignSelectionHasher
{
    /// <summary>
    /// Computes the stable hash of a committed design plan payload.
    /// </summary>
    /// <param name="selection">Accepted design plan.</param>
    /// <returns>Lowercase hexadecimal SHA-256 hash.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="selection"/> is <see langword="null"/>.</exception>
    public static string Create(TestDesignSelection selection)
    {
        // The hash covers data-set IDs, validity, variable IDs, class IDs and values; any change
        // to what is appended or its order changes every stored hash.
        ArgumentNullException.ThrowIfNull(selection);

        StringBuilder canonical = new();
        // Sorting data sets and values by ordinal ID makes the hash independent of input order, so
        // reordered but equal plans hash the same.
        foreach (TestDesignSelectedDataSet dataSet in selection.DataSets.OrderBy(item => item.DataSetId, StringComparer.Ordinal))
        {
            Append(canonical, dataSet.DataSetId);
            Append(canonical, dataSet.ExpectedValidity);
            foreach (TestDesignSelectedValue value in dataSet.Values.OrderBy(item => item.VariableId, StringComparer.Ordinal))
            {
                Append(canonical, value.VariableId);
                Append(canonical, value.ClassId);
                Append(canonical, value.Value);
            }
        }

        // The "selection|" prefix keeps plan hashes apart from combination hashes even when the
        // appended text matches.
        return Hash("selection|" + canonical);
    }

    /// <summary>
    /// Computes the stable hash of a canonical value-ID combination.
    /// </summary>
    /// <param name="combinationKey">Canonical combination key.</param>
    /// <returns>Lowercase hexadecimal SHA-256 hash.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="combinationKey"/> is <see langword="null"/>.</exception>
    public static string CreateCombination(string combinationKey)
    {
        ArgumentNullException.ThrowIfNull(combinationKey);
        return Hash("combination|" + combinationKey);
    }

    /// <summary>
    /// The length prefix keeps field boundaries unambiguous: "ab","c" gives "2:ab|1:c|" and
    /// "a","bc" gives "1:a|2:bc|", so they cannot hash alike.
    /// </summary>
    private static void Append(StringBuilder builder, string value)
        => builder.Append(value.Length).Append(':').Append(value).Append('|');

    private static string Hash(string value)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
}
