/*
 * Defines data for the admin info page and its live statistics: application and build facts as
 * preformatted strings beside a raw BuildDate, a list of label and value runtime facts, and
 * snapshots of SQL cache counters, thread pool counters, project cache counts and queue entries.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminInfoViewModel
    {
        public string ApplicationTitle { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string FileVersion { get; set; } = string.Empty;
        public DateTime BuildDate { get; set; }
        public string BuildDateText { get; set; } = string.Empty;
        public string BuildDateAgo { get; set; } = string.Empty;
        public string HomeUrl { get; set; } = string.Empty;
        public string ManualUrl { get; set; } = string.Empty;
        public string SupportUrl { get; set; } = string.Empty;
        /// <summary>
        /// Get-only and created once, so callers add facts to this list instead of replacing it.
        /// </summary>
        public List<AdminInfoFactViewModel> RuntimeFacts { get; } = new();
    }

    public sealed class AdminInfoFactViewModel
    {
        public string Label { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }

    public sealed class AdminLiveStatisticsViewModel
    {
        /// <summary>
        /// Both nested snapshots start as new instances, so they are not null unless an initializer
        /// sets them so; the cache counters are settable while the thread pool counters are
        /// init-only.
        /// </summary>
        public AdminLiveStatisticsCacheViewModel SqlCache { get; init; } = new();
        public AdminLiveStatisticsThreadPoolViewModel ThreadPool { get; init; } = new();
        public int ProjectCacheProjectCount { get; init; }
        public int ProjectCacheFailedProjectCount { get; init; }
        /// <summary>
        /// Queue entries arrive as strings that are already formatted.
        /// </summary>
        public string QueueEntryNames { get; init; } = string.Empty;
        public string QueueEntryLog { get; init; } = string.Empty;
        public string RefreshedAtFormatted { get; init; } = string.Empty;
    }

    public sealed class AdminLiveStatisticsCacheViewModel
    {
        public long HitCount { get; set; }
        public long MissCount { get; set; }
        public long ItemsInCacheCount { get; set; }
        public long AddCount { get; set; }
        public long RemoveCount { get; set; }
        public long ScavengeRunCount { get; set; }
    }

    public sealed class AdminLiveStatisticsThreadPoolViewModel
    {
        public long ActiveThreadCount { get; init; }
        public long ThreadsInUseCount { get; init; }
        public long QueuedWorkItems { get; init; }
        public long CompletedWorkItems { get; init; }
        public long WorkItemGroups { get; init; }
    }
}
