/*
 * Holds the library baseline page state: the baseline shown, an optional comparison, a page of
 * items, options, the selected item with its content, and the create form with its validation
 * rules.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.LibraryBaselines;

public sealed class LibraryBaselineViewModel
{
    public bool CanCreate { get; set; }
    public LibraryBaseline? Baseline { get; set; }
    public LibraryBaselineComparison? Comparison { get; set; }
    public LibraryBaselinePage Page { get; set; } = new([], 0, 25, false);
    public LibraryBaselineOptions Options { get; set; } = new([], []);
    public LibraryBaselineItem? SelectedItem { get; set; }
    public LibraryBaselineItemContent? Content { get; set; }
    public LibraryBaselineForm Form { get; set; } = new();
    public string? Error { get; set; }
}

public sealed class LibraryBaselineForm
{
    [Required, StringLength(200)]
    public string Name { get; set; } = "";
    [Required, StringLength(2_000)]
    public string Reason { get; set; } = "";
    public string RequirementSelection { get; set; } = ":0";
    public int TestUnitID { get; set; }
    /// <summary>
    /// A fresh id per form instance unless binding supplies the posted one.
    /// </summary>
    public Guid OperationID { get; set; } = Guid.NewGuid();
}

/// <summary>
/// Pairs a test case version attribute with its baseline item, if any, and the URL for its asset.
/// </summary>
public sealed record LibraryBaselineAttributeViewModel(
    TestCaseVersionAttribute Attribute,
    LibraryBaselineItem? Item,
    string AssetUrl);
