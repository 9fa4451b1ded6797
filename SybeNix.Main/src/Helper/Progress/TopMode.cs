/*
 * Three choices for a window's topmost state; Auto is the default zero.
 */
namespace SybeNix.Main.Helper.Progress
{
    public enum TopMode
    {
        Auto,
        TopMost,
        Normal
    }
}
