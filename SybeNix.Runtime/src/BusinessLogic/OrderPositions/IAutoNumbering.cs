namespace SybeNix.Runtime.Code.BusinessLogic.OrderPositions
{
    /// <summary>
    /// Marks items whose shown number follows their position, so a tree node is refreshed when a
    /// sibling moves.
    /// </summary>
    public interface IAutoNumbering
    {
    }
}
