// ReSharper disable once CheckNamespace
namespace SybeNix.Main.CommandRouting
{
    /// <summary>
    /// Defines the direction in which event routing is to take place when hosted inside an instance of the <see cref="UICommandRoutingGraph"/>.
    /// </summary>
    public enum IterateKind
    {
        /// <summary>
        /// Indicates that event routing should go up the visual tree (from parent to ancestors).
        /// </summary>
        Tree,

        /// <summary>
        /// Indicates that event routing should go to all sub elements (from element to sub elements).
        /// </summary>
        Linear
    }
}
