

/*
 * Returns the given text unchanged; null, empty or whitespace-only text is handed back at once.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;

using SybeNix.Runtime.Code.BusinessLogic.Base;



namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Images;



public static class InlineImageAdjuster

{



    public static string AdjustInlineImageUrls(DBObjectBase objectBase, string text)

    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        return text;
    }
}
