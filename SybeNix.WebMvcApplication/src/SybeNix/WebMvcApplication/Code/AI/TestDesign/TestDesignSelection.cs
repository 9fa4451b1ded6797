/*
 * Wraps the data sets chosen from a test design as a read-only list.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed record TestDesignSelection(IReadOnlyList<TestDesignSelectedDataSet> DataSets);
