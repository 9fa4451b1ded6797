namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids
{
    /// <summary>
    /// What the grid keeps per cumulated column; the fill only registers each column so far.
    /// </summary>
    internal sealed class ColumnInformation
    {
    }
}
