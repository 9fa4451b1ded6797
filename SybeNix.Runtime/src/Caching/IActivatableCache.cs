/*
 * Cache that can be switched on or off, cleared, and asked for its status information.
 */
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.Caching
{
	public interface IActivatableCache
	{
		DataCacheManagerStatusInformation StatusInformation { get; }
		bool IsCacheActive { get; set; }
		void ClearCache();
	}
}
