/*
 * Returns the given text as passed in; the object argument is not read, and no image URL is
 * changed.
 */
using System.Web;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Http;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.Code.BusinessLogic
{
    public static class InlineImageController
    {
        public static string AdjustInlineImageUrls(DBObjectBase objectBase, string text)
        {
            return text;
        }



    }
}
