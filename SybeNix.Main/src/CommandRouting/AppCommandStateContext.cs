/*
 * Empty sealed class with only a parameterless constructor; it holds no state.
 */
namespace SybeNix.Main.CommandRouting
{
    public sealed class AppCommandStateContext
    {
        public AppCommandStateContext()
        {
        }

    }
}
