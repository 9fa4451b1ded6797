using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using ZetaLongPaths;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary> Adds time stamp to stylesheets. </summary>
    public static class TimestampedContentExtensions
    {
        /// <summary> Adds time stamp to stylesheets. </summary>
        public static string VersionedContent(this UrlHelper helper, string contentPath)
        {
            HttpContextBase context = helper.RequestContext.HttpContext;
            // The cache is keyed by the virtual content path, and the timestamp is computed only
            // when no entry exists yet.
            string cachedPath = context.Cache[contentPath] as string;
            if (cachedPath == null)
            {
                // map path to physical file path
                string physicalPath = context.Server.MapPath(contentPath);

                // get last file write time.
                string lastWriteTime = "v=" + new FileInfo(physicalPath).LastWriteTime.ToString("yyyyMMddHHmmss");

                // get absolute path of the css
                string cachePath = helper.Content(contentPath);

                // create new version url
                string fullPath = contentPath.Contains("?") ? cachePath + "&" + lastWriteTime : cachePath + "?" + lastWriteTime;

                // add to cache
                context.Cache.Add(physicalPath, lastWriteTime, null, DateTime.Now.AddMinutes(1), TimeSpan.Zero, CacheItemPriority.Normal, null);

                // This entry expires after one minute, so a changed file gets a new stamped URL.
                context.Cache.Insert(contentPath, fullPath, null, DateTime.Now.AddMinutes(1), Cache.NoSlidingExpiration);
                return fullPath;
            }

            // return cached version
            return cachedPath;
        }
    }
}
