/*
 * Declares an object with a cache of typed values under string keys. Values are read and written
 * through paired Get and Set accessors for strings, numbers, booleans, decimals, dates and string
 * or integer arrays. The object is identified by ID and Type, and the cache is cleared with
 * ClearCache.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.PersistentCaching
{
    public interface IPersistentCacheAware

    {
        #region Interface

        /// <summary>
        /// ID together with Type identifies the object that owns the cache entries.
        /// </summary>
        int ID { get; }
        string Type { get; }

        #endregion
    
    
        PersistentCacheItemCollection PersistentCacheItems { get; }
        bool CanStore { get; }

        #region Simple accessors

        string GetCacheValueString(string key);
        int GetCacheValueInteger(string key);
        long GetCacheValueLong(string key);
        bool GetCacheValueBoolean(string key);
        Decimal GetCacheValueDecimal(string key);
        DateTime GetCacheValueDateTime(string key);

        void SetCacheValueString(string key, string value);
        void SetCacheValueInteger(string key, int value);
        void SetCacheValueLong(string key, long value);
        void SetCacheValueBoolean(string key, bool value);
        void SetCacheValueDecimal(string key, Decimal value);
        void SetCacheValueDateTime(string key, DateTime value);

        #endregion

        #region Array accessors

        /// <summary>
        /// Only string and integer arrays have accessors, so other element types must be converted
        /// by the caller.
        /// </summary>
        string[] GetCacheValueStringArray(string key);
        int[] GetCacheValueIntegerArray(string key);
        
        void SetCacheValueStringArray(string key, string[] value);
        void SetCacheValueIntegerArray(string key, int[] value);

        #endregion

        void ClearCache();


        /// <summary>
        /// storeOptions defaults to null, so callers may omit it.
        /// </summary>
        void StoreIfEmpty(DBObjectStoreOptions storeOptions=null);
    }
}
