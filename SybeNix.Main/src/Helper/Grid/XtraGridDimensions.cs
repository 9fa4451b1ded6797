namespace SybeNix.Main.Helper.Grid;

/// <summary>Cell paddings of the desktop client's grids.</summary>
public static class XtraGridDimensions
{
    /// <summary>The padding of grids that list many short values (summaries, variant lists).</summary>
    public const int UserCellPaddingNarrow = 1;
}
