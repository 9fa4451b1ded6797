namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// Describes one complete catalog group of the selected target case.
/// </summary>
/// <param name="GroupId">Internal catalog group ID.</param>
/// <param name="Name">Visible catalog group name.</param>
/// <param name="Values">Complete catalog values of the selected case.</param>
public sealed record TestDesignVariantCatalogGroup(
    int GroupId,
    string Name,
    IReadOnlyList<TestDesignVariantCatalogValue> Values);

/// <summary>
/// Describes one complete catalog value of the selected target case.
/// </summary>
/// <param name="ValueId">Internal catalog value ID.</param>
/// <param name="Name">Visible catalog value name.</param>
public sealed record TestDesignVariantCatalogValue(int ValueId, string Name);
