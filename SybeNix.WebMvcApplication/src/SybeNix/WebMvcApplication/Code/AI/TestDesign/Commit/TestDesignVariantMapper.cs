using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// One complete design data set mapped to stable existing catalog value IDs.
/// </summary>
/// <param name="DataSetId">Model-local data-set ID.</param>
/// <param name="ValueIds">Persisted catalog value IDs in ascending order.</param>
public sealed record TestDesignMappedDataSet(
    string DataSetId,
    IReadOnlyList<int> ValueIds)
{
    /// <summary>
    /// Gets the unambiguous canonical ID combination used by existing-combination checks.
    /// </summary>
    public string CombinationKey => string.Join(",", ValueIds.Order());
}

/// <summary>
/// Resolves the current design plan to stable IDs from one target catalog snapshot.
/// </summary>
public sealed class TestDesignVariantMapper
{
    /// <summary>
    /// Maps the exaktes Verfahren by normalized names.
    /// </summary>
    /// <param name="design">Validated design plan.</param>
    /// <param name="catalog">Complete catalog of the selected target case.</param>
    /// <returns>Complete design data sets with persisted catalog value IDs.</returns>
    /// <exception cref="ArgumentNullException">An argument is <see langword="null"/>.</exception>
    /// <exception cref="TestDesignVariantCommitException">The plan cannot be safely mapped.</exception>
    public IReadOnlyList<TestDesignMappedDataSet> Map(
        RuntimeWebMain.AI.TestDesign.TestDesignValidationResult design,
        IReadOnlyList<TestDesignVariantCatalogGroup> catalog)
    {
        ArgumentNullException.ThrowIfNull(design);
        ArgumentNullException.ThrowIfNull(catalog);

        RuntimeWebMain.AI.TestDesign.TestDesignModelResult model = design.Result;
        // An empty variable list, data-set list or catalog cannot yield a variant, so it is
        // rejected before any matching starts.
        if (model.Variables.Count == 0 || model.DataSets.Count == 0 || catalog.Count == 0)
        {
            throw NotMappable();
        }

        Dictionary<string, TestDesignVariantCatalogGroup> groupByVariable = new(StringComparer.Ordinal);
        HashSet<int> mappedGroupIds = [];
        foreach (RuntimeWebMain.AI.TestDesign.TestDesignVariable variable in model.Variables)
        {
            string expectedName = Normalize(variable.Name);
            TestDesignVariantCatalogGroup[] candidates = catalog
                .Where(group => string.Equals(Normalize(group.Name), expectedName, StringComparison.OrdinalIgnoreCase))
                .ToArray();

            // Each variable needs exactly one catalog group with a positive ID, and no two
            // variables may resolve to the same group; otherwise the mapping would be ambiguous.
            if (candidates.Length != 1 || candidates[0].GroupId <= 0 || !mappedGroupIds.Add(candidates[0].GroupId))
            {
                throw NotMappable();
            }

            // A repeated VariableId makes Add throw ArgumentException here, not NotMappable.
            groupByVariable.Add(variable.VariableId, candidates[0]);
        }

        List<TestDesignMappedDataSet> mappedDataSets = new(model.DataSets.Count);
        HashSet<string> combinations = new(StringComparer.Ordinal);
        foreach (RuntimeWebMain.AI.TestDesign.TestDesignDataSet dataSet in model.DataSets)
        {
            // Sorting makes the key independent of value order, so {12,3,7} and {7,12,3} both give
            // "3,7,12".
            int[] valueIds = dataSet.Values
                .Select(value => MapValue(value, groupByVariable))
                .Order()
                .ToArray();

            TestDesignMappedDataSet mapped = new(dataSet.DataSetId, valueIds);
            // A data set must supply one value per variable, and two data sets may not resolve to
            // the same value-ID combination.
            if (valueIds.Length != model.Variables.Count || !combinations.Add(mapped.CombinationKey))
            {
                throw NotMappable();
            }

            mappedDataSets.Add(mapped);
        }

        return mappedDataSets;
    }

    private static int MapValue(
        RuntimeWebMain.AI.TestDesign.TestDesignDataSetValue value,
        IReadOnlyDictionary<string, TestDesignVariantCatalogGroup> groupByVariable)
    {
        // A value whose variable was not mapped above cannot be placed in any group.
        if (!groupByVariable.TryGetValue(value.VariableId, out TestDesignVariantCatalogGroup? group))
        {
            throw NotMappable();
        }

        string expectedValue = Normalize(value.Value);
        TestDesignVariantCatalogValue[] candidates = group.Values
            .Where(item => string.Equals(Normalize(item.Name), expectedValue, StringComparison.OrdinalIgnoreCase))
            .ToArray();

        // Values are matched only inside the variable's own group and need exactly one positive-ID
        // match, so equal names in other groups do not interfere.
        if (candidates.Length != 1 || candidates[0].ValueId <= 0)
        {
            throw NotMappable();
        }

        return candidates[0].ValueId;
    }

    internal static string Normalize(string? value)
    {
        // Null becomes empty, and FormKC folds compatibility forms such as full-width letters into
        // their plain equivalents before comparison.
        string normalized = (value ?? string.Empty).Normalize(NormalizationForm.FormKC);
        // Splitting on whitespace with empty entries removed trims the ends and collapses runs, so
        // "  Max   Len " matches "Max Len"; case is ignored later by the callers.
        return string.Join(" ", normalized.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
    }

    private static TestDesignVariantCommitException NotMappable()
        => new(TestDesignVariantCommitErrorCode.NotMappable);
}
