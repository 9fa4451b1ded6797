/*
 * Two directions, Up and Down; Up is the default zero value.
 */
namespace SybeNix.Main.Helper.ExtendedControl
{
    public enum MoveDirection
    {
        Up, Down
    }
}
