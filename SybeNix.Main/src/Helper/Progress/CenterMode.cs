/*
 * Four centering choices; Auto, the first member, is the default zero.
 */
namespace SybeNix.Main.Helper.Progress
{
    public enum CenterMode
    {
        Auto,
        Parent,
        Screen,
        Delegate
    }
}
