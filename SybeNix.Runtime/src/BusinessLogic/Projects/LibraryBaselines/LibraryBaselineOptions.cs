/*
 * Bundles the two option lists offered for scoping a library baseline export, one for requirements
 * and one for test units, as an immutable record. The record stores both arrays as given and
 * deconstructs them in the same order.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// Optionsliste für den Scope-Editor des LibraryBaseline-Exports.
/// </summary>
public sealed record LibraryBaselineOptions
{
    public LibraryBaselineOptions(LibraryBaselineScopeOption[] Requirements,
        LibraryBaselineScopeOption[] TestUnits)
    {
        this.Requirements = Requirements;
        this.TestUnits = TestUnits;
    }

    public LibraryBaselineScopeOption[] Requirements { get; init; }
    public LibraryBaselineScopeOption[] TestUnits { get; init; }

    public void Deconstruct(out LibraryBaselineScopeOption[] Requirements,
        out LibraryBaselineScopeOption[] TestUnits)
    {
        Requirements = this.Requirements;
        TestUnits = this.TestUnits;
    }
}
