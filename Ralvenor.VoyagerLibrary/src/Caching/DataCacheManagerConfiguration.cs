/*
 * Holds the cache settings, each initialised from an appSettings key under ralvenor:dataCache when
 * the object is created. DataCacheManager reads most of them on every call. The backend choice is
 * used only in Initialize and the scavenger interval only when StartScavenge creates the timer, so
 * changing either needs that call again.
 */
using System.Configuration;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data.Caching;

public class DataCacheManagerConfiguration
{
    public bool IsEnabled { get; set; } = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["ralvenor:dataCache.IsEnabled"], true);
    public bool CopyReturnedDataTables { get; set; } = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["ralvenor:dataCache.CopyReturnedDataTables"], false);

    public int ObjectInCacheMaxLiveTimeSeconds { get; set; } =
        ConvertHelper.ToInt32(ConfigurationManager.AppSettings["ralvenor:dataCache.ObjectInCacheMaxLiveTimeSeconds"], 30);

    public int BackgroundScavengerIntervalSeconds { get; set; } =
        ConvertHelper.ToInt32(ConfigurationManager.AppSettings["ralvenor:dataCache.BackgroundScavengerIntervalSeconds"], 60);

    /// <summary>
    /// SetDataTable trims the store once it holds more than this many entries, down to this value
    /// minus ObjectsToRemoveWhenScavening.
    /// </summary>
    public int MaximumObjectsInCacheBeforeScavening { get; set; } =
        ConvertHelper.ToInt32(ConfigurationManager.AppSettings["ralvenor:dataCache.MaximumObjectsInCacheBeforeScavening"],
            1000);

    public int ObjectsToRemoveWhenScavening { get; set; } =
        ConvertHelper.ToInt32(ConfigurationManager.AppSettings["ralvenor:dataCache.ObjectsToRemoveWhenScavening"],
            100);

    public bool AllowBackgroundScavenging { get; set; } =
        ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["ralvenor:dataCache.AllowBackgroundScavenging"], true);

    public bool UseDotNetMemoryCackeBackend { get; set; } =
        ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["ralvenor:dataCache.UseDotNetMemoryCackeBackend"],
            false);
}
