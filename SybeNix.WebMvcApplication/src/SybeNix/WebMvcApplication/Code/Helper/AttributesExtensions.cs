/*
 * Turns an anonymous attribute object into a RouteValueDictionary and adds readOnly and required
 * entries, each set to "true", only when the matching flag is set.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class AttributesExtensions
    {
        /// <summary>
        /// Helper to set read only and required in a single call
        /// </summary>
        public static RouteValueDictionary SetAttributes(this object htmlAttributes, bool readOnly, bool required)
        {
            // MVC turns underscores in property names into hyphens here, and existing readOnly or
            // required keys get overwritten.
            var attributes = HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes);
            if (readOnly)
            {
                attributes["readOnly"] = "true";
            }
            if (required)
            {
                attributes["required"] = "true";
            }
            return attributes;
        }
    }
}
