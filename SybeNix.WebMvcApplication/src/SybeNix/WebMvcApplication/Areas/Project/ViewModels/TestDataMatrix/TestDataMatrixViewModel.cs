/*
 * Holds the state of a test case's value-matrix page and the form posted back from it. IsSelected
 * builds a key from a combination of value ids and checks it against the chosen keys.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestDataMatrix;

public sealed class TestDataMatrixViewModel
{
    public int TestCaseId { get; set; }
    public string TestCaseTitle { get; set; } = string.Empty;
    public int[] ValueIds { get; set; } = [];
    public TestDataMatrixContext? Context { get; set; }
    public TestDataMatrixPreview? Preview { get; set; }
    public string? Error { get; set; }
    public string? Success { get; set; }
    public bool SharedVisitor { get; set; }
    public IReadOnlySet<string>? SelectedCombinationKeys { get; set; }

    /// <summary>
    /// A null key set counts every combination as selected. Otherwise the ids are sorted ascending
    /// before joining, so [7,3,5] and [3,5,7] both give "3,5,7". Duplicates are kept, so [3,3]
    /// gives "3,3".
    /// </summary>
    public bool IsSelected(IReadOnlyList<int> values)
    {
        if (SelectedCombinationKeys is null)
        {
            return true;
        }

        var key = string.Join(",", values.OrderBy(id => id));
        return SelectedCombinationKeys.Contains(key);
    }
}

public sealed class TestDataMatrixRequest
{
    public int TestCaseId { get; set; }
    public int[] ValueIds { get; set; } = [];
    public string ExpectedFingerprint { get; set; } = string.Empty;
    public string[] Combinations { get; set; } = [];
}
