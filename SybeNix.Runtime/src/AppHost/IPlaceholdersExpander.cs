/*
 * Turns text containing placeholders into text with them expanded.
 */
namespace SybeNix.Runtime.Code.AppHost
{
    public interface IPlaceholdersExpander
    {
        string ExpandPlaceHolders(string text);
    }
}
