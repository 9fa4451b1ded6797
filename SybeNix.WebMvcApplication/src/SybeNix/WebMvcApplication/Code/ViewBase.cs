/*
 * Razor page bases, plain and typed, that expose a Debugger string from the DEBUG app setting, so
 * a view can emit a JavaScript debugger statement only when debugging is on.
 */
using System.Web.Mvc;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMvcApplication.Code
{
    public abstract class ViewBase : WebViewPage
    {
        public string Debugger => CoreDebugger;

        internal static string CoreDebugger
        {
            get
            {
                string ds = FlexibleConfigurationManager.AppSettings["DEBUG"];
                if (string.IsNullOrEmpty(ds))
                {
                    return string.Empty;
                }

                bool result;
                // Values bool.TryParse rejects, such as "1" or "yes", count as off just like a
                // missing setting.
                var success = bool.TryParse(ds, out result);
                if (!success || !result)
                {
                    return string.Empty;
                }

                return "debugger;";
            }
        }
    }

    public abstract class ViewBase<T> : WebViewPage<T>
    {
        /// <summary>
        /// Typed views reuse the same CoreDebugger, so both bases behave alike.
        /// </summary>
        public string Debugger => ViewBase.CoreDebugger;
    }
}
