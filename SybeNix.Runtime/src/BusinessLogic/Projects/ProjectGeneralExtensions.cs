/*
 * One method clears every project cache level and optionally forces a full garbage collection; the
 * other sanitizes input when PreventXss is on.
 */
using System;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.Helper.Sanitization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects;
#nullable enable
public static class ProjectGeneralExtensions
{
    public static void ClearAllCaches(this Project? project, bool alsoDoGarbageCollect = true)
    {
        // Each step is null-conditional, so a null project or missing manager is skipped.
        project?.DataQuerier?.CacheManager?.InvalidateData();
        project?.CacheManager?.InvalidateData();
        project?.ApplicationCacheManager?.ClearAll();
        project?.PersistentCacheManager?.ClearAll();

        if (alsoDoGarbageCollect)
        {
            GCHelper.FullCollect(true);
        }
    }

    public static string CheckPreventXss(this Project project, string input)
    {
        // A null project, blank input or the setting being off returns input unchanged.
        if ((project != null) && (!String.IsNullOrWhiteSpace(input)) && (project.Settings.PreventXss))
        {
            return SimpleSanitizer.SanitizeSimple(input);
        }

        return input;
    }
}
