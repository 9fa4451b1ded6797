/*
 * Turns e-mail text with placeholders into text with them replaced.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
    public interface IEMailPlaceholderReplacer
    {
        string ReplacePlaceholders(string textWithPlaceholders);
    }
}
