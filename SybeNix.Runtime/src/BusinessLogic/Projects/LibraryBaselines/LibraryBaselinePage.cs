/*
 * Holds one slice of baseline summaries for paged fetching, together with Skip and Take values and
 * a HasMore flag. The record stores these values as given and does not check that Items holds at
 * most Take entries or that HasMore agrees with them.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// Eine Seite der Baseline-Elemente.
/// Der Client holt sich Seite für Seite (Skip/Take).
/// </summary>
public sealed record LibraryBaselinePage
{
    public LibraryBaselinePage(LibraryBaselineSummary[] Items, int Skip, int Take, bool HasMore)
    {
        this.Items = Items;
        this.Skip = Skip;
        this.Take = Take;
        this.HasMore = HasMore;
    }

    public LibraryBaselineSummary[] Items { get; init; }
    public int Skip { get; init; }
    public int Take { get; init; }
    public bool HasMore { get; init; }

    public void Deconstruct(out LibraryBaselineSummary[] Items, out int Skip, out int Take, out bool HasMore)
    {
        Items = this.Items;
        Skip = this.Skip;
        Take = this.Take;
        HasMore = this.HasMore;
    }
}
