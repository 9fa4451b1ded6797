/*
 * Two-value switch for wait cursor use; Use is the default zero.
 */
namespace SybeNix.Main.Helper
{
    public enum WaitCursorUsage
    {
        Use,
        DoNotUse
    }
}
