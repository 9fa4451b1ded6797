/*
 * A static helper that takes a business object and a text, and as shown always returns that text
 * as given.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMvcApplication.Code
{
    public static class InlineImageController
    {
        public static string AdjustInlineImageUrls(DBObjectBase objectBase, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
            }
            return text;
        }
    }
}
