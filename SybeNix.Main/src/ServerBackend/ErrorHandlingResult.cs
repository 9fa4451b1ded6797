/*
 * Choice after an error: Throw, the default zero, or Ignore.
 */
namespace SybeNix.Main.ServerBackend
{
    public enum ErrorHandlingResult
    {
        Throw,
        Ignore
    }
}
